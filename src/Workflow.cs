/*
 * Checks a record save against configured approval workflows and, when a ruleset fires, writes a
 * history row and a work-item row for the approver. BeginWorkflow first fills the shared
 * dsWorkflow cache through getRuleset, which loads users, objects and the rules whose source is
 * the current user. triggerWorkflow then takes each ruleset whose event fits the operation, builds
 * a row filter from its triggers with getCondition, and selects matching input rows or, on a child
 * screen, the related master rows. checkRules picks the first-step rules for the user, runs the
 * event-specific check, and addWorkflowHistory inserts the rows for the recipient that
 * getWorkitem_User resolves. Instance fields carry state between these calls, so their order
 * matters, and each instance serves only one BeginWorkflow call because the cache is discarded at
 * the end.
 */
using System;
using System.Data;
using System.Collections;
using System.Web;
using System.Data.SqlClient;

public class Workflow
{
    /// <summary>
    /// Row currently being evaluated in checkRules. It is set just before the event check and the
    /// history insert and cleared right after. checkForRCUBOR, checkForRCUBORSTEL and
    /// getWorkitem_User read it, so they are only meaningful inside that loop.
    /// </summary>
    System.Data.DataRow drCurrentData;
    /// <summary>
    /// Set by getPreviousOrNextRuleId to the next rule in the ruleset when the resolved recipient
    /// is the submitter. addWorkflowHistory resets it to null before each resolution and uses it in
    /// place of the original rule when it is set.
    /// </summary>
    System.Data.DataRow drRuleChange;
    /// <summary>
    /// In-memory cache that all lookups work against. getColumnValue searches only tables held here
    /// and returns an empty string for a table that was never added. Table names must stay unique,
    /// which is why temporary tables are removed before they are re-added.
    /// </summary>
    System.Data.DataSet dsWorkflow = new System.Data.DataSet();
    HDDatabase HDD = new HDDatabase();
    string[] master_objects = new string[] { "sy_workflow_ruleset", "sy_workflow_triggers" };
    string[] child_objects = new string[2] { "sy_workflow_rules", "sy_field_updates" };
    /// <summary>
    /// Pageset value written into history and work-item rows. triggerWorkflow seeds it from the
    /// query string. getPageset and the same-object branch of triggerWorkflow overwrite it, so its
    /// value depends on the branch taken last.
    /// </summary>
    string sPageSet = "";
    string sMenuId = "";
    /// <summary>
    /// Recipient that getWorkitem_User resolves and addWorkflowHistory writes into for_user. It
    /// keeps its last value when no target-type branch assigns it.
    /// </summary>
    string sWorkitem_User = "";
    public Workflow()
    {
    }

    /// <summary>
    /// Runs the whole pass. Triggering happens only when getRuleset added both the ruleset and
    /// rules tables, and that happens only when at least one rule has the current user as its
    /// source. The method returns true in every case, because helper failures are logged rather
    /// than reported.
    /// </summary>
    public bool BeginWorkflow(ref DataSet PageInfo, ref DataSet InputInfo,string Operation)
    {
        getRuleset();
        if (dsWorkflow.Tables.Contains("sy_workflow_ruleset") && dsWorkflow.Tables.Contains("sy_workflow_rules"))
        {
            triggerWorkflow(ref PageInfo, ref InputInfo,Operation);
        }
        // Disposing and nulling the cache here leaves the instance with nothing to load into, so
        // create a new Workflow for each save.
        dsWorkflow.Dispose(); 
        dsWorkflow = null;
        return true;
        
    }

    /// <summary>
    /// Doubles single quotes so a value can sit inside a SQL or DataTable filter string literal,
    /// for example O'Brien becomes O''Brien. A null value passes through as null and concatenates
    /// as an empty string.
    /// </summary>
    private static string escapeSql(string Value)
    {
        return Value == null ? null : Value.Replace("'", "''");
    }

    /// <summary>
    /// Loads whole lookup tables into the cache, then the rules that apply to the session user. Any
    /// exception is logged and stops further loading, so later tables are left out and
    /// BeginWorkflow skips triggering.
    /// </summary>
    private void getRuleset()
    {   
        try{
            string strSQL = "select * from sy_usr";
            dsWorkflow.Tables.Add(HDD.GetDataTable(strSQL, "sy_usr").Copy());
            strSQL = "select * from sy_org_structure";
            dsWorkflow.Tables.Add(HDD.GetDataTable(strSQL, "sy_org_structure").Copy());
            strSQL = "select * from sy_obj";
            dsWorkflow.Tables.Add(HDD.GetDataTable(strSQL, "sy_obj").Copy());
            strSQL = "select * from sy_obj_att";
            dsWorkflow.Tables.Add(HDD.GetDataTable(strSQL, "sy_obj_att").Copy());
            strSQL = "select * from sy_workflow_rules";
            // All rules are also cached under the name "rules", because the "sy_workflow_rules"
            // table built below holds only the current user's rules. getWorkitem_User and
            // getPreviousOrNextRuleId need the other steps of a ruleset as well.
            dsWorkflow.Tables.Add(HDD.GetDataTable(strSQL, "rules").Copy());
            string sUserTitle = null;
            DataRow[] drUser;
            if (dsWorkflow.Tables["sy_usr"] != null)
            {
                // Requires Session["user_afrowid"]. If it is missing, ToString throws, and the
                // exception is caught and logged below.
                drUser = dsWorkflow.Tables["sy_usr"].Select("af_row_id='" + HttpContext.Current.Session["user_afrowid"].ToString() + "'");
                if (drUser.Length > 0)
                {
                    sUserTitle = drUser[0]["title"].ToString();
                }
            }
            // A rule applies when its source_title equals either the user's title or the user's
            // own row id, so a rule can name a title or one specific person. If the user row is
            // not found, sUserTitle stays null and only the row-id test can match.
            strSQL = "select * from sy_workflow_rules where source_title ='" + escapeSql(sUserTitle) + "' or source_title = '" + escapeSql(HttpContext.Current.Session["user_afrowid"].ToString()) + "'";
            dsWorkflow.Tables.Add(HDD.GetDataTable(strSQL, "sy_workflow_rules").Copy());
            // Related tables are fetched only when at least one rule applies. Otherwise
            // sy_workflow_ruleset is never added and BeginWorkflow does nothing.
            if (dsWorkflow.Tables["sy_workflow_rules"].Rows.Count > 0)
            {
                
                getChildRecords();
                getMasterRecords();
            }
        }
        catch (Exception er)
        {
            LogWriter.WriteLog("getRuleset : Error :" + er.Message);
        }

    }

