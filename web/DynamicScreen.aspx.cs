using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

/// <summary>
/// Add, view, edit and copy form of a page set: DynamicScreen.aspx?pgs_id=&mn=[&PK=][&CPY=0][&VMODE=1][&MK=]
/// </summary>
public class DynamicScreen : System.Web.UI.Page
{
    protected HtmlTableCell tdcPage;
    protected HtmlTableCell tdcDefaultFields;
    protected HtmlTableCell tdRelatedRecords;
    protected Label lblErrorMessage;
    protected Button btnSave;
    protected DataSet dsePageInfo;
    protected DynamicDisplayI DDI;

    protected virtual void Page_Load(object sender, EventArgs e)
    {
        if (!loadPageInfo())
        {
            return;
        }
        string strPgsId = Request.QueryString["pgs_id"];
        DDI.Load(strPgsId, Form, ref dsePageInfo, null, null);
        loadRecord(tdcPage);

        // A stored record (not a copy) shows its related records and the grids of its detail objects.
        if (Request.QueryString["PK"] != null && Request.QueryString["CPY"] == null)
        {
            // A child grid's Delete button posts the row's key (DPK) and its page set.
            if (!string.IsNullOrEmpty(Request.Form["DPK"]))
            {
                DisplayGrid.deleteRecord(Request.Form["DeletePageset"], Request.Form["DPK"], lblErrorMessage);
            }
            storeRecordValues(dsePageInfo.Tables["Page"].Rows[0], Request.QueryString["PK"].Split('|', '~')[0]);
            new AdditionalPageInfo().GenerateRelatedRecordsSections(dsePageInfo, strPgsId, ref tdRelatedRecords);
            DDI.getPagesetandLoad(DDI.getAllChildObjects(strPgsId), Form);
        }
    }

    // The child grids' Edit and Copy open their line's form.
    protected virtual void Page_PreRender(object sender, EventArgs e)
    {
        DisplayGrid.moveOnClick(Form);
    }

    /// <summary>
    /// Signed in: the page set's definition in dsePageInfo, the system variables in the session.
    /// </summary>
    protected bool loadPageInfo()
    {
        //signed out: the master page sends the user to the sign-in page
        if (Session["userid"] == null)
        {
            return false;
        }
        DDI = new DynamicDisplayI();
        if (Session["sysvar"] == null)
        {
            // Loads the system variables ({!name} default values) into the session.
            new BuildParameters().ReplaceVariablesinQueries("");
        }
        dsePageInfo = new PageInfoLoad().GetPageSetPageCtrlInfo(Request.QueryString["pgs_id"]);
        return true;
    }

    /// <summary>
    /// The stored values fill the form on every request, so that the fields a browser does not post (disabled
    /// key and auto-number fields) keep them; posted values then replace the rest. View mode disables the cells.
    /// </summary>
    protected void loadRecord(params HtmlTableCell[] htcCells)
    {
        if (Request.QueryString["PK"] != null)
        {
            global::Master objMaster = new global::Master();
            if (!objMaster.EditOperation(dsePageInfo, Form, Request.QueryString["PK"]))
            {
                lblErrorMessage.Text = HttpUtility.HtmlEncode(objMaster.ErrorMessage);
            }
        }
        if (Request.QueryString["VMODE"] == "1")
        {
            foreach (HtmlTableCell htc in htcCells)
            {
                DDI.disableControls(htc);
            }
            btnSave.Visible = false;
        }
    }

    /// <summary>
    /// Puts the record's values into Session["sysvar"] as "&lt;table&gt;.&lt;column&gt;", which the
    /// related-records queries read as $column$; those of an earlier record are dropped.
    /// </summary>
    private void storeRecordValues(DataRow drwPage, string strKey)
    {
        Hashtable htaSysVar = (Hashtable)Session["sysvar"];
        foreach (string strName in new ArrayList(htaSysVar.Keys))
        {
            if (strName.Contains(".") && !strName.StartsWith("{"))
            {
                htaSysVar.Remove(strName);
            }
        }
        DataTable dta = PageData.getTable("record", "select * from [" + drwPage["page_table_name"].ToString().Replace("]", "]]") + "] where [af_row_id] = @value", strKey);
        foreach (DataRow drw in dta.Rows)
        {
            foreach (DataColumn dcl in dta.Columns)
            {
                htaSysVar[drwPage["page_table_name"].ToString() + "." + dcl.ColumnName] = drw[dcl].ToString();
            }
        }
    }

