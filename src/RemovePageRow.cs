using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml.Linq;

/// <summary>
/// This classes removes the selected row of the page which was generated dynamically
/// It removes all row related values and makes all other values maintained in db fit appropriately and saved properly
/// </summary>
public class RemovePageRow
{
    /// <summary>
    /// Holds the session line count read in RemoveRow for transdoc.aspx, before that count is
    /// decremented.
    /// </summary>
    int intpagerowcounttransdoc = 0;
    /// <summary>
    /// Page id of the section being edited. RemoveRow sets it from the hidden field, and the other
    /// methods build control ids from it.
    /// </summary>
    string strDelPageId = "";
	/// <summary>
	/// Keeps no state besides the two fields above, so create one instance for each removal
	/// request.
	/// </summary>
	public RemovePageRow()
	{
	}
    /// <summary>
    /// Main method for removing the row
    /// Performs general initialization
    /// </summary>
    /// <param name="frmObj">Object of the form in which the row has to be removed has</param>
    /// <param name="dsePageInfo">The control and page configuration stored in db for that page</param>
    /// <returns>True, if the line removal is successful</returns>
    public bool RemoveRow(HtmlForm frmObj, DataSet dsePageInfo)
    {
        bool blnRow = true;
        int intDelRowId = -1, intPageRowCount = -1, intControlPerRow = -1;

        HtmlInputHidden herDelPage = (HtmlInputHidden)(frmObj.FindControl("ContentPlaceHolder3").FindControl("hih_DelPageId"));
        // The hidden field is read and then emptied, so a later postback does not repeat the same
        // removal.
        strDelPageId = herDelPage.Value;
        herDelPage.Value = "";

        herDelPage = (HtmlInputHidden)(frmObj.FindControl("ContentPlaceHolder3").FindControl("hih_DelRowId"));
        // The field must hold a whole number. Convert.ToInt32 throws a FormatException on an empty
        // or non-numeric value.
        intDelRowId = Convert.ToInt32(herDelPage.Value);
        herDelPage.Value = "";

        //**** GET PREVIOUS ROWID AND APPEND STARTS ****
        if (HttpContext.Current.Request.Url.AbsoluteUri.ToLower().Contains("transdoc.aspx"))
        {
            // On the document page each line carries its stored row id in "<page>_af_row_id_<n>".
            // It is read here before the values are shifted up, because the shift overwrites it.
            HiddenField hfdafrowid = (HiddenField)(frmObj.FindControl("ContentPlaceHolder3").FindControl(strDelPageId + "_af_row_id_" + intDelRowId));
            string strafrowid = hfdafrowid.Value;
            if (strafrowid != "")
            {
                HiddenField hfdelafrowids = (HiddenField)(frmObj.FindControl("ContentPlaceHolder3").FindControl("hfdelafrowids"));
                string stralafrowids = hfdelafrowids.Value;
                // Builds a ";"-separated list of removed row ids. Each entry is prefixed with ";",
                // so the list starts with ";" even when it was empty before. Lines that were never
                // saved (empty id) are not added.
                hfdelafrowids.Value = stralafrowids + ";" + strafrowid;
            }
        }
        //**** GET PREVIOUS ROWID AND APPEND ENDS ****


        herDelPage = (HtmlInputHidden)(frmObj.FindControl("_sys" + strDelPageId + "_RowCount"));
        intPageRowCount = Convert.ToInt32(herDelPage.Value);

        intPageRowCount = Convert.ToInt32(herDelPage.Value);
        // The form's line counter drops by one here. RemoveTableRow reads it back later.
        herDelPage.Value = (intPageRowCount - 1).ToString();

        if (HttpContext.Current.Request.Url.ToString().ToLower().Contains("transdoc.aspx"))
        {
            // On transdoc.aspx the session count replaces the form counter as the loop bound.
            // Session["hfrowcount"] must be set, or ToString() throws on null.
            intPageRowCount = Convert.ToInt32(HttpContext.Current.Session["hfrowcount"].ToString());
            intpagerowcounttransdoc = intPageRowCount;
            HttpContext.Current.Session["hfrowcount"] = (intPageRowCount - 1).ToString();
        }

        string strDocPageId = "";
        // Single quotes are doubled so the page id is a valid string literal in a DataTable.Select
        // filter.
        DataRow[] droPageInfo = dsePageInfo.Tables["Page"].Select("page_id='" + strDelPageId.Replace("'", "''") + "'");
        if (droPageInfo.Length > 0)
        {
            // The control rows are keyed by the page row's af_row_id, not by its page_id. If no
            // page row matches, the key stays empty and no controls are found.
            strDocPageId = droPageInfo[0]["af_row_id"].ToString();
        }

        // Sorted by control_seq so controls are processed in the order they were laid out.
        DataRow[] droPageCtrl = dsePageInfo.Tables["PageCtrl"].Select("page_id='" + strDocPageId + "'", "control_seq");
        DataRow[] dropage = dsePageInfo.Tables["Page"].Select("page_id='" + strDelPageId.Replace("'", "''") + "'");
        //if control per row is null take default value
        if (dropage[0]["control_per_row"] == DBNull.Value)
        {
            // DBNull falls back to the global defaults for controls per row here and for the view
            // below.
            intControlPerRow = GlobalValues.DefaultControlPerRow;
        }
        else { intControlPerRow = Convert.ToInt32(dropage[0]["control_per_row"].ToString()); }
        string strPageView = "";
        if (dropage[0]["page_view"] == DBNull.Value)
        {
            strPageView = GlobalValues.DefaultPageView;
        }
        else { strPageView = dropage[0]["page_view"].ToString(); }

        // Values are shifted first and table rows removed second. Removing rows first would drop
        // controls the shift still reads from.
        blnRow = ProcessRemoveRow(droPageCtrl, frmObj, strDelPageId, intDelRowId, intPageRowCount, intControlPerRow, strPageView);

        return blnRow;

    }
    /// <summary>
    /// Whole processing of the removing of rows is done here
    /// </summary>
    /// <param name="droPageCtrl">Controls of the current page</param>
    /// <param name="frmObj">Object of the Form in which the row has to be deleted</param>
    /// <param name="strDelPageId">Current Page Id</param>
    /// <param name="intDelRowId">Selected Row</param>
    /// <param name="intPageRowCount">Rows of the page</param>
    /// <param name="intControlPerRow">No.of Controls per row</param>
    /// <param name="strPageView">Page View</param>
    /// <returns>True, if the row is deleted successfully</returns>
    private bool ProcessRemoveRow(DataRow[] droPageCtrl, HtmlForm frmObj, string strDelPageId, int intDelRowId, int intPageRowCount, int intControlPerRow, string strPageView)
    {
        bool blnRow = true;
        // Table rows are removed only if the value shift reported success.
        blnRow = RemoveCtrlValues(droPageCtrl, frmObj, strDelPageId, intDelRowId, intPageRowCount);
        if (blnRow)
        {
            blnRow = RemoveTableRow(droPageCtrl, frmObj, strDelPageId, intDelRowId, intControlPerRow, strPageView);
        }
        return blnRow;
    }