    /// <summary>
    /// Builds a quoted, comma-separated IN list from the ruleset column of the user's rules. For
    /// example, rules in rulesets A, A and B give 'A','A','B', and repeated values are harmless
    /// inside IN. The list then loads those rulesets, their triggers and their history.
    /// </summary>
    private void getMasterRecords()
    {
        try
        {
	        string SQL = null;
            string strRuleset = "";
            foreach (DataRow dr in dsWorkflow.Tables["sy_workflow_rules"].Rows)
            {
                strRuleset = strRuleset + "'" + escapeSql(dr["ruleset"].ToString()) + "',";
            }
            // Drops the trailing comma. The caller runs this only when rules exist, so the list is
            // never empty.
            if (strRuleset.EndsWith(","))
            {
                strRuleset = strRuleset.Remove(strRuleset.Length - 1);
            }
            SQL = "select * from sy_workflow_ruleset where af_row_id in (" + strRuleset + ")";
            dsWorkflow.Tables.Add(HDD.GetDataTable(SQL, "sy_workflow_ruleset").Copy());
            SQL = "select * from sy_workflow_triggers where ruleset_id in (" + strRuleset + ")";
            dsWorkflow.Tables.Add(HDD.GetDataTable(SQL, "sy_workflow_triggers").Copy());
            SQL = "select * from sy_workflow_history where ruleset_id in (" + strRuleset + ")";
            dsWorkflow.Tables.Add(HDD.GetDataTable(SQL, "sy_workflow_history").Copy());
        }
        catch (Exception er)
        {
            LogWriter.WriteLog("getMasterRecords : Error :" + er.Message);
        }
    }

    /// <summary>
    /// Builds the same kind of IN list from each rule's af_row_id rather than its ruleset, then
    /// loads the work items and field updates tied to those rules.
    /// </summary>
    private void getChildRecords()
    {
        try
        {
            string SQL=null;
            string strRuleset = "";
            foreach (DataRow dr in dsWorkflow.Tables["sy_workflow_rules"].Rows)
            {
                strRuleset = strRuleset + "'" + escapeSql(dr["af_row_id"].ToString()) + "',";
            }
            if (strRuleset.EndsWith(","))
            {
                strRuleset = strRuleset.Remove(strRuleset.Length - 1);
            }
            // The table names given to GetDataTable become the cache keys used by later lookups.
            SQL = "select * from sy_work_item where rule_id in (" + strRuleset + ")";
            dsWorkflow.Tables.Add(HDD.GetDataTable(SQL, "sy_work_item").Copy());            
            SQL = "select * from sy_field_updates where rule_id in (" + strRuleset + ")";
            dsWorkflow.Tables.Add(HDD.GetDataTable(SQL, "sy_field_updates").Copy());
        }
        catch (Exception er)
        {
            LogWriter.WriteLog("getChildRecords : Error :" + er.Message);
        }

    }

    /// <summary>
    /// Decides whether a ruleset event fires for the operation. "RC" fires only on INSERT. Every
    /// RCU-prefixed code listed fires on INSERT or UPDATE, and any other code, including an empty
    /// one, never fires. The RCU variants differ only in the extra checks made later in checkRules.
    /// </summary>
    private bool checkEventOperation(string Event, string Operation)
    {
        bool bTemp = false;
        switch (Event)
        {
            case "RC":
                if (Operation == "INSERT")
                {
                    bTemp = true;
                }
                break;
            case "RCU":
                if (Operation == "INSERT" || Operation == "UPDATE")
                {
                    bTemp = true;
                }
                break;
            case "RCUO":
                if (Operation == "INSERT" || Operation == "UPDATE")
                {
                    bTemp = true;
                }
                break;
            case "RCUNAP":
                if (Operation == "INSERT" || Operation == "UPDATE")
                {
                    bTemp = true;
                }
                break;
            case "RCUSTEL":
                if (Operation == "INSERT" || Operation == "UPDATE")
                {
                    bTemp = true;
                }
                break; 
            case "RCUBOR":
                if (Operation == "INSERT" || Operation == "UPDATE")
                {
                    bTemp = true;
                }
                break;
            case "RCUBORSTEL":
                if (Operation == "INSERT" || Operation == "UPDATE")
                {
                    bTemp = true;
                }
                break;
            default:
                break;
        }
        return bTemp;
    }
    /// <summary>
    /// For each ruleset whose event fits, processes every row of PageInfo's "Page" table. InputInfo
    /// must hold a table named by each page_id. Exceptions end the whole pass and are logged.
    /// </summary>
    private void triggerWorkflow(ref DataSet PageInfo, ref DataSet InputInfo,string Operation)
    { 
        
        try{
            // Holds the raw pgs_id query value here so it can be used to find the menu row whose
            // pageset_id matches it.
            sPageSet = HttpContext.Current.Request.QueryString["pgs_id"];
            sMenuId = getValueFromDB("sy_mnu", "pageset_id", "af_row_id", sPageSet);
            foreach (DataRow dr in dsWorkflow.Tables["sy_workflow_ruleset"].Rows)
            {
                if (checkEventOperation(dr["event"].ToString(), Operation))
                {
                    // Maps the ruleset's object af_row_id to sy_obj.object_id so it can be
                    // compared with the page's object_id. Both sides are lowercased for the
                    // comparison.
                    string Object_Id = getColumnValue("sy_obj", "af_row_id", dr["object_id"].ToString(), "object_id");
                    DataRow[] PageRows = PageInfo.Tables["Page"].Select("");
                    for (int j = 0; j < PageRows.Length; j++)
                    {
                        string object_id = PageRows[j]["object_id"].ToString().ToLower();
                        // Works on a copy so the caller's InputInfo table is left unchanged. An
                        // empty filter passed to Select returns every page row.
                        DataTable dtTempInput = InputInfo.Tables[PageRows[j]["page_id"].ToString()].Copy();
                        dtTempInput.TableName = "workflow_data_temp";
                        // The previous page's temporary table is removed first, because adding a
                        // second table with the same name to a DataSet throws.
                        if (dsWorkflow.Tables.Contains("workflow_data_temp"))
                        {
                            dsWorkflow.Tables.Remove("workflow_data_temp");
                        }
                        dsWorkflow.Tables.Add(dtTempInput.Copy());
                        // The condition is built against this page's controls. It is used as-is in
                        // the same-object branch and may be rebuilt for a master object below.
                        string Condition = getCondition(PageInfo, InputInfo,
                                        dr["af_row_id"].ToString(),
                                        PageRows[j]["page_id"].ToString());
                        string based_on = dr["based_on"].ToString().ToLower();
                        //if the tables are different, perform parent table changes
                        if (Object_Id.ToLower() != object_id && dr["apply_for_childs"].ToString().ToLower() == "true")
                        {
                           //it is dealing with child screen here, so check for edit of parent
                            string rule_objID = PageRows[j]["object_id"].ToString();
                            // The page object's af_row_id is needed because sy_obj_mas_detail is
                            // searched by af_row_id in its object_id column.
                            string rule_objAFID = getColumnValue("sy_obj", "object_id", rule_objID, "af_row_id");
                            // Returns null unless the ruleset's object is reached by walking
                            // master links upward from this page's object. When it is reached,
                            // masterobject is the master's af_row_id and masterfield is the child
                            // column that holds the master key.
                            Hashtable mas_det = isChildBeingEdited(ref PageInfo, Object_Id, rule_objAFID, dr);
                            if (mas_det != null)
                            {
                                // object_id is reused here to hold the master's table name, so
                                // that the whole master table can be read.
                                object_id = getColumnValue("sy_obj", "af_row_id", mas_det["masterobject"].ToString(), "object_table").ToLower();
                                string paf_id = getPageset(mas_det["masterobject"].ToString());//get pageset from object
                                // Reads every master row. Each child row is matched to its master
                                // in memory further down.
                                DataTable dtMasterData = HDD.GetDataTable("select * from " + object_id);
                                DataSet dsTempMasterData = new DataSet();
                                // Stored under the child's page_id because getCondition and
                                // changeDatacolumnDatatype look up InputInfo.Tables[PageId], and
                                // dsTempMasterData takes the place of InputInfo for that call.
                                dtMasterData.TableName = PageRows[j]["page_id"].ToString();
                                dsTempMasterData.Tables.Add(dtMasterData.Copy());
                                // Renamed only after the copy was added, so dsTempMasterData keeps
                                // the page_id name while the cache receives the master data as
                                // workflow_data_temp.
                                dtMasterData.TableName = "workflow_data_temp";
                                if (dsWorkflow.Tables.Contains("workflow_data_temp"))
                                {
                                    dsWorkflow.Tables.Remove("workflow_data_temp");
                                }
                                dsWorkflow.Tables.Add(dtMasterData.Copy());
                                // getPageset returns an empty string when the user's role has no
                                // sy_obj_acc row for the master object. In that case the child
                                // page's condition from above is kept.
                                if (paf_id.Trim() != "")
                                {
                                    //get page info for the object
                                    PageInfoLoad pinfo = new PageInfoLoad();
                                    DataSet dsParentPageInfo = pinfo.GetPageSetPageCtrlInfo(paf_id);
                                    pinfo = null;
                                    // Rebuilt against the master pageset's controls so the trigger
                                    // fields resolve to master columns. This may retype the cached
                                    // workflow_data_temp.
                                    Condition = getCondition(dsParentPageInfo, dsTempMasterData,
                                      dr["af_row_id"].ToString(),
                                      PageRows[j]["page_id"].ToString());
                                    dsParentPageInfo.Dispose();
                                    dsParentPageInfo = null;
                                }
                                dsTempMasterData.Dispose();
                                dsTempMasterData = null;
                                // For each child input row, selects the master row whose af_row_id
                                // equals that row's masterfield value, ANDed with the condition
                                // when one exists. For example, a child value X and the condition
                                // status = 'Open' give af_row_id='X' and status = 'Open'.
                                foreach (DataRow drMaster in dtTempInput.Rows)
                                {
                                    DataRow[] drInfo = null; ;
                                    if (Condition.Trim() != "")
                                    {
                                        drInfo = dtMasterData.Select("af_row_id='" + drMaster[mas_det["masterfield"].ToString()].ToString() + "' and " + Condition);
                                    }
                                    else
                                    {
                                        drInfo = dtMasterData.Select("af_row_id='" + drMaster[mas_det["masterfield"].ToString()].ToString() + "'");
                                    }
                                    if (drInfo.Length > 0)
                                    {
                                        // Passes the master object's af_row_id, so history and
                                        // work items point at the master record rather than the
                                        // child.
                                        checkRules(dr["af_row_id"].ToString(), mas_det["masterobject"].ToString(), ref drInfo, Operation, based_on);
                                    }
                                }
                                dtMasterData.Dispose();
                                dtMasterData = null;
                            }

                        }
                        else if (Object_Id.ToLower() == object_id)
                        {
                            // In this branch sPageSet becomes the pageset_id of the sy_pgs row
                            // whose af_row_id is the pgs_id query value, replacing the raw value.
                            sPageSet = getValueFromDB("sy_pgs", "pageset_id", "af_row_id", HttpContext.Current.Request.QueryString["pgs_id"]);
                            // Reads the cached table back instead of using dtTempInput, because
                            // getCondition may have swapped in a copy with numeric columns so that
                            // comparisons in Condition work. An empty Condition selects every row.
                            dtTempInput = dsWorkflow.Tables["workflow_data_temp"].Copy();
                            DataRow[] drInfo = dtTempInput.Select(Condition);
                            if (drInfo.Length > 0)
                            {
                                checkRules(dr["af_row_id"].ToString(), dr["object_id"].ToString(), ref drInfo, Operation, based_on);
                            }                        
                        }
                        dtTempInput.Dispose();
                        dtTempInput = null;
                    }
                }
            }
        }
        catch (Exception er)
        {
            LogWriter.WriteLog("triggerWorkflow : Error :" + er.Message);
        }

    }

