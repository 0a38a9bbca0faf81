using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections;
using Infragistics.WebUI.UltraWebGrid;
using System.Text;
public class GenerateGrid
{
    /// <summary>
    /// Database helper shared across methods. Many methods assign a fresh instance before use, but
    /// getQStext, getQSvalues, getQuickSrchAFROWID, addHeaderForChildGrids, getObjectSearchSQL and
    /// PagesetQuickSearchSql use whatever instance is already here, so they depend on an earlier
    /// assignment such as the one at the top of DisplayPage.
    /// </summary>
    HDDatabase HDD;
    /// <summary>
    /// Security helper. DisplayPage, BuildGrid, BuildQuickSearch and the six-argument GetSelectFlds
    /// assign it; the three-argument GetSelectFlds only reads it, which works because DisplayPage
    /// sets it before calling PageSetSelectSql.
    /// </summary>
    security HDS;
    DynamicDisplayI DDI = new DynamicDisplayI();
    DataTable dtaPageSrch;
    /// <summary>
    /// The user's UTC offset, read through the sy_usr.time_zone to sy_timezone.utc_offset setting.
    /// It stays empty until DisplayPage or the long DataRow overload loads it, and every dt-type
    /// value is converted with it.
    /// </summary>
    string sUTC_Offset = "";
    /// <summary>
    /// Filled by loadCurrencySettings. changeCurrencyToDBValue reads index 0 as the user's rate,
    /// index 1 as the currency code and index 2 as the corporate rate, so the order of entries
    /// matters.
    /// </summary>
    public ArrayList currencyCode_Rate = new ArrayList();

    public GenerateGrid()
    {
    }

    /// <summary>
    /// Looks up the user's currency row through sy_usr.currency_id into sy_currency, asking for
    /// c_rate then c_code, and replaces the whole list, so repeated calls do not accumulate
    /// entries.
    /// </summary>
    public void loadCurrencySettings()
    {
        ArrayList colNames = new ArrayList();
        colNames.Add("c_rate");
        colNames.Add("c_code");
        currencyCode_Rate = DDI.getUserSetting("sy_usr", "currency_id", "sy_currency", colNames, "c_code");
        // The corporate value goes last. Its index therefore depends on how many entries
        // getUserSetting returned, which is why changeCurrencyToDBValue checks the count before
        // reading index 2.
        currencyCode_Rate.Add(DDI.getCorporateCurrency());
    }
    /// <summary>
    ///  sort every datatable in the dataset  on coln.
    /// </summary>
    private DataSet sortData(DataSet dsInp, string colName)
    {
        // Builds a new DataSet in the same table order: a table that has colName gets a clone
        // filled from its descending view, and any other table is deep-copied with Copy.
        DataSet dsSorted = new DataSet();
        foreach (DataTable dt in dsInp.Tables)
        {
            if (dt.Columns.Contains(colName))
            {
                DataView dv = dt.DefaultView;
                // Setting Sort on DefaultView changes the input table's default view as well, so
                // the caller's table keeps this descending sort after the method returns.
                dv.Sort = colName + " desc";
                DataTable sortedDt = dv.Table.Clone();
                foreach (DataRowView drv in dv)
                {
                    sortedDt.Rows.Add(drv);
                }
                dsSorted.Tables.Add(sortedDt);
            }
            else
            {
                dsSorted.Tables.Add(dt.Copy());
            }
        }

        return dsSorted;
    }


    private void fillMasterValues(ref DataSet dsData, ref DataTable dtMaster, string StoredField, string DisplayField, string AssignToField)
    {
        // Walks every row of the first table and replaces the value in AssignToField with the
        // DisplayField of the master row whose af_row_id equals that value. For example, "c12"
        // becomes the master row's name, or the fixed not-available text when no master row
        // matches. Only the first match is used.
        foreach (DataRow dr in dsData.Tables[0].Rows)
        {
            DataRow[] drMaster = dtMaster.Select("af_row_id='" + dr[AssignToField].ToString() + "'");
            if (drMaster.Length > 0)
            {
                // The lookup key is overwritten in place, so after this pass the column holds
                // display text and can no longer be used to find the master row again.
                dr[AssignToField] = drMaster[0][DisplayField];
            }
            else
            {
                dr[AssignToField] = "Master record not available";
            }
        }
    }


    public void populateMasterFieldValues(ref DataSet dsData, ref DataTable dtSrchInfo, ref DataTable dtPageKeys)
    {
        // For each page key, finds the search columns whose search_attrib_id equals the key's
        // attrib_id, loads the whole master table named by sy_obj.object_table for the key's
        // master_obj, and maps that column to the key's display_att through fillMasterValues.
        DataRow[] drPageSearch;
        int i;
        foreach (DataRow dr in dtPageKeys.Rows)
        {
            drPageSearch = dtSrchInfo.Select("search_attrib_id='" + dr["attrib_id"].ToString() + "'");

            if (drPageSearch.Length > 0)
            {
                for (i = 0; i < drPageSearch.Length; i++)
                {
                    HDD = new HDDatabase();
                    // The master table is reloaded once for each matching search row, not once per
                    // key, so a key with several matching columns repeats the same full-table
                    // query.
                    DataTable dtMaster = HDD.GetDataTable("select * from " + HDD.GetColumnValue("select object_table from sy_obj where object_id='" + dr["master_obj"].ToString() + "'"));
                    fillMasterValues(ref dsData, ref dtMaster, dr["attrib_id"].ToString(), dr["display_att"].ToString(), drPageSearch[i]["search_attrib_name"].ToString());
                }
            }
        }
    }
    public string getUserDisplayName()
    {
        HDD = new HDDatabase();
        // Reads the configured user display column (mem_id) from a fixed sy_acr_mem row. Callers
        // splice the result into SQL as a column expression, for example "select *, user_id as
        // display_name from sy_usr".
        string UserDisplayFIeld = HDD.GetColumnValue("sy_acr_mem", "mem_id", "af_row_id='30583eb791cb7d5b'");
        UserDisplayFIeld = (UserDisplayFIeld.Trim().Length == 0 ? "user_id" : UserDisplayFIeld);//if no grid layout field is specified then show user id
        return UserDisplayFIeld;
    }
    /// <summary>
    /// it constructs mddsv grid for form.
    /// </summary>
    public bool DisplayPage(string strPageSetId, HtmlForm frmObj)
    {
        HDD = new HDDatabase();
        HDS = new security();
        // The rights flags start false and are set by getPagesetRights. Create keeps controlling
        // the add buttons at the end of this method even when canAccess is false, in which case
        // the grid is skipped and the buttons are hidden.
        bool canAccess = false, Create = false, Edit = false, Delete = false;
        //   Check for page right, if does not have right for this display not available
        HDS.getPagesetRights(strPageSetId, ref canAccess, ref Create, ref Edit, ref Delete);

        //get the timezone offset
        sUTC_Offset = DDI.getUserSetting("sy_usr", "time_zone", "sy_timezone", "utc_offset", "timezone_id");
        // Currency settings are loaded before any value is formatted, because the grid's cu
        // columns and the quick-search currency filter both read currencyCode_Rate.
        loadCurrencySettings();
        bool bReturnVal = true;

        if (canAccess)
        {
            PageInfoLoad PgInfo = new PageInfoLoad();
            DataSet dsePageInfo = PgInfo.GetPageSetPagesSrchInfo(strPageSetId);

            DataTable PageSetInfo = dsePageInfo.Tables["PageSet"];
            DataTable dtaPage = dsePageInfo.Tables["Page"];
            DataTable dtaPageKeys = dsePageInfo.Tables["PageKeys"];
            DataTable dtaPageSrch = dsePageInfo.Tables["PageSrch"];
            DataTable hmtPageControls = dsePageInfo.Tables["Page Controls"];
            // Page size comes from a configuration row. An empty or "0" value falls back to 8, for
            // example "25" gives 25 rows per page, and a non-numeric value makes int.Parse throw.
            // Because "0" is excluded, the later paging divisions do not see zero from this path.
            string intNoOfRecordsPerPage = HDD.getAcrMemValue("6", "1");
            if (intNoOfRecordsPerPage != "" && intNoOfRecordsPerPage != "0")
            {
                GlobalValues.intNoOfRecordsPerPage = int.Parse(intNoOfRecordsPerPage);
            }
            else
            {
                GlobalValues.intNoOfRecordsPerPage = 8;
            }


            // Request["PK"] searches query string, form, cookies and server variables. Without PK
            // this is a top-level list rather than a child grid under a master record, so only
            // then are the quick-search dropdowns built.
            if (HttpContext.Current.Request["PK"] == null)
            {

                BuildQuickSearch(dtaPage, dtaPageSrch, strPageSetId, frmObj);
            }
            

            Hashtable hsDatatype = new Hashtable();

            // Returns the SELECT with a WHERE clause already present, or an empty string when no
            // page has search rows or no fields are readable. It also fills hsDatatype with
            // alias-to-type pairs, which the header and cell formatting read later.
            string strSelect = PageSetSelectSql(dtaPage, dtaPageKeys, dtaPageSrch, ref hmtPageControls, ref hsDatatype, "");
            if (strSelect != "")
            {
                //Get the Quick Search filter  and append to strSelect
                if (frmObj.Page.IsPostBack)
                {
                    // The quick-search filter is applied only on postback. On a first GET the
                    // dropdowns may be preselected from the query string, but the data is not yet
                    // filtered by them.
                    strSelect = strSelect + PagesetQuickSearchSql(dtaPageSrch, frmObj);
                }


                // Row-level security is appended before any ORDER BY below, so the ORDER BY stays
                // last in the statement.
                strSelect = strSelect + HDS.GridRowLevelSecuritySql(dtaPage);

                DataSet dseObj = new DataSet();
                //if page_table_name is sy_notes then modify sql to sort on notes_date
                if (dtaPage.Rows[0]["page_table_name"].ToString() == "sy_notes")
                {
                    // Notes sort newest first on notes_date. The column is qualified with the
                    // first page id, which GetTableNames uses as the table alias.
                    strSelect = strSelect.TrimEnd() + " order by [" + dtaPage.Rows[0]["page_id"].ToString() + "].[notes_date] desc";
                    dseObj = HDD.GetDataset(strSelect);
                }
                else
                {
                    // Other pages sort on modified_at, or modified_date when only that control
                    // exists. Without either, the SQL has no ORDER BY and only the in-memory
                    // session sort applies.
                    string sSortOrder = GetModifiedFields(ref dtaPage, ref hmtPageControls);
                    if (sSortOrder != "")
                    {
                        strSelect = strSelect.TrimEnd() + " order by " + sSortOrder;
                    }

                    dseObj = HDD.GetDataset(strSelect, true);
                }
                // With no result tables the method returns false at once, so the help image,
                // additional sections and add-button checks are skipped on this path.
                if (dseObj.Tables.Count == 0) return false;

                // Post-processes display values page by page, using the same list_flag=1 rows in
                // search_seq order as GetSelectFlds. The result column name is search_attrib_name
                // when set, else search_attrib_id, which matches the alias GetSelectFlds gave it.
                for (int i = 0; i < dtaPage.Rows.Count; i++)
                {
                    string strPageId = dtaPage.Rows[i]["page_id"].ToString();
                    string strSearchId, strBindId;
                    DataRow[] drSrch = dtaPageSrch.Select("page_id='" + strPageId.Replace("'", "''") + "' and list_flag=1", "search_seq");
                    for (int j = 0; j < drSrch.Length; j++)
                    {
                        strSearchId = drSrch[j]["search_attrib_name"].ToString();
                        if (strSearchId == "")
                        {
                            strSearchId = drSrch[j]["search_attrib_id"].ToString();
                        }

                        // User-reference columns hold sy_usr row ids. Every user is loaded once
                        // with the configured display expression aliased as display_name, and each
                        // id is replaced with that name.
                        if (drSrch[j]["search_attrib_id"].ToString() == "created_by" || drSrch[j]["search_attrib_id"].ToString() == "modified_by" || drSrch[j]["search_attrib_id"].ToString() == "owner_id")
                        {
                            string UserDisplayFIeld = getUserDisplayName();
                            DataTable dtUser = HDD.GetDataTable("select *, " + UserDisplayFIeld + " as display_name from sy_usr");
                            string dt_Id = "";
                            string dt_Name = "";
                            foreach (DataRow dr in dseObj.Tables[0].Rows)
                            {
                                // The lookup is skipped while consecutive rows carry the same id,
                                // reusing the last name found, so runs of equal ids cost a single
                                // Select.
                                if (dt_Id != dr[strSearchId].ToString())
                                {
                                    dt_Id = dr[strSearchId].ToString();
                                    DataRow[] drResult = dtUser.Select("af_row_id='" + dt_Id + "'");
                                    if (drResult.Length > 0)
                                    {
                                        dt_Name = drResult[0]["display_name"].ToString();
                                    }
                                    drResult = null;
                                }
                                dr[strSearchId] = dt_Name;
                            }
                            dtUser.Dispose();
                            dtUser = null;
                        }


                        // A non-empty control_bind_id names a sy_bnd row whose bind_value,
                        // bind_text and bind_table describe the id column, the display column and
                        // the lookup table.
                        strBindId = drSrch[j]["control_bind_id"].ToString();

                        if (strBindId != "")
                        {
                            string strValue = drSrch[j]["search_attrib_name"].ToString();
                            string strIdCol = "";
                            string strDispCol = "";
                            string strTableName = "";
                            DataRow drBind = null;
                            if (strBindId != "")
                            {
                                drBind = HDD.GetTableRow("select * from sy_bnd where bind_id=" + strBindId);
                            }
                            if (drBind != null)
                            {
                                strIdCol = drBind["bind_value"].ToString();
                                strDispCol = drBind["bind_text"].ToString();
                                strTableName = drBind["bind_table"].ToString();
                                // The result column may be typed, for example as a number or guid.
                                // addBindColumn recreates it as a string column at the same
                                // position so that display text can be written into it below.
                                addBindColumn(dseObj, strValue);
                                string resultdistinct = "";
                                if (dseObj != null && dseObj.Tables.Count > 0 && dseObj.Tables[0].Rows.Count > 0)
                                {
                                    if (strValue != "")
                                    {
                                        // Produces the distinct non-empty values as a quoted list
                                        // such as 'a1','b2' for the IN clause. When the column is
                                        // empty in every row, the list is empty, no query runs and
                                        // dtBind stays an empty table.
                                        resultdistinct = getDistinct(dseObj.Tables[0], strValue);
                                    }
                                    else
                                    {
                                        resultdistinct = getDistinct(dseObj.Tables[0], drSrch[j]["search_attrib_id"].ToString());
                                    }
                                }
                                string strsql = "";
                                DataTable dtBind = new DataTable();
                                // The SELECT names the display column first and the id column
                                // second. The fallback at the catch below depends on this order.
                                strsql = "select " + strDispCol + "," + strIdCol + " from " + strTableName + " where " + strIdCol + " in (" + resultdistinct + ")";
                                if (resultdistinct != "")
                                    dtBind = HDD.GetDataTable(strsql, strTableName);

                                // Empty values stay empty, so the filter on dtBind only runs for
                                // rows that have an id, which is also the case where the bind
                                // query was executed.
                                foreach (DataRow dr in dseObj.Tables[0].Rows)
                                {
                                    if (dr[strSearchId].ToString() == "")
                                    {
                                        dr[strSearchId] = "";
                                    }
                                    else
                                    {
                                        DataRow[] drResults = null;
                                        try
                                        {
                                            // When the id column from sy_bnd is an expression or a
                                            // qualified name, Select cannot resolve it and throws;
                                            // the catch retries with dtBind's second column, which
                                            // is the id column given the SELECT order above.
                                            drResults = dtBind.Select(strIdCol + "= '" + dr[strSearchId].ToString() + "'");
                                        }
                                        catch
                                        {
                                            drResults = dtBind.Select(dtBind.Columns[1].ToString() + "= '" + dr[strSearchId].ToString() + "'");
                                        }
                                        if (drResults.Length == 0)
                                        {
                                            // An id with no row in the bound table is shown as
                                            // "Record Not Found" instead of the raw id.
                                            dr[strSearchId] = "Record Not Found";
                                        }
                                        else
                                        {
                                            // If several bound rows match, each assignment
                                            // overwrites the previous one, so the last match is
                                            // shown.
                                            for (int iCnt = 0; iCnt < drResults.Length; iCnt++)
                                            {
                                                if (strDispCol.Contains("+") == false)
                                                {
                                                    dr[strSearchId] = drResults[iCnt][strDispCol].ToString();
                                                }
                                                else
                                                {
                                                    try
                                                    {
                                                        // A display expression containing '+' comes back
                                                        // from SQL as an unnamed computed column, which
                                                        // ADO.NET names "Column1"; if no such column exists
                                                        // the cell is blanked.
                                                        dr[strSearchId] = drResults[iCnt]["Column1"].ToString();
                                                    }
                                                    catch
                                                    {
                                                        dr[strSearchId] = "";
                                                    }

                                                }
                                            }
                                        }
                                    }
                                }
                                dtBind.Dispose();
                                dtBind = null;

                            }



                        }
                    }
                }

                // Renaming the first table to the first page id matters: sortData matches the
                // session sort's table part against TableName, and getOverrideAccess uses
                // TableName as the page id.
                dseObj.Tables[0].TableName = dtaPage.Rows[0]["page_id"].ToString();
              
                // The session sort is applied in memory after the SQL ordering, so a column chosen
                // from the header overrides the modified-date order.
                sortData(ref dseObj);

                if (dtaPageKeys.Rows.Count > 0)
                {
                    // Only pages with key definitions need master lookups; the data set is changed
                    // in place.
                    populateMasterFieldValues(ref dseObj, ref dtaPageSrch, ref dtaPageKeys);
                }
                // The rights flags and hsDatatype go to BuildGrid, which renders into the form;
                // the return value is not checked here.
                BuildGrid(dseObj, strPageSetId, frmObj, Create, Edit, Delete, ref dsePageInfo,ref hsDatatype);
            }

            // The help image is configured even if the query produced no SQL.
            HDS.displayHelp(dtaPage, DDI.FindControl(frmObj.Controls, "imgHelp"));

            //for additional pageset info like relinfo and nextstepwhen its a searchgrid and admin console access is true then icons should be shown in the pageset header

            if (HttpContext.Current.Request.QueryString["PK"] == null && HDS.allRightsForNGMODEL() == false )
            {
                // Next-step and related-info sections are shown only on top-level lists (no PK in
                // the query string) and when allRightsForNGMODEL returns false.
                showadditionalsections(strPageSetId, ref frmObj, dsePageInfo);
            }
        }

        // The add button, if present, is hidden when either check fails: the page-set Create right
        // read at the start, or the page-set objects' create right.
        HtmlInputButton btnObj = (HtmlInputButton)DDI.FindControl(frmObj.Controls, "btnAddNew");
        if (btnObj != null)
        {
            // Comparing the two ToString results ("False" against "False") is the same as testing
            // !Create.
            if (Create.ToString() == false.ToString())
            {
                makeAddButtonInvisible(frmObj, btnObj);
            }
        }
        if (btnObj != null)
        {
            if (!(HDS.getRightsForPagesetObjects(strPageSetId, "create", true)))
            {
                makeAddButtonInvisible(frmObj, btnObj);
            }
        }

        return bReturnVal;
    }