    /// <summary>
    /// Method used to make each next rows controls value to a previous row of the controls
    /// </summary>
    /// <param name="droPageCtrl">Controls of the current page</param>
    /// <param name="frmObj">Object of the Form in which the row control values have to be changed</param>
    /// <param name="strDelPageId">Current Page Id</param>
    /// <param name="intDelRowId">Selected Row</param>
    /// <param name="intPageRowCount">Rows of the page</param>
    /// <returns>True, if the control values are moved successfully</returns>
    private bool RemoveCtrlValues(DataRow[] droPageCtrl, HtmlForm frmObj, string strDelPageId, int intDelRowId, int intPageRowCount)
    {
        bool blnRow = true;
        string strCtrlId = "", strCurrentCtrlId = "", strNextCtrlId = "";
        string strTmpCtrlId = strDelPageId;

        // Each line i takes the values of line i+1, and the last pass clears the final line.
        // Example: with 4 lines and line 2 deleted, i runs 2..3, copying 3→2 and 4→3, and then
        // line 4 is emptied. Line suffixes therefore run up to intPageRowCount.
        for (int i = intDelRowId; i < intPageRowCount; i++)
        {
            //For all the controls of the page
            for (int j = 0; j < droPageCtrl.Length; j++)
            {
                DataRow drCtrl = droPageCtrl[j];
                //Get control Id , Current and Next controls Id's
                strCtrlId = drCtrl["control_attrib_id"].ToString();
                // The path starts below the form's naming container (the master page), which
                // holds ContentPlaceHolder3.
                strCurrentCtrlId = "ContentPlaceHolder3$" + strTmpCtrlId + "_" + strCtrlId + "_" + i;
                strNextCtrlId = "ContentPlaceHolder3$" + strTmpCtrlId + "_" + strCtrlId + "_" + (i + 1);

           
                //Check the existence of current control
                if (frmObj.FindControl(strCurrentCtrlId) != null)
                {
                    switch (drCtrl["control_html"].ToString().ToUpper())
                    {
                        //if that is a Date or Textbox or TextArea, change its id and control values
                        case "DA":
                        case "DT":
                        case "TB":
                        case "TA":
                            // An empty control_visible counts as hidden. Any value other than
                            // "true" or "false" makes Convert.ToBoolean throw.
                            if ((drCtrl["control_visible"].ToString()) != "" ? Convert.ToBoolean(drCtrl["control_visible"].ToString()) : false)
                            {
                                // A bound control keeps its real value in a HiddenField and shows
                                // text in a "txt_"-prefixed TextBox, so both are shifted.
                                if (droPageCtrl[j]["control_bind_id"].ToString() != "")
                                {
                                    HiddenField hfld1 = (HiddenField)(frmObj.FindControl(strCurrentCtrlId));
                                    HiddenField hfld2 = (HiddenField)(frmObj.FindControl(strNextCtrlId));
                                    hfld1.Value = hfld2.Value;

                                    // The ids are reassigned to the "txt_" TextBoxes. Because of
                                    // that, the last-line clear below empties the visible TextBox,
                                    // not the hidden value.
                                    strCurrentCtrlId = "ContentPlaceHolder3$txt_" + strTmpCtrlId + "_" + strCtrlId + "_" + i;
                                    strNextCtrlId = "ContentPlaceHolder3$txt_" + strTmpCtrlId + "_" + strCtrlId + "_" + (i + 1);

                                    TextBox txt1 = (TextBox)(frmObj.FindControl(strCurrentCtrlId));
                                    TextBox txt2 = (TextBox)(frmObj.FindControl(strNextCtrlId));
                                    txt1.Text = txt2.Text;
                                }
                                else
                                {
                                    System.Web.UI.Control cll = frmObj.FindControl(strCurrentCtrlId);
                                    // An unbound control can still be rendered as a HiddenField
                                    // plus a "txt_" TextBox, so the concrete type is checked at
                                    // runtime.
                                    if (cll is HiddenField)
                                    {
                                        HiddenField hfld1 = (HiddenField)(frmObj.FindControl(strCurrentCtrlId));
                                        HiddenField hfld2 = (HiddenField)(frmObj.FindControl(strNextCtrlId));
                                        hfld1.Value = hfld2.Value;

                                        strCurrentCtrlId = "ContentPlaceHolder3$txt_" + strTmpCtrlId + "_" + strCtrlId + "_" + i;
                                        strNextCtrlId = "ContentPlaceHolder3$txt_" + strTmpCtrlId + "_" + strCtrlId + "_" + (i + 1);

                                        TextBox txt1 = (TextBox)(frmObj.FindControl(strCurrentCtrlId));
                                        TextBox txt2 = (TextBox)(frmObj.FindControl(strNextCtrlId));
                                        txt1.Text = txt2.Text;
                                    }
                                    else
                                    {
                                        TextBox txt1 = (TextBox)(frmObj.FindControl(strCurrentCtrlId));
                                        TextBox txt2 = (TextBox)(frmObj.FindControl(strNextCtrlId));
                                        txt1.Text = txt2.Text;
                                    }
                                }
                                // Runs after the copy on the last pass, so line intPageRowCount
                                // keeps no leftover text.
                                if (i == intPageRowCount - 1)
                                {
                                    TextBox txt2 = (TextBox)(frmObj.FindControl(strNextCtrlId));
                                    txt2.Text = "";
                                }
                            }//if for visible textbox
                            else
                            {
                                // Hidden controls are shifted by UpdateHiddenFields, which acts
                                // only on transdoc.aspx.
                                UpdateHiddenFields(strTmpCtrlId, strCtrlId, strCurrentCtrlId, strNextCtrlId, ref frmObj, intPageRowCount, i);
                            } 
                            break;
                        //if the page control is DropDownList
                        case "DD":
                            System.Web.UI.Control ctrl = frmObj.FindControl(strCurrentCtrlId);
                            if ((drCtrl["control_visible"].ToString()) != "" ? Convert.ToBoolean(drCtrl["control_visible"].ToString()) : false)
                            {
                                // A drop-down shown as a HiddenField plus a "txt_" TextBox is
                                // shifted like a bound text control. In that branch the last line
                                // is not cleared here.
                                if (ctrl is HiddenField)
                                {
                                    HiddenField hfld1 = (HiddenField)(frmObj.FindControl(strCurrentCtrlId));
                                    HiddenField hfld2 = (HiddenField)(frmObj.FindControl(strNextCtrlId));
                                    hfld1.Value = hfld2.Value;

                                    strCurrentCtrlId = "ContentPlaceHolder3$txt_" + strTmpCtrlId + "_" + strCtrlId + "_" + i;
                                    strNextCtrlId = "ContentPlaceHolder3$txt_" + strTmpCtrlId + "_" + strCtrlId + "_" + (i + 1);
                                    TextBox txt1 = (TextBox)(frmObj.FindControl(strCurrentCtrlId));
                                    TextBox txt2 = (TextBox)(frmObj.FindControl(strNextCtrlId));
                                    txt1.Text = txt2.Text;
                                }
                                else
                                {
                                    DropDownList ddl1 = (DropDownList)(frmObj.FindControl(strCurrentCtrlId));
                                    DropDownList ddl2 = (DropDownList)(frmObj.FindControl(strNextCtrlId));
                                    // Setting SelectedValue needs a list item with that value,
                                    // otherwise it throws. The same holds for the "" used to clear
                                    // the last line.
                                    ddl1.SelectedValue = ddl2.SelectedValue;
                                    if (i == intPageRowCount - 1)
                                    {
                                        ddl2.SelectedValue = "";
                                    }
                                }
                            }//if control visible
                            else
                            {
                                 UpdateHiddenFields(strTmpCtrlId, strCtrlId, strCurrentCtrlId, strNextCtrlId, ref frmObj, intPageRowCount, i);
                            }
                            break;
                        //if it is Check box
                        case "CB":
                             if ((drCtrl["control_visible"].ToString()) != "" ? Convert.ToBoolean(drCtrl["control_visible"].ToString()) : false)
                             {
                                CheckBox chk1 = (CheckBox)(frmObj.FindControl(strCurrentCtrlId));
                                CheckBox chk2 = (CheckBox)(frmObj.FindControl(strNextCtrlId));
                                chk1.Checked = chk2.Checked;
                                if (i == intPageRowCount - 1)
                                {
                                    // The last line's box is unchecked so the surplus line carries
                                    // no value.
                                    chk2.Checked = false;
                                }
                             }
                             else
                             {
                                UpdateHiddenFields(strTmpCtrlId, strCtrlId, strCurrentCtrlId, strNextCtrlId, ref frmObj, intPageRowCount, i);
                            }

                            break;
                    }
                }
            }
        }
        // When the last line itself is removed no pass runs, so its hidden fields (the row id
        // among them) are emptied here as the last pass empties them.
        if (intDelRowId == intPageRowCount)
        {
            for (int j = 0; j < droPageCtrl.Length; j++)
            {
                HiddenField hfld = new DynamicDisplayI().FindControl(frmObj.Controls, strTmpCtrlId + "_" + droPageCtrl[j]["control_attrib_id"] + "_" + intDelRowId) as HiddenField;
                if (hfld != null)
                {
                    hfld.Value = "";
                }
            }
        }
        return blnRow;
    }
    /// <summary>
    ///  Removes the Table Row for the row which has to be deleted
    /// </summary>
    /// <param name="droPageCtrl">Controls of the current page</param>
    /// <param name="frmObj">Object of the form in which the row has to be removed</param>
    /// <param name="strDelPageId">Current Page Id</param>
    /// <param name="intDelRowId">Selected Row</param>
    /// <param name="intControlPerRow">No. of Controls per Row</param>
    /// <param name="strPageView">Page View</param>
    /// <returns>True, if the deletion is successsful</returns>
    private bool RemoveTableRow(DataRow[] droPageCtrl, HtmlForm frmObj, string strDelPageId, int intDelRowId, int intControlPerRow, string strPageView)
    {
        bool blnFlag = true;
        HtmlTable htaPageTable=null;
        int intControlCnt = 0;
        int intControlRowCnt = -1;
        int intCtrlTblperpage = intControlPerRow; 

        htaPageTable = (HtmlTable)(frmObj.FindControl("ContentPlaceHolder3").FindControl("tbl_" + strDelPageId));
        //counts number of controls available for that page and row.
        for (int intCtrlCtr = 0; intCtrlCtr < droPageCtrl.Length; intCtrlCtr++)
        {
            // Counts visible, non-"HI" controls that exist for the deleted line. control_visible
            // must be "true" or "false" here, because an empty value throws.
            if (Convert.ToBoolean(droPageCtrl[intCtrlCtr]["control_visible"].ToString()) && droPageCtrl[intCtrlCtr]["control_html"].ToString().ToUpper() != "HI")
            {
                if (frmObj.FindControl("ContentPlaceHolder3").FindControl(strDelPageId + "_" + droPageCtrl[intCtrlCtr]["control_attrib_id"].ToString() + "_" + intDelRowId) != null)
                    intControlCnt += 1;
            }
        }
        // Ceiling division gives the number of table rows one line occupies. Example: 7 controls
        // at 3 per row gives 7/3 = 2, the remainder 1 adds one, so 3 rows.
        intControlRowCnt = intControlCnt / intCtrlTblperpage;

        if (intControlCnt % intCtrlTblperpage >= 1)
            intControlRowCnt += 1;

        for (int intIdx = 0; intIdx < intControlRowCnt; intIdx++)
        {
            if (HttpContext.Current.Request.Url.ToString().ToLower().Contains("transdoc.aspx"))
            {
                // Document pages remove a row that sits above the trailing rows, not the very last
                // table row.
                htaPageTable= RemoveRowForTransDoc(droPageCtrl, ref frmObj, strDelPageId, intDelRowId, intControlPerRow, strPageView, htaPageTable);
               
            }
            else
            {
                // Values were already shifted up, so the surplus rows are always taken from the
                // end of the table.
                htaPageTable.Rows.RemoveAt(htaPageTable.Rows.Count - 1);
            }
        }
        HtmlInputHidden herPageCount = (HtmlInputHidden)(frmObj.FindControl("_sys" + strDelPageId + "_RowCount"));

        if (HttpContext.Current.Request.Url.ToString().ToLower().Contains("transdoc.aspx"))
        {
            // The form counter is synced to the session count, which was already decremented in
            // RemoveRow.
            herPageCount.Value = HttpContext.Current.Session["hfrowcount"].ToString();            
            if (Convert.ToInt32(HttpContext.Current.Session["hfrowcount"].ToString()) == 1)
            {
                // Two trailing table rows follow the lines, plus any extra rows counted in
                // hfdeladditionalrows. The lone remaining line sits at that offset from the end.
                int pagerowcount = 2;
                if (strPageView == "1")
                {
                    if (frmObj.FindControl("ContentPlaceHolder3$hfdeladditionalrows") != null)
                    {
                        HtmlInputHidden hfd_delrows = (HtmlInputHidden)(frmObj.FindControl("ContentPlaceHolder3$hfdeladditionalrows"));
                        int delnoofrows = Convert.ToInt32(hfd_delrows.Value);
                        pagerowcount = pagerowcount + delnoofrows;
                    }
                
                    // With one line left, this clears the controls in the cell after the data
                    // columns. View "1" uses one cell per control, view "2" uses two
                    // (intControlPerRow*2), and the cell sits one past those.
                    htaPageTable.Rows[htaPageTable.Rows.Count - pagerowcount].Cells[intCtrlTblperpage + 1].Controls.Clear();
                }
                if (strPageView == "2")
                {
                    htaPageTable.Rows[htaPageTable.Rows.Count - pagerowcount].Cells[intControlPerRow * 2 + 1].Controls.Clear();
                }
            }
        }
        else
        {
            // On other pages no trailing rows exist, so the lone line is the last table row.
            if (herPageCount.Value == "1")
            {
                if (strPageView == "1")
                {
                    htaPageTable.Rows[htaPageTable.Rows.Count - 1].Cells[intCtrlTblperpage + 1].Controls.Clear();
                }
                if (strPageView == "2")
                {
                    htaPageTable.Rows[htaPageTable.Rows.Count - 1].Cells[intControlPerRow * 2 + 1].Controls.Clear();
                }
            }
        }
        return blnFlag;
    }