    /// <summary>
    /// Loads all of sy_obj_mas_detail on every call. Errors are logged, and the method returns
    /// whatever was built so far, which is null when no master matched.
    /// </summary>
    private Hashtable isChildBeingEdited(ref DataSet dsPage, string objectId, string objectAF_Row_ID,DataRow drWorkFlowRuleset)
    {
        Hashtable htObjectDetails = null;
        DataSet ds = new DataSet();
        try
        {
            ds = HDD.GetDataset("select * from sy_obj_mas_detail");
            string masterObject = _checkForChildEdit(ds, objectAF_Row_ID, drWorkFlowRuleset["object_id"].ToString());
            if (masterObject != "")
            {
                htObjectDetails = new Hashtable();
                htObjectDetails.Add("masterobject", masterObject);
                // Finds the direct link row where object_id is the child's af_row_id and
                // master_obj is the master's sy_obj.object_id. Its attrib_id names the child
                // column that holds the master key.
                string sWhere = "object_id='" + objectAF_Row_ID + "' and master_obj='" + dsWorkflow.Tables["sy_obj"].Select("af_row_id='" + masterObject + "'")[0]["object_id"].ToString() + "'";
                htObjectDetails.Add("masterfield", ds.Tables[0].Select(sWhere)[0]["attrib_id"].ToString());
            }

        }
        catch (Exception er)
        {
            LogWriter.WriteLog("isChildBeingEdited : Error :" + er.Message);
        }
        finally
        {
            ds = null;
        }
        return htObjectDetails;
    }

    /// <summary>
    /// Depth-first search upward through master links. It first checks the object's direct masters
    /// and returns at once on a match with the workflow object, then recurses into each master in
    /// order and returns the first non-empty result. For example, with links C→B→A and workflow
    /// object A, C's masters are [B] with no match, and recursing into B finds A. The search has no
    /// depth limit, so it ends only when the links contain no cycle.
    /// </summary>
    private string _checkForChildEdit(DataSet dsMasDetail, string objectAF_Row_ID, string workFlowObject)
    {
        string masterObject = "";
        ArrayList arrMasterObjects = new ArrayList();
        // In sy_obj_mas_detail, object_id holds the child's af_row_id while master_obj holds the
        // master's object_id, which is translated back to af_row_id through sy_obj.
        foreach (DataRow dr in dsMasDetail.Tables[0].Select("object_id ='" + objectAF_Row_ID + "'"))
        {
            arrMasterObjects.Add(dsWorkflow.Tables["sy_obj"].Select("object_id ='" + dr["master_obj"].ToString() + "'")[0]["af_row_id"].ToString());
        }
        for (int i = 0; i < arrMasterObjects.Count; i++)
        {
            if (arrMasterObjects[i].ToString() == workFlowObject)
            {
                masterObject = arrMasterObjects[i].ToString();
                return arrMasterObjects[i].ToString();
            }
        }
        // Reached only when none of the direct masters matched. Returns an empty string when no
        // ancestor matches.
        for (int i = 0; i < arrMasterObjects.Count; i++)
        {
            masterObject = _checkForChildEdit(dsMasDetail, arrMasterObjects[i].ToString(), workFlowObject);
            if (masterObject != "")
            {
                break;
            }
        }
        return masterObject;
    }

