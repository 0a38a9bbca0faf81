/*
 * Builds the child (detail) part of a master/child transaction page and keeps its total labels up
 * to date. createChildPage finds the child page set from the master object in
 * sy_transaction_document and loads that page set's page and control metadata. It deletes rows
 * keyed by the session "DPK" value, and on first load with a "PK" query string it reads the child
 * rows, then hands everything to DynamicDisplayI for rendering. The dsePageInfo and dsInput fields
 * it fills are read later by updateTotals, so createChildPage must run first on the same instance.
 * Each total is the sum of per-row controls whose ids follow the pattern
 * "pageid_attribid_rownumber".
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public class TransactionDocument
{
    HtmlForm frmObj;
    /// <summary>
    /// Assigned only by Load, which keeps the metadata set it rendered.
    /// </summary>
    DataSet dsePageInfoMain;
    /// <summary>
    /// Page set metadata with tables such as "Page" and "PageCtrl", filled by createChildPage;
    /// CheckEditOperation and updateTotals read row 0 of "Page", so they need it loaded first.
    /// </summary>
    DataSet dsePageInfo = new DataSet();
    DataSet dseInputInfo = new DataSet();
    string child_pagesetid = "";
	string strErrMessage = "";
    HDDatabase HDD = new HDDatabase();
    /// <summary>
    /// Child data rows. They are loaded only on a first request that has a PK; otherwise this stays
    /// an empty DataSet, and updateTotals then takes the row count from the session.
    /// </summary>
    DataSet dsInput = new DataSet();
	public TransactionDocument()
	{
	}

    /// <summary>
    /// Returns dsePageInfo as DynamicDisplayI.Load left it, since that call takes it by ref. When
    /// no child page set is found or frmObj is null, an empty DataSet comes back.
    /// </summary>
    public DataSet createChildPage(string masterpageid, ref HtmlForm frmObj, string sortby, DataSet dsTax)
    {

        DataSet dsModified = new DataSet();

        Master m = new Master();

        child_pagesetid = getchildpagesetid(masterpageid);

        if (child_pagesetid != "" && frmObj != null)
        {

            PageInfoLoad pil = new PageInfoLoad();
            dsePageInfo = pil.GetPageSetPageCtrlInfo(child_pagesetid);
            string dpk = "";


            // When the session holds a DPK, its rows are deleted through Master for this page set
            // before anything is read or rendered.
            if (HttpContext.Current.Session["DPK"] != null)
            {
                dpk = HttpContext.Current.Session["DPK"].ToString().Replace("'", "''");
                m.ProcessOperation(dsePageInfo, dpk, "DELETE");
            }

            string PK = "";
            string strRetrieveQry = "";
            string pkcolumn = "";

            if (HttpContext.Current.Request.QueryString["PK"] != null)
            {
                PK = HttpContext.Current.Request.QueryString["PK"].ToString();

                // The key column is the attribute id stored for the page's object in
                // sy_obj_mas_detail; it filters the child table by the master PK.
                string strGetKeyColumn = "select attrib_id from sy_obj_mas_detail where object_id in(select af_row_id from sy_obj where object_id = '" + dsePageInfo.Tables["Page"].Rows[0]["object_id"].ToString().Replace("'", "''") + "')";
                pkcolumn = HDD.GetColumnValue(strGetKeyColumn);

                // Rows are read only on the first request, so on postback the rendered controls
                // keep their posted values instead of being refilled.
                if (!frmObj.Page.IsPostBack)
                {
                    strRetrieveQry = "select * from " + dsePageInfo.Tables["Page"].Rows[0]["page_table_name"].ToString() + " where " + pkcolumn + "='" + PK.Replace("'", "''") + "'";
                    // sortby is appended as given, so it must be a valid ORDER BY list; callers
                    // get it from getChildSortBy.
                    if (sortby.Trim() != "")
                    {
                        strRetrieveQry = strRetrieveQry + " order by " + sortby;
                    }

                    dsInput = HDD.GetDataset(strRetrieveQry);
                }
            }

            DynamicDisplayI d = new DynamicDisplayI();

            d.Load(child_pagesetid, frmObj, ref dsePageInfo, dsInput, dsTax);


            dsModified = dsePageInfo;

            // Edit-mode filling from the PK runs only on first load, after the controls exist.
            if (!frmObj.Page.IsPostBack)
            {
                CheckEditOperation(frmObj);
            }
        }


        return dsModified;
    }

    /// <summary>
    /// Returns the sort_by text for the master object; on any exception it logs and returns "".
    /// </summary>
    public string getChildSortBy(string masterpageid)
    {
        string rtnstring = "";
        HDDatabase hddo1 = new HDDatabase();
        try
        {
            string sql = "select sort_by from sy_transaction_document where master_object = '" + masterpageid.Replace("'", "''") + "'";
            rtnstring = hddo1.GetColumnValue(sql);
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error: getChildSortBy :" + ex.Message);
        }
        finally
        {
            hddo1 = null;
        }
        return rtnstring;

    }

    /// <summary>
    /// Two lookups: the master's child_object row id, then a join from that page to its page set
    /// membership, returning sy_pgs.pageset_id. This local variable hides the field of the same
    /// name. On error the result is "".
    /// </summary>
    public string getchildpagesetid(string masterpageid)
    {

        HDDatabase HDD = new HDDatabase();
        string strsql = "";
        string cobjectid = "";
        string child_pagesetid = "";

        try
        {

            strsql = "select child_object from sy_transaction_document where master_object = '" + masterpageid.Replace("'", "''") + "'";
            cobjectid = HDD.GetColumnValue(strsql);


            strsql = "select C.pageset_id from sy_pg A, sy_pgs_mem B , sy_pgs C where A.page_id = B.page_id and B.pageset_id = C.af_row_id and A.af_row_id = '" + cobjectid.Replace("'", "''") + "'";
            child_pagesetid = HDD.GetColumnValue(strsql);

        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error getchildpagesetid :" + ex.Message);
        }
        finally
        {
            HDD = null;
        }


        return child_pagesetid;
    }

    /// <summary>
    /// A PK in the query string means edit mode. Without one, the method returns true and does
    /// nothing.
    /// </summary>
    private bool CheckEditOperation(HtmlForm frmObj)
    {
        bool bRes = true;
        string PK = "";
        bool Edit = false;

        if (HttpContext.Current.Request.QueryString["PK"] != null)
        {
            PK = HttpContext.Current.Request.QueryString["PK"].ToString();
            Edit = true;
        }


        if (Edit)
        {
            Master m = new Master();
            bRes = m.EditOperation(dsePageInfo, frmObj, PK);

            // On failure the Master error text is kept in strErrMessage and written straight into
            // the response in red.
            if (!bRes)
            {
                strErrMessage = m.ErrorMessage;
                HttpContext.Current.Response.Write("<font color='red'>Error : " + strErrMessage + "</font>");
            }
        }

        return bRes;
    }


    /// <summary>
    /// Renders every page of the set into a new table "tblDynamicMain1" and places it in the form
    /// cell "tdcPagedetail".
    /// </summary>
    private bool Load(string strPgsId, HtmlForm frmObj, DataSet dsePageInfo, DataSet dsTax)
    {
        DynamicDisplayI DD = new DynamicDisplayI();
        bool bRes = true;
        HtmlTable plcPageInfoI = new HtmlTable();
        plcPageInfoI.ID = "tblDynamicMain1";
        plcPageInfoI.Width = "100%";

        dsePageInfoMain = dsePageInfo;

        DataTable dPageSetTable = dsePageInfo.Tables["PageSet"];
        DataTable dPageTable = dsePageInfo.Tables["Page"];
        DataTable dPageKeysTable = dsePageInfo.Tables["PageKeys"];
        DataTable dPageCtrlTable = dsePageInfo.Tables["PageCtrl"];

        // Column size of text attributes, sent along for the creation of the date picker
        dPageCtrlTable.Columns.Add(new DataColumn("attrib_size"));

        string strObjectId = "";
        string strControlParentId = "";

        for (int i = 0; i < dPageTable.Rows.Count; i++)
        {
            strObjectId = dPageTable.Rows[i]["page_id"].ToString();
            strControlParentId = dPageTable.Rows[i]["af_row_id"].ToString();

            // Reads the attribute sizes and types for this page's object, one query per page.
            DataTable dtAttribSize = HDD.GetDataTable("select attrib_id, attrib_size, attrib_data_type from sy_obj_att obj_att " +
                                                "inner join sy_obj obj on obj.af_row_id=obj_att.object_id " +
                                                "where obj.object_id='" + dPageTable.Rows[i]["object_id"].ToString().Replace("'", "''") + "'");
            
            foreach (DataRow dPageCtrlRow in dPageCtrlTable.Select("page_id='" + strControlParentId + "'"))
            {
                DataRow[] drAttribSize = dtAttribSize.Select("attrib_id = '" + dPageCtrlRow["control_attrib_id"].ToString() + "'");
                if (drAttribSize.Length > 0)
                {
                    // Only text ("TX") attributes get a size; other controls keep a null
                    // attrib_size.
                    if (drAttribSize[0]["attrib_data_type"].ToString() == "TX")
                    {
                        dPageCtrlRow["attrib_size"] = drAttribSize[0]["attrib_size"].ToString();
                    }
                }
            }                

            // Passes this page's controls ordered by control_seq, with i as the page index.
            DD.LoadPageMember(dPageTable,
                              frmObj,
                              plcPageInfoI,
                              dPageCtrlTable.Select("page_id='" + strControlParentId + "'", "control_seq asc"),
                              dPageKeysTable,
                              i, dsInput, dsTax);

        }

        // The form must contain a control with id "tdcPagedetail"; otherwise the lookup returns
        // null and Controls.Add throws.
        HtmlTableCell tdcPagedetail = (HtmlTableCell)FindControl(frmObj.Controls, "tdcPagedetail");
        plcPageInfoI.Border = 0;
        plcPageInfoI.CellPadding = 0;
        plcPageInfoI.CellSpacing = 0;
        plcPageInfoI.EnableViewState = false;
        tdcPagedetail.Controls.Add(plcPageInfoI);

        return bRes;
    }

    /// <summary>
    /// Compares ids without regard to case. It checks every direct child first, then recurses into
    /// each child in order and returns the first hit, or null. So a match directly under the form
    /// wins over a deeper one.
    /// </summary>
    public Control FindControl(System.Web.UI.ControlCollection frmControl, string strControlId)
    {
        Control rControl = null;
        foreach (Control tempControl in frmControl)
        {
            if (tempControl.ID != null && tempControl.ID.ToLower() == strControlId.ToLower())
                return tempControl;
        }

        foreach (Control tempControl in frmControl)
        {
            if (tempControl.Controls.Count > 0)
            {
                rControl = FindControl(tempControl.Controls, strControlId);
                if (rControl != null)
                    break;
            }
        }

        return rControl;
    }

    private DataSet getChildData(string PKaf_row_id)
    {
        DataSet dsInput = new DataSet();
        string tbl_name = "";

        try
        {
            if (dsePageInfo != null)
            {
                if (dseInputInfo.Tables["Page"] != null)
                {
                    tbl_name = dseInputInfo.Tables["Page"].Rows[0]["page_table_name"].ToString();

                    if (tbl_name != "")
                    {
                        HDD.GetDataset("select * from " + tbl_name + " where ");
                    }
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error getChildData : " + ex.Message);
        }

        return dsInput;

    }

    /// <summary>
    /// Sums the configured total columns of the child page. The row count comes from the loaded
    /// child rows, or from the session "hfrowcount" when nothing was loaded.
    /// </summary>
    public void updateTotals(HtmlForm htmlform)
    {

        DataRow[] drTotals = getTotalFields(dsePageInfo.Tables["Page"].Rows[0]["af_row_id"].ToString());

        // With no tables loaded (for example on postback), the session value must exist; ToString
        // on a missing entry throws before Convert runs.
        int rowcount = 1;
        if (dsInput != null)
        {
            if (dsInput.Tables.Count > 0)
            {
                rowcount = dsInput.Tables[0].Rows.Count;
            }
            else
            {
                rowcount = Convert.ToInt32(HttpContext.Current.Session["hfrowcount"].ToString());
            }
        }
        else
        {
            rowcount = Convert.ToInt32(HttpContext.Current.Session["hfrowcount"].ToString());
        }

        updateTotalFields(htmlform, drTotals, dsePageInfo, rowcount);
    }

    /// <summary>
    /// For each totals row, the label is "total_{page_id}_{attrib_id}" and the summed controls are
    /// "{page_id}_{attrib_id}_1" through "_{rowcount}". For page P1, attribute amt and rowcount 3,
    /// P1_amt_1..P1_amt_3 go into total_P1_amt. Any exception, such as a missing label or a null
    /// drTotals, is swallowed and stops the remaining totals.
    /// </summary>
    public void updateTotalFields(HtmlForm form, DataRow[] drTotals, DataSet dseChildPageInfo, int rowcount)
    {
        try
        {
            if (form == null)
                return;

            if (drTotals.Length > 0)
            {
                for (int i = 0; i < drTotals.Length; i++)
                {
                    string fieldcount = drTotals[i]["attrib_id"].ToString();

                    string Ctrl_id = "total_" + dseChildPageInfo.Tables["Page"].Rows[0]["page_id"].ToString() + "_" + drTotals[i]["attrib_id"].ToString();

                    Control foundLblControl = FindControl(form.Controls, Ctrl_id);
                    Label lblTotalcontrol = (Label)foundLblControl;
                    lblTotalcontrol.CssClass = "controllabelfont";
                    double totalvalue = 0;

                    for (int j = 1; j <= rowcount; j++)
                    {
                        string Textbox_Id = dseChildPageInfo.Tables["Page"].Rows[0]["page_id"].ToString() + "_" + drTotals[i]["attrib_id"].ToString() + "_" + j;
                        Control foundTxtControl = FindControl(form.Controls, Textbox_Id);
                        // A missing control, or one that is neither a TextBox nor a DropDownList,
                        // adds nothing to the sum.
                        if (foundTxtControl is TextBox)
                        {
                            TextBox txtColControl = (TextBox)foundTxtControl;
                            totalvalue = totalvalue + Convert2Double(txtColControl.Text);
                        }
                        if (foundTxtControl is DropDownList)
                        {
                            DropDownList ddlColControl = (DropDownList)foundTxtControl;
                            totalvalue = totalvalue + Convert2Double(ddlColControl.SelectedValue);
                        }

                    }

                    // Formats with thousands separators and two decimals, so 1234.5 becomes
                    // "1,234.50".
                    lblTotalcontrol.Text = totalvalue.ToString("#,##0.00");
                }
            }
        }
        catch (Exception ex)
        {

        }
    }

    /// <summary>
    /// Returns 0 for empty or unparsable text. Parsing uses the current culture's number format.
    /// </summary>
    private double Convert2Double(string txt)
    {

        double rtnval = 0;

        try
        {
            if (txt != "")
            {
                rtnval = double.Parse(txt);
            }

        }
        catch (Exception ex)
        {
            rtnval = 0;
        }

        return rtnval;
    }

    /// <summary>
    /// Fills hidden (control_visible false or empty) controls from the child rows. Data row j sets
    /// control "{page_id}_{control_id}_{j+1}", so row numbers start at 1 like the ids summed by
    /// updateTotalFields. The value comes from the column named by control_attrib_id.
    /// </summary>
    private void UpdateHiddenFieldValues(HtmlForm frmObj, DataSet dsInput, DataRow[] drrpgctr, string page_id)
    {
        try
        {
            if (HttpContext.Current.Request.QueryString["PK"] != null)
            {
                if (dsInput != null && dsInput.Tables.Count > 0)
                {
                    if (dsInput.Tables[0].Rows.Count > 0)
                    {
                        int Rowcnt = dsInput.Tables[0].Rows.Count;
                        if (drrpgctr.Length > 0)
                        {
                            for (int j = 0; j < Rowcnt; j++)
                            {
                                for (int i = 0; i < drrpgctr.Length; i++)
                                {
                                    bool ctrlviseble = drrpgctr[i]["control_visible"].ToString() != "" ? Convert.ToBoolean(drrpgctr[i]["control_visible"].ToString()) : false;
                                    if (!ctrlviseble)
                                    {
                                        int sno = j + 1;
                                        string control_id = page_id + "_" + drrpgctr[i]["control_id"].ToString() + "_" + sno;

                                        if (frmObj.FindControl(control_id) != null)
                                        {
                                            Control hfControl = (Control)frmObj.FindControl(control_id);
                                            // A control with that id that is not a HiddenField
                                            // makes this cast throw; the catch logs it and the
                                            // remaining fields are skipped.
                                            HiddenField hfControlDetail = (HiddenField)hfControl;
                                            hfControlDetail.EnableViewState = false;
                                            hfControlDetail.Value = dsInput.Tables[0].Rows[j][drrpgctr[i]["control_attrib_id"].ToString()].ToString();
                                        }
                                    }
                                }
                            }


                        }

                    }
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : UpdateHiddenFieldValues :" + ex.Message);
        }
    }

    /// <summary>
    /// Follows four single-value lookups: object row id to object_id, to page_id, to the member
    /// page set row id, to that page set's pageset_id. Any failure logs and returns "".
    /// </summary>
    private string getPagesetId(string Object_Id)
    {
        string pagesetid = "";

        try
        {
            string pageid = "";
            string cpageid = "";
            string sqlstr = "";

            sqlstr = "select object_id from sy_obj where af_row_id='" + Object_Id.Replace("'", "''") + "'";
            Object_Id = HDD.GetColumnValue(sqlstr);
            sqlstr = "select page_id from sy_pg where object_id='" + Object_Id.Replace("'", "''") + "'";
            pageid = HDD.GetColumnValue(sqlstr);

            sqlstr = "select pageset_id from sy_pgs_mem where page_id='" + pageid.Replace("'", "''") + "'";
            cpageid = HDD.GetColumnValue(sqlstr);

            sqlstr = "select pageset_id from sy_pgs where af_row_id='" + cpageid.Replace("'", "''") + "'";

            pagesetid = HDD.GetColumnValue(sqlstr);

        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("getPagesetId : Error : " + ex.Message);
        }

        return pagesetid;

    }

    /// <summary>
    /// Returns every sy_trans_doc_totals row for the page; it is called with the Page row's
    /// af_row_id. On error it returns null.
    /// </summary>
    private DataRow[] getTotalFields(string pageid)
    {
        DataSet dseTEOTotals = new DataSet();
        DataRow[] myarray = null;


        try
        {
            string sqlstr = "select * from sy_trans_doc_totals where page_id = '" + pageid.Replace("'", "''") + "'";
            dseTEOTotals = HDD.GetDataset(sqlstr);
            myarray = dseTEOTotals.Tables[0].Select();
        }
        catch (Exception Ex)
        {
            LogWriter.WriteLog("Error getTotalFields :" + Ex.Message);
        }

        return myarray;
    }

}
