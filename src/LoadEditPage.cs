using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Profile;
using System.Collections.Generic;
using AjaxControlToolkit;
using System.Globalization;

public class LoadEditPage
{
    /// <summary>
    /// This is only set in the catch of LoadEditData and is never reset, so a later successful call
    /// still reports the old message.
    /// </summary>
    string strErrMessage = "";
    DynamicDisplayI DDI = new DynamicDisplayI();

    public LoadEditPage()
    {

    }
 
    /// <summary>
    /// This function will be the main entry-point for the LoadEditPage class.
    /// This function will iterate thru the pagetable to identify the number of pages to be loaded on the page.
    /// Even though a page can be loaded only once, this function will check to see if record exists and load values
    /// </summary>
    /// <param name="dsePageInfo">Dataset that contains the page definition along with PKs</param>
    /// <param name="frmObj">The form object that will be used to locate the controls</param>
    /// <param name="strKeys">The keys in this string are used to load and display values</param>
    /// <returns>Boolean to indicate if the function's success or failure</returns>
    public bool LoadEditData(DataSet dsePageInfo, HtmlForm frmObj, string strKeys)
    {
        bool bRetValue = true;
        DataTable dtaPageSet;
        DataTable dtaPage;
        DataTable dtaPageKeys;
        DataTable dtaPageCtrl;
        string strPageId = "";
        string strPageAfId = "";
        string strPageKeys = "";
        int iCount;
        string strUTC_Offset;

        string[] arrPageKeys;

        try
        {
            dtaPageSet = dsePageInfo.Tables["PageSet"];
            dtaPage = dsePageInfo.Tables["Page"];
            dtaPageKeys = dsePageInfo.Tables["PageKeys"];
            dtaPageCtrl = dsePageInfo.Tables["PageCtrl"];

            //get the utc offset value. It will be used allover to convert local to utc and vice versa
            strUTC_Offset = DDI.getUserSetting("sy_usr", "time_zone", "sy_timezone", "utc_offset", "timezone_id");

            //Break up the combined key string to id-specific values
            arrPageKeys = strKeys.Split(GlobalValues.PageSetKeyChar);

            // Each Page row takes the key segment at the same position in strKeys, so strKeys must
            // hold at least as many PageSetKeyChar-separated segments as there are Page rows. A
            // shorter string throws inside the loop, which lands in the catch below and makes the
            // call return false.
            for (iCount = 0; iCount < dtaPage.Rows.Count; iCount++)
            {
                strPageId = dtaPage.Rows[iCount]["page_id"].ToString();
                strPageAfId = dtaPage.Rows[iCount]["af_row_id"].ToString();
                strPageKeys = arrPageKeys[iCount];
                DataRow[] dr2 = null;
                // A PageKeys table with no columns would make Select throw on the missing
                // af_row_id column, so dr2 stays null in that case.
                if (dtaPageKeys.Columns.Count != 0)
                {
                    dr2 = dtaPageKeys.Select("af_row_id='" + strPageAfId + "'");
                }
                // Page controls are matched on their page_id holding the page's af_row_id, not its
                // page_id.
                LoadDataPage(dtaPage.Select("page_id='" + strPageId.Replace("'", "''") + @"'"), 
                             dr2,
                             dtaPageCtrl.Select("page_id='" + strPageAfId + "'"), frmObj, strPageKeys,
                             dtaPage, dtaPageKeys, iCount,
                             strUTC_Offset);
            }
        }
        catch (Exception ex)
        {
            // An error on any page stops the pages after it. The message is kept for ErrorMessage.
            bRetValue = false;
            strErrMessage = ex.Message.ToString();
            LogWriter.WriteLog("Error in edit operation : " + ex.ToString());
        }

        return bRetValue;
    }

    private void AddDataTableForAuditLog(ref DataTable dtData)
    {
        if (dtData != null && dtData.Rows.Count > 0)
        {
            // The audit set only ever holds the last page that returned rows, because each
            // non-empty load replaces its tables. An empty or null result leaves the previous
            // snapshot in place. The copy keeps later changes to dtData out of the snapshot.
            GlobalValues.dsAudit.Tables.Clear();
            GlobalValues.dsAudit.Tables.Add(dtData.Copy());
        }
    }

    private bool LoadDataPage(DataRow[] droPage, DataRow[] droPageKeys, DataRow[] droPageCtrl, HtmlForm frmObj
                              , string strPageKeys,
                                DataTable dtaPage, DataTable dtaPageKeys, int intPageSeq,
                                string sUTC_Offset)
    {
        bool bRetValue = true;
        string strSql;
        HDDatabase dbh = new HDDatabase();
        DataTable dtData;

        //Prepare the sql string using keys
        strSql = GetPageSelectSql(droPage, droPageKeys, droPageCtrl, strPageKeys);
        //Select recordset
        dtData = dbh.GetDataTable(strSql, droPage[0]["page_id"].ToString()); //DBHandle

        // The audit snapshot is taken from the freshly selected rows before any value is written
        // to the form.
        AddDataTableForAuditLog(ref dtData);

        showDefaultValues(ref dtData, frmObj, sUTC_Offset);

        FillDataValues(droPage, droPageKeys, droPageCtrl, frmObj, dtData, dtaPage, dtaPageKeys, intPageSeq, sUTC_Offset);
        return bRetValue;
    }