    /// <summary>
    /// Removes the default fields like created_by, modified_by..etc
    /// </summary>
    /// <param name="droPageCtrl">Controls of the current page</param>
    /// <param name="frmObj">Object of the form in which the row has to be deleted</param>
    /// <param name="strDelPageId">Current Page Id</param>
    /// <param name="intDelRowId">Selected Row</param>
    /// <param name="intPageRowCount">Rows of the page</param>
    /// <returns>True, if all the default fieds removed successfully</returns>
    private bool RemoveDefaultFields(DataRow[] droPageCtrl, HtmlForm frmObj, string strDelPageId, int intDelRowId, int intPageRowCount, int removerow)
    {
        bool bln = true;

        string strCtrlId = "";
        string strCurrentCtrlId = "", strNextCtrlId = "";
        string strTmpCtrlId = strDelPageId;
        // Shifts the per-line system fields (row id, created/modified by and at) up one line with
        // the same i→i+1 rule as the visible values. It then clears the last line.
        for (int i = intDelRowId; i < intPageRowCount; i++)
        {
            strCtrlId = "af_row_id";
            strCurrentCtrlId = strTmpCtrlId + "_" + strCtrlId + "_" + i;
            strNextCtrlId = strTmpCtrlId + "_" + strCtrlId + "_" + (i + 1);
            if (frmObj.FindControl(strCurrentCtrlId) != null)
            {
                HiddenField hfld1 = (HiddenField)(frmObj.FindControl(strCurrentCtrlId));
                HiddenField hfld2 = (HiddenField)(frmObj.FindControl(strNextCtrlId));
                hfld1.Value = hfld2.Value;
                if (i == intPageRowCount - 1)
                {
                    hfld2.Value = "";
                }
                HiddenField hfld11 = (HiddenField)(frmObj.FindControl(strTmpCtrlId + "_created_by_" + i.ToString()));
                HiddenField hfld22 = (HiddenField)(frmObj.FindControl(strTmpCtrlId + "_created_by_" + (i + 1).ToString()));
                hfld11.Value = hfld22.Value;
                if (i == intPageRowCount - 1)
                {
                    hfld22.Value = "";
                }

                HiddenField hfld33 = (HiddenField)(frmObj.FindControl(strTmpCtrlId + "_modified_by_" + i.ToString()));
                HiddenField hfld44 = (HiddenField)(frmObj.FindControl(strTmpCtrlId + "_modified_by_" + (i + 1).ToString()));
                hfld33.Value = hfld44.Value;
                if (i == intPageRowCount - 1)
                {
                    hfld44.Value = "";
                }
                HiddenField hfld55 = (HiddenField)(frmObj.FindControl(strTmpCtrlId + "_created_at_" + i.ToString()));
                HiddenField hfld66 = (HiddenField)(frmObj.FindControl(strTmpCtrlId + "_created_at_" + (i + 1).ToString()));
                hfld55.Value = hfld66.Value;
                if (i == intPageRowCount - 1)
                {
                    hfld66.Value = "";
                }
                HiddenField hfld77 = (HiddenField)(frmObj.FindControl(strTmpCtrlId + "_modified_at_" + i.ToString()));
                HiddenField hfld88 = (HiddenField)(frmObj.FindControl(strTmpCtrlId + "_modified_at_" + (i + 1).ToString()));
                hfld77.Value = hfld88.Value;
                if (i == intPageRowCount - 1)
                {
                    hfld88.Value = "";
                }

            }
        }
        // Removes the system fields of line removerow from the form. Any exception is swallowed,
        // so a missing control does not stop the removal.
        try
        {
            //Remove the last fields afrowid,createdby,modified by,created on,modified on
            string afrowid = strDelPageId + "_af_row_id_" + removerow;
            System.Web.UI.Control lastafrowidsrno = frmObj.FindControl(afrowid);
            if (lastafrowidsrno != null)
            {
                frmObj.Controls.Remove(lastafrowidsrno);
                lastafrowidsrno = null;
            }
            string createdby = strDelPageId + "_created_by_" + removerow;
            System.Web.UI.Control lastcreatedbysrno = frmObj.FindControl(createdby);
            if (lastcreatedbysrno != null)
            {
                frmObj.Controls.Remove(lastcreatedbysrno);
                lastcreatedbysrno = null;
            }
            string modifiedby = strDelPageId + "_modified_by_" + removerow;
            System.Web.UI.Control lastmodifiedbysrno = frmObj.FindControl(modifiedby);
            if (lastmodifiedbysrno != null)
            {
                frmObj.Controls.Remove(lastmodifiedbysrno);
                lastmodifiedbysrno = null;
            }
            string createdon = strDelPageId + "_created_at_" + removerow;
            System.Web.UI.Control lastcreatedonsrno = frmObj.FindControl(createdon);
            if (lastcreatedonsrno != null)
            {
                frmObj.Controls.Remove(lastcreatedonsrno);
                lastcreatedonsrno = null;
            }
            string modifiedon = strDelPageId + "_modified_at_" + removerow;
            System.Web.UI.Control lastmodifiedonsrno = frmObj.FindControl(modifiedon);
            if (lastmodifiedonsrno != null)
            {
                frmObj.Controls.Remove(lastmodifiedonsrno);
                lastmodifiedonsrno = null;
            }
        }
        catch
        {

        }

        return bln;
    }
    /// <summary>
    /// Removes Rows for Transdoc page
    /// </summary>
    /// <param name="droPageCtrl">Controls of the current page</param>
    /// <param name="frmObj">Object of the form in which the row has to be deleted</param>
    /// <param name="strDelPageId">Current Page Id</param>
    /// <param name="intDelRowId">Selected Row</param>
    /// <param name="intControlPerRow">No. of Controls per Row</param>
    /// <param name="strPageView">Page View</param>
    /// <param name="htaPageTable">Table which is Html</param>
    /// <returns>Page Table Html of the Transdoc page after row deletion</returns>
    private HtmlTable RemoveRowForTransDoc(DataRow[] droPageCtrl, ref HtmlForm frmObj, string strDelPageId, int intDelRowId, int intControlPerRow, string strPageView, HtmlTable htaPageTable)
    {
       
        // Skips the two trailing table rows. Example: with 10 rows and hfdeladditionalrows = 1,
        // index 10-(1+2)=7 is removed.
        int removerow = htaPageTable.Rows.Count - 2;
        if (frmObj.FindControl("ContentPlaceHolder3$hfdeladditionalrows") != null)
        {
            HtmlInputHidden hfd = (HtmlInputHidden)(frmObj.FindControl("ContentPlaceHolder3$hfdeladditionalrows"));
            // hfdeladditionalrows must hold an integer when the control exists.
            int delnoofrows = Convert.ToInt32(hfd.Value);
            removerow = htaPageTable.Rows.Count - (delnoofrows + 2);
        }

        if (htaPageTable.Rows[removerow].Cells.Count > 0)
        {
            for (int index = 0; index < htaPageTable.Rows[removerow].Cells.Count; index--, index++)
            {
                if (htaPageTable.Rows[removerow].Cells[index].Controls.Count > 0)                
                 {
                     for (int cellcontrolsindex = 0; cellcontrolsindex < htaPageTable.Rows[removerow].Cells[index].Controls.Count; cellcontrolsindex++)
                        { 
                          System.Web.UI.Control mycontrol = htaPageTable.Rows[removerow].Cells[index].Controls[cellcontrolsindex];
                          if (mycontrol != null)
                          {
                              // Validators are disabled and unlinked before removal, so none of
                              // them still points at a control that is no longer rendered.
                              if (mycontrol is RequiredFieldValidator)
                              {
                                  RequiredFieldValidator myvalidator=(RequiredFieldValidator)mycontrol;
                                  myvalidator.Enabled = false;
                                  myvalidator.EnableClientScript = false;                    
                                  myvalidator.ControlToValidate = "";
                              }
                              // The callout extender is unhooked the same way, because its
                              // TargetControlID would name a removed validator.
                              if (mycontrol is AjaxControlToolkit.ValidatorCalloutExtender)
                              {
                                  AjaxControlToolkit.ValidatorCalloutExtender myvalextender = (AjaxControlToolkit.ValidatorCalloutExtender)mycontrol;
                                  myvalextender.Enabled = false;
                                  myvalextender.TargetControlID = "";
                              }
                                htaPageTable.Rows[removerow].Cells[index].Controls.Remove(mycontrol);
                                mycontrol = null;
                            }
                        }                       
                    
                   }
                    System.Web.UI.HtmlControls.HtmlTableCell mycell = htaPageTable.Rows[removerow].Cells[index];
                    htaPageTable.Rows[removerow].Cells.Remove(mycell);
            }
        }
        // The row itself is removed once its cells are emptied. The returned table is the same
        // instance with one row fewer.
        htaPageTable.Rows.RemoveAt(removerow);
        return htaPageTable;
    }
    /// <summary>
    /// This method is called only when the control to be deleted is not visible
    /// It copies the value of the next row's hidden field into the current row's hidden field and removes the last one.
    /// </summary>
    /// <param name="strPageId">The current page id</param>
    /// <param name="strCtrlId">The control which has to be deleted</param>
    /// <param name="strCurrentCtrlId">The current control to get its control value assigned.</param>
    /// <param name="strNextCtrlId">The next control's value which replaces the current control's value</param>
    /// <param name="frmObj">The form object in which the page exists</param>
    /// <param name="intPageRowCount">The total number of rows of the page</param>
    /// <param name="i">The ctr used for assigning values</param>
    private void UpdateHiddenFields(string strPageId, string strCtrlId, string strCurrentCtrlId, string strNextCtrlId, ref HtmlForm frmObj, int intPageRowCount, int i)
    {
        try
        {
            // Acts only on transdoc.aspx. Elsewhere hidden controls are left as they are.
            if (HttpContext.Current.Request.Url.ToString().ToLower().Contains("transdoc.aspx"))
            {
                // Uses plain ids without the container prefix, because DynamicDisplayI.FindControl
                // searches the control tree by these ids.
                strCurrentCtrlId = strPageId + "_" + strCtrlId + "_" + i;
                strNextCtrlId = strPageId + "_" + strCtrlId + "_" + (i + 1);
                DynamicDisplayI ddi = new DynamicDisplayI();
                if (ddi.FindControl(frmObj.Controls, strCurrentCtrlId) != null && ddi.FindControl(frmObj.Controls, strNextCtrlId) != null)
                {
                    HiddenField hfld1 = (HiddenField)ddi.FindControl(frmObj.Controls, strCurrentCtrlId);
                    HiddenField hfld2 = (HiddenField)ddi.FindControl(frmObj.Controls, strNextCtrlId);
                    hfld1.Value = hfld2.Value;
                    // On the last pass the surplus hidden field is emptied and taken off the
                    // form's top-level Controls.
                    if (i == intPageRowCount - 1)
                    {
                        hfld2.Value = "";
                        frmObj.Controls.Remove(hfld2);
                        hfld2 = null;
                    }
                }
            }
        }
        catch
        {

        }
    }
    /// <summary>
    /// This method removesall the hidden values of the row after deletion
    /// </summary>
    /// <param name="droPageCtrl">The page controls</param>
    /// <param name="frmObj">The form in which the page exists</param>
    /// <param name="strDelPageId">Page id</param>
    /// <param name="intDelRowId">The current deleted row id</param>
    /// <param name="intPageRowCount">Number of page rows</param>
    /// <param name="removerow">The row id of the row which has to be removed.It is same along with the delrowid for the last row</param>
    private void RemoveHiddenFieldValues(DataRow[] droPageCtrl, ref HtmlForm frmObj, string strDelPageId, int intDelRowId, int intPageRowCount, int removerow)
    {
        try
        {
            string strCtrlId = "";
            string strCurrentCtrlId = "", strNextCtrlId = "";
            string strTmpCtrlId = strDelPageId;
            // For each line from the deleted one onward, invisible controls copy the next line's
            // hidden value. The control for line removerow is then removed from the form.
            for (int i = intDelRowId; i < intPageRowCount; i++)
            {
                foreach (DataRow drCtrl in droPageCtrl)
                {
                     if (!((drCtrl["control_visible"].ToString()) != "" ? Convert.ToBoolean(drCtrl["control_visible"].ToString()) : false))
                    
                    {
                        strCtrlId = drCtrl["control_id"].ToString();
                        strCurrentCtrlId = strTmpCtrlId + "_" + strCtrlId + "_" + i;
                        strNextCtrlId = strTmpCtrlId + "_" + strCtrlId + "_" + (i + 1);
                        if (frmObj.FindControl(strCurrentCtrlId) != null && frmObj.FindControl(strNextCtrlId) != null)
                        {

                            HiddenField hfld1 = (HiddenField)(frmObj.FindControl(strCurrentCtrlId));
                            HiddenField hfld2 = (HiddenField)(frmObj.FindControl(strNextCtrlId));
                            hfld1.Value = hfld2.Value;
                            if (i == intPageRowCount - 1)
                            {
                                hfld2.Value = "";
                            }
                        }
                       string lasthiddenid=strDelPageId + "_" + strCtrlId + "_" + removerow;
                       System.Web.UI.Control hiddenctrl = frmObj.FindControl(lasthiddenid);
                        if (hiddenctrl != null)
                        {
                            frmObj.Controls.Remove(hiddenctrl);
                            hiddenctrl = null;
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Errors are logged and not rethrown, so the removal goes on without the remaining
            // hidden fields.
            LogWriter.WriteLog("Error : RemoveHiddenFieldValues :" + ex.Message);
        }
    }

    

}