    /// <summary>
    /// A column's type cannot be changed once a table holds rows, so this clones only the schema of
    /// workflow_data_temp, retypes one column, and imports the page's input rows into it. Datatype
    /// must be a name that Type.GetType resolves, such as "System.Decimal". Failures are logged and
    /// leave the cached table as it was.
    /// </summary>
    private void changeDatacolumnDatatype(DataSet InputInfo, string Datatype, string PageId, string Columnname)
    {
        try
        {
            // Clone copies columns without rows, so the DataType assignment below is allowed.
            DataTable dtTemp = dsWorkflow.Tables["workflow_data_temp"].Clone();
            dtTemp.Columns[Columnname].DataType = Type.GetType(Datatype);
            foreach (DataRow dr in InputInfo.Tables[PageId].Copy().Rows)
            {
                // Blank values become 0 before import so the conversion to a number succeeds. For
                // example, an empty amount imports as 0. Only the copied rows change, not
                // InputInfo.
                if (dr[Columnname].ToString() == "")
                {
                    dr[Columnname] = 0;
                }
                dtTemp.ImportRow(dr);
            }
            // The cached table is replaced only if it exists. Otherwise the retyped table is
            // thrown away.
            if (dsWorkflow.Tables.Contains("workflow_data_temp"))
            {
                dsWorkflow.Tables.Remove("workflow_data_temp");
                dtTemp.TableName = "workflow_data_temp";
                dsWorkflow.Tables.Add(dtTemp.Copy());
            }
            dtTemp.Dispose();
            dtTemp = null;
        }
        catch (Exception er)
        {
            LogWriter.WriteLog("changeDatacolumnDatatype : Error :" + er.Message);
        }
    }

    /// <summary>
    /// Builds a DataTable.Select filter from the ruleset's triggers in ascending sequence order,
    /// using only triggers whose field is a control on the page. The %C% token in each operator is
    /// replaced by the trigger value. Text, date, boolean and datetime values are quoted, while
    /// numeric fields are left unquoted and their column is retyped. For example, amount "&gt; %C%"
    /// 500 AND (type CU) followed by status "= %C%" Open (type TX) gives amount &gt; 500 AND status
    /// = 'Open'. Errors return whatever was built so far.
    /// </summary>
    private string getCondition(DataSet PageInfo, DataSet InputInfo, string Ruleset_Id, string PageId)
    {
        string strConditionTemp = "";
        try
        {
            DataRow[] drTriggers = dsWorkflow.Tables["sy_workflow_triggers"].Select("ruleset_id='" + Ruleset_Id + "'", "sequence asc");
            if (drTriggers.Length > 0)
            {
                // Index of the last trigger whose field is on the page. The and_or joiner is left
                // off after it so the filter does not end in a dangling AND or OR. If no field is
                // on the page the index is -1 and the result is empty.
                int last = Array.FindLastIndex(drTriggers, drw => PageInfo.Tables["PageCtrl"].Select("control_id = '" + drw["field"].ToString() + "'").Length > 0);
                for (int i = 0; i < drTriggers.Length; i++)
                {
                    // Triggers whose field is not a control on this page are skipped entirely,
                    // together with their joiner.
                    if (PageInfo.Tables["PageCtrl"].Select("control_id = '" + drTriggers[i]["field"].ToString() + "'").Length > 0)
                    {
                        string controlAttribType = PageInfo.Tables["PageCtrl"].Select("control_id = '" + drTriggers[i]["field"].ToString() + "'")[0]["control_attrib_type"].ToString();
                        string fieldIndicator = "";
                        // Types that are not listed get neither quotes nor retyping, so their
                        // values go into the filter exactly as stored.
                        switch (controlAttribType)
                        {
                            case "TX":
                            case "DA":
                            case "BO":
                            case "DT":
                                fieldIndicator = "'";
                                break;
                            case "CU":
                            case "DC":
                                // Retyping makes the comparison numeric. As strings, "9" > "10"
                                // would be true.
                                changeDatacolumnDatatype(InputInfo, "System.Decimal", PageId, drTriggers[i]["field"].ToString());
                                break;
                            case "NU":
                            case "AN":
                                changeDatacolumnDatatype(InputInfo, "System.Int32", PageId, drTriggers[i]["field"].ToString());
                                break;
                            default:
                                break;
                        }
                        // Quotes are stripped from the operator text, and quotes inside the value
                        // are doubled, so only fieldIndicator adds quoting.
                        if (i == last)
                        {
                            strConditionTemp = strConditionTemp + drTriggers[i]["field"].ToString() + " "
                            + drTriggers[i]["operator"].ToString().Replace("'", "").Replace("%C%", fieldIndicator + drTriggers[i]["value"].ToString().Replace("'", "''") + fieldIndicator);
                        }
                        else
                        {
                            strConditionTemp = strConditionTemp + drTriggers[i]["field"].ToString()
                                + " " + drTriggers[i]["operator"].ToString().Replace("'", "").Replace("%C%", fieldIndicator + drTriggers[i]["value"].ToString().Replace("'", "''") + fieldIndicator) + " " + drTriggers[i]["and_or"].ToString() + " ";
                        }
                    }
                }
            }
        }
        catch (Exception er)
        {
            LogWriter.WriteLog("getCondition : Error :" + er.Message);
        }

        return strConditionTemp;
    }

    /// <summary>
    /// Builds the same kind of filter from every trigger of the ruleset, without a page check,
    /// quoting or retyping. The operator keeps its own quotes, so its text has to carry any quoting
    /// the value needs.
    /// </summary>
    private string getCondition(string Ruleset_Id)
    {
        string strConditionTemp = "";
        try
        {
            DataRow[] drTriggers = dsWorkflow.Tables["sy_workflow_triggers"].Select("ruleset_id='" + Ruleset_Id + "'", "sequence asc");
            if (drTriggers.Length > 0)
            {
                for (int i = 0; i < drTriggers.Length; i++)
                {
                        if (i == drTriggers.Length - 1)
                        {
                            strConditionTemp = strConditionTemp + drTriggers[i]["field"].ToString() + " "
                            + drTriggers[i]["operator"].ToString().Replace("%C%", drTriggers[i]["value"].ToString().Replace("'", "''"));
                        }
                        else
                        {
                            strConditionTemp = strConditionTemp + drTriggers[i]["field"].ToString()
                                + " " + drTriggers[i]["operator"].ToString().Replace("%C%", drTriggers[i]["value"].ToString().Replace("'", "''")) + " " + drTriggers[i]["and_or"].ToString() + " ";
                        }
                    
                }
            }
        }
        catch (Exception er)
        {
            LogWriter.WriteLog("getCondition : Error :" + er.Message);
        }

        return strConditionTemp;
    }

