/*
 * Builds, without running them, the SQL delete commands for a page set's records and returns them
 * as an ArrayList of SqlCommand objects for the caller to execute. DeleteOperation walks each page
 * the user may delete and gets its commands from DeletePage, which uses GetWhereCond for the main
 * row. When the session holds "DPK", DeleteChildRecords and getChildObjects add deletes for
 * dependent tables described in sy_obj_mas_detail. The lookups that find those dependents run as
 * SELECTs at once through HDDatabase, so they see the data as it is before any delete runs.
 * DeleteFromNotes then adds one sy_notes delete for the keys that were kept.
 */
using System;
using AjaxControlToolkit;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.Profile;
using System.Web.SessionState;
using System.Web.Script.Serialization;
using System.Web.Script.Services;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Infragistics.WebUI.UltraWebChart;
using System.Xml.Serialization;
using System.Collections;
using System.Data.SqlClient;
using System.CodeDom;

    public class DeleteInput
    {
        /// <summary>
        /// Used only when the key string has fewer parts than there are pages, to work out the
        /// missing page's key.
        /// </summary>
        LoadEditPage LE = new LoadEditPage();
        public DeleteInput()
        {

        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a quoted SQL literal, e.g. a'b becomes
        /// a''b; null is returned as null and becomes empty text when concatenated.
        /// </summary>
        private static string SqlValue(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// strKeys holds one key string per page, split on GlobalValues.PageSetKeyChar and matched
        /// to pages by row position. Returns the commands in reverse order of creation, with the
        /// notes delete appended last.
        /// </summary>
        public ArrayList DeleteOperation(DataSet dsePageInfo, string strKeys)
        {
            string strPageid = "";
            ArrayList arlRetCmdObj = new ArrayList();
            ArrayList arlinstCmd = new ArrayList();
           
            DataTable dtbPageSet = dsePageInfo.Tables["PageSet"];
            DataTable dtbPage = dsePageInfo.Tables["Page"];
            DataTable dtbPageKeys = dsePageInfo.Tables["PageKeys"];
            DataTable dtbPageCtrl = dsePageInfo.Tables["PageCtrl"];
            security objSec = new security();
            string strPageKeyValues = "";
            string strKeyValues = strKeys;
            string[] strPageKeys = strKeyValues.Split(GlobalValues.PageSetKeyChar);
            for (int i = 0; i < dtbPage.Rows.Count; i++)
            {
                // Pages the user may not delete add no commands.
                if (Convert.ToBoolean(objSec.getObjectRightsForUser(dtbPage.Rows[i]["object_id"].ToString(), "delete")) == true)
                {
                    strPageid = dtbPage.Rows[i]["page_id"].ToString();
                    // Key strings beyond the page count are ignored, and pages beyond the key
                    // count get their key from LoadEditPage.
                    if (i < strPageKeys.Length)
                    {
                        strPageKeyValues = strPageKeys[i];
                    }
                    else
                    {
                        strPageKeyValues = LE.GetPageKey(dtbPageKeys, dtbPage, i, strKeys);
                    }
                    // Only this page's control rows are passed, filtered by page_id with its
                    // quotes doubled for the Select expression.
                    arlinstCmd = DeletePage(dtbPage, dtbPageCtrl.Select("page_id='" + strPageid.Replace("'", "''") + "'"), strPageKeyValues, dtbPageKeys, i, dsePageInfo);
                    for (int j = 0; j < arlinstCmd.Count; j++)
                    {
                        arlRetCmdObj.Add(arlinstCmd[j]);
                    }
                }
                else if (i < strPageKeys.Length)
                {
                    // Blanking the key of a page that was not deleted keeps its notes from being
                    // removed by DeleteFromNotes.
                    strPageKeys[i] = "";
                }
            }
            ArrayList arlRetCmdObjNew = new ArrayList();
            // Reversing puts dependent-record and relation commands ahead of the page's own
            // delete, and later pages ahead of earlier ones. For one page the list [page,
            // grandchild, child] becomes [child, grandchild, page].
            for (int k = arlRetCmdObj.Count-1; k >= 0; k--)
            {
                arlRetCmdObjNew.Add(arlRetCmdObj[k]);
            }
            DeleteFromNotes(ref arlRetCmdObjNew, dsePageInfo, strKeys,strPageKeys);
            return arlRetCmdObjNew;
        }

        /// <summary>
        /// Adds the command to the list passed by ref. Nothing is added when the keys are blank,
        /// the ObjectNotes table is missing or empty, or associate_notes in its first row is not
        /// true. Any exception, such as associate_notes holding text that is not a boolean, is
        /// logged and swallowed, and the list is returned without a notes command.
        /// </summary>
        private void DeleteFromNotes(ref ArrayList arlRetCmdObj, DataSet dsPageInfo, string strKeys, string[] strPageKeys)
        {
            SqlCommand objCmd = null;
            
            try
            {
                if (strKeys.Trim() != "" && dsPageInfo != null && dsPageInfo.Tables.Count > 0 && 
                    dsPageInfo.Tables["ObjectNotes"] != null && dsPageInfo.Tables["ObjectNotes"].Rows.Count > 0)
                {
                    string strAssNotes = dsPageInfo.Tables["ObjectNotes"].Rows[0]["associate_notes"].ToString();
                    if (strAssNotes.ToLower().Trim() != "" && Convert.ToBoolean(strAssNotes.ToLower().Trim()))
                    {
                        string strKeyValue = "";
                        // Builds a quoted, comma-separated list of the non-blank keys. For keys
                        // "a", "" and " b" it gives 'a','b', after the trailing comma is cut.
                        for (int intI = 0; intI < strPageKeys.Length; intI++)
                        {
                            if (strPageKeys[intI].ToLower().Trim() != "")
                            {
                                strKeyValue = strKeyValue + "'" + SqlValue(strPageKeys[intI].Trim()) + "'" + ",";
                            }
                        }
                        if (strKeyValue.Trim() != "")
                        {
                            strKeyValue = strKeyValue.Substring(0, strKeyValue.LastIndexOf(","));
                        }

                        if (strKeyValue.Trim() != "")
                        {
                            // Each key string is quoted whole, so a key holding several
                            // "~"-separated values forms one literal here.
                            objCmd = new SqlCommand("delete from sy_notes where related_af_row_id in (" + strKeyValue + ")");
                            arlRetCmdObj.Add(objCmd);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogWriter.WriteLog("Error : DeleteFromNotes :" + ex.Message);
            }
            finally
            {
                objCmd = null;
            }
        }

        /// <summary>
        /// Looks up the child object's table in sy_obj and deletes the rows whose attrib_id column
        /// equals the parent's key. Quotes in the table and column names are doubled before they go
        /// inside the brackets.
        /// </summary>
        private void getChildCommand(ref ArrayList cmdArrayList, DataRow drChild, string KeyValue, HDDatabase HDD)
        {
            string ssql = "select * from sy_obj where af_row_id='"+drChild["object_id"].ToString()+"'";
            DataRow childRow = HDD.GetTableRow(ssql);
            ssql = "delete from ["+childRow["object_table"].ToString().Replace("'","''")+"] where "+
                "["+childRow["object_table"].ToString().Replace("'","''")+"]"+
                ".["+drChild["attrib_id"].ToString().Replace("'","''")+"]='"+SqlValue(KeyValue)+"'";
            SqlCommand objCmd = new SqlCommand(ssql);
            cmdArrayList.Add(objCmd);
        }
        
        /// <summary>
        /// For each child link it finds the child table rows that point at KeyValue, then the
        /// grandchild links of that child. For each grandchild link and each child row, it recurses
        /// using that row's af_row_id before adding the grandchild delete. Deeper deletes are
        /// therefore added before shallower ones.
        /// </summary>
        private void getChildObjects(ref DataTable dtChild, HDDatabase HDD, ref ArrayList cmdArrayList, string KeyValue)
        {
            foreach (DataRow drChild in dtChild.Rows)
            {
                string ssql = "select * from sy_obj where af_row_id='" + drChild["object_id"].ToString() + "'";
                DataRow childRow = HDD.GetTableRow(ssql);
                ssql = "select * from sy_obj_mas_detail where master_obj='"+childRow["object_id"].ToString()+"'";
                DataTable sDt = HDD.GetDataTable(ssql);
                
                // Run now, before any delete executes, so it still returns the child rows that
                // will be removed.
                ssql="select af_row_id from ["+childRow["object_table"].ToString()+"] where "+
                    "["+drChild["attrib_id"].ToString()+"]='"+SqlValue(KeyValue)+"'";
                DataTable sDt1 = HDD.GetDataTable(ssql);

                // Child objects with no further links add nothing here. Their own rows are deleted
                // by getChildCommand in DeleteChildRecords.
                if (sDt.Rows.Count > 0)
                {
                    foreach (DataRow dr in sDt.Rows)
                    {
                        ssql = "select * from sy_obj where af_row_id='" + dr["object_id"].ToString() + "'";
                        childRow = HDD.GetTableRow(ssql);
                        foreach (DataRow dr1 in sDt1.Rows)
                        {
                            getChildObjects(ref sDt, HDD, ref cmdArrayList, dr1["af_row_id"].ToString());
                            ssql = "delete from [" + childRow["object_table"].ToString() + "] where " +
                            "[" + dr["attrib_id"].ToString() + "] " +
                            "='" + SqlValue(dr1["af_row_id"].ToString()) + "'";
                            SqlCommand objCmd = new SqlCommand(ssql);
                            cmdArrayList.Add(objCmd);
                        }
                    }
                }
                sDt1.Dispose();
                sDt1 = null;
                sDt.Dispose();
                sDt=null;
                childRow = null;
            }
        }
        
        /// <summary>
        /// Reads only the first row of PageInfo and takes its object_id as the master object. It
        /// adds grandchild-level deletes through getChildObjects first and then the direct-child
        /// deletes, in that order. The return value is true whenever the method returns.
        /// </summary>
        public bool DeleteChildRecords(ref ArrayList cmdArrayList, DataTable PageInfo, string KeyValue, HDDatabase HDD)
        {
            string ssql = PageInfo.Rows[0]["object_id"].ToString();
            ssql = "select * from sy_obj_mas_detail where master_obj='"+ssql+"'";
            DataTable dtChild = HDD.GetDataTable(ssql);
            getChildObjects(ref dtChild, HDD, ref cmdArrayList, KeyValue);
            foreach (DataRow dr in dtChild.Rows)
            {
                getChildCommand(ref cmdArrayList, dr, KeyValue, HDD);
            }
            dtChild.Dispose();
            dtChild=null;
            return true;
        }
        
        /// <summary>
        /// Same as the six-argument overload, except that no relation operations are added.
        /// </summary>
        public ArrayList DeletePage(DataTable dtaPage, DataRow[] droPageCtrl, string strPageKeyValues, DataTable dtaPageKeys, int intPageSeq)
        {
            ArrayList arlCmdObj  = new ArrayList();
            string strSql = "";
            string strWhereCond = "";
            DataRow drPage = dtaPage.Rows[intPageSeq];
            string strTableName = drPage["page_table_name"].ToString();
            HDDatabase HDD = new HDDatabase();
            SqlCommand objInCommand = new SqlCommand();
            strWhereCond = GetWhereCond(dtaPage, dtaPageKeys, droPageCtrl, strPageKeyValues, intPageSeq);
            // The main delete comes first in the list. Child-record commands are appended after it
            // only when the session holds "DPK".
            strSql = "Delete from [" + strTableName + "] where " + strWhereCond;
            objInCommand.CommandText = strSql;
            arlCmdObj.Add(objInCommand);
            if (HttpContext.Current.Session["DPK"] != null)
            {
                // The current page row is copied into a one-row table because DeleteChildRecords
                // reads Rows[0].
                DeleteChildRecords(ref arlCmdObj, new DataRow[] { drPage }.CopyToDataTable(), strPageKeyValues, HDD);
            }
            HDD = null;
            return arlCmdObj;
        }

        /// <summary>
        /// Used by DeleteOperation. The dsPageInfo argument is not read in this method.
        /// </summary>
        public ArrayList DeletePage(DataTable dtaPage, DataRow[] droPageCtrl, string strPageKeyValues, DataTable dtaPageKeys, int intPageSeq, DataSet dsPageInfo)
        {
            ArrayList arlCmdObj = new ArrayList();
            string strSql = "";
            string strWhereCond = "";
            DataRow drPage = dtaPage.Rows[intPageSeq];
            string strTableName = drPage["page_table_name"].ToString();
            HDDatabase HDD = new HDDatabase();
            SqlCommand objInCommand = new SqlCommand();
            strWhereCond = GetWhereCond(dtaPage, dtaPageKeys, droPageCtrl, strPageKeyValues, intPageSeq);
            strSql = "Delete from [" + strTableName + "] where " + strWhereCond;
            objInCommand.CommandText = strSql;
            arlCmdObj.Add(objInCommand);
           
            if (HttpContext.Current.Session["DPK"] != null)
            {
                DataTable dtaCurPage = new DataRow[] { drPage }.CopyToDataTable();
                DeleteChildRecords(ref arlCmdObj, dtaCurPage, strPageKeyValues, HDD);
                RelationOperation objRelationOp = new RelationOperation();
                // Relation deletes are appended after the child-record deletes and are gated by
                // the same "DPK" session check.
                objRelationOp.ApplyRelationOperation(ref  arlCmdObj, strPageKeyValues, dtaCurPage, null, "DELETE");
                objRelationOp = null;
            }
            HDD = null;
            return arlCmdObj;
        }

        /// <summary>
        /// Emits one delete per row of dtInput, matched by its af_row_id, on the page's table. The
        /// page-control and page-key arguments are not used, and an empty dtInput returns an empty
        /// list.
        /// </summary>
        public ArrayList DeleteMultipleRecords(DataTable dtaPage, DataRow[] droPageCtrl, string strPageKeyValues, DataTable dtaPageKeys, int intPageSeq, ref DataTable dtInput)
        {
            ArrayList arlCmdObj = new ArrayList();
            string strSql = "";
            string strWhereCond = "";
            DataRow drPage = dtaPage.Rows[intPageSeq];
            string strTableName = drPage["page_table_name"].ToString();

            SqlCommand objInCommand;
            foreach (DataRow dr in dtInput.Rows)
            {
                objInCommand = new SqlCommand();
                strWhereCond = "af_row_id='" + SqlValue(dr["af_row_id"].ToString()) + "'";
                strSql = "Delete from [" + strTableName + "] where " + strWhereCond;
                objInCommand.CommandText = strSql;
                arlCmdObj.Add(objInCommand);
            }

            return arlCmdObj;
        }

        /// <summary>
        /// Every value in strPageKeyValues, split on '~', becomes an af_row_id match joined with
        /// "or". For "10~11" on table t it gives [t].[af_row_id] = '10' or [t].[af_row_id] = '11'.
        /// An empty key string still gives one condition, comparing af_row_id with an empty
        /// literal.
        /// </summary>
        private string GetWhereCond(DataTable dtaPage, DataTable dtaPageKeys, DataRow[] droPageCtrl, string strPageKeyValues, int intPageSeq)
        {
            string strWhereCon = "";
            DataRow drPage = dtaPage.Rows[intPageSeq];
            string strPageId = drPage["page_id"].ToString();
            string strPageTblId = drPage["af_row_id"].ToString();
            string strTableName = drPage["page_table_name"].ToString();
            DataRow[] drArray = dtaPageKeys.Select("af_row_id='" + strPageTblId + "'");

            string strKey = "";
            string strKeyValues = strPageKeyValues;
            string[] strPageValues = strKeyValues.Split('~'); ;

            for (int i = 0; i < strPageValues.Length; i++)
            {
                strKey = "af_row_id"; 
                if (strWhereCon != "")
                    strWhereCon += " or ";
                strWhereCon = strWhereCon + " [" + strTableName + "].[" + strKey + "] " +
                    "= '" + SqlValue(strPageValues[i]) + "' ";
            }
            return strWhereCon;
        }

        /// <summary>
        /// For each active sy_relation row whose operations mention delete and whose source_table
        /// is this page, it appends a delete on the related table, then child-record deletes for
        /// the related rows. Any exception is swallowed, so commands added before the failure stay
        /// in the list.
        /// </summary>
        internal void DeleteRelationRecords(ref ArrayList cmdArrayList, DataRow PageInfo, string KeyValue, ref HDDatabase HDD, DataSet dsPageInfo)
        { 
            try
            {
                DataTable dtRelation = HDD.GetDataTable("select * from sy_relation where is_active='1' and operations like '%delete%'");
                PageInfoLoad PL = new PageInfoLoad();
                DataRow[] drRelations = dtRelation.Select("source_table='"+PageInfo["page_id"].ToString()+"'");
                
                foreach (DataRow dr in drRelations)
                {
                    DataSet dsQueriesInfo = PL.GetPageSetPageCtrlInfo(HDD.GetColumnValue("select sy_pgs.pageset_id from sy_pgs, sy_pgs_mem where sy_pgs.af_row_id=sy_pgs_mem.pageset_id and sy_pgs_mem.page_id='" + dr["Relation_Table"].ToString() + "'"));
                    // Reads the source field from the deleted row. This is the value the related
                    // table refers to, and it is empty when the lookup fails.
                    string strKeyValue = getKeyValueForRelationTable(PageInfo["page_table_name"].ToString().Replace("'", "''"), dr["Source_Field"].ToString(), "af_row_id", KeyValue, ref HDD);
                    string RelationTable = HDD.GetColumnValue("Select page_table_name from sy_pg where page_id='" + dr["Relation_Table"].ToString() + "'");
                    getRelationCommand(ref cmdArrayList, RelationTable, dr["Relation_Field"].ToString(), dr["condition"].ToString().Trim(), strKeyValue, ref HDD);
                    
                    // Checks whether related rows exist before adding their child deletes. It runs
                    // now, so the relation delete just queued has not yet taken effect.
                    string ssql = "select * from " + RelationTable + " where " + dr["Relation_Field"].ToString() + "='" + strKeyValue + "' ";
                    if (dr["condition"].ToString().Trim() != "")
                    {
                        ssql = ssql + "and " + dr["condition"].ToString();
                    }

                    if (HDD.GetDataTable(ssql).Rows.Count > 0)
                    {
                        // Child links are keyed on af_row_id, so a relation matched on another
                        // field is first turned into the related row's af_row_id.
                        if (dr["Relation_Field"].ToString() != "af_row_id")
                        {
                            strKeyValue = HDD.GetColumnValue("select af_row_id from " + RelationTable + " where " + dr["Relation_Field"].ToString().Replace("'", "''") + "='" + strKeyValue.Replace("'", "''") + "'");
                        }
                        if (strKeyValue != "")
                        {
                            DeleteChildRecords(ref cmdArrayList, dsQueriesInfo.Tables["Page"], strKeyValue, HDD);
                        }
                    }
                }
                PL = null;
                drRelations = null;
                dtRelation.Dispose();
                dtRelation=null;
            }
            catch { }
        }
        
        /// <summary>
        /// Returns the value of SouceFieldName in the SourceTableName row where KeyField equals
        /// KeyValue. On any exception it returns an empty string.
        /// </summary>
        private string getKeyValueForRelationTable(string SourceTableName, string SouceFieldName, string KeyField, string KeyValue, ref HDDatabase HDD)
        {
            string strRetVal = "";
            try
            {
                strRetVal = HDD.GetColumnValue("select [" + SouceFieldName.Replace("'", "''")+
                    "] from ["+SourceTableName.Replace("'","''")+
                    "] where  ["+KeyField.Replace("'","''")+"]='"+KeyValue.Replace("'","''")+"'");
            }
            catch { }
            return strRetVal;
        }

        /// <summary>
        /// Deletes related rows matching KeyValue. A non-empty Condition is appended unchanged
        /// after "and", so it must be valid SQL on its own.
        /// </summary>
        private void getRelationCommand(ref ArrayList cmdArrayList, string RelationTable, string RelationField, string Condition, string KeyValue, ref HDDatabase HDD)
        {
            string ssql = "";
            if (Condition == "")
            {
                ssql = "delete from [" + RelationTable.Replace("'", "''") + "] where " +
                    "[" + RelationField.Replace("'", "''") + "]='" + KeyValue.Replace("'", "''") + "'";
            }
            else
            {

                ssql = "delete from [" + RelationTable.Replace("'", "''") + "] where " +
                    "[" + RelationField.Replace("'", "''") + "]='" + KeyValue.Replace("'", "''") + "' and "+
                    Condition;
            }
            SqlCommand objCmd = new SqlCommand(ssql);
            cmdArrayList.Add(objCmd);
        }

        /// <summary>
        /// Builds a single delete command matched on KeyField rather than af_row_id and returns it
        /// without adding it to any list.
        /// </summary>
        public SqlCommand DeleteRelationPage(DataTable dtaPage, string KeyField, string strPageKeyValues, DataTable dtaPageKeys, int intPageSeq)
        {
            string strSql = "";
            string strWhereCond = "";
            DataRow drPage = dtaPage.Rows[intPageSeq];
            string strTableName = drPage["page_table_name"].ToString();
            HDDatabase HDD = new HDDatabase();
            SqlCommand objInCommand = new SqlCommand();

            strWhereCond = GetWhereCondForRelation(dtaPage, KeyField, strPageKeyValues, intPageSeq);

            strSql = "Delete from [" + strTableName + "] where " + strWhereCond;
            objInCommand.CommandText = strSql;

            return objInCommand;
        }

        /// <summary>
        /// Unlike GetWhereCond, the whole KeyValue is compared as one literal and is not split on
        /// '~'.
        /// </summary>
        private string GetWhereCondForRelation(DataTable dtaPage, string KeyField, string KeyValue, int intPageSeq)
        {
            string strWhereCon = "";
            DataRow drPage = dtaPage.Rows[intPageSeq];
            string strPageId = drPage["page_id"].ToString();
            string strPageTblId = drPage["af_row_id"].ToString();
            string strTableName = drPage["page_table_name"].ToString();

            strWhereCon = strWhereCon + " [" + strTableName + "].[" + KeyField + "] " +
                "= '" + SqlValue(KeyValue) + "' ";

            return strWhereCon;
        }
    }
