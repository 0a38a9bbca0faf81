/*
 * Builds a paged, load-on-demand tree of database records inside an ASP.NET form, linking each
 * record to the records whose parent field equals its child-field value. GenerateTree queries the
 * root rows, whose parent field is empty, and swaps bound codes for display text. BuildParentNode
 * then renders those rows as tree nodes, each with edit, copy, delete and view links built by
 * getEditAccess. When a node or a "More.." node is expanded, UltraWebTree1_DemandLoad rebuilds the
 * query for that level with getSelectQuerywithPaging and translates the child column with
 * getFinalQueryDataset. It then adds nodes through BuildMoreParentNode or BuildChildNodes. Paging
 * state travels in each node's Tag as pipe-separated text, and the remaining count drops by one
 * page size on each "More.." request.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Collections;
using System.Text;
using System.Web.Security;

using Infragistics.WebUI.UltraWebGrid;
using Infragistics.WebUI.UltraWebNavigator;
using Infragistics.WebUI.Misc;

/// <summary>
/// Holds helper objects in fields; most methods assign fresh helpers before use, so only HDD and
/// DDI carry state from one method into another.
/// </summary>
public class TreeViewI
{

    /// <summary>
    /// Database helper shared by the methods. Several of them assign a new instance before
    /// querying, and getTotalRecordsToFetch sets it to null after its count.
    /// appendParentAndchildField uses it without assigning it, so it depends on GetSelectPageFields
    /// having just done so.
    /// </summary>
    HDDatabase HDD;
    security HDS;
    /// <summary>
    /// Assigned by BuildParentNode, BuildMoreParentNode, BuildChildNodes and getFormattedData.
    /// UltraWebTree1_DemandLoad calls FindControl on it without assigning it, so it relies on an
    /// earlier assignment on the same instance.
    /// </summary>
    DynamicDisplayI DDI;
    /// <summary>
    /// Replaced with a new GenerateGrid on every call of getFormattedData and getEditAccess.
    /// </summary>
    GenerateGrid objgg;
    /// <summary>
    /// Set by GenerateTree for its sort lookup; UltraWebTree1_DemandLoad and
    /// getSelectQuerywithPaging use their own local GridPaging instead.
    /// </summary>
    GridPaging gpobj;

    #region Draw Tree

    public TreeViewI()
    {

    }

    /// <summary>
    /// Renders the first page of root records into the element with id panelDynamicTree, or a "No
    /// records available" message when the query returns no rows. It returns true on every path,
    /// including after an exception is caught and logged, so the result does not signal success.
    /// The create, edit and delete flags only decide which links the nodes carry; read rights are
    /// checked per object inside GetSelectPageFields.
    /// </summary>
    public bool GenerateTree(DataTable dtaPage, DataTable dtaPageSrch, DataTable dtaPageKeys, DataTable dtaPageControls, string strParentField, string strChildField, HtmlForm frmObj, bool bRead, bool bCreate, bool bEdit, bool bDelete, string strPageSetId)
    {        
        string strFinalQuery = "";       
        string sFieldAliases = "";
        string sCondStr = "";       
        gpobj = new GridPaging();
        string iTotalRecord = "";
        iTotalRecord = "0";
        // Root records are those whose parent field is null or an empty string.
        sCondStr = "(" + strParentField + " is null or " + strParentField + " = '')"; //Condition To fetch only Parent Record       
        bool DetailsAvail = false;
        string currentTotalRecordval = "";
        Hashtable hsDatatype = new Hashtable();
        // Fills sFieldAliases with the bracketed list of selected column names, iTotalRecord with
        // the root count, and hsDatatype with each attribute's type code. It also fills
        // currentTotalRecordval with the rows still to page through, which is the full count here
        // because DetailsAvail is false.
        strFinalQuery= getSelectQuerywithPaging(dtaPage, dtaPageSrch, dtaPageKeys, dtaPageControls, strParentField, strChildField, sCondStr, ref sFieldAliases, ref iTotalRecord, DetailsAvail, ref currentTotalRecordval, ref hsDatatype);
        // Default direction, passed by reference to getSortField together with the page controls.
        string sortingorder = " desc";
        string sortColumnName = gpobj.getSortField(dtaPageControls, ref sortingorder);
        string finalQuery;

        // The inner query is ordered opposite to the displayed order, so its Top clause keeps the
        // last remaining rows; the outer Top then takes the first page of those in display order.
        // With 20 rows, 8 per page and ascending order, the inner query takes the top 20
        // descending and the outer top 8 ascending gives rows 1-8. On the next "More.." request
        // the remaining count is 12, so the inner query keeps rows 20-9 and the outer returns
        // 9-16.
        if (sortingorder.Trim().ToLower() != "desc")
        {
            // [keys] breaks ties and is reversed between the inner (desc) and outer (asc) queries,
            // just like the sort column.
            strFinalQuery = strFinalQuery.TrimEnd() + " order by " + sortColumnName + "  desc ,[keys] desc ";
        }
        else
        {
            strFinalQuery = strFinalQuery.TrimEnd() + " order by " + sortColumnName + "  asc ,[keys] desc ";
        }

        // keys is appended so the outer select also returns the key expression the inner query
        // exposes under that name, which node building reads.
        sFieldAliases = sFieldAliases + ",keys";

        // The outer query limits the result to one page of GlobalValues.intNoOfRecordsPerPage rows
        // and lists the alias columns first. Column 0 of the result is therefore the first list
        // field, and it becomes the node label.
        finalQuery = "Select top " + GlobalValues.intNoOfRecordsPerPage.ToString() + " " + sFieldAliases + " from ( " + strFinalQuery + ") as tt order by " + sortColumnName + " " + sortingorder + " " + " ,[keys] asc ";
        strFinalQuery = finalQuery;
        if (strFinalQuery != "")
        {
            try
            {
                HDD = new HDDatabase();
                // One page of root rows; an empty result shows the no-records message instead of a
                // tree.
                DataSet ds = HDD.GetDataset(strFinalQuery);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    // Only the first page row is processed, because the method returns after
                    // building the nodes inside this loop.
                    for (int i = 0; i < dtaPage.Rows.Count; i++)
                    {
                        string sPage_id = dtaPage.Rows[i]["page_id"].ToString();
                        // List columns of this page in search_seq order; single quotes in the page
                        // id are doubled for the DataTable filter syntax.
                        DataRow[] drowSrch = dtaPageSrch.Select("page_id='" + sPage_id.Replace( "'", "''") + "' and list_flag=1 ", "search_seq");
                        for (int n = 0; n < drowSrch.Length; n++)
                        {
                            string sAttribid = drowSrch[n]["search_attrib_id"].ToString();
                            if (sAttribid == "")
                            {
                                sAttribid = drowSrch[n]["search_attrib_id"].ToString();
                            }

                           string sBindid = drowSrch[n]["control_bind_id"].ToString();

                         // Columns with a bind id hold stored codes. Their bind definition row in
                         // sy_bnd names the lookup table and its value and text columns, which are
                         // used to swap each code for its display text.
                         if (sBindid != "")
                           {
                                string column = drowSrch[n]["search_attrib_id"].ToString();
                                string BindValue = "";
                                string BindText = "";
                                string BindTable = "";
                                DataRow bindrow = null;

                                if (sBindid != "")
                                {
                                    bindrow = HDD.GetTableRow("select * from sy_bnd where bind_id=" + sBindid.ToString());
                                }

                                if (bindrow != null)
                                {
                                    BindValue = bindrow["bind_value"].ToString();
                                    BindText = bindrow["bind_text"].ToString();
                                    BindTable = bindrow["bind_table"].ToString();
                                    // Recreates the column as a string column in the same
                                    // position, so it can hold display text or "Record Not Found"
                                    // whatever its original data type.
                                    ds = addBindColumn(ds, column);

                                    string distinctItemID = "";
                                    if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                                    {
                                        // Restricts the lookup query to the codes present on this
                                        // page; with no non-empty codes, the whole bind table is
                                        // read.
                                        distinctItemID = getDistinct(ds.Tables[0], column);
                                    }

                                    string bindquery = "";

                                    DataTable dsbindOption = new DataTable();
                                    if (distinctItemID != "")
                                    {
                                        bindquery = "select " + BindText + "," + BindValue + " from " + BindTable + " where " + BindValue + " in (" + distinctItemID + ")";
                                    }
                                    else
                                    {
                                        bindquery = "select " + BindText + "," + BindValue + " from " + BindTable;
                                    }

                                    dsbindOption = HDD.GetDataTable(bindquery,BindTable);


                                    //For TreeView Simple Filter
                                    ds.Tables[0].Columns.Add(sAttribid + "Bind_Storage_Value", typeof(String));    

                                    // Each row is translated in place. An empty code stays empty,
                                    // and a code missing from the lookup becomes "Record Not
                                    // Found". A matching code takes the bind text, and the
                                    // ..._Bind_Storage_Value column added above keeps the stored
                                    // value, which BuildParentNode uses as the node tag.
                                    foreach (DataRow row in ds.Tables[0].Rows)
                                    {
                                        if (row[sAttribid].ToString() == "")
                                        {
                                        
                                            row[sAttribid] = "";
                                        }
                                        else
                                        {
                                            DataRow[] itemrow = dsbindOption.Select(BindValue + "= '" + row[sAttribid].ToString().Replace("'", "''") + "'");
                                            if (itemrow.Length == 0)
                                            {
                                                row[sAttribid] = "Record Not Found";
                                      
                                            }
                                            else
                                            {
                                                // When the lookup holds several rows for one code,
                                                // the last one wins, because each pass overwrites
                                                // the cell.
                                                for (int j = 0; j < itemrow.Length; j++)
                                                {
                                                    // A bind text containing "+" is an expression with
                                                    // no column name of its own, which ADO.NET names
                                                    // Column1 in the result; if that column is absent,
                                                    // the cell is cleared. This branch sets no storage
                                                    // value.
                                                    if (!BindText.Contains("+"))
                                                    {                                                         
                                                        row[sAttribid] = itemrow[j][BindText].ToString();
                                                        row[sAttribid + "Bind_Storage_Value"] = itemrow[j][BindValue].ToString(); //For TreeView Simple Filter
                                                    }
                                                    else
                                                    {
                                                        try
                                                        {                                                         
                                                                row[sAttribid] = itemrow[j]["Column1"].ToString();
                                                               
                                                        }
                                                        catch
                                                        {
                                                            row[sAttribid] = "";
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    dsbindOption.Dispose();
                                    dsbindOption = null;
                                }
                            }
                        }

                        ds.Tables[0].TableName = dtaPage.Rows[0]["page_id"].ToString();
                        // Passes the page size, the total root count and the remaining count, so
                        // BuildParentNode can decide whether to add a "More.." node.
                        BuildParentNode(ds.Tables[0], frmObj, strParentField, strChildField, GlobalValues.intNoOfRecordsPerPage.ToString(), iTotalRecord, currentTotalRecordval, bRead, bCreate, bEdit, bDelete, strPageSetId,ref hsDatatype);

                        return true;
                    }
                }
                else
                {
                   
                        DDI = new DynamicDisplayI();

                        // The message goes into the same panelDynamicTree element that would
                        // otherwise hold the tree.
                        HtmlGenericControl panelDynamicTreeObject = (HtmlGenericControl)DDI.FindControl(frmObj.Controls, "panelDynamicTree");

                        //Text Controls
                        LiteralControl litObj = new LiteralControl();
                        litObj.Text = "<font class='controlFont'>No records available</font>";
                        panelDynamicTreeObject.Controls.Add(litObj);


                }
            }
            catch (Exception)
            {
                // Any failure, such as a query error or a missing panel, is only logged, and the
                // method still returns true.
                LogWriter.WriteLog("Error In GenerateTree : Build Tree.cs"); //Generate log object
            }
        }
        return true;
    }

    /// <summary>
    /// Builds the root level: a tree control with one node per row, wrapped in an asynchronous
    /// refresh panel and added to panelDynamicTree. Each node's label is the formatted first column
    /// plus action links. Its Tag holds the value that UltraWebTree1_DemandLoad will look for in
    /// the parent field of child records. The page counts arrive as strings and are parsed with
    /// Convert.ToInt64, so a non-numeric value ends in the catch block and nothing is rendered.
    /// </summary>
    protected void BuildParentNode(DataTable dt, HtmlForm frmObj, string strParentField, string strChildField, string RecordsPerPage, string iTotalRecords, string currentTotalRecordval, bool bRead, bool bCreate, bool bEdit, bool bDelete, string strPageSetId,ref Hashtable hsDatatype)
    {
        try
        {
            long numrecordsperpage=0,iTotalRecord=0,currentRecordTotalValue=0;
             numrecordsperpage = Convert.ToInt64(RecordsPerPage);
             iTotalRecord = Convert.ToInt64(iTotalRecords);
             currentRecordTotalValue = Convert.ToInt64(currentTotalRecordval);

            DDI = new DynamicDisplayI();

           // For Async Refresh
            WebAsyncRefreshPanel asyncRefreshPanel = new WebAsyncRefreshPanel();
            // Assign a meaningful ID to the WebAsyncRefreshPanel object           
           
           
            asyncRefreshPanel.ID = "UltraWebTreeAsyncHolder";
            asyncRefreshPanel.ClientSideEvents.InitializePanel = "UltraWebTreeAsyncHolder_InitializePanel";

            // The panel is tied to the tree through the id UltraWebTree1, which is set on the tree
            // just below; the two ids must stay in step.
            asyncRefreshPanel.LinkedRefreshControlID = "UltraWebTree1";
                
                        UltraWebTree ut = new UltraWebTree();
                        ((Control)ut).ID = "UltraWebTree1";

                        ut.SelectedNodeStyle.CssClass = "sample";
                        ((Control)ut).EnableViewState = true;

                        HDD = new HDDatabase();
                        string sEditPage = "";
                        // The mn query-string parameter must be present. When it is missing,
                        // ToString is called on null and throws, and the catch block logs the
                        // error without rendering the tree.
                        string strMenuId = System.Web.HttpContext.Current.Request.QueryString["mn"].ToString() != "" ? System.Web.HttpContext.Current.Request.QueryString["mn"].ToString() : "";

                        GenerateGrid objGg=new GenerateGrid();
                        // The edit page for this menu, the currency settings and the user's UTC
                        // offset are loaded once here and reused for every node's links and
                        // formatting.
                        sEditPage =objGg.getEditPage(HDD,strMenuId);

                        objGg.loadCurrencySettings();
                        ArrayList currencyCode_Rate = objGg.currencyCode_Rate;
                        string sUTC_Offset = DDI.getUserSetting("sy_usr", "time_zone", "sy_timezone", "utc_offset", "timezone_id");

                        for (int i = 0; i < dt.Rows.Count; i++)
                        { 
                            Node Parentnode = new Node();
                            // keys holds the combined key expression from GetKeyValues; it
                            // identifies the record in the edit, copy, delete and view links.
                            string strKey = dt.Rows[i]["keys"] != null ? dt.Rows[i]["keys"].ToString() : "";

                            Parentnode.CssClass = "NodeText";

                            // Marks the node so its children are fetched when it is expanded,
                            // through the DemandLoad handler attached below.
                            Parentnode.LoadOnDemand = true;                            
                            string strText = dt.Rows[i][0] != null ? dt.Rows[i][0].ToString() : ""; 
                            // hsDatatype is keyed by attribute id, so the label is formatted as a
                            // date, currency and so on only when the first column's name matches a
                            // recorded attribute.
                            if (hsDatatype.Contains(dt.Columns[0].ColumnName))
                            {
                                strText = getFormattedData(hsDatatype, dt.Columns[0].ColumnName, strText, sUTC_Offset, currencyCode_Rate);
                            }

                            string strFormatText = getEditAccess(bCreate, bEdit, bDelete, sEditPage, strPageSetId, dt, strKey, strMenuId, dt.Rows[i], strText);


                            // When the child column was bind-translated, the tag uses the stored
                            // code rather than the display text, because child records are matched
                            // on the stored parent value.
                            if (dt.Columns[strChildField + "Bind_Storage_Value"] != null)
                            {
                                Parentnode.Text = strFormatText;                              
                                Parentnode.Tag = dt.Rows[i][strChildField + "Bind_Storage_Value"].ToString();
                            }
                            else
                            {
                                Parentnode.Text = strFormatText;
                                Parentnode.Tag = dt.Rows[i][strChildField].ToString();
                               
                            }
                            // Shows an expander even though no children are loaded yet.
                            Parentnode.ShowExpand = true;
                            ut.Nodes.Add(Parentnode);
                            ut.WebTreeTarget = WebTreeTarget.HierarchicalTree;
                        }

                        // A "More.." node is added when rows remain beyond this page. Its tag has
                        // five pipe-separated parts: PARENT_NODE, a blank parent value, the total
                        // count, the remaining count and the page size. For 20 rows at 8 per page
                        // it reads PARENT_NODE| |20|20|8.
                        if (currentRecordTotalValue > numrecordsperpage)
                        {
                            Node nextNode = new Node();
                            nextNode.CssClass = "NodeText";
                            nextNode.Text = "More..";
                            
                            nextNode.Tag = ("PARENT_NODE" + "|"+" "+"|" + iTotalRecord.ToString() + "|" + currentTotalRecordval.ToString() + "|" + numrecordsperpage.ToString());

                            nextNode.LoadOnDemand = true; //true for next level nodes visible for particular node
                            ut.Nodes.Add(nextNode);
                        }
                        ut.ExpandAll();
                        ut.LoadOnDemand = LoadOnDemand.Automatic;
                        // Load-on-demand is automatic, and this instance's
                        // UltraWebTree1_DemandLoad handles expansion of every node, "More.." nodes
                        // included.
                        ut.DemandLoad += new DemandLoadEventHandler(UltraWebTree1_DemandLoad);    
                        HtmlGenericControl panelDynamicTree = (HtmlGenericControl)DDI.FindControl(frmObj.Controls, "panelDynamicTree");
                        asyncRefreshPanel.Controls.Add(ut);
                        // The nesting is tree inside refresh panel inside panelDynamicTree.
                        // UltraWebTree1_DemandLoad relies on it when it looks for the hidden
                        // fields under ut.Parent.Parent.
                        panelDynamicTree.Controls.Add(asyncRefreshPanel);
                        

        }
        catch (Exception)
        {
            LogWriter.WriteLog("Error in BuildParentNode");
        }
    }

    /// <summary>
    /// Builds the select list for the list fields of every page the user may read, as
    /// [page].[attribute] as [attribute] items, and adds the matching bracketed names to
    /// sFieldAliases. It also records each attribute's control type in hsDatatype, keeping the
    /// first type seen for a repeated attribute. Pages without read rights contribute nothing, so
    /// the result can be empty, in which case getSelectQuerywithPaging returns an empty string.
    /// </summary>
    private string GetSelectPageFields(DataTable dtaPage, DataTable dtaPageSrch, DataTable dtPageControls, string strChildField, ref string sFieldAliases, string key,ref Hashtable hsDatatype, string strParentField)
    {
        security objSy = new security();
        string sAttribid = "";
        string sSelectFields = "";
        string sPage_id = "";
        string sTablename = "";
        string sObjid = "";
        try
        {
            for (int i = 0; i < dtaPage.Rows.Count; i++)
            {
                sPage_id = dtaPage.Rows[i]["page_id"].ToString();
                sTablename = dtaPage.Rows[i]["page_table_name"].ToString();
                sObjid = dtaPage.Rows[i]["object_id"].ToString();
                string sObject_af_row_id = getObject_af_row_id(sObjid);
                DataTable dtaSrch = dtaPageSrch;
                DataRow[] drowSrch;
                if (objSy.getObjectRightsForUser(sObjid, "read"))
                {
                    if (key == "PARENT")
                    {
                        drowSrch = dtaPageSrch.Select("page_id='" + sPage_id.Replace("'", "''") + "'  and list_flag=1", "search_seq");
                    }
                    else
                    {
                        drowSrch = dtaPageSrch.Select("page_id='" + sPage_id.Replace("'", "''") + "'  and list_flag=1", "search_seq");//search query
                    }

                    HDD = new HDDatabase();
                    for (int n = 0; n < drowSrch.Length; n++)
                    {
                        sAttribid = drowSrch[n]["search_attrib_id"].ToString();
                        if (sAttribid == "")
                        {
                            sAttribid = drowSrch[n]["search_attrib_id"].ToString();
                        }
                        // A separator is added before each new item only when the list already has
                        // content, so neither list starts with a comma.
                        if (sSelectFields != "")
                        {
                            sSelectFields = sSelectFields + ", ";
                        }

                        if (sFieldAliases != "")
                        {
                            sFieldAliases = sFieldAliases + ", ";
                        }
                        string sBindid = drowSrch[n]["control_bind_id"].ToString();
                      
                        // For page p1 and attribute name, this adds [p1].[name] as [name] to the
                        // select list and [name] to the aliases.
                        sSelectFields = sSelectFields + "[" + sPage_id + "].[" + drowSrch[n]["search_attrib_id"].ToString() + "] as [" + drowSrch[n]["search_attrib_id"].ToString() + "]";
                        
                        sFieldAliases = sFieldAliases + "[" + drowSrch[n]["search_attrib_id"].ToString() + "]";

                        if (!hsDatatype.Contains(sAttribid))
                        {
                            hsDatatype.Add(sAttribid, drowSrch[n]["control_attrib_type"].ToString());
                        }
                    }
                    // Parent and child columns are added only if they are not already among the
                    // list fields, so the result carries both columns needed to link records.
                    appendParentAndchildField(strParentField, strChildField, sPage_id, dtaSrch, dtPageControls, ref sSelectFields, ref sFieldAliases);

                    // The only caller passes "CHILD", so the modification column is added to the
                    // inner select list. It is not added to sFieldAliases, so it is absent from
                    // the outer paged result.
                    if (key != "PARENT")
                    {
                        string strModifiedFld = "modified_at";
                        // modified_at is used unless only modified_date exists among the page
                        // controls; the column name is added without a table prefix.
                        if (dtPageControls.Select("control_attrib_id='modified_at'").Length > 0)
                        {
                            strModifiedFld = "modified_at";
                        }
                        else if (dtPageControls.Select("control_attrib_id='modified_date'").Length > 0)
                        {
                            strModifiedFld = "modified_date";
                        }

                        sSelectFields = sSelectFields + ", " + strModifiedFld;
                    }
                }
            }
        }
        catch (Exception)
        {

            // Errors are logged, and whatever list was built so far is returned.
            LogWriter.WriteLog("Error In GetSelectedParentField :Build Tree.cs");
        }
        finally
        {
            objSy = null;
        }

        return sSelectFields;
    }

    /// <summary>
    /// Adds the parent column and the child column when no listed search attribute has that id. The
    /// column name is the control_attrib_id of the page control whose control_id equals the field.
    /// It uses the HDD field without assigning it, so it must run after GetSelectPageFields has
    /// assigned HDD. If no control matches, foundrow[0] throws and the error is logged.
    /// </summary>
    private void appendParentAndchildField(string strParentField, string strChildField, string strPageId, DataTable droPageSrch, DataTable dtPageControls, ref string strSelectFlds, ref string sFieldAliases)
    {
        try
        {
            string afrowid = HDD.GetColumnValue("Select af_row_id  from sy_pg where page_id = '" + strPageId.Replace("'", "''") + "'");
            // This lookup is not filtered by page, so a listed attribute with this id on any page
            // counts as present.
            DataRow[] foundrow = droPageSrch.Select("search_attrib_id = '" + strParentField.Replace("'", "''") + "' and list_flag =1 ");
            if (foundrow.Length < 1)
            {
                if (strSelectFlds != "")
                {
                    strSelectFlds = strSelectFlds + ", ";
                }
                if (sFieldAliases != "")
                {
                    sFieldAliases = sFieldAliases + ", ";
                }
                foundrow = dtPageControls.Select("control_id = '" + strParentField.Replace("'", "''") + "'");
                strSelectFlds = strSelectFlds + "[" + strPageId + "].[" + foundrow[0]["control_attrib_id"].ToString() + "] as [" + foundrow[0]["control_attrib_id"].ToString() + "]";
                sFieldAliases = sFieldAliases + "[" + foundrow[0]["control_attrib_id"].ToString() + "]";
            }
            foundrow = droPageSrch.Select("search_attrib_id = '" + strChildField.Replace("'", "''") + "' and list_flag =1 ");
            if (foundrow.Length < 1)
            {
                if (strSelectFlds != "")
                {
                    strSelectFlds = strSelectFlds + ", ";
                }
                if (sFieldAliases != "")
                {
                    sFieldAliases = sFieldAliases + ", ";
                }
                foundrow = dtPageControls.Select("control_id = '" + strChildField.Replace("'", "''") + "'");
                strSelectFlds = strSelectFlds + "[" + strPageId + "].[" + foundrow[0]["control_attrib_id"].ToString() + "] as [" + foundrow[0]["control_attrib_id"].ToString() + "]";
                sFieldAliases = sFieldAliases + "[" + foundrow[0]["control_attrib_id"].ToString() + "]";
            }
        }
        catch (Exception)
        {
            LogWriter.WriteLog(" Error in appendParentandCHildColumn ");
        }
    }

    /// <summary>
    /// Reads the object's af_row_id from sy_obj; a null object id is treated as an empty string,
    /// and single quotes are doubled for the SQL literal.
    /// </summary>
    private string getObject_af_row_id(string Object_id)
    {
        HDDatabase HDD = new HDDatabase();

        return HDD.GetColumnValue("select af_row_id from sy_obj where object_id='" + (Object_id ?? "").Replace("'", "''") + "'");
    }

    /// <summary>
    /// Handles expansion of any node. A "More.." node's tag is split into kind, parent value and
    /// remaining count; any other node's tag is the parent value that its children must match.
    /// After a page-set read-rights check, it reloads the page-set metadata, rebuilds the paged
    /// query for that level, translates the child column's bind codes and adds the nodes. Without
    /// read rights nothing is added, and errors are only logged.
    /// </summary>
    protected void UltraWebTree1_DemandLoad(object sender, WebTreeNodeEventArgs e)
    {
        UltraWebTree ut = (UltraWebTree)sender; 
        bool isMorenode = false;
        string sFirstParam="";
        string sSecondParam = "";
        string sOtherParam = "";
        string ThirdParam = "";
        GridPaging gpobj = new GridPaging();
        string finalQuery = "";

        try
        {
            // Existing children are cleared first, so a repeated expansion does not add the same
            // rows twice.
            if (e.Node.Nodes.Count > 0)
            {
                e.Node.Nodes.Clear();
            }
            sSecondParam = (e.Node.Tag) == null ? "" : (string)(e.Node.Tag);
            sOtherParam = ((Leaf)e.Node).Text == null ? "" : ((Leaf)e.Node).Text;

            // The parent field, child field and page-set id come from hidden fields under the
            // tree's grandparent, which is panelDynamicTree in the layout BuildParentNode creates;
            // a missing field yields an empty string.
            HiddenField dnhparentfield = (HiddenField)DDI.FindControl(ut.Parent.Parent.Controls, "hdnParentField");
            HiddenField dnhchildfield = (HiddenField)DDI.FindControl(ut.Parent.Parent.Controls, "hdnChildField");
            HiddenField dnhpagesetid = (HiddenField)DDI.FindControl(ut.Parent.Parent.Controls, "hdnPageSetId");
            string strfield = dnhparentfield == null ? "" : dnhparentfield.Value;
            string strchildfield = dnhchildfield == null ? "" : dnhchildfield.Value;
            string strpagesetid = dnhpagesetid == null ? "" : dnhpagesetid.Value;
           
            if (sOtherParam.Trim() != "")
            {
                

              // ToUpper makes the match case-insensitive, so the "More.." label the builders set
              // is recognised here.
              if (sOtherParam.ToUpper().StartsWith("MORE.."))
                {
                    // Expects the five-part tag the builders write. Part 0 is PARENT_NODE or
                    // MORE_NODE, part 1 is the parent value to filter on, and part 3 is the
                    // remaining count. A tag with fewer parts makes the indexing throw, which the
                    // outer catch logs.
                    string[] mparam = (sSecondParam).Split('|');
                    if (mparam.Length > 0)
                    {
                        isMorenode = true;
                        sFirstParam = mparam[0].ToString();
                        sSecondParam = mparam[1].ToString();
                        ThirdParam = mparam[3].ToString();
                        string NumRecordsPerpage = mparam[4].ToString();
                    }
                    else
                    {
                        sFirstParam = "";
                        sSecondParam = "";
                        ThirdParam = "";
                    }
                }


              security objHds;
              bool bsecRead=false;
              bool bsecCreate=false;
              bool bsecEdit=false;
              bool bsecDelete=false;
              objHds = new security();
              // Rights come from the page set, and its create, edit and delete rights decide which
              // links the new nodes carry.
              objHds.getPagesetRights(strpagesetid, ref bsecRead, ref bsecCreate, ref bsecEdit, ref bsecDelete);  
                
                if(bsecRead)
                {
                    
                PageInfoLoad objpageload = new PageInfoLoad();
                // Each metadata table is looked up by name in the returned DataSet; a name that is
                // not present gives null.
                DataSet dsObj = objpageload.GetPageSetPagesSrchInfo(strpagesetid);
                DataTable ST_HDR_PGS = dsObj.Tables["PageSet"];
                DataTable ST_HDR_PGS_PGS = dsObj.Tables["Page"];
                DataTable ST_HDR_PGS_KEYS = dsObj.Tables["PageKeys"];
                DataTable ST_HDR_PGS_FLDS = dsObj.Tables["PageSrch"];
                DataTable ST_HDR_PGS_CTLS = dsObj.Tables["Page Controls"];
                DataTable ST_HDR_PGS_MODES = dsObj.Tables["PageModes"];
                DataTable ST_HDR_PGS_MODES_FIELDS = dsObj.Tables["PageModesFields"];

                //Code for Getting Param Record per Page 
                string intparamrecordsperPage = HDD.getAcrMemValue("6", "1");
                // An empty or "0" setting falls back to 8 rows per page. The value is written to
                // GlobalValues.intNoOfRecordsPerPage, which the paging arithmetic, the Top clauses
                // and the "More.." checks read afterwards.
                if (intparamrecordsperPage != "" && intparamrecordsperPage != "0")
                {
                    GlobalValues.intNoOfRecordsPerPage =Int32.Parse(intparamrecordsperPage);
                }
                else
                {
                    GlobalValues.intNoOfRecordsPerPage = 8;
                }
                //End of code for calculation of Parameter no of records per Page
  
                string strFinalQuery = "";
                DataRow[] InnerTable_Row=ST_HDR_PGS_FLDS.Select(" ");
                // The first search row's page id qualifies the parent-field filter; with no rows
                // it is empty.
                String first_page_id=InnerTable_Row.Length>0?InnerTable_Row[0]["Page_id"].ToString():"";
                DataSet dsfinal;

                string sCondStr2 = "";
                // Root paging (PARENT_NODE) repeats GenerateTree's null-or-empty parent filter;
                // every other case loads the records whose parent field equals the expanded node's
                // value. Closing brackets are doubled inside the bracketed names, and single
                // quotes are doubled in the value.
                if (sFirstParam == "PARENT_NODE")
                {
                    sCondStr2 = "([" + first_page_id.Replace("]", "]]") + "].[" + strfield.Replace("]", "]]") + "] is null or [" + first_page_id.Replace("]", "]]") + "].[" + strfield.Replace("]", "]]") + "] = '') ";
                }
                else
                {
                    sCondStr2 = "[" + first_page_id.Replace("]", "]]") + "].[" + strfield.Replace("]", "]]") + "] = '" + sSecondParam.Replace("'", "''") + "'";
                }

                string totalRecord = "";
                string msortField = "";
                string msortingOrder = "";
                Hashtable hsDatatype = new Hashtable();

                // msortField receives the alias list, and ThirdParam is passed by reference. For a
                // "More.." node it comes back reduced by one page, so 20 becomes 12 at 8 per page;
                // for any other node it is set to the full count for this parent.
                strFinalQuery = getSelectQuerywithPaging(ST_HDR_PGS_PGS, ST_HDR_PGS_FLDS, ST_HDR_PGS_KEYS, ST_HDR_PGS_CTLS, strfield,strchildfield,sCondStr2,  ref msortField, ref totalRecord, isMorenode, ref ThirdParam, ref hsDatatype);
                msortingOrder = " desc";
                string sortColumnName = gpobj.getSortField(ST_HDR_PGS_CTLS, ref msortingOrder);

                // Uses the same reversed inner order and outer Top as GenerateTree, so the
                // remaining count taken from the tag selects the next page.
                if (msortingOrder.Trim().ToLower() != "desc")
                {
                    strFinalQuery = strFinalQuery.TrimEnd() + " order by " + sortColumnName + "  desc ,[keys] desc ";
                }
                else
                {
                    strFinalQuery = strFinalQuery.TrimEnd() + " order by " + sortColumnName + "  asc ,[keys] desc ";
                }
                msortField = msortField + ",keys";
                finalQuery = "Select top " + GlobalValues.intNoOfRecordsPerPage.ToString() + " " + msortField + " from ( " + strFinalQuery + ") as tt order by " + sortColumnName + " " + msortingOrder + " " + " ,[keys] asc ";
                strFinalQuery = finalQuery;

                // With key TREE, only the child column is bind-translated and given its
                // ..._Bind_Storage_Value column, which the builders use for node tags.
                dsfinal = getFinalQueryDataset(ST_HDR_PGS_PGS, ST_HDR_PGS_FLDS, strFinalQuery, strchildfield,"TREE");

                dsfinal.Tables[0].TableName = ST_HDR_PGS_PGS.Rows[0]["page_id"].ToString();
                if (dsfinal != null)
                {
                    if (dsfinal.Tables[0].Rows.Count > 0)
                    {
                        // PARENT_NODE continues the root list, and MORE_NODE continues a child
                        // list under the "More.." node's parent. Anything else is a first
                        // expansion, which adds children below the expanded node.
                        if (sFirstParam == "PARENT_NODE")
                        {
                            BuildMoreParentNode(dsfinal, totalRecord, ut, e.Node, strchildfield,strpagesetid,sSecondParam,ThirdParam, bsecRead, bsecCreate, bsecEdit, bsecDelete, ref hsDatatype);
                        }
                        else if (sFirstParam == "MORE_NODE")
                        {
                            // The "More.." node is removed before the next page is appended, so it
                            // does not stay in the middle of the list; BuildChildNodes may add a
                            // new one at the end.
                            Node parentNode = e.Node.Parent;
                            if (parentNode != null)
                            {
                                parentNode.Nodes.Remove(e.Node);
                            }
                            BuildChildNodes(dsfinal, totalRecord, parentNode, bsecCreate, bsecEdit, bsecDelete, strchildfield,strpagesetid,sSecondParam,ThirdParam, ref hsDatatype);
                        }
                        else
                        {
                            BuildChildNodes(dsfinal, totalRecord, e.Node, bsecCreate, bsecEdit, bsecDelete, strchildfield,strpagesetid,sSecondParam,ThirdParam, ref hsDatatype);
                        }
                    }
                    else
                    {
                        // Expanding a node without children shows a placeholder leaf.
                        Node noRecordNode = new Node();
                        noRecordNode.CssClass = "NodeText";
                        noRecordNode.Text = "No records available.";

                        e.Node.Nodes.Add(noRecordNode);
                    }
                }
            }
            }
        }
        catch (Exception)
        {

            LogWriter.WriteLog("Error in UltraWebTree DemandOnLoad");
        }

    }

    /// <summary>
    /// Continues the root level. It removes the expanded "More.." node from the tree's top level
    /// and appends a node for each row with a non-empty child value. It adds a fresh "More.." node
    /// while the remaining count still exceeds the page size. For 20 rows at 8 per page, the second
    /// page arrives with 12 remaining and gets the tag PARENT_NODE||20|12|8; the third arrives with
    /// 4 and gets none.
    /// </summary>
    private void BuildMoreParentNode(DataSet dsObj,string iTotalRecord, Infragistics.WebUI.UltraWebNavigator.UltraWebTree ut,Node mnode,string strChildField,string strPageSetId,string strnodeText,string currentTotalRecordval, bool bRead, bool bCreate, bool bEdit, bool bDelete,ref Hashtable hsDatatype)
    { 
         ut.Nodes.Remove(mnode);
         string childTag = "";
         string strMenuId = System.Web.HttpContext.Current.Request.QueryString["mn"].ToString() != "" ? System.Web.HttpContext.Current.Request.QueryString["mn"].ToString() : "";
      
         HDD = new HDDatabase();
         DataTable tempEditPageObj = null;
         GenerateGrid objGg = new GenerateGrid();
         DDI = new DynamicDisplayI();
         string sEditPage = "";

         tempEditPageObj = dsObj.Tables[0];
         sEditPage = objGg.getEditPage(HDD,strMenuId);
         objGg.loadCurrencySettings();
         ArrayList currencyCode_Rate = objGg.currencyCode_Rate;
         string sUTC_Offset = DDI.getUserSetting("sy_usr", "time_zone", "sy_timezone", "utc_offset", "timezone_id");

         foreach (DataRow dr in dsObj.Tables[0].Rows)
         {
             string strKey = dr["keys"] != null ? dr["keys"].ToString() : "";

             // Like BuildParentNode, the tag prefers the stored code when the child column was
             // bind-translated; rows with an empty tag get no node.
             if (dr.Table.Columns.Contains(strChildField + "Bind_Storage_Value"))
             {
                 childTag = dr[strChildField + "Bind_Storage_Value"] != null ? dr[strChildField + "Bind_Storage_Value"].ToString() : "";
             }
             else
             {
                 childTag = dr[strChildField] != null ? dr[strChildField].ToString() : "";
             }
             string strText = dr[0] != null ? dr[0].ToString() : "";

             if (hsDatatype.Contains(dsObj.Tables[0].Columns[0].ColumnName))
             {
                 strText = getFormattedData(hsDatatype, dsObj.Tables[0].Columns[0].ColumnName, strText, sUTC_Offset,currencyCode_Rate);
             }
             string strFormatText = getEditAccess(bCreate, bEdit, bDelete, sEditPage, strPageSetId, tempEditPageObj, strKey, strMenuId, dr, strText);

             if (childTag != "")
             {
                 Node ChildNode = new Node();
                 ChildNode.CssClass = "NodeText";
                 ChildNode.Text = strFormatText;
                 ChildNode.Tag = childTag;

                 ChildNode.LoadOnDemand = true; //true for next level nodes visible for particular node
                 ut.Nodes.Add(ChildNode);
             }
         }

         if (Convert.ToInt64(currentTotalRecordval) > GlobalValues.intNoOfRecordsPerPage)
         {
             String columncontrol = "";

                           Node nextNode = new Node();
                           nextNode.CssClass = "NodeText";
                           nextNode.LoadOnDemand = true;
                           nextNode.Text = "More..";

                           // Part 1 is empty here and a single space in BuildParentNode; neither
                           // is used, because PARENT_NODE requests apply the null-or-empty parent
                           // filter.
                           nextNode.Tag = "PARENT_NODE" + "|" + columncontrol + "|" + iTotalRecord.ToString() + "|" + currentTotalRecordval.ToString() + "|"+GlobalValues.intNoOfRecordsPerPage.ToString();
                           ut.Nodes.Add(nextNode);
         }
    }
    /// <summary>
    /// Adds one page of child records under pnode. Each node is labelled with the formatted first
    /// column plus action links and tagged with the record's child value, so expanding it loads its
    /// own children. When the remaining count exceeds the page size, a MORE_NODE tag records the
    /// current parent value, so the next page is filtered on the same parent.
    /// </summary>
    private void BuildChildNodes(DataSet dsobj, string iTotalRecord, Node pnode, bool bCreate, bool bEdit, bool bDelete, string strChildField,string strPageSetId,string currentParentText,string currentTotalRecordval,ref Hashtable hsDatatype)
    {
        string strMenuId = System.Web.HttpContext.Current.Request.QueryString["mn"].ToString() != "" ? System.Web.HttpContext.Current.Request.QueryString["mn"].ToString() : "";

        HDD = new HDDatabase();
        DataTable tempEditPageObj = null;
        GenerateGrid objGg = new GenerateGrid();
        DDI = new DynamicDisplayI();
        string sEditPage = "";
        string strText = "";
        tempEditPageObj = dsobj.Tables[0];
        sEditPage = objGg.getEditPage(HDD, strMenuId);
        objGg.loadCurrencySettings();
        ArrayList currencyCode_Rate = objGg.currencyCode_Rate;
        string sUTC_Offset = DDI.getUserSetting("sy_usr", "time_zone", "sy_timezone", "utc_offset", "timezone_id");


        foreach (DataRow dr in dsobj.Tables[0].Rows)
        {
            Node ChildNode = new Node(); 
            string strKey = dr["keys"] != null ? dr["keys"].ToString() : "";

            if (dr.Table.Columns.Contains(strChildField + "Bind_Storage_Value"))
            {
                // strText holds the tag value, not the label: the stored code when the child
                // column was bind-translated, otherwise the raw child value. Rows where it is
                // empty are skipped.
                strText = dr[strChildField + "Bind_Storage_Value"] != null ? dr[strChildField + "Bind_Storage_Value"].ToString() : "";
            }
            else
            {
                strText = dr[strChildField] != null ? dr[strChildField].ToString() : "";
            }

            string parentText = dr[0] != null ? dr[0].ToString() : "";

            if (hsDatatype.Contains(dsobj.Tables[0].Columns[0].ColumnName))
            {
                parentText = getFormattedData(hsDatatype, dsobj.Tables[0].Columns[0].ColumnName, parentText, sUTC_Offset, currencyCode_Rate);
            }

            if (strText != "")
            {
                string strFormatText = getEditAccess(bCreate, bEdit, bDelete, sEditPage, strPageSetId, tempEditPageObj, strKey, strMenuId, dr, parentText);

                ChildNode.Text = strFormatText;
                ChildNode.Tag = strText;
                ChildNode.CssClass = "NodeText";

                ChildNode.LoadOnDemand = true; //true for next level nodes visible for particular node
                pnode.Nodes.Add(ChildNode);
            }
        }
        if (Convert.ToInt64(currentTotalRecordval) > GlobalValues.intNoOfRecordsPerPage)
        {
        
                Node nextNode = new Node();
                nextNode.LoadOnDemand = true;

                nextNode.CssClass = "NodeText";
                nextNode.Text = "More..";
                // For parent value A with 20 children at 8 per page, the first expansion writes
                // MORE_NODE|A|20|20|8. The next request pages from 12 remaining and writes
                // MORE_NODE|A|20|12|8, and the one after that, with 4 left, adds no "More.." node.
                nextNode.Tag = "MORE_NODE" + "|" + currentParentText + "|" + iTotalRecord.ToString() + "|" + currentTotalRecordval.ToString() + "|" + GlobalValues.intNoOfRecordsPerPage.ToString();
                pnode.Nodes.Add(nextNode);
           
        }
    }

    /// <summary>
    /// Formats a cell by the type code recorded for its column. dt converts the value to the user's
    /// time zone via the UTC offset, cu applies the currency settings, and da goes through
    /// manageDateTimeValues; any other code leaves the text unchanged. Empty text and &amp;nbsp;
    /// are left alone for dt and da, while cu skips only &amp;nbsp;. On an error the last
    /// successfully formatted text is returned.
    /// </summary>
    private string getFormattedData(Hashtable hsDatatype, string strcolname, string data, string sUTC_Offset, ArrayList currencyCode_Rate)
    {
        string formattedText = data;
        try
        {
            DDI = new DynamicDisplayI();
            objgg = new  GenerateGrid();
            if (hsDatatype[strcolname].ToString().ToLower() == "dt")
            {
                // The "modified at" and "created at" columns get an extra time-zone pass through
                // Localization after getUsersDT; other dt columns only go through getUsersDT.
                if (strcolname.ToLower().Trim() == "modified at" || strcolname.ToLower().Trim() == "created at")
                {
                    if (formattedText != "" && formattedText != "&nbsp;" && formattedText != @"" && formattedText != @"&nbsp;")
                    {
                        formattedText = DDI.getUsersDT(formattedText, sUTC_Offset);
                        Localization loc = new Localization();
                        formattedText = loc.getDateTime4TimeZone(formattedText, sUTC_Offset, false, true);
                    }
                }
                else
                {
                    if (formattedText != "" && formattedText != "&nbsp;" && formattedText != @"" && formattedText != @"&nbsp;")
                    {
                        formattedText = DDI.getUsersDT(formattedText, sUTC_Offset);
                    }
                }
            }
            else if (hsDatatype[strcolname].ToString().ToLower() == "cu")
            {
                if (formattedText != "&nbsp;")
                {
                    formattedText = DDI.manageCurrency(formattedText, currencyCode_Rate);
                }
            }
            else if (hsDatatype[strcolname].ToString().ToLower() == "da")
            {
                if (formattedText != "" && formattedText != "&nbsp;")
                {
                    formattedText = objgg.manageDateTimeValues("da", formattedText);
                }
            }


        }
        catch (Exception)
        {
            LogWriter.WriteLog("Error in DataFormatting");
        }
        return formattedText;
    }

    /// <summary>
    /// Builds the node label as HTML: optional edit, copy and delete icons, followed by a view link
    /// whose text is the HTML-encoded label. The create, edit and delete flags decide which icons
    /// appear, and the view link is always added. getOverrideAccess fills the read flag and key
    /// lists that decide whether the edit link goes to the edit page or to NoAccess.aspx.
    /// </summary>
    private string getEditAccess(bool bCreate, bool bEdit, bool bDelete, string sEditPage, string strPageSetId, DataTable dtaObj, string strKey, string strMenuId, DataRow dr, string strFormatText)
    {      
         
                    objgg = new GenerateGrid();
                    bool pbSecurityRead = true; //default val for security read
                    bool pbSecurityEdit = false;
                    string sEditPageKeys = "";
                    string sTempIdEditPageKeys = "";
                    string sEditPageKeysForWhereClause = "";
                    string sQueryString = "";
                    string strEditPage = "";
                    string strDeletePage = "";
                    string strAppend = "";

                    objgg.getOverrideAccess(ref pbSecurityRead, ref pbSecurityEdit, ref dtaObj, ref sEditPageKeys, ref sTempIdEditPageKeys, ref sEditPageKeysForWhereClause, ref sQueryString);

                    //Edit Page
                    if (bCreate || bEdit)
                    {
                        // Contains is a substring test, so a key counts as listed when its text
                        // appears anywhere in sEditPageKeys. Listed keys without read access link
                        // to NoAccess.aspx with the override where-clause keys.
                        if (sEditPageKeys.Contains(strKey))
                        {
                            if (pbSecurityRead)
                            {
                                strEditPage = sEditPage + "?pgs_id=" + strPageSetId + "&PK=" + HttpUtility.UrlEncode(strKey) + "&mn=" + strMenuId;
                                strEditPage = objgg.addMasterPrimaryKey(strEditPage);
                            }
                            else
                            {
                                strEditPage = "NoAccess.aspx?pgs_id=" + strPageSetId + "&PK=" + sEditPageKeysForWhereClause + "&mn=" + strMenuId;
                            }
                        }
                        else
                        {
                            strEditPage = sEditPage + "?pgs_id=" + strPageSetId + "&PK=" + HttpUtility.UrlEncode(strKey) + "&mn=" + strMenuId;
                            strEditPage = objgg.addMasterPrimaryKey(strEditPage);
                        }

                        strEditPage = "<a href='" + strEditPage + "' style='text-decoration:none;' title='Edit' ><img src='Images/Edit.gif' border='0' style='vertical-align:middle'></a>";

                        strAppend = strAppend + strEditPage;
                    }
                    //Copy Page
                    if (bCreate)
                    {
                        // The copy link is the edit link with CPY=0 added.
                        strEditPage = sEditPage + "?pgs_id=" + strPageSetId + "&PK=" + HttpUtility.UrlEncode(strKey) + "&mn=" + strMenuId + "&CPY=0";
                        strEditPage = objgg.addMasterPrimaryKey(strEditPage);

                        strEditPage = "<a href='" + strEditPage + "' style='text-decoration:none;' title='Copy'><img src='Images/copy.gif' border='0' style='vertical-align:middle'></a>";

                        strAppend = strAppend + strEditPage;
                    }
                    //Delete Page
                    if (bDelete)
                    {
                        string DPK = dr[0] != null ? dr[0].ToString() : "";
                        int cp = 0;

                        strEditPage = "";
                        // The delete request goes to the current page without its query string:
                        // everything up to the last slash of the absolute URI, followed by the
                        // file name taken from the path.
                        string uriPath = HttpContext.Current.Request.Url.AbsoluteUri.Substring(0, HttpContext.Current.Request.Url.AbsoluteUri.LastIndexOf('/'));
                       
                        uriPath = uriPath + HttpContext.Current.Request.Url.AbsolutePath.Substring(HttpContext.Current.Request.Url.AbsolutePath.LastIndexOf("/"), HttpContext.Current.Request.Url.AbsolutePath.Length - HttpContext.Current.Request.Url.AbsolutePath.LastIndexOf("/"));

                        strDeletePage = uriPath + "?pgs_id=" + strPageSetId + "&DPK=" + HttpUtility.UrlEncode(strKey) + "&mn=" + HttpUtility.UrlEncode(strMenuId) + "&cp=" + cp;
                        strDeletePage = objgg.addMasterPrimaryKey(strDeletePage);

                        // The URL and the first column's value sit inside a quoted onclick
                        // attribute, so they are escaped for JavaScript and then HTML-encoded;
                        // DeleteTreeNode receives both.
                        strEditPage = "<img src='Images/Delete.gif' border='0' title='Delete' style='vertical-align:middle;cursor:pointer;'  onclick= \"DeleteTreeNode(this,'" + HttpUtility.HtmlEncode(objgg.includeJavascriptEscapes(strDeletePage)) + "','" + HttpUtility.HtmlEncode(objgg.includeJavascriptEscapes(DPK)) + "');\" >";

                        strAppend = strAppend + strEditPage;

                    }
                    strEditPage = "";
                    strEditPage = strFormatText;


                   // The label opens the edit page in view mode (VMODE=1) and passes the current
                   // request's PK parameter as MK.
                   strEditPage = "<a style='cursor:hand;text-decoration:none;' href=\"" + sEditPage + "?pgs_id=" + strPageSetId + "&PK=" + HttpUtility.UrlEncode(strKey.ToString()) + "&MK=" + HttpUtility.UrlEncode(HttpContext.Current.Request.QueryString["PK"]) + "&mn=" + HttpUtility.UrlEncode(strMenuId) + "&VMODE=1\">" + HttpUtility.HtmlEncode(strEditPage) + "</a>";
                    strAppend = strAppend + strEditPage;
             
            
        return strAppend;
    }

    #endregion

    #region Common Query Functions
    /// <summary>
    /// Runs the final query and replaces bound codes with display text. With key TREE, only the
    /// list column whose control_attrib_id equals strChildField is translated, keyed by
    /// search_attrib_id, and its stored code is kept in an added ..._Bind_Storage_Value column.
    /// With any other key, every list column is translated, keyed by search_attrib_name or by
    /// search_attrib_id when the name is empty, and no storage column is added. An empty result is
    /// returned untouched.
    /// </summary>
    public DataSet getFinalQueryDataset(DataTable dtaPage, DataTable dtaPageSrch, string finalQuery, string strChildField, string key)
    {
    HDD = new HDDatabase();
     DataSet ds = HDD.GetDataset(finalQuery);
        if (ds.Tables[0].Rows.Count > 0)
        {
            for (int i = 0; i < dtaPage.Rows.Count; i++)
            {
                string sPage_id = dtaPage.Rows[i]["page_id"].ToString();
                string sAttribid;
                string sBindid;
                DataRow[] drowSrch = null;

                if (key.Trim() == "TREE")
                {
                    drowSrch = dtaPageSrch.Select("page_id='" + sPage_id.Replace("'", "''") + "' and list_flag=1 and control_attrib_id = '" + strChildField.Replace("'", "''") + "'", "search_seq");
                }
                else
                {
                    drowSrch = dtaPageSrch.Select("page_id='" + sPage_id.Replace("'", "''") + "' and list_flag=1 ", "search_seq");
                }

                for (int n = 0; n < drowSrch.Length; n++)
                {
                    sAttribid = drowSrch[n][key.Trim() == "TREE" ? "search_attrib_id" : "search_attrib_name"].ToString();
                    if (sAttribid == "")
                    {
                        sAttribid = drowSrch[n]["search_attrib_id"].ToString();
                    }
                    sBindid = drowSrch[n]["control_bind_id"].ToString();

                    if (sBindid != "")
                    {
                        
                        string column = sAttribid;
                        string BindValue = "";
                        string BindText = "";
                        string BindTable = "";
                        DataRow bindrow=null;

                        if (sBindid != "")
                        {
                            
                                        bindrow = HDD.GetTableRow("select * from sy_bnd where bind_id=" + sBindid.ToString());
                                  
                        }

                        if (bindrow != null)
                        {
                            BindValue = bindrow["bind_value"].ToString();
                            BindText = bindrow["bind_text"].ToString();
                            BindTable = bindrow["bind_table"].ToString();
                            ds = addBindColumn(ds, column);

                            string distinctItemID = "";
                            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                            {
                                distinctItemID = getDistinct(ds.Tables[0], column);
                            }

                            string bindquery = "";

                            DataTable dsbindOption = new DataTable();
                            if (distinctItemID != "")
                            {
                                bindquery = "select " + BindText + "," + BindValue + " from " + BindTable + " where " + BindValue + " in (" + distinctItemID + ")";
                            }
                            else
                            {
                                bindquery = "select " + BindText + "," + BindValue + " from " + BindTable;
                            }

                            dsbindOption = HDD.GetDataTable(bindquery,BindTable);


                            //For TreeView Simple Filter

                            if (key.Trim() == "TREE")
                            {
                                ds.Tables[0].Columns.Add(sAttribid + "Bind_Storage_Value", typeof(String));    
                            }

                            

                            foreach (DataRow row in ds.Tables[0].Rows)
                            {
                                // Uses the same per-row rules as GenerateTree: empty stays empty,
                                // an unknown code becomes "Record Not Found", a known code becomes
                                // its bind text, and a bind text containing "+" reads the unnamed
                                // Column1.
                                if (row[sAttribid].ToString() == "")
                                {
                                    row[sAttribid] = "";
                                }
                                else
                                {
                                    DataRow[] itemrow = dsbindOption.Select(BindValue + "= '" + row[sAttribid].ToString().Replace("'", "''") + "'");
                                    if (itemrow.Length == 0)
                                    {
                                        row[sAttribid] = "Record Not Found";
                                      
                                    }
                                    else
                                    {
                                        for (int j = 0; j < itemrow.Length; j++)
                                        {
                                            if (!BindText.Contains("+"))
                                            {
                                                row[sAttribid] = itemrow[j][BindText].ToString();
                                                if (key.Trim() == "TREE")
                                                {
                                                row[sAttribid + "Bind_Storage_Value"] = itemrow[j][BindValue].ToString(); //For TreeView Simple Filter
                                                }
                                            }
                                            else
                                            {
                                                try
                                                {
                                                   row[sAttribid] = itemrow[j]["Column1"].ToString();
                                                }
                                                catch
                                                {
                                                    row[sAttribid] = "";
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            dsbindOption.Dispose();
                            dsbindOption = null;
                        }
                    }
                }
            }
        }
        return ds;
    }
    /// <summary>
    /// Builds an SQL IN list of the distinct non-empty values of a column, each single-quoted with
    /// inner quotes doubled; for values A, B, A and an empty cell it returns 'A','B'. Duplicates
    /// are found by searching the text built so far, and the trailing comma is removed at the end.
    /// A null table or one with no non-empty values gives an empty string, which the callers treat
    /// as a reason to read the whole bind table.
    /// </summary>
    private string getDistinct(DataTable dt,string field)
    {
        System.Text.StringBuilder itemIds = new System.Text.StringBuilder();
        string retvalue = "";
        try
        {
            if (dt != null)
            {
                foreach (DataRow row in dt.Rows)
                {
                    if (row[field].ToString() != "" && !itemIds.ToString().Contains("'" + row[field].ToString() + "'"))
                    {
                        itemIds.Append("'" + row[field].ToString().Replace( "'", "''") + "',");
                    }
                }
                if (itemIds.ToString() != "")
                {
                    retvalue = itemIds.ToString().Substring(0, itemIds.Length - 1);
                }
            }
        }
        catch (Exception e)
        {
            LogWriter.WriteLog("Error : GetDistinctRecords :" + e.Message);
        }

        return retvalue;
    }
    /// <summary>
    /// Replaces a column with a string column of the same name and position and copies the values
    /// across, so translated text can be written into it whatever the original type. It acts only
    /// when the table has rows and contains the column; otherwise the DataSet is returned
    /// unchanged. AcceptChanges marks the copied values as unchanged.
    /// </summary>
    private DataSet addBindColumn(DataSet ds, String bindcolumn)
    {
        int position = 0;
        if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0 && ds.Tables[0].Columns.Contains(bindcolumn))
        {
            // Columns.Add with only a name creates a string column.
            ds.Tables[0].Columns.Add(bindcolumn + "_temp");
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                ds.Tables[0].Rows[i][bindcolumn + "_temp"] = ds.Tables[0].Rows[i][bindcolumn];
            }
            // The original ordinal is restored after the swap, so column 0, which is used as the
            // node label, stays the first list field.
            position = ds.Tables[0].Columns[bindcolumn].Ordinal;
            ds.Tables[0].Columns.Remove(bindcolumn);
            for (int i = 0; i < ds.Tables[0].Columns.Count; i++)
            {
                if (ds.Tables[0].Columns[i].Caption == bindcolumn + "_temp")
                {
                    ds.Tables[0].Columns[i].Caption = bindcolumn;
                    ds.Tables[0].Columns[i].ColumnName = bindcolumn; 
                    ds.Tables[0].Columns[i].SetOrdinal(position);
                    ds.AcceptChanges();
                }
            }
        }
        return ds;
    }

    /// <summary>
    /// Get inner join query from all inner table(Table added in Add Page Mem)
    /// </summary>
    /// <param name="dtaPage">Help Grid data contains all table name</param>
    /// <param name="dtaPageSrch">Help Grid data contains search condition select columns</param>
    /// <param name="Condstr">Pass Where condition</param>
    /// <param name="sFieldAliases">Help grid column in comma seperated</param>
    /// <param name="iTotalRecord">Return no of total number of records in dataset</param>
    /// <returns> returns the selectquery</returns>
    private string getSelectQuerywithPaging(DataTable dtaPage, DataTable dtaPageSrch, DataTable dtaPageKeys, DataTable dtaPageControls,string strParentField, string strChildField, string Condstr, ref string sFieldAliases, ref string iTotalRecord, bool Recorddetailsavail, ref string currentTotalRecordval, ref Hashtable hsDatatype)
    {
        // Table names and joins come from GetTableNames; when it returns nothing, the method
        // returns an empty string and leaves iTotalRecord at "0".
        GenerateGrid gDisp = new GenerateGrid();
        GridPaging gpobj = new GridPaging();
        string strSelectFields = "";
        string tableName = "";
        iTotalRecord = "0";
        string strKeyFields = "";

        tableName = gDisp.GetTableNames(dtaPage, dtaPageSrch);
        if (tableName != "")
        {
            SecurityFilter SecFilter = new SecurityFilter();
            string sqlSecFilter = SecFilter.QueryForAFAdmin();
            string sqlcusFilter = SecFilter.QueryForCustodianFilter();


            // Combines the administrator security filter with the custodian filter. A custodian
            // filter that starts with "or" is appended as written, any other is joined with and,
            // and the whole is put in parentheses. So filters X and Y give (X and Y), while X and
            // "or Y" give (X or Y).
            if ((sqlcusFilter.Trim() != ""))
            {
                if (!sqlcusFilter.StartsWith("or"))
                {
                    if (sqlSecFilter.Trim() != "")
                    {
                        sqlSecFilter = "(" + sqlSecFilter + " and " + sqlcusFilter + ") ";
                    }
                    else
                    {
                        sqlSecFilter = "(" + sqlcusFilter + ") ";
                    }
                }
                else
                {
                    if (sqlSecFilter.Trim() != "")
                    {
                        sqlSecFilter = "(" + sqlSecFilter + " " + sqlcusFilter + ") ";
                    }
                    else
                    {
                        sqlSecFilter = "(" + sqlcusFilter + ") ";

                    }
                }
            }
            SecFilter = null;
            // The total counts the rows that match Condstr alone, without the security filter.
            // getTotalRecordsToFetch leaves HDD null, and GetSelectPageFields assigns a new one
            // before appendParentAndchildField uses it.
            iTotalRecord = getTotalRecordsToFetch(tableName, Condstr);
            strSelectFields = GetSelectPageFields(dtaPage, dtaPageSrch, dtaPageControls, strChildField, ref sFieldAliases, "CHILD", ref hsDatatype, strParentField);

            strKeyFields = gDisp.GetKeyValues(dtaPage, dtaPageSrch, dtaPageKeys);

            // For a "More.." request, the remaining count drops by one page, from 20 to 12 at 8
            // per page; otherwise it starts at the total. It becomes the inner Top, which, with
            // the reversed inner order the callers add, keeps only the rows not yet shown.
            if (Recorddetailsavail)
            {                
              long currentRecValue = (Convert.ToInt64(currentTotalRecordval));
              currentRecValue = currentRecValue - GlobalValues.intNoOfRecordsPerPage;
              currentTotalRecordval = currentRecValue.ToString();
               
            }
            else
            {
                currentTotalRecordval = iTotalRecord.ToString();
            }

            if (strSelectFields != "")
            {
                if (strKeyFields != "")
                {
                    // keys is the combined key expression from GetKeyValues; without key fields
                    // there is no Top and no keys column.
                    strSelectFields = "select Top " + currentTotalRecordval.ToString() + " " + strKeyFields + " keys,   " + strSelectFields + " from " + tableName;
                }
                else
                {
                    strSelectFields = "select " + strSelectFields + " from " + tableName;
                }

                if (sqlSecFilter != "")
                {
                    // On the p_sy_report page, reports granted to the session's role in
                    // sy_report_acc are also returned, or-ed with the security filter; the role id
                    // has its single quotes doubled.
                    if (dtaPage != null && dtaPage.Rows[0]["page_id"].ToString() == "p_sy_report")
                    {
                        strSelectFields = strSelectFields + " where (" + sqlSecFilter + " or [" + dtaPage.Rows[0]["page_id"].ToString() + "].[af_row_id] in (select report_id from sy_report_acc where role_id = '" + Convert.ToString(System.Web.HttpContext.Current.Session["roleid"]).Replace("'", "''") + "' and [is_accessible]=1 ))";
                    }
                    else
                    {
                        strSelectFields = strSelectFields + " where " + sqlSecFilter;
                    }
                }
                else
                {
                    // where 1=1 lets the tree condition always be appended with and.
                    strSelectFields = strSelectFields + " where 1=1 ";
                }
                if (Condstr != "")
                {
                    strSelectFields = strSelectFields + " and " + Condstr;
                }
            }
        }
        return strSelectFields;
    }

    /// <summary>
    /// Counts the rows in the given tables that match the optional condition and returns the count
    /// as a string. Any error is swallowed and "0" is returned, which the callers treat as no rows:
    /// no "More.." node is added, and with key fields the inner Top 0 returns nothing.
    /// </summary>
    public string getTotalRecordsToFetch(string TableName, string CondStr)
    {
        HDD = new HDDatabase();
        string totRecords = "0";
        try
        {
            string SelQry = "";            
            SelQry = "select count(*) from " + TableName;

            if (CondStr != "")
            {
                SelQry += " Where " + CondStr;
            }

            DataSet dsTotal = HDD.GetDataset(SelQry);
            // HDD is cleared right after the query, so code that runs after this call must assign
            // HDD again before using it.
            HDD = null;            
            if (dsTotal.Tables.Count > 0 && dsTotal.Tables[0].Rows.Count > 0)
            {
                totRecords = dsTotal.Tables[0].Rows[0][0].ToString();
            }
        }
        catch (Exception)
        {
        }

        return totRecords.ToString();
    }
    #endregion

 
}