    /// <summary>
    /// Looks up history in the database rather than the cache. The check passes only when no row
    /// exists for this ruleset, rule and record, so the rule fires once per record. A query failure
    /// leaves it false.
    /// </summary>
    private bool checkForRCUO(string Ruleset_id, string Rule_Id, string KeyValue, string Operation)
    {
        bool isValid = false;
        try{
            string strSQL = "select * from sy_workflow_history where ruleset_id='" + escapeSql(Ruleset_id) + "' and rule_id='" + escapeSql(Rule_Id) + "' and key_value='" + escapeSql(KeyValue) + "'";
            DataTable dtData = HDD.GetDataTable(strSQL);
            // Zero history rows means this rule has never fired for the record.
            if (dtData.Rows.Count == 0)
            {
                isValid = true;
            }           
            dtData.Dispose();
            dtData = null;
        }
        catch (Exception er)
        {
            LogWriter.WriteLog("checkForRCUO : Error :" + er.Message);
        }
        return isValid;
    }
    /// <summary>
    /// Replaces the caller's DataSet with the page and control info of the "workitem_user" pageset.
    /// </summary>
    private void getPageInfo(ref DataSet dsPageInfo)
    {
        PageInfoLoad pinfo = new PageInfoLoad();
        dsPageInfo = pinfo.GetPageSetPageCtrlInfo("workitem_user");
        pinfo = null;

    }
    /// <summary>
    /// Passes only when the record's created_by equals the session user. It depends on
    /// drCurrentData being set by checkRules, and the other parameters take no part in the test.
    /// </summary>
    private bool checkForRCUBOR(string Ruleset_id, string Rule_Id, string KeyValue, string Operation)
    {
        bool isValid = false;
        try
        {
            if (drCurrentData["created_by"].ToString() == HttpContext.Current.Session["user_afrowid"].ToString())
            {
                isValid = true;
            }
        }
        catch(Exception er)
        {
            LogWriter.WriteLog("checkForRCUSTEL : Error :" + er.Message);
        }
        return isValid;
    }
    /// <summary>
    /// Applies the same creator test as checkForRCUBOR. When the test passes, it clears earlier
    /// work items before checkRules records new ones.
    /// </summary>
    private bool checkForRCUBORSTEL(string Ruleset_id, string Rule_Id, string KeyValue, string Operation)
    {
        bool isValid = false;
        try
        {
            if (drCurrentData["created_by"].ToString() == HttpContext.Current.Session["user_afrowid"].ToString())
            {
                // Deletes the active work item for this rule and record first, then deactivates
                // the remaining items for the ruleset and record. In the reverse order the delete
                // would find no row with is_active='1'.
                string strSQL = "delete sy_workitem_user where ruleset_id='" + escapeSql(Ruleset_id) + "' and rule_id='" + escapeSql(Rule_Id) + "' and key_value='" + escapeSql(KeyValue) + "' and is_active='1'";
                SqlCommand cmd = new SqlCommand(strSQL);
                HDD.ExecuteCmdObj(cmd);
                // The update is not limited by rule_id, so work items from every step of the
                // ruleset for this record are deactivated.
                strSQL = "update sy_workitem_user set is_active='0' where ruleset_id='" + escapeSql(Ruleset_id) + "' and key_value='" + escapeSql(KeyValue) + "'";
                cmd = new SqlCommand(strSQL);
                HDD.ExecuteCmdObj(cmd);
                cmd = null;
                isValid = true;
            }
        }
        catch (Exception er)
        {
            LogWriter.WriteLog("checkForRCUBORSTEL : Error :" + er.Message);
        }
        return isValid;
    }
    /// <summary>
    /// Performs the same delete-then-deactivate cleanup as checkForRCUBORSTEL, but without a
    /// creator test. isValid starts true, so the rule is still recorded even when the commands
    /// fail.
    /// </summary>
    private bool checkForRCUSTEL(string Ruleset_id, string Rule_Id, string KeyValue, string Operation)
    {
        bool isValid = true;
        try
        {
            
            string strSQL = "delete sy_workitem_user where ruleset_id='" + escapeSql(Ruleset_id) + "' and rule_id='" + escapeSql(Rule_Id) + "' and key_value='" + escapeSql(KeyValue) + "' and is_active='1'";
            SqlCommand cmd = new SqlCommand(strSQL);
            HDD.ExecuteCmdObj(cmd);
            strSQL = "update sy_workitem_user set is_active='0' where ruleset_id='" + escapeSql(Ruleset_id) + "' and key_value='" + escapeSql(KeyValue) + "'";
            cmd = new SqlCommand(strSQL);
            HDD.ExecuteCmdObj(cmd);
            cmd = null;
        }
        catch (Exception er)
        {
            LogWriter.WriteLog("checkForRCUSTEL : Error :" + er.Message);
        }
        return isValid;
    }

