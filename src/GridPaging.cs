/*
 * Builds the list, tree or category view of a page set on a web form. DisplayPage stores the page
 * size in the shared GlobalValues.intNoOfRecordsPerPage, reads the view type from ddlPageViewType,
 * and then either hands off to DisplayPageWithTree or DisplayPageWithCategory or builds one page
 * of list records itself. For the list, PageSetSelectSql builds a secured inner select whose top
 * count comes from getTotalRecordsToFetch, and DisplayPage wraps it in an outer select with the
 * opposite sort order. FillBindAndMasterRelatedValues then turns stored ids into display text
 * before the grid is built. Paging state lives in the hidden inputs hihTotalRecordCount and
 * hihCurrentPageId, and the sort comes from the datasort session value.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Infragistics.WebUI.UltraWebGrid;
using System.Collections;
using Infragistics.WebUI.UltraWebNavigator;


/// <summary>
/// Builds the paged list, tree and category views of a page set
/// </summary>
public class GridPaging
{
    public GridPaging()
    {
    }


    /// <summary>
    /// Returns false when the list query yields no tables. A tree or category view returns whatever
    /// its builder returns; otherwise the result is true, even when the user lacks add rights and
    /// no records are fetched.
    /// </summary>
    public bool DisplayPage(string strPageSetId, HtmlForm frmObj)
    {
        GenerateGrid generatedGrid = new GenerateGrid();
        HDDatabase hdDB = new HDDatabase();
        security cSec = new security();

        DynamicDisplayI m_DynCtrlDisplay = new DynamicDisplayI();

        // The page size is written to a static shared by the paging helpers below, so it must be
        // set before PageSetSelectSql runs. An empty or "0" setting falls back to 8, which keeps
        // the divisions in getTotalPages off zero; non-numeric text makes int.Parse throw.
        string strNoOfRecordsPerPage = hdDB.getAcrMemValue("6", "1");
        if (strNoOfRecordsPerPage != "" && strNoOfRecordsPerPage != "0")
            GlobalValues.intNoOfRecordsPerPage = int.Parse(strNoOfRecordsPerPage);
        else
            GlobalValues.intNoOfRecordsPerPage = 8;

        bool blnAdd = false, blnDelete = false, blnEdit = false, blnApprove = false;

        #region Handle Pageview Type
        DropDownList ddlview = (DropDownList)m_DynCtrlDisplay.FindControl(frmObj.Controls, "ddlPageViewType");

        HtmlGenericControl htmlDivInfo = (HtmlGenericControl)m_DynCtrlDisplay.FindControl(frmObj.Controls, "panelSearchholder");

        // "LV" needs no change here and drops through to the list-view setup further down.
        if (ddlview != null && ddlview.SelectedValue.ToString() == "LV")
        {
            //Do Nothing
            if (htmlDivInfo != null)
            {
                
            }
        }
        else if(ddlview != null && ddlview.SelectedValue.ToString() == "TV")
        {
            // The tree and category views are used only when the search holder panel exists;
            // without it they fall through to the list view below.
            if (htmlDivInfo != null)
            {
                htmlDivInfo.Visible = false;
                showandhideDiv(frmObj, "panelDynamicTree", true, m_DynCtrlDisplay);
                showandhideDiv(frmObj, "panelDynamicGrid", false, m_DynCtrlDisplay);
                showandhideDiv(frmObj, "panelDynamicCategory", false, m_DynCtrlDisplay);
                
                return DisplayPageWithTree(strPageSetId, frmObj, m_DynCtrlDisplay);
                
            }
        }

        else if (ddlview != null && ddlview.SelectedValue.ToString() == "CV")
        {
            if (htmlDivInfo != null)
            {
                htmlDivInfo.Visible = false;
                showandhideDiv(frmObj, "panelDynamicTree", false, m_DynCtrlDisplay);
                showandhideDiv(frmObj, "panelDynamicGrid", false, m_DynCtrlDisplay);
                showandhideDiv(frmObj, "panelDynamicCategory", true, m_DynCtrlDisplay);
                return DisplayPageWithCategory(strPageSetId, frmObj, m_DynCtrlDisplay);
            }
        }
        // The list view is the default for "LV", for any other value, and for a missing drop-down:
        // the search panel and grid are shown, and the tree and category panels are hidden.
        if (htmlDivInfo != null)
        {
            htmlDivInfo.Visible = true;
            showandhideDiv(frmObj, "panelDynamicTree", false, m_DynCtrlDisplay);
            showandhideDiv(frmObj, "panelDynamicCategory", false, m_DynCtrlDisplay);
            showandhideDiv(frmObj, "panelDynamicGrid", true, m_DynCtrlDisplay);    
        }
        #endregion

         
            // The four flags start false, so any right that getPagesetRights does not set stays
            // off.
            cSec.getPagesetRights(strPageSetId, ref blnAdd, ref blnEdit, ref blnDelete, ref blnApprove);
            generatedGrid.loadCurrencySettings();
            bool functionReturnValue = true;
            //Check for current user rights and only fetch records
            if (blnAdd)
            {
                PageInfoLoad pgLD = new PageInfoLoad();
                DataSet dsPageInfo = pgLD.GetPageSetPagesSrchInfo(strPageSetId);
                DataTable dtaPageSet = dsPageInfo.Tables["PageSet"];
                DataTable dtaPage = dsPageInfo.Tables["Page"];
                DataTable dtaPageKeys = dsPageInfo.Tables["PageKeys"];
                DataTable dtaPageSrch = dsPageInfo.Tables["PageSrch"];
                DataTable dtPageControls = dsPageInfo.Tables["Page Controls"];


                //Hide Quick search button if quick search fields do not exist
                if (dtaPageSrch != null && dtaPageSrch.Rows.Count > 0)
                {
                    // The quick search button is hidden only when search fields exist but none has
                    // quick_search = 1. An empty PageSrch table leaves the button as it is.
                    DataRow[] arrQuickSrch = dtaPageSrch.Select("quick_search= 1");
                    if (arrQuickSrch.Length == 0)
                    {
                        Control ctrl = frmObj.Page.FindControl("ctl00$ContentPlaceHolder3$btnfilter");
                        if (ctrl != null)
                        {
                            Button btnFilter = (Button)ctrl;
                            btnFilter.Visible = false;
                        }
                    }
                }



                // Quick search controls are rebuilt only when no PK value is in the request. On
                // postback, the hffilterclick hidden field decides this. On first load, flmode=1
                // in the query string sets that field to "1" so later postbacks keep the filter
                // open.
                if (HttpContext.Current.Request["PK"] == null)
                {

                    if (frmObj.Page.IsPostBack)
                    {
                        if (frmObj.Page.FindControl("ctl00$ContentPlaceHolder3$hffilterclick") != null)
                        {
                            HiddenField hfFilterClickTrigger = (HiddenField)frmObj.Page.FindControl("ctl00$ContentPlaceHolder3$hffilterclick");
                            if (hfFilterClickTrigger != null && hfFilterClickTrigger.Value == "1")
                            {
                                //re-build the quick search
                                generatedGrid.BuildQuickSearch(dtaPage, dtaPageSrch,strPageSetId, frmObj);
                            }
                        }
                    }
                    else
                    {
                        if (HttpContext.Current.Request.QueryString["flmode"] != null)
                        {
                            if (HttpContext.Current.Request.QueryString["flmode"] != null && HttpContext.Current.Request.QueryString["flmode"] == "1")
                            {
                                HiddenField hfFilterClickTrigger = (HiddenField)frmObj.Page.FindControl("ctl00$ContentPlaceHolder3$hffilterclick");
                                if (hfFilterClickTrigger != null)
                                {
                                    hfFilterClickTrigger.Value = "1";
                                }
                                generatedGrid.BuildQuickSearch(dtaPage, dtaPageSrch,strPageSetId, frmObj);
                            }
                        }
                    }
                }


                Hashtable hsDataType = new Hashtable();
                string sObjectSearchSql = "";
                string sFieldAliases = "";

                // On postback the object search SQL wins, and the quick search SQL is used only
                // when the object search is empty. On first load, search SQL is built only for
                // flmode=1.
                if (frmObj.Page.IsPostBack)
                {
                    sObjectSearchSql = generatedGrid.PagesetObjectSearchSql(ref dtaPageSrch, ref dtPageControls, ref dtaPage, frmObj, ref hdDB);

                    if (sObjectSearchSql == "")
                        sObjectSearchSql = generatedGrid.PagesetQuickSearchSql(dtaPageSrch, frmObj);

                }
                else //not a postback
                {
                    if (HttpContext.Current.Request.QueryString["flmode"] != null && HttpContext.Current.Request.QueryString["flmode"] == "1")
                        sObjectSearchSql = generatedGrid.PagesetQuickSearchSql(dtaPageSrch, frmObj);
                }

                bool IsCombinedOrderBy=false;
                string CombinedOrderBy="";
                String Order = " desc";
                // Order starts as " desc"; getSortField changes it only when a datasort session
                // value is present.
                string SortField=getSortField(dtPageControls, ref Order);
                // A bare field name is qualified with the first page's id, so "modified_at" on
                // page p1 becomes "[p1].[modified_at]". A datasort field already arrives bracketed
                // and is used as it is.
                string PageSortField = SortField.StartsWith("[") ? SortField : "[" + dtaPage.Rows[0]["page_id"].ToString() + "].[" + SortField + "]";
                
                
                string sPageSelect = PageSetSelectSql(dtaPage, dtaPageKeys, dtaPageSrch, ref dtPageControls, ref hsDataType, "", ref sFieldAliases, frmObj, sObjectSearchSql, ref IsCombinedOrderBy,PageSortField,ref CombinedOrderBy);

                // An empty select, such as when no tables or fields are configured or
                // PageSetSelectSql failed, skips the query and the grid entirely.
                if (sPageSelect != "")
                {
                    if (frmObj.Page.IsPostBack && sObjectSearchSql == "")
                    {
                        sPageSelect = sPageSelect + generatedGrid.PagesetQuickSearchSql(dtaPageSrch, frmObj);
                    }

                    sPageSelect = sPageSelect + sObjectSearchSql;
                    
                    // The inner query is sorted in the opposite direction to the requested order.
                    // Its "top N" from getTotalRecordsToFetch then takes the tail of the result,
                    // counted from the current page. A requested order of "" or "asc" gives an
                    // inner desc sort.
                    if (Order.Trim().ToLower() != "desc")
                    {
                        sPageSelect = sPageSelect.TrimEnd(new char[] { }) + " order by "
                        + PageSortField + "  desc ,[keys] desc ";
                    }
                    else
                    {
                        sPageSelect = sPageSelect.TrimEnd(new char[] { }) + " order by "
                        + PageSortField + "  asc ,[keys] desc ";
                    }

                    

                    // The outer select takes one page in the requested order. With 20 records, 8
                    // per page and ascending order, page 2 has an inner top 12 in descending
                    // order, which is records 9 to 20. The outer top 8 in ascending order then
                    // gives records 9 to 16.
                    sPageSelect = "Select top " + GlobalValues.intNoOfRecordsPerPage.ToString() +
                     " " + sFieldAliases 
                     + " from ( " + sPageSelect + ") as tt order by " + SortField + " " + Order + " ,[keys] asc ";

                    DataSet dseObj = hdDB.GetDataset(sPageSelect);
                    if (dseObj.Tables.Count == 0)
                        return false;

                    // Ids are replaced by display text before BuildGrid, so the grid shows names
                    // rather than raw values.
                    FillBindAndMasterRelatedValues(dseObj, dtaPage, dtaPageSrch, dtaPageKeys);

                    //Dispalying data now
                    generatedGrid.BuildGrid(dseObj, strPageSetId, frmObj, blnEdit, blnDelete, blnApprove, ref dsPageInfo, ref hsDataType);

                }

                cSec.displayHelp(dtaPage, m_DynCtrlDisplay.FindControl(frmObj.Controls, "imgHelp"));

                if (HttpContext.Current.Request.QueryString["PK"] == null)
                {
                    if (!cSec.allRightsForNGMODEL())
                    {
                        generatedGrid.showadditionalsections(strPageSetId, ref frmObj, dsPageInfo);
                    }
                }
            }

            // The add button is hidden when the user lacks edit rights, and also when create
            // rights on the page set objects are missing. Either check alone is enough to hide it.
            HtmlInputButton btnAdd = (HtmlInputButton)m_DynCtrlDisplay.FindControl(frmObj.Controls, "btnAddNew");
            if (btnAdd != null)
            {
                if (blnEdit.ToString() == false.ToString())
                {
                    generatedGrid.makeAddButtonInvisible(frmObj, btnAdd);
                }
            }
            if (btnAdd != null)
            {
                if(!cSec.getRightsForPagesetObjects(strPageSetId,"create",true))
                {
                    generatedGrid.makeAddButtonInvisible(frmObj,btnAdd);
                }
            }
                       
            generatedGrid = null;
            hdDB = null;
            cSec = null;
            m_DynCtrlDisplay = null;

            return functionReturnValue;
        
        
    }

        
    
   /// <summary>
   /// Rewrites the cells of dseObj.Tables[0] in place. For each page's list fields (list_flag = 1,
   /// in search_seq order), user id columns become user display names and bound columns become the
   /// bound text. The table is then renamed after the first page, and master field values are
   /// filled.
   /// </summary>
   public  void FillBindAndMasterRelatedValues(DataSet dseObj,DataTable dtaPage, DataTable dtaPageSrch, DataTable dtaPageKeys)
    {
        //manually doing it for bind field since UltraWebGrid displays raw or total record value for mulitcheckbox 
        GenerateGrid generatedGrid = new GenerateGrid();
        HDDatabase hdDB = new HDDatabase();

        for (int j = 0; j < dtaPage.Rows.Count; j++)
        {
            string pageId = dtaPage.Rows[j]["page_id"].ToString();
            DataRow[] dr = dtaPageSrch.Select("page_id='" + pageId.Replace("'", "''") + "' and list_flag=1", "search_seq");
            for (int iCtr = 0; iCtr < dr.Length; iCtr++)
            {
                string columnName = dr[iCtr]["search_attrib_name"].ToString();
                // The cell column is the search attribute name, or the attribute id when the name
                // is empty.
                if (columnName == "")
                    columnName = dr[iCtr]["search_attrib_id"].ToString();

                // created_by, modified_by and owner_id hold user ids, which are matched against
                // sy_usr af_row_id and replaced by the user display name. An id with no matching
                // user becomes an empty string.
                if (dr[iCtr]["search_attrib_id"].ToString() == "created_by" || dr[iCtr]["search_attrib_id"].ToString() == "modified_by" || dr[iCtr]["search_attrib_id"].ToString() == "owner_id")
                {
                    string sqlDisplayName = "select *, " + generatedGrid.getUserDisplayName() + " as display_name from sy_usr";
                    DataTable dta = hdDB.GetDataTable(sqlDisplayName);
                    string tempId = "";
                    string tempValue = "";
                    foreach (DataRow drw in dseObj.Tables[0].Rows)
                    {
                        // The last looked-up id and its name are reused, so only a change of id
                        // from the previous row triggers a new Select. Runs of equal ids therefore
                        // cost one lookup.
                        if (tempId != drw[columnName].ToString())
                        {
                            tempId = drw[columnName].ToString();
                            tempValue = "";
                            DataRow[] arrTemp = dta.Select("af_row_id='" + tempId.Replace("'", "''") + "'");
                            if (arrTemp.Length > 0)
                                tempValue = arrTemp[0]["display_name"].ToString();
                            arrTemp = null;
                        }
                        drw[columnName] = tempValue;
                    }

                    dta.Dispose();
                    dta = null;
                }
                string bind_id = dr[iCtr]["control_bind_id"].ToString();
                if (bind_id != "")
                {
                    // The bind column is looked up by search_attrib_name, even when columnName
                    // fell back to the attribute id.
                    string sListFlexfield = dr[iCtr]["search_attrib_name"].ToString();
                    string strBindValue = "";
                    string strBindText = "";
                    string strBindTable = "";

                    DataRow drwBinding = null;

                    if (bind_id != "")
                        drwBinding = hdDB.GetTableRow("select * from sy_bnd where bind_id=" + bind_id + "");

                    if (drwBinding != null)
                    {
                        strBindValue = drwBinding["bind_value"].ToString();
                        strBindText = drwBinding["bind_text"].ToString();
                        strBindTable = drwBinding["bind_table"].ToString();
                        // The column is replaced by a string copy first, so display text can be
                        // written into a column whose original type may be numeric.
                        addBindColumn(dseObj, sListFlexfield);

                        string sDistData = "";

                        if (dseObj != null && dseObj.Tables.Count > 0 && dseObj.Tables[0].Rows.Count > 0)
                            sDistData = getDistinct(dseObj.Tables[0], sListFlexfield);

                        string sFormSql = "";

                        DataTable dtaBind = new DataTable();


                        // When the result has values, only the bind rows for those values are
                        // loaded through an IN list. With no values, the whole bind table is
                        // loaded.
                        if (sDistData != "")
                        {
                            sFormSql = "select " + strBindText + "," + strBindValue + " from " + strBindTable + " where " + strBindValue + " in (" + sDistData + ")";

                        }
                        else
                        {
                            sFormSql = "select " + strBindText + "," + strBindValue + " from " + strBindTable + "";
                        }
                        dtaBind = hdDB.GetDataTable(sFormSql, strBindTable);


                        foreach (DataRow drw in dseObj.Tables[0].Rows)
                        {
                            // Empty values stay empty, values with no bind row become "Record Not
                            // Found", and when several bind rows match, the last one's text is
                            // kept.
                            if (drw[columnName].ToString() == "")
                            {
                                drw[columnName] = "";
                                continue;
                            }
                            DataRow[] dr1 = dtaBind.Select(strBindValue + "= '" + drw[columnName].ToString().Replace("'", "''") + "'");

                            if (dr1.Length == 0)
                            {
                                drw[columnName] = "Record Not Found";
                                continue;
                            }
                            for (int i = 0; i < dr1.Length; i++)
                            {
                                // A bind_text that contains "+" is an expression, so its text is
                                // read from the column named Column1. Any failure reading it
                                // leaves the cell empty.
                                if (!strBindText.Contains("+"))
                                    drw[columnName] = dr1[i][strBindText].ToString();
                                else
                                {
                                    try
                                    {
                                        drw[columnName] = dr1[i]["Column1"].ToString();
                                    }
                                    catch
                                    {
                                        drw[columnName] = "";
                                    }
                                }
                            }

                        }
                        dtaBind.Dispose();
                        dtaBind = null;
                    }
                }

            }

        }
        // The result table is renamed to the first page's page_id before master values are filled
        // and the grid is built.
        dseObj.Tables[0].TableName = dtaPage.Rows[0]["page_id"].ToString();

        //Populate Master Related Values
        if (dtaPageKeys.Rows.Count > 0)
        {
            // Master related values are filled only when the page set defines page keys.
            generatedGrid.populateMasterFieldValues(ref dseObj, ref dtaPageSrch, ref dtaPageKeys);
        }

    }
        
    
    /// <summary>
    /// Returns the inner select text for DisplayPage, or "" when no table names are found, no
    /// select fields are found, or an exception occurs. On an exception the catch returns the text
    /// built so far. Through its ref parameters it also prepends "[keys], " to FieldAliases and
    /// sets IsCombinedOrderBy and CombinedOrderBy.
    /// </summary>
    public string PageSetSelectSql(DataTable dtaPage, DataTable dtaPageKeys, DataTable dtaPageSrch,ref DataTable dtPageControls, ref Hashtable hsDatatype, string childField, ref string FieldAliases, HtmlForm frmObj, string QuickSearchSQL, ref bool IsCombinedOrderBy, string OrderBy, ref string CombinedOrderBy)
    {
        string strPageSelect = "";
        try
        {
            GenerateGrid temp = new GenerateGrid();
            string sTableName = temp.GetTableNames(dtaPage, dtaPageSrch);

            if (sTableName != "")
            {
                SecurityFilter sobj = new SecurityFilter();
                string sAF_Admin_Security = sobj.QueryForAFAdmin();
                string sCustFilter = sobj.QueryForCustodianFilter();

                // The custodian filter is combined with the admin security filter. A custodian
                // filter that starts with "or" is joined as is, for example "(A or B)". Any other
                // custodian filter is joined with "and", for example "(A and B)". With no admin
                // filter, the result is just "(B)".
                if (sCustFilter.Trim() != "")
                {
                    if (!sCustFilter.StartsWith("or"))
                    {
                        if (sAF_Admin_Security.Trim() != "")
                            sAF_Admin_Security = "(" + sAF_Admin_Security + " and " + sCustFilter + ") ";
                        else
                            sAF_Admin_Security = "(" + sCustFilter + ") ";
                    }
                    else
                    {
                        if (sAF_Admin_Security.Trim() != "")
                            sAF_Admin_Security = "(" + sAF_Admin_Security + " " + sCustFilter + ") ";
                        else
                            sAF_Admin_Security = "(" + sCustFilter + ") ";
                    }
                }

                sobj = null;
                               
                // The record count runs before the select is built, because it writes
                // hihTotalRecordCount and clamps hihCurrentPageId, and both are read while the top
                // value is worked out.
                string pageSETOtalRecords = getTotalRecordsToFetch(sTableName, sAF_Admin_Security, QuickSearchSQL, frmObj, ref IsCombinedOrderBy, OrderBy);
                string sFieldSelect = temp.GetSelectFlds(dtaPage, dtaPageSrch, ref hsDatatype, ref FieldAliases, ref dtPageControls, ref CombinedOrderBy);
                
                if (sFieldSelect != "")
                {
                    // "[keys]" is put first in the alias list so the outer select in DisplayPage
                    // can sort on it.
                    FieldAliases = "[keys], " + FieldAliases;
                    string sKeySelect = temp.GetKeyValues(dtaPage, dtaPageSrch, dtaPageKeys);
                    string sJoins = temp.GetJoins(dtaPage, dtaPageSrch, dtaPageKeys);
                    // Only the keyed form gets a top clause and a keys column; without key values,
                    // every matching row is selected.
                    if (sKeySelect != "")
                        strPageSelect = "select top " + pageSETOtalRecords.ToString() + " " + sKeySelect + " keys, " + sFieldSelect + " from "
                            + sTableName;
                    else
                        strPageSelect = "select " + sFieldSelect + " from " + sTableName;


                    // A child field is applied only when the request carries a PK value. It
                    // compares that field to the PK with quotes doubled. DisplayPage passes an
                    // empty child field, so it never adds this clause.
                    if (childField.Length > 0 && HttpContext.Current.Request["PK"] != null)
                    {
                        sJoins = sJoins + childField + "='" + HttpContext.Current.Request["PK"].ToString().Replace("'", "''") + "'";
                    }


                    //report security
                    if (dtaPage != null && dtaPage.Rows[0]["page_id"].ToString() == "p_sy_report")
                    {
                        if (sAF_Admin_Security != "")
                        {
                            // For the report page, the security filter is widened to also let in
                            // reports that the session role can access through sy_report_acc with
                            // is_accessible = 1.
                            strPageSelect = strPageSelect + " where (" + sAF_Admin_Security + " or [" + dtaPage.Rows[0]["page_id"].ToString() + "].[af_row_id] in (select report_id from sy_report_acc where role_id = '" + Convert.ToString(HttpContext.Current.Session["roleid"]).Replace("'", "''") + "' and [is_accessible]=1 ))";
                        }
                        else
                        {
                            strPageSelect = strPageSelect + " where 1=1 ";
                        }
                    }
                    else
                    {
                        if (sAF_Admin_Security != "")
                        {
                            strPageSelect = strPageSelect + " where " + sAF_Admin_Security + (sJoins != "" ? " and " + sJoins : "");
                        }
                        else if(sJoins != "")
                        {
                            strPageSelect = strPageSelect + " where " + sJoins;
                        }
                        else
                        {
                            // "where 1=1" keeps a where clause in place for the search conditions
                            // that DisplayPage appends next.
                            strPageSelect = strPageSelect + " where 1=1 ";
                        }
                    }






                }
            }
        }
        catch
        {
        }
        return strPageSelect;
    }

    /// <summary>
    /// To make sure all records are not loaded
    /// This will be executed every time if QUick search or Filter is hit
    /// </summary>
    /// <returns></returns>
    private string getTotalRecordsToFetch(string TableName, string Filter, string QuickSearch, HtmlForm frmObj,ref bool IsCombinedOrderBy, string OrderBy)
    {
        // Returns the row count for the inner "top" clause, as text. Any exception leaves it at 0,
        // which makes the inner select return no rows.
        int result = 0;
        try
        {
            int iTotalRecords = 0;
            string sQry = Filter + QuickSearch;
            // The combined filter text may begin with "  and". Removing its first five characters
            // turns "  and [a]=1" into " [a]=1", so it can follow "where".
            if (sQry.StartsWith("  and"))
            {
                sQry = sQry.Remove(0, " and ".Length);
            }
            string SQL = "";
            string counttype = "";
            if (HttpContext.Current.Session["datasort"] != null)
            {
                counttype = HttpContext.Current.Session["datasort"].ToString();
            }

            // With a datasort session value, only the count query runs. That leaves one result
            // table, so IsCombinedOrderBy is never set on this path.
            if (counttype.Trim() != "")
            {
                if (sQry.Trim() != "")
                    SQL = "select count(*) from " + TableName + " where " + sQry;
                else
                    SQL = "select count(*) from " + TableName;
            }
            else if (sQry.Trim() != "")
            {
                if (HttpContext.Current.Request["pgs_id"] != null && HttpContext.Current.Request["pgs_id"].ToString() == "ps_report")
                {
                    // For the ps_report page set, the count also includes reports accessible to
                    // the session role, and the quick search text is applied again after the
                    // widened condition.
                    SQL = "select count(*) from " + TableName + " where (" + sQry + " or [af_row_id] in (select report_id from sy_report_acc where role_id = '" + Convert.ToString(HttpContext.Current.Session["roleid"]).Replace("'", "''") + "' and [is_accessible]=1 )) " + QuickSearch + ";";
                }
                else
                {
                    SQL = "select count(*) from " + TableName + " where " + sQry + ";";
                }
                // A second query lists the distinct values of the sort field; it is used below to
                // decide whether the sort alone is enough to page.
                SQL = SQL + "select distinct(" + OrderBy + ") from " + TableName + " where " + sQry + ";";
            }
            else
            {
                SQL = "select count(*) from " + TableName + ";";
                SQL = SQL + "select distinct(" + OrderBy + ") from " + TableName + ";";
            }

            HDDatabase m_objDB = new HDDatabase();
            DataSet dsCount = m_objDB.GetDataset(SQL);
            m_objDB = null;
            if (dsCount.Tables.Count > 0)
            {
                string strResult = "0";
                if (dsCount.Tables[0].Rows.Count > 0)
                {
                    strResult = dsCount.Tables[0].Rows[0][0].ToString();
                }

                DynamicDisplayI m_DynCtrlDisplay = new DynamicDisplayI();
                HtmlInputHidden htmlTotalRecordCount = (HtmlInputHidden)m_DynCtrlDisplay.FindControl(frmObj.Controls, "hihTotalRecordCount");
                m_DynCtrlDisplay = null;
                if (htmlTotalRecordCount != null)
                {
                    // The count goes into the hidden field first, because getTotalPages reads it
                    // back from there rather than from this method.
                    htmlTotalRecordCount.Value = strResult;
                    iTotalRecords = int.Parse(htmlTotalRecordCount.Value);
                }
            }
            int RemainingRecords = 0;
            int iTotalPages = getTotalPages(frmObj.Controls, ref RemainingRecords);

            //If getting select distinct records less than total page
            if (dsCount.Tables.Count > 1 && dsCount.Tables[1].Rows.Count < iTotalPages)
            {
                IsCombinedOrderBy = true;
            }
            dsCount.Dispose();
            dsCount = null;

            int iCurrPage = getCurrentPage(frmObj.Controls);
            // The current page is clamped to the total first, so the branches below never see a
            // page beyond the last.
            CompareCurrPageValue(ref iTotalPages, ref iCurrPage, frmObj);

            // On the last page the inner top is the remainder, or a full page when the count
            // divides evenly. For 20 records at 8 per page, page 3 fetches 4 and page 1 fetches
            // all 20.
            if (iCurrPage == iTotalPages)
            {
                if (RemainingRecords == 0)
                    result = GlobalValues.intNoOfRecordsPerPage;
                else
                    result = RemainingRecords;

            }
            else if (iCurrPage == 1)
            {
                result = iTotalRecords;
            }
            else
            {
                result = iTotalRecords - (iCurrPage * GlobalValues.intNoOfRecordsPerPage);
                // Middle pages fetch every record from the start of the current page onward. For
                // 20 records at 8 per page, page 2 gives 20 - 8 = 12.
                result = iTotalRecords - ((iCurrPage - 1) * GlobalValues.intNoOfRecordsPerPage);
            }
        }
        catch
        {
        }
        return result.ToString();
    }

    /// <summary>
    /// Runs a scalar count query, stores the value in hihTotalRecordCount, and parses it into
    /// iTotalRecords. When the hidden field is absent, nothing changes.
    /// </summary>
    private void setTotalNumberofRecords(string SQL, HtmlForm frmObj, ref int iTotalRecords)
    {
        DynamicDisplayI m_DynCtrlDisplay = new DynamicDisplayI();
        HtmlInputHidden htmlTotalRecordCount = (HtmlInputHidden)m_DynCtrlDisplay.FindControl(frmObj.Controls, "hihTotalRecordCount");
        m_DynCtrlDisplay = null;
        if (htmlTotalRecordCount != null)
        {
            //Getting total number of records
            HDDatabase m_objDB = new HDDatabase();
            htmlTotalRecordCount.Value = m_objDB.GetColumnValue(SQL).ToString();
            m_objDB = null;

            iTotalRecords = int.Parse(htmlTotalRecordCount.Value);
        }
    }

    /// <summary>
    /// Ceiling division of the stored count by the page size. For example, 20 records at 8 per page
    /// gives 3 pages and sets RemainingRecords to 4. An even split leaves RemainingRecords
    /// untouched, and a count of 0 gives 0 pages. Without the hidden field the result is 1.
    /// </summary>
    private int getTotalPages(ControlCollection frmObj, ref int RemainingRecords)
    {
        int result = 1;
        DynamicDisplayI m_DynCtrlDisplay = new DynamicDisplayI();
        HtmlInputHidden htmlTotalRecordCount = (HtmlInputHidden)m_DynCtrlDisplay.FindControl(frmObj, "hihTotalRecordCount");
        m_DynCtrlDisplay = null;
        if (htmlTotalRecordCount != null)
        {
            result = Convert.ToInt32(htmlTotalRecordCount.Value) / GlobalValues.intNoOfRecordsPerPage;

            if ((Convert.ToInt32(htmlTotalRecordCount.Value) % GlobalValues.intNoOfRecordsPerPage) > 0)
            {
                result = result + 1;
                RemainingRecords = Convert.ToInt32(htmlTotalRecordCount.Value) % GlobalValues.intNoOfRecordsPerPage;
            }
        }
        return result;
    }



    /// <summary>
    /// Defaults to page 1 when hihCurrentPageId is absent. A non-numeric value throws, and
    /// getTotalRecordsToFetch's catch turns that into a result of 0.
    /// </summary>
    private int getCurrentPage(ControlCollection frmObj)
    {
        int result = 1;
        DynamicDisplayI m_DynCtrlDisplay = new DynamicDisplayI();
        HtmlInputHidden htmlCurrentPageId = (HtmlInputHidden)m_DynCtrlDisplay.FindControl(frmObj, "hihCurrentPageId");
        m_DynCtrlDisplay = null;
        if (htmlCurrentPageId != null)
        {
            result = Convert.ToInt32(htmlCurrentPageId.Value);
        }
        return result;
    }

    /// <summary>
    /// Without a datasort value, the result is modified_at, or modified_date when only that control
    /// exists, and Order is not changed. A datasort value such as "[p1].[name] desc" gives "[name]"
    /// and sets Order to " desc". Any text after the last bracket other than asc or desc sets Order
    /// to "".
    /// </summary>
    public string getSortField(DataTable dtPageControls, ref string Order)
    {
        string result = "modified_at";
        //Dynamic Filter
        if (HttpContext.Current.Session["datasort"] != null)
        {
            string dataSort = HttpContext.Current.Session["datasort"].ToString();
            if (dataSort.Trim() != "")
            {

                string[] arrFlexFieldSort = dataSort.Split(' ');
                string tableName = "";
                string colName = "";


                tableName = dataSort;
                colName = getColName(tableName);
                // Only the text after the last "]" is kept for the direction. It is trimmed for
                // the check, but the untrimmed text is what gets stored in Order.
                dataSort = tableName.Substring(tableName.LastIndexOf("]") + 1).Replace("]", "");
                result = "[" + colName + "]";

                string direction = dataSort.Trim();
                if (direction.Equals("asc", StringComparison.OrdinalIgnoreCase) || direction.Equals("desc", StringComparison.OrdinalIgnoreCase))
                    Order = dataSort;
                else
                    Order = "";

            }
            else if (dtPageControls.Select("control_attrib_id='modified_at'").Length > 0)
                result = "modified_at";
            else if (dtPageControls.Select("control_attrib_id='modified_date'").Length > 0)
                result = "modified_date";
        }
        else if (dtPageControls.Select("control_attrib_id='modified_at'").Length > 0)
            result = "modified_at";
        else if (dtPageControls.Select("control_attrib_id='modified_date'").Length > 0)
            result = "modified_date";

        return result;
    }

    /// <summary>
    /// Returns the part before "].[" without brackets, so "[p1].[name]" gives "p1". Any failure
    /// returns "".
    /// </summary>
    private string getTableName(string content)
    {
        string tabName;
        try
        {
            tabName = "";
            tabName = content.Substring(0, content.IndexOf("].["));
            tabName = tabName.Trim(new char[] { '[' }).Trim(new char[] { ']' });
            return tabName;
        }
        catch
        {
            return "";
        }

    }

    /// <summary>
    /// Returns the name between "].[" and the next "]", so "[p1].[name] asc" gives "name". Any
    /// failure returns "".
    /// </summary>
    private string getColName(string content)
    {
        try
        {
            string colName = "";
            colName = content.Substring(content.IndexOf("].[") + 3);
            colName = colName.Substring(0, colName.IndexOf("]"));
            return colName;
        }
        catch
        {
            return "";
        }

    }

    /// <summary>
    /// Builds a comma-separated list of quoted, non-empty values with single quotes doubled, ready
    /// for an SQL IN list. For values a, b, a and empty, it returns "'a','b'". It returns "" for a
    /// null table or no values, and logs any error.
    /// </summary>
    public string getDistinct(DataTable dt, string field)
    {
        System.Text.StringBuilder strCon = new System.Text.StringBuilder();
        string strReturn = "";
        try
        {
            if (dt != null)
            {
                foreach (DataRow drw in dt.Rows)
                {
                    if (drw[field].ToString() != "" && !strCon.ToString().Contains("'" + drw[field].ToString() + "'"))
                    {
                        strCon.Append("'" + drw[field].ToString().Replace("'", "''") + "',");
                    }
                }
                if (strCon.ToString() != "")
                    strReturn = strCon.ToString().Substring(0, strCon.Length - 1);
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : GetDistinctRecords :" + ex.Message);
        }
        return strReturn;
    }

    /// <summary>
    /// Replaces the named column of the first table with a string-typed copy in the same position,
    /// keeping the values. For example, an int status_id at ordinal 3 becomes a string status_id at
    /// ordinal 3. It does nothing when there are no rows or no such column, and AcceptChanges marks
    /// the table unchanged.
    /// </summary>
    public DataSet addBindColumn(DataSet ds, string bindcolumn)
    {
        int index = 0;
        if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0 && ds.Tables[0].Columns.Contains(bindcolumn))
        {
            ds.Tables[0].Columns.Add(bindcolumn + "_temp");
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                ds.Tables[0].Rows[i][bindcolumn + "_temp"] = ds.Tables[0].Rows[i][bindcolumn];
            }
            index = ds.Tables[0].Columns[bindcolumn].Ordinal;
            ds.Tables[0].Columns.Remove(bindcolumn);
            for (int i = 0; i < ds.Tables[0].Columns.Count; i++)
            {
                if (ds.Tables[0].Columns[i].Caption == bindcolumn + "_temp")
                {
                    ds.Tables[0].Columns[i].Caption = bindcolumn;
                    ds.Tables[0].Columns[i].ColumnName = bindcolumn;
                    ds.Tables[0].Columns[i].SetOrdinal(index);
                    ds.AcceptChanges();
                }
            }
        }
        return ds;
    }


    /// <summary>
    /// Compares the curr page value and total page value
    /// </summary>
    /// <param name="iTotalPages">total number of pages</param>
    /// <param name="iCurrPage">current page</param>
    /// <param name="frmObj">container object</param>
    private void CompareCurrPageValue(ref int iTotalPages, ref int iCurrPage, HtmlForm frmObj)
    {
        try
        {
            // An out-of-range page is clamped to the last page and written back to
            // hihCurrentPageId, so the pager shows the clamped value. If the hidden field is
            // missing, the exception is swallowed, but the ref value stays clamped.
            if (iCurrPage > iTotalPages)
            {
                iCurrPage = iTotalPages;
                DynamicDisplayI m_DynCtrlDisplay = new DynamicDisplayI();
                HtmlInputHidden htmlCurrentPageId = (HtmlInputHidden)m_DynCtrlDisplay.FindControl(frmObj.Controls, "hihCurrentPageId");
                htmlCurrentPageId.Value = iTotalPages.ToString();
                m_DynCtrlDisplay = null;
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Returns false without add rights. It returns the tree builder's result only when a TV mode
    /// defines both a PARENT_NODE and a CHILD_NODE field. Otherwise it returns true with no tree
    /// built.
    /// </summary>
    private bool DisplayPageWithTree(string strPageSetId, HtmlForm frmObj, DynamicDisplayI DDI)
    {
        HDDatabase m_objDB = new HDDatabase();
        UltraWebTree ultraTree = new UltraWebTree();
        security cSec = new security();
        bool blnAdd = false, blnDelete = false, blnEdit = false, blnApprove = false;
        cSec.getPagesetRights(strPageSetId, ref blnAdd, ref blnEdit, ref blnDelete, ref blnApprove);
        if (blnAdd)
        {
            PageInfoLoad pgLD = new PageInfoLoad();
            DataSet dsPageInfo = pgLD.GetPageSetPagesSrchInfo(strPageSetId);
            DataTable dtaPageSet = dsPageInfo.Tables["PageSet"];
            DataTable dtaPage = dsPageInfo.Tables["Page"];
            DataTable dtaPageKeys = dsPageInfo.Tables["PageKeys"];
            DataTable dtaPageSrch = dsPageInfo.Tables["PageSrch"];
            DataTable dtPageControls = dsPageInfo.Tables["Page Controls"];
            DataTable dtbPageModes = dsPageInfo.Tables["PageModes"];
            DataTable dtbPageModesFields = dsPageInfo.Tables["PageModesFields"];

            //get the parent node,child node, cat node
            if (dtbPageModes.Select("mode = 'TV'").Length > 0)
            {
                DataRow[] drTree = dtbPageModes.Select("Mode = 'TV'");
                string strParentField = "";
                string strChildField = "";
                string strModeId = drTree[0]["af_row_id"].ToString().Trim();
                if (strModeId != "")
                {
                    DataRow[] drcr = dtbPageModesFields.Select("mode_id = '" + strModeId + "'");
                    foreach (DataRow dr in drcr)
                    {
                        // When several rows share a field type, the last one seen wins.
                        if (dr["field_type"].ToString() == "PARENT_NODE")
                        {
                            strParentField = dr["field"].ToString();
                        }
                        else if (dr["field_type"].ToString() == "CHILD_NODE")
                        {
                            strChildField = dr["field"].ToString();
                        }
                    }
                    //if both parent and child fields are available
                    if (strParentField.Trim() != "" && strChildField.Trim() != "")
                    {
                        // The parent, child and page set ids go into hidden fields, which are each
                        // set only when present, before the tree is generated.
                        HiddenField hdParent = (HiddenField)DDI.FindControl(frmObj.Controls, "hdnParentField");
                        HiddenField hdChild = (HiddenField)DDI.FindControl(frmObj.Controls, "hdnChildField");
                        HiddenField hdPageSet = (HiddenField)DDI.FindControl(frmObj.Controls, "hdnPageSetId");
                        if (hdParent != null)
                            hdParent.Value = strParentField;
                        if (hdChild != null)
                            hdChild.Value = strChildField;
                        if (hdPageSet != null)
                            hdPageSet.Value = strPageSetId;
                        TreeViewI tvi = new TreeViewI();
                        return tvi.GenerateTree(dtaPage, dtaPageSrch, dtaPageKeys, dtPageControls, strParentField, strChildField, frmObj, blnAdd, blnEdit, blnDelete, blnApprove, strPageSetId);
                    }
                }
            }
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Sets the visibility of the named control; a missing control is ignored.
    /// </summary>
    private void showandhideDiv(HtmlForm frmObj, string divid, bool status, DynamicDisplayI DDI)
    {
        HtmlGenericControl divParent = (HtmlGenericControl)DDI.FindControl(frmObj.Controls, divid);
        if (divParent != null)
            divParent.Visible = status;
    }


    /// <summary>
    /// Returns false without add rights. It returns the category builder's result only when a CV
    /// mode defines a GROUPING field and the hdngroupingField hidden field exists. Otherwise it
    /// returns true with nothing built.
    /// </summary>
    private bool DisplayPageWithCategory(string strPageSetId, HtmlForm frmObj, DynamicDisplayI DDI)
    {
        HDDatabase m_objDB = new HDDatabase();

        security cSec = new security();
        bool blnAdd = false, blnDelete = false, blnEdit = false, blnApprove = false;
        cSec.getPagesetRights(strPageSetId, ref blnAdd, ref blnEdit, ref blnDelete, ref blnApprove);
        if (blnAdd)
        {

            // The page set id is written to its hidden field before the page info loads, whether
            // or not a category view is then built.
            HiddenField hfPagesetid = (HiddenField)DDI.FindControl(frmObj.Controls, "hdnCategoryPageSetId");
            if (hfPagesetid != null)
                hfPagesetid.Value = strPageSetId;
            PageInfoLoad pgLD = new PageInfoLoad();
            DataSet dsPageInfo = pgLD.GetPageSetPagesSrchInfo(strPageSetId);
            DataTable dtaPageSet = dsPageInfo.Tables["PageSet"];
            DataTable dtaPage = dsPageInfo.Tables["Page"];
            DataTable dtaPageKeys = dsPageInfo.Tables["PageKeys"];
            DataTable dtaPageSrch = dsPageInfo.Tables["PageSrch"];
            DataTable dtPageControls = dsPageInfo.Tables["Page Controls"];
            DataTable dtbPageModes = dsPageInfo.Tables["PageModes"];
            DataTable dtbPageModesFields = dsPageInfo.Tables["PageModesFields"];

            //get the parent node,child node, cat node
            if (dtbPageModes.Select("mode = 'CV'").Length > 0)
            {
                DataRow[] drcategoryview = dtbPageModes.Select("Mode = 'CV'");

                string strModeId = drcategoryview[0]["af_row_id"].ToString().Trim();
                string strgroupbyfield = "";
                if (strModeId != "")
                {
                    DataRow[] drcr = dtbPageModesFields.Select("mode_id = '" + strModeId + "'");
                    foreach (DataRow dr in drcr)
                    {
                        if (dr["field_type"].ToString() == "GROUPING")
                        {
                            strgroupbyfield = dr["field"].ToString();
                        }
                    }
                    //if groupby fields are available
                    if (strgroupbyfield.Trim() != "")
                    {
                        HiddenField hdGroup = (HiddenField)DDI.FindControl(frmObj.Controls, "hdngroupingField");
                        if (hdGroup != null)
                        {
                            hdGroup.Value = strgroupbyfield;
                            CategoryView tvi = new CategoryView();
                            return tvi.GenerateCategory(dtaPage, dtaPageSrch, dtaPageKeys, dtPageControls, strgroupbyfield, frmObj, blnAdd, blnEdit, blnDelete, blnApprove, strPageSetId, dsPageInfo);
                        }
                    }
                }
               
            }
            return true;
        }
        else
        {
            return false;
        }
    }
   
}
