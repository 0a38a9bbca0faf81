/*
 * Builds DataSets of page and page-set metadata from the sy_ tables and runs configured page
 * events against them. GetPageSetPageCtrlInfo and GetPageSetPagesSrchInfo add one named table per
 * query, and both gather master-detail keys per page through getPageKeyValues. pageEventHandler
 * loads a page's event rows into a table named after the page id; triggerEvent then walks those
 * rows and resolves each event's value from session or application variables, field placeholders
 * or SQL. Other event types are run as VBScript through MSScriptControl or as a method of a
 * CustomFunctions DLL loaded by reflection. Results go into the caller's hsAssignControls table,
 * and failure text is kept on mstObj and read back through DeleteMessage.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Web;

public class PageInfoLoad
{
    /// <summary>
    /// Shared database helper used by nearly every query in the class; getMasterDetailKey creates
    /// its own instance instead.
    /// </summary>
    HDDatabase HDD = new HDDatabase();
    LoadEditPage LEP = new LoadEditPage();
    /// <summary>
    /// Holds the message text that triggerEvent and executeEvent write when an event fails or
    /// throws; DeleteMessage reads it back.
    /// </summary>
    Master mstObj = new Master();

    public PageInfoLoad()
	{
	}

    /// <summary>
    /// After triggerEvent returns false, this holds either the failing event's description with its
    /// returned value or the text of the exception that stopped it.
    /// </summary>
    public string DeleteMessage
    {
        get
        {
            return mstObj.DeleteMessage;
        }
    }

    /// <summary>
    /// Requires a sy_pgs row for strPgsId and at least one member page, because Rows[0] of both
    /// PageSet and Page is read without a count check. Control events, object attributes, object
    /// notes, related records and actions come from the first page in page_seq order only. Controls
    /// and keys cover every page.
    /// </summary>
    public DataSet GetPageSetPageCtrlInfo(string strPgsId)
    {
        DataSet dsPageSetProps = new DataSet();
        DataTable tPage;
        string PageId = "";
        // Single quotes in the id are doubled so they stay inside the SQL string literal.
        string sql = "select * from sy_pgs where pageset_id='" + strPgsId.Replace("'","''") + "'";
        dsPageSetProps.Tables.Add(HDD.GetDataTable(sql, "PageSet").Copy());

        // The page set's af_row_id, not its pageset_id, is what sy_pgs_mem and sy_pgs_mode
        // reference, so every later page-set query uses this value.
        string PageSetId = dsPageSetProps.Tables["PageSet"].Rows[0]["af_row_id"].ToString();
        string PageAFRowId = PageSetId;
        // Ordering by page_seq makes Rows[0] of the Page table the first page of the set, which
        // the rest of the method treats as the main page.
        sql = "select a.* from sy_pg a,sy_pgs_mem b inner join sy_pgs c on c.af_row_id = b.pageset_id where a.page_id=b.page_id and b.pageset_id ='" + PageSetId + "' order by b.page_seq";
        tPage = HDD.GetDataTable(sql, "Page").Copy();
        dsPageSetProps.Tables.Add(tPage);
        // PageId stays empty when the set has no pages, and the related-records and actions blocks
        // below are then skipped.
        if (tPage != null && tPage.Rows.Count> 0) {
            PageId = tPage.Rows[0]["af_row_id"].ToString(); 
        }

        // Passed by ref into GetCtrlInfo and merged into rather than replaced, because it is not
        // null. Starting with no columns, the first Merge takes its schema from the
        // sy_obj_mas_detail rows.
        DataTable tPageKey = new DataTable("PageKeys");
        dsPageSetProps.Tables.Add(GetCtrlInfo(tPage, ref tPageKey));
        tPageKey.TableName = "PageKeys";
        // The copy is what enters the DataSet, so tPageKey itself stays outside any DataSet.
        dsPageSetProps.Tables.Add(tPageKey.Copy());

        // Control events are read for the first page only, by its af_row_id.
        string getCtrlEvnts = "select * from sy_pg_ctr_evnt where page_id = '" + dsPageSetProps.Tables["Page"].Rows[0]["af_row_id"].ToString() + "'";
        DataTable tCtrlEvnts = HDD.GetDataTable(getCtrlEvnts, "ControlEvents").Copy();
        dsPageSetProps.Tables.Add(tCtrlEvnts);

        // The page row's object_id is the business id of the object; sy_obj_att is joined through
        // sy_obj.af_row_id to list its attributes with the is_primary flag.
        string getObject = "select B.attrib_id,is_primary from sy_obj A, sy_obj_att B where A.af_row_id = B.object_id and A.object_id ='" + dsPageSetProps.Tables["Page"].Rows[0]["object_id"].ToString() + "'";
        DataTable tObjAttrib = HDD.GetDataTable(getObject, "ObjectAttributes").Copy();
        dsPageSetProps.Tables.Add(tObjAttrib);

        getObject = "select * from sy_obj where object_id = '" + dsPageSetProps.Tables["Page"].Rows[0]["object_id"].ToString() + "'";
        DataTable tObjAddOn = HDD.GetDataTable(getObject, "ObjectNotes").Copy();
        dsPageSetProps.Tables.Add(tObjAddOn);

        // Only active related-record definitions are loaded, ordered by seq.
        if (PageId.Trim() != "") {
            getObject = "select * from sy_pg_rel_info where page_id = '" + PageId + "' and active = 1 order by seq";
            DataTable dtaRelatedRecords = HDD.GetDataTable(getObject, "PageRelatedRecords").Copy();
            dsPageSetProps.Tables.Add(dtaRelatedRecords);

            // Returns null when there are no usable 'query' rows, in which case no
            // PageRelatedRecordQueries table is added.
            DataTable dtaQueries = GetRelatedRecordsQueries(dtaRelatedRecords);
            if (dtaQueries != null) {
                dtaQueries.TableName = "PageRelatedRecordQueries";
                dsPageSetProps.Tables.Add(dtaQueries.Copy());
            }
        }
        if (PageId.Trim() != "")
        {
            getObject = "select * from sy_actions where page_id = '" + PageId + "' and active = 1 order by seq";
            // The table name contains a space, so readers must look it up as "Page Actions"
            // exactly.
            dsPageSetProps.Tables.Add(HDD.GetDataTable(getObject, "Page Actions").Copy());
        }

        sql = "select * from sy_pgs_mode where pageset_id = '" + PageAFRowId + "'";
        tPage = HDD.GetDataTable(sql, "PageModes").Copy();
        dsPageSetProps.Tables.Add(tPage);

        // The subquery collects the fields of every mode of this page set in one call.
        sql = "select * from sy_pgs_mode_fields where mode_id in ( select af_row_id from sy_pgs_mode where pageset_id = '" + PageAFRowId + "')";
        tPage = HDD.GetDataTable(sql, "PageModesFields").Copy();
        dsPageSetProps.Tables.Add(tPage);

        return dsPageSetProps;
    }

    /// <summary>
    /// Collects the non-blank value of each related-record row of type 'query' into a quoted list
    /// and fetches af_row_id and report_base_sql for those ids from sy_report_sql. For values "R1",
    /// "" and "R2" the list becomes 'R1','R2'. Returns null when the input is null or empty, when
    /// there are no query rows, when every value is blank, or when a step throws, after logging it.
    /// </summary>
    DataTable GetRelatedRecordsQueries(DataTable dtaPageRelatedInfo)
    {
        DataTable dtaQuery = null;

        try
        {
            if (dtaPageRelatedInfo != null && dtaPageRelatedInfo.Rows.Count > 0)
            {
                DataRow[] drQueries = dtaPageRelatedInfo.Select("type='query'");
                if (drQueries.Length > 0)
                {
                    string queryIDs = "";
                    foreach (DataRow dr in drQueries)
                    {
                        if (dr["value"].ToString().Trim() != "")
                        {
                            queryIDs += "'" + dr["value"].ToString() + "',";
                        }
                    }
                    // The loop leaves a comma after every id, so the last one is cut off;
                    // "'R1','R2'," becomes "'R1','R2'".
                    if (queryIDs.EndsWith(","))
                    {
                        queryIDs = queryIDs.Substring(0, queryIDs.Length - 1);
                    }

                    // When every query row had a blank value the list is empty, no query runs and
                    // null is returned.
                    if (queryIDs.Trim() != "")
                    {
                        string sql = "select af_row_id,report_base_sql from sy_report_sql where af_row_id in (" + queryIDs + ")";
                        // The fetched table has no fixed name; the caller renames it
                        // PageRelatedRecordQueries.
                        dtaQuery = HDD.GetDataTable(sql).Copy();
                    }
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : GetRelatedRecordsQueries: " + ex.Message);
        }
        return dtaQuery;
    }

    /// <summary>
    /// Needs dtaPage with at least one row. Controls of the first page are loaded, those of each
    /// further page are merged in, and the result is renamed PageCtrl and returned as a copy. For
    /// every page, getPageKeyValues adds that page's master-detail keys to dtPageKey, stamped with
    /// the page's af_row_id.
    /// </summary>
    DataTable GetCtrlInfo(DataTable dtaPage, ref DataTable dtPageKey)
    {
        DataTable dtaPageCtrl=new DataTable();
        string sql = "";
        DataTable dtTemp = new DataTable();

        string PageAF_ROW_ID = dtaPage.Rows[0]["af_row_id"].ToString();
        sql = "select * from sy_pg_ctr where page_id='" + PageAF_ROW_ID + "' order by control_seq";
        dtaPageCtrl = HDD.GetDataTable(sql);
        
        getPageKeyValues(ref dtPageKey, PageAF_ROW_ID, dtaPage.Rows[0]["page_table_name"].ToString());
        // Starts at 1 because row 0 was handled above; rows are merged page by page, so controls
        // end up in page order and then in control_seq order.
        for (int i = 1; i < dtaPage.Rows.Count; i++)
        {
            PageAF_ROW_ID = dtaPage.Rows[i]["af_row_id"].ToString();
            getPageKeyValues(ref dtPageKey, PageAF_ROW_ID, dtaPage.Rows[i]["page_table_name"].ToString());
            sql = "select * from sy_pg_ctr where page_id='" + PageAF_ROW_ID + "' order by control_seq";
            dtTemp=HDD.GetDataTable(sql);
            dtaPageCtrl.Merge(dtTemp);
        }
        dtaPageCtrl.TableName = "PageCtrl";
        return dtaPageCtrl.Copy();
    }

    /// <summary>
    /// Builds an empty PageKeys table with text columns page_id, page_key and page_key_seq; returns
    /// null and logs if creating it throws.
    /// </summary>
    private DataTable getPageKeyTable()
    {
        DataTable dtaPageKeys = null;
        try
        {
            DataColumn dc1 = new DataColumn("page_id");
            DataColumn dc2 = new DataColumn("page_key");
            DataColumn dc3 = new DataColumn("page_key_seq");
            dtaPageKeys = new DataTable("PageKeys");
            dtaPageKeys.Columns.Add(dc1);
            dtaPageKeys.Columns.Add(dc2);
            dtaPageKeys.Columns.Add(dc3);
        }
        catch (Exception ex)
        {
            dtaPageKeys = null;
            LogWriter.WriteLog("getPageKeyTable : Error : " + ex.Message);
        }
        return dtaPageKeys;
    }

    /// <summary>
    /// Looks up the sy_obj af_row_id whose object_table equals TableName, then returns all
    /// sy_obj_mas_detail rows for that object as a copy. When no object matches, sObjId comes from
    /// GetColumnValue and the second query runs with it as is.
    /// </summary>
    public DataTable getMasterDetailKey(string TableName)
    {
        string objSql = "Select af_row_id from sy_obj where object_table = '" + (TableName == null ? null : TableName.Replace("'", "''")) + "'";
        HDDatabase hdd = new HDDatabase();
        string sObjId = hdd.GetColumnValue(objSql);
        objSql = "Select * from sy_obj_mas_detail where object_id = '" + sObjId + "'";
        return hdd.GetDataTable(objSql).Copy();
    }

    /// <summary>
    /// Overwrites the af_row_id column of every row with the given id, so keys merged from several
    /// pages can be told apart by page. The table must have an af_row_id column, or the assignment
    /// throws.
    /// </summary>
    private void updateAF_ROW_KEY(ref DataTable dtPageKey, string AF_ROW_ID)
    {
        foreach (DataRow dr in dtPageKey.Rows)
        {
            dr["af_row_id"] = AF_ROW_ID;
        }
    }

    /// <summary>
    /// dtPageKey is passed by ref because a null table is replaced by this page's key table;
    /// otherwise the keys are merged in. Any error is logged and leaves dtPageKey as it was.
    /// </summary>
    private void getPageKeyValues(ref DataTable dtPageKey, string AF_ROW_ID, string Table_Name)
    {
        try
        {
            DataTable dtaKeys = getMasterDetailKey(Table_Name);
            // Stamping is skipped for an empty result, but the empty table is still merged, which
            // carries its columns into dtPageKey.
            if (dtaKeys.Rows.Count > 0) {
                updateAF_ROW_KEY(ref dtaKeys, AF_ROW_ID);
            }
            if (dtPageKey == null)
                dtPageKey = dtaKeys;
            else
                dtPageKey.Merge(dtaKeys);
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("getPageKeyValues : Error : " + ex.Message);
        }
    }

    /// <summary>
    /// Returns a DataSet holding only the PageSet table when strPgsId matches no page set.
    /// Otherwise it adds Page, PageSrch, one control table per page named by that page's af_row_id,
    /// a merged "Page Controls" table, PageKeys, "Page Actions" for the first page, PageModes and
    /// PageModesFields.
    /// </summary>
    public DataSet GetPageSetPagesSrchInfo(string strPgsId)
    {
        DataSet dsPageSetProps = new DataSet();
        DataTable tPage;
        string PageId = "";
        string PageAFRowId = "";
        // Quotes are doubled once here, and the escaped id is used in the query that follows.
        strPgsId = strPgsId.Replace("'", "''");
        string sql = "select * from sy_pgs where pageset_id='" + strPgsId + "'";
        dsPageSetProps.Tables.Add(HDD.GetDataTable(sql, "PageSet").Copy());
        if (dsPageSetProps.Tables.Count != 0 && dsPageSetProps.Tables["PageSet"].Rows.Count!=0)
        {
            // PageId first holds the page set's af_row_id; inside the page loop it is reused for
            // each page's af_row_id.
            PageId = dsPageSetProps.Tables["PageSet"].Rows[0]["af_row_id"].ToString();
            string PageSetId = PageId;
            sql = "select a.* from sy_pg a,sy_pgs_mem b where a.page_id=b.page_id and b.pageset_id ='" + PageId + "' order by b.page_seq";
            tPage = HDD.GetDataTable(sql, "Page").Copy();
            dsPageSetProps.Tables.Add(tPage);
            if (tPage != null && tPage.Rows.Count > 0)
            {
                PageAFRowId = tPage.Rows[0]["af_row_id"].ToString();
            }
            DataTable tPageKeys = null;
            // Pairs each search attribute of this page set with the page control bound to the same
            // attribute, limited to pages that belong to the set.
            sql = "select * from sy_pgs_srh a, sy_pg_ctr b inner join sy_pg c on c.af_row_id = b.page_id where a.page_id=c.page_id and a.search_attrib_id= b.control_attrib_id and a.page_id in (select page_id from sy_pgs_mem where pageset_id='" + PageId + "') and a.pageset_id = '" + PageId + "'";
            dsPageSetProps.Tables.Add(HDD.GetDataTable(sql, "PageSrch").Copy());

            foreach (DataRow dr in tPage.Rows)
            {
                PageId = dr["af_row_id"].ToString();
                sql = "select * from sy_pg_ctr where page_id='" + PageId + "'";
                DataTable dtTable = null;
                dtTable = HDD.GetDataTable(sql, PageId);
                // The copy is added under the page's af_row_id. Renaming dtTable afterwards does
                // not touch that copy, so for pages P1 and P2 the DataSet ends with tables "P1",
                // "P2" and "Page Controls" holding the controls of both.
                dsPageSetProps.Tables.Add(dtTable.Copy());
                dtTable.TableName = "Page Controls";
                if (dsPageSetProps.Tables.Contains("Page Controls"))
                    dsPageSetProps.Tables["Page Controls"].Merge(dtTable);
                else
                    dsPageSetProps.Tables.Add(dtTable.Copy());
                // Keys are stamped with the page's af_row_id; tPageKeys starts as null, so the
                // first page's key table is adopted and later pages are merged into it.
                getPageKeyValues(ref tPageKeys, PageId, dr["page_table_name"].ToString());
            }
            // tPageKeys is non-null only after getPageKeyValues has succeeded for at least one
            // page, so the set needs member pages at this point.
            tPageKeys.TableName = "PageKeys";
            dsPageSetProps.Tables.Add(tPageKeys);
            if (PageAFRowId.Trim() != "")
            {
                sql = "select * from sy_actions where page_id = '" + PageAFRowId + "' and active = 1 order by seq";
                dsPageSetProps.Tables.Add(HDD.GetDataTable(sql, "Page Actions").Copy());
            }
            // Modes are keyed by the page set's af_row_id, kept in PageSetId because PageId was
            // reused in the loop.
            sql = "select * from sy_pgs_mode where pageset_id = '" + PageSetId + "'";
            tPage = HDD.GetDataTable(sql, "PageModes").Copy();
            dsPageSetProps.Tables.Add(tPage);

            sql = "select * from sy_pgs_mode_fields where mode_id in ( select af_row_id from sy_pgs_mode where pageset_id = '" + PageSetId + "')";
            tPage = HDD.GetDataTable(sql, "PageModesFields").Copy();
            dsPageSetProps.Tables.Add(tPage);
        }

        return dsPageSetProps;
    }

    /// <summary>
    /// Any exception from loading is logged, and the DataSet is then returned with whatever it
    /// holds, possibly no tables. The result is meant to be passed to triggerEvent as dsPageEvents.
    /// </summary>
    public DataSet pageEventHandler(string Page_Id)
    {
        DataSet dsPageEvents=new DataSet();
        try
        {
            getEventsForPage(Page_Id, dsPageEvents);
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog(ex.Message);
        }
        return dsPageEvents;
    }

    /// <summary>
    /// Translates the page's page_id into its af_row_id, then loads its non-blank sy_pg_evnt rows
    /// into a table named with the page_id passed in. triggerEvent later uses that table name to
    /// pick the matching page data table from PageInfo.
    /// </summary>
    private void getEventsForPage(string Page_Id,DataSet dsPageEvents) {
        string sql = "select af_row_id from sy_pg where page_id='" + Page_Id.Replace("'", "''") + "'";
        string PageAFRowId = HDD.GetColumnValue(sql);
        sql = "select * from sy_pg_evnt where page_id='" + PageAFRowId + "' and page_event <> ''";
        DataTable tPageEvents = HDD.GetDataTable(sql, Page_Id).Copy();
        if (tPageEvents != null)
        {
            dsPageEvents.Tables.Add(tPageEvents);
        }
    }

    // get the value of Fieldname in a data table specified by Tablename
    // for a Row where the value of whereFieldname is Value
    private String getColumnValue(ref DataSet dsDataSet, string Tablename, string whereFieldname, string Value, string Fieldname)
    {
        // Only the first matching row is used; the result is "" when the table is missing, when no
        // row matches or when the filter throws, and failures are logged.
        string strVal = "";
        try
        {
            if (dsDataSet.Tables.Contains(Tablename))
            {
                DataRow[] dr = (dsDataSet.Tables[Tablename].Select(whereFieldname + "='" + Value + "'"));
                if (dr.Length > 0)
                {
                    strVal = dr[0][Fieldname].ToString();
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("getColumnValue : Error :" + ex.Message);
        }
        return strVal;
    }

    /// <summary>
    /// Takes a control id of the form "[x].[y]" and keeps the text after "].[" without the closing
    /// bracket: for "[obj].[fld]" the start is 4+3=7 and the length is 11-(5+3)=3, giving "fld".
    /// That id's read_only value is found in the PageCtrl table and parsed as a bool. Blank,
    /// missing or unparsable values, such as "1", give false, and errors are logged.
    /// </summary>
    private bool checkForReadOnlyControl(ref DataSet PageInfo, string Control_Id)
    {
        bool read_only=false;
        try
        {
            string sCtrlAttID = Control_Id.Substring(Control_Id.IndexOf("].[") + 3, Control_Id.Length - (Control_Id.IndexOf(".") + 3));
            string sReadOnlyVal=getColumnValue(ref PageInfo,"PageCtrl","control_attrib_id",sCtrlAttID,"read_only");
            if (sReadOnlyVal != "") {
                read_only = System.Boolean.Parse(sReadOnlyVal);
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog(ex.Message);
        }
        return read_only;
    }

    /// <summary>
    /// Runs every event row in dsPageEvents whose page_event matches sPageEvent, ignoring case, in
    /// event_sequence order when that column exists. "av" rows resolve a value directly, and every
    /// other type goes through invokeEvent. Results of "a" and "av" rows are stored in
    /// hsAssignControls under event_ass_cont. A "v" row whose result converts to false stops
    /// processing and returns false. An exception is logged, copied to DeleteMessage and also
    /// returns false; otherwise true is returned.
    /// </summary>
    public bool triggerEvent(DataSet dsPageEvents, string sPageEvent, ref Hashtable hsAssignControls, ref DataSet PageInfo,System.Web.UI.HtmlControls.HtmlForm frmObj)
    {
        bool returnStatus = true;
        
        string FunctionName;
        try
        {
            FunctionName = "";
            foreach (DataTable tbl in dsPageEvents.Tables)
            {
                DataRow[] drEvents;
                if (tbl.Columns.Contains("event_sequence"))
                {
                    drEvents = tbl.Select("","event_sequence asc");
                }
                else
                {
                    drEvents = tbl.Select();
                }
                foreach (DataRow drPageEvts in drEvents)
                {
                    if (drPageEvts["page_event"].ToString().ToLower() == sPageEvent.ToLower() )
                    {
                        // A "pl" event always runs when there is no form, on transdoc.aspx, or on
                        // the first load. On a postback it runs only when its associated control
                        // is read-only. frmObj is tested for null before frmObj.Page is read.
                        if (!sPageEvent.ToLower().ToString().Equals("pl") || frmObj==null || System.Web.HttpContext.Current.Request.Url.AbsoluteUri.ToLower().Contains("transdoc.aspx")
                            || !frmObj.Page.IsPostBack ||  checkForReadOnlyControl(ref PageInfo, drPageEvts["event_ass_cont"].ToString()) )
                        {
                            // The events table is named with the page id given to
                            // pageEventHandler, which selects the same-named page data table
                            // passed to invokeEvent.
                            string Page_Id = tbl.TableName;
                            object OutPut = null;

                            string valString = "";
                            // An "av" value takes one of three forms: "{!name}" for a stored
                            // system variable, "{@name}" for an application variable, or
                            // "[object.field]" for a field of the page data.
                            if (drPageEvts["event_type"].ToString() == "av")
                            {
                                valString = drPageEvts["event_function"].ToString();
                                string evString = drPageEvts["event_function"].ToString();
                                // Removes the "{!" prefix and "}" suffix, so "{!Total}" becomes
                                // the sy_var name "Total".
                                if (valString.StartsWith("{!") && valString.EndsWith("}"))
                                {
                                    evString = evString.Remove(evString.Length - 1, 1);
                                    evString = evString.Remove(0, 2);
                                    string varVal = HDD.GetColumnValue("Select sy_var_value from sy_var where sy_var_name = '" + evString + "'");
                                    // A stored value containing "[" is treated as a SQL statement
                                    // with an "[object.field]" placeholder. In "select x from t
                                    // where id=[ord.cust]" the object id is "ord", taken up to the
                                    // first "." after "[", and the field is "cust", taken up to
                                    // the next "]".
                                    if (varVal.Contains("["))
                                    {
                                        
                                        string object_Id = varVal.Substring(varVal.IndexOf("[") + 1, varVal.IndexOf(".", varVal.IndexOf("[") + 1) - (varVal.IndexOf("[") + 1));

                                        string t_Name = "Select object_table from sy_obj where object_id='" + object_Id + "'";
                                        string tabl_Name = HDD.GetColumnValue(t_Name);

                                        string pg_Id = "select page_id from sy_pg where object_id='" + object_Id + "'";
                                        string page_Id = HDD.GetColumnValue(pg_Id);

                                        string MRDS = "Select multiple_recs_page from sy_pg where page_id = '" + page_Id + "'";
                                        string MRD = HDD.GetColumnValue(MRDS);
                                        // multiple_recs_page is read as text; empty means false,
                                        // and any other value must be text Convert.ToBoolean
                                        // accepts, such as "True" or "False".
                                        bool Multiple_Recs = System.Convert.ToBoolean(MRD == "" ? "false" : MRD);

                                        int start = varVal.IndexOf("[")+1;
                                        start = varVal.IndexOf(".", start) + 1;
                                        int end = varVal.Length-1;
                                        end = varVal.IndexOf("]", start);
                                        string fldName = varVal.Substring(start, end-start);
                                        evString = tabl_Name + "." + fldName;
                                        // For a multi-record page, the placeholder is replaced
                                        // with each row's field value, with quotes doubled, and
                                        // the SQL runs once per row. Results are added as
                                        // "control_0", "control_1" and so on. Hashtable.Add throws
                                        // if such a key already exists, and that throw ends in the
                                        // catch below. OutPut stays null here, and that null is
                                        // then stored under the bare control name.
                                        if (Multiple_Recs)
                                        {
                                            string assign_Cont = drPageEvts["event_ass_cont"].ToString();
                                            for (int i = 0; i < (PageInfo.Tables[page_Id].Rows.Count); i++)
                                            {
                                                string temp = HDD.GetColumnValue(varVal.Replace("[" + object_Id + "." + fldName + "]", PageInfo.Tables[page_Id].Rows[i][fldName].ToString().Replace("'", "''")));
                                                hsAssignControls.Add(assign_Cont + "_" + i.ToString(), temp);
                                            }
                                        }
                                        else
                                        {
                                            // A single-record page uses only the first row of its
                                            // data table; the value is both added under the
                                            // control name and returned as OutPut, which the
                                            // assignment step below stores again under the same
                                            // key.
                                            string cont_Name = drPageEvts["event_ass_cont"].ToString();
                                            string val = HDD.GetColumnValue(varVal.Replace("[" + object_Id + "." + fldName + "]", PageInfo.Tables[page_Id].Rows[0][fldName].ToString().Replace("'", "''")));
                                            hsAssignControls.Add(cont_Name, val);
                                            OutPut = val;
                                        }
                                    }
                                    else
                                    {
                                        // Without "[", the original "{!name}" text is looked up in
                                        // the session SysVar table, which must be present; OutPut
                                        // stays null when the key is absent.
                                        Hashtable passedVal = (Hashtable)HttpContext.Current.Session["SysVar"];
                                        if (passedVal.Contains(valString))
                                        {
                                            OutPut = passedVal[valString];
                                        }
                                    }
                                }
                                else if (valString.StartsWith("{@") && valString.EndsWith("}"))
                                {
                                    // Application variables are loaded into a fresh table on each
                                    // such event, and only the full "{@name}" text is looked up.
                                    security sc = new security();
                                    Hashtable sy_var = new Hashtable();
                                    sc.loadAppVariables(ref sy_var);
                                    sc = null;
                                    if (sy_var.Contains(valString))
                                    {
                                        OutPut = sy_var[valString];
                                    }
                                }
                                else if(valString.StartsWith("[") && valString.EndsWith("]"))
                                {
                                    
                                    // For "[ord.qty]" the object id is "ord" and the field "qty".
                                    // The page is looked up as "p_ord", following the page id
                                    // convention used here, and the field becomes
                                    // "<object_table>.qty" for the SysVar lookup.
                                    string object_Id = valString.Substring(valString.IndexOf("[") + 1, valString.IndexOf(".") - (valString.IndexOf("[") + 1));

                                    string t_Name = "Select object_table from sy_obj where object_id='" + object_Id + "'";
                                    string tabl_Name = HDD.GetColumnValue(t_Name);

                                    string MRDS = "Select multiple_recs_page from sy_pg where page_id = 'p_" + object_Id + "'";
                                    string MRD = HDD.GetColumnValue(MRDS);
                                    bool Multiple_Recs = System.Convert.ToBoolean(MRD == "" ? "false" : MRD);

                                    string fldName = valString.Substring(valString.IndexOf(".") + 1, valString.Length - 1 - (valString.IndexOf(".") + 1));
                                    valString = tabl_Name + "." + fldName;
                                    // On a multi-record page each row's value of the field is
                                    // added as "control_i" from PageInfo.Tables["p_" + object id].
                                    // Otherwise the session SysVar value is used, or "" when the
                                    // key is absent.
                                    if (Multiple_Recs)
                                    {
                                        string assign_Cont = drPageEvts["event_ass_cont"].ToString();
                                        for (int i = 0; i < (PageInfo.Tables["p_" + object_Id].Rows.Count); i++)
                                        {
                                            hsAssignControls.Add(assign_Cont + "_" + i.ToString(), PageInfo.Tables["p_" + object_Id].Rows[i][fldName].ToString());
                                        }
                                    }
                                    else
                                    {
                                        Hashtable passedVal = (Hashtable)HttpContext.Current.Session["SysVar"];
                                        if (passedVal.Contains(valString))
                                        {
                                            OutPut = passedVal[valString].ToString();
                                        }
                                        else
                                        {
                                            OutPut = "";
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // PageInfo.Tables[Page_Id] is the page data table whose name
                                // matches the events table.
                                OutPut = invokeEvent(drPageEvts["event_function"].ToString(), PageInfo.Tables[Page_Id], ref FunctionName, drPageEvts["event_type"].ToString(), ref hsAssignControls, drPageEvts);
                            }

                            // "a" and "av" results are stored the same way: added when the control
                            // key is new, otherwise overwritten.
                            if (drPageEvts["event_type"].ToString() == "a")
                            {
                                string sControltoAssign = drPageEvts["event_ass_cont"].ToString();
                                if (!hsAssignControls.Contains(sControltoAssign))
                                {
                                    hsAssignControls.Add(sControltoAssign, OutPut);
                                }
                                else
                                {
                                    hsAssignControls[sControltoAssign] = OutPut;
                                }
                            }
                            else if (drPageEvts["event_type"].ToString() == "av")
                            {
                                string sControltoAssign = drPageEvts["event_ass_cont"].ToString();
                                if (!hsAssignControls.Contains(sControltoAssign))
                                {
                                    hsAssignControls.Add(sControltoAssign, OutPut);
                                }
                                else
                                {
                                    hsAssignControls[sControltoAssign] = OutPut;
                                }
                            }
                            else if (drPageEvts["event_type"].ToString() == "v")
                            {
                                // A null result leaves the status unchanged. Otherwise it must
                                // convert to bool, and a failed conversion throws into the catch.
                                // On false, "<FunctionName> returned False" goes to DeleteMessage
                                // only if no message is there yet, and the remaining events are
                                // skipped.
                                if (OutPut != null)
                                {
                                    returnStatus = System.Convert.ToBoolean(OutPut);
                                    if (!returnStatus)
                                    {
                                        if (OutPut.ToString() != "")
                                        {
                                            FunctionName = FunctionName + " returned " + OutPut.ToString();
                                            if (mstObj.DeleteMessage == "") {
                                                mstObj.DeleteMessage = FunctionName;
                                            }
                                        }
                                        return returnStatus;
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
            LogWriter.WriteLog("triggerEvent : Error : " + ex.Message);
            mstObj.DeleteMessage = ex.Message;
            returnStatus = false;
        }
        return returnStatus;        
    }

    /// <summary>
    /// "ad" events map the page event code to a name: PL to LOAD, PS to INSERT, PU to UPDATE, PAS
    /// to AFTER_INSERT and PAU to AFTER_UPDATE, with anything else giving "". They then call a
    /// method from a CustomFunctions DLL. All other types are resolved by getEvent and run by
    /// executeEvent.
    /// </summary>
    private object invokeEvent(string EventFunction, DataTable PageInfo, ref string FunctionName, string Event_Type, ref Hashtable hsAssignControls,DataRow drEventInfo)
    {
        DataRow[] Parameter = null;
        DataTable Params = null;
        
        object val=null;
        
        if (Event_Type == "ad")
        {
            string eventPage="";
            switch (drEventInfo["page_event"].ToString().ToUpper()) { 
                case "PL": 
                    eventPage = "LOAD";
                    break;
                case "PS":
                    eventPage = "INSERT";
                    break;
                case "PU":
                    eventPage = "UPDATE";
                    break;
                case "PAS":
                    eventPage = "AFTER_INSERT";
                    break;
                case "PAU":
                    eventPage = "AFTER_UPDATE";
                    break;
            }
            // For "ad" events, event_function holds the af_row_id of the sy_page_events_advanced
            // row naming the DLL, namespace, class and function.
            DataRow drEvent = HDD.GetTableRow("select * from sy_page_events_advanced where af_row_id = '" + drEventInfo["event_function"].ToString() + "'");
            // With dll_name "Calc", namespace "NS" and class "Cls", the DLL path is the
            // CustomFunctions folder under the current request's directory plus "Calc.dll", and
            // the type is "NS.Cls".
            val = runMethod(HttpContext.Current.Server.MapPath(".") + "\\CustomFunctions\\" + drEvent["dll_name"].ToString().Trim() + ".dll", drEvent["namespace"].ToString().Trim() + "." + drEvent["class"].ToString().Trim(), drEvent["function_name"].ToString().Trim(), eventPage, PageInfo);
            drEvent = null;
        }
        else
            val = executeEvent(getEvent(EventFunction, ref FunctionName, ref Parameter, ref Params), ref Parameter, ref Params, PageInfo, ref FunctionName, Event_Type, ref hsAssignControls, drEventInfo);

        return val;
    }

    /// <summary>
    /// Looks up the registered function by id and sets sFunctionName to "'&lt;fr_name&gt;'
    /// (&lt;fr_selected_fnExp&gt;)", for example "'Check qty' (chkQty)". It loads the parameter
    /// rows keyed by the register row's af_row_id into Params and returns the my_function row whose
    /// fn_name equals fr_selected_fnExp.
    /// </summary>
    private DataRow getEvent(string EventFunction, ref string sFunctionName, ref DataRow[] Parameters, ref DataTable Params)
    {
        string sql;
        sql = "select fr_name from my_function_register where id='" + EventFunction + "'";
        sFunctionName = HDD.GetColumnValue(sql);
        sql = "select fr_selected_fnExp from my_function_register where id='" + EventFunction + "'";
        string sFnName = HDD.GetColumnValue(sql);
        sFunctionName = "'"+ sFunctionName +"' ("+sFnName+")";
        string AFRowId = HDD.GetColumnValue("select af_row_id from my_function_register where id='" + EventFunction + "'");
        sql = "select * from my_fn_register_child where id='" + AFRowId + "'";
        HDD.GetDataTable(sql).Select();
        sql = "select * from my_fn_register_child where id ='" + AFRowId + "'";
        Params = HDD.GetDataTable(sql);
        sql = "select * from my_function where fn_name='" + sFnName + "'";
        return HDD.GetTableRow(sql);
    }

    /// <summary>
    /// Prepares fn_code for evaluation using the sy_pg row of the page named by PageInfo.TableName,
    /// which must exist. On a multi-record page it evaluates the code once per data row with
    /// "[objId.column]" placeholders filled, storing results as "control_i", and returns fn_code
    /// unchanged. Otherwise it fills placeholders from session SysVar keys. Errors are logged, and
    /// the text built so far is returned.
    /// </summary>
    private string getExpression(ref DataRow dr, DataRow drEventInfo,ref Hashtable hsAssignControl,ref DataTable PageInfo) {
        string sExp="";
        try {
            sExp = dr["fn_code"].ToString();
            string PageSql = "Select * from sy_pg where page_id='" + PageInfo.TableName + "'";
            DataRow PgDR = HDD.GetTableRow(PageSql);
            string sMRD = PgDR["multiple_recs_page"].ToString();
            bool MultiRecs = System.Convert.ToBoolean(sMRD == "" ? "false" : sMRD);
            string tableName = PgDR["page_table_name"].ToString();
            string objId = PgDR["object_id"].ToString();
            if (MultiRecs)
            {
                MSScriptControl.ScriptControl SCControl = new MSScriptControl.ScriptControlClass();
                SCControl.Language = "vbscript";
                string contToAssign = drEventInfo["event_ass_cont"].ToString();
                for (int i = 0; i < (PageInfo.Rows.Count); i++)
                {
                    string tempExp = sExp;
                    // Only columns whose "[objId.column]" placeholder actually occurs are
                    // replaced, each with that row's value in literal form.
                    DataRow drCur = PageInfo.Rows[i];
                    foreach (DataColumn dc in PageInfo.Columns)
                    {
                        string fieldVal = "[" + objId + "." + dc.ColumnName + "]";
                        if (tempExp.IndexOf(fieldVal) != -1)
                        {
                            tempExp = replaceScriptPlaceholder(tempExp, fieldVal, drCur[dc.ColumnName].ToString());
                        }
                    }
                    object value = SCControl.Eval(tempExp);
                    if (!hsAssignControl.Contains(contToAssign + "_" + i.ToString()))
                    {
                        hsAssignControl.Add(contToAssign + "_" + i.ToString(), value);
                    }
                    else
                    {
                        hsAssignControl[contToAssign + "_" + i.ToString()] = value;
                    }
                }
            }
            else
            {
                Hashtable svar = (Hashtable)HttpContext.Current.Session["SysVar"];

                if (svar != null)
                {
                    foreach (string item in svar.Keys)
                    {
                        // A SysVar key "orders.qty" on a page with table "orders" and object id
                        // "ord" becomes the placeholder "[ord.qty]", which is then replaced by the
                        // variable's value.
                        if (item.Contains("."))
                        {
                            string itemVal = "[" + item.Replace(tableName, objId) + "]";
                            if (sExp.IndexOf(itemVal) != -1)
                            {
                                sExp = replaceScriptPlaceholder(sExp, itemVal, svar[item].ToString());
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex) {
            LogWriter.WriteLog("getExpression : error : " + ex.Message);
        }
        return sExp;
    }

    // replaces every occurrence of placeholder in a vbscript expression by value,
    // written as literal data for the position where the placeholder stands
    private static string replaceScriptPlaceholder(string expression, string placeholder, string value)
    {
        StringBuilder sb = new StringBuilder();
        int last = 0;
        // The search is ordinal and resumes after each placeholder in the original text, so
        // inserted values are never searched again. Each occurrence is formatted on its own,
        // depending on where it stands.
        int pos = expression.IndexOf(placeholder, StringComparison.Ordinal);
        while (pos != -1)
        {
            sb.Append(expression, last, pos - last);
            sb.Append(toScriptLiteral(expression, pos, value));
            last = pos + placeholder.Length;
            pos = expression.IndexOf(placeholder, last, StringComparison.Ordinal);
        }
        sb.Append(expression, last, expression.Length - last);
        return sb.ToString();
    }

    /// <summary>
    /// Counts double quotes before the position; an odd count means the placeholder sits inside a
    /// VBScript string. A doubled quote "" toggles twice, so escaped quotes keep the count right.
    /// Inside a string the value is returned with its quotes doubled. Outside, a number parsed with
    /// the invariant culture, or a bool text, is returned bare unless it contains a listed
    /// character. Anything else is wrapped in quotes: 12.5 stays 12.5, while 1,000 becomes "1,000".
    /// </summary>
    private static string toScriptLiteral(string expression, int position, string value)
    {
        bool inString = false;
        for (int k = 0; k < position; k++)
        {
            if (expression[k] == '"') inString = !inString;
        }
        string escaped = (value ?? "").Replace("\"", "\"\"");
        if (inString) return escaped;
        double number;
        bool flag;
        if (value != null && (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number) || bool.TryParse(value, out flag))
            && value.IndexOfAny(new char[] { ':', '\'', '(', ')', '"', '\r', '\n' }) == -1)
        {
            return value;
        }
        return "\"" + escaped + "\"";
    }

    /// <summary>
    /// Runs a my_function row as VBScript and returns null when dr is null. An expression is
    /// evaluated as prepared by getExpression. Function code is added to the script control and
    /// every procedure in it is run, so the last procedure's result is returned. On any exception,
    /// the error is logged, DeleteMessage gets "&lt;FunctionName&gt; terminated execution with the
    /// error : &lt;message&gt;", and false is returned.
    /// </summary>
    private object executeEvent(DataRow dr, ref DataRow[] Parameters, ref DataTable dtParams, DataTable PageInfo, ref string FunctionName, string Event_Type, ref Hashtable hsAssignControls,DataRow drEventInfo)
    {
        object result=null ;
        try
        {
            // FunctionName grows into text such as "The Event 'Check' (chk) with parameter(s) : 5,
            // {!x}", which triggerEvent uses in its failure message.
            FunctionName = "The Event " + FunctionName;
            if (dr != null)
            {
                MSScriptControl.ScriptControl sc = new MSScriptControl.ScriptControlClass();
                sc.Language = "vbscript";
                if (dr["fn_type"].ToString().ToLower() == "expression")
                {
                    string sExp = getExpression(ref dr,drEventInfo,ref hsAssignControls,ref PageInfo);
                    result = sc.Eval(sExp);
                }
                else   // fn_type is not expression it should be function
                {
                    string fntext = dr["fn_code"].ToString();
                    sc.AddCode(fntext);                   // inserting the fn code
                    foreach (MSScriptControl.Procedure p in sc.Procedures)
                    {
                        string sFnName = p.Name;
                        object[] evntpara = new object[p.NumArgs];
                        if (p.NumArgs > 0)
                        {
                            FunctionName = FunctionName + " with parameter(s) :";
                            // Parameter names are read from the text between "(" and ")" after
                            // "function <name>", so a procedure that takes arguments has to be
                            // declared with the Function keyword for this search to find it.
                            int start = fntext.IndexOf("(", fntext.ToLower().IndexOf("function " + sFnName.ToLower())) + 1;
                            int end = fntext.IndexOf(")", start);
                            // "Function chk(qty, limit)" gives the names "qty" and " limit"; each
                            // is trimmed before it is matched against param_name.
                            string[] fnParam = fntext.Substring(start, end - start).Split(',');
                            for (int i = 0; i < fnParam.Length; i++)
                            {
                                DataRow[] pRow = dtParams.Select("param_name='" + fnParam[i].Trim() + "'");
                                if (pRow.Length > 0)
                                {
                                    string pVal = pRow[0]["param_value"].ToString();
                                    FunctionName = FunctionName + " " + pVal + ",";
                                    if (pVal.StartsWith("{!") && pVal.EndsWith("}"))
                                    {
                                        Hashtable sysVars = (Hashtable)HttpContext.Current.Session["SysVar"];
                                        // If the session has no SysVar table, this argument stays
                                        // null.
                                        if (sysVars != null)
                                        {
                                            if (sysVars.Contains(pVal))
                                            {
                                                evntpara[i] = sysVars[pVal].ToString();
                                            }
                                            else
                                            {
                                                evntpara[i] = "";
                                            }
                                        }
                                    }
                                    else if (pVal.StartsWith("{@") && pVal.EndsWith("}"))
                                    {
                                        security scD = new security();
                                        Hashtable applVars = new Hashtable();
                                        scD.loadAppVariables(ref applVars);
                                        scD = null;
                                        if (applVars != null)
                                        {
                                            if (applVars.Contains(pVal))
                                            {
                                                evntpara[i] = applVars[pVal].ToString();
                                            }
                                            else
                                            {
                                                evntpara[i] = "";
                                            }
                                        }
                                    }
                                    else if (pVal.StartsWith("[") && pVal.EndsWith("]") && pVal.Contains("."))
                                    {
                                        // For "[ord.qty]" the object id is "ord"; pVal becomes
                                        // "<object_table>.qty", and the field name "qty" is taken
                                        // from after its ".".
                                        string pageAFRId = pVal.Substring(pVal.IndexOf("[") + 1, pVal.IndexOf(".") - (pVal.IndexOf("[") + 1));
                                        string tabsql = "Select object_table from sy_obj where object_id='" + pageAFRId + "'";
                                        string tabl = HDD.GetColumnValue(tabsql);
                                        string MRDS = "Select multiple_recs_page from sy_pg where page_id = 'p_" + pageAFRId + "'";
                                        string MRD = HDD.GetColumnValue(MRDS);
                                        bool Multiple_Recs = System.Convert.ToBoolean(MRD == "" ? "false" : MRD);
                                        pVal = tabl + "." + pVal.Substring(pVal.IndexOf(".") + 1, pVal.Length - 1 - (pVal.IndexOf(".") + 1));
                                        // On a multi-record page the procedure is called once per
                                        // data row with this argument set to the row's value. A
                                        // "v" event returns at the first false result, after
                                        // trimming the trailing comma. An "a" event stores each
                                        // row's result as "control_j". The argument keeps the last
                                        // row's value for the rest of the loop and the final call.
                                        if (Multiple_Recs)
                                        {
                                            string assign_Cont = drEventInfo["event_ass_cont"].ToString();
                                            for (int j = 0; j < (PageInfo.Rows.Count); j++)
                                            {
                                                DataRow dRow = PageInfo.Rows[j];
                                                evntpara[i] = dRow[pVal.Substring(pVal.IndexOf(".") + 1, pVal.Length - (pVal.IndexOf(".") + 1))].ToString();
                                                object val = sc.Run(p.Name, ref evntpara);
                                                if (Event_Type.Equals("v"))
                                                {
                                                    if (!System.Convert.ToBoolean(val.ToString()))
                                                    {
                                                        FunctionName = FunctionName.Remove(FunctionName.Length - 1);
                                                        return val;
                                                    }
                                                }
                                                else if (Event_Type.Equals("a"))
                                                {
                                                    if (!hsAssignControls.Contains(assign_Cont + "_" + j.ToString()))
                                                    {
                                                        hsAssignControls.Add(assign_Cont + "_" + j.ToString(), val);
                                                    }
                                                    else
                                                    {
                                                        hsAssignControls[assign_Cont + "_" + j.ToString()] = val;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            Hashtable passedVal = (Hashtable)HttpContext.Current.Session["SysVar"];
                                            if (passedVal.Contains(pVal))
                                            {
                                                evntpara[i] = passedVal[pVal].ToString();
                                            }
                                            else
                                            {
                                                evntpara[i] = "";
                                            }
                                        }
                                    }
                                    else
                                    {
                                        evntpara[i] = pVal;
                                    }
                                }
                                else
                                {
                                    evntpara[i] = "";
                                }
                            }
                            // Removes the comma left after the last value; when no parameter was
                            // found in dtParams, the character removed is the colon instead.
                            FunctionName = FunctionName.Remove(FunctionName.Length - 1);
                        }
                        // Procedures without parameters run with an empty argument array.
                        result = sc.Run(p.Name, ref evntpara);
                    }
                    sc = null;
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("executeEvent : Error : "+ex.Message);
            mstObj.DeleteMessage = FunctionName + " terminated execution with the error : " + ex.Message;
            result = false;
        }
        return result;
    }

    /// <summary>
    /// Creates the DLL's type through LoadDLL and invokes the public method methodName once per
    /// InputInfo row, returning the last result. The arguments are the session dbcon, company_id
    /// and user_afrowid, a record key, the request's "mn" value and the event name. The key is the
    /// row's af_row_id unless the request carries "MK". With no rows the method is never called and
    /// null is returned. Any failure, including a null instance from LoadDLL, is logged and null is
    /// returned.
    /// </summary>
    private object runMethod(string assemblyFileName, string typeName, string methodName, string Event, DataTable InputInfo)
    {
        object result = null;
        object d = null;
        try
        {
            //Loading the DLL
            d = LoadDLL(assemblyFileName, typeName, null);
            Type tp = d.GetType();
            System.Reflection.MethodInfo mthInfo = tp.GetMethod(methodName);

            //invoking method
            if (InputInfo != null)
            {
                foreach (DataRow dr in InputInfo.Rows) {
                    object[] methodParams = null;
                    if (HttpContext.Current.Request["MK"] == null)
                    {
                        methodParams = new object[] { HttpContext.Current.Session["dbcon"], HttpContext.Current.Session["company_id"], HttpContext.Current.Session["user_afrowid"], dr["af_row_id"].ToString(), HttpContext.Current.Request["mn"], Event };
                    }
                    else
                    {
                        methodParams = new object[] { HttpContext.Current.Session["dbcon"], HttpContext.Current.Session["company_id"], HttpContext.Current.Session["user_afrowid"], HttpContext.Current.Request["MK"], HttpContext.Current.Request["mn"], Event };
                    }
                    //incase of _ver1 function 
                    if (methodName.ToLower().EndsWith("_ver1")) {
                        Array.Resize(ref methodParams, methodParams.Length + 1);
                        methodParams.SetValue(addAdditionalParam(dr), methodParams.Length - 1);                    
                    }

                    object res = mthInfo.Invoke(d, methodParams);
                    result = res;
                }
                
            }
            else
            {
                // Without input data the record key is passed as "", and a "_ver1" method receives
                // a null DataRow in its extra table.
                object[] methodParams = new object[] { HttpContext.Current.Session["dbcon"], HttpContext.Current.Session["company_id"], HttpContext.Current.Session["user_afrowid"], "", HttpContext.Current.Request["mn"], Event };

                //incase of _ver1 function 
                if (methodName.ToLower().EndsWith("_ver1")) {
                    DataRow dr=null;
                    Array.Resize(ref methodParams, methodParams.Length + 1);
                    methodParams.SetValue(addAdditionalParam(dr), methodParams.Length - 1);
                } 
                object res = mthInfo.Invoke(d, methodParams);
                result = res;
            }
            mthInfo = null;
            tp = null;
        }
        catch (Exception ex) {
            result = null;
            LogWriter.WriteLog("Error in invoking method: " + methodName + " in assembly " + assemblyFileName + ". \r\nError:\r\n" + ex.Message);
        }
        finally { 
            d=null;
        }
        return result;
    }

    /// <summary>
    /// Returns a Hashtable with keys "DataRow", "RequestURL" and "URLReferer". The URLs are "" when
    /// the request or its referrer is not available, and DR may be null.
    /// </summary>
    private object addAdditionalParam(DataRow DR) {
        Hashtable htbl = new Hashtable();
        string cUrl = "";
        string rUrl = "";
        try {
            if (HttpContext.Current.Request != null && HttpContext.Current.Request.Url !=null) {
                cUrl = HttpContext.Current.Request.Url.ToString();                
            }
            if (HttpContext.Current.Request != null && HttpContext.Current.Request.UrlReferrer != null)
            {
                rUrl = HttpContext.Current.Request.UrlReferrer.ToString();
            }
            htbl.Add("DataRow", DR);
            htbl.Add("RequestURL", cUrl);
            htbl.Add("URLReferer", rUrl);
        }
        catch (Exception ex) {
            LogWriter.WriteLog("Error while getting object:"+ex.Message);
        }
        return htbl;                    
    }

    /// <summary>
    /// Uses lowercase keys "datarow", "cururl" and "refurl". If reading a URL throws, for example
    /// when there is no referrer, the error is logged and the table comes back with no entries.
    /// </summary>
    private object getAdvancedParameters(DataRow dr)
    {
        Hashtable htblParams = new Hashtable();
        try
        {
            
            string cururl = "";
            if (HttpContext.Current.Request != null) {
                cururl = HttpContext.Current.Request.Url.ToString();
            }
            string refUrl = "";
            if (HttpContext.Current.Request != null) {
                refUrl = HttpContext.Current.Request.UrlReferrer.ToString();
            }

            htblParams.Add("datarow", dr);
            htblParams.Add("cururl", cururl);
            htblParams.Add("refurl", refUrl);
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error in getAdvancedParameters: "+ ex.Message);
        }
        return htblParams;
    }

    /// <summary>
    /// Loads the assembly from the file path and creates ClassName through its public parameterless
    /// constructor. The result is null when CreateInstance finds no such type, and any load or
    /// creation exception also gives null.
    /// </summary>
    public object LoadDLL(string DLLName, string ClassName, object[] args)
    {
        object LoadedObject = null;
        try
        {
            System.Reflection.Assembly DLL = System.Reflection.Assembly.LoadFrom(DLLName);
            LoadedObject = DLL.CreateInstance(ClassName);
        }
        catch (Exception)
        {
            return null;
        }
        return LoadedObject;
    }

}