    /// <summary>
    /// Uses the history cached at load time, not a fresh query. It passes when the record has no
    /// history for this rule, or when its latest entry by created_at is completed or closed
    /// (compared case-insensitively), so a new approval starts only when none is pending.
    /// </summary>
    private bool checkForRCUNAP(string Ruleset_id, string Rule_Id, string KeyValue, string Operation)
    {
        bool isValid = false;
        try
        {
            string strSQL = "ruleset_id='" + Ruleset_id + "' and rule_id='" + Rule_Id + "' and key_value='" + KeyValue + "'";
            // Sorting by created_at descending puts the latest entry first.
            DataRow[] drData = dsWorkflow.Tables["sy_workflow_history"].Select(strSQL, "created_at desc");
            if (drData.Length > 0)
            {

                if (drData[0]["status"].ToString().ToLower() == "completed" || drData[0]["status"].ToString().ToLower() == "closed")
                {
                    isValid = true;
                }
            }
            else
            {
                isValid = true;
            }
            drData = null;
        }
        catch (Exception er)
        {
            LogWriter.WriteLog("checkForRCUNAP : Error :" + er.Message);
        }
        return isValid;
    }
    /// <summary>
    /// Finds the first-step rules that fit the session user, then crosses every such rule with
    /// every selected row, runs the event check for each pair, and records the ones that pass.
    /// </summary>
    private void checkRules(string Ruleset_Id, string Object_Id, ref DataRow[] drInfo, string Operation, string Based_On)
    {
        try{
            // Reads the user's title, the manager's id and the manager's title from the cached
            // sy_usr table. A missing user or manager gives empty strings.
            string sUserTitle = getColumnValue("sy_usr", "af_row_id", HttpContext.Current.Session["user_afrowid"].ToString(), "title");
            string sReportingToPersonID = getColumnValue("sy_usr", "af_row_id", HttpContext.Current.Session["user_afrowid"].ToString(), "reporting_to");
            string sReportingToPersonTitle = getColumnValue("sy_usr", "af_row_id", sReportingToPersonID, "title");
            // Passing a compound filter as the field name gives ruleset='X' and sequence='0',
            // which finds the ruleset's first step among the user's rules. Its Target decides the
            // matching mode below.
            string sourceTitleBasedOnId = getColumnValue("sy_workflow_rules", "ruleset='" + Ruleset_Id + "' and sequence", "0", "af_row_id");
            string targetKind = getColumnValue("sy_workflow_rules", "af_row_id", sourceTitleBasedOnId, "Target").ToLower();
            // For user_from_field the user's title alone selects the rule. The real recipient is
            // read from a record field later in getWorkitem_User.
            if (targetKind == "user_from_field")
            {
                Based_On = "title";
            }
            DataRow[] drRuleCheck = null;
            if (Based_On == "title")
            {
                string skipTitle = getColumnValue("sy_workflow_ruleset", "af_row_id", Ruleset_Id, "skip_title").ToLower();
                if (targetKind == "user_from_field")
                {
                    skipTitle = "true";
                }
                // With skip_title true, any first-step rule whose source is the user's title
                // matches.
                if (skipTitle == "true")
                {
                    drRuleCheck = dsWorkflow.Tables["sy_workflow_rules"].Select("ruleset='" + Ruleset_Id + "' and sequence=0 and source_title='" + sUserTitle +
                        "'");
                }
                else if (skipTitle == "false" || skipTitle == "")
                {
                    // With skip_title false or empty, the target must also be the manager's title.
                    // For example, a user titled Clerk who reports to a Supervisor matches only a
                    // Clerk to Supervisor rule.
                    drRuleCheck = dsWorkflow.Tables["sy_workflow_rules"].Select("ruleset='" + Ruleset_Id + "' and sequence=0 and source_title='" + sUserTitle +
                        "' and target_title='" + sReportingToPersonTitle + "'");
                }
            }
            else if (Based_On == "user")
            {
                // In user mode, source_title holds the user's af_row_id instead of a title.
                drRuleCheck = dsWorkflow.Tables["sy_workflow_rules"].Select("ruleset='" + Ruleset_Id + "' and sequence=0 and source_title='" + HttpContext.Current.Session["user_afrowid"].ToString() +
                        "'");
            }
            if (drRuleCheck.Length > 0)
            {

                    // Every matching rule is paired with every row. For example, 2 rules and 3
                    // rows give up to 6 history and work-item pairs.
                    for (int iRuleCnt = 0; iRuleCnt < drRuleCheck.Length; iRuleCnt++)
                    {
                        foreach (DataRow dr in drInfo)
                        {
                            // Exposes the row to the event checks and to getWorkitem_User for the
                            // rest of this iteration.
                            drCurrentData = dr;
                            bool isValid = true;
                            // Events with no case here, such as RC and RCU, keep isValid true and
                            // are always recorded. The record's af_row_id serves as key_value in
                            // every check.
                            string eventName = getColumnValue("sy_workflow_ruleset", "af_row_id", Ruleset_Id, "Event");
                            switch (eventName)
                            {
                                case "RCUO":
                                    isValid = false;
                                    isValid = checkForRCUO(Ruleset_Id, drRuleCheck[iRuleCnt]["af_row_id"].ToString(), dr["af_row_id"].ToString(), Operation);
                                    break;
                                case "RCUNAP":
                                    isValid = false;
                                    isValid = checkForRCUNAP(Ruleset_Id, drRuleCheck[iRuleCnt]["af_row_id"].ToString(), dr["af_row_id"].ToString(), Operation);
                                    break;
                                case "RCUSTEL":
                                    isValid = false;
                                    isValid = checkForRCUSTEL(Ruleset_Id, drRuleCheck[iRuleCnt]["af_row_id"].ToString(), dr["af_row_id"].ToString(), Operation);
                                    break;
                                case "RCUBOR":
                                    isValid = false;
                                    isValid = checkForRCUBOR(Ruleset_Id, drRuleCheck[iRuleCnt]["af_row_id"].ToString(), dr["af_row_id"].ToString(), Operation);
                                    break;
                                case "RCUBORSTEL":
                                    isValid = false;
                                    isValid = checkForRCUBORSTEL(Ruleset_Id, drRuleCheck[iRuleCnt]["af_row_id"].ToString(), dr["af_row_id"].ToString(), Operation);
                                    break;
                                default:
                                    break;
                            }
                            // The record's own created_at and created_by are passed through into
                            // the history and work-item rows.
                            if (isValid)
                            {
                                addWorkflowHistory(Ruleset_Id, Object_Id, drRuleCheck[iRuleCnt], dr["af_row_id"].ToString(), dr["created_at"].ToString(), dr["created_by"].ToString());
                            }
                            drCurrentData = null;
                        }                     

                    }
                
            }
        }
        catch (Exception er)
        {
            LogWriter.WriteLog("checkRules : Error :" + er.Message);
        }
    }

    /// <summary>
    /// Climbs the reporting_to chain recursively until it reaches a user whose title equals
    /// Target_Title, and returns that user's af_row_id. It returns an empty string when a user is
    /// missing or has no title. The iteration guard stops after as many steps as there are users,
    /// which also ends any loop in the chain. For example, starting at 1 with 3 users, the fourth
    /// call returns an empty string.
    /// </summary>
    public string getReportingToUser(string User_afrowid, string Target_Title,int IterationNumber)
    {
        string sReportingToId = "";
        try
        {
            // The depth is bounded by the user count, so a reporting_to cycle cannot recurse
            // without end.
            if (IterationNumber > dsWorkflow.Tables["sy_usr"].Rows.Count)
            {
                return sReportingToId;
            }
            DataRow[] drUser = dsWorkflow.Tables["sy_usr"].Select("af_row_id='" + User_afrowid + "'");
            if (drUser.Length > 0)
            {
                string userTitle = drUser[0]["title"].ToString();
                if (userTitle == "")
                {
                    return sReportingToId;
                }
                if (userTitle == Target_Title)
                {
                    sReportingToId = User_afrowid;
                }
                else
                {
                    sReportingToId = getReportingToUser(drUser[0]["reporting_to"].ToString(), Target_Title, IterationNumber + 1);
                }
            }
        }
        catch (Exception er)
        {
            LogWriter.WriteLog("getReportingToTitle : Error :" + er.Message);
        }
        return sReportingToId;
    }

    
    /// <summary>
    /// Resolves the recipient, which may move to a later rule, and then inserts a "Submitted",
    /// active history row and a work-item row addressed to sWorkitem_User. Both rows use a single
    /// generated key. Timestamps are UTC, formatted with the current culture.
    /// </summary>
    private void addWorkflowHistory(string Ruleset_Id,string Object_Id, DataRow drRule, string Key_Value,string object_rec_created_at,string object_rec_created_by)
    {   
        try{
            // Cleared so a substitution made for an earlier row is not carried into this one.
            drRuleChange = null;
            getWorkitem_User(drRule);
            if (drRuleChange != null)
            {
                // The history row then records the rule that was actually targeted after moving
                // past a self-approval.
                drRule = drRuleChange;
            }
            ScreenReader sReader = new ScreenReader();
            // The same key serves as af_row_id for both inserts, which ties the history row to its
            // work item. workflow_history_ref gets a second, separate key.
            string sAf_Row_ID = sReader.getHashKey();
            string strSQL = "insert into sy_workflow_history (ruleset_id, rule_id, object_id, pageset_id, menu_id, key_value, "
            + "status, source_title, target_title, comments,is_active, af_row_id, created_by,owner_id,modified_by, created_at, modified_at,workflow_history_ref,object_record_created_at,object_record_created_by) values ('"
            + escapeSql(Ruleset_Id) + "','" + escapeSql(drRule["af_row_id"].ToString()) + "','" + escapeSql(Object_Id) + "','"
            + escapeSql(sPageSet) + "','" + escapeSql(sMenuId) + "','" + escapeSql(Key_Value) + "','" + "Submitted','"
            + escapeSql(drRule["source_title"].ToString()) + "','" + escapeSql(drRule["target_title"].ToString()) + "',null,'1','" + escapeSql(sAf_Row_ID) + "','" + escapeSql(HttpContext.Current.Session["user_afrowid"].ToString()) + "','"
                + escapeSql(HttpContext.Current.Session["user_afrowid"].ToString()) + "','"
                + escapeSql(HttpContext.Current.Session["user_afrowid"].ToString()) + "','" + DateTime.Now.ToUniversalTime().ToString() + "','" + DateTime.Now.ToUniversalTime().ToString() + "','"+ escapeSql(sReader.getHashKey()) + "','"+ escapeSql(object_rec_created_at) +"','"+escapeSql(object_rec_created_by)+"')";
            SqlCommand cmd = new SqlCommand(strSQL);
            HDD.ExecuteCmdObj(cmd);
            // The history insert runs first. If it throws, this work-item insert is skipped,
            // because both are in the same try block.
            strSQL = "insert into sy_workitem_user (ruleset_id, rule_id, object_id, pageset_id, menu_id, key_value, "
            + "status, source_title, target_title, comments, for_user, af_row_id, created_by,owner_id, modified_by, created_at, modified_at,is_active,object_record_created_at,object_record_created_by) values ('"
            + escapeSql(Ruleset_Id) + "','" + escapeSql(drRule["af_row_id"].ToString()) + "','" + escapeSql(Object_Id) + "','"
            +escapeSql(sPageSet) + "','" + escapeSql(sMenuId) + "','" + escapeSql(Key_Value) + "','" + "Submitted','"
            + escapeSql(drRule["source_title"].ToString()) + "','" + escapeSql(drRule["target_title"].ToString()) + "',null,'" + escapeSql(sWorkitem_User) + "','" + escapeSql(sAf_Row_ID) + "','" + escapeSql(HttpContext.Current.Session["user_afrowid"].ToString()) + "','"
                + escapeSql(HttpContext.Current.Session["user_afrowid"].ToString()) + "','"
                + escapeSql(HttpContext.Current.Session["user_afrowid"].ToString()) + "','" + System.DateTime.Now.ToUniversalTime().ToString() + "','" + System.DateTime.Now.ToUniversalTime().ToString() + "','1','" 
				+ escapeSql(object_rec_created_at) +"','"+escapeSql(object_rec_created_by) +"')";
            cmd = new SqlCommand(strSQL);
            HDD.ExecuteCmdObj(cmd);
            cmd = null;
            sReader = null;

        }
        catch (Exception er)
        {
            LogWriter.WriteLog("addWorkflowHistory : Error :" + er.Message);
        }
    }