    private string getColName(string content)
    {
        try
        {
            string strret = "";
            // Takes the text after the first "].[" up to the next "]". For example "[pg1].[name]
            // desc" gives "name". If no "]" follows, Substring throws and the catch returns "".
            strret = content.Substring(content.IndexOf("].[") + 3);
            strret = strret.Substring(0, strret.IndexOf("]"));
            return strret;
        }
        catch (Exception ex)
        {
            return "";
        }
    }

    private string getTableName(string content)
    {
        try
        {
            string strret = "";
            // Takes the text before "].[" and strips the brackets. For example "[pg1].[name] desc"
            // gives "pg1". When "].[" is missing, IndexOf returns -1, Substring throws and "" is
            // returned.
            strret = content.Substring(0, content.IndexOf("].["));
            strret = strret.Trim(new char[] { '[' }).Trim(new char[] { ']' });
            return strret;
        }
        catch (Exception ex)
        {
            return "";
        }
    }

    public void sortData(ref DataSet dseObj)
    {
        try
        {
            // No session sort or a blank one leaves the data set untouched; all errors below are
            // logged rather than thrown.
            if (HttpContext.Current.Session["datasort"] == null)
                return;
            string strSortStr = HttpContext.Current.Session["datasort"].ToString();
            if (strSortStr.Trim() == "")
                return;
            string[] sortStrArr = strSortStr.Split(' ');
            string sortOrder = "";
            string colName = "";
            string strModTableName = "";
            string strModColName = "";
            string sortInput = "";

            // Turns "[pg1].[name] desc" into table "pg1", column "name" and the DataTable sort
            // expression "name desc" by cutting at "].[" and removing the closing brackets.
            sortInput = strSortStr;
            strModTableName = getTableName(sortInput);
            colName = getColName(sortInput);
            sortInput = sortInput.Substring(sortInput.IndexOf("].[") + 3).Replace("]", "");

            ArrayList dtNameList = new ArrayList();

            // Only a table whose name equals the sort's table part and that has the column is
            // sorted. DisplayPage names the grid table after the page id, so the session value
            // must use that page id.
            for (int j = 0; j < dseObj.Tables.Count; j++)
            {
                if (strModTableName == dseObj.Tables[j].TableName && dseObj.Tables[j].Columns.Contains(colName))
                {
                    dtNameList.Add(dseObj.Tables[j].TableName);
                }
            }
            for (int k = 0; k < dtNameList.Count; k++)
            {
                DataTable dt = dseObj.Tables[dtNameList[k].ToString()];
                DataTable dtSorted = dt.Clone();

                // Select with a null filter returns every row in the requested order; ImportRow
                // then copies them into an empty clone.
                DataRow[] sortedRows = dt.Select(null, sortInput);
                foreach (DataRow sortedRow in sortedRows)
                {
                    dtSorted.ImportRow(sortedRow);
                }
                dt = dtSorted;
                // The sorted table is removed and re-added, so it moves to the end of the Tables
                // collection; with several tables its index changes.
                dseObj.Tables.Remove(dtNameList[k].ToString());
                dseObj.Tables.Add(dtSorted);
                dseObj.AcceptChanges();
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error in sortData function. Error " + ex.Message);
        }
    }

    private void SortDataTable(ref DataTable dt)
    {
        string strModFldName = "";

        // Sorts rows in place, newest first, on modified_date, or modified_at when that is the one
        // present; a table with neither is returned unchanged.
        if (dt.Columns.Contains("modified_date"))
        {
            strModFldName = "modified_date";
        }
        else if (dt.Columns.Contains("modified_at"))
        {
            strModFldName = "modified_at";
        }

        if (strModFldName == "")
        {
            return;
        }

        // The sorted rows are staged in a clone and then written back into the same table object,
        // so references held by callers still see the sorted data.
        DataTable cpdt = dt.Clone();

        int iCount = dt.Rows.Count;

        DataRow[] drSorted = dt.Select(null, strModFldName + " desc");

        for (int i = 0; i < iCount; i++)
        {
            object[] arrObj = new object[dt.Columns.Count];

            int j;
            for (j = 0; j < dt.Columns.Count; j++)
            {
                arrObj[j] = drSorted[i][j];
            }

            DataRow dtRow = cpdt.NewRow();
            dtRow.ItemArray = arrObj;
            cpdt.Rows.Add(dtRow);
        }

        // After clearing, every row is added again and becomes an Added row rather than Unchanged.
        dt.Rows.Clear();
        for (int i = 0; i < cpdt.Rows.Count; i++)
        {
            object[] arrObj = new object[dt.Columns.Count];

            int j;
            for (j = 0; j < dt.Columns.Count; j++)
            {
                arrObj[j] = cpdt.Rows[i][j];
            }

            DataRow dtRow = dt.NewRow();
            dtRow.ItemArray = arrObj;
            dt.Rows.Add(dtRow);
        }

        cpdt = null;


    }

    public void makeAddButtonInvisible(HtmlForm frmObj, HtmlInputButton btnObj)
    {
        // Hides the bottom add button and, when it exists, the top one too, so both disappear
        // together.
        btnObj.Visible = false;

        HtmlInputButton btnAddTop = (HtmlInputButton)DDI.FindControl(frmObj.Controls, "btnAddNewTop");
        if (btnAddTop != null)
        {
            btnAddTop.Visible = false;
        }
    }
    public string btnAdd_URL(string Pageset_Id)
    {
        // The menu id must be in the query string; ToString on a missing value throws.
        string MenuId = HttpContext.Current.Request.QueryString["mn"].ToString();
        string EditPage = "DynamicScreen.aspx";
        HDDatabase HDD = new HDDatabase();
        GenerateGrid GG = new GenerateGrid();
        EditPage = GG.getEditPage(HDD, MenuId);
        string params_Renamed = "";
        string URL;

        // Pageset and menu ids are URL-encoded. addMasterPrimaryKey then appends the current PK as
        // MK, so the edit page knows the parent record.
        URL = EditPage + "?pgs_id=" + HttpUtility.UrlEncode(Pageset_Id) + "&mn=" + HttpUtility.UrlEncode(MenuId);

        if (params_Renamed != "")
        {
            URL = URL + "&PK=" + params_Renamed;
        }
        URL = addMasterPrimaryKey(URL);
        return URL;
    }

    private HtmlInputButton getAddNewButton(string Pageset_Id, string append2Id)
    {

        // Client-side button whose onclick disables the control through its rendered client id
        // (prefix ctl00_ContentPlaceHolder3_ plus the pageset id) and then navigates to the add
        // page.
        HtmlInputButton btnAdd = new HtmlInputButton();
        btnAdd.Value = "Add New";
        btnAdd.Attributes.Add("Pageset", Pageset_Id);

        // The "documents" page set navigates to Documents.aspx through getLinkForDocument; every
        // other page set uses the menu's edit page through getAddNewLink.
        if (Pageset_Id == "documents")//if its documents
        {
            // Both the id and the URL pass through includeJavascriptEscapes because they are
            // embedded in single-quoted JavaScript strings.
            btnAdd.Attributes.Add("onclick", "javascript:disableThisNoValidation('ctl00_ContentPlaceHolder3_" + includeJavascriptEscapes(Pageset_Id) + "','Loading...'); window.location.href=('" + includeJavascriptEscapes(getLinkForDocument(btnAdd)) + "');");
        }
        else
        {
            btnAdd.Attributes.Add("onclick", "javascript:disableThisNoValidation('ctl00_ContentPlaceHolder3_" + includeJavascriptEscapes(Pageset_Id) + "','Loading...'); window.location.href=('" + includeJavascriptEscapes(getAddNewLink(btnAdd)) + "');");
        }

        // The suffix keeps the top and bottom buttons distinct, for example "ps_x" + "Top".
        btnAdd.ID = Pageset_Id + append2Id;
        return btnAdd;
    }

    private void addHeaderForChildGrids(ref HtmlTable hta, string Pageset_Id, bool Create, bool Edit, bool Delete, int colCount, int rowcount)
    {
        // First Section Header
        HtmlTable tbl = new HtmlTable();
        // Builds a light header strip holding the page-set icon and name, an optional top add
        // button, and for notes a View All button.
        HtmlTableRow tRow = new HtmlTableRow();
        HtmlTableCell tCell = new HtmlTableCell();
        Label tLit = new Label();

        tbl.CellSpacing = 0;
        tbl.CellPadding = 0;
        tbl.Border = 1;
        // The page-set name comes from sy_pgs through the shared HDD field, which must already be
        // assigned.
        string strPagesetName = HDD.GetColumnValue("sy_pgs", "pageset_name", "pageset_id='" + Pageset_Id.Replace("'", "''") + "'");
        tLit.Text = GetPageIcons(Pageset_Id.Replace("'", "''")).Text + "<span style='vertical-align:middle;'>" + strPagesetName + "</span>&nbsp;";
        tCell.Controls.Add(tLit);

        if (Create == true) {
            tCell.Controls.Add(getAddNewButton(Pageset_Id, "Top"));
        }

        // View All appears only for the notes page set when there are records. Its script disables
        // both the top and bottom View All buttons before opening the all-notes page with the same
        // PK and menu id.
        if (Pageset_Id.Trim().ToLower() == "ps_notes" && rowcount>0)
        {
            HtmlInputButton btnAdd1 = new HtmlInputButton();
            btnAdd1.Attributes.Add("onclick", "javascript:disableThis('ctl00_ContentPlaceHolder3_btn_viewall_notes_top','Loading...'); disableThis('ctl00_ContentPlaceHolder3_btn_viewall_notes_bottom','Loading...'); window.location.href='viewAllNotes.aspx?PK=" + HttpUtility.UrlEncode(HttpContext.Current.Request.QueryString["PK"]) + "&mn=" + HttpUtility.UrlEncode(HttpContext.Current.Request.QueryString["mn"]) + "'");
            btnAdd1.ID = "btn_viewall_notes_top";
            btnAdd1.Value = "View All";
            tCell.Controls.Add(btnAdd1);
        }
        tCell.Height = "15px";
        tCell.VAlign = "middle";
        // Subtracting and adding one gives colCount back, so the header spans every column; for
        // example 6 columns gives colspan 6.
        int tColSpan = colCount -1;
        tColSpan = tColSpan+1;

        tRow.Cells.Add(tCell);        
        tRow.Attributes.Add("class", "grid_header_light");
        tbl.Rows.Add(tRow);

        tbl.Width = "100%";
        tbl.Border = 0;

        // Two rows are added in order: an empty 25px spacer row, then the header row with the
        // nested table.
        HtmlTableRow thr = new HtmlTableRow();
        HtmlTableRow thc = new HtmlTableRow();

        HtmlTableCell td = new HtmlTableCell();

        HtmlTableCell tdc = new HtmlTableCell();

        td.Controls.Add(tbl);
        td.ColSpan = tColSpan;

        thc.Cells.Add(td);

        tdc.Height = "25px";
        thr.Cells.Add(tdc);

        hta.Controls.Add(thr);
        hta.Controls.Add(thc);

    }

    private void addTableRow(string Pageset_Id, ref HtmlTable hta, int colCount, bool create, bool edit, bool delete, int RowCount)
    {
        HtmlTableRow tr = new HtmlTableRow();
        HtmlTableCell td = new HtmlTableCell();

        td.Height = "15px";

        // Footer row for child grids: an add button when Create is set and, for notes with
        // records, a bottom View All button.
        if (create == true)
        {
            td.Controls.Add(new LiteralControl("&nbsp;"));
            td.Controls.Add(getAddNewButton(Pageset_Id, ""));
            td.Align = "Left";
        }
        if (Pageset_Id.Trim().ToLower() == "ps_notes" && RowCount > 0)
        {
            HtmlInputButton btnAdd1 = new HtmlInputButton();
            btnAdd1.Attributes.Add("onclick", "javascript:disableThis('ctl00_ContentPlaceHolder3_btn_viewall_notes_bottom','Loading...'); disableThis('ctl00_ContentPlaceHolder3_btn_viewall_notes_top','Loading...'); window.location.href='viewAllNotes.aspx?PK=" + HttpUtility.UrlEncode(HttpContext.Current.Request.QueryString["PK"]) + "&mn=" + HttpUtility.UrlEncode(HttpContext.Current.Request.QueryString["mn"]) + "'");
            btnAdd1.ID = "btn_viewall_notes_bottom";
            btnAdd1.Value = "View All";
            td.Controls.Add(btnAdd1);
        }
        td.Attributes.Add("Class", "Grid_FooterAddNew");
        // As in the header, the colspan works out to colCount, so the footer spans the full grid
        // width.
        int tColSpan = colCount - 1;
        tColSpan = tColSpan+1;
        td.ColSpan = tColSpan;

        tr.Cells.Add(td);

        hta.Rows.Add(tr);
    }


    public bool hasChild(ref DataSet PageInfo)
    {
        bool bHasChild = false;
        try
        {
            HDD = new HDDatabase();
            // Uses the object of the first Page row. Any row in sy_obj_mas_detail naming it as
            // master_obj means the object has child records.
            string ObjId = PageInfo.Tables["Page"].Rows[0]["object_id"].ToString();
            string sql = "select * from sy_obj_mas_detail where master_obj='" + ObjId + "'";
            //add it into master object detail for master object detail records to be seen
            DataTable Childs = HDD.GetDataTable(sql);

            if (Childs != null && Childs.Rows.Count > 0)
            {
                bHasChild = true;
            }
        }
        catch (Exception ex)
        {
            //write into error log
            LogWriter.WriteLog("hasChild : Error : " + ex.Message);
            // Any error, for example a missing Page table, is logged and reported as "no child",
            // which selects the shorter delete confirmation.
            bHasChild = false;
        }
        return bHasChild;
    }



    public bool BuildGrid(DataSet dseObj, string strPageSetId, HtmlForm frmObj, bool Create, bool Edit, bool Delete, ref DataSet dsPageInfo, ref Hashtable hsDatatype)
    {
        HDS = new security();
        bool result = true;
        bool canEdit = false;

        //Get total records count
        int icnt = GetRowCount(dseObj);

        // The record count is taken from the full first table before paging, so header buttons and
        // the footer see the complete total.
        DataTable dt;
        DataRow[] drractions = null;
        // Top-level lists go through ApplyPaging; a child grid (PK present) is built from the
        // whole table and gets a header and footer strip.
        if (HttpContext.Current.Request["PK"] == null)
        {
            dt = ApplyPaging(dseObj.Tables[0], frmObj);
        }
        else
        {
            dt = dseObj.Tables[0];
        }

        HtmlTable ht = new HtmlTable();
        ht.Width = "100%";
        ht.CellSpacing = 0;
        ht.CellPadding = 0;
        ht.Border = 0;

        string sMenuID = "";
        if (frmObj.Page.Request.QueryString["mn"] != null)
        {
            sMenuID = frmObj.Page.Request.QueryString["mn"].ToString();
        }

        ht.Attributes.Add("Class", "Grid_Table"); //Identify the Parent Grid

        if (  HttpContext.Current.Request["PK"]!=null)
        {
             addHeaderForChildGrids(ref ht, strPageSetId, Create, Edit, Delete, dt.Columns.Count,icnt);
        }

        // Fills drractions with the page's action rows when a "Page Actions" table has rows. That
        // flag controls both the action column header and the per-row action menu.
        bool btnaction = CanShowActionButton(ref drractions, dsPageInfo);

        //Build the Header row, if there is no records still show the header row!
        HeaderRow(dt, ht, Create, Edit, Delete, hsDatatype, btnaction);

        bool blnisadminconsole = HDS.allRightsForNGMODEL();

        //Function to detect if the pgeset has child pages
        bool bHasChild = hasChild(ref dsPageInfo);

        // The long DataRow overload writes one table row per data row. getEditPage resolves the
        // edit page from the menu id, replacing the HDD it is passed with a new instance.
        DataRow(dt, strPageSetId, ht, sMenuID, frmObj, getEditPage(HDD, sMenuID), Create, Edit, Delete, ref dsPageInfo, ref hsDatatype, blnisadminconsole, bHasChild, btnaction, drractions);
        HtmlTableCell td;
        // Notes render into td_dynamic_notes and everything else into tdDisplayGrid. The cell must
        // exist in the form, or the Controls call on a null cell throws.
        if (strPageSetId.ToLower() == "ps_notes")
        {
            td = (HtmlTableCell)DDI.FindControl(frmObj.Controls, "td_dynamic_notes");
        }
        else
        {
            td = (HtmlTableCell)DDI.FindControl(frmObj.Controls, "tdDisplayGrid");
        }
        td.Controls.Add(ht);


        // The footer is appended after the table has been placed in the cell; this still works
        // because the table is rendered later in the page life cycle.
        if (HttpContext.Current.Request["PK"] != null)
        {
            addTableRow(strPageSetId, ref ht, dt.Columns.Count, Create, Edit, Delete, icnt);
        }

        return result;
    }

    private DataTable ApplyPaging(DataTable dtaObj, HtmlForm frmObj)
    {

        int currentPageNo = 1;
        int totalRecords = 0;
        HtmlInputHidden hihObj = null;

        // The total comes from the posted hidden field, not from the table passed in. The field
        // must hold an integer, or Int32.Parse throws.
        hihObj = (HtmlInputHidden)DDI.FindControl(frmObj.Controls, "hihTotalRecordCount");

        if (hihObj != null)
        {
            totalRecords = Int32.Parse(hihObj.Value);
        }

        if (DDI.FindControl(frmObj.Controls, "hihCurrentPageId") != null)
        {
            hihObj = (HtmlInputHidden)DDI.FindControl(frmObj.Controls, "hihCurrentPageId");
            currentPageNo = Convert.ToInt32(hihObj.Value);
        }

        // For example, with 8 rows per page and page 3 of 20 records, the end index is min(24, 20)
        // = 20 and the start index is 16.
        int intEndRecNo = (currentPageNo) * (GlobalValues.intNoOfRecordsPerPage);

        if (intEndRecNo > totalRecords)
        {
            intEndRecNo = totalRecords;
        }

        int intStartRecNo = (currentPageNo - 1) * (GlobalValues.intNoOfRecordsPerPage);

        //In case current page is 2 and after applying filter result is just 10 records then it shud start from zeroth record
        if (intStartRecNo != 0 && intStartRecNo >= intEndRecNo)
        {
            // When a filter leaves fewer rows than the current page starts at, the page steps back
            // by one. For example, page 3 with 10 records gives start 16 ≥ end 10, so page 2 with
            // start 8; the hidden current-page field is updated to "2".
            currentPageNo = currentPageNo - 1;
            hihObj.Value = currentPageNo.ToString();
            intStartRecNo = (currentPageNo - 1) * (GlobalValues.intNoOfRecordsPerPage);
        }

        // Updates the navigation buttons, page label and record label for the final page number.
        UpdatePagingButtons(frmObj, currentPageNo, totalRecords);

        // The table is returned as it was received; this method's effect is the paging state and
        // controls it updates.
        return dtaObj;
    }

    private DataTable CopyTable(DataTable dtaSource, int intStartRecNo, int intEndRecNo)
    {
        DataTable tableCopy = dtaSource.Clone();

        // Copies rows from intStartRecNo up to but not including intEndRecNo into a clone, so
        // intEndRecNo must not exceed the row count.
        for (int i = intStartRecNo; i < intEndRecNo; i++)
            tableCopy.ImportRow(dtaSource.Rows[i]);

        return tableCopy;
    }
    private void setRecordInfo(HtmlForm frmObj, int intCurrentPage, int intRecCount)
    {
        Label RecInfo = (Label)DDI.FindControl(frmObj.Controls, "lblRecordNoInfo");

        if (RecInfo != null)
        {
            int intStart = 0;
            // With records, the first shown record is one-based: page 2 with 8 per page gives 9.
            if (intRecCount > 0)
            {
                intStart = ((intCurrentPage - 1) * GlobalValues.intNoOfRecordsPerPage);
                intStart = intStart + 1;
            }

            // The last shown record is capped at the total. For example, page 2 of 20 records
            // gives "Showing record(s) 9 to 16 of 20".
            int intEnd = intCurrentPage * GlobalValues.intNoOfRecordsPerPage;
            if (intEnd > intRecCount)
            {
                intEnd = intRecCount;
            }

            // Equal start and end means either no records (start and end both 0, label cleared) or
            // a single record on the last page. For example, page 3 of 17 gives "Showing record 17
            // of 17".
            if (intStart == intEnd)
            {
                if (intStart == 0)
                {
                    RecInfo.Text = "";
                    return;
                }
                RecInfo.Text = "Showing record " + intEnd + " of " + intRecCount;
                return;
            }

            RecInfo.Text = "Showing record(s) " + intStart + " to " + intEnd + " of " + intRecCount.ToString();
        }
    }

    private void pagingButtons(int CurrentPage, int LastPage, int RecordCount, ImageButton First, ImageButton Prev, ImageButton Next, ImageButton Last)
    {
        // When everything fits on one page, all four navigation buttons are hidden.
        if (RecordCount <= GlobalValues.intNoOfRecordsPerPage)
        {
            First.Visible = false;
            Next.Visible = false;
            Prev.Visible = false;
            Last.Visible = false;
            return;
        }

        // On the first page, First and Prev are disabled and given their disabled images; on the
        // last page the same happens to Next and Last. A single page can trigger both.
        if (CurrentPage == 1)
        {
            First.Enabled = false;
            First.ImageUrl = "Images/first_disabled.GIF";

            Prev.Enabled = false;
            Prev.ImageUrl = "Images/back_disabled.GIF";
        }

        if (CurrentPage == LastPage)
        {
            Next.Enabled = false;
            Next.ImageUrl = "Images/front_disabled.GIF";

            Last.Enabled = false;
            Last.ImageUrl = "Images/last_disabled.GIF";
        }
    }
    private bool UpdatePagingButtons(HtmlForm frmObj, int intCurrentPage, int intRecCount)
    {
        bool bReturnVal = true;

        int intLastPage = 0;

        //*********Update the buttons and lables*************
        intLastPage = (intRecCount) / (GlobalValues.intNoOfRecordsPerPage);

        // The last page is the count divided by page size, rounded up. For example, 17 records at
        // 8 per page gives 2 with remainder 1, so 3 pages.
        if ((intRecCount % GlobalValues.intNoOfRecordsPerPage) > 0)
        {
            intLastPage = intLastPage + 1;
        }

        // Each button's client handler calls moveGridPage with its target page: first 1, next
        // current+1, previous current−1, last the computed last page. All four controls must exist
        // in the form.
        ImageButton btnFirst = (ImageButton)DDI.FindControl(frmObj.Controls, "btnFirst");
        btnFirst.Attributes.Add("onclick", "return moveGridPage('1')");

        ImageButton btnNext = (ImageButton)DDI.FindControl(frmObj.Controls, "btnNext");
        btnNext.Attributes.Add("onclick", "return moveGridPage('" + (intCurrentPage + 1).ToString() + "')");

        ImageButton btnPrev = (ImageButton)DDI.FindControl(frmObj.Controls, "btnPrev");
        btnPrev.Attributes.Add("onclick", "return moveGridPage('" + (intCurrentPage - 1).ToString() + "')");

        ImageButton btnLast = (ImageButton)DDI.FindControl(frmObj.Controls, "btnLast");
        btnLast.Attributes.Add("onclick", "return moveGridPage('" + intLastPage.ToString() + "')");

        // The hidden last-page field is written before the clamping below, so zero records store
        // "0".
        HtmlInputHidden hdnObj = (HtmlInputHidden)DDI.FindControl(frmObj.Controls, "hihLastPageId");
        hdnObj.Value = intLastPage.ToString();

        Label lblObj = (Label)DDI.FindControl(frmObj.Controls, "lblPageNoInfo");

        // Page numbers are clamped to at least 1 for the label and button logic, covering the
        // zero-record case.
        if (intLastPage == 0)
        {
            intLastPage = 1;
        }

        if (intCurrentPage == 0)
        {
            intCurrentPage = 1;
        }

        // The "Page x of y" label is written only when the current page differs from the last
        // page.
        if (intCurrentPage != intLastPage)
        {
            if (!(intLastPage == 1 && intCurrentPage == 1))
                lblObj.Text = "Page " + intCurrentPage.ToString() + " of " + intLastPage.ToString();
        }

        pagingButtons(intCurrentPage, intLastPage, intRecCount, btnFirst, btnPrev, btnNext, btnLast);

        setRecordInfo(frmObj, intCurrentPage, intRecCount);
        return bReturnVal;
    }


    private void addHtmlCell(HtmlTableRow htr, string ColumnName, string tableName, string datatype)
    {
        HtmlTableCell td = new HtmlTableCell();
        LinkButton linkSort = new LinkButton();
        linkSort.Attributes.Add("class", "mbLink");
        // Clicking the header calls the client setSortData with the page id and column name; the
        // visible text is HTML-encoded.
        linkSort.OnClientClick = "javascript:setSortData('" + tableName + "','" + ColumnName + "');";
        linkSort.Text = HttpUtility.HtmlEncode(ColumnName);
        // The column currently named in the session sort gets a tooltip and an up or down arrow
        // depending on whether the sort string ends in " desc".
        if (isBeingSorted(tableName, ColumnName))
        {

            bool blnisDesc = isDescending();
            //sort asc/desc by clicking on columnheader, show appropriate image and back ground colors.

            linkSort.ToolTip = blnisDesc ? "Sorted Descending" : "Sorted Ascending"; ;

            td.Controls.Add(linkSort);
            td.Controls.Add(new LiteralControl("&nbsp;<img " + (blnisDesc ? "src=\"Images/sort_down.gif\"" : "src=\"Images/sort_up.gif\"") + " border=\"0\" />"));
        }
        else
        {

            td.Controls.Add(linkSort);
        }


        // tx, da, dt and bo header cells align left and every other type aligns right. Unlike
        // setAlignment, an unknown type aligns right here instead of center.
        if (datatype.ToLower() != "tx" && datatype.ToLower() != "da" && datatype.ToLower() != "dt" && datatype.ToLower() != "bo")
        {
            td.Align = "right";
        }
        else
        {
            td.Align = "left";
        }

        td.VAlign = "middle";
        // A header named "&nbsp;" is treated as a narrow spacer column, 25px wide.
        if (ColumnName == "&nbsp;")
        {
            td.Width = "25px";
        }

        td.Attributes.Add("class", "Grid_Header_Cell");
        
        htr.Cells.Add(td);
    }

    private bool isDescending()
    {
        if (HttpContext.Current.Session["datasort"] == null)
            return false;
        string strVal = HttpContext.Current.Session["datasort"].ToString();
        if (strVal == "")
            return false;
        // Only a trailing " desc" counts as descending; "[pg1].[name]" alone or with " asc" is
        // ascending.
        return strVal.EndsWith(" desc");
    }
    private bool isBeingSorted(string tableName, string colName)
    {
        if (HttpContext.Current.Session["datasort"] == null)
            return false;
        string strVal = HttpContext.Current.Session["datasort"].ToString();
        if (strVal == "")
            return false;

        // For example, "[pg1].[name] desc" is the sorted column for table "pg1" and column "name";
        // both parts must match exactly.
        return getTableName(strVal) == tableName && colName == getColName(strVal);
    }
    private bool HeaderRow(DataTable dtaObj, HtmlTable htaObj, bool Create, bool Edit, bool Delete, Hashtable datatype, bool blnactions)
    {
        bool Result = true;

        HtmlTableRow tr = new HtmlTableRow();

        string columnName = "";
        for (int i = 0; i < dtaObj.Columns.Count; i++)
        {
            HtmlTableCell td = new HtmlTableCell();

            columnName = dtaObj.Columns[i].ColumnName.ToString();

            // The keys column becomes the action header only when some action will be shown. This
            // mirrors the data rows, which add their action cell only when it holds at least one
            // button, so header and rows keep the same cell count.
            if (dtaObj.Columns[i].ColumnName.ToLower() == "keys")
            {
                if (Create || Edit || Delete || blnactions)
                {
                    HtmlTable tbl = new HtmlTable();

                    HtmlTableRow tAction = new HtmlTableRow();
                    HtmlTableCell tActionCell = new HtmlTableCell();
                    tActionCell.Controls.Add(new LiteralControl("&nbsp;"));
                    tAction.Cells.Add(tActionCell);
                    tbl.Rows.Add(tAction);

                    tActionCell = new HtmlTableCell();
                    tbl.Border = 0;
                    tbl.CellPadding = 0;
                    tbl.CellSpacing = 0;
                    tActionCell.Controls.Add(tbl);
                    tActionCell.Align = "right";
                    tr.Cells.Add(tActionCell);
                }
            }
            else
            {
                // Every non-keys column must have an entry in the datatype table, or the indexer
                // returns null and ToString throws. GetSelectFlds adds one entry per alias.
                string datavalue = datatype[columnName].ToString();
                addHtmlCell(tr, columnName, dtaObj.TableName, datavalue);
            }
        }

        tr.Attributes.Add("Class", "Grid_Header");

        htaObj.Rows.Add(tr);

        return Result;
    }

    private bool DataRow(DataTable dtaObj, string strPageSetId, HtmlTable htaObj, string strMenuId)
    {
        bool Result = true;

        string params_Renamed = "";
        string val = "";
        // Simpler row builder: each data row gets Edit and Copy links beside the keys value and a
        // delete link at the end.
        for (int i = 0; i < dtaObj.Rows.Count; i++)
        {

            HtmlTableRow tr = new HtmlTableRow();
            for (int j = 0; j < dtaObj.Columns.Count; j++)
            {
                HtmlTableCell td = new HtmlTableCell();


                HtmlTableCell tdCopy = null;
                string URLCopy = "";

                val = dtaObj.Rows[i][j].ToString();

                if (dtaObj.Columns[j].ColumnName.ToLower() == "keys")
                {
                    params_Renamed = val;
                    // The keys value is remembered before being replaced by the Edit link, so the
                    // Copy link and the delete URL use the raw key.
                    val = "<a href='DynamicScreen.aspx?pgs_id=" + strPageSetId + "&PK=" + HttpUtility.UrlEncode(val) + "&mn=" + strMenuId + "'>Edit</a>";

                    tdCopy = new HtmlTableCell();
                    // CPY=0 in the query string marks the link as a copy of the record.
                    URLCopy = "<a href='DynamicScreen.aspx?pgs_id=" + strPageSetId + "&PK=" + HttpUtility.UrlEncode(params_Renamed) + "&mn=" + strMenuId + "&CPY=0'>Copy</a>";
                }

                td.Controls.Add(new LiteralControl("<span class=\"defaultFont\">" + val + "</span>"));
                tr.Cells.Add(td);

                if (tdCopy != null)
                {
                    tdCopy.Controls.Add(new LiteralControl(URLCopy));
                    tr.Cells.Add(tdCopy);
                }
            }

            HtmlTableCell tdDelete = new HtmlTableCell();

            val = "<a style='color:Blue;' ><u>Delete</u></a>";
            // Everything before the last slash of the absolute URI, which is the current page's
            // folder when the query string holds no slash.
            string rootPath = HttpContext.Current.Request.Url.AbsoluteUri.Substring(0, (HttpContext.Current.Request.Url.AbsoluteUri.LastIndexOf('/')));
            string deleteUrl = rootPath + "/DisplayGrid.aspx?pgs_id=" + strPageSetId + "&DPK=" + HttpUtility.UrlEncode(params_Renamed) + "&mn=" + strMenuId;

            LinkButton lnkDelete = new LinkButton();
            lnkDelete.Text = "Delete";
            // The delete link asks for confirmation in the browser and then replaces the location
            // with DisplayGrid.aspx carrying DPK, so the delete is driven by that page's query
            // string.
            lnkDelete.OnClientClick = "javascript:if(confirm('Are you sure you want to delete?')){window.location.replace('" + deleteUrl + "');};";
            tdDelete.Controls.Add(lnkDelete);
            tdDelete.Width = lnkDelete.Width.ToString();

            tr.Cells.Add(tdDelete);

            tr.Attributes.Add("Class", "Grid_Row");

            htaObj.Rows.Add(tr);
        }

        return Result;
    }
    public string getEditPage(HDDatabase HDD, string MenuId)
    {
        HDD = new HDDatabase();
        string EditPage = "DynamicScreen.aspx";
        string SQL;
        // A null menu id is concatenated as an empty string, giving menu_id = ''; otherwise quotes
        // are doubled.
        SQL = "select pageset_url, pageset_url_type from sy_mnu where menu_id = '" + (MenuId == null ? MenuId : MenuId.Replace("'", "''")) + "'";

        DataRow dr = HDD.GetTableRow(SQL);
        if (dr != null)
        {
            // pageset_url_type "2" uses the menu's own page and "4" uses TransDoc.aspx; any other
            // type, or no menu row, keeps DynamicScreen.aspx.
            if (dr["pageset_url_type"].ToString() == "2")
            {
                EditPage = dr["pageset_url"].ToString();
            }
            else if (dr["pageset_url_type"].ToString() == "4") //Doc management
            {
                EditPage = "TransDoc.aspx";
            }
        }
        return EditPage;
    }
    public string addMasterPrimaryKey(string URL)
    {
        try
        {
            // The current PK is passed on as MK (URL-encoded) so that pages reached from a child
            // grid know the master record; without a PK the URL is returned unchanged.
            if (HttpContext.Current.Request.QueryString["PK"] != null)
            {
                URL = URL + "&MK=" + HttpUtility.UrlEncode(HttpContext.Current.Request.QueryString["PK"]);
            }
        }
        catch (Exception ere)
        {
            //write into log
            LogWriter.WriteLog("addMasterPrimaryKey : Error : " + ere.Message);
        }

        return URL;
    }

    /// <summary>
    /// revised on 11/sep/2007 to handle reference override
    /// </summary>
    private string getOverrideRowsKeyValues(DataTable dtObject, string Condition, string ColumnName)
    {
        // Builds a quoted, comma-separated list from ColumnName for rows matching the filter
        // Condition; an empty condition matches all rows. For example, two rows give 'a1','b2'. On
        // an error, the text built so far is returned after logging.
        string strCsv = "";
        try
        {
            DataRow[] drCollection;
            drCollection = dtObject.Select(Condition);
            foreach (DataRow dr in drCollection)
            {
                strCsv = strCsv + "'" + dr[ColumnName].ToString() + "',";
            }
            strCsv = strCsv.TrimEnd(new char[] { ',' });
        }
        catch (Exception ere)
        {
            //write into log
            LogWriter.WriteLog("getOverrideRowsKeyValues : Error : " + ere.Message);
        }
        return strCsv;
    }

    /// <summary>
    /// get the vlaue of edit and delete with respect to override rules
    /// updated 15th Sep 2007
    /// </summary>
    public void getOverrideAccess(ref bool bEdit, ref bool bDelete, ref DataTable dtObject, ref string sEdit, ref string sDelete, ref string Edit_rowid, ref string Delete_rowid)
    {


        // Loads the active override rules for the page (the table's name is the page id) and, when
        // there are keys, the page table's rows for those keys, in one batch of two SELECTs. Each
        // rule's condition is then evaluated as a DataTable filter against those rows.
        try
        {
            //check for override rule that can be applied
            HDD = new HDDatabase();

            //Get all the records related to the specific ref object  
            string strSql = "select * from sy_object_access_override where object='" + dtObject.TableName.Replace("'", "''") + "' and active='1';";

            //Get the ID field from the query
            string strKeys = getOverrideRowsKeyValues(dtObject, "", "keys");

            // With no keys, only the rules table comes back. A matching rule then makes
            // ds.Tables[1] throw, and the catch logs it, leaving the ref values as set so far.
            if (strKeys != "")
            {
                strSql = strSql + "select * from " + HDD.GetColumnValue("select page_table_name from sy_pg where page_id='" + dtObject.TableName.Replace("'", "''") + "'") + " where af_row_id in ( " + strKeys + ");";
            }


            DataSet ds = HDD.GetDataset(strSql);
            if (ds.Tables.Count > 0)
            {
                DataTable dt = ds.Tables[0];


                // Every rule is visited, so for bEdit and bDelete the last enable or disable rule
                // wins. The id list for each action is filled only from the first rule of that
                // action, because later rules see a non-empty string.
                foreach (DataRow dr in dt.Rows)// apply edit/delete rule
                {
                    switch (dr["action"].ToString().ToLower())
                    {
                        case "edit":
                            if (sEdit == "")
                            {
                                sEdit = getOverrideRowsKeyValues(ds.Tables[1], dr["condition"].ToString(), "af_row_id");
                            }
                            if (dr["mode"].ToString().ToLower() == "enable")
                            {
                                bEdit = true;

                            }
                            else if (dr["mode"].ToString().ToLower() == "disable")
                            {
                                bEdit = false;
                            }
                            // Edit_rowid receives the rule's own row id, which DataRow uses as the
                            // PK on the no-access page.
                            Edit_rowid = dr["af_row_id"].ToString();
                            break;
                        case "delete":
                            if (sDelete == "")
                            {
                                sDelete = getOverrideRowsKeyValues(ds.Tables[1], dr["condition"].ToString(), "af_row_id");
                            }
                            if (dr["mode"].ToString().ToLower() == "enable")
                            {
                                bDelete = true;
                            }
                            else if (dr["mode"].ToString().ToLower() == "disable")
                            {
                                bDelete = false;
                            }
                            // Delete_rowid receives the rule's message text, which DataRow shows
                            // in an alert when deletion is refused.
                            Delete_rowid = dr["message"].ToString();
                            break;
                        default:
                            break;
                    }
                }
            }
            ds.Dispose();
            ds = null;
        }
        catch (Exception ere)
        {
            //write into log
            LogWriter.WriteLog("getOverrideAccess : Error : " + ere.Message);
        }
    }

    /// <summary>
    /// Called by BuildGrid
    /// </summary>
    public bool DataRow(DataTable dtaObj, string strPageSetId, HtmlTable htaObj, string strMenuId, HtmlForm frmObj, string EditPage, bool Create, bool Edit, bool Delete, ref DataSet dsPageInfo, ref  Hashtable hsDatatype, bool IsAdminConsole, bool HasChild, bool blnaction, DataRow[] drractions)
    {
        bool Result = true;

        string params_Renamed = "";
        string val = "";

        // The offset is refreshed here, so date formatting in this method does not depend on
        // DisplayPage having run first.
        sUTC_Offset = DDI.getUserSetting("sy_usr", "time_zone", "sy_timezone", "utc_offset", "timezone_id");

        int currentPageNo = 1;
        // The current page number from the hidden field goes into the delete script, so the grid
        // can return to the right page after a delete.
        if (DDI.FindControl(frmObj.Controls, "hihCurrentPageId") != null)
        {
            HtmlInputHidden hihObj = (HtmlInputHidden)DDI.FindControl(frmObj.Controls, "hihCurrentPageId");
            currentPageNo = Convert.ToInt32(hihObj.Value);
        }
        //grant rights in override rules
        bool edit = true;
        // Override defaults: edit allowed and delete refused, but these only matter for rows whose
        // keys appear in the override id lists.
        bool delete = false;
        string Edit_ids = "";
        string Delete_ids = "";
        string Edit_rowids = "";
        string Delete_rowids = "";




        // Documents open in Documents.aspx instead of the menu's edit page.
        if (strPageSetId == "documents")
        {
            EditPage = "Documents.aspx";
        }

        // Fills the edit and delete id lists and flags from the override rules before any row is
        // drawn.
        getOverrideAccess(ref edit, ref delete, ref dtaObj, ref Edit_ids, ref Delete_ids, ref Edit_rowids, ref Delete_rowids);


        for (int i = 0; i < dtaObj.Rows.Count; i++)
        {

            HtmlTableRow tr = new HtmlTableRow();


            for (int j = 0; j < dtaObj.Columns.Count; j++)
            {
                HtmlTableCell td = new HtmlTableCell();

                // Nulls render as a non-breaking space so the cell keeps its height.
                if (dtaObj.Rows[i][j] == System.DBNull.Value)
                {
                    val = "&nbsp;";
                }
                else
                {
                    // The documents "file name" column is written without HTML encoding; every
                    // other value is encoded before use.
                    if (strPageSetId == "documents" && dtaObj.Columns[j].ColumnName.ToLower() == "file name")
                    {
                        val = dtaObj.Rows[i][j].ToString();
                    }
                    else
                    {
                        val = HttpUtility.HtmlEncode(dtaObj.Rows[i][j].ToString());
                    }
                }

                //display edit and delete buttons

                if (dtaObj.Columns[j].ColumnName.ToLower() == "keys")
                {
                    // The (encoded) key is kept in params_Renamed for the copy, delete and action
                    // controls built below.
                    params_Renamed = val;
                    HtmlTableCell tdEdit = new HtmlTableCell();
                    HtmlTable tbl = new HtmlTable();
                    HtmlTableRow trActions = new HtmlTableRow();
                    if (Create || Edit)
                    {
                        //Check override permission
                        if (Edit_ids.Contains(val))
                        {
                            // The override list is a quoted CSV, and Contains matches substrings,
                            // so key "a1" is found in "'a1','b2'". A disabled edit override sends
                            // the user to NoAccess.aspx instead of the edit page.
                            if (edit)
                            {
                                val = EditPage + "?pgs_id=" + strPageSetId + "&PK=" + HttpUtility.UrlEncode(val) + "&mn=" + strMenuId;
                                //if(ps_master doc manage is active then take the pk value to page)
                                val = addMasterPrimaryKey(val);
                            }
                            else
                            {
                                //Take him to no access page (no rights to edit)
                                val = "NoAccess.aspx?pgs_id=" + strPageSetId + "&PK=" + Edit_rowids + "&mn=" + strMenuId;
                            }
                        }
                        else
                        {
                            val = EditPage + "?pgs_id=" + strPageSetId + "&PK=" + HttpUtility.UrlEncode(val) + "&mn=" + strMenuId;
                            val = addMasterPrimaryKey(val);
                        }

                        ImageButton lnkEdit = new ImageButton();
                        lnkEdit.ImageUrl = "images/edit.gif";
                        // PostBackUrl makes the image button post the form to the edit page (a
                        // cross-page postback) rather than back to this page.
                        lnkEdit.PostBackUrl = val;
                        lnkEdit.ToolTip = "Edit";
                        lnkEdit.CausesValidation = false;
                        lnkEdit.AlternateText = "Edit";

                        // The icon is swapped to a loading image on click as visible feedback.
                        lnkEdit.Attributes.Add("onClick", "javascript:this.src='images/load.gif'");

                        // Control ids such as "E_" plus the key are assigned only outside the
                        // admin console; there the framework generates the ids.
                        if (!IsAdminConsole)
                        {
                            lnkEdit.ID = "E_" + params_Renamed;
                        }

                        tdEdit.Width = "25px";
                        tdEdit.Controls.Add(lnkEdit);
                        trActions.Cells.Add(tdEdit);
                    }
                    if (Create)
                    {
                        tdEdit = new HtmlTableCell();

                        // Copy opens the edit page for the same key with CPY=0 and, in child
                        // grids, the MK of the master.
                        val = EditPage + "?pgs_id=" + strPageSetId + "&PK=" + HttpUtility.UrlEncode(params_Renamed) + "&mn=" + strMenuId + "&CPY=0";
                        val = addMasterPrimaryKey(val);

                        ImageButton lnkCopy = new ImageButton();
                        lnkCopy.ImageUrl = "images/copy.gif";
                        lnkCopy.PostBackUrl = val;
                        lnkCopy.ToolTip = "Copy";
                        lnkCopy.CausesValidation = false;
                        lnkCopy.AlternateText = "Copy";
                        lnkCopy.Attributes.Add("onClick", "javascript:this.src='images/load.gif'");
                        if (!IsAdminConsole)
                        {
                            lnkCopy.ID = "C_" + params_Renamed;
                        }
                        tdEdit.Width = "25px";
                        tdEdit.Controls.Add(lnkCopy);
                        trActions.Cells.Add(tdEdit);
                    }
                    if (Delete)
                    {
                        tdEdit = new HtmlTableCell();
                        val = "<a style='color:Blue;' ><u>Delete</u></a>";
                        string strRootPath = HttpContext.Current.Request.Url.AbsoluteUri.Substring(0, (HttpContext.Current.Request.Url.AbsoluteUri.LastIndexOf('/')));

                        // Takes the part of AbsolutePath from its last slash, so strRootPath
                        // becomes the current page's address without the query string.
                        string strResultant = HttpContext.Current.Request.Url.AbsolutePath.Substring(HttpContext.Current.Request.Url.AbsolutePath.LastIndexOf("/"), HttpContext.Current.Request.Url.AbsolutePath.Length - HttpContext.Current.Request.Url.AbsolutePath.LastIndexOf("/"));
                        strRootPath += strResultant;
                       
                        // The delete address carries the page set, DPK key, menu id and current
                        // page number, plus MK when inside a child grid.
                        strRootPath = strRootPath + "?pgs_id=" + strPageSetId + "&DPK=" + params_Renamed + "&mn=" + strMenuId + "&cp=" + currentPageNo; //pass current page number to handle delete from last page
                        //pass the master primary key to the delete action display grid page
                        strRootPath = addMasterPrimaryKey(strRootPath);

                        ImageButton btnDelete = new ImageButton();
                        btnDelete.ImageUrl = "images/delete.gif";
                        btnDelete.ToolTip = "Delete";
                        btnDelete.AlternateText = "Delete";
                        // The image button posts back only when its client script does not return
                        // false; each confirm below returns false on cancel.
                        btnDelete.Click += new ImageClickEventHandler(this.lnkDelete_Click);

                        string OnClientClick = "";//if child pages are present
                        string OnDBClientClick = "";//if no child pages are present
                        // A key on the delete override list either gets the normal confirmation,
                        // when the override enables delete, or an alert showing the rule's message
                        // that returns false, so no postback happens.
                        if (Delete_ids.Contains(params_Renamed))
                        {
                            if (delete)
                            {
                                //if child pages are present and master primary key is not available then show child page deletion cautionary msg
                                if (HttpContext.Current.Request.QueryString["PK"] != null)
                                {
                                    // In a child grid the script also calls UpdateMK with the
                                    // master key and UpdateDeletePageset with this page set. The
                                    // "\\r" becomes a line break inside the JavaScript confirm
                                    // text.
                                    OnClientClick = "javascript:if(confirm(\"Are you sure you want to delete '" + includeJavascriptEscapes(dtaObj.Rows[i][1].ToString()) + "' ?\\r Note: Child records will also be deleted.\")){DeleteClick('" + params_Renamed + "','" + currentPageNo + "');UpdateMK('" + includeJavascriptEscapes(HttpContext.Current.Request.QueryString["PK"].ToString()) + "'); UpdateDeletePageset('" + includeJavascriptEscapes(strPageSetId) + "'); }else{return false;};";
                                    OnDBClientClick = "javascript:if(confirm(\"Are you sure you want to delete '" + includeJavascriptEscapes(dtaObj.Rows[i][1].ToString()) + "' ?\")){DeleteClick('" + params_Renamed + "','" + currentPageNo + "'); UpdateMK('" + includeJavascriptEscapes(HttpContext.Current.Request.QueryString["PK"].ToString()) + "'); UpdateDeletePageset('" + includeJavascriptEscapes(strPageSetId) + "');}else{return false;};";
                                }
                                else
                                {
                                    // The confirmation names the row by its second column, which
                                    // follows the keys column in the SELECT that GetKeyValues and
                                    // GetSelectFlds produce.
                                    OnClientClick = "javascript:if(confirm(\"Are you sure you want to delete '" + includeJavascriptEscapes(dtaObj.Rows[i][1].ToString()) + "' ?\\r Note: Child records will also be deleted.\")){DeleteClick('" + params_Renamed + "','" + currentPageNo + "');}else{return false;};";
                                    OnDBClientClick = "javascript:if(confirm(\"Are you sure you want to delete '" + includeJavascriptEscapes(dtaObj.Rows[i][1].ToString()) + "' ?\")){DeleteClick('" + params_Renamed + "','" + currentPageNo + "');}else{return false;};";
                                }
                            }
                            else
                            {
                                // The rule's message is escaped for a double-quoted JavaScript
                                // string before it goes into the alert.
                                OnClientClick = "javascript:alert(\"" + includeJavascriptEscapes(Delete_rowids) + "\");return false;";
                                OnDBClientClick = "javascript:alert(\"" + includeJavascriptEscapes(Delete_rowids) + "\");return false;";
                            }
                        }
                        else
                        {
                            if (HttpContext.Current.Request.QueryString["PK"] != null)
                            {
                                OnClientClick = "javascript:if(confirm(\"Are you sure you want to delete '" + includeJavascriptEscapes(dtaObj.Rows[i][1].ToString()) + "' ?\\r Note: Child records will also be deleted.\")){DeleteClick('" + params_Renamed + "','" + currentPageNo + "');UpdateMK('" + includeJavascriptEscapes(HttpContext.Current.Request.QueryString["PK"].ToString()) + "'); UpdateDeletePageset('" + includeJavascriptEscapes(strPageSetId) + "'); }else{return false;};";
                                OnDBClientClick = "javascript:if(confirm(\"Are you sure you want to delete '" + includeJavascriptEscapes(dtaObj.Rows[i][1].ToString()) + "' ?\")){DeleteClick('" + params_Renamed + "','" + currentPageNo + "'); UpdateMK('" + includeJavascriptEscapes(HttpContext.Current.Request.QueryString["PK"].ToString()) + "'); UpdateDeletePageset('" + includeJavascriptEscapes(strPageSetId) + "');}else{return false;};";
                            }
                            else
                            {
                                OnClientClick = "javascript:if(confirm(\"Are you sure you want to delete '" + includeJavascriptEscapes(dtaObj.Rows[i][1].ToString()) + "' ?\\r Note: Child records will also be deleted.\")){DeleteClick('" + params_Renamed + "','" + currentPageNo + "');}else{return false;};";
                                OnDBClientClick = "javascript:if(confirm(\"Are you sure you want to delete '" + includeJavascriptEscapes(dtaObj.Rows[i][1].ToString()) + "' ?\")){DeleteClick('" + params_Renamed + "','" + currentPageNo + "');}else{return false;};";
                            }
                        }

                        if (!IsAdminConsole)
                        {
                            btnDelete.ID = "D_" + params_Renamed;
                        }
                        // When the object has child records, the confirmation warns that child
                        // records will also be deleted; otherwise the shorter text is used.
                        if (HasChild)
                        {
                            btnDelete.OnClientClick = OnClientClick;
                        }
                        else
                        {
                            btnDelete.OnClientClick = OnDBClientClick;
                        }

                        tdEdit.Controls.Add(btnDelete);
                        tdEdit.Width = "25px";
                        trActions.Cells.Add(tdEdit);
                    }

                    //the context menu is displayed like the edit and copy buttons, in the 4th column.
                    if (blnaction)
                    {
                        
                        // The action menu button gets id "Ac_" plus the key, and CreateActionDIV
                        // builds the menu beneath it from the page's action rows for this record.
                        tdEdit = new HtmlTableCell();
                        ImageButton btnAction = new ImageButton();
                        btnAction.ImageUrl = "images/action_16.gif";
                        btnAction.ID = "Ac_" + params_Renamed;
                        tdEdit.Controls.Add(btnAction);

                        Action ac = new Action();
                        tdEdit.Controls.Add(new LiteralControl("<br/>"));
                        ac.CreateActionDIV(ref tdEdit, drractions, btnAction.ID, params_Renamed, false);
                        
                        tdEdit.Width = "25px";
                        trActions.Cells.Add(tdEdit);
                    }

                    
                    tbl.Border = 0;
                    tbl.CellSpacing = 0;
                    tbl.CellPadding = 0;
                    tbl.Rows.Add(trActions);
                    td.Controls.Add(tbl);
                    td.Align = "left";
                    // Width grows by 25px per button: one button 30px, two 55px, three 80px, four
                    // 105px.
                    if (trActions.Cells.Count == 1)
                    {
                        td.Width = "30px";
                    }
                    else if (trActions.Cells.Count == 2)
                    {
                        td.Width = "55px";
                    }
                    else if (trActions.Cells.Count == 3)
                    {
                        td.Width = "80px";
                    }
                    else if (trActions.Cells.Count == 4)
                    {
                        td.Width = "105px";
                    }
                    // The cell is added only when it holds at least one button, keeping the row in
                    // step with HeaderRow's action header.
                    if (trActions.Cells.Count != 0)
                    {
                        tr.Cells.Add(td);
                    }
                }
                else
                {
                    // Formatting follows the column's type from hsDatatype: dt values are
                    // converted to the user's time zone, cu values through the currency settings,
                    // and da values to the configured date format.
                    if (hsDatatype.Contains(dtaObj.Columns[j].ColumnName))
                    {
                        if (hsDatatype[dtaObj.Columns[j].ColumnName].ToString().ToLower() == "dt")
                        {
                            //use a different conversion for modified at and created at
                            if (dtaObj.Columns[j].ColumnName.ToLower().Trim() == "modified at" || dtaObj.Columns[j].ColumnName.ToLower().Trim() == "created at")
                            {
                                // Modified and created timestamps use Localization directly, while
                                // other dt columns go through DDI.getUsersDT; both receive the
                                // user's UTC offset.
                                if (val != "" && val != "&nbsp;" && val != "" && val != "&nbsp;")
                                {
                                    Localization clsForModified = new Localization();
                                    val = clsForModified.getDateTime4TimeZone(val, sUTC_Offset, false, true);
                                }
                            }
                            else
                            {
                                
                                if (val != "" && val != "&nbsp;" && val != "" && val != "&nbsp;")
                                {
                                    val = DDI.getUsersDT(val, sUTC_Offset);
                                }
                            }
                        }
                        else if (hsDatatype[dtaObj.Columns[j].ColumnName].ToString().ToLower() == "cu")
                        {
                            if (val != "&nbsp;")
                            {
                                // Currency is formatted from the list loaded by
                                // loadCurrencySettings, so an empty list leaves that formatting to
                                // DDI.
                                val = DDI.manageCurrency(val, currencyCode_Rate);
                            }
                        }
                        else if (hsDatatype[dtaObj.Columns[j].ColumnName].ToString().ToLower() == "da")
                        {
                            if (val != "" && val != "&nbsp;")
                            {
                                // Reparses the date and writes it in the configured date format;
                                // an unparsable value is logged and shown as it was.
                                val = manageDateTimeValues("da", val);
                            }

                        }
                    }


                    // The first data column after keys becomes a view-mode link (VMODE=1) to the
                    // edit page with PK, MK and menu id. A blank value becomes "&nbsp;" so the
                    // link still has clickable text.
                    if (j == 1 && dtaObj.Columns.Contains("keys"))
                    {
                        if (val.Trim() == "")
                        {
                            val = "&nbsp;";
                        }
                   



                        //pass control id for email addrss to dynamic screen on click of email address
                       string strEmailRedirect = "<a href=\"" + EditPage + "?pgs_id=" + HttpUtility.UrlEncode(strPageSetId) + "&PK=" + HttpUtility.UrlEncode(dtaObj.Rows[i]["keys"].ToString()) + "&MK=" + HttpUtility.UrlEncode(HttpContext.Current.Request.QueryString["PK"]) + "&mn=" + HttpUtility.UrlEncode(strMenuId) + "&VMODE=1\"><font color=\"blue\">" + val + "</font></a>";
                       
                        val = strEmailRedirect; 
                    }
                    // Email columns are turned into links after formatting; other control types
                    // keep the text.
                    handleControlType(ref val, ref dsPageInfo, ref dtaObj, j, i);
                    td.Controls.Add(new LiteralControl(val));

                    // Alignment follows the column's data type; left, right or center as
                    // setAlignment maps it.
                    setAlignment(ref td, hsDatatype[dtaObj.Columns[j].ColumnName].ToString());
                    tr.Cells.Add(td);
                }

                // The row class alternates between Grid_Row0 and Grid_Row1 based on the table's
                // current row count, and mouse-over swaps to Grid_Scroll_BG and back.
                int alt = ((htaObj.Rows.Count + 1) % 2);
                tr.VAlign = "middle";
                tr.Height = "25px";
                tr.Attributes.Add("Class", "Grid_Row" + alt.ToString());
                tr.Attributes.Add("onMouseOver", "this.className='Grid_Scroll_BG'");
                tr.Attributes.Add("onMouseOut", "this.className='Grid_Row" + alt.ToString() + "'");
                htaObj.Rows.Add(tr);
            }


            htaObj.Border = 0;
            // Marks the row's first and last cells for edge styling after all its cells exist.
            addstyles(ref tr);
        }

        // Adds the "No records available." row when the table is empty.
        checkNoRecords(ref htaObj, ref dtaObj, Create, Edit, Delete);

        return Result;
    }

    public void handleControlType(ref string strText, ref DataSet dsPageInfo, ref DataTable dtaObj, int columnCount, int rowCount)
    {
        try
        {
            // Blank and "&nbsp;" values are left alone, so empty email cells get no link.
            if (strText.Length > 0 && strText != "&nbsp;")
            {
                // The page control is found by the column's display name. When none matches,
                // indexing [0] throws, the catch logs it and the text stays unchanged.
                string control_type = dsPageInfo.Tables["Page Controls"].Select("control_name='" + dtaObj.Columns[columnCount].ColumnName + "'")[0]["control_html"].ToString().ToLower();

                if (control_type == "em")
                {
                    // A configuration flag chooses between the in-app compose page and a plain
                    // mailto link.
                    if (UseMaxBloxEmailCompose())
                    {
                        string strPageSetId = "";
                        if (dsPageInfo.Tables["PageSet"] != null && dsPageInfo.Tables["PageSet"].Rows.Count > 0)
                        {
                            strPageSetId = dsPageInfo.Tables["PageSet"].Rows[0]["pageset_id"].ToString();
                        }
                        string PK = dtaObj.Rows[rowCount]["keys"].ToString();

                        string af_control_id = dsPageInfo.Tables["Page Controls"].Select("control_name='" + dtaObj.Columns[columnCount].ColumnName + "'")[0]["control_attrib_id"].ToString();
                        // The compose page receives the page set, menu id, record key and the
                        // control's attribute id, all URL-encoded.
                        string EmailURL = "ComposeEmail.aspx" +
                                      "?pgs_id=" + HttpUtility.UrlEncode(strPageSetId) +
                                      "&mn=" + HttpUtility.UrlEncode(HttpContext.Current.Request.QueryString["mn"].ToString()) +
                                      "&PK=" + HttpUtility.UrlEncode(PK) +
                                      "&CnID=" + HttpUtility.UrlEncode(af_control_id);

                        strText = "<a href= \"" + EmailURL + "\" title=\"Send E-mail\">" + strText + "</a>";
                    }
                    else
                    {
                        strText = "<a href=\"mailto:" + strText + "\" title=\"Send E-mail\">" + strText + "</a>";
                    }
                }
            }
        }
        catch (Exception ax)
        {
            LogWriter.WriteLog("Error in handleControlType. " + ax.Message);
        }
    }
    protected void lnkDelete_Click(object sender, ImageClickEventArgs e)
    {
    }

    public string manageDateTimeValues(string type, string input)
    {
        Localization clsLoc = new Localization();
        // An empty type or empty input is returned unchanged without parsing.
        if (type.Trim() == "")
        {
            return input;
        }

        if (input.Length < 1)
        {
            return input;
        }

        string returnValue = input;
        try
        {
            switch (type)
            {
                case "da":
                    // DateTime.Parse uses the current culture, and the result is written in the
                    // format configured in Localization. For example, a stored date renders in
                    // whatever day, month and year order is configured.
                    DateTime dval = DateTime.Parse(input);
                    returnValue = dval.ToString(clsLoc.getDateFormat());//dd/MM/yyyy

                    break;
                case "dt":
                    DateTime dtval = DateTime.Parse(input);
                    returnValue = dtval.ToString(clsLoc.getDateTimeFormat());//dd/MM/yyyy hh:mm
                    break;
                default:
                    returnValue = input;
                    break;
            }
        }
        catch (Exception ere)
        {
            //write into log1
            LogWriter.WriteLog("Error in manageDateTimeValues. " + ere.Message);
        }
        finally
        {
            clsLoc = null;
        }
        return returnValue;
    }

    //JavascriptEscapes
    public string includeJavascriptEscapes(string inp)
    {

        /*//the order in which araays are defined do matter because of situaion like
         "\\'" then if not take in this manner 3 slashes will become 2 slashes*/
        if (inp.Trim() == "")
        {
            // Blank or whitespace-only input is returned as is. A null input throws at Trim,
            // because that call is outside the try.
            return inp;
        }

        string[] strOld;
        string[] strNew;

        int i;

        try
        {
            // The backslash is escaped first so the backslashes added for quotes are not doubled
            // again. For example, O'Neil becomes O\'Neil and C:\x becomes C:\\x.
            strOld = new string[] { "\\", "'", "\"" };
            strNew = new string[] { "\\\\", "\\'", "\\\"" };

            for (i = 0; i < strOld.Length; i++)
            {
                inp = inp.Replace(strOld[i], strNew[i]);
            }
            return inp;
        }
        catch (Exception ex)
        {
            return inp;
        }
    }

    //Set the alignment of the column according to the datatype
    public void setAlignment(ref HtmlTableCell htc, string datatype)
    {
        //We can also decide on current values instead of datatypes
        try
        {
            // Text, date, datetime and boolean align left; currency, decimal, number and AN align
            // right; anything else centers. A null type throws inside the try and leaves alignment
            // unchanged.
            switch (datatype.ToUpper().Trim())
            {
                case "BO":
                case "DA":
                case "DT":
                case "TX":
                    htc.Align = "Left";
                    break;
                case "CU":
                case "DC":
                case "NU":
                case "AN":
                    htc.Align = "Right";
                    break;
                default:
                    htc.Align = "center";
                    break;
            }
        }
        catch (Exception error)
        {
        }
    }

    public void addstyles(ref HtmlTableRow htr)
    {
        // The first cell gets leftGrid and, when there are at least two cells, the last gets
        // rightGrid; an empty last cell is filled with "&nbsp;" so it renders.
        if (htr.Cells.Count > 0)
        {
            htr.Cells[0].Attributes.Add("class", "leftGrid");
        }
        if (htr.Cells.Count > 1)
        {
            htr.Cells[htr.Cells.Count - 1].Attributes.Add("class", "rightGrid");
            if (htr.Cells[htr.Cells.Count - 1].InnerHtml == "")
            {
                htr.Cells[htr.Cells.Count - 1].InnerHtml = "&nbsp;";
            }
        }
    }

    private void checkNoRecords(ref HtmlTable htaObj, ref DataTable dtaObj, bool Create, bool Edit, bool Delete)
    {
        if (dtaObj.Rows.Count == 0)
        {
            HtmlTableCell td = new HtmlTableCell();
            td.Controls.Add(new LiteralControl("&nbsp;No records available."));

            HtmlTableRow tr = new HtmlTableRow();

            // The colspan is the column count plus one. For example, 5 columns gives 6, covering
            // the data columns and the extra action cell.
            int Colspan = dtaObj.Columns.Count - 1;
            Colspan = Colspan + 2;

            td.ColSpan = Colspan;

            tr.Cells.Add(td);
            tr.Attributes.Add("Class", "Grid_Row1");
            htaObj.CellPadding = 0;
            htaObj.Rows.Add(tr);
        }
    }

    public string PageSetSelectSql(DataTable dtaPage, DataTable dtaPageKeys, DataTable dtaPageSrch, ref DataTable dtPageControls, ref Hashtable hsDatatype, string childField)
    {
        string strret = "";
        // Each page with search rows contributes " [table] [pageid]", so page ids act as table
        // aliases in every column reference.
        string tblList = GetTableNames(dtaPage, dtaPageSrch);
        if (tblList != "")
        {
            SecurityFilter security = new SecurityFilter();
            String culroweadmin = security.QueryForAFAdmin();
            String custodianfilter = security.QueryForCustodianFilter();
            // Combines the admin and custodian filters. A custodian filter starting with "or" is
            // appended inside the parentheses ("(A or B) "); otherwise the two are joined with and
            // ("(A and B) "); either one alone is wrapped on its own.
            if(custodianfilter.Trim()!="")
            {
                if(!custodianfilter.StartsWith("or"))
                {
                    if(culroweadmin.Trim()!="")
                    {
                        culroweadmin = "(" + culroweadmin + " and " + custodianfilter +") " ;
                    }
                    else
                    {
                      culroweadmin ="(" + custodianfilter + ") ";  
                    }
                }
                else
                {
                    if (culroweadmin.Trim() != "")
                    {
                        culroweadmin = "(" +culroweadmin + " " + custodianfilter  + ") ";
                    }
                    else
                    {
                        culroweadmin = "(" + custodianfilter + ") ";
                    }
                }
            }
            security=null;
             
            string colId = "";
            string colName = "";
            // Field list and type map come from the three-argument overload, which depends on HDS
            // already being assigned.
            string strFlds = GetSelectFlds(dtaPage, dtaPageSrch, ref hsDatatype);


            if (strFlds != "")
            {
                // The key expression is selected under the alias keys, which DataRow and HeaderRow
                // recognise as the action column.
                string keys = GetKeyValues(dtaPage, dtaPageSrch, dtaPageKeys);
                // In a child grid this is the condition tying each page's key columns to the
                // request PK; otherwise it is empty.
                string strWhere = GetJoins(dtaPage, dtaPageSrch, dtaPageKeys);
                if (keys != "")
                {
                    strret = "select " + keys + " keys, " + strFlds + " from " + tblList;
                }
                else
                {
                    strret = "select " + strFlds + " from " + tblList;
                }

                if (childField.Length > 0)
                {

                    // When childField is given and the request has a PK, a comparison of that
                    // column with the escaped PK is added to the WHERE text.
                    if (HttpContext.Current.Request["PK"] != null)
                    {
                        strWhere = strWhere + childField + "='" + HttpContext.Current.Request["PK"].ToString().Replace("'", "''") + "'";
                    }
                }
                // The statement always ends with a WHERE clause, "where 1=1" as a last resort, so
                // the later " and ..." fragments from quick search, security and the notes and
                // documents helpers append as valid SQL.
                if (strWhere != "")
                {
                    strret = strret + " where " + strWhere + (culroweadmin != "" ? " and " + culroweadmin : "");
                }
                else if (culroweadmin != "")
                {
                    strret = strret + " where " + culroweadmin;
                }
                else
                {
                    strret = strret + " where 1=1 ";
                }
                // The notes and documents helpers add a related_af_row_id condition only for their
                // own page sets when a PK is present.
                strret = GetNotesParameter(strret, dtaPageSrch);
                strret = GetDocumentsParameter(strret, dtaPageSrch);
            }
        }
        return strret;
    }

    public string GetModifiedFields(ref DataTable dtaPage, ref DataTable dtPageControls)
    {

        try
        {
            // modified_at is preferred over modified_date. The result is qualified with the first
            // page id, for example "[pg1].[modified_at] desc". Neither control, or an error such
            // as no page rows, gives "".
            if (dtPageControls.Select("control_attrib_id='modified_at'").Length > 0)
            {
                return "[" + dtaPage.Rows[0]["page_id"].ToString() + "].[modified_at] desc";
            }
            else if (dtPageControls.Select("control_attrib_id='modified_date'").Length > 0)
            {
                return "[" + dtaPage.Rows[0]["page_id"].ToString() + "].[modified_date] desc";
            }
        }
        catch (Exception ex)
        {
        }
        return "";
    }
    private string getObject_af_row_id(string Object_id)
    {
        HDD = new HDDatabase();
        // Returns the sy_obj af_row_id for an object id; both GetSelectFlds overloads call it once
        // per page.
        return HDD.GetColumnValue("select af_row_id from sy_obj where object_id='" + Object_id + "'");
    }
    public string GetSelectFlds(DataTable dtaPage, DataTable dtaPageSrch, ref Hashtable hsDatatype, ref string sFieldAliases, ref DataTable dtPageControls, ref string CombinerOrderByField)
    {
        BindControl BC = new BindControl();
        HDD = new HDDatabase();
        HDS = new security();
        string strret = "";

        string strPageId = "";
        string strSearchId = "";
        string strAttribId = "";
        string strBindId = "";
        string object_Id = "";

        for (int i = 0; i < dtaPage.Rows.Count; i++)
        {
            strPageId = dtaPage.Rows[i]["page_id"].ToString();
            string strObject = dtaPage.Rows[i]["page_table_name"].ToString();
            object_Id = dtaPage.Rows[i]["object_id"].ToString();
            string object_af_row_id = getObject_af_row_id(object_Id);

            // Pages whose object the user may not read contribute no columns at all.
            if (HDS.getObjectRightsForUser(object_Id, "read"))
            {

                // List columns are taken in search_seq order, the same order DisplayPage uses when
                // post-processing the results.
                DataRow[] drSrch = dtaPageSrch.Select("page_id='" + strPageId.Replace("'", "''") + "' and list_flag=1", "search_seq");

                for (int j = 0; j < drSrch.Length; j++)
                {
                    strSearchId = drSrch[j]["search_attrib_id"].ToString();
                    strAttribId = drSrch[j]["search_attrib_name"].ToString();
                    // The alias is search_attrib_name, or search_attrib_id when no name is set.
                    // The resulting column is "[pageid].[attrib] as [alias]".
                    if (strAttribId == "")
                    {
                        strAttribId = strSearchId;
                    }

                    if (strret != "")
                    {
                        strret = strret + ", ";
                    }

                    if (sFieldAliases != "")
                    {
                        sFieldAliases = sFieldAliases + ", ";
                    }

                    strBindId = drSrch[j]["control_bind_id"].ToString();

                    strret = strret + "[" + strPageId + "].[" + drSrch[j]["search_attrib_id"].ToString() + "] as [" + strAttribId + "]";
                    sFieldAliases = sFieldAliases + "[" + strAttribId + "]";
                    // CombinerOrderByField is set from each page's first column, so after the loop
                    // it names the first alias of the last readable page.
                    if (j == 0) { CombinerOrderByField = "[" + strAttribId + "]"; }

                    // The first occurrence of an alias decides its type; later pages with the same
                    // alias keep that entry.
                    if (!hsDatatype.Contains(strAttribId))
                    {
                        hsDatatype.Add(strAttribId, drSrch[j]["control_attrib_type"].ToString());

                    }
                }

                // Defaults to modified_at even when neither modified control exists, and only the
                // first page (i == 0) gets the column appended, without an alias.
                string fieldName = "modified_at";

                if (dtPageControls.Select("control_attrib_id='modified_at'").Length > 0)
                {
                    fieldName = "modified_at";
                }
                else if (dtPageControls.Select("control_attrib_id='modified_date'").Length > 0)
                {
                    fieldName = "modified_date";
                }

                if (i == 0)
                    strret = strret + ", [" + strPageId + "].[" + fieldName + "]";
            }

        }
        return strret;
    }

    public string GetSelectFlds(DataTable dtaPage, DataTable dtaPageSrch, ref Hashtable hsDatatype)
    {
        BindControl BC = new BindControl();
        string strret = "";

        string strPageId = "";
        string strSearchId = "";
        string strAttribId = "";
        string strBindId = "";

        string object_Id = "";

        for (int i = 0; i < dtaPage.Rows.Count; i++)
        {
            strPageId = dtaPage.Rows[i]["page_id"].ToString();
            string strObject = dtaPage.Rows[i]["page_table_name"].ToString();
            object_Id = dtaPage.Rows[i]["object_id"].ToString();
            string object_af_row_id = getObject_af_row_id(object_Id);
            // Same column and type building as the overload above, without aliases, order field or
            // the modified column; HDS must already be set.
            if (HDS.getObjectRightsForUser(object_Id, "read"))
            {
                DataRow[] drSrch = dtaPageSrch.Select("page_id='" + strPageId.Replace("'", "''") + "' and list_flag=1", "search_seq");

                for (int j = 0; j < drSrch.Length; j++)
                {
                    strSearchId = drSrch[j]["search_attrib_id"].ToString();
                    strAttribId = drSrch[j]["search_attrib_name"].ToString();
                    if (strAttribId == "")
                    {
                        strAttribId = strSearchId;
                    }

                    if (strret != "")
                    {
                        strret = strret + ", ";
                    }

                    strBindId = drSrch[j]["control_bind_id"].ToString();


                    // For example, page pg1 with attribute acc_name named "Account" gives
                    // "[pg1].[acc_name] as [Account]".
                    strret = strret + "[" + strPageId + "].[" + drSrch[j]["search_attrib_id"].ToString() + "] as [" + strAttribId + "]";
                    if (!hsDatatype.Contains(strAttribId))
                    {
                        hsDatatype.Add(strAttribId, drSrch[j]["control_attrib_type"].ToString());
                    }
                }
            }
        }
        return strret;
    }

    public string GetJoins(DataTable dtaPage, DataTable dtaPageSrch, DataTable dtaPageKeys)
    {
        string strret = "";
        string strPageId = "";
        string strAttribId = "";
        // Conditions are produced only for child grids, that is when the request carries a PK.
        if (HttpContext.Current.Request["PK"] != null)
        {
            for (int i = 0; i < dtaPage.Rows.Count; i++)
            {
                strPageId = dtaPage.Rows[i]["page_id"].ToString();
                DataRow[] drPgSrch = dtaPageSrch.Select("page_id='" + strPageId.Replace("'", "''") + "'");
                if (drPgSrch.Length > 0)
                {

                    // The first search row's af_row_id2 selects the page-key rows; each key
                    // attribute must equal the PK. For example, "[pg1].[account_id] = 'x1'", with
                    // several keys joined by " and ".
                    DataRow[] drSrch = dtaPageKeys.Select("af_row_id='" + drPgSrch[0]["af_row_id2"].ToString() + "'");
                    for (int j = 0; j < drSrch.Length; j++)
                    {
                        strAttribId = drSrch[j]["attrib_id"].ToString();
                        if (strret != "")
                        {
                            strret = strret + " and ";
                        }
                        strret = strret + "[" + strPageId.Replace("'", "''") + "].[" + strAttribId + "] = '" + HttpContext.Current.Request["PK"].ToString().Replace("'", "''") + "'";

                    }
                }
            }
        }
        return strret;
    }

    private bool IsPrevPageKey(string strPageId, string strKey, DataTable dtaPageKeys)
    {
        bool strRet = false;

        DataRow[] drKeys;
        // Case-insensitive match of strKey against the page_key values of the given page.
        drKeys = dtaPageKeys.Select("page_id='" + strPageId.Replace("'", "''") + "'");
        for (int i = 0; i < drKeys.Length; i++)
        {
            if (strKey.ToLower() == drKeys[i]["page_key"].ToString().ToLower())
            {
                strRet = true;
                break;
            }
        }

        return strRet;
    }

    public string GetTableNames(DataTable dtaPage, DataTable dtaPageSrch)
    {
        string strret = "";
        string strTblName = "";
        string strPageId = "";

        for (int i = 0; i < dtaPage.Rows.Count; i++)
        {
            strPageId = dtaPage.Rows[i]["page_id"].ToString();

            // Pages with no search rows are left out of the FROM list.
            DataRow[] drPg = dtaPageSrch.Select("page_id='" + strPageId.Replace("'", "''") + "'");

            if (drPg.Length > 0)
            {
                strTblName = dtaPage.Rows[i]["page_table_name"].ToString();

                if (strret != "")
                {
                    strret = strret + ", ";
                }
                // For example, two pages give " [accounts] [pg1],  [contacts] [pg2]".
                strret = strret + " [" + strTblName + "] [" + strPageId + "]";
            }
        }
        return strret;
    }



    public string GetKeyValues(DataTable dtaPage, DataTable dtaPageSrch, DataTable dtaPageKeys)
    {
        string strret = "";
        string strKeyRetValue = "";
        string strPageId = "";

        for (int i = 0; i < dtaPage.Rows.Count; i++)
        {
            strPageId = dtaPage.Rows[i]["page_id"].ToString();
            DataRow[] drPg = dtaPageSrch.Select("page_id='" + strPageId.Replace("'", "''") + "'");

            strKeyRetValue = "";

            // Every page row contributes its af_row_id, whether or not it has search rows.
            strKeyRetValue = strKeyRetValue + "[" + strPageId + "].[af_row_id]";

            if (strKeyRetValue != "")
            {
                if (strret != "")
                {
                    // Several pages are concatenated with a '|' separator, for example
                    // "[pg1].[af_row_id]+ '|' + [pg2].[af_row_id]", so keys holds one combined
                    // string per row.
                    strret = strret + "+ '|' + ";
                }
                strret = strret + strKeyRetValue;
            }
        }
        return strret;
    }

    /// <summary>
    /// fill list view value from sql output
    /// </summary>
    private void getQuickSearchData(ref DropDownList ddl, string SQL, DataRow PageSearch)
    {
        HDD = new HDDatabase();
        string ControlType = PageSearch["control_attrib_type"].ToString().ToLower();
        string dispField = "",
        valField = "";
        string Bind_id = PageSearch["control_bind_id"].ToString();
        DataTable dtFilterData = new DataTable(); ;

        // User columns and the report page set use a different pair of flags on GetDataTable than
        // the other columns.
        if (PageSearch["search_attrib_id"].ToString() == "created_by" || PageSearch["search_attrib_id"].ToString() == "modified_by" || PageSearch["search_attrib_id"].ToString().ToLower() == "owner_id" || HttpContext.Current.Request["pgs_id"].ToString() == "ps_report")
        {
            dtFilterData = HDD.GetDataTable(SQL, false, true).Copy();// so that its faster for principal_id,owner_id
        }
        else
        {
            dtFilterData = HDD.GetDataTable(SQL, true, true).Copy(); 
        }

        string strSearch = "";
        string strSearchDis = "";
        string strSearchVal = "";

        DataRow dr = null;
        // For bound columns, getQuickSrchAFROWID rewrites the results so that column 0 holds
        // display text and column 1 the stored value, and sorts them by display text.
        if (Bind_id != "")
        {
            dr = HDD.GetTableRow("select * from sy_bnd where bind_id=" + Bind_id);
        }
        if (dr != null)
        {
            strSearch = dr["bind_value"].ToString();
            strSearchDis = dr["bind_text"].ToString();
            strSearchVal = dr["bind_table"].ToString();
            getQuickSrchAFROWID(ref dtFilterData, strSearchVal, strSearchDis, strSearch);
        }


        // The show-all entry is always the first item, before any data items.
        ddl.Items.Add(GlobalValues.ShowAll);
        Localization clsLoc = new Localization();
        string invariantDT = clsLoc.getDateTimeFormat();
        string invariantDate = clsLoc.getDateFormat();
        DateTime objDateTime;
        ListItem item;
        //filter duplicate items in list
        foreach (DataRow ddrDataR in dtFilterData.Rows)
        {
            // Column 0 is the text shown; for bound columns column 1 becomes the item value,
            // otherwise the text doubles as the value.
            dispField = ddrDataR[0].ToString();
            if (Bind_id != "")
            {
                valField = ddrDataR[1].ToString();
            }

            if (dispField != "")
            {
                // Display text is formatted as in the grid: dt through the user's time zone, cu
                // through the currency settings, da reparsed into the configured date format.
                if (ControlType == "dt")
                {
                    if (dispField != "")
                    {
                        dispField = clsLoc.getDateTime4TimeZone(dispField, sUTC_Offset, false, false);
                    }
                }
                else if (ControlType == "cu")
                {
                    dispField = DDI.manageCurrency(dispField, currencyCode_Rate);
                }
                else if (ControlType == "da")
                {
                    objDateTime = new DateTime();
                    // Parse failures on da values are not caught here and propagate to the caller.
                    objDateTime = DateTime.Parse(dispField);
                    dispField = objDateTime.ToString(invariantDate);//dd/mm/yyyy
                }
            }
            // Items with the same display text are dropped after the first, so the first value
            // seen for a given text is the one posted.
            if (ddl.Items.FindByText(dispField) == null)
            {
                if (Bind_id != "")
                {
                    item = new ListItem(dispField, valField);
                }
                else
                {
                    item = new ListItem(dispField, dispField);
                }
                ddl.Items.Add(item);
            }
        }

        clsLoc = null;
        dtFilterData = null;
    }

    private string getQStext(string strBindId, DataRow dr)
    {
        string sqlstr = "select bind_value,bind_text,bind_table from sy_bnd where bind_id ='" + strBindId + "'";
        string strBindValue;
        string strBindDisplayValue;
        string sql;
        string ret = "";
        DataTable lkpData = new DataTable();
        lkpData = HDD.GetDataTable(sqlstr);

        for (int lkpCnt = 0; lkpCnt < lkpData.Rows.Count; lkpCnt++)
        {
            strBindValue = lkpData.Rows[lkpCnt]["bind_value"].ToString();
            // Only bindings whose value column contains af_row_id are resolved; other bindings
            // leave the result empty.
            if (strBindValue.Contains("af_row_id"))
            {
                strBindDisplayValue = lkpData.Rows[lkpCnt]["bind_text"].ToString();
                string strBindTable = lkpData.Rows[lkpCnt]["bind_table"].ToString();

                DataTable dt_sql = new DataTable();
                sql = "select " + strBindDisplayValue + "," + strBindValue + " from " + strBindTable;
                DataTable ddgBindDataTable = new DataTable();
                ddgBindDataTable = HDD.GetDataTable(sql, true).Copy();


                // An empty stored value gives a single space; a value with no matching row gives
                // "Record Not Found".
                if (dr[0].ToString() == "")
                {
                    ret = " ";
                }
                else
                {
                    DataRow[] dr1 = ddgBindDataTable.Select("af_row_id= '" + dr[0].ToString() + "'");

                    if (dr1.Length == 0)
                    {
                        ret = "Record Not Found";
                    }
                    else
                    {
                        // With several matches the last one's display text wins.
                        for (int iCnt = 0; iCnt < dr1.Length; iCnt++)
                        {
                            ret = dr1[iCnt][strBindDisplayValue].ToString();
                        }
                    }
                }
            }
        }
        return ret;
    }


    private string getQSvalues(string strBindId, DataRow dr)
    {
        string sqlstr = "select bind_value,bind_text,bind_table from sy_bnd where bind_id ='" + strBindId + "'";
        string strBindValue;
        string strBindDisplayValue;
        string sql;
        string ret = "";
        DataTable lkpData = new DataTable();
        lkpData = HDD.GetDataTable(sqlstr);

        for (int lkpCnt = 0; lkpCnt < lkpData.Rows.Count; lkpCnt++)
        {
            strBindValue = lkpData.Rows[lkpCnt]["bind_value"].ToString();
            if (strBindValue.Contains("af_row_id"))
            {
                strBindDisplayValue = lkpData.Rows[lkpCnt]["bind_text"].ToString();
                string strBindTable = lkpData.Rows[lkpCnt]["bind_table"].ToString();

                DataTable dt_sql = new DataTable();
                sql = "select " + strBindDisplayValue + "," + strBindValue + " from " + strBindTable;
                DataTable ddgBindDataTable = new DataTable();
                ddgBindDataTable = HDD.GetDataTable(sql, true).Copy();

                // Returns the bind value column of the row matching dr[0], or the bind_value
                // column name itself when the binding does not use af_row_id.
                foreach (DataRow dr1 in ddgBindDataTable.Select("af_row_id= '" + dr[0].ToString() + "'"))
                {
                    ret = dr1[strBindValue].ToString();
                }
            }
            else
            {
                ret = strBindValue;
            }
        }
        return ret;
    }

    private void getQuickSrchAFROWID(ref DataTable dtValues, String Bind_Table, String Display_Field, String Storage_Field)
    {
        DataTable tempBindDataTable = new DataTable();
        try
        {
            //Add column with current filter list.(semicolon || afrowid)
            dtValues.Columns.Add("storage_value");
            // Loads the whole bind table with the storage and display columns, which then serves
            // as an in-memory lookup for each filter value.
            tempBindDataTable = HDD.GetDataTable("select " + Storage_Field + "," + Display_Field + " from " + Bind_Table);
            foreach (DataRow dr in dtValues.Rows)
            {
                // The quick-search value in column 0 is matched against the storage column with
                // quotes doubled for the filter expression.
                DataRow[] sresult = tempBindDataTable.Select(Storage_Field + " = '" + dr[0].ToString().Replace("'", "''") + "'");
                if (sresult.Length > 0)
                {
                    try
                    {
                        // Column 0 is overwritten with display text. If the display field cannot
                        // be indexed by name, as with an expression, the second column of the bind
                        // query (the display one) is used.
                        dr[0] = sresult[0][Display_Field].ToString();
                    }
                    catch
                    {
                        dr[0] = sresult[0][1].ToString();
                    }
                    // Column 1 is the storage_value column added above, because the quick-search
                    // query returns only one column.
                    dr[1] = sresult[0][Storage_Field].ToString();
                }

            }
            dtValues.AcceptChanges();

            //to sort dtValues alphabetically
            DataRow[] drDtValues = dtValues.Select("", "quick_search asc");
            // Sorting is by the Quick_Search column, which now holds display text (DataTable
            // column lookup is case-insensitive), so the list is alphabetical by what the user
            // sees.
            DataTable cpdt1 = dtValues.Copy();
            cpdt1.Rows.Clear();
            foreach (DataRow dr1 in drDtValues)
            {

                cpdt1.ImportRow(dr1);
            }
            // Because dtValues is passed by ref, the caller's variable now points at the sorted
            // copy.
            dtValues = cpdt1;
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("getQuickSrchAFROWID : Error : " + ex.Message);
        }
    }
    public bool BuildQuickSearch(DataTable dtaPage, DataTable dtaPageSrch, string strPageSetId, HtmlForm frmObj)
    {

        HDS = new security();

        //get all the fields which are flagged as quick_search=1
        DataRow[] drPageSearch = dtaPageSrch.Select("quick_search=1", "search_seq");

        // The placeholder must exist in the form; it is made visible before rows are added.
        PlaceHolder Qs = (PlaceHolder)DDI.FindControl(frmObj.Controls, "ph_quick_search");
        Qs.Visible = true;


        // Quick-search rows are processed in search_seq order, each becoming a label and dropdown
        // row.
        for (int i = 0; i < drPageSearch.Length; i++)
        {
            // The page row for the search row must exist, since [0] is read without a length
            // check.
            DataRow[] drPage = dtaPage.Select("page_id='" + drPageSearch[i]["page_id"].ToString().Replace("'", "''") + "'");

            //check if the user has right to this object
            if (HDS.getObjectRightsForUser(drPage[0]["object_id"].ToString(), "read"))
            {
                string table_name = drPage[0]["page_table_name"].ToString();
                string search_attrib_id = drPageSearch[i]["search_attrib_id"].ToString();
                string page_id = drPageSearch[i]["page_id"].ToString();
                string strBindId = drPageSearch[i]["control_bind_id"].ToString();

                // The label shows the encoded search name, or the attribute id when the name is
                // empty (leaving only ":").
                Label lbl = new Label();
                lbl.ID = search_attrib_id;
                lbl.Text = HttpUtility.HtmlEncode(drPageSearch[i]["search_attrib_name"].ToString()) + ":";
                lbl.CssClass = "pgForm_fld_text";
                if (lbl.Text == ":")
                {
                    lbl.Text = drPageSearch[i]["search_attrib_id"].ToString() + ":";
                }
                //addded frmObj.Controls.Add for differentiating between search filters and quick search filters
                Qs.Controls.Add(new LiteralControl("<tr><td>"));
                Qs.Controls.Add(lbl);
                Qs.Controls.Add(new LiteralControl("</td>"));




                // Each dropdown's SQL returns a single column, Quick_Search, of distinct values.
                DropDownList ddl = new DropDownList();
                string SQL = "";
                string userDisplayFIeld;

                //if created_by, modified_by or owner_id then get the login name..
                if (search_attrib_id.ToLower() == "created_by" || search_attrib_id.ToLower() == "modified_by" || search_attrib_id.ToLower() == "owner_id")
                {

                    // User columns list distinct display names of users referenced by the table,
                    // through a join on sy_usr.af_row_id.
                    userDisplayFIeld = getUserDisplayName();
                    //to show the dropdown with user_id=admin if not logged in as admin
                    if (HttpContext.Current.Session["user_afrowid"].ToString() == "e51e0327224a2eb9")//admin
                    {
                        SQL = "select distinct(" + userDisplayFIeld + ") as Quick_Search from sy_usr inner join [" + table_name + "] on sy_usr.af_row_id=[" + table_name + "].[" + search_attrib_id + "]";
                    }
                    else
                    {
                        // When the session user's row id differs from the fixed id in the
                        // condition above, that fixed user row is left out of the list.
                        SQL = "select distinct(" + userDisplayFIeld + ") as Quick_Search from sy_usr inner join [" + table_name + "] on sy_usr.af_row_id=[" + table_name + "].[" + search_attrib_id + "] where sy_usr.af_row_id<>'e51e0327224a2eb9'";
                    }
                }
                else if (strPageSetId == "ps_report")
                {
                    // The report page set applies the same admin/custodian combination as
                    // PageSetSelectSql, and also admits reports the session role can access
                    // through sy_report_acc.
                    SecurityFilter security = new SecurityFilter();
                    String culroweadmin = security.QueryForAFAdmin();
                    String custodianfilter = security.QueryForCustodianFilter();
                    if (custodianfilter.Trim() != "")
                    {
                        if (!custodianfilter.StartsWith("or"))
                        {
                            if (culroweadmin.Trim() != "")
                            {
                                culroweadmin = "(" + culroweadmin + " and " + custodianfilter + ") ";
                            }
                            else
                            {
                                culroweadmin = "(" + custodianfilter + ") ";
                            }
                        }
                        else
                        {
                            if (culroweadmin.Trim() != "")
                            {
                                culroweadmin = "(" + culroweadmin + " " + custodianfilter + ") ";
                            }
                            else
                            {
                                culroweadmin = "(" + custodianfilter + ") ";
                            }
                        }
                    }

                    SQL = "Select distinct [" + search_attrib_id + "] as Quick_Search from [" + table_name + "] where (" + (culroweadmin != "" ? culroweadmin + " or [af_row_id] in (select report_id from sy_report_acc where role_id = '" + HttpContext.Current.Session["roleid"] + "' and [is_accessible]=1 )" : "1 = 1") + ")";
                }
                else
                {
                    // All other columns list the distinct stored values of the column from its
                    // table.
                    SQL = "Select distinct [" + search_attrib_id + "] as Quick_Search from [" + table_name + "] ";
                }
                //This function is to get the sql string from the currently loggedin user role
                string gridSecuritySql = HDS.GridRowLevelSecuritySqlForQuickSearch(dtaPage);
                if (gridSecuritySql != "")
                {
                    // Row-level security fragments are appended, inserting "where 1 = 1 " first
                    // when the SQL has no WHERE yet.
                    SQL = SQL + (SQL.Contains(" where ") ? "" : " where 1 = 1 ") + gridSecuritySql;
                }

                // User lists sort by display name and others by the column itself, ascending.
                if (search_attrib_id.ToLower() == "created_by" || search_attrib_id.ToLower() == "modified_by" || search_attrib_id.ToLower() == "owner_id")
                {
                    SQL = SQL + " order by Quick_Search";
                }
                else
                {
                    SQL = SQL + " order by [" + search_attrib_id + "] asc";
                }


                // The id becomes the posted name
                // "ctl00$ContentPlaceHolder3$Quick_Search_{page}_{attrib}", which
                // getValueInBothGetandPost and PagesetQuickSearchSql read back.
                ddl.ID = "Quick_Search_" + page_id + "_" + search_attrib_id;
                getQuickSearchData(ref ddl, SQL, drPageSearch[i]);

                ddl.DataTextField = "Quick_Search";
                ddl.CssClass = "controlFont";
                ddl.Style.Add("vertical-align", "middle");
                ddl.Style.Add("height", "21px");
                ddl.Attributes.Add("onchange", "javascript:mb_updateGoButton();");

                // Bound lists use "val" as the value field and others Quick_Search. The items were
                // already added by getQuickSearchData before DataBind runs.
                if (strBindId != "")
                {
                    ddl.DataValueField = "val";
                }
                else
                {
                    ddl.DataValueField = "Quick_Search";
                }
                ddl.DataBind();
                if (!(frmObj.Page.IsPostBack))
                {
                    // On first load the selection starts at show-all and is then replaced by any
                    // value found in the form or query string; a null result clears the selection.
                    ddl.SelectedValue = GlobalValues.ShowAll;
                    ddl.SelectedValue = getValueInBothGetandPost(ref frmObj, page_id, search_attrib_id);
                }

                Qs.Controls.Add(new LiteralControl("<td align=left valign='middle'>"));
                Qs.Controls.Add(ddl);

                // The Go button is placed in the cell of the last quick-search row processed.
                if (i == drPageSearch.Length - 1)
                {
                    AddGoButton(ref Qs, dtaPageSrch);
                }

                Qs.Controls.Add(new LiteralControl("</td></tr>"));
            }

        }
        // A filter header row is inserted at the top whenever any quick-search control was added.
        if (Qs.Controls.Count > 0)
        {
            Qs.Controls.AddAt(0, new LiteralControl("<tr class='Grid_Header'><td colspan='2'><table cellpadding='0' cellspacing='0' width='100%'><tr class='Grid_Header' style='height:20px;'><td width='20px'>&nbsp;<img src='Images/filter.gif' alt='filter' /></td><td valign='middle'>&nbsp;Filter...</td></tr></table></td></tr>"));
        }

        return true;

    }

    public string PagesetObjectSearchSql(ref DataTable dtaPageSearch, ref DataTable dtaPageControls, ref DataTable dtaPage, HtmlForm frmObj, ref HDDatabase hdCompany)
    {
        string ObjectSearchText = "";
        bool IsObjectFoundString = true;
        // The hidden field must read "search" for object search to run; if the field is missing,
        // the search runs.
        HiddenField IsObjectSearchString = (HiddenField)frmObj.Page.FindControl("ctl00$ContentPlaceHolder3$hfObjectSearch");
        if (IsObjectSearchString != null)
        {
            IsObjectFoundString = (IsObjectSearchString.Value.ToString() == "search");
        }

        if (!IsObjectFoundString) return "";

        TextBox txtSearchString = (TextBox)frmObj.Page.FindControl("ctl00$ContentPlaceHolder3$txtObjectSearch");
        if (txtSearchString != null)
        {
            ObjectSearchText = txtSearchString.Text;
        }

        // No search text means no extra SQL.
        if (ObjectSearchText == "") return "";

        string strPageSql = getObjectSearchSQL(dtaPageSearch, dtaPageControls, dtaPage, ObjectSearchText);
        if (strPageSql.Length > 0)
        {
            // When a condition was produced, the view-all link is shown, the filter button and
            // quick-search panel are hidden, and the list header shows the encoded search text.
            LinkButton lnkViewAll = (LinkButton)frmObj.Page.FindControl("ctl00$ContentPlaceHolder3$lnkBtnViewAll");
            if (lnkViewAll != null)
            {
                lnkViewAll.Visible = true;
                Button btnAllRemove = (Button)frmObj.Page.FindControl("ctl00$ContentPlaceHolder3$btnfilter");
                if (btnAllRemove != null)
                {
                    btnAllRemove.Visible = false;
                }

                PlaceHolder Qs = (PlaceHolder)DDI.FindControl(frmObj.Controls, "ph_quick_search");
                Qs.Visible = false;

                Label lblListHeader = (Label)frmObj.Page.FindControl("ctl00$ContentPlaceHolder3$lblListHeader");
                lblListHeader.Text = "Search results for <b>\"" + HttpUtility.HtmlEncode(ObjectSearchText) + "\"</b>";

            }
        }
        return strPageSql;
    }
    public string getObjectSearchSQL(DataTable dtaPageSearch, DataTable dtaPageControls, DataTable dtaPage, string searchString)
    {
        HDDatabase hdCompany = new HDDatabase();
        DataRow[] drPageControl;

        bool IsListFlag = false; //New Search Type Found 
        //check for list_flag=1 search grid depends on list_flag=1
        //If record not found Use Searchbox -> is_search

        bool IsBasedOnSearchFlag = false;
        string strRet = "";
        // Uses page controls marked is_search in control_seq order. Without any, it falls back to
        // the list_flag=1 search rows, and then only the first of them is searched.
        drPageControl = dtaPageControls.Select("is_search=1", "control_seq");
        if (drPageControl == null || (drPageControl.Length) < 1)
        {
            drPageControl = dtaPageSearch.Select("list_flag=1", "search_seq");
            IsListFlag = true;
        }

        for (int i = 0; i < drPageControl.Length; i++)
        {
            string strSearchId = drPageControl[i]["control_id"].ToString();

            string strPageId = "";
            //If list Flag Found
            if (IsListFlag)
            {
                // Search rows hold the page id directly, while page controls hold the page's
                // af_row_id, so the page lookup key differs between the two sources.
                strPageId = dtaPage.Select("page_id='" + drPageControl[i]["page_id"].ToString() + "'")[0]["page_id"].ToString();
            }
            else
            {
                strPageId = dtaPage.Select("af_row_id='" + drPageControl[i]["page_id"].ToString() + "'")[0]["page_id"].ToString();
            }

            string bindId = drPageControl[i]["control_bind_id"].ToString();
            string DataType = drPageControl[i]["control_attrib_type"].ToString();

            string searchVal = searchString;
            if (searchString != "")
            {
                string strValue = "";
                string strValues = "";
                // For a bound column, the bind table is searched with LIKE on its display column,
                // and the matching stored values become an IN list; with no match the list is ''
                // so the condition still parses.
                if (bindId != "")
                {
                    DataRow drBind = hdCompany.GetTableRow("select * from sy_bnd where bind_id=" + bindId);
                    string strSearch = "";
                    string strSearchVal = "";
                    if (drBind != null)
                    {
                        strValue = drBind["bind_value"].ToString();
                        strSearch = drBind["bind_text"].ToString();
                        strSearchVal = drBind["bind_table"].ToString();

                        DataTable dtrBind = hdCompany.GetDataTable("select " + strValue + " from " + strSearchVal + " where " + strSearch + " like '%" + searchVal.Replace("'", "''") + "%'");
                        foreach (DataRow strVal in dtrBind.Rows)
                        {
                            strValues = strValues + "'" + strVal[strValue].ToString() + "',";
                        }
                        strValues = strValues.TrimEnd(new char[] { ',' });
                        if (strValues == "")
                        {
                            strValues = "''";
                        }
                        //To get search using Bind Condition
                        IsBasedOnSearchFlag = true;
                    }
                }
                //To Ge the Created By User Name
                if (searchVal == null) searchVal = "";
                {
                    // Each searchable column adds its own "and" condition, so a row must match the
                    // search text in every searched column.
                    if (searchVal != null && searchVal != "" && searchVal != GlobalValues.ShowAll)
                    {
                        if (strValues != "" || IsBasedOnSearchFlag)
                        {
                            strRet = strRet + "  and [" + strPageId + "].[" + strSearchId + "] in (" + strValues + ")";
                            IsBasedOnSearchFlag = false; //Reset to False
                        }

                        else if (strSearchId.ToLower() == "created_by" || strSearchId.ToLower() == "modified_by" || strSearchId.ToLower() == "owner_id")
                        {
                            string UserDisplayFIeld = getUserDisplayName();
                            // User columns compare against the first user id whose display
                            // expression contains the text, looked up through the shared HDD
                            // field.
                            strRet = strRet + "  and ([" + strPageId + "].[" + strSearchId + "]='" + HDD.GetColumnValue("select af_row_id from sy_usr where " + UserDisplayFIeld + " like '%" + searchVal.Replace("'", "''") + "%'") + "')";
                        }
                        else
                        {
                            // Plain columns use a contains match, for example "and ([pg1].[name]
                            // like '%acme%')", with quotes doubled.
                            strRet = strRet + "  and ([" + strPageId + "].[" + strSearchId + "] like '%" + searchVal.Replace("'", "''") + "%')";
                        }
                    }
                    if (searchVal == "")
                    {
                        strRet = strRet + "  and ([" + strPageId + "].[" + strSearchId + "] is null)";
                    }

                }
            }

            // In fallback mode the loop stops after the first list column.
            if (IsListFlag)
            {
                break;
            }

        }

        return strRet;
    }
    public string PagesetQuickSearchSql(DataTable dtaPageSrch, HtmlForm frmObj)
    {

        //Verify the current value or the selected value with the List is exists..
        //Then Apply Control into 

        DataRow[] drSrch;

        drSrch = dtaPageSrch.Select("quick_search=1", "search_seq");

        // The result starts with a space and each condition starts with " and", so it can be
        // appended to a SELECT that already has a WHERE clause.
        string strRet = " ";
        for (int i = 0; i < drSrch.Length; i++)
        {

            string strSearchId = drSrch[i]["search_attrib_id"].ToString();
            string strPageId = drSrch[i]["page_id"].ToString();
            string strBindId = drSrch[i]["control_bind_id"].ToString();

            string strSearchVal = null;
            // The dropdown must have been built earlier in this request; DisplayPage calls
            // BuildQuickSearch before this method.
            DropDownList ddl = (DropDownList)frmObj.Page.FindControl("ctl00$ContentPlaceHolder3$Quick_Search_" + strPageId + "_" + strSearchId);
            // A field with no posted or query-string value adds no condition.
            if (getValueInBothGetandPost(ref frmObj, strPageId, strSearchId) != null)
            {
                strSearchVal = getValueInBothGetandPost(ref frmObj, strPageId, strSearchId).ToString();
                // Bound dropdowns must contain the value as an item value, and others as item
                // text. An unknown value is reset to show-all and then treated as empty, which
                // filters on IS NULL.
                if (strBindId != "")
                {

                    DataRow dr = HDD.GetTableRow("select * from sy_bnd where bind_id=" + strBindId);
                    if (dr != null)
                    {
                        string strValue = dr["bind_value"].ToString();
                        string strSearch = dr["bind_text"].ToString();
                        string strSearchVal1 = dr["bind_table"].ToString();
                    }
                    if (ddl.Items.FindByValue(strSearchVal) == null)
                    {
                        strSearchVal = null;
                        ddl.SelectedValue = GlobalValues.ShowAll;
                    }
                }
                else if (ddl.Items.FindByText(strSearchVal) == null)// in case of <<ALL>> its not required
                {
                    strSearchVal = null;
                    ddl.SelectedValue = GlobalValues.ShowAll;
                }

                // The blank item that getQuickSearchData creates for null values therefore posts
                // "" and selects rows where the column is null.
                if (strSearchVal == null)
                {
                    strSearchVal = "";
                }

                // adding date localization

                if (drSrch[i]["control_attrib_type"].ToString().ToLower() == "dt" && strSearchVal != "" && strSearchVal != "--All--")
                {
                    Localization clsLoc = new Localization();
                    // Date-times are converted from the user's time zone back to the stored form
                    // before comparison, so the filter matches stored values.
                    strSearchVal = clsLoc.getDateTime4TimeZone(strSearchVal, sUTC_Offset, true, false);
                    clsLoc = null;
                }
                //in case of currency
                else if (drSrch[i]["control_attrib_type"].ToString().ToLower() == "cu" && strSearchVal != "" && strSearchVal != "--All--")
                {
                    // Currency text is converted back to the corporate value with four decimals,
                    // matching how it was formatted for display.
                    strSearchVal = changeCurrencyToDBValue(strSearchVal, currencyCode_Rate);
                }
                else if (drSrch[i]["control_attrib_type"].ToString().ToLower() == "da" && strSearchVal != "" && strSearchVal != "--All--")
                {
                    Localization clsLoc = new Localization();
                    strSearchVal = clsLoc.getInvariantDate(strSearchVal);
                    clsLoc = null;
                }
                // The show-all value adds no condition.
                if (strSearchVal != null && strSearchVal != "" && strSearchVal != GlobalValues.ShowAll)
                {
                    if (strSearchId.ToLower() == "created_by" || strSearchId.ToLower() == "modified_by" || strSearchId.ToLower() == "owner_id")
                    {
                        // User columns receive a display name, which is turned back into the
                        // user's af_row_id by exact match on the display expression.
                        string UserDisplayFIeld = getUserDisplayName();
                        strRet = strRet + " and [" + strPageId + "].[" + strSearchId + "]='" + HDD.GetColumnValue("select af_row_id from sy_usr where " + UserDisplayFIeld + "='" + strSearchVal.Replace("'", "''") + "'") + "'";
                    }
                    else
                    {
                        // For example, posting "Open" for pg1's status adds " and
                        // [pg1].[status]='Open'".
                        strRet = strRet + " and [" + strPageId + "].[" + strSearchId + "]='" + strSearchVal.Replace("'", "''") + "'";
                    }
                }
                if (strSearchVal == "")
                {
                    strRet = strRet + " and [" + strPageId + "].[" + strSearchId + "] is null";
                }
            }
        }
        return strRet;
    }

    private string getValueInBothGetandPost(ref HtmlForm hf, string pageId, string attribId)
    {
        string ret = null;
        // The posted form field wins over the query string. For page pg1 and attribute status, it
        // reads form "ctl00$ContentPlaceHolder3$Quick_Search_pg1_status", else query key
        // "pg1_status", else null.
        if (hf.Page.Request.Form["ctl00$ContentPlaceHolder3$Quick_Search_" + pageId + "_" + attribId] != null)
        {
            ret = hf.Page.Request.Form["ctl00$ContentPlaceHolder3$Quick_Search_" + pageId + "_" + attribId].ToString();
        }
        else if (hf.Page.Request.QueryString[pageId + "_" + attribId] != null)
        {
            ret = hf.Page.Request.QueryString[pageId + "_" + attribId].ToString();
        }
        return ret;
    }

    private string changeCurrencyToDBValue(string originalValue, ArrayList currencyCode)
    {
        // An empty settings list, or one with only one entry, returns the input unchanged; the
        // second case is logged.
        if (currencyCode.Count < 1)//in case no values for currency code are fround
        {
            return originalValue;
        }
        else if (currencyCode.Count < 2)//for corp currency calculation
        {
            LogWriter.WriteLog("No Corporate currency defined.");
            return originalValue;
        }

        //100 EUR --- formula ((x * rate)/ corp_rate)
        string convertedValue = originalValue;
        double userEntry = 0;
        double selectedCurrencyRate = 0;
        double convertedCurrency = 0;
        double corpRate = 0;
        // The corporate rate is read from index 2.
        corpRate = double.Parse(currencyCode[2].ToString());
        try
        {
            // Strips the code prefix, for example "EUR 100" becomes "100". An empty amount counts
            // as 0 and an empty user rate as 1.
            originalValue = originalValue.Replace(currencyCode[1] + " ", "");
            userEntry = originalValue == "" ? 0 : double.Parse(originalValue);
            selectedCurrencyRate = currencyCode[0].ToString() == "" ? 1 : double.Parse(currencyCode[0].ToString());

            // For example, 100 at user rate 1.2 with corporate rate 1.0 gives 120.0000. On a parse
            // error, the value returned is the original text, since convertedValue was set before
            // parsing.
            convertedCurrency = (userEntry * selectedCurrencyRate) / corpRate;
            convertedValue = convertedCurrency.ToString("#0.0000");

        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("changeCurrencyToDBValue : Error : " + ex.Message);
        }
        return convertedValue;
    }

    protected void btnAdd_Click(object sender, EventArgs e)
    {
        Button btnObj = (Button)sender;
        string Pageset_Id = HttpContext.Current.Request.QueryString["pgs_id"].ToString();
        // The page set comes from the button's "Pageset" attribute, replacing the query string
        // value; pgs_id and mn must still be present because ToString is called on them.
        Pageset_Id = btnObj.Attributes["Pageset"];

        string MenuId = HttpContext.Current.Request.QueryString["mn"].ToString();
        string EditPage = "DynamicScreen.aspx";
        HDDatabase HDD = new HDDatabase();
        GenerateGrid GG = new GenerateGrid();
        EditPage = GG.getEditPage(HDD, MenuId);
        string URL;

        URL = EditPage + "?pgs_id=" + Pageset_Id + "&mn=" + MenuId;

        URL = addMasterPrimaryKey(URL);
        // Redirect ends the current response; MK is added first so the new record can be tied to
        // the master.
        HttpContext.Current.Response.Redirect(URL);
    }
    private Literal GetPageIcons(string pagesetid)
    {
        Literal ltIcon = new Literal();
        PageIcons pgIcon = new PageIcons();
        try
        {
            // The icon source comes from the page set's custom icon (mode 2). On failure, the
            // default icon is used and the error is logged.
            string displayPageIcons = pgIcon.geticonsfrompageset(pagesetid.Replace("'", "''"), 2);//only custom icons to be displayed here(2)
            ltIcon.Text = "&nbsp;<img src = " + displayPageIcons + " style='vertical-align:middle;'></img>&nbsp;";
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error GetPageIcons:" + ex.Message);
            ltIcon.Text = "&nbsp;<img src = " + PageIcons.strdefaulticon.ToString() + "></img>&nbsp; ";
        }
        finally
        {
            pgIcon = null;
        }
        return ltIcon;
    }
    public void showadditionalsections(string strPageSetId, ref HtmlForm frmObj, DataSet dsePageObj)
    {
        AdditionalPageInfo Apinfo = new AdditionalPageInfo(strPageSetId, dsePageObj);
        try
        {
            //------Next Step show-----------------//
            HtmlTable tbl = (HtmlTable)DDI.FindControl(frmObj.Controls, "table1");

            if (dsePageObj != null && dsePageObj.Tables["Page"] != null)
            {
                // Each section depends on a flag in the first Page row. An empty flag means false,
                // and text that Convert.ToBoolean cannot read throws into the catch, which logs
                // it.
                if ((dsePageObj.Tables["Page"].Rows[0]["is_next_step_enabled"].ToString().Trim() != "" ? Convert.ToBoolean(dsePageObj.Tables["Page"].Rows[0]["is_next_step_enabled"].ToString().Trim()) : false))
                {
                    HtmlTable tbl2 = new HtmlTable();
                    tbl2.Width = "100%";
                    tbl2.CellSpacing = 0;
                    tbl2.CellPadding = 0;
                    tbl2.Border = 0;

                    HtmlTableRow tr = new HtmlTableRow();
                    HtmlTableCell tdbuttons = new HtmlTableCell();

                    tdbuttons.Width = "100%";
                    tdbuttons.NoWrap = true;

                    //show nextstep in page header
                    Apinfo.addtablerow(ref tbl2, "tdnextstep_header", strPageSetId, 1, 1, true);

                    // Next-step rows are built into a new table (section 1) and moved into the
                    // master page's header area.
                    NextStepinPageHeader(frmObj, tbl2);

                }

                //-----------Relatedinfo section show------------//
                if ((dsePageObj.Tables["Page"].Rows[0]["is_rel_info_enabled"].ToString().Trim() != "" ? Convert.ToBoolean(dsePageObj.Tables["Page"].Rows[0]["is_rel_info_enabled"].ToString().Trim()) : false))
                {
                    HtmlTable tbl2 = new HtmlTable();
                    tbl2.Width = "100%";
                    tbl2.CellSpacing = 0;
                    tbl2.CellPadding = 0;
                    tbl2.Border = 0;

                    HtmlTableRow tr = new HtmlTableRow();
                    HtmlTableCell tdbuttons = new HtmlTableCell();

                    tdbuttons.Width = "100%";
                    tdbuttons.NoWrap = true;
                    //show relinfo in page header
                    Apinfo.addtablerow(ref tbl2, "tdrelinfo_header", strPageSetId, 2, 1, true);

                    // Related-info rows use section 2 and go to their own header area.
                    RelatedInfoinPageHeader(frmObj, tbl2);
                }

            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error showadditionalicons :" + ex.Message);
        }
        finally
        {
            Apinfo = null;
        }
    }
    private void NextStepinPageHeader(HtmlForm frmObj, HtmlTable ht)
    {
        // Nothing happens unless the table has rows and the master page has both the label and the
        // div, found by their unique ids.
        if (frmObj != null && ht.Rows.Count > 0)
        {
            if (frmObj.Page.FindControl("ctl00$lbl_appmaster_nextstep") != null)
            {
                Label lblMenu = (Label)frmObj.Page.FindControl("ctl00$lbl_appmaster_nextstep");
                lblMenu.Visible = true;

                if (frmObj.Page.FindControl("ctl00$div_nextstep") != null)
                {
                    Control htmlDiv = frmObj.Page.FindControl("ctl00$div_nextstep");
                    HtmlGenericControl HGC = (HtmlGenericControl)htmlDiv;

                    // The last row of the built table is removed before the table is moved into
                    // the div.
                    if (ht.Rows.Count > 0)
                    {
                        int i = ht.Rows.Count;
                        ht.Rows.RemoveAt(i - 1);
                    }

                    HGC.Controls.Add(ht);
                }
            }
        }
    }
    private void RelatedInfoinPageHeader(HtmlForm frmObj, HtmlTable ht)
    {
        // Same steps as NextStepinPageHeader, using the related-info label and div.
        if (frmObj != null && ht.Rows.Count > 0)
        {
            if (frmObj.Page.FindControl("ctl00$lbl_appmaster_relatedinfo") != null)
            {
                Label lblMenu = (Label)frmObj.Page.FindControl("ctl00$lbl_appmaster_relatedinfo");
                lblMenu.Visible = true;

                if (frmObj.Page.FindControl("ctl00$div_related") != null)
                {
                    Control htmlDiv = frmObj.Page.FindControl("ctl00$div_related");
                    HtmlGenericControl HGC = (HtmlGenericControl)htmlDiv;

                    if (ht.Rows.Count > 0)
                    {
                        int i = ht.Rows.Count;
                        ht.Rows.RemoveAt(i - 1);
                    }

                    HGC.Controls.Add(ht);
                }

            }

        }
    }

    /// <summary>
    /// Gets the URL for Add New button when canAdd is manually set to True
    /// </summary>
    private string getAddNewLink(HtmlInputButton button)
    {
        //------REPEATED CODE - same as in btnAdd_Click--------
        HtmlInputButton btnObj = button;
        string Pageset_Id = HttpContext.Current.Request.QueryString["pgs_id"].ToString();
        // As in btnAdd_Click, the button's Pageset attribute replaces the query value, which must
        // still exist for ToString.
        Pageset_Id = btnObj.Attributes["Pageset"];

        string MenuId = HttpContext.Current.Request.QueryString["mn"].ToString();
        string EditPage = "DynamicScreen.aspx";
        HDDatabase HDD = new HDDatabase();
        GenerateGrid GG = new GenerateGrid();
        EditPage = GG.getEditPage(HDD, MenuId);
        string URL;

        // Unlike btnAdd_Click, both ids are URL-encoded here before MK is appended.
        URL = EditPage + "?pgs_id=" + HttpUtility.UrlEncode(Pageset_Id) + "&mn=" + HttpUtility.UrlEncode(MenuId);

        URL = addMasterPrimaryKey(URL);
        //--------END REPEATED CODE---------------
        return URL;
    }

    /// <summary>
    /// Get the distinct non-empty values of a field as a comma separated list of quoted values
    /// </summary>
    private string getDistinct(DataTable dt, string field)
    {
        // Values are collected in first-seen order.
        StringBuilder sb = new StringBuilder();
        string value = "";
        try
        {
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // The duplicate check searches the built text with the quotes included, so 'a'
                    // is not mistaken for part of 'ab'. For example, rows a, b, a and empty give
                    // 'a','b'.
                    if (dr[field].ToString() != "" && !sb.ToString().Contains("'" + dr[field].ToString() + "'"))
                    {
                        sb.Append("'" + dr[field].ToString() + "',");
                    }
                }
                if (sb.ToString() != "")
                {
                    // The trailing comma is cut off; no values gives "".
                    value = sb.ToString().Substring(0, sb.Length - 1);
                }
            }

        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : GetDistinctRecords :" + ex.Message);
        }
        return value;
    }

