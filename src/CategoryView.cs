/*
 * Renders a record list grouped by one field: a header for each distinct value of the grouping
 * column, and under it a table of that category's records with edit, copy, delete and action
 * buttons, plus More links that fetch further pages. GenerateCategory builds the distinct-category
 * query with getDistinctCategoryQuery and translates bound codes with
 * checkandUpdateDataBindValues. BuildCategoryHeader then calls GenerateCategoryItems for each
 * category, which fetches records through getCategoryRowItems and getCategoryRowFetchQuery and
 * renders them with BuildCategoryRow and CategoryRow. getCategoryHeaderJSONStr and
 * getCategoryItemsJSONStr serve later pages as JSON, reusing the same query builders with a
 * remaining count in place of a fresh count. Paging state travels as a four-part '|' string
 * through hidden fields and More links, and the fields DDI, HDD and gp are shared and reassigned
 * between methods, so the rendering path relies on GenerateCategory having set them first.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Microsoft.Reporting.WebForms;
using Infragistics.WebUI.UltraWebGrid;
using Infragistics.WebUI.UltraWebNavigator;
using System.Data.SqlClient;
using System.Web.Security.AntiXss;
using AFSecurity;
using System.Web.Script.Serialization;
using JsonFunctions;

/// <summary> 
/// This Class provides methods to build a category view.
/// </summary>
public class CategoryView
{
    /// <summary>
    /// Shared helper for control lookup, currency and date formatting. GenerateCategory creates it
    /// and BuildCategoryHeader reads it, so the header path works only after that call; CategoryRow
    /// replaces it with a new instance.
    /// </summary>
    private DynamicDisplayI DDI=null;
    /// <summary>
    /// Database helper shared by several methods, each of which may replace it.
    /// getDistinctTotalRecordsToFetch sets it to null after its count, so GenerateCategory creates
    /// a new one before checkandUpdateDataBindValues and BuildCategoryHeader use it.
    /// </summary>
    private HDDatabase HDD = null;
    /// <summary>
    /// Paging helper; checkandUpdateDataBindValues creates its own instance and sets this field to
    /// null when it finishes, so no caller can rely on it keeping a value.
    /// </summary>
    private GridPaging gp = null;
    public CategoryView()
    {
        //Constructor
    }
    /// <summary> 
    /// This function builds the category view on the form.
    /// </summary>
    /// <param name="dtaPage">Data Table containing details of page.</param>
    /// <param name="dtaPageSrch">Data Table containing details of search fields of page.</param>
    /// <param name="dtaPageKeys">Data Table containing details of keys of page.</param>
    /// <param name="dtaPageControls">Data Table containing the list of controls on the page.</param>
    /// <param name="groupingField">category type.</param>
    /// <param name="frmObj">Form object.</param>
    /// <param name="bRead">boolean variable - true if read is allowed.</param>
    /// <param name="bCreate">boolean variable - true if create is allowed.</param>
    /// <param name="bEdit">boolean variable - true if edit is allowed.</param>
    /// <param name="bDelete">boolean variable - true if delete is allowed.</param>
    public bool GenerateCategory
    (
    DataTable dtaPage,
    DataTable dtaPageSrch,
    DataTable dtaPageKeys,
    DataTable dtaPageControls,
    string groupingField,
    HtmlForm frmObj,
    bool bRead,
    bool bCreate,
    bool bEdit,
    bool bDelete,
    string strPageSetId,
    DataSet dsePageObj
    )
    {
        // Returns false only when the query, the bind translation or the rendering throws; an
        // empty result still returns true after it shows the no-records message. It reads and
        // writes hidden fields on frmObj by ID, so those controls must exist for the client script
        // to receive paging, permission and grouping values.
        gp = new GridPaging();
        GenerateGrid generateGrid = new GenerateGrid();
        DDI = new DynamicDisplayI();
        string sTablename = generateGrid.GetTableNames(dtaPage, dtaPageSrch);
        bool bIsNoDef = false;
        string Temp_StrRetValue = "";
        string OrderBy = " desc";
        string sFieldAlias = "";
        string QuickSearchSQL = "";
        string sOrderby = "modified_at";
        Hashtable htDataType = new Hashtable();
        string CategoryTotalRecordCount = "0";
        // ApplyPaging is false, so the number of categories is queried fresh and comes back in
        // CategoryTotalRecordCount; sFieldAlias returns the grouping and sort column names, and
        // sOrderby may switch to modified_date.
        string strSQL = getDistinctCategoryQuery(dtaPage, dtaPageKeys, dtaPageSrch, dtaPageControls, ref htDataType, "", ref sFieldAlias, frmObj, QuickSearchSQL, ref bIsNoDef, ref sOrderby, ref Temp_StrRetValue, groupingField, ref CategoryTotalRecordCount,false);
        bool blnaction = false;
        // Actions are offered only when the page set carries a non-empty 'Page Actions' table; the
        // flag becomes the fifth value of the permission string.
        if (dsePageObj.Tables.Contains("Page Actions") && dsePageObj.Tables["Page Actions"] != null && dsePageObj.Tables["Page Actions"].Rows.Count > 0)
        {
            blnaction = true;
        }
        // OrderBy holds ' desc', so the else branch runs: the inner query sorts oldest first and
        // the outer TOP below takes the newest rows of that set. With 45 categories and 20 per
        // page, the inner TOP 45 keeps all of them and the outer TOP 20 returns the 20 most
        // recently modified.
        if (OrderBy.Trim() == "asc")
        {
            strSQL = strSQL.TrimEnd() + " order by " + sOrderby + "  desc ,[keys] desc ";
        }
        else
        {
            strSQL = strSQL.TrimEnd() + " order by " + sOrderby + "  asc ,[keys] desc ";
        }
        // The outer select names its columns by alias, so the keys column of the inner query must
        // be added here or it would be dropped by the wrap.
        sFieldAlias = sFieldAlias + ",keys";
        //hack
        strSQL = "Select top " + GlobalValues.intNoOfRecordsPerPage.ToString() + " " + sFieldAlias + " from ( " + strSQL + ") as tt order by " + sOrderby + " " + OrderBy + " ,[keys] asc ";

        // Paging string for the client: first the fixed total, then the count still to fetch, then
        // the page size and the page number. On first render the first two are equal, e.g.
        // '45|45|20|1' for 45 categories at 20 per page.
        HiddenField catHiddenFieldPaging = (HiddenField)DDI.FindControl(frmObj.Controls, "hdnCategoryPaging");
        if (catHiddenFieldPaging != null)
        {
            catHiddenFieldPaging.Value = CategoryTotalRecordCount.ToString() + "|" + CategoryTotalRecordCount.ToString() + "|" + GlobalValues.intNoOfRecordsPerPage.ToString() + "|1";
        }
        // Permissions are sent as bool.ToString values in the order read, create, edit, delete and
        // actions, e.g. 'True|False|True|False|True'.
        HiddenField hiddenFieldPermissions = (HiddenField)DDI.FindControl(frmObj.Controls, "hdnPagePermission");
        if (hiddenFieldPermissions != null)
        {
            hiddenFieldPermissions.Value = bRead.ToString() + "|" + bCreate.ToString() + "|" + bEdit.ToString() + "|" + bDelete.ToString() + "|" + blnaction.ToString();
        }
        HiddenField groupingFieldType = (HiddenField)DDI.FindControl(frmObj.Controls, "hdngroupingField");
        if (groupingFieldType != null)
        {
            groupingFieldType.Value = groupingField.ToString();
        }
        // Container that receives either the category blocks or the no-records message.
        HtmlGenericControl panelDynamicCategory = (HtmlGenericControl)DDI.FindControl(frmObj.Controls, "panelDynamicCategory");
        
        if (strSQL != "")
        {
            try
            {
                // A new HDD is needed because the category count in getDistinctCategoryQuery sets
                // the shared field to null.
                HDD = new HDDatabase();
                // Each returned row is one category: its grouping value, its sort value and the
                // keys of a record carrying the category's latest sort value.
                DataSet dseObj = HDD.GetDataset(strSQL);
                if (dseObj.Tables[0].Rows.Count > 0)
                {
                    // Replaces bound grouping codes with their display text before headers are
                    // built, keeping the original codes in an added storage column.
                    checkandUpdateDataBindValues(ref dseObj, dtaPage, dtaPageControls, groupingField);
                    if (panelDynamicCategory != null)
                    {
                        // Passes the paging value just written to the hidden field, so the
                        // header-level More link carries the same string.
                        BuildCategoryHeader(dseObj, dtaPage, dtaPageSrch, dtaPageKeys, dtaPageControls, frmObj, bRead, bCreate, bEdit, bDelete, groupingField, sOrderby, OrderBy, strPageSetId, dsePageObj, catHiddenFieldPaging.Value);
                    }
                }
                else
                {
                    // With no categories the panel shows a plain message and gets the
                    // dynamicTreeholder class instead of category blocks; the panel control must
                    // exist on this path.
                    LiteralControl noRecordsLiterals6 = new LiteralControl();
                    noRecordsLiterals6.Text = "<font class='controlFont'>No records available.</font>";
                    panelDynamicCategory.Controls.Add(noRecordsLiterals6);
                    panelDynamicCategory.Attributes.Add("class", "dynamicTreeholder");
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Any failure in querying, binding or rendering ends here; only a fixed message is
                // logged and the caller receives false.
                LogWriter.WriteLog("Error in Generate Category.");
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Swaps stored codes in the grouping column for their display text, using the sy_bnd bind
    /// definition of the control that shows that column. For each page row it finds controls on
    /// that page whose attribute is the grouping field; for a bound one it reads the value column,
    /// text column and table, queries the lookup for the codes present in the result, and rewrites
    /// each row. Example: grouping field status with stored 3 and lookup text Open becomes status =
    /// Open and statusBind_Storage_Value = 3. HDD must be set before this runs.
    /// </summary>
    private void checkandUpdateDataBindValues(ref DataSet dseObj, DataTable dtaPage, DataTable dtaPageControls, string groupingField)
    {
        gp = new GridPaging();
        for (int i = 0; i < dtaPage.Rows.Count; i++)
        {
            string sPageId = dtaPage.Rows[i]["af_row_id"].ToString();
            // Matches controls by page id and attribute id; the page id has its quotes doubled for
            // the DataTable.Select filter expression.
            DataRow[] drPgCntrl = dtaPageControls.Select("page_id='" + sPageId.Replace("'", "''") + "' and  control_attrib_id = '" + groupingField + "'", "");

            for (int j = 0; j < drPgCntrl.Length; j++)
            {
                string sFldId = drPgCntrl[j]["control_attrib_id"].ToString();
                if (sFldId == "")
                {
                    sFldId = drPgCntrl[j]["control_attrib_id"].ToString();
                }
                string sBindId = drPgCntrl[j]["control_bind_id"].ToString();
                // Only controls with a bind id are translated; unbound grouping values stay as
                // stored.
                if (sBindId != "")
                {
                    string colName = drPgCntrl[j]["control_attrib_id"].ToString();
                    string strBind_value_column = "";
                    string strBind_Text_column = "";
                    string strBind_table = "";

                    DataRow dr = null;
                    if (sBindId != "")
                    {
                        // Reads the bind definition; when no row comes back this control's values
                        // are left untranslated.
                        dr = HDD.GetTableRow("select * from sy_bnd where bind_id=" + sBindId);
                    }

                    if (dr != null)
                    {
                        strBind_value_column = dr["bind_value"].ToString();
                        strBind_Text_column = dr["bind_text"].ToString();
                        strBind_table = dr["bind_table"].ToString();

                        gp.addBindColumn(dseObj, colName);

                        String bindValue = "";

                        // Collects the distinct codes present in the result so the lookup can be
                        // limited to them in an IN list; when none are collected the whole lookup
                        // table is read.
                        if (dseObj != null && dseObj.Tables.Count > 0 && dseObj.Tables[0].Rows.Count > 0)
                        {
                            bindValue = gp.getDistinct(dseObj.Tables[0], colName);
                        }

                        String squery = "";
                        DataTable subtable = new DataTable();

                        if (bindValue != "")
                        {
                            squery = "select " + strBind_Text_column + "," + strBind_value_column + " from " + strBind_table + " where " + strBind_value_column + " in (" + bindValue + ")";
                        }
                        else
                        {
                            squery = "select " + strBind_Text_column + "," + strBind_value_column + " from " + strBind_table;
                        }

                        subtable = HDD.GetDataTable(squery, strBind_table);
                        // BuildCategoryHeader looks for a column with exactly this name.
                        // DataColumnCollection.Add rejects a name that already exists, so the
                        // method expects a single bound control for the grouping field across the
                        // pages.
                        dseObj.Tables[0].Columns.Add(sFldId + "Bind_Storage_Value", typeof(string));

                        foreach (DataRow dr_dsecl in dseObj.Tables[0].Rows)
                        {
                            // Empty or null codes become an empty string with no storage value;
                            // they form the blank category.
                            if (dr_dsecl[sFldId].ToString() == "")
                            {
                                dr_dsecl[sFldId] = "";
                            }
                            else
                            {
                                // Looks the code up by the bind value column, comparing as quoted
                                // text with quotes doubled.
                                DataRow[] drcol = subtable.Select(strBind_value_column + "= '" + dr_dsecl[sFldId].ToString().Replace("'", "''") + "'");
                                if (drcol.Length == 0)
                                {
                                    // A code with no match displays as 'Record Not Found' while
                                    // its storage column stays null; BuildCategoryHeader then
                                    // reads an empty storage value, so such rows fall under the
                                    // no-category caption.
                                    dr_dsecl[sFldId] = "Record Not Found";
                                }
                                else
                                {
                                    // When several lookup rows match, each overwrites the previous
                                    // values, so the last match wins.
                                    for (int l = 0; l < drcol.Length; l++)
                                    {
                                        dr_dsecl[sFldId + "Bind_Storage_Value"] = drcol[l][strBind_value_column].ToString();
                                        // A bind text containing '+' is a combined column
                                        // expression; ADO.NET names such an unnamed result column
                                        // Column1, so the value is read from there and falls back
                                        // to an empty string if that column is absent.
                                        if (!strBind_Text_column.Contains("+"))
                                        {
                                            dr_dsecl[sFldId] = drcol[l][strBind_Text_column].ToString();
                                        }
                                        else //condition for concatanating columns
                                        {
                                            try
                                            {
                                                dr_dsecl[sFldId] = drcol[l]["Column1"].ToString();
                                            }
                                            catch
                                            {
                                                dr_dsecl[sFldId] = "";
                                            }
                                        }
                                    }

                                }

                            }

                        }
                        subtable.Dispose();
                        subtable = null;
                    }
                }
            }
        }
        // Clears the shared paging helper once translation is done.
        gp = null;
    }

    /// <summary>
    /// This function returns the category query.
    /// </summary>
    /// <param name="dtaPage">Data Table containing details of page.</param>
    /// <param name="dtaPageKeys">Data Table containing details of keys of page.</param>
    /// <param name="dtaPageSrch">Data Table containing details of search fields of page.</param>
    /// <param name="dtaPageControls">Data Table containing the list of controls on the page.</param>
    /// <param name="hsDatatype">Return Hashtable containing Datatypes of ColumnNames.</param>
    /// <param name="order">order.</param>
    /// <param name="sFieldAlias">sFieldAlias.</param>
    /// <param name="frmObj">Form object.</param>
    /// <param name="sQuickSearch">sQuickSearch.</param>
    /// <param name="bIsCombinedOrderBy">bIsCombinedOrderBy        
    /// </param>
    /// <param name="OrderBy">Order By.</param>
    /// <param name="groupingField">category type.</param>
    /// <returns>string - the query to be executed for grid view.</returns>   
    private string getDistinctCategoryQuery(
    DataTable dtaPage,
    DataTable dtaPageKeys,
    DataTable dtaPageSrch,
    DataTable dtaPageControls,
    ref Hashtable hsDatatype,
    string order,
    ref string sFieldAlias,
    HtmlForm frmObj,
    string sQuickSearch,
    ref bool bIsCombinedOrderBy,
    ref string sOrderby,
    ref string sCombinedOrderBy,
    string groupingField,
    ref string CategoryTotalRecordCount,
    bool ApplyPaging
    )
    {
        // Builds the inner query that returns one row per category, not the full page query; the
        // caller adds ORDER BY and wraps it in a TOP select. Results also travel back through the
        // ref parameters sFieldAlias, sOrderby and CategoryTotalRecordCount. An empty string is
        // returned when the page has no table names.
        GenerateGrid generateGrid = new GenerateGrid();
        GridPaging gp = new GridPaging();
        string strSelect = "";
        string nRecordsToFetch = "0";
        string strKeys = "";
        string Condstr = "";

        string sTablename = generateGrid.GetTableNames(dtaPage, dtaPageSrch);
        string strPageid = "";

        // Row 0 of dtaPage supplies the page id, used as the table alias in column references such
        // as [pageid].[field].
        strPageid = dtaPage.Rows[0]["page_id"].ToString();
        if (sTablename != "")
        {
            SecurityFilter security = new SecurityFilter();

            string sAdminFilter = security.QueryForAFAdmin(); //Filter for IT Administrator
            string sCustodianFilter = security.QueryForCustodianFilter(); //Filter for Custodian Administrator

            // Merges the administrator and custodian filters into one bracketed condition. A
            // custodian filter starting with 'or' (case-sensitive) is joined as written, so admin
            // A with custodian 'or C' gives '(A or C) '; any other custodian filter is joined with
            // and, giving '(A and C) '. With no admin filter the custodian filter stands alone in
            // brackets.
            if (sCustodianFilter.Trim() != "")
            {
                if (!sCustodianFilter.StartsWith("or"))
                {
                    if (sAdminFilter.Trim() != "")
                    {
                        sAdminFilter = "(" + sAdminFilter + " and " + sCustodianFilter + ") ";
                    }
                    else
                    {
                        sAdminFilter = "(" + sCustodianFilter + ") ";
                    }
                }
                else
                {
                    if (sAdminFilter.Trim() != "")
                    {
                        sAdminFilter = "(" + sAdminFilter + " " + sCustodianFilter + ") ";
                    }
                    else
                    {
                        sAdminFilter = "(" + sCustodianFilter + ") ";
                    }
                }
            }

            //Get record count to fetch.
            security = null;
            // Without paging the categories are counted; with paging the caller supplies the
            // number of categories still to fetch. Either value becomes the TOP count.
            if (ApplyPaging == false)
            {
                nRecordsToFetch = getDistinctTotalRecordsToFetch(sTablename, Condstr, strPageid, groupingField);
            }
            else
            {
                nRecordsToFetch = CategoryTotalRecordCount;
            }
            // Selects distinct grouping values with null mapped to an empty string, so null and
            // empty form one category.
            strSelect = "Distinct Top " + nRecordsToFetch + "isnull( [" + strPageid + "].[" + groupingField + "] ,'' ) as " + groupingField + " ";
            strKeys = generateGrid.GetKeyValues(dtaPage, dtaPageSrch, dtaPageKeys);
            // atleast including the primary key fields
            Condstr = " [" + strPageid + "].[" + groupingField + "] is not null";
            // Sort column precedence: modified_at when the page has such a control, otherwise
            // modified_date when present, otherwise the value the caller passed in.
            if (dtaPageControls.Select("control_attrib_id='modified_at'").Length > 0)
            {
                sOrderby = "modified_at";
            }
            else if (dtaPageControls.Select("control_attrib_id='modified_date'").Length > 0)
            {
                sOrderby = "modified_date";
            }
            //Add the order option here as well
            strSelect = strSelect + ", " + sOrderby;
            // The caller's outer select lists these names, so they must match the inner select's
            // column names.
            sFieldAlias = groupingField + ","+sOrderby; 
            // Hands the TOP count back so GenerateCategory can build the first paging string from
            // it.
            CategoryTotalRecordCount = nRecordsToFetch.ToString();
            if (strSelect != "")
            {
                // The key expression is aliased keys; the caller's ORDER BY and outer select refer
                // to it as [keys].
                if (strKeys != "")
                {
                    strSelect = "select " + strSelect + ",  " + strKeys + " keys " + "   from " + sTablename;
                }
                else
                {
                    strSelect = "select " + strSelect + " from " + sTablename;
                }
                //Add the custodian filtering criteria
                if (sAdminFilter != "")
                {
                    // The report page widens the filter: a row also passes when its af_row_id is a
                    // report marked accessible for the session's role in sy_report_acc.
                    if (dtaPage != null && dtaPage.Rows[0]["page_id"].ToString() == "p_sy_report")
                    {
                        strSelect = strSelect + " where (" + sAdminFilter + " or [" + dtaPage.Rows[0]["page_id"].ToString() + "].[af_row_id] in (select report_id from sy_report_acc where role_id = '" + HttpContext.Current.Session["roleid"] + "' and [is_accessible]=1 ))";
                    }
                    else
                    {
                        strSelect = strSelect + " where " + sAdminFilter;
                    }
                }
                else
                {
                    // 'where 1=1' lets the conditions added below always begin with 'and'.
                    strSelect = strSelect + " where 1=1 ";
                }

                if (Condstr != "")
                {
                    // Keeps only rows whose sort value equals the maximum sort value of some
                    // category, so each category appears through its most recently modified
                    // records. For the report page the subquery repeats the role-based access
                    // condition.
                    if (dtaPage != null && dtaPage.Rows[0]["page_id"].ToString() == "p_sy_report")
                    {
                        strSelect = strSelect + " and " + sOrderby + " in (select Max(" + strPageid + "." + sOrderby + ") From " + sTablename + " where (" + sAdminFilter + " or [" + dtaPage.Rows[0]["page_id"].ToString() + "].[af_row_id] in (select report_id from sy_report_acc where role_id = '" + HttpContext.Current.Session["roleid"] + "' and [is_accessible]=1 )) Group By isnull(" + strPageid + "." + groupingField + ",'' ))";
                    }
                    else
                    {
                        strSelect = strSelect + " and " + sOrderby + " in (select Max(" + strPageid + "." + sOrderby + ") From " + sTablename + " Group By isnull(" + strPageid + "." + groupingField + ",'' ))";
                    }
                }

            }
        }
        return strSelect;
    }

    /// <summary>
    /// This function returns the number of distinct categories.
    /// </summary>
    /// <param name="strTableName">Table names of the page.</param>
    /// <param name="Condstr">Condition string.</param>
    /// <param name="strPageId">Page id.</param>
    ///  <param name="groupField">category type.</param>
    /// <returns>string - of count of the total number of records.</returns>
    private string getDistinctTotalRecordsToFetch(string strTableName, string Condstr, string strPageId, string groupField)
    {
        // Counts the distinct grouping values, null and empty counted as one, over the table
        // expression in strTableName; Condstr is not part of the query. Returns '0' when no row
        // comes back or the query throws, and sets HDD to null after querying, so later users of
        // HDD must create it again.
        HDD = new HDDatabase();
        string strSelect = "";
        string sSqlQry = "";
        string nRecordsToFetch = "0";
        sSqlQry = "Select distinct isnull (" + groupField + ",'') as " + groupField + " from " + strTableName;
        strSelect = "Select count(*) from  ( " + sSqlQry + " ) DistinctTable ";
        try
        {
            DataSet dataSetMasterCount = HDD.GetDataset(strSelect);
            HDD = null;
            if (dataSetMasterCount.Tables.Count > 0 && dataSetMasterCount.Tables[0].Rows.Count > 0)
            {
                // The count is read from the first cell of the single-row result and returned as
                // text, because callers splice it into SQL as a TOP value.
                nRecordsToFetch = dataSetMasterCount.Tables[0].Rows[0][0].ToString();
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error in CategoryView Total Record Fetch.");
        }
        return nRecordsToFetch.ToString();
    }

    /// <summary>
    /// Renders one block per category row into CATEGORY_CONTAINER, then a header-level More link.
    /// It uses DDI and HDD as set by GenerateCategory, and loads currency settings once so each
    /// category and row can format amounts without reloading them.
    /// </summary>
    private void BuildCategoryHeader(DataSet dseObj, DataTable dtaPage,
      DataTable dtaPageSrch, DataTable dtaPageKeys, DataTable dtaPageControls, HtmlForm frmObj, bool bRead, bool bCreate, bool bEdit, bool bDelete, string groupingField, string sOrderby, string Order, string strPageSetId, DataSet dsePageObj, string pagingDetails)
    {
        string strgroupDisplayField="";
        string strgroupStorageField = "";
        HtmlGenericControl panelDynamicCategory = (HtmlGenericControl)DDI.FindControl(frmObj.Controls, "panelDynamicCategory");
        GenerateGrid generategrid = new GenerateGrid();

        Panel categoryContainer = new Panel();
        categoryContainer.ID = "CATEGORY_CONTAINER";
        string strParentPageid=""; 
        // The mn query value is the menu id; it selects the edit page and is carried into the row
        // links.
        if (frmObj.Page.Request.QueryString["mn"] != null)
        {
            strParentPageid = frmObj.Page.Request.QueryString["mn"].ToString();
        }

        HiddenField catHiddenFieldEditPage = (HiddenField)DDI.FindControl(frmObj.Controls, "hdnCategoryEditPage");
        // The edit page URL is stored in a hidden field for the client; BuildCategoryRow looks it
        // up again for the row links.
        string editPage = generategrid.getEditPage(HDD, strParentPageid);
        if (catHiddenFieldEditPage != null)
        {
            catHiddenFieldEditPage.Value = editPage;
        }

        GenerateGrid cur_generategrid = new GenerateGrid();
        cur_generategrid.loadCurrencySettings();
        ArrayList currencyCode_Rate = cur_generategrid.currencyCode_Rate;

       
        foreach (DataRow dr in dseObj.Tables[0].Rows)//for category header
           {
                  // When checkandUpdateDataBindValues added a storage column, headers show the
                  // looked-up text but are identified and filtered by the stored code; otherwise
                  // both come from the grouping column.
                  if (dseObj.Tables[0].Columns[groupingField + "Bind_Storage_Value"] != null)
                        {
                            strgroupDisplayField =dr[groupingField].ToString();
                            strgroupStorageField = dr[groupingField + "Bind_Storage_Value"].ToString();
                        }
                  else
                        {
                            strgroupDisplayField =dr[groupingField].ToString();
                            strgroupStorageField = dr[groupingField].ToString();
                        }
                   GenerateCategoryItems(strgroupDisplayField, strgroupStorageField, frmObj, sOrderby, dseObj, dtaPage, dtaPageSrch, dtaPageKeys, dtaPageControls, groupingField, Order, strPageSetId, dsePageObj, bCreate, bEdit, bDelete, categoryContainer, currencyCode_Rate);//generating all category items descriptions for the current header
            }
        // The container is added to the panel only after all categories are in it, and the More
        // panel follows it.
        panelDynamicCategory.Controls.Add(categoryContainer);
        
        //add handler to add more
        Panel categoryMore = new Panel();
        categoryMore.ID = "CATEGORY_MORE";
        categoryMore.Attributes.Add("class", "Dynamic_PageSectionHeaderRow");
        LiteralControl literals = new LiteralControl();
        // The More link passes 'CVH' and the four-part paging string to the client function
        // DemandMoreRecord; it is the same string format that getCategoryHeaderJSONStr parses.
        literals.Text=literals.Text = "<a href=\"javascript:;\" onclick=\"javascript:DemandMoreRecord(this , 'CVH','','','" + pagingDetails + "',true);\">More...</a>";
        categoryMore.Controls.Add(literals);
        panelDynamicCategory.Controls.Add(categoryMore);
    }

    /// <summary>
    /// Builds one category block: a caption panel and a table whose IDs embed the storage value, so
    /// storage 3 gives CATEGORY3_CAPTION and CATEGORY3_TABLE, and a blank value gives the
    /// CATEGORYNULL_ prefix. The table is placed in its panel before rows are filled because
    /// CategoryRow attaches the More panel to the table's parent.
    /// </summary>
    private void GenerateCategoryItems(string strgroupDisplayField, string strgroupStorageField, HtmlForm frmObj,
        string sOrderby, DataSet dseObj, DataTable dtaPage,
       DataTable dtaPageSrch,
       DataTable dtaPageKeys, DataTable dtaPageControls, string groupingField, string Order, string strPageSetId, DataSet dsePageObj, bool bCreate, bool bEdit, bool bDelete, Panel categoryDiv, ArrayList currencyCode_Rate)
    {
        string strPageId = "";
        strPageId = dtaPage.Rows[0]["page_id"].ToString();
        if (categoryDiv != null)
        {
            //header
            Panel categoryHeaderRow = new Panel();
            categoryHeaderRow.Style.Add("margin","0px 0px 10px 0px");
            //begin table
            HtmlTable hta = new HtmlTable();
            if (strgroupStorageField.Trim() == "")
            {
                hta.ID = "CATEGORYNULL_TABLE";
            }
            else
            {
                hta.ID = "CATEGORY" + strgroupStorageField + "_TABLE";
            }
            hta.Width = "100%";
            hta.Border = 0;
            hta.CellPadding = 0;
            hta.CellSpacing = 0;
            
            Panel categoryHeader = new Panel();
            categoryHeader.Attributes.Add("class", "Dynamic_PageSectionHeaderRow");

            LiteralControl literalcaption = new LiteralControl();
            // Finds the grouping control by control_id or attribute id to learn its type; at least
            // one such control must exist, since element [0] is taken.
            DataRow dr = dtaPageControls.Select("control_id='" + groupingField + "' or control_attrib_id='" + groupingField + "'")[0];
            if (strgroupStorageField.Trim() == "")
            {
                // A blank storage value stands for the category of null or empty grouping values.
                literalcaption.Text = "<B>[--No Category--]</B>";
            }
            else if (dr["control_attrib_type"].ToString() == "CU")
            {
                // Currency-typed grouping values (type CU) are formatted with the loaded currency
                // settings; other captions are HTML-encoded.
                literalcaption.Text = "<B>" + DDI.manageCurrency(strgroupDisplayField, currencyCode_Rate) + "</B>";
            }
            else
            {
                literalcaption.Text = "<B>" + HttpUtility.HtmlEncode(strgroupDisplayField) + "</B>";
            }


            categoryHeader.Controls.Add(literalcaption);
            if (strgroupStorageField.Trim() == "")
            {
                categoryHeader.ID = "CATEGORYNULL_CAPTION";
            }
            else
            {
                categoryHeader.ID = "CATEGORY" + strgroupStorageField + "_CAPTION";
            }
            categoryHeaderRow.Controls.Add(categoryHeader);
            categoryHeaderRow.Controls.Add(hta);

            // Fills hta with this category's records before the block is added to the container.
            getCategoryRowItems(dtaPage, dtaPageKeys, dtaPageSrch, ref dtaPageControls, frmObj, sOrderby, ref hta, strPageId, strgroupStorageField, groupingField, Order, strPageSetId, dsePageObj, bCreate, bEdit, bDelete, currencyCode_Rate);
            categoryDiv.Controls.Add(categoryHeaderRow);
        }


    }

    /// <summary>
    /// Fetches and renders up to one page of records belonging to one category. The filter compares
    /// isnull([page].[field], '') with the storage value with quotes doubled, so O'Neil becomes
    /// 'O''Neil', and a blank storage value matches both null and empty fields.
    /// </summary>
    private void getCategoryRowItems(
    DataTable dtaPage,
    DataTable dtaPageKeys,
    DataTable dtaPageSrch,
    ref DataTable dtPageControls,
    HtmlForm frmObj,
    string sOrderby,
    ref HtmlTable htCategorytable,
    string strPageId,
    string strgroupStorageField,
    string groupingField,
    string Order, //asc or desc
    string strPageSetId,
    DataSet dsePageObj, bool bCreate, bool bEdit, bool bDelete, ArrayList currencyCode_Rate)
    {
        HDD = new HDDatabase();
        Hashtable htDataType = new Hashtable();
        TreeViewI tvObj = new TreeViewI();
        GenerateGrid generategrid = new GenerateGrid();

        string FieldAliases = "";
        bool IsCombinedOrderBy = false;
        string QuickSearchSQL = "";
        string strSQL;
        string CombinedOrderBy = "";

        string iCategoryTotalRecordCount;
        string CondStr;
        CondStr = "isnull([" + strPageId + "].[" + groupingField + "] , '')='" + strgroupStorageField.Replace("'", "''") + "'";
        iCategoryTotalRecordCount = "0";

        // ApplyPaging false makes the builder count this category's records; the count returns in
        // iCategoryTotalRecordCount and seeds the per-category paging string.
        strSQL = getCategoryRowFetchQuery(dtaPage, dtaPageKeys, dtaPageSrch, ref dtPageControls, ref htDataType, CondStr, ref FieldAliases, frmObj, QuickSearchSQL, ref IsCombinedOrderBy, sOrderby, ref CombinedOrderBy, ref iCategoryTotalRecordCount,false);
        // The base query always ends in a where clause, so the category condition is joined with
        // and.
        strSQL = strSQL + " and " + CondStr;
        // Order arrives as ' desc' from GenerateCategory, so the inner query sorts ascending and
        // the outer TOP picks the newest records, as for the headers.
        if (Order.Trim() == "asc")
        {
            strSQL = strSQL.TrimEnd() + " order by " + sOrderby + "  desc ,[keys] desc ";
        }
        else
        {
            strSQL = strSQL.TrimEnd() + " order by " + sOrderby + "  asc ,[keys] desc ";
        }
        strSQL = "Select top " + GlobalValues.intNoOfRecordsPerPage.ToString() + " " + FieldAliases + " from ( " + strSQL + ") as tt order by " + sOrderby + " " + Order + " ,[keys] asc ";
        
        DataSet dseObj = tvObj.getFinalQueryDataset(dtaPage, dtaPageSrch, strSQL, "", "");

        if (dseObj.Tables[0].Rows.Count > 0)
        {

            // The result table is named after the page id before master key values are populated,
            // and is rendered with that name.
            dseObj.Tables[0].TableName = dtaPage.Rows[0]["page_id"].ToString();
            if (dtaPageKeys.Rows.Count > 0)
            {
                //set master keys and its values
                generategrid.populateMasterFieldValues(ref dseObj, ref dtaPageSrch, ref dtaPageKeys);
            }

            string strCategoryPagingDetails;
            // Per-category paging starts with total and remaining equal, e.g. '35|35|20|1' for 35
            // records at 20 per page.
            strCategoryPagingDetails = iCategoryTotalRecordCount + "|" + iCategoryTotalRecordCount + "|" + GlobalValues.intNoOfRecordsPerPage.ToString() + "|1";
            BuildCategoryRow(dseObj, strPageSetId, frmObj, bCreate, bEdit, bDelete, ref dsePageObj, ref htDataType, ref htCategorytable,
                dtaPage, strCategoryPagingDetails, strgroupStorageField, currencyCode_Rate);
        }
    }

    /// <summary>
    /// Gathers the settings that are the same for every row, namely whether action buttons show and
    /// which actions, whether the user has full rights, whether the page has children and which
    /// edit page to use, then renders the rows with CategoryRow. The parameter named groupingField
    /// receives the category's storage value from getCategoryRowItems, not the field name.
    /// </summary>
    private void BuildCategoryRow(DataSet dseObj, string strPageSetId, HtmlForm frmObj, bool bCreate,
     bool bEdit,
     bool bDelete,
     ref DataSet dsPageInfo,
     ref Hashtable hsDatatype, ref HtmlTable hta, DataTable dtaPage, string iPagingDetails, string groupingField, ArrayList currencyCode_Rate)
    {
        GenerateGrid generateGrid = new GenerateGrid();
        security sec = new security();
        HDD = new HDDatabase();
      
        bool blnaction = false;
        DataRow[] drractions = null;
        string strParentPageid="";
        if (frmObj.Page.Request.QueryString["mn"] != null)
        {
            strParentPageid = frmObj.Page.Request.QueryString["mn"].ToString();
        }
        

        // CanShowActionButton both returns the flag and fills drractions with the actions that the
        // action buttons list.
        blnaction = generateGrid.CanShowActionButton(ref drractions, dsPageInfo);
        bool IsAdminConsole = sec.allRightsForNGMODEL();        //Check role of the user
        bool HasChild = generateGrid.hasChild(ref dsPageInfo);
        
        CategoryRow(dseObj.Tables[0], strPageSetId, hta, strParentPageid,
                     frmObj, generateGrid.getEditPage(HDD, strParentPageid), bCreate, bEdit, bDelete, ref dsPageInfo, ref hsDatatype, IsAdminConsole, HasChild, blnaction, drractions, iPagingDetails, groupingField, currencyCode_Rate);

    }
    /// <summary>
    /// Renders each data row into htaObj and then adds the category's More panel. Only columns 0 to
    /// 2 are rendered: column 0 is keys, which getCategoryRowFetchQuery puts first in the alias
    /// list, and columns 1 and 2 are the first two display fields. The keys column becomes a cell
    /// of action buttons and column 1 becomes a view link.
    /// </summary>
    private void CategoryRow(DataTable dtaObj, string strPageSetId,
        HtmlTable htaObj, string strMenuId, HtmlForm frmObj, string EditPage, bool Create, bool Edit, bool Delete, ref DataSet dsPageInfo, ref Hashtable hsDatatype, bool IsAdminConsole, bool HasChild, bool blnaction, DataRow[] drractions, string iPagingDetails, string groupingField, ArrayList currencyCode_Rate)
    {
        DDI = new DynamicDisplayI();
        GenerateGrid generateGrid = new GenerateGrid();
        string PK = "";
        string strColValue = ""; //store column value
        int c;
        string strCatLitteral;
        int CurrItem = 1;
        string strLocalTimestamp = "";
        // The user's time zone offset, used to convert date-time columns.
        strLocalTimestamp = DDI.getUserSetting("sy_usr", "time_zone", "sy_timezone", "utc_offset", "timezone_id");
        bool notOverrideOfAccessForAF = true;
        bool custodianShip = false;
        string arrKeyValues = "";
        string AccessKeyDelete = "";
        string AccessKeyEdit = "";
        string deletePK = "";
        // Fills the override flags, the list of keys with special access and the keys used on the
        // no-access and delete paths.
        generateGrid.getOverrideAccess(ref notOverrideOfAccessForAF, ref custodianShip, ref dtaObj, ref arrKeyValues, ref AccessKeyDelete, ref AccessKeyEdit, ref deletePK);
        for (int i = 0; i < dtaObj.Rows.Count; i++)
        {
            HtmlTableRow TableRow = new HtmlTableRow();
            for (c = 0; c < dtaObj.Columns.Count; c++)
            {
                if (c <= 2)
                {
                    HtmlTableCell hCell = new HtmlTableCell();
                    if (c > 1)
                    {
                        hCell.Width = "30%";
                    }

                    // Null values render as &nbsp;; others are HTML-encoded before any formatting,
                    // so later checks compare against encoded text.
                    if (dtaObj.Rows[i][c] == System.DBNull.Value)
                    {
                        strColValue = "&nbsp;";
                    }
                    else
                    {
                        strColValue = HttpUtility.HtmlEncode(dtaObj.Rows[i][c].ToString());
                    }


                    if (dtaObj.Columns[c].ColumnName.ToLower() == "keys")//for key column. Special formatting of key column
                    {
                        // The row ID embeds the encoded key, e.g. key 17 gives 'CATERGORYAF_ROW_ID
                        // _17'.
                        TableRow.ID = "CATERGORYAF_ROW_ID _" + strColValue;

                        PK = strColValue;

                        HtmlTableCell TableCellActions = new HtmlTableCell();
                        HtmlTableRow rowInsideTable = new HtmlTableRow();

                        // Edit appears with create or edit permission. Keys found in arrKeyValues,
                        // a substring test on that string, go to NoAccess.aspx when
                        // notOverrideOfAccessForAF is false; other keys link to the edit page with
                        // the key URL-encoded and the master key appended by addMasterPrimaryKey.
                        if (Create == true || Edit == true)
                        {
                            // To give access to all exisiting records for IT Admin and custodian
                            if (arrKeyValues.Contains(strColValue))
                            {
                                if (notOverrideOfAccessForAF)
                                {
                                    strColValue = EditPage + "?pgs_id=" + strPageSetId + "&PK=" + System.Web.HttpUtility.UrlEncode(strColValue) + "&mn=" + strMenuId;
                                    strColValue = generateGrid.addMasterPrimaryKey(strColValue);
                                }
                                else
                                {
                                    strColValue = "NoAccess.aspx?pgs_id=" + strPageSetId + "&PK=" + AccessKeyEdit + "&mn=" + strMenuId;
                                }
                            }
                            else
                            {
                                strColValue = EditPage + "?pgs_id=" + strPageSetId + "&PK=" + System.Web.HttpUtility.UrlEncode(strColValue) + "&mn=" + strMenuId;
                                strColValue = generateGrid.addMasterPrimaryKey(strColValue);
                            }

                            ImageButton ibtnEdit = new ImageButton();
                            ibtnEdit.ImageUrl = "images/edit.gif";
                            ibtnEdit.PostBackUrl = strColValue;
                            ibtnEdit.ToolTip = "Edit";
                            ibtnEdit.CausesValidation = false;
                            ibtnEdit.AlternateText = "Edit";
                            ibtnEdit.Attributes.Add("onClick", "javascript:this.src='images/load.gif'");
                            // Button IDs are set only outside the admin console; inside it ASP.NET
                            // assigns them.
                            if (IsAdminConsole == false)
                            {
                                ibtnEdit.ID = "E_" + PK;
                            }
                            TableCellActions.Width = "25px";
                            TableCellActions.Controls.Add(ibtnEdit);
                            rowInsideTable.Cells.Add(TableCellActions);
                        }
                        // Copy opens the edit page for the same key with CPY=0.
                        if (Create == true)
                        {

                            TableCellActions = new HtmlTableCell();
                            strColValue = EditPage + "?pgs_id=" + strPageSetId + "&PK=" + System.Web.HttpUtility.UrlEncode(PK) + "&mn=" + strMenuId + "&CPY=0";
                            strColValue = generateGrid.addMasterPrimaryKey(strColValue);
                            ImageButton ibtnCopy = new ImageButton();
                            ibtnCopy.ImageUrl = "images/copy.gif";
                            ibtnCopy.PostBackUrl = strColValue;
                            ibtnCopy.ToolTip = "Copy";
                            ibtnCopy.CausesValidation = false;
                            ibtnCopy.AlternateText = "Copy";
                            ibtnCopy.Attributes.Add("onClick", "javascript:this.src='images/load.gif'");
                            if (IsAdminConsole == false)
                            {
                                ibtnCopy.ID = "C_" + PK;
                            }
                            TableCellActions.Width = "25px";
                            TableCellActions.Controls.Add(ibtnCopy);
                            rowInsideTable.Cells.Add(TableCellActions);
                        }
                        // Delete is a client-side link that calls DeleteCategoryRow with the row's
                        // first display column escaped for JavaScript and then HTML-encoded, the
                        // key, the page set and the image ID.
                        if (Delete == true)
                        {
                               TableCellActions = new HtmlTableCell();
                                string manRequired = "";

                                //call delete dialog from inside the link
                                manRequired = "";
                                Boolean has_children = HasChild;
                                if (has_children == true)
                                {
                                    manRequired = "<a href='javascript:;' onclick=\" DeleteCategoryRow(this,'" + HttpUtility.HtmlEncode(generateGrid.includeJavascriptEscapes(dtaObj.Rows[i][1].ToString())) + "','" + PK + "','" + strPageSetId + "','Img_" + PK + "_Id'); \"><img border=0 style='cursor:pointer' id = 'Img_" + PK + "_Id'  title='Delete'  src='images/Delete.gif'></a>";
                                }
                                else
                                {
                                    manRequired = "<a href='javascript:;' onclick=\" DeleteCategoryRow(this,'" + HttpUtility.HtmlEncode(generateGrid.includeJavascriptEscapes(dtaObj.Rows[i][1].ToString())) + "','" + PK + "','" + strPageSetId + "','Img_" + PK + "_Id'); \"><img border=0 style='cursor:pointer' id = 'Img_" + PK + "_Id'  title='Delete'  src='images/Delete.gif'></a>";
                                }

                                LiteralControl lt = new LiteralControl();
                                lt.Text = manRequired;
                                TableCellActions.Controls.Add(lt);
                                TableCellActions.Width = "25px";
                                rowInsideTable.Cells.Add(TableCellActions);//paint row
                        }
                        // The action cell holds an image button Ac_<key> and the action menu that
                        // CreateActionDIV builds from drractions.
                        if (blnaction == true)
                            {
                                TableCellActions = new HtmlTableCell(); ;
                                ImageButton imgaction = new ImageButton();
                                imgaction.ImageUrl = "images/action_16.gif";
                                imgaction.ID = "Ac_" + PK;
                                TableCellActions.Controls.Add(imgaction);
                                Action ObjAction = new Action();
                                TableCellActions.Controls.Add(new LiteralControl("<br/>"));
                                ObjAction.CreateActionDIV(ref TableCellActions, drractions, imgaction.ID, PK, false);
                                TableCellActions.Width = "25px";
                                rowInsideTable.Controls.Add(TableCellActions);
                            }
                            HtmlTable table = new HtmlTable();
                            table.Border = 0;
                            table.CellSpacing = 0;
                            table.CellPadding = 0;
                            table.Rows.Add(rowInsideTable);
                            hCell.Controls.Add(table);
                        
                        hCell.Align = "left";
                        // The key cell grows 25px per button from a 5px base: 1 button gives 30px,
                        // 2 give 55px, 3 give 80px, 4 give 105px. With no buttons the key cell is
                        // left out of the row.
                        if (rowInsideTable.Cells.Count == 1)
                        {
                            hCell.Width = "30px";
                        }
                        else if (rowInsideTable.Cells.Count == 2)
                        {
                            hCell.Width = "55px";
                        }
                        else if (rowInsideTable.Cells.Count == 3)
                        {
                            hCell.Width = "80px";
                        }
                        else if (rowInsideTable.Cells.Count == 4)
                        {
                            hCell.Width = "105px";
                        }
                        if (rowInsideTable.Cells.Count != 0)
                        {
                            TableRow.Cells.Add(hCell);
                        }
                    }
                    else //if it is not key column
                    {

                        // The type code from GetSelectFlds chooses the formatting: dt converts to
                        // the user's time, and modified at and created at are also localized to
                        // the time zone; cu formats currency; da formats dates. Columns without a
                        // type keep their encoded text.
                        if (hsDatatype.Contains(dtaObj.Columns[c].ColumnName))
                        {
                            if (hsDatatype[dtaObj.Columns[c].ColumnName].ToString().ToLower() == "dt")
                            {
                                if (dtaObj.Columns[c].ColumnName.ToLower().Trim() == "modified at" || dtaObj.Columns[c].ColumnName.ToLower().Trim() == "created at")
                                {
                                    if (strColValue != "" && strColValue != "&nbsp;" && strColValue != "" && strColValue != "&nbsp;")
                                    {
                                        strColValue = DDI.getUsersDT(strColValue, strLocalTimestamp);
                                        Localization localize = new Localization();
                                        strColValue = localize.getDateTime4TimeZone(strColValue, strLocalTimestamp, false, true);
                                    }
                                }
                                else
                                {

                                    if (strColValue != "" && strColValue != "&nbsp;" && strColValue != "" && strColValue != "&nbsp;")
                                    {
                                        strColValue = DDI.getUsersDT(strColValue, strLocalTimestamp);
                                    }
                                }
                            }
                            else if (hsDatatype[dtaObj.Columns[c].ColumnName].ToString().ToLower() == "cu")
                            {
                                if (strColValue != "&nbsp;")
                                {
                                    strColValue = DDI.manageCurrency(strColValue, currencyCode_Rate);
                                }
                            }
                            else if (hsDatatype[dtaObj.Columns[c].ColumnName].ToString().ToLower() == "da")
                            {
                                if (strColValue != "" && strColValue != "&nbsp;")
                                {
                                    strColValue = generateGrid.manageDateTimeValues("da", strColValue);
                                }
                            }
                        }
                        //Link for opening a record in view mode. Please note that this code is re-written because this takes into consideration the individual primary keys.
                        if (c == 1 && dtaObj.Columns.Contains("keys"))
                        {
                            if (strColValue.Trim() == "")
                            {
                                strColValue = "&nbsp;";
                            }
                            strColValue = "<a href=\"" + EditPage + "?pgs_id=" + strPageSetId + "&PK=" + System.Web.HttpUtility.UrlEncode(dtaObj.Rows[i]["keys"].ToString()) + "&MK=" + System.Web.HttpUtility.UrlEncode(System.Web.HttpContext.Current.Request.QueryString["PK"]) + "&mn=" + System.Web.HttpUtility.UrlEncode(strMenuId) + "&VMODE=1\"><font color=\"blue\">" + strColValue + "</font></a>";
                        }
                        generateGrid.handleControlType(ref strColValue, ref dsPageInfo, ref dtaObj, c, i);
                        hCell.Controls.Add(new LiteralControl(strColValue));
                        // setAlignment reads hsDatatype by column name, so each rendered non-key
                        // column needs an entry there.
                        generateGrid.setAlignment(ref hCell, hsDatatype[dtaObj.Columns[c].ColumnName].ToString());
                        TableRow.Cells.Add(hCell);
                    }//end if key column
                    //insert end row
                    strCatLitteral = "0";
                    // Alternates the classes Grid_Row0 and Grid_Row1 from the table's row count;
                    // the mouse-out handler restores the same class after the hover class
                    // Grid_Scroll_BG.
                    strCatLitteral = ((htaObj.Rows.Count + 1) % 2).ToString();
                    TableRow.VAlign = "middle";
                    TableRow.Height = "25px";
                    TableRow.Attributes.Add("Class", "Grid_Row" + strCatLitteral);
                    TableRow.Attributes.Add("onMouseOver", "this.className='Grid_Scroll_BG'");
                    TableRow.Attributes.Add("onMouseOut", "this.className='Grid_Row" + strCatLitteral + "'");
                    htaObj.Rows.Add(TableRow);
                }
            }//end for each column
            generateGrid.addstyles(ref TableRow);
        }//end bracket for each row

        htaObj.Border = 0;

        // One More panel per category. A blank storage value maps to NULL so its IDs match
        // CATEGORYNULL_TABLE; values are JavaScript-string-encoded and then attribute-encoded for
        // the onclick text. Storage 3 gives ID CATEGORY3_MORE and the prefix 'CATEGORY3_'.
        Panel movePage = new Panel();
        movePage.Attributes.Add("class", "CategoryMoreDiv");
        LiteralControl link = new LiteralControl();
        string categoryField = groupingField;
        if (groupingField.Trim() == "")
        {
            categoryField = "NULL";
        }
        link.Text = "<a href=\"javascript:;\" onclick=\"javascript:DemandMoreRecord(this , 'CVI','CATEGORY"+HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(categoryField))+"_','"+HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(groupingField))+"','"+iPagingDetails+"',true);\"><font color=\"blue\">More...</font></a>";
        movePage.Controls.Add(link);
        movePage.ID = "CATEGORY" + categoryField + "_MORE";
        // Attached to the table's parent, the category panel built in GenerateCategoryItems, so
        // the link follows the table.
        htaObj.Parent.Controls.Add(movePage);
    }

   /// <summary>
   /// Builds the base record query for a category list: keys and display columns, TOP set to a
   /// record count, and the security filter, ending in a where clause so callers can append 'and'
   /// conditions. It fills hsDatatype, FieldAliases and CombinedOrderBy through GetSelectFlds and
   /// returns the count in iTotalRowFetchCount. CondStr is used only for the count, and any
   /// exception is swallowed so the text built so far, possibly empty, is returned.
   /// </summary>
   public string getCategoryRowFetchQuery(
   DataTable dtaPage,
   DataTable dtaPageKeys,
   DataTable dtaPageSrch,
   ref DataTable dtPageControls,
   ref Hashtable hsDatatype,
   string CondStr,
   ref string FieldAliases,
   HtmlForm frmObj,
   string QuickSearchSQL,
   ref bool IsCombinedOrderBy,
   string OrderBy,
   ref string CombinedOrderBy,
   ref string iTotalRowFetchCount,
   bool ApplyPaging
   )
    {
        TreeViewI OTree = new TreeViewI();
        string strSelect = "";
        try
        {
            GenerateGrid generateGrid = new GenerateGrid();
            string sTablename = generateGrid.GetTableNames(dtaPage, dtaPageSrch);
            if (sTablename != "")
            {
                SecurityFilter security = new SecurityFilter();

                string sAdminFilter = security.QueryForAFAdmin(); //Filter for IT Administrator
                string sCustodianFilter = security.QueryForCustodianFilter(); //Filter for Custodian Administrator

                // Same filter merge as in getDistinctCategoryQuery: a custodian filter starting
                // with 'or' is joined as written, any other with and.
                if (sCustodianFilter.Trim() != "")
                {
                    if (!sCustodianFilter.StartsWith("or"))
                    {
                        if (sAdminFilter.Trim() != "")
                        {
                            sAdminFilter = "(" + sAdminFilter + " and " + sCustodianFilter + ") ";
                        }
                        else
                        {
                            sAdminFilter = "(" + sCustodianFilter + ") ";
                        }
                    }
                    else
                    {
                        if (sAdminFilter.Trim() != "")
                        {
                            sAdminFilter = "(" + sAdminFilter + " " + sCustodianFilter + ") ";
                        }
                        else
                        {
                            sAdminFilter = "(" + sCustodianFilter + ") ";
                        }
                    }
                }

                //Get record count to fetch.
                security = null;
                string nTotalRecords = "0";
                if (ApplyPaging == false)
                {
                    // Without paging the count covers the table expression limited by CondStr;
                    // with paging the caller's remaining count is used unchanged.
                    nTotalRecords = OTree.getTotalRecordsToFetch(sTablename, CondStr);
                }
                else
                {
                    nTotalRecords = iTotalRowFetchCount;
                }
                iTotalRowFetchCount = nTotalRecords.ToString();
                // Gets the details of joins and selects.
                string strSelectFields = generateGrid.GetSelectFlds(dtaPage, dtaPageSrch, ref hsDatatype, ref FieldAliases, ref dtPageControls, ref CombinedOrderBy);
                if (strSelectFields != "")
                {
                    // keys is listed first so it becomes column 0 of the result, which CategoryRow
                    // treats as the key column.
                    FieldAliases = "[keys], " + FieldAliases;
                    string strKeys = generateGrid.GetKeyValues(dtaPage, dtaPageSrch, dtaPageKeys);
                    string strJoins = generateGrid.GetJoins(dtaPage, dtaPageSrch, dtaPageKeys);
                    if (strKeys != "")
                    {
                        // Only the keyed form gets a TOP; without keys the select has no count
                        // limit and no keys column.
                        strSelect = "select top " + nTotalRecords.ToString() + " " + strKeys + " keys, " + strSelectFields + " from " + sTablename;
                    }
                    else
                    {
                        strSelect = "select " + strSelectFields + " from " + sTablename;
                    }
                    // Where-clause precedence: the security filter, widened for the report page,
                    // then the join conditions, then 1=1.
                    if (sAdminFilter != "")
                    {
                        if (dtaPage != null && dtaPage.Rows[0]["page_id"].ToString() == "p_sy_report")
                        {
                            strSelect = strSelect + " where (" + sAdminFilter + " or [" + dtaPage.Rows[0]["page_id"].ToString() + "].[af_row_id] in (select report_id from sy_report_acc where role_id = '" + HttpContext.Current.Session["roleid"] + "' and [is_accessible]=1 ))";
                        }
                        else
                        {
                            strSelect = strSelect + " where " + sAdminFilter;
                        }
                    }
                    else if (strJoins != "")
                    {
                        strSelect = strSelect + " where " + strJoins;
                    }
                    else
                    {
                        strSelect = strSelect + " where 1=1 ";
                    }
                }
            }
        }
        catch (Exception ex)
        {
            //some error occured
        }
        return strSelect;
    }


   /// <summary>
   /// Serves the next page of category headers as JSON for the header More link. strpagedetails is
   /// total|remaining|perPage|page, and the remaining count drops by perPage on each call. Example:
   /// '45|45|20|1' leaves 25 categories and returns paging '45|25|20|2'; the next call leaves 5 and
   /// returns '45|5|20|3'; after that 5 is not above 20, so a NORECORD object comes back.
   /// </summary>
   public string getCategoryHeaderJSONStr(string strPageSetId,string strpagedetails,string strCategorygroupingField)
   {
       PageInfoLoad pil = new PageInfoLoad();
       DataSet dsPageInfo = pil.GetPageSetPagesSrchInfo(strPageSetId);
       DataTable dtPageSet = dsPageInfo.Tables["PageSet"];
       DataTable dtaPage = dsPageInfo.Tables["Page"];
       DataTable dtaPageKeys = dsPageInfo.Tables["PageKeys"];
       DataTable dtaPageSrch = dsPageInfo.Tables["PageSrch"];
       DataTable dtPageControls = dsPageInfo.Tables["Page Controls"];
       DataTable dtPageModes = dsPageInfo.Tables["PageModes"];
       DataTable dtPageModesFields = dsPageInfo.Tables["PageModesFields"];
       // The grouping field comes from the request and is placed into SQL text and column names,
       // so it is accepted only when it names a page control; otherwise an empty string is
       // returned.
       if (!IsPageControlField(dtPageControls, strCategorygroupingField))
       {
           return "";
       }
       string endpageno = "0";
       string totalRows = "0";
       string maxRowperPgNo = "0";
       string totalpages = "0";
       string[] pagedetails = strpagedetails.Split('|');
       long spageno = 0;

       // Split always yields at least one part, but four are needed: fewer make the indexing below
       // throw, and non-numeric parts make Convert.ToInt64 throw, and neither is caught here.
       if (pagedetails.Length > 0)
       {
           endpageno = pagedetails[0];
           totalRows = pagedetails[1];
           maxRowperPgNo = pagedetails[2];
           totalpages = pagedetails[3];
           // The fourth part is the page just shown; the returned paging string carries the next
           // page number.
           spageno = Convert.ToInt64(totalpages) + 1;//skip current page no;  
       }
       

       //find the no of rows to be return to client which is total rows - current rows
       long iCategoryTotalRecordCount = 0;
       if (Convert.ToInt64( totalRows) > Convert.ToInt64(maxRowperPgNo))
       {
           iCategoryTotalRecordCount = Convert.ToInt64(totalRows) - Convert.ToInt64(maxRowperPgNo);//from previous page
       }
       else 
       {
           // When all remaining categories fitted on the page already shown, nothing more is
           // queried.
           return "{\"NORECORD\":\"No Records Available\"}";//all records are in same page, so need not fetch category headers
       }
       GenerateGrid generateGrid = new GenerateGrid();
       gp = new GridPaging();
       string sTablename = generateGrid.GetTableNames(dtaPage, dtaPageSrch);
       bool bIsNoDef = false;
       string Temp_StrRetValue = "";
       string OrderBy = " desc";
       string sFieldAlias = "";
       string QuickSearchSQL = "";
       string sOrderby = "modified_at";
       Hashtable htDataType = new Hashtable();
       string CategoryTotalRecordCount = "0";
       CategoryTotalRecordCount = iCategoryTotalRecordCount.ToString();
       // ApplyPaging true makes the remaining count the inner TOP without recounting, so the
       // oldest remaining categories are selected and the outer TOP takes the newest of those. The
       // query builder does not use the form, so null is passed.
       string strSQL = getDistinctCategoryQuery(dtaPage, dtaPageKeys, dtaPageSrch, dtPageControls, ref htDataType, "", ref sFieldAlias, null, QuickSearchSQL, ref bIsNoDef, ref sOrderby, ref Temp_StrRetValue, strCategorygroupingField, ref CategoryTotalRecordCount,true);
       if (OrderBy.Trim() == "asc")
       {
           strSQL = strSQL.TrimEnd() + " order by " + sOrderby + "  desc ,[keys] desc ";
       }
       else
       {
           strSQL = strSQL.TrimEnd() + " order by " + sOrderby + "  asc ,[keys] desc ";
       }
       sFieldAlias = sFieldAlias + ",keys";
       //hack
       strSQL = "Select top " + GlobalValues.intNoOfRecordsPerPage.ToString() + " " + sFieldAlias + " from ( " + strSQL + ") as tt order by " + sOrderby + " " + OrderBy + " ,[keys] asc ";

       string strCategoryPagingDetails;
       // The first part keeps the original total, the second the count just used, so each call
       // shrinks the second part by one page.
       strCategoryPagingDetails = endpageno + "|" + iCategoryTotalRecordCount.ToString() + "|" + maxRowperPgNo + "|" + spageno + "";

           
        if (strSQL != "")
        {
            try
            {
                HDD = new HDDatabase();
                DataSet dseObj = HDD.GetDataset(strSQL);
                if (dseObj.Tables[0].Rows.Count > 0)
                {
                    checkandUpdateDataBindValues(ref dseObj, dtaPage, dtPageControls, strCategorygroupingField);
                    // Output tables: DATA holds the category rows after bind translation, and
                    // PAGEINFO holds the new paging string with the original total in TOTCOUNT.
                    dseObj.Tables[0].TableName = "DATA";
                    //constructing category row item where one row=one header + its required items
                    DataTable dtpageinfo = new DataTable();
                    DataColumn dc1 = new DataColumn("PAGEDETAILS", typeof(System.String));
                    dtpageinfo.Columns.Add(dc1);
                    DataColumn dc2 = new DataColumn("TOTCOUNT", typeof(System.String));
                    dtpageinfo.Columns.Add(dc2);
                    DataRow drpginfo = dtpageinfo.NewRow();
                    drpginfo["PAGEDETAILS"] = strCategoryPagingDetails;
                    drpginfo["TOTCOUNT"] = endpageno;
                    dtpageinfo.Rows.Add(drpginfo);
                    dtpageinfo.TableName = "PAGEINFO";
                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    DataSet dsres = new DataSet();
                    dsres.Tables.Add(dseObj.Tables[0].Copy());
                    dsres.Tables.Add(dtpageinfo);
                    // JsonMethods.ToJson converts the data set and JavaScriptSerializer serializes
                    // its result into the returned string.
                    return serializer.Serialize(JsonMethods.ToJson(dsres)).ToString();
                }
            }
            catch (Exception ex)
            {
                LogWriter.WriteLog("Error In Retreiving More Category Header Records.");
            }
        }
        // An empty string is returned when the query yields no rows or fails.
        return "";
   }

   /// <summary>
   /// Serves the records of one category as JSON for that category's More link.
   /// strCategoryStorageval is the stored category value, matched through isnull as in
   /// getCategoryRowItems, so an empty value selects null and empty fields.
   /// </summary>
   public string getCategoryItemsJSONStr(string strPageSetId, string strpagedetails, string strCategorygroupingField, string strCategoryStorageval)
   {
       gp = new GridPaging(); 
       PageInfoLoad pil = new PageInfoLoad();
       DataSet dsPageInfo = pil.GetPageSetPagesSrchInfo(strPageSetId); 
       DataTable dtPageSet = dsPageInfo.Tables["PageSet"];
       DataTable dtaPage = dsPageInfo.Tables["Page"];
       DataTable dtaPageKeys = dsPageInfo.Tables["PageKeys"];
       DataTable dtaPageSrch = dsPageInfo.Tables["PageSrch"];
       DataTable dtPageControls = dsPageInfo.Tables["Page Controls"];
       DataTable dtPageModes = dsPageInfo.Tables["PageModes"];
       DataTable dtPageModesFields = dsPageInfo.Tables["PageModesFields"];
       if (!IsPageControlField(dtPageControls, strCategorygroupingField))
       {
           return "";
       }
       string endpageno = "0";
       string totalRows = "0";
       string maxRowperPgNo = "0";
       string totalpages = "0";
       bool pageno = false;
       string[] pagedetails = strpagedetails.Split('|');
       long spageno = 0;

       // A string without '|' means no paging: the record count is queried and the first page
       // returned. With paging, '30|30|20|1' leaves 10 records, so the inner TOP becomes 10 and
       // the returned paging is '30|10|20|2'.
       if (pagedetails.Length >1)
       {
           endpageno = pagedetails[0];
           totalRows = pagedetails[1];
           maxRowperPgNo = pagedetails[2];
           totalpages = pagedetails[3];
           spageno = Convert.ToInt64(totalpages) + 1;//skip current page no;  
           pageno = true;
       }
       else
       {
           pageno = false;
       }
       long maxrowno = 0;
       if (pageno)
       {
           if (Convert.ToInt64(totalRows) > Convert.ToInt64(maxRowperPgNo))
           {
               maxrowno = Convert.ToInt64(totalRows) - Convert.ToInt64(maxRowperPgNo);//from previous page
           }
           else
           {
               return "{\"NORECORD\":\"No Records Available\"}";//all records are in same page, so need not fetch category headers
           }
       }
       string strPageId;
       strPageId = dtaPage.Rows[0]["page_id"].ToString();
       string Order = " desc";//hack
       // Same sort column precedence as getDistinctCategoryQuery: modified_date only when there is
       // no modified_at control and there is a modified_date control.
       string sOrderby = dtPageControls.Select("control_attrib_id='modified_at'").Length == 0 && dtPageControls.Select("control_attrib_id='modified_date'").Length > 0 ? "modified_date" : "modified_at";
       HDD = new HDDatabase();
       Hashtable htDataType = new Hashtable();
       TreeViewI tvObj = new TreeViewI();
       GenerateGrid generategrid = new GenerateGrid();

       string FieldAliases = "";
       bool IsCombinedOrderBy = false;
       string QuickSearchSQL = "";
       string strSQL;
       string CombinedOrderBy = "";

       string CondStr;
       
       string iCategoryTotalRecordCount;
       string strgroupStorageField=strCategoryStorageval;
       CondStr = "isnull([" + strPageId + "].[" + strCategorygroupingField + "],'')='" + strgroupStorageField.Replace("'", "''") + "'";
       bool categoryActions=false;
       DataRow dractions =null;
       // Only the first page action is sent, as the ACTION table with name, description and target
       // URL.
       if (dsPageInfo.Tables.Contains("Page Actions") && dsPageInfo.Tables["Page Actions"] != null && dsPageInfo.Tables["Page Actions"].Rows.Count > 0)
       {
           dractions = dsPageInfo.Tables["Page Actions"].Select()[0];
           categoryActions = true;
       }

       string strCategoryPagingDetails;
       iCategoryTotalRecordCount = "0";
       iCategoryTotalRecordCount = maxrowno.ToString();
       // pageno doubles as ApplyPaging: with paging the remaining count becomes the TOP without
       // recounting.
       strSQL = getCategoryRowFetchQuery(dtaPage, dtaPageKeys, dtaPageSrch, ref dtPageControls, ref htDataType, CondStr, ref FieldAliases, null, QuickSearchSQL, ref IsCombinedOrderBy, sOrderby,  ref CombinedOrderBy, ref iCategoryTotalRecordCount,pageno);
       strSQL = strSQL + " and " + CondStr;
       if (Order.Trim() == "asc")
       {
           strSQL = strSQL.TrimEnd() + " order by " + sOrderby + "  desc ,[keys] desc ";
       }
       else
       {
           strSQL = strSQL.TrimEnd() + " order by " + sOrderby + "  asc ,[keys] desc ";
       }
       strSQL = "Select top " + GlobalValues.intNoOfRecordsPerPage.ToString() + " " + FieldAliases + " from ( " + strSQL + ") as tt order by " + sOrderby + " " + Order + " ,[keys] asc ";

       DataSet dseObj = tvObj.getFinalQueryDataset(dtaPage, dtaPageSrch, strSQL, "", "");

        if (dseObj.Tables[0].Rows.Count > 0)
        {

            // Named after the page id while master key values are populated, then renamed DATA for
            // the JSON output.
            dseObj.Tables[0].TableName = dtaPage.Rows[0]["page_id"].ToString();
            if (dtaPageKeys.Rows.Count > 0)
            {
                //set master keys and its values
                generategrid.populateMasterFieldValues(ref dseObj, ref dtaPageSrch, ref dtaPageKeys);
            }

            if (pageno)
            {
                strCategoryPagingDetails = endpageno + "|" + maxrowno + "|" + maxRowperPgNo + "|" + spageno;
            }
            else
            {
                // Without paging the string starts with total and remaining equal, as on first
                // render.
                strCategoryPagingDetails = iCategoryTotalRecordCount + "|" + iCategoryTotalRecordCount + "|" + GlobalValues.intNoOfRecordsPerPage.ToString() + "|1";
            }
            dseObj.Tables[0].TableName = "DATA";
            DataTable dtpageinfo = new DataTable();
            DataColumn dc1 = new DataColumn("PAGEDETAILS", typeof(System.String));
            dtpageinfo.Columns.Add(dc1);
            DataColumn dc2 = new DataColumn("TOTCOUNT", typeof(System.String));
            dtpageinfo.Columns.Add(dc2);
            DataRow drpginfo = dtpageinfo.NewRow();
            drpginfo["PAGEDETAILS"] = strCategoryPagingDetails;
            drpginfo["TOTCOUNT"] = endpageno;
            dtpageinfo.Rows.Add(drpginfo);
            dtpageinfo.TableName = "PAGEINFO";
            DataTable schemaTable = new DataTable();
            // SCHEMA lists each DATA column with its type code so the client can format values.
            schemaTable =getDataTypeTable(htDataType,dseObj.Tables[0]);
            schemaTable.TableName = "SCHEMA";       

            DataTable pagactionsinfo = new DataTable();
            if (categoryActions)
            {
                pagactionsinfo.Columns.Add("name",typeof(System.String));
                pagactionsinfo.Columns.Add("dsc",typeof(System.String));
                pagactionsinfo.Columns.Add("url",typeof(System.String));
                pagactionsinfo.Rows.Add(new object[]{dractions["name"].ToString(),dractions["description"].ToString(),dractions["target_url"].ToString()});
                pagactionsinfo.TableName = "ACTION";
            }

           JavaScriptSerializer serializer = new JavaScriptSerializer();
            DataSet dsres = new DataSet();

            dsres.Tables.Add(dseObj.Tables[0].Copy());
            dsres.Tables.Add(schemaTable);
            dsres.Tables.Add(dtpageinfo);
            // Result tables in order: DATA, SCHEMA, PAGEINFO and, when the page has actions,
            // ACTION.
            if (categoryActions)
            {
                dsres.Tables.Add(pagactionsinfo);
            }
            string strRes = serializer.Serialize(JsonMethods.ToJson(dsres)).ToString();
            return strRes;
        }
        // Empty string when the category has no records in this range.
        return "";
    
   }

    /// <summary>
    /// True when fieldName equals, case-sensitively, the control_attrib_id or control_id of any
    /// row; a null table or an empty name gives false. Both columns must exist in the table.
    /// </summary>
    private static bool IsPageControlField(DataTable dtaPageControls, string fieldName)
    {
        if (dtaPageControls == null || string.IsNullOrEmpty(fieldName))
        {
            return false;
        }
        foreach (DataRow row in dtaPageControls.Rows)
        {
            if (string.Equals(row["control_attrib_id"].ToString(), fieldName, StringComparison.Ordinal) ||
                string.Equals(row["control_id"].ToString(), fieldName, StringComparison.Ordinal))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Describes dtObj's columns for the client: one row per column in column order, holding CNAME
    /// and the type code from hsDataType, defaulting to TX. Example: columns keys and Amount with
    /// Amount mapped to CU give the rows (keys, TX) and (Amount, CU).
    /// </summary>
    public DataTable getDataTypeTable(Hashtable hsDataType, DataTable dtObj)
   {
       DataTable schemaTable = new DataTable();      
       DataColumn dc1 = new DataColumn("CNAME",typeof(System.String));
       DataColumn dc2 = new DataColumn("DTYPE",typeof(System.String));
       schemaTable.Columns.Add(dc1);
       schemaTable.Columns.Add(dc2);
       foreach (DataColumn dtColumn in dtObj.Columns)
       {
           DataRow drow = schemaTable.NewRow();
           string strColName = dtColumn.ColumnName;
           string strDType = hsDataType[strColName]!=null?hsDataType[strColName].ToString():"TX";
           drow["CNAME"] = strColName;
           drow["DTYPE"] = strDType;
           schemaTable.Rows.Add(drow);
       }
       return schemaTable;
   }
}