    /// <summary>
    /// Wraps a row in a p_workflow_history table and passes it, with the workflow_history page
    /// info, to Master.ProcessOperation as an INSERT. Errors are logged.
    /// </summary>
    private void insertWorkflowHistory(DataRow dr)
    {
        try
        {
            PageInfoLoad pinfo = new PageInfoLoad();
            DataSet dsPageInfo = pinfo.GetPageSetPageCtrlInfo("workflow_history");
            pinfo = null;
            DataTable dtInput = new DataTable("p_workflow_history");
            dtInput.Rows.Add(dr);
            DataSet dsInput = new DataSet();
            dsInput.Tables.Add(dtInput);
            Master m1 = new Master();
            m1.ProcessOperation(dsPageInfo, dsInput, "INSERT");
            m1 = null;
            dsPageInfo = null;
            dsInput = null;
            dtInput = null;
        }
        catch (Exception er)
        {
            LogWriter.WriteLog("insertWorkflowHistory : Error :" + er.Message);
        }
    }

    
    /// <summary>
    /// Returns the named field of the first cached row that matches. It returns an empty string
    /// when the table is absent, no row matches, or an error occurs, including a null Value.
    /// </summary>
    private string getColumnValue(string Tablename, string whereFieldname, string Value, string Fieldname)
    {
        string columnValue = "";
        try
        {
            if (dsWorkflow.Tables.Contains(Tablename))
            {
                // Quotes in Value are doubled, but the field name goes in raw. checkRules relies
                // on that to pass compound filters.
                DataRow[] drColumnValues = dsWorkflow.Tables[Tablename].Select(whereFieldname + "='" + Value.Replace("'","''") + "'");
                if (drColumnValues.Length > 0)
                {
                    columnValue = drColumnValues[0][Fieldname].ToString();
                }
            }
        }
        catch (Exception er)
        {
            LogWriter.WriteLog("getColumnValue : Error :" + er.Message);
        }
        return columnValue;
    }

    /// <summary>
    /// Works like the four-argument overload but falls back to TableName1 when the first table has
    /// no match. The fallback is tried only when the first table exists, and null, not an empty
    /// string, means nothing was found.
    /// </summary>
    private string getColumnValue(string Tablename, string whereFieldname, string Value, string Fieldname, string TableName1)
    {
        string columnValue = null;
        try
        {
            if (dsWorkflow.Tables.Contains(Tablename))
            {
                DataRow[] drColumnValues = dsWorkflow.Tables[Tablename].Select(whereFieldname + "='" + Value.Replace("'", "''") + "'");
                if (drColumnValues.Length > 0)
                {
                    columnValue = drColumnValues[0][Fieldname].ToString();
                }
                else if (dsWorkflow.Tables.Contains(TableName1))
                {
                    drColumnValues = dsWorkflow.Tables[TableName1].Select(whereFieldname + "='" + Value.Replace("'", "''") + "'");
                    if (drColumnValues.Length > 0)
                    {
                        columnValue = drColumnValues[0][Fieldname].ToString();
                    }
                }
            }
        }
        catch (Exception er)
        {
            LogWriter.WriteLog("getColumnValue : Error :" + er.Message);
        }
        return columnValue;
    }
    /// <summary>
    /// Runs select Fetch from Tablename where ColumnName='Value' directly against the database.
    /// Note the argument order: table, filter column, fetched column, then value. Errors give an
    /// empty string.
    /// </summary>
    private string getValueFromDB(string Tablename, string ColumnName, string Fetch,string Value)
    {   
        string returnValue="";
        try{
            string strTemp = "select " + Fetch + " from " + Tablename + " where " + ColumnName + "='" + Value.Replace("'","''") + "'";
            returnValue = HDD.GetColumnValue(strTemp);
        }
        catch (Exception er)
        {
            LogWriter.WriteLog("getValueFromDB : Error :" + er.Message);
        }
        return returnValue;
    }
    /// <summary>
    /// Resolves the master object's object_id, its pageset membership and the user's role, which is
    /// a single value from sy_usr_rol. When that role has an access row, it sets sPageSet to the
    /// first membership's pageset and sMenuId to the menu for it, and returns the sy_pgs
    /// pageset_id. Otherwise it returns an empty string, and errors are logged.
    /// </summary>
    private string getPageset(string Object_afrowid)
    {
        string parentPage = "";
        try
        {
            string object_id = getColumnValue("sy_obj", "af_row_id", Object_afrowid, "object_id");
            string sqlPG = "select * from sy_pgs_mem where object_id = '" + escapeSql(object_id) + "'";
            DataTable dtPgsMem = HDD.GetDataTable(sqlPG);
            sqlPG = "select role_id from sy_usr_rol where user_id='" + escapeSql(HttpContext.Current.Session["user_afrowid"].ToString()) + "'";
            string sRoleId = HDD.GetColumnValue(sqlPG);

            sqlPG = "select * from sy_obj_acc where object_id='" + escapeSql(object_id) + "' and role_id='" + escapeSql(sRoleId) + "'";
            DataTable dtObjAcc = HDD.GetDataTable(sqlPG);
            // Without an access row for the role, sPageSet and sMenuId are left unchanged.
            if (dtObjAcc.Rows.Count > 0)
            {
                sPageSet = dtPgsMem.Rows[0]["pageset_id"].ToString();
                parentPage = HDD.GetColumnValue("select pageset_id from sy_pgs where af_row_id='" + escapeSql(sPageSet) + "'");
                sMenuId = HDD.GetColumnValue("select af_row_id from sy_mnu where pageset_id='" + escapeSql(parentPage) + "'");
            }
        }
        catch (Exception er)
        {
            LogWriter.WriteLog("getPageset : Error :" + er.Message);
        }
        return parentPage;
    }