    private DataSet addBindColumn(DataSet ds, string bindcolumn)
    {
        int columnordinal = 0;
        if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
        {
            if (ds.Tables[0].Columns.Contains(bindcolumn))
            {
                // Columns.Add with only a name creates a string column whose caption equals its
                // name, which the loop below matches on.
                ds.Tables[0].Columns.Add(bindcolumn + "_temp");
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    ds.Tables[0].Rows[i][bindcolumn + "_temp"] = ds.Tables[0].Rows[i][bindcolumn];
                }

                // The original ordinal is kept so the renamed copy can be moved back to the same
                // position. For example, "Owner" at ordinal 3 becomes a string "Owner" at 3.
                columnordinal = ds.Tables[0].Columns[bindcolumn].Ordinal;
                //--Renamed the column and set ordinal position to previous position
                ds.Tables[0].Columns.Remove(bindcolumn);
                for (int j = 0; j < ds.Tables[0].Columns.Count; j++)
                {
                    if (ds.Tables[0].Columns[j].Caption == bindcolumn + "_temp")
                    {
                        ds.Tables[0].Columns[j].Caption = bindcolumn;
                        ds.Tables[0].Columns[j].ColumnName = bindcolumn;
                        ds.Tables[0].Columns[j].SetOrdinal(columnordinal);
                        // AcceptChanges marks every row Unchanged after the column swap.
                        ds.AcceptChanges();
                    }
                }
            }
        }
       return ds;
    }

    private void AddGoButton(ref PlaceHolder ph_QS, DataTable pdtaPageSrch)
    {
        Button go = new Button();
        go.ID = "btngo";
        go.Text = " Go ";

        try
        {
            go.Click += new EventHandler(btnGO_Click);
            // The client SetFirstPage runs before the postback, and returning false from it
            // cancels the submit.
            go.OnClientClick = "javascript:return SetFirstPage();";
            go.CssClass = "controlFont";
            go.Style.Add("vertical-align", "bottom");
            go.Style.Add("width", "60px");

            ph_QS.Controls.Add(new LiteralControl("&nbsp;"));
            ph_QS.Controls.Add(go);

        }
        catch
        {

        }
    }
    protected void btnGO_Click(object sender, EventArgs e)
    {
    }

    private string GetNotesParameter(string strPageSql, DataTable dtaPageSrch)
    {
        try
        {
            if (dtaPageSrch != null && dtaPageSrch.Rows.Count > 0)
            {
                // Applies only when the first search row's pageset id equals this fixed value and
                // a PK is present. The caller's SQL already ends with a WHERE clause, so the
                // appended " and" stays valid.
                if (dtaPageSrch.Rows[0]["pageset_id"].ToString() == "c6e7de1b8b5f0835")   //related pageset for sy_notes -  so check just by pagesetid
                {
                    if (HttpContext.Current.Request.QueryString["PK"] != null)
                    {
                        strPageSql = strPageSql + " and related_af_row_id = '" + HttpContext.Current.Request.QueryString["PK"].ToString().Replace("'", "''") + "' ";
                    }
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : GetNotesParameter : " + ex.Message);
        }
        return strPageSql;
    }

    //check whether the context menu can be shown
    public bool CanShowActionButton(ref DataRow[] dractions, DataSet dsPageInfo)
    {
        // The action menu is shown only when a "Page Actions" table with rows exists. All its rows
        // are handed back through dractions, and any error gives false.
        bool blncanshow = false;

        try
        {
            if (dsPageInfo != null && dsPageInfo.Tables.Count > 0 && dsPageInfo.Tables["Page Actions"] != null && dsPageInfo.Tables["Page Actions"].Rows.Count > 0)
            {
                dractions = dsPageInfo.Tables["Page Actions"].Select();
                blncanshow = true;
            }

        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : CanShowActionButton : " + ex.Message);
        }

        return blncanshow;

    }
    private int GetRowCount(DataSet ds)
    {
        int iCnt = 0;
        try
        {
            // Only the first table is counted; a missing data set, no tables or no rows give 0.
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                iCnt = ds.Tables[0].Rows.Count;
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : GetRowCount :" + ex.Message);
        }

        return iCnt;
    }



    private bool UseMaxBloxEmailCompose()
    {

        bool bRetVal = false;
        HDDatabase HDD = null;
        try
        {
            HDD = new HDDatabase();
            // The flag comes from a fixed sy_acr_mem row. Convert.ToBoolean accepts "true" or
            // "false" in any case, and other text throws, is logged and yields false.
            string strSql = "select mem_value1 from sy_acr_mem where af_row_id = '62b95ed0102fc1cb'";
            string strVal=HDD.GetColumnValue(strSql);

            if (strVal.Trim() != "")
                bRetVal = Convert.ToBoolean(strVal);
            else
                bRetVal = false;

        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : UseMaxBloxEmailCompose :" + ex.Message);
        }
        finally
        {
            HDD = null;
        }

        return bRetVal;
    }

    private string GetDocumentsParameter(string strPageSql, DataTable dtaPageSrch)
    {
        try
        {
            if (dtaPageSrch != null && dtaPageSrch.Rows.Count > 0)
            {
                // Same scheme as GetNotesParameter with a different fixed pageset id.
                if (dtaPageSrch.Rows[0]["pageset_id"].ToString() == "5f4649e689509dea")   //related pageset for Documents manage -  so check just by pagesetid
                {
                    if (HttpContext.Current.Request.QueryString["PK"] != null)
                    {
                        strPageSql = strPageSql + " and related_af_row_id = '" + HttpContext.Current.Request.QueryString["PK"].ToString().Replace("'", "''") + "' ";
                    }
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : GetDocumentsParameter : " + ex.Message);
        }
        return strPageSql;
    }

    private string getLinkForDocument(HtmlInputButton button)
    {
        try
        {
            //------REPEATED CODE - same as in btnAdd_Click--------
            HtmlInputButton btnObj = button;
            // A missing pgs_id or mn makes ToString throw; the catch logs it and returns "",
            // giving the button an empty target.
            string Pageset_Id = HttpContext.Current.Request.QueryString["pgs_id"].ToString();
            Pageset_Id = btnObj.Attributes["Pageset"];

            string MenuId = HttpContext.Current.Request.QueryString["mn"].ToString();
            string EditPage = "Documents.aspx";
            // Always targets Documents.aspx, with URL-encoded ids and MK when a master key is
            // present.
            string URL = EditPage + "?pgs_id=" + HttpUtility.UrlEncode(Pageset_Id) + "&mn=" + HttpUtility.UrlEncode(MenuId);
            URL = addMasterPrimaryKey(URL);
            return URL;
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : getLinkForDocument : " + ex.Message);
            return "";
        }
    }

}
