using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

/// <summary>
/// Transaction document: the header form of a page set with its line items, their totals, tax and
/// grand total (TransactionDocument): TransDoc.aspx?pgs_id=&mn=[&PK=<header key>][&VMODE=1]
/// </summary>
public class TransDoc : System.Web.UI.Page
{
    protected HtmlTableCell tdcPage;
    protected HtmlTableCell tdcDefaultFields;
    protected HtmlTableCell tdcPagedetail;
    protected Label lblErrorMessage;
    protected Button btnSave;
    protected HiddenField hfdelafrowids;
    protected HtmlInputHidden hfdeladditionalrows;
    private DataSet dsePageInfo;
    private DataSet dseLineInfo;
    private DataSet dsTax;
    private DynamicDisplayI DDI;
    private TransactionDocument objTD;

    protected void Page_Load(object sender, EventArgs e)
    {
        //signed out: the master page sends the user to the sign-in page
        if (Session["userid"] == null)
        {
            return;
        }
        string strPgsId = Request.QueryString["pgs_id"];
        DDI = new DynamicDisplayI();
        if (Session["sysvar"] == null)
        {
            // Loads the system variables ({!name} default values) into the session.
            new BuildParameters().ReplaceVariablesinQueries("");
        }
        dsePageInfo = new PageInfoLoad().GetPageSetPageCtrlInfo(strPgsId);
        string strMasterPageId = dsePageInfo.Tables["Page"].Rows[0]["af_row_id"].ToString();
        dsTax = getTaxInfo(strMasterPageId);

        // The header's tax and grand-total fields are drawn below the lines, not in the header.
        DataSet dseHeader = dsePageInfo.Copy();
        foreach (DataRow drw in dseHeader.Tables["PageCtrl"].Select())
        {
            if (isTaxField(drw["control_id"].ToString()))
            {
                drw.Delete();
            }
        }
        dseHeader.AcceptChanges();
        DDI.Load(strPgsId, Form, ref dseHeader, null, null);

        HtmlForm frmObj = Form;
        objTD = new TransactionDocument();
        dseLineInfo = objTD.createChildPage(strMasterPageId, ref frmObj, objTD.getChildSortBy(strMasterPageId), dsTax);
        // the rows that follow the lines' total row (RemovePageRow)
        hfdeladditionalrows.Value = (dsTax.Tables["TaxRecords"].Rows.Count + dsTax.Tables["GrandTotal"].Rows.Count).ToString();
        ClientScript.RegisterClientScriptBlock(GetType(), "transdoc", "var transdoc_document = {master:'" + HttpUtility.JavaScriptStringEncode(dsePageInfo.Tables["Page"].Rows[0]["page_id"].ToString()) +
            "', lines:'" + HttpUtility.JavaScriptStringEncode(dseLineInfo.Tables["Page"].Rows[0]["page_id"].ToString()) +
            "', taxes:" + toScript(dsTax.Tables["TaxRecords"]) + ", grandtotals:" + toScript(dsTax.Tables["GrandTotal"]) + "};", true);

        // The stored header fills the form on every request; posted values then replace it.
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
            DDI.disableControls(tdcPage);
            DDI.disableControls(tdcPagedetail);
            btnSave.Visible = false;
        }
    }

    // After the add and remove events: the totals of the lines drawn.
    protected void Page_PreRender(object sender, EventArgs e)
    {
        if (objTD != null)
        {
            objTD.updateTotals(Form);
        }
    }

    protected void btnSave_Click(object sender, EventArgs e)
    {
        if (!IsValid)
        {
            return;
        }
        DataSet dsInput = new DataSet();
        ControlReader objCR = new ControlReader();
        readInput(dsePageInfo, dsInput, objCR);
        readInput(dseLineInfo, dsInput, objCR);
        if (objCR.errormessage != "")
        {
            lblErrorMessage.Text = HttpUtility.HtmlEncode(objCR.errormessage);
            return;
        }

        string strOpr = (Request.QueryString["PK"] == null || Request.QueryString["CPY"] != null) ? "INSERT" : "UPDATE";
        // The lines carry the header's key; a new document's lines are new rows.
        DataRow drwHeader = dsInput.Tables[0].Rows[0];
        if (drwHeader["af_row_id"].ToString() == "")
        {
            drwHeader["af_row_id"] = new ScreenReader().getHashKey();
        }
        string strKeyAttrib = dseLineInfo.Tables["PageKeys"].Rows[0]["attrib_id"].ToString();
        foreach (DataRow drw in dsInput.Tables[1].Rows)
        {
            drw[strKeyAttrib] = drwHeader["af_row_id"];
            if (strOpr == "INSERT")
            {
                drw["af_row_id"] = "";
            }
        }

        // Header and lines in one operation.
        DataSet dseDocument = dsePageInfo.Copy();
        dseDocument.Tables["Page"].Merge(dseLineInfo.Tables["Page"]);
        dseDocument.Tables["PageCtrl"].Merge(dseLineInfo.Tables["PageCtrl"]);
        dseDocument.Tables["PageKeys"].Merge(dseLineInfo.Tables["PageKeys"]);
        global::Master objMaster = new global::Master();
        bool blnSaved = objMaster.ProcessOperation(dseDocument, dsInput, strOpr);

        // Stored lines removed on the page (RemovePageRow lists them in hfdelafrowids).
        if (blnSaved && strOpr == "UPDATE")
        {
            foreach (string strKey in hfdelafrowids.Value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                blnSaved = blnSaved && objMaster.ProcessOperation(dseLineInfo, strKey, "DELETE");
            }
        }
        if (blnSaved)
        {
            Response.Redirect("DisplayGrid.aspx?mn=" + HttpUtility.UrlEncode(Request.QueryString["mn"]) + "&pgs_id=" + HttpUtility.UrlEncode(Request.QueryString["pgs_id"]));
        }
        else
        {
            lblErrorMessage.Text = HttpUtility.HtmlEncode(objMaster.ErrorMessage);
        }
    }

    // One input table for each page of the page set, one column for each control, one row for each line.
    private void readInput(DataSet dsePage, DataSet dsInput, ControlReader objCR)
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
            int intRows = 1;
            if (blnMultiRecs)
            {
                // the lines drawn (DynamicDisplayI and RemovePageRow keep their count in the session)
                intRows = Convert.ToInt32(Session["hfrowcount"].ToString());
            }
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

    private bool isTaxField(string strControlId)
    {
        return dsTax.Tables["TaxRecords"].Select("percentage_field='" + strControlId.Replace("'", "''") + "' or master_field='" + strControlId.Replace("'", "''") + "'").Length > 0
            || dsTax.Tables["GrandTotal"].Select("grand_total_attrib_id='" + strControlId.Replace("'", "''") + "'").Length > 0;
    }

    /// <summary>
    /// The document's tax and grand-total definitions with the header page they refer to, as
    /// DynamicDisplayI draws them below the lines: TaxRecords, GrandTotal, Page, PageCtrl, PageKeys, PageObjects.
    /// </summary>
    private DataSet getTaxInfo(string strMasterPageId)
    {
        DataSet dsTax = new DataSet();
        dsTax.Tables.Add(getTable("TaxRecords", "select percentage_field, master_field, child_field, taxable_field from sy_trans_doc_tax where master_object = @value", strMasterPageId));
        dsTax.Tables.Add(getTable("GrandTotal", "select grand_total_attrib_id, associated_child_attrib_id from sy_trans_doc_grand_total where master_object = @value", strMasterPageId));
        dsTax.Tables.Add(getTable("PageObjects", "select b.attrib_id, b.attrib_size, b.is_key, b.is_primary, b.attrib_description, b.object_tooltip from sy_obj a inner join sy_obj_att b on b.object_id = a.af_row_id where a.object_id = @value", dsePageInfo.Tables["Page"].Rows[0]["object_id"].ToString()));
        dsTax.Tables.Add(dsePageInfo.Tables["Page"].Copy());
        dsTax.Tables.Add(dsePageInfo.Tables["PageCtrl"].Copy());
        dsTax.Tables.Add(dsePageInfo.Tables["PageKeys"].Copy());
        return dsTax;
    }

    private DataTable getTable(string strName, string strSql, string strValue)
    {
        DataTable dta = new DataTable(strName);
        try
        {
            using (SqlConnection objCon = new HDDatabase().GetConnection())
            using (SqlCommand objCmd = new SqlCommand(strSql, objCon))
            {
                objCmd.Parameters.AddWithValue("@value", strValue);
                new SqlDataAdapter(objCmd).Fill(dta);
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : TransDoc.getTable : " + ex.Message);
        }
        return dta;
    }

    // The rows of a table as a script array of objects, for transdoc_refreshTotalFields.
    private static string toScript(DataTable dta)
    {
        StringBuilder sbd = new StringBuilder("[");
        foreach (DataRow drw in dta.Rows)
        {
            sbd.Append(sbd.Length > 1 ? ",{" : "{");
            foreach (DataColumn dcl in dta.Columns)
            {
                sbd.Append(dcl.Ordinal > 0 ? "," : "").Append(dcl.ColumnName).Append(":'").Append(HttpUtility.JavaScriptStringEncode(drw[dcl].ToString())).Append("'");
            }
            sbd.Append("}");
        }
        return sbd.Append("]").ToString();
    }
}