    /// <summary>
    /// Sets sWorkitem_User according to the rule's Target, read from the all-rules "rules" cache so
    /// that later steps resolve too. It then applies the self-approval setting, which may move to
    /// the next rule and recurse.
    /// </summary>
    private void getWorkitem_User(DataRow drRule)
    {
        try
        {
            string TargetType = getColumnValue("rules", "af_row_id", drRule["af_row_id"].ToString(), "Target").ToLower();
            string target_title = getColumnValue("rules", "af_row_id", drRule["af_row_id"].ToString(), "target_title").ToLower();
            // For user_from_field, target_title holds a sy_obj_att af_row_id whose attrib_id names
            // a column of the current record. That column's value is tried as a user af_row_id
            // first and then as a user_id.
            if (TargetType == "user_from_field")
            {
                string ObjFieldAttribId = getColumnValue("sy_obj_att", "af_row_id", target_title, "attrib_id");
                
                sWorkitem_User = getColumnValue("sy_usr", "af_row_id", drCurrentData[ObjFieldAttribId].ToString(), "af_row_id");
                if (sWorkitem_User == "")
                {
                    sWorkitem_User = getColumnValue("sy_usr", "user_id", drCurrentData[ObjFieldAttribId].ToString(), "af_row_id");
                }
            }
            else if (TargetType == "user")
            {
                 
                // For "user" targets, target_title already holds the recipient's id.
                sWorkitem_User = getColumnValue("rules", "af_row_id", drRule["af_row_id"].ToString(), "target_title");
            }
            else if (TargetType == "title")
            {
                // For title targets, skip_title true climbs the reporting chain to the first user
                // with the target title.
                string skipTitle = getColumnValue("sy_workflow_ruleset", "af_row_id", drRule["ruleset"].ToString(), "skip_title").ToLower();
                if (skipTitle == "true")
                {
                    sWorkitem_User = getTargetUserBasedOnRule(drRule["af_row_id"].ToString());
                }
                else if (skipTitle == "false" || skipTitle == "")
                {
                    // With skip_title false or empty, the recipient ends up as the session user's
                    // direct manager.
                    string sUserTitle = getColumnValue("sy_usr", "af_row_id", HttpContext.Current.Session["user_afrowid"].ToString(), "reporting_to");
                    string sUserTitle1 = getColumnValue("sy_usr", "af_row_id", sUserTitle, "title");
                    if(target_title==sUserTitle1)
                    {
                        sWorkitem_User = sUserTitle;
                    }
                    sWorkitem_User = getColumnValue("sy_usr", "af_row_id", HttpContext.Current.Session["user_afrowid"].ToString(), "reporting_to");
                }
            }
            // Reads a yes/no setting from a fixed sy_acr_mem row. The text must be something
            // Convert.ToBoolean accepts, such as True or False; otherwise the exception is logged
            // and the self-approval step is skipped.
            bool self_approve_editable = Convert.ToBoolean(HDD.GetColumnValue("select mem_value1 from sy_acr_mem where af_row_id = 'ed7b9ed9e0398d20'"));
            // When self-approval is not allowed and the recipient is the submitter, moves to the
            // next rule in sequence and resolves again. For example, a step 0 rule that resolves
            // to the submitter is replaced by the step 1 rule. The recursion stops when there is
            // no next rule or the same row comes back.
            if (!self_approve_editable)
            {
                if (sWorkitem_User == HttpContext.Current.Session["user_afrowid"].ToString())
                {
                    getPreviousOrNextRuleId(drRule, 1);
                    if (drRuleChange != null && drRuleChange != drRule)
                        getWorkitem_User(drRuleChange);
                }
            }
        }
        catch (Exception er)
        {
            LogWriter.WriteLog("getWorkitem_User : Error :" + er.Message);
        }
    }
    private string getTargetUserBasedOnRule(string Rule_Id)
    {
        string sTargetUserId = "";
        try
        {
            string sTargetTitle = getColumnValue("sy_workflow_rules", "af_row_id", Rule_Id, "target_title");
            sTargetUserId = getReportingToUser(HttpContext.Current.Session["user_afrowid"].ToString(), sTargetTitle, 1);
        }
        catch (Exception er)
        {
            LogWriter.WriteLog("getTargetTitleBasedOnRule : Error : " + er.Message);
        }
        return sTargetUserId;
    }

    /// <summary>
    /// Counts the ruleset's rules in the all-rules cache and moves the sequence forward by iRuleNo
    /// only while it is below that count. On a match it stores the row in drRuleChange and returns
    /// its af_row_id. Otherwise drRuleChange keeps its earlier value and an empty string is
    /// returned.
    /// </summary>
    private string getPreviousOrNextRuleId(DataRow drRule,int iRuleNo)
    {
        string strRetVal = "";
        try
        {
            DataRow[] drRuleSequence = dsWorkflow.Tables["rules"].Select("ruleset='" + drRule["ruleset"].ToString() + "'");
            int total_no_of_rules = drRuleSequence.Length;
            // Sequence must parse as an integer, otherwise the catch returns the rule's rule_id
            // column.
            int sequence_no = int.Parse(getColumnValue("rules", "af_row_id", drRule["af_row_id"].ToString(), "sequence"));
            // With sequences 0, 1 and 2, step 0 moves to 1, while step 2 moves to 3, finds no row,
            // and leaves drRuleChange unchanged.
            if (sequence_no < total_no_of_rules)
            {
                sequence_no = sequence_no + iRuleNo;
            }
            drRuleSequence = dsWorkflow.Tables["rules"].Select("ruleset='" + drRule["ruleset"].ToString() + "' and sequence ='" + sequence_no + "'");
            if (drRuleSequence.Length > 0)
            {
                drRuleChange = drRuleSequence[0];
                strRetVal = drRuleSequence[0]["af_row_id"].ToString();
            }
        }
        catch (Exception er)
        {
            // On error the return value falls back to the rule's rule_id column, and drRuleChange
            // is left as it was.
            strRetVal = drRule["rule_id"].ToString();
            LogWriter.WriteLog("getPreviousOrNextRuleId : Error :" + er.Message);
        }
        return strRetVal;
    }
}