    private string getUserName(string rowid)
    {
        HDDatabase dbh = new HDDatabase();
        DataTable dtb = new DataTable();
        string strName = "";
        try
        {
            // The column used as the user's display name comes from a fixed member row. A blank
            // value falls back to user_id.
            string strCol = dbh.GetColumnValue("sy_acr_mem", "mem_id", "af_row_id='30583eb791cb7d5b'");
            strCol = (strCol.Trim().Length == 0 ? "user_id" : strCol);
            dtb = dbh.GetDataTable("select " + strCol + " from sy_usr where af_row_id='" + (rowid ?? "").Replace("'", "''") + "'");
            if (dtb != null)
            {
                if (dtb.Rows.Count > 0)
                {
                    strName = dtb.Rows[0][0].ToString();
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error in getUserName : " + ex.ToString());
        }
        finally
        {
            dbh = null;
            dtb = null;
        }
        return strName;
    }

    /// <summary>
    /// This function displays the default values created_by, and updated_at.
    /// </summary>
    /// <param name="dtData">This contains the rows of the edit page are in</param>
    /// <param name="frmObj">Reference to the form object</param>
    /// <param name="sUTC_Offset">The UTC Offset value.
    /// Used to display updated_at' date/time value in local time</param>

    private void showDefaultValues(ref DataTable dtData, HtmlForm frmObj, string sUTC_Offset)
    {
        // Only CPY=0 hides the header. Any other CPY value still shows it.
        if (HttpContext.Current.Request.QueryString["CPY"] != null && HttpContext.Current.Request.QueryString["CPY"] == "0")
        {
            return;
        }
        if (dtData == null)
        {
            return;
        }
        if (dtData.Rows.Count < 1)
        {
            return;
        }
        if (!dtData.Columns.Contains("created_by"))
        {
            return;
        }
        // Both created_by and modified_at must be present, or no header is shown.
        if (!dtData.Columns.Contains("modified_at"))
        {
            return;
        }

        try
        {
            HtmlTable tbl = new HtmlTable();
            HtmlTableRow tr = new HtmlTableRow();
            // Only the first data row feeds the header, even on multi-record pages.
            string sName = getUserName(dtData.Rows[0]["created_by"].ToString());
            HtmlTableCell td = new HtmlTableCell();

            //only show the created-by value if a user name was found for it
            if (sName.Trim().Length > 0)
            {
                td.Controls.Add(new LiteralControl("<b>Created By:</b>&nbsp;" + HttpUtility.HtmlEncode(sName)));
                td.Width = "50%";
                tr.Cells.Add(td);
            }
            sName = null;

            td = new HtmlTableCell();
            Localization oLoc = new Localization();
            td.Controls.Add(new LiteralControl("<b>Last updated at:</b>&nbsp;" + oLoc.getDateTime4TimeZone(dtData.Rows[0]["modified_at"].ToString(), sUTC_Offset, false, true)));
            oLoc = null;
            td.Width = "50%";
            td.Align = "center";
            tr.Cells.Add(td);

            //set table properties
            tbl.Rows.Add(tr);
            tr.Attributes.Add("Class", "Dynamic_HtmlTableCell");

            // If the header cell is not on the form, the Add below throws. The exception is logged
            // and no header appears.
            HtmlTableCell headerTDC = (HtmlTableCell)DDI.FindControl(frmObj.Controls, "tdcDefaultFields");
            tbl.Width = "100%";
            tbl.Border = 0;
            tbl.CellPadding = 0;
            tbl.CellSpacing = 0;
            tbl.EnableViewState = false;
            //put them in the header section of the page
            headerTDC.Controls.Add(tbl);
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error in showDefaultValues function. Error: " + ex.Message);
        }
    }

    private string GetPageSelectSql(DataRow[] droPage, DataRow[] droPageKeys, DataRow[] droPageCtrl, string strPageKeys)
    {
        // WARNING! If you modify or make any change to the sql's /where clause,
        // please update the same method in DProcess_Dev.aspx.cs too.
        string strSql = "";
        string strTableName = droPage[0]["page_table_name"].ToString();
        string[] arrKeys;
        string strKeyAttrib = "";
        string strPageKeyWhere = "";
        string strSeqControlAttribs = "";
        int iCount;
        int jCount;
        // Each '~'-separated key becomes an OR'ed af_row_id match. For example, "a~b" on table T
        // gives "[T].[af_row_id] = 'a'  or [T].[af_row_id] = 'b' ". An empty key string still
        // yields one condition, matching af_row_id = ''.
        arrKeys = strPageKeys.Split('~');

        for (jCount = 0; jCount < arrKeys.Length; jCount++)
        {
            strKeyAttrib = "af_row_id";
            strPageKeyWhere = strPageKeyWhere + (jCount > 0 ? " or " : "") + "[" + strTableName + "].[" + strKeyAttrib + "] = '" + (arrKeys[jCount]).Replace("'", "''") + @"' ";
        }
        for (iCount = 0; iCount < droPageCtrl.Length; iCount++)
        {
            // A blank is_seq_control counts as false. Any other value must parse as a boolean, or
            // Convert.ToBoolean throws.
            if (Convert.ToBoolean(droPageCtrl[iCount]["is_seq_control"].ToString() == "" ? "false" : droPageCtrl[iCount]["is_seq_control"].ToString()) == true)
            {
                if (strSeqControlAttribs != "")
                {
                    // The separator closes one bracket and opens the next, and the outer brackets
                    // are added at the end. Sequence attributes x and y therefore become " order
                    // by [x], [y]".
                    strSeqControlAttribs = strSeqControlAttribs + @"], [";
                }
                strSeqControlAttribs = strSeqControlAttribs + ((string)droPageCtrl[iCount]["control_attrib_id"].ToString()).Replace("'", "''");
            }
        }

        strSql = "select * from [" + strTableName + "] where " + strPageKeyWhere;
        if (strSeqControlAttribs != "")
        {
            strSql = strSql + " order by [" + strSeqControlAttribs + "]";
        }
        return strSql;
    }

    /// <summary>
    /// This function is the main function that loads values into controls.
    /// It iterates thru all the data rows and page controls and
    /// calls the function AssignValue with the control that has to be assigned with a value.
    /// </summary>
    /// <returns></returns>
    private bool FillDataValues(DataRow[] droPage, DataRow[] droPageKeys, DataRow[] droPageCtrl,
        HtmlForm frmObj,
        DataTable dtaData, DataTable dtaPage, DataTable dtaPageKeys, int intPageSeq, string sUTC_Offset)
    {
        bool bRetValue = true;
        string strCtrlId = "";
        string strCtrlHtml = "";
        string strActualCtrlId = "";
        string strAttrib_id = "";
        string strDataType = "";
        string strBindID = "";

        // multiple_recs_page must hold a boolean string. An empty value throws FormatException.
        bool bMultipleRecsPage = Convert.ToBoolean(droPage[0]["multiple_recs_page"].ToString());
        string strPageId = droPage[0]["page_id"].ToString();

        HtmlTable tblMain = new HtmlTable();
        // Without the tblDynamicMain table nothing is filled, and the method still returns true.
        if (DDI.FindControl(frmObj.Controls, "tblDynamicMain") != null)
        {
            tblMain = (HtmlTable)DDI.FindControl(frmObj.Controls, "tblDynamicMain");
            // Extra row controls are built only on the first request and only when more than one
            // row came back. Row 1 uses the controls already on the form.
            if (dtaData.Rows.Count > 1 && !frmObj.Page.IsPostBack)
            {
                DDI.LoadPageMember(dtaPage, frmObj, tblMain, droPageCtrl, dtaPageKeys, intPageSeq, 1, dtaData.Rows.Count, null, null);
            }

            DataRow[] dr = null;
            dr = dtaData.Select();

            for (int iRow = 0; iRow < dr.Length; iRow++)
            {
                for (int iMem = 0; iMem < droPageCtrl.Length; iMem++)
                {
                    strCtrlId = droPageCtrl[iMem]["control_attrib_id"].ToString();
                    strCtrlHtml = droPageCtrl[iMem]["control_html"].ToString();
                    strAttrib_id = droPageCtrl[iMem]["control_attrib_id"].ToString();
                    strDataType = droPageCtrl[iMem]["control_attrib_type"].ToString();

                    strBindID = droPageCtrl[iMem]["control_bind_id"].ToString();

                    //WARNING! If you change the below line of code, then please refer to 
                    //DProcess_Dev.aspx.cs:FillDataValues also. 
                    strActualCtrlId = strPageId + @"_" + strCtrlId;
                    // On multi-record pages the control id gets a 1-based row suffix. Page "P",
                    // attribute "name" and the first row give "P_name_1". Single-record pages use
                    // "P_name" for the only row.
                    if (bMultipleRecsPage)
                    {
                        strActualCtrlId = strActualCtrlId + "_" + (iRow + 1).ToString();
                    }
                    // A null column leaves the control with whatever value it already had.
                    if (dr[iRow][strAttrib_id] != DBNull.Value)
                    {
                        // In copy mode (any CPY value, not just "0") af_row_id is handed to the
                        // control as an empty string, so the copied form does not carry the source
                        // row's id. Every data row must also have an owner_id column, or the
                        // indexer throws.
                        AssignValue(strActualCtrlId, strCtrlHtml, (HttpContext.Current.Request.QueryString["CPY"] != null && strAttrib_id == "af_row_id") ? "" : dr[iRow][strAttrib_id].ToString(),
                            strDataType, frmObj,
                            droPageCtrl[iMem]["control_visible"].ToString(), sUTC_Offset, strBindID, dtaPageKeys, dr[iRow]["owner_id"].ToString());
                    }
                }
            }
        }
        return bRetValue;
    }

    /// <summary>
    /// This is the main function that loads values into the controls.
    /// This function will check the control type to see if the control has been defined and 
    /// accordingly load the value into the control
    /// </summary>
    /// <param name="strCtrlId">Control Id to determine which html control to load values</param>
    /// <param name="strCtrlType">This should try to match with one of the values of the ENUM structur</param>
    /// <param name="strCtrlValue"></param>
    /// <param name="frmObj"></param>
    /// <returns></returns>
    private bool AssignValue(string strCtrlId, string strCtrlType, string strCtrlValue,
        string strDataType, HtmlForm frmObj, string control_visible, string sUTC_Offset,
                string strBindID,
                DataTable dtaPageKeys,
                string recordOwner)
    {
        bool bRetVal = true;
        string strUsrValue = "";

        System.Web.UI.Control ctrlObj = DDI.FindControl(frmObj.Controls, strCtrlId);
        if (ctrlObj != null)
        {
            // The stored date is parsed with the current culture, cut to its date part and written
            // as dd-MMM-yyyy. strUsrValue keeps the raw value for dropdown matching.
            if (strDataType.ToUpper() == "DA")
            {
                if (strCtrlValue != "")
                {
                    strUsrValue = strCtrlValue;
                    DateTime usrDate = System.Convert.ToDateTime(strCtrlValue);
                    strCtrlValue = usrDate.ToShortDateString();
                    //since currently we're not converting date to local, lets use the below method
                    //as the other one will not display the date if user's locale is UK.
                    strCtrlValue = DateTime.Parse(strCtrlValue).ToString("dd-MMM-yyyy");
                }
            }

            if (strDataType.ToUpper() == "DT")
            {
                if (strCtrlValue != "")
                {
                    strUsrValue = strCtrlValue;
                    // A DT value is shifted to the user's time zone only when the control is
                    // visible. A hidden DT field keeps the stored value as is.
                    if (Convert.ToBoolean(control_visible == "" ? "false" : control_visible))
                    {
                        strCtrlValue = DDI.getUsersDT(strCtrlValue, sUTC_Offset);
                    }
                }
            }

            // Any control whose control_visible is blank or false must be a HiddenField. Another
            // type throws InvalidCastException here. Nothing between here and LoadEditData catches
            // it, so the remaining pages are not loaded.
            if (!Convert.ToBoolean(control_visible == "" ? "false" : control_visible))
            {
                //we're just adding this block, so that we can show created_at, and created_by dates, even when it is not visible.
                HiddenField hf = (HiddenField)ctrlObj;
                hf.Value = strCtrlValue;
                return true;
            }

            switch (strCtrlType.ToUpper())
            {
                case "AN": //Label control
                    //if it comes in copy mode, then the value should still be displayed.
                    //in all other cases write value
                    if (HttpContext.Current.Request.QueryString["CPY"] != null)
                    {
                    }
                    else
                    {
                        TextBox t_msg = (TextBox)ctrlObj;
                        t_msg.Text = strCtrlValue;
                    }
                    break;
                case "TB": //Textbox control
                case "EM":
                    //if field value is not null then it is a lookup type control
                    if (strBindID != "")
                    {
                        string strDisplayValue = "";
                        HDDatabase dbh = new HDDatabase();
                        BindControl bc = new BindControl();
                        TextBox tb = (TextBox)DDI.FindControl(frmObj.Controls, "txt_" + strCtrlId);

                        HiddenField hfOBRelField = (HiddenField)DDI.FindControl(frmObj.Controls, strCtrlId);
                        string s = bc.GetBindSql(strBindID, false);

                        DataSet ds = new DataSet();
                        ds = dbh.GetDataset(s);
                        if (ds != null)
                        {
                            if (ds.Tables.Count > 0)
                            {
                                if (ds.Tables[0].Rows.Count > 0)
                                {
                                    DataRow[] foundRows = ds.Tables[0].Select("val='" + strCtrlValue.Replace("'","''") + "'");

                                    if (foundRows.Length > 0)
                                    {
                                        strDisplayValue = foundRows[0]["fld"].ToString();
                                    }
                                    else
                                    {
                                        strDisplayValue = "";
                                    }
                                }
                            }
                        }

                        // On a postback the lookup fields keep their posted values. The exception
                        // is when both PK and MK are in the query string, in which case the block
                        // below overwrites them anyway.
                        if (!frmObj.Page.IsPostBack)
                        {
                            hfOBRelField.Value = strCtrlValue;
                            tb.Text = strDisplayValue;
                        }

                        //when user clicks on edit button from list page, then we still want to
                        //overwrite the textbox value. kinda feels weird, but its true. to overwrite
                        //the old value, so this below check is added.
                        if (HttpContext.Current.Request.QueryString["PK"] != null &&
                            HttpContext.Current.Request.QueryString["MK"] != null)
                        {
                            hfOBRelField.Value = strCtrlValue;
                            tb.Text = strDisplayValue;
                        }

                        // This runs after the values are assigned, so on a new record or a copy an
                        // owner_id lookup is replaced by the current session user.
                        SetDefaultValueForOwnerID(ref tb, ref hfOBRelField, strCtrlId);
                        break;
                    }
                    //else it is a normal field
                    if (ctrlObj is HiddenField)
                    {
                        //This textbox region is added for 
                        ////master-detail, where we have a FK field, and need to display name
                        ////of the field instead of af_row_id value as FK field shows currenlty.
                        TextBox tb = (TextBox)DDI.FindControl(frmObj.Controls, "txt_" + strCtrlId);
                        HiddenField hfOBRelField = (HiddenField)DDI.FindControl(frmObj.Controls, strCtrlId);

                        String strObjTableName = "";
                        String strMDAttribute = "";
                        if (dtaPageKeys != null)
                        {
                            if (dtaPageKeys.Rows.Count > 0)
                            {
                                HDDatabase dbh = new HDDatabase();
                                String strMasterObjectId = dtaPageKeys.Rows[0]["master_obj"].ToString();
                                strMDAttribute = dtaPageKeys.Rows[0]["display_att"].ToString();
                                strObjTableName = dbh.GetColumnValue("sy_obj", "object_table"
                                    , "object_id='" + strMasterObjectId + "'");
                                dbh = null;
                            }
                        }

                        if (strObjTableName == "")
                            break;

                        MasterDetail md = new MasterDetail();
                        DataTable dtmd = md.GetMasterDataFromAfrowid(strObjTableName, strCtrlValue);
                        if (dtmd != null)
                        {
                            if (dtmd.Rows.Count > 0)
                            {
                                //we have check to see if value is available inside hiddenfield (hfObRelField)
                                //this is because we have user scenarios where on the selection of FK (ParentSection) field,
                                //only the value should be displayed and actual field value should be our end-user's way.
                                if (hfOBRelField.Value != "")
                                {
                                    DataRow[] drmd = dtmd.Select("af_row_id = '" + hfOBRelField.Value + "'");
                                    if (drmd.Length > 0)
                                    {
                                        tb.Text = drmd[0][strMDAttribute].ToString();
                                        hfOBRelField.Value = drmd[0]["af_row_id"].ToString();
                                    }
                                    else
                                    {
                                        tb.Text = dtmd.Rows[0][strMDAttribute].ToString();
                                        hfOBRelField.Value = strCtrlValue;
                                    }
                                }
                                else
                                {
                                    tb.Text = dtmd.Rows[0][strMDAttribute].ToString();
                                    hfOBRelField.Value = strCtrlValue;
                                }
                            }
                        }
                    }
                    else
                    {
                        TextBox t = (TextBox)ctrlObj;
                        t.Text = strCtrlValue;

                        //to make Dynamic_Upper_Lower class to work properly in edit page
                        if (strDataType == "DA")
                        {
                            // This compares with exact case, unlike the ToUpper checks above, so
                            // only "DA" and "CU" reach these branches.
                            setAjaxDate(t.ID, strCtrlValue, ref DDI, ref frmObj);
                        }
                        else if (strDataType == "CU")
                        {
                            if (strCtrlValue != "")
                            {
                                Localization oLoc = new Localization();
                                try
                                {
                                    // If the value does not convert to a number, the textbox keeps
                                    // the raw value set above.
                                    t.Text = oLoc.getUserCurrency(System.Convert.ToDouble(strCtrlValue));
                                }
                                catch (Exception)
                                {
                                }
                                oLoc = null;
                            }
                        }
                    }
                    break;
                case "TA": //Textarea control
                    TextBox ta = (TextBox)ctrlObj;
                    ta.Text = strCtrlValue;
                    break;
                case "DD": //dropdown with values defined in data tables
                case "DDE":
                    if (ctrlObj is HiddenField)
                    {
                        //This textbox region is added for 
                        ////master-detail, where we have a FK field, and need to display name
                        ////of the field instead of af_row_id value as FK field shows currenlty.
                        TextBox tb = (TextBox)DDI.FindControl(frmObj.Controls, "txt_" + strCtrlId);
                        HiddenField hfOBRelField = (HiddenField)DDI.FindControl(frmObj.Controls, strCtrlId);

                        String strObjTableName = "";
                        String strMDAttribute = "";
                        if (dtaPageKeys != null)
                        {
                            if (dtaPageKeys.Rows.Count > 0)
                            {
                                HDDatabase dbh = new HDDatabase();
                                String strMasterObjectId = dtaPageKeys.Rows[0]["master_obj"].ToString();
                                strMDAttribute = dtaPageKeys.Rows[0]["display_att"].ToString();
                                strObjTableName = dbh.GetColumnValue("sy_obj", "object_table"
                                    , "object_id='" + strMasterObjectId + "'");
                                dbh = null;
                            }
                        }

                        if (strObjTableName == "")
                            break;

                        MasterDetail md = new MasterDetail();
                        DataTable dtmd = md.GetMasterDataFromAfrowid(strObjTableName, strCtrlValue);
                        if (dtmd != null)
                        {
                            if (dtmd.Rows.Count > 0)
                            {
                                //we have check to see if value is available inside hiddenfield (hfObRelField)
                                //this is because we have user scenarios where on the selection of FK (ParentSection) field,
                                //only the value should be displayed and actual field value should be our end-user's way.
                                if (hfOBRelField.Value != "")
                                {
                                    DataRow[] drmd = dtmd.Select("af_row_id = '" + hfOBRelField.Value + "'");
                                    if (drmd.Length > 0)
                                    {

                                        tb.Text = drmd[0][strMDAttribute].ToString();
                                        hfOBRelField.Value = drmd[0]["af_row_id"].ToString();
                                    }
                                    else
                                    {
                                        tb.Text = dtmd.Rows[0][strMDAttribute].ToString();
                                        hfOBRelField.Value = strCtrlValue;
                                    }
                                }
                                else
                                {
                                    tb.Text = dtmd.Rows[0][strMDAttribute].ToString();
                                    hfOBRelField.Value = strCtrlValue;
                                }
                            }
                        }
                    }
                    else
                    {

                        DropDownList ddl = (DropDownList)ctrlObj;

                        // For DDE the stored value is looked up in the bind query, and the
                        // matching item is inserted at the top if the list lacks it. ListItem
                        // equality compares both text and value.
                        if (strCtrlType.ToUpper() == "DDE")
                        {
                            BindControl bc = new BindControl();

                            HDDatabase dbh = new HDDatabase();
                            if (strBindID != "")
                            {
                                string strSql = bc.GetBindSql(strBindID);
                                if (strSql.Trim() != "")
                                {
                                    DataTable dt = dbh.GetDataTable(strSql); //DBHandle
                                    if (dt != null)
                                    {
                                        DataRow[] droBind = dt.Select("Val='" + strCtrlValue.Replace("'", "''") + "'");
                                        if (droBind.Length > 0)
                                        {
                                            ListItem liz = new ListItem(droBind[0]["Fld"].ToString(), droBind[0]["Val"].ToString());
                                            if (!ddl.Items.Contains(liz))
                                            {
                                                ddl.Items.Insert(0, liz);
                                            }
                                            ddl.SelectedValue = liz.Value;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Plain dropdowns holding DA or DT data select by the raw stored
                            // value, because strCtrlValue has already been reformatted for
                            // display.
                            AssignValueForDD(ref ddl, strDataType, strUsrValue, strCtrlValue);
                        }
                    }
                    break;
                case "DA": //textbox type, but automatically added to datepicker control and attached to corresponding calendar
                    TextBox dateLabel = (TextBox)ctrlObj;
                    dateLabel.Text = strCtrlValue;
                    break;
                case "CB": //Checkbox
                    CheckBox cbox = (CheckBox)ctrlObj;
                    if (strCtrlValue == "")
                    {
                        cbox.Checked = false;
                    }
                    else
                    {
                        // A non-empty checkbox value must parse as a boolean, or this throws.
                        cbox.Checked = Convert.ToBoolean(strCtrlValue);
                    }
                    break;
                case "DT": //calendar demo control
                    TextBox dtLabel = (TextBox)ctrlObj;
                    dtLabel.Text = strCtrlValue;
                    break;
                case "PW": //password control
                    TextBox ptb = (TextBox)ctrlObj;
                    // The returned flag says whether original passwords may be shown. The
                    // decrypted value is copied to "pwd_org_" + id only when that flag is on and
                    // the box is showing plain text.
                    bool bOriginalValueSaved = changeTextBoxPropertiesBasedOnSettings(ref ptb,recordOwner);
                    string str = security.decrypt(strCtrlValue);
                    if (bOriginalValueSaved && ptb.TextMode == TextBoxMode.SingleLine)
                    {
                        HiddenField hfOrg = (HiddenField)DDI.FindControl(frmObj.Controls, "pwd_org_" + strCtrlId);
                        if (hfOrg != null)
                        {
                            hfOrg.Value = str;
                        }
                    }
                    ptb.Text = str;
                    break;
                case "HI":
                    ((HtmlInputHidden)ctrlObj).Value = strCtrlValue;
                    break;
                default:
                    // Any control type not listed must be a Label, or the cast throws.
                    Label lblCtrl = (Label)ctrlObj;
                    lblCtrl.Text = strCtrlValue;
                    break;
            }
        }
        return bRetVal;
    }

    /// <summary>
    /// This function was introduced in order to enhance the password management.  If the control visibility
    /// is set to true, then based on the settings of the password management record, the textbox mode is set to password/plain text.
    /// </summary>
    /// <param name="tb">Textbox object (Any control that is sitting on a page that is either an input text or textarea)</param>
    /// <returns></returns>
    private bool changeTextBoxPropertiesBasedOnSettings(ref TextBox tb, string recordOwner)
    {
        bool bOrgPwdSave = false;
        bool bUserRec = false;
        bool bAdminUserRec = false;
        HDDatabase dbh = null;
        TextBoxMode tbMode = TextBoxMode.Password;

        try
        {
            dbh = new HDDatabase();
            // The three flags are read from fixed member rows of one access record. If any of
            // those rows is missing, Select returns an empty array and [0] throws. That exception
            // is caught below, so TextMode is left as it was and the result is whatever
            // bOrgPwdSave held by then.
            DataTable dtPass = dbh.GetDataTable("select af_row_id, mem_value1 from sy_acr_mem where acr_id='3414fd6d80c5ec64'");
            if (dtPass != null && dtPass.Rows.Count > 0)
            {
                bOrgPwdSave = bool.Parse(dtPass.Select("af_row_id='f84a123da0c21f70'")[0]["mem_value1"].ToString());
                bUserRec = bool.Parse(dtPass.Select("af_row_id='7780902c8548473c'")[0]["mem_value1"].ToString());
                bAdminUserRec = bool.Parse(dtPass.Select("af_row_id='ac0f60691c3d909a'")[0]["mem_value1"].ToString());

                // The owner rule takes precedence over the admin rule. With original-value saving
                // off, or with neither rule set, the box is always put in Password mode.
                if (bOrgPwdSave)
                {
                    if (bUserRec)
                    {
                        // A missing user_afrowid in session throws here. The exception is caught
                        // below and leaves TextMode unchanged.
                        if (HttpContext.Current.Session["user_afrowid"].ToString() == recordOwner)
                        {
                            tbMode = TextBoxMode.SingleLine;
                        }
                        else
                        {
                            tbMode = TextBoxMode.Password;
                        }
                    }
                    else if(bAdminUserRec)
                    {
                        if (HttpContext.Current.Session["user_afrowid"].ToString() == "650a333596bbf348")
                        {
                            tbMode = TextBoxMode.SingleLine;
                        }
                        else
                        {
                            tbMode = TextBoxMode.Password;
                        }
                    }
                    else //really not needed, as we're already in bOrgPwdSave == true scenario.
                        if (bOrgPwdSave)
                        {
                            tbMode = TextBoxMode.Password;
                        }
                }
                tb.TextMode = tbMode;
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error in changeTextBoxPropertiesBasedOnSettings: " + ex.Message);
        }
        finally
        {
            dbh = null;
        }

        return bOrgPwdSave;
    }

    /// <summary>
    /// This function is added for AjaxControlToolkit for date and CalendarExtender' dates to be set properly in Edit page
    /// </summary>
    /// <param name="id">control id</param>
    /// <param name="value">value of the control</param>
    /// <param name="ddi">object reference of DynamicDisplayI class</param>
    /// <param name="frmObj">reference to the frm object</param>
    private void setAjaxDate(string id, string value, ref DynamicDisplayI ddi, ref HtmlForm frmObj)
    {
        try
        {
            DateTime dto = new DateTime();
            //label control is being changed to textbox control because we have a issue with fonts when used with  iframes.
            Control c = ddi.FindControl(frmObj.Controls, id);
            if (c != null)
            {
                if (c is TextBox)
                {
                    TextBox tb = (TextBox)c;
                    // The text is parsed with the user's culture and written back in the user's
                    // date format. The calendar receives the same parsed date.
                    dto = DateTime.Parse(value, getUserCulture());
                    tb.Text = dto.ToString(getUserDateFormat());
                }
            }

            c = ddi.FindControl(frmObj.Controls, "ce_ajax_" + id);
            if (c != null)
            {
                if (c is CalendarExtender)
                {
                    CalendarExtender ceo = (CalendarExtender)c;
                    DateTime dtf = DateTime.Parse(value);
                    ceo.SelectedDate = dto;
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error in setAjaxDate function. Error: " + ex.Message);
        }
    }

    /// <summary>
    /// Cascading the same function in DynamicDisplay.cs
    /// </summary>
    /// <param name="value">Utc time</param>
    /// <returns>Local string</returns>
    private string getDateTime4TimeZone(string value)
    {
        // The offset is read from the user settings on every call rather than passed in.
        string UTC_Offset = DDI.getUserSetting("sy_usr", "time_zone"
                                            , "sy_timezone", "utc_offset"
                                            , "timezone_id");

        Localization oLoc = new Localization();
        string strRetValLocal = oLoc.getDateTime4TimeZone(value,
            UTC_Offset, false, true);
        oLoc = null;
        return strRetValLocal;
    }

    /// <summary>
    /// This function will serve as a calling function
    /// </summary>
    /// <returns></returns>
    private string getUserDateFormat()
    {
        Localization oLoc = new Localization();
        string sFormat = oLoc.getDateFormat();
        oLoc = null;
        return sFormat;
    }
    private CultureInfo getUserCulture()
    {
        Localization oLoc = new Localization();
        CultureInfo oCltr = oLoc.getUserCulture();
        oLoc = null;
        return oCltr;
    }

    /// <summary>
    /// This will create the concatenated key string to be used in the prepared SQL's where clause
    /// </summary>
    /// <param name="dtaPageKeys">Datatable with Page Keys information</param>
    /// <param name="dtaPage">Datatable with Page information</param>
    /// <param name="intPageSeq">Page Sequence value</param>
    /// <param name="strPageKeyValues">Concatenated references to the PageKeys table</param>
    /// <returns>A string with delimited PageKeys string values.</returns>
    public string GetPageKey(DataTable dtaPageKeys, DataTable dtaPage, int intPageSeq, string strPageKeyValues)
    {
        string strRetVal = "";
        string strPage = dtaPage.Rows[intPageSeq]["page_id"].ToString();
        string strPageAFId = dtaPage.Rows[intPageSeq]["af_row_id"].ToString();

        string[] arrKeys;
        string[] arrKeyValues;
        arrKeyValues = strPageKeyValues.Split(GlobalValues.PageSetKeyChar);

        DataRow[] drPageKeyList;
        drPageKeyList = dtaPageKeys.Select("page_id='" + strPageAFId + "'");

        // The segments are walked from last to first, but once strRetVal is non-empty the later
        // iterations do nothing. Only the last segment that yields at least one matching key
        // contributes. Keys are compared by position and without regard to case, so both key lists
        // must have at least as many rows as the segment has keys.
        for (int iCount = arrKeyValues.Length - 1; iCount >= 0; iCount--)
        {
            if (strRetVal == "")
            {
                strPage = dtaPage.Rows[iCount]["page_id"].ToString();
                strPageAFId = dtaPage.Rows[iCount]["af_row_id"].ToString();
                arrKeys = arrKeyValues[iCount].ToString().Split(GlobalValues.PageKeyChar);

                DataRow[] drPageKeyAdded;
                drPageKeyAdded = dtaPageKeys.Select("af_row_id='" + strPageAFId + "'");
                for (int iKeyCount = 0; iKeyCount < arrKeys.Length; iKeyCount++)
                {
                    if (drPageKeyList[iKeyCount]["page_key"].ToString().ToLower() == drPageKeyAdded[iKeyCount]["page_key"].ToString().ToLower())
                    {
                        if (strRetVal != "")
                        {
                            strRetVal = strRetVal + GlobalValues.PageKeyChar;
                        }
                        strRetVal = strRetVal + arrKeys[iKeyCount];
                    }
                }
            }
        }
        return strRetVal;
    }

    /// <summary>
    /// This property is used to obtain an error message
    /// </summary>
    public string ErrorMessage
    {
        get { return strErrMessage; }
    }


    public string getMasterDetailKey(string TableName)
    {
        // The master-detail attribute is found in two steps: table name to object row, then object
        // to its first master-detail attribute.
        string strSQL = "Select af_row_id from sy_obj where object_table = '" + (TableName ?? "").Replace("'", "''") + "'";
        HDDatabase dbh = new HDDatabase();
        string strobj_id = dbh.GetColumnValue(strSQL);
        strSQL = "Select attrib_id from sy_obj_mas_detail where object_id = '" + strobj_id + "'";
        string strCtrlId = dbh.GetColumnValue(strSQL);
        return strCtrlId;
    }
    private void SetDefaultValueForOwnerID(ref TextBox Text, ref HiddenField hf, string strActualCtrlId)
    {
        // Both checks can apply to the same field. The second also covers copy mode when PK is
        // present. Owner fields are recognised only by "_owner_id" in the id, in any case.
        if (HttpContext.Current.Request.QueryString["PK"] == null && strActualCtrlId.ToLower().Contains("_owner_id"))
        {
            Text.Text = HttpContext.Current.Session["userid"].ToString();
            hf.Value = HttpContext.Current.Session["user_afrowid"].ToString();
        }
        if (HttpContext.Current.Request.QueryString["CPY"] != null && strActualCtrlId.ToLower().Contains("_owner_id"))
        {
            Text.Text = HttpContext.Current.Session["userid"].ToString();
            hf.Value = HttpContext.Current.Session["user_afrowid"].ToString();
        }
    }

    private void AddafadminInDropDown(ref DropDownList DDL)
    {
        HDDatabase dbh = new HDDatabase();
        ListItem list = null;
        try
        {
            // The extra list item is added only when the current session user is this fixed row,
            // and then only if the list lacks it.
            if (HttpContext.Current.Session["user_afrowid"] != null && HttpContext.Current.Session["user_afrowid"].ToString() == "e51e0327224a2eb9")
            {
                //To get the user name to insert  in to dropdownlist.
                list = new ListItem(dbh.GetColumnValue("select user_id from sy_usr where af_row_id = 'e51e0327224a2eb9'"), "e51e0327224a2eb9");
                if (!DDL.Items.Contains(list))
                {
                    DDL.Items.Add(list);
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : AddafadminInDropDown:" + ex.Message);
        }
        finally
        {
            dbh = null;
            list = null;
        }
    }

    public string GetUserIDFromAfrowid(string af_row_id)
    {
        string strRetval = "";
        HDDatabase dbh = new HDDatabase();
        try
        {
            strRetval = dbh.GetColumnValue("select user_id from sy_usr where af_row_id = '" + (af_row_id ?? "").Replace("'", "''") + "'");
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : getUSeridFromAfrowid :" + ex.Message);
        }
        finally
        {
            dbh = null;
        }
        return strRetval;
    }

    /// <summary>
    /// This method is used to assign values to the DDE contorl.DDE will bind value based on table and bindid.
    /// </summary>
    /// <param name="DDL">Reference to DropDownList</param>
    /// <param name="strBindID">Bind id</param>
    /// <param name="dtBind">The bind datatable, that has values of fld, val</param>
    /// <param name="strvalue">value that has to be set the Control</param>
    /// <returns>Boolean true/false</returns>
    public bool SetValueForDDE(ref DropDownList DDL, string strBindID, DataTable dtBind, string strvalue)
    {
        bool IsSuccess = true;

        BindControl bc = new BindControl();
        HDDatabase dbh = new HDDatabase();
        try
        {
            if (dtBind != null)
            {
                // A supplied bind table wins over the bind id. With neither, the method returns
                // true and leaves the list untouched.
                IsSuccess = AssignValueforDDE(ref DDL, strvalue, dtBind);
            }
            else if (strBindID.Trim() != "")
            {
                string strSql = bc.GetBindSql(strBindID);
                if (strSql.Trim() != "")
                {
                    DataTable dt = dbh.GetDataTable(strSql);
                    IsSuccess = AssignValueforDDE(ref DDL, strvalue, dt);
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : SetValueForDDE :" + ex.Message);
            IsSuccess = false;
        }
        finally
        {
            bc = null;
            dbh = null;
        }
        return IsSuccess;
    }
    
    /// <summary>
    /// This method is used to assign values to the DDE contorl.
    /// </summary>
    /// <param name="DDL">Refernce to Drop Down List</param>
    /// <param name="strvalue">value that has to be set the Control</param>
    /// <param name="dt">The bind datatable, that has values of fld, val</param>
    /// <returns></returns>
    private bool AssignValueforDDE(ref DropDownList DDL, string strvalue, DataTable dt)
    {
        bool IsSuccess = true;
        try
        {
            if (dt != null)
            {
                // A null value is treated as empty. No match returns false and keeps the current
                // selection.
                DataRow[] rows = dt.Select("Val='" + (strvalue ?? "").Replace("'", "''") + "'");
                if (rows.Length > 0)
                {

                    ListItem liz = new ListItem(rows[0]["Fld"].ToString(), rows[0]["Val"].ToString());
                    if (!DDL.Items.Contains(liz))
                    {
                        DDL.Items.Insert(0, liz);
                    }
                    DDL.SelectedValue = liz.Value;
                    IsSuccess = true;
                }
                else
                {
                    IsSuccess = false;
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : AssignValueforDDE :" + ex.Message);
            IsSuccess = false;
        }
        return IsSuccess;
    }

    private void AssignValueForDD(ref DropDownList DD, string strCtrlType, string strActualValue, string strCtrlValue)
    {
        try
        {
            if (DD != null)
            {
                // Setting SelectedValue, or Text, to a value not in the list throws
                // ArgumentOutOfRangeException. That exception is caught and logged below, and the
                // current selection is kept.
                if (DD.Items.Count > 0)
                {
                    if (strCtrlType.ToUpper() == "DA")
                    {
                        DD.SelectedValue = strActualValue;
                    }
                    else if (strCtrlType.ToUpper() == "DT")
                    {
                        DD.SelectedValue = strActualValue;
                    }
                    else
                    {
                        DD.Text = strCtrlValue;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : AssignValueForDD :" + ex.Message);
        }
    }
}