    protected virtual void btnSave_Click(object sender, EventArgs e)
    {
        DataSet dsInput = readInput(dsePageInfo);
        if (dsInput == null)
        {
            return;
        }
        global::Master objMaster = new global::Master();
        endSave(objMaster, objMaster.ProcessOperation(dsePageInfo, dsInput, getOperation()));
    }

    /// <summary>
    /// The posted values of the pages of the page infos given: one input table a page, one column a control, one
    /// row a line; null when the page is not valid or a value is wrong (its message shown).
    /// </summary>
    protected DataSet readInput(params DataSet[] dsePages)
    {
        if (!IsValid)
        {
            return null;
        }
        DataSet dsInput = new DataSet();
        ControlReader objCR = new ControlReader();
        foreach (DataSet dsePage in dsePages)
        {
            DataTable dtaPage = dsePage.Tables["Page"];
            DataTable dtaPageCtrl = dsePage.Tables["PageCtrl"];
            DataTable dtaPageKeys = dsePage.Tables["PageKeys"];
            DataTable dtaObjAtt = dsePage.Tables["ObjectAttributes"];
            for (int intPageSeq = 0; intPageSeq < dtaPage.Rows.Count; intPageSeq++)
            {
                DataRow drwPage = dtaPage.Rows[intPageSeq];
                string strPageId = drwPage["page_id"].ToString();
                bool blnMultiRecs = Convert.ToBoolean(drwPage["multiple_recs_page"].ToString());
                int intRows = blnMultiRecs ? getRowCount(strPageId) : 1;
                DataRow[] drwCtrls = dtaPageCtrl.Select("page_id='" + drwPage["af_row_id"].ToString() + "'");
                DataTable dta = new DataTable(strPageId);
                foreach (DataRow drwCtrl in drwCtrls)
                {
                    dta.Columns.Add(drwCtrl["control_attrib_id"].ToString());
                }
                dsInput.Tables.Add(dta);
                for (int intRow = 1; intRow <= intRows; intRow++)
                {
                    DataRow drw = dta.NewRow();
                    foreach (DataRow drwCtrl in drwCtrls)
                    {
                        string strAttrib = drwCtrl["control_attrib_id"].ToString();
                        bool blnRequired = dtaObjAtt.Select("attrib_id='" + strAttrib.Replace("'", "''") + "' and is_primary=true").Length > 0;
                        drw[strAttrib] = objCR.CaptureCtrlData(drwCtrl, dtaPage, dtaPageKeys, Form, dsInput, dtaPageCtrl, intPageSeq, blnMultiRecs, intRow, blnRequired);
                    }
                    dta.Rows.Add(drw);
                }
            }
        }
        if (objCR.errormessage != "")
        {
            lblErrorMessage.Text = HttpUtility.HtmlEncode(objCR.errormessage);
            return null;
        }
        return dsInput;
    }

    // The lines drawn of a multi-record page (DynamicDisplayI keeps their count in a hidden field).
    protected virtual int getRowCount(string strPageId)
    {
        HtmlInputHidden hihRowCount = (HtmlInputHidden)DDI.FindControl(Form.Controls, "_sys" + strPageId + "_RowCount");
        return Convert.ToInt32(hihRowCount.Value);
    }

    protected string getOperation()
    {
        return (Request.QueryString["PK"] == null || Request.QueryString["CPY"] != null) ? "INSERT" : "UPDATE";
    }

    // Saved: back to the list; otherwise Master's message.
    protected void endSave(global::Master objMaster, bool blnSaved)
    {
        if (blnSaved)
        {
            Response.Redirect("DisplayGrid.aspx?mn=" + HttpUtility.UrlEncode(Request.QueryString["mn"]) + "&pgs_id=" + HttpUtility.UrlEncode(Request.QueryString["pgs_id"]));
        }
        else
        {
            lblErrorMessage.Text = HttpUtility.HtmlEncode(objMaster.ErrorMessage);
        }
    }
}
