/*
 * Saves records for pages that are described by metadata. ProcessOperation first copies the
 * submitted values into the session's system variables. For INSERT and UPDATE it then applies
 * limitations, fills the audit columns, assigns auto numbers and checks primary values for
 * duplicates before running the statements built by InsertInput or UpdateInput. For DELETE it
 * copies the target row into GlobalValues.dsAudit, runs the DeleteInput statements and then calls
 * any "PAD" page events that point at external DLL methods. When a successful operation's input
 * holds p_dobj_att or p_dobj_mas_detail rows, the object's table is created or altered from its
 * sy_obj_att metadata, and a new table also gets generated sy_pg, sy_pg_ctr and sy_pg_key rows.
 * Results reach callers through ErrorMessage and DeleteMessage, and most helpers log their
 * exceptions and carry on.
 */
using System;
using System.Data;
using System.Web;
using System.Data.SqlClient;
using System.Collections;
using System.Web.UI.HtmlControls;
using System.Security.Cryptography;
using System.Reflection;
using System.IO;
using System.Globalization;

/// <summary>
/// Summary description for Master
/// </summary>
public class Master
{
    #region Global Variables
    /// <summary>
    /// Shared by every method that calls HDD; InsertOperation, UpdateOperation and DeleteOperation
    /// read HDD.ErrorMessage after ExecuteTransaction, so it must be the same instance that ran the
    /// statements. Several helpers create their own HDDatabase instead.
    /// </summary>
    HDDatabase HDD = new HDDatabase();
    /// <summary>
    /// Cleared at the start of each ProcessOperation call. Set by limitation failures,
    /// duplicate-key checks, failed inserts or updates and EditOperation; callers read it through
    /// ErrorMessage.
    /// </summary>
    private string strErrMessage = "";
    /// <summary>
    /// Holds an HTML fragment (an icon image plus text) written only by DeleteOperation.
    /// ProcessOperation never clears it, so it keeps the text of the last delete made on this
    /// instance.
    /// </summary>
    private string sDeleteMessage = "";
    #endregion
    public Master()
    {
    }

    #region Process Operation Functions
    /// <summary>
    /// This function is main function. depending the opration, this function redirect to particular function.
    /// </summary>
    /// <param name="dsePageInfo">it contains all the informations about submited page</param>
    /// <param name="strPageKeys">keys of the record to process</param>
    /// <param name="strOpr">specify the opration name ex. Delete,Insert,Update,Copy</param>
    /// <returns></returns>
    public bool ProcessOperation(DataSet dsePageInfo, string strPageKeys, string strOpr)
    {
        // Passes null as the input DataSet and moves the keys into the fourth argument. Of the
        // switch cases, only DELETE reads strPageKeys.
        return ProcessOperation(dsePageInfo, null, strOpr, strPageKeys);
    }
    /// <summary>
    /// This function is main function. depending the opration, this function redirect to particular function.
    /// </summary>
    /// <param name="dsePageInfo">it contains all the informations about submited page</param>
    /// <param name="dseInputInfo">it contains ionformation about inputs which is created from submited page</param>
    /// <param name="strOpr">specify the opration name ex. Delete,Insert,Update,Copy</param>
    /// <returns></returns>
    public bool ProcessOperation(DataSet dsePageInfo, DataSet dseInputInfo, string strOpr)
    {
        // Supplies an empty key string. A DELETE through this overload splits "" and looks up
        // af_row_id = '' for the audit snapshot.
        return ProcessOperation(dsePageInfo, dseInputInfo, strOpr, "");
    }
    /// <summary>
    /// This function is main function. depending the opration, this function redirect to particular function.
    /// </summary>
    /// <param name="dsePageInfo">it contains all the informations about submited page</param>
    /// <param name="dseInputInfo">it contains ionformation about inputs which is created from submited page</param>
    /// <param name="strOpr">specify the opration name ex. Delete,Insert,Update,Copy</param>
    /// <returns></returns>
    public bool ProcessOperation(DataSet dsePageInfo, DataSet dseInputInfo, string strOpr,string strPageKeys)
    {
        // Starts as true, so an operation name that matches no case (for example "COPY") counts as
        // a success and still starts the workflow and writes the audit log.
        bool blnSuccess = true;
        strErrMessage = "";
        //Before processing any operation, update variable value with present values. Like insert, check for for {MAIN.SalesOrder} variables and update it with present value
        UpdateVariablesWithValues(dsePageInfo, dseInputInfo);

        // The match ignores case, so "insert" and "Insert" take the same path. A null strOpr
        // throws NullReferenceException here, after the session variables were already refreshed,
        // and no audit log is written.
        switch (strOpr.ToUpper())
        {
            case "INSERT":
                // Limitations come first. On failure nothing below runs, the message is already in
                // ErrorMessage, and control drops to the audit log with blnSuccess false.
                blnSuccess = checkLimitations(ref dsePageInfo, ref dseInputInfo, strOpr);
				if (!blnSuccess) break;
				// saveMode true means created_by and created_at are overwritten even if the form
				// supplied them, so a new record always carries the current user and time.
				setDefaultValues(ref dseInputInfo, true);
                // Auto numbers are assigned before the duplicate check, so the generated values
                // are part of what validatePrimaryValues compares.
                manageAutoNumberValues(ref dseInputInfo, dsePageInfo);
                // updateMode false: any existing row holding the same primary value is a conflict,
                // whatever its af_row_id.
                if (validatePrimaryValues(dsePageInfo, dseInputInfo, false))
                    blnSuccess = InsertOperation(dsePageInfo, dseInputInfo);
                else
                    blnSuccess = false;
                break;
            case "UPDATE":
                blnSuccess = checkLimitations(ref dsePageInfo, ref dseInputInfo, strOpr);
            	if (!blnSuccess) break;
				// saveMode false keeps any created_by or created_at value already present and
				// fills only blanks. modified_at and modified_by are always overwritten.
				setDefaultValues(ref dseInputInfo, false);
                // updateMode true: a matching database row is a conflict only when its af_row_id
                // differs from the row being saved, so a record can keep its own key values.
                if (validatePrimaryValues(dsePageInfo, dseInputInfo, true))
                    blnSuccess = UpdateOperation(dsePageInfo, dseInputInfo);
                else
                    blnSuccess = false;
                break;
            case "DELETE":
                // The snapshot has to be taken before the delete, because afterwards the row no
                // longer exists. invokeEvent later hands GlobalValues.dsAudit.Tables[0] to the
                // external event methods.
                getAuditLogData(ref dsePageInfo, strPageKeys);
                blnSuccess = DeleteOperation(dsePageInfo,strPageKeys);
                if (blnSuccess)
                {
                    // Page events run only after a successful delete, and they receive the
                    // snapshot of the deleted row.
                    loadAdvancedfunction(dsePageInfo, dseInputInfo, strOpr, strPageKeys);
               }
                break;
            default:
                break;
        }

        //Code to process workflow
        if (blnSuccess)
        {
            // The workflow runs only after success. It gets both DataSets by ref, so BeginWorkflow
            // may replace them before the audit log sees them.
            Workflow wf = new Workflow();
            wf.BeginWorkflow(ref dsePageInfo, ref dseInputInfo, strOpr);
            wf = null;
        }
        AuditLog auditLog = new AuditLog();
        // Runs whether or not the operation succeeded. The success flag is passed so the log can
        // record failures too.
        auditLog.WriteAuditLog(ref dsePageInfo, ref dseInputInfo, strOpr, blnSuccess);

        auditLog = null;
        return blnSuccess;
    }

    /// <summary>
    /// Walks every input table, then every column, then every row, and matches column names without
    /// regard to case. Example: an insert row whose created_by is "u1" gets the session user
    /// instead, while an update keeps "u1". Blank af_row_id cells each get their own key from
    /// getHashKey. Timestamps are UTC times turned into strings with the server's current culture.
    /// Any exception, such as a missing "user_afrowid" session entry, is logged and stops the
    /// remaining columns and tables, so rows may be left partly filled.
    /// </summary>
    private void setDefaultValues(ref DataSet inputInfo,bool saveMode)
    {
        string pk = "";
        try
        {
            foreach (DataTable dtView in inputInfo.Tables)
            {
                foreach (DataColumn dcol in dtView.Columns)
                {
                    foreach (DataRow dr in dtView.Rows)
                    {
                        switch (dcol.ColumnName.ToLower())
                        {
                            // owner_id is matched on purpose so that it is left exactly as
                            // submitted.
                            case "owner_id":
                                break;
                            case "af_row_id":
                                // An existing key is kept, so rows that already have an af_row_id
                                // are not given a new identity.
                                if (dr[dcol.ColumnName].ToString() != "") break;
                                pk = getHashKey();
                                dr[dcol.ColumnName] = pk;
                                break;
                            case "created_by":
                                if (dr[dcol.ColumnName].ToString() != "" && !saveMode) break;
                                // Needs Session["user_afrowid"]. If it is null, ToString throws,
                                // and the catch below ends the whole pass.
                                dr[dcol.ColumnName] = System.Web.HttpContext.Current.Session["user_afrowid"].ToString();
                                break;
                            case "created_at":
                                if (dr[dcol.ColumnName].ToString() != "" && !saveMode) break;
                                dr[dcol.ColumnName] = System.DateTime.Now.ToUniversalTime().ToString();
                                break;
                            case "modified_at":
                                dr[dcol.ColumnName] = System.DateTime.Now.ToUniversalTime().ToString();
                                break;
                            case "modified_by":
                                dr[dcol.ColumnName] = System.Web.HttpContext.Current.Session["user_afrowid"].ToString();
                                break;
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error in setDefaultValues. Error: " + ex.Message);
        }
    }

    /// <summary>
    /// Wraps Limitations.ApplyLimitations and turns a false result into an error message. If
    /// ApplyLimitations throws, the exception is logged and isValid keeps its starting value of
    /// true, so the operation goes on.
    /// </summary>
    private bool checkLimitations(ref DataSet dsePageInfo, ref DataSet dseInputInfo, string sOperation)
    {
        bool isValid = true;
        try
        {
            Limitations limit = new Limitations();
            string sError = "";
            isValid = limit.ApplyLimitations(ref dsePageInfo, ref dseInputInfo, sOperation, ref sError);
            limit = null;
            if (!isValid)
            {
                // Goes through the ErrorMessage property into strErrMessage. "Record limit
                // exceeded" is used when the limitation gives no text of its own.
                ErrorMessage = (sError == "" ? "Record limit exceeded" : sError);
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("checkLimitations : Error : " + ex.Message);
        }
        return isValid;
    }

    /// <summary>
    /// Each input table is named after a page_id. The Page row gives the physical table name and
    /// the page's af_row_id, and each column's PageCtrl row (matched by that af_row_id and
    /// control_attrib_id) shows whether it is numbered. Example: with a current maximum of 41,
    /// getAutoNumberValue returns "42", and three input rows get 42, 43 and 44. If a column has no
    /// PageCtrl row, Select returns an empty array and [0] throws; the catch then skips every table
    /// not yet handled.
    /// </summary>
    private void manageAutoNumberValues(ref DataSet dseInputInfo,DataSet dsPageInfo)
    {
        try
        {
            foreach (DataTable dtInput in dseInputInfo.Tables)
            {
                string iPageName = dtInput.TableName;
                string iObjTable = dsPageInfo.Tables["Page"].Select("page_id='" + iPageName + "'")[0]["page_table_name"].ToString();
                string iPageID = dsPageInfo.Tables["Page"].Select("page_id='" + iPageName + "'")[0]["af_row_id"].ToString();
                foreach (DataColumn dc in dtInput.Columns)
                {
                    string iCol = dc.ColumnName;
                    string strControlHTML = dsPageInfo.Tables["PageCtrl"].Select("page_id='" + iPageID + "' and control_attrib_id='" + iCol + "'")[0]["control_html"].ToString();
                    // The control_html value is trimmed and lower-cased first, so " AN " counts as
                    // "an".
                    if (strControlHTML.Trim().ToLower() == "an")
                    {
                        string newVal = getAutoNumberValue(iObjTable, iCol);
                        int jj = 0;
                        foreach (DataRow dr in dtInput.Rows)
                        {
                            // Convert.ToInt32 throws FormatException on a non-integer result such
                            // as "42.5". The outer catch logs it and the remaining columns keep
                            // their submitted values.
                            dr[iCol] = Convert.ToInt32(newVal) + jj;
                            jj++;
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("manageAutoNumberValues : Error : " + ex.Message);
        }
    }

    /// <summary>
    /// Asks the database for MAX(column) + 1, with the names in brackets and single quotes doubled.
    /// When the lookup gives an empty string, numbering starts at "1".
    /// </summary>
    private string getAutoNumberValue(string sObjectTable, string Field)
    {
        HDDatabase hd = new HDDatabase();
        string retVal = hd.GetColumnValue("select max([" + Field.Replace("'", "''") + "]) + 1 as AN from [" + sObjectTable.Replace("'", "''") + "]");
        hd = null;
        retVal = retVal == "" ? "1" : retVal;
        return retVal;
    }

    /// <summary>
    /// Only the first Page row is used. The keys are split on GlobalValues.PageSetKeyChar and only
    /// the first part is used as af_row_id, with a null key becoming ''. GlobalValues.dsAudit is
    /// reached through the type name, so it is a static member shared by every request in the
    /// application. It is cleared, then refilled with one table.
    /// </summary>
    private void getAuditLogData(ref DataSet PageInfo, string KeyValue)
    {
        string Command = "Select * from " + PageInfo.Tables["Page"].Rows[0]["page_table_name"].ToString() + " where af_row_id ='" + (KeyValue == null ? "" : KeyValue.Split(GlobalValues.PageSetKeyChar)[0].Replace("'", "''")) + "'";
        GlobalValues.dsAudit.Tables.Clear();
        // Copy gives a table that belongs to no other DataSet, which Tables.Add requires. The
        // page_id argument is passed to GetDataTable with the query.
        GlobalValues.dsAudit.Tables.Add(HDD.GetDataTable(Command, PageInfo.Tables["Page"].Rows[0]["page_id"].ToString()).Copy());
    }

    /// <summary>
    /// For each input table (named after a page_id), the page's sy_obj row gives the physical table
    /// and the is_composite flag. Every attribute marked is_primary in sy_obj_att that appears as a
    /// control_attrib_id in any PageCtrl row is collected. Composite objects compare all those
    /// columns together, and other objects check each column on its own. The first conflict or any
    /// exception returns false. isComposite is declared outside the loop, so its value carries into
    /// the next input table unless that table's sy_obj row sets it again.
    /// </summary>
    private bool validatePrimaryValues(DataSet pageInfo, DataSet inputInfo, bool updateMode)
    {
        bool isComposite = false;
        try
        {
            string pageName = "", objectTable = "", primaryField = "";
            ArrayList arrPrimaryFields = new ArrayList();
            foreach (DataTable dt in inputInfo.Tables)
            {
                pageName = dt.TableName;
                DataRow[] dr = pageInfo.Tables["Page"].Select("page_id='" + pageName + "'");
                for (int i = 0; i < dr.Length; i++)
                {
                    DataSet dsObj = HDD.GetDataset("select * from sy_obj where object_id='" + dr[i]["object_id"].ToString() + "'");
                    if (dsObj.Tables.Count > 0 && dsObj.Tables[0].Rows.Count > 0)
                    {
                        objectTable = dsObj.Tables[0].Rows[0]["object_table"].ToString();
                        // The is_composite column is optional and a blank value means false.
                        // Otherwise bool.Parse accepts only "True" or "False" in any case, so a
                        // stored "1" throws, and the catch returns false.
                        isComposite = (dsObj.Tables[0].Columns.Contains("is_composite")
                            ? (dsObj.Tables[0].Rows[0]["is_composite"].ToString() == ""
                                ? false
                                : bool.Parse(dsObj.Tables[0].Rows[0]["is_composite"].ToString()))
                            : false);
                        DataSet dsObjAtt = HDD.GetDataset("select * from sy_obj_att where object_id='" + dsObj.Tables[0].Rows[0]["af_row_id"].ToString() + "'");
                        // Loops over every PageCtrl row in pageInfo, not just the controls of this
                        // page, so a primary attribute bound on any page in the set is included.
                        foreach (DataRow dr2 in pageInfo.Tables["PageCtrl"].Rows)
                        {
                            DataRow[] drAtt = dsObjAtt.Tables[0].Select("attrib_id='" + dr2["control_attrib_id"].ToString() + "'");
                            if (drAtt.Length > 0)
                            {
                                // A DBNull is_primary is skipped. The Contains test keeps each
                                // attribute only once, even when several controls bind it.
                                if (drAtt[0]["is_primary"] != DBNull.Value
                                    && bool.Parse(drAtt[0]["is_primary"].ToString())
                                    && !arrPrimaryFields.Contains(dr2["control_attrib_id"].ToString()))
                                {
                                    arrPrimaryFields.Add(dr2["control_attrib_id"].ToString());
                                }
                            }
                        }
                    }
                }
                if (arrPrimaryFields.Count > 0)
                {
                    // DataSet table lookup ignores case when only one table matches, so "pageKeys"
                    // and "PageKeys" name the same table. When page keys exist and the request is
                    // not pagewizard.aspx (compared in lower case), the check becomes composite
                    // and the first page key joins the fields.
                    if (pageInfo != null && pageInfo.Tables.Count > 0 && pageInfo.Tables["pageKeys"] != null && pageInfo.Tables["pageKeys"].Rows.Count > 0
                        && HttpContext.Current.Request.Url.AbsoluteUri.ToString() != ""
                        && !HttpContext.Current.Request.Url.AbsoluteUri.ToString().Trim().ToLower().Contains("pagewizard.aspx"))
                    {
                        isComposite = true;
                        // Only the first PageKeys row is added.
                        primaryField = pageInfo.Tables["PageKeys"].Rows[0]["attrib_id"].ToString();
                        if (!arrPrimaryFields.Contains(primaryField))
                            arrPrimaryFields.Add(primaryField);
                    }
                    if (!isComposite)
                    {
                        if (!check4singleColumns(ref arrPrimaryFields, dt, ref updateMode, objectTable, pageInfo))
                            return false;
                    }
                    else if (!check4CompositeColumns(ref arrPrimaryFields, dt, ref updateMode, objectTable))
                    {
                        return false;
                    }
                }
                // Cleared so that each input table is checked against its own primary fields only.
                arrPrimaryFields = new ArrayList();
            }
            return true;
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("validatePrimaryValues : Error : " + ex.Message);
            return false;
        }
    }
    /// <summary>
    /// Joins the key column names with commas and reads af_row_id plus those columns for every row
    /// of the table. Each input row's values are joined with a trailing comma and compared,
    /// ignoring case, with each database row joined the same way. Example: keys order_no and
    /// line_no; input "A1","2" gives "a1,2," when lowered, which equals the stored "A1,2,", so an
    /// insert fails. An update fails only if the stored af_row_id differs. An empty table returns
    /// true.
    /// </summary>
    private bool check4CompositeColumns(ref ArrayList primaryFields,DataTable dt, ref bool updateMode,string object_table)
    {
        string key = "",value = "",dbValue = "";
        for (int i = 0; i < primaryFields.Count; i++)
        {
            key += primaryFields[i].ToString() + ",";
        }
        key = key.TrimEnd(',');
        DataSet dsDB = HDD.GetDataset("select af_row_id," + key + "  from [" + object_table + "]");
        if (dsDB.Tables[0].Rows.Count > 0)
        {
            foreach (DataRow dr in dt.Rows)
            {
                dbValue = "";
                for (int i = 0; i < primaryFields.Count; i++)
                {
                    dbValue+=dr[primaryFields[i].ToString()].ToString()+",";
                }
                foreach (DataRow drDB in dsDB.Tables[0].Rows)
                {
                    value = "";
                    for (int i = 0; i < primaryFields.Count; i++)
                    {
                        value += drDB[primaryFields[i].ToString()].ToString() + ",";
                    }
                    if (value.ToLower() == dbValue.ToLower())
                    {
                        if (updateMode == false)
                        {
                            // The message lists the key column names, not the values entered.
                            strErrMessage = " Data entered already exists in " + key;
                            return false;
                        }
                        else
                        {
                            if (drDB["af_row_id"].ToString() != dr["af_row_id"].ToString())
                            {
                                strErrMessage = " Data entered already exists in " + key;
                                return false;
                            }
                        }
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Checks each primary field on its own for every input row. The first query compares the value
    /// as a quoted string. If that finds nothing and the value parses as a decimal, the query is
    /// repeated with an unquoted number. Example: on update, row X entering code "C1" passes if the
    /// matching stored row is X, and fails with "C1 already exists in tbl.code" if it is another
    /// row. The update test compares only the first matching database row.
    /// </summary>
    private bool check4singleColumns(ref ArrayList primaryFields, DataTable dt, ref bool updateMode, string object_table, DataSet dsPageInfo)
    {
        //Changes are done to check for duplication when data is entered from detail page
        for (int i = 0; i < primaryFields.Count; i++)
        {
            foreach (DataRow dr in dt.Rows)
            {
                //try with string
                DataSet dsDB = HDD.GetDataset("select af_row_id,[" + primaryFields[i].ToString() + "]  from [" + object_table + "] where [" + primaryFields[i].ToString() + "]='" + dr[primaryFields[i].ToString()].ToString().Replace("'", "''") + "'");
                if (dsDB.Tables[0].Rows.Count < 1)
                {
                    //this means it is number ie. int values
                    decimal numValue;
                    // Parses with InvariantCulture and NumberStyles.Float, so "12.5", "-3" and
                    // "1e2" qualify but "1,000" does not, whatever the server culture.
                    if (decimal.TryParse(dr[primaryFields[i].ToString()].ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out numValue))
                        dsDB = HDD.GetDataset("select af_row_id,[" + primaryFields[i].ToString() + "]  from [" + object_table + "] where [" + primaryFields[i].ToString() + "]=" + dr[primaryFields[i].ToString()].ToString().Replace("'", "''"));
                }
                if (dsDB.Tables[0].Rows.Count > 0)
                {
                    //Here dsDB contains values are created already in database

                    bool bMaster = false; //Checks whether it is a master object
                    // Tables["pageCtrl"] and Tables["PageCtrl"] resolve to the same table, since
                    // the lookup ignores case when only one name matches.
                    if (dsPageInfo != null && dsPageInfo.Tables["pageCtrl"] != null && dsPageInfo.Tables["PageCtrl"].Rows.Count > 0)
                    {
                        DataRow[] drMain = dsPageInfo.Tables["PageCtrl"].Select("control_attrib_id='" + primaryFields[i].ToString() + "'");
                        // A non-blank control_bind_id marks a control bound to a master object,
                        // and then the message names the field instead of the raw submitted value.
                        if (drMain.Length > 0 && drMain[0]["control_bind_id"].ToString().Trim() != "")
                        {
                            bMaster = true;
                        }
                    }
                    if (updateMode == false)
                    {
                        //put value from last values in error message
                        //Changes to reflect primary values from master objects
                        if (bMaster)
                        {
                            // Insert mode: any match is a conflict, and this branch returns at
                            // once without checking the remaining rows or fields.
                            strErrMessage = "Data in " + primaryFields[i].ToString() + " already exists in " + object_table + "." + primaryFields[i].ToString();
                        }
                        else
                        {
                            strErrMessage = dr[primaryFields[i].ToString()].ToString() + " already exists in " + object_table + "." + primaryFields[i].ToString();
                        }
                        return false;
                    }
                    else
                    {
                        //Updation is happening
                        //Check whether updating is present or it is different
                        //if its different, stop
                        if (dsDB.Tables[0].Rows[0]["af_row_id"].ToString() != dr["af_row_id"].ToString())
                        {
                            //Changes to reflect primary values from master objects
                            if (bMaster)
                            {
                                // Reached in update mode only when the first matching database row
                                // has a different af_row_id from the submitted row.
                                strErrMessage = "Data in " + primaryFields[i].ToString() + " already exists in " + object_table + "." + primaryFields[i].ToString();
                            }
                            else
                            {
                                strErrMessage = dr[primaryFields[i].ToString()].ToString() + " already exists in " + object_table + "." + primaryFields[i].ToString();
                            }
                            return false;
                        }
                    }
                }
            }
        }       
        return true;
    }
    /// <summary>
    /// Used to edit the data by using EditTableData and EditPageData for getting information about input data
    /// </summary>
    /// <param name="dsePageInfo">it contains informaion about the page</param>
    /// <param name="frmObj">page</param>
    /// <param name="strKeys">keys use to filter the data</param>
    /// <returns></returns>
    public bool EditOperation(DataSet dsePageInfo, HtmlForm frmObj, string strKeys)
    {

        // Delegates loading to LoadEditPage.LoadEditData and copies its ErrorMessage on failure.
        // This path skips ProcessOperation, so it starts no workflow and writes no audit log.
        bool blnRes = true;
        LoadEditPage editPage = new LoadEditPage();
        blnRes = editPage.LoadEditData(dsePageInfo, frmObj, strKeys);
        if (!blnRes)
            strErrMessage = editPage.ErrorMessage;
        return blnRes;
    }
    /// <summary>
    /// Get deleted statement from DeleteInput().DeleteOperation() function and execut it.
    /// </summary>
    /// <param name="dsePageInfo">it contains informaion about the page</param>
    /// <param name="strKeys">ketys for filter the record to delete</param>
    /// <returns></returns>
    private bool DeleteOperation(DataSet dsePageInfo, string strKeys)
    {

        // DeleteInput builds the statement list from the page info and keys. All of the statements
        // go to a single ExecuteTransaction call tagged "DELETE", with no input DataSet.
        bool blnDeleteStatus = true;
        DeleteInput deleteInput = new DeleteInput();
        ArrayList arDeleteStatements = deleteInput.DeleteOperation(dsePageInfo, strKeys);
        // The result picks which HTML message DeleteMessage returns. The image paths are relative
        // to the current page.
        blnDeleteStatus = HDD.ExecuteTransaction(arDeleteStatements, "DELETE",dsePageInfo,null);
        if (!blnDeleteStatus)
            sDeleteMessage = "<img src=\"Images/error.gif\" alt=\"Error\"></img>&nbsp;" + HDD.ErrorMessage;
        else
            sDeleteMessage = "<img src=\"Images/tick4.gif\" alt=\"Information\"></img>&nbsp;Deleted Successfully";
        return blnDeleteStatus;
    }
    public bool InsertOperation(DataSet dsePageInfo, DataSet dseInputInfo)
    {

        // Public, so a direct caller skips the limitations, defaults, auto numbers and duplicate
        // checks that ProcessOperation applies first. InsertInput builds the commands, and they
        // run as one "INSERT" transaction.
        bool blnRes = true;
        ArrayList arInsertCmds = new ArrayList();
        InsertInput insInput = new InsertInput();
        arInsertCmds = insInput.InsertOperation(dsePageInfo, dseInputInfo);

        blnRes = HDD.ExecuteTransaction(arInsertCmds, "INSERT",dsePageInfo,dseInputInfo );
        // Metadata follow-up runs only after a successful insert, and its return value is not
        // checked.
        if (blnRes)
            PageSetInsertProcess(dsePageInfo, dseInputInfo);
        if (!blnRes)
            strErrMessage = HDD.ErrorMessage;
        return blnRes;
    }

    /// <summary>
    /// This function will execute automatically during page set insert. This function will modify the object schema as well 
    /// as create the default pages for the newly created objects
    /// </summary>
    public bool PageSetInsertProcess(DataSet dsePageInfo, DataSet dseInputInfo)
    {
        // Always returns true. p_dobj_att takes precedence, and p_dobj_mas_detail is used only
        // when the former is absent. Only the first row is acted on, because the loop breaks after
        // one pass.
        bool blnRes = false;
        //rebuilds the object 
        DataTable dt = dseInputInfo.Tables["p_dobj_att"];
        if (dt == null)
            dt = dseInputInfo.Tables["p_dobj_mas_detail"];
        if(dt != null)
        {
            foreach (DataRow dr in dt.Select())
            {
                // The row's object_id holds an sy_obj af_row_id. getMasterField turns it into the
                // object's object_id, and generateTableAndPage receives both.
                string objTable = getMasterField("object_id", dr["object_id"].ToString(), "sy_obj");
                string objID = dr["object_id"].ToString();
                // The false passed for updateMode has no effect, because generateTableAndPage
                // replaces it with whether the table already exists.
                generateTableAndPage(objTable, objID, false);
                break;
            }
        }
        blnRes = true;
        return blnRes;
    }

    private string getMasterField(string field, string value, string tableName)
    {
        try
        {
            // The value has its quotes doubled, while field and tableName go into the query as
            // given. The lookup is always made against af_row_id.
            string sqlFields = "select " + field + " from " + tableName + " where af_row_id='" + (value == null ? "" : value.Replace("'", "''")) + "'";
            HDDatabase hdTemp = new HDDatabase();
            DataSet dsTemp = hdTemp.GetDataset(sqlFields);
            hdTemp = null;
            if (dsTemp.Tables.Count > 0)
            {
                // When the query returns a table with no rows, Rows[0] throws, and the catch logs
                // it and returns "".
                return dsTemp.Tables[0].Rows[0][field].ToString();
            }
            else
                return "";
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error " + ex.Message + " in getMasterField Function");
            return "";
        }
    }

    public bool UpdateOperation(DataSet dsePageInfo, DataSet dseInputInfo)
    {

        // UpdateInput builds the commands, and they run as one "UPDATE" transaction. Unlike
        // InsertOperation, the follow-up block below runs whatever blnRes is, and only afterwards
        // is the error message copied.
        bool blnRes = true;
        ArrayList arUpdateCmds = new ArrayList();
        UpdateInput updtInput = new UpdateInput();
        arUpdateCmds = updtInput.UpdateOperation(dsePageInfo, dseInputInfo);
        blnRes = HDD.ExecuteTransaction(arUpdateCmds, "UPDATE",dsePageInfo, dseInputInfo);

        //execute post update case
        DataTable dt = dseInputInfo.Tables["p_dobj_att"];
        if (dt == null)
            dt = dseInputInfo.Tables["p_dobj_mas_detail"];
        if (dt != null)
        {
            // As in PageSetInsertProcess, only the first row leads to a table and page rebuild.
            foreach (DataRow dr in dt.Rows)
            {
                string objTable = getMasterField("object_id", dr["object_id"].ToString(), "sy_obj");
                string objID = dr["object_id"].ToString();
                generateTableAndPage(objTable, objID, false);
                break;
            }
        }
        if (!blnRes)
            strErrMessage = HDD.ErrorMessage;
        return blnRes;
    }

    private void verifyColumnsInObject(DataSet pageInfo, DataSet inputInfo)
    {
        // Returns quietly when the Page table is missing. Otherwise it checks the object behind
        // every Page row.
        if (!pageInfo.Tables.Contains("Page"))
            return;
        foreach (DataRow dr in pageInfo.Tables["Page"].Rows)
        {
            verifyColumnsInObject(pageInfo, inputInfo, dr["page_table_name"].ToString(), dr["object_id"].ToString());
        }
    }

    /// <summary>
    /// Reads the attribute metadata for objId and one row of objName to learn its current columns.
    /// Each attribute whose attrib_name is not a column gets ALTER TABLE ADD, with a type from
    /// _getDataType. Columns.Contains ignores case. Any exception, including a failed ALTER, ends
    /// the method without logging.
    /// </summary>
    private void verifyColumnsInObject(DataSet pageInfo, DataSet inputInfo, string objName, string objId)
    {
        try
        {
            ArrayList columns = new ArrayList(), dataSize = new ArrayList(), dataType = new ArrayList();
            HDDatabase objDB = new HDDatabase();
            DataSet dsTemp = new DataSet();

            objId = objId.Replace("'", "''");
            objName = objName.Replace("'", "''");

            dsTemp = objDB.GetDataset("select * from sy_obj_att where object_id='" + objId + "'");
            DataSet dsObjAtt = new DataSet();
            // TOP 1 is used only for the column list. A filled DataSet still carries the columns
            // when the table has no rows.
            dsObjAtt = objDB.GetDataset("select TOP 1 * from [" + objName + "]");
            foreach (DataRow DRtemp in dsTemp.Tables[0].Rows)
            {
                if (!dsObjAtt.Tables[0].Columns.Contains(DRtemp["attrib_name"].ToString()))
                {
                    columns.Add(DRtemp["attrib_name"].ToString());
                    dataSize.Add(DRtemp["attrib_size"]);
                    dataType.Add(DRtemp["attrib_data_type"].ToString());
                }
            }
            if (columns.Count > 0)
            {
                string alterCommand = "";
                for (int i = 0; i < columns.Count; i++)
                {
                    alterCommand = "ALTER TABLE [" + objName + "] ADD [" + columns[i].ToString() + "] " + _getDataType(dataType[i].ToString(), dataSize[i].ToString());
                    objDB.ExecuteCmdObj(new SqlCommand(alterCommand));
                }
            }
            objDB = null;
        }
        catch (Exception expVC)
        {
        }
    }
    /// <summary>
    /// Maps a two-letter type code (case-insensitive) to a SQL type, and any unknown code falls
    /// back to nvarchar of the given length. Example: ("dc", "10") gives " decimal(16,2)" and
    /// ("TX", "50") gives " nvarchar(50)". Every branch sets a non-empty value, so the result
    /// always starts with a space.
    /// </summary>
    private string _getDataType(string inpDataType, string inpLength)
    {
        string retVal = "";
        switch (inpDataType.ToUpper())
        {
            case "NU":
                retVal = "int"; break;
            case "DT":
                retVal = "datetime"; break;
            case "TX":
                retVal = "nvarchar(" + inpLength + ")"; break;
            case "BO":
                retVal = "boolean"; break;
            case "DC":
            case "FL":
                retVal = "decimal(16,2)"; break;
            default:
                retVal = "nvarchar(" + inpLength + ")"; break;
                
        }
        return (retVal.Length > 0 ? " " + retVal : retVal);
    }

    #endregion
    #region Get and Set Private Variables
    /// <summary>
    /// Read by callers after ProcessOperation, InsertOperation, UpdateOperation or EditOperation
    /// returns false. checkLimitations also writes through this setter.
    /// </summary>
    public string ErrorMessage
    {
        get
        {
            return strErrMessage;
        }
        set
        {
            strErrMessage = value;
        }
    }
    /// <summary>
    /// HTML status text from the last DeleteOperation on this instance.
    /// </summary>
    public string DeleteMessage
    {
        get
        {
            return sDeleteMessage;
        }
        set
        {
            sDeleteMessage = value;
        }
    }
    public DataTable map_datatype()
    {
        // Pairs the members of the sy_acr entry with acr_id 1 and those of the entry with acr_id 3
        // that share a mem_id. This yields the object type code, its description, the database
        // type list and the control_html. getDataTypeCode and getDataType search this table by
        // description.
        string strcommand = "select obj_datatype.mem_id obj_datatype, obj_datatype.mem_name as obj_datatype_desc,db_datatype.mem_name as db_datatype, db_datatype.mem_value1 as control_html from (select *  from sy_acr_mem where acr_id=(select af_row_id from sy_acr where acr_id=1)) as obj_datatype,(select *  from sy_acr_mem where acr_id=(select af_row_id from sy_acr where acr_id=3)) as db_datatype where obj_datatype.mem_id=db_datatype.mem_id";
        DataTable dtview = HDD.GetDataTable(strcommand);
        return dtview;
    }
    #endregion
    #region alter object
    /// <summary>
    /// Brings an existing table in line with sy_obj_att (plus the master-detail link fields).
    /// Attributes missing from the table are added, attributes already present get ALTER COLUMN to
    /// their current type, and table columns with no attribute are dropped, in that order. A blank
    /// attrib_size is read as 50. Each statement runs separately and not in a transaction, so an
    /// error stops the rest and leaves the earlier changes in place. The error is logged.
    /// </summary>
    private void _alterObject(string objId, string afRowID, string tableName)
    {
        try
        {
            string createCommand = "", datatypecommand = "", Columndesc = "";
            ArrayList columns = new ArrayList(), columnCreators = new ArrayList(),columnsToDrop = new ArrayList();
            ArrayList acrMemC = new ArrayList(), alterCreators = new ArrayList();
            HDDatabase objDB = new HDDatabase();
            DataSet dsTemp = new DataSet();
            objId = objId.Replace("'", "''");
            tableName = tableName.Replace("'", "''");

            //changes the DB data types to default types for standard objects
            dsTemp = objDB.GetDataset("select attrib_name, attrib_id, attrib_data_type,is_key, case when (attrib_size='' or  attrib_size is null) then '50' else  attrib_size end as attrib_size, b.mem_name as db_datatype from sy_obj_att a , (select * from sy_acr_mem where acr_id=(select af_row_id from sy_acr where acr_id=3)) as b where object_id = '" + afRowID.Replace("'", "''") + "' and a.attrib_data_type = b.mem_id order by attrib_seq");
            addMasterDetailFields(ref dsTemp, afRowID, objId);
            DataSet dsObjAtt = new DataSet();
            dsObjAtt = objDB.GetDataset("select TOP 1 * from [" + tableName + "]");
            foreach (DataRow DRtemp in dsTemp.Tables[0].Rows)
            {
                // Matches on attrib_id, while verifyColumnsInObject matches on attrib_name.
                if (!dsObjAtt.Tables[0].Columns.Contains(DRtemp["attrib_id"].ToString()))
                {
                    columns.Add(DRtemp["attrib_id"].ToString());
                    datatypecommand = DRtemp["db_datatype"].ToString();
                    // db_datatype may be a comma list, and then only the first entry is kept,
                    // unless the text contains IDENTITY or decimal, where the comma belongs to the
                    // type. Example: "nvarchar,nchar,ntext" becomes "nvarchar", and because it
                    // contains "char" the size is added, giving " nvarchar(20)". "decimal(16,2)"
                    // stays whole.
                    if (datatypecommand.IndexOf(',') > 0 && datatypecommand.IndexOf("IDENTITY") < 0 && datatypecommand.ToLower().IndexOf("decimal") < 0)
                        datatypecommand = datatypecommand.Substring(0, datatypecommand.IndexOf(','));
                    Columndesc = (datatypecommand.ToLower().Contains("char") ? "(" + DRtemp["attrib_size"].ToString() + ")" : "");
                    columnCreators.Add(" " + datatypecommand + Columndesc);
                }
                else
                {
                    acrMemC.Add(DRtemp["attrib_id"].ToString());
                    datatypecommand = DRtemp["db_datatype"].ToString();
                    if (datatypecommand.IndexOf(',') > 0 && datatypecommand.IndexOf("IDENTITY") < 0 && datatypecommand.ToLower().IndexOf("decimal") < 0)
                        datatypecommand = datatypecommand.Substring(0, datatypecommand.IndexOf(','));
                    Columndesc = (datatypecommand.ToLower().Contains("char") ? "(" + DRtemp["attrib_size"].ToString() + ")" : "");
                    alterCreators.Add(" " + datatypecommand + Columndesc);
                }
            }
            bool found = false;
            // Any column of the live table with no matching attrib_id (compared ignoring case) is
            // marked for DROP COLUMN, together with its data.
            foreach (DataColumn dccol in dsObjAtt.Tables[0].Columns)
            {
                found = false;
                foreach (DataRow dr in dsTemp.Tables[0].Rows)
                {
                    if (dr["attrib_id"].ToString().ToLower() == dccol.ColumnName.ToLower())
                    {
                        found = true; break;
                    }
                }
                if (!found)
                    columnsToDrop.Add(dccol.ColumnName);
            }
            if (columns.Count > 0)
            {
                createCommand = "";
                for (int i = 0; i < columns.Count; i++)
                {
                    createCommand = "ALTER TABLE [" + tableName + "] ADD [" + columns[i].ToString() + "]" + columnCreators[i].ToString();
                    objDB.ExecuteCmdObj(new SqlCommand(createCommand));
                }
            }
            if (acrMemC.Count > 0)
            {
                createCommand = "";
                for (int i = 0; i < acrMemC.Count; i++)
                {
                    createCommand = "ALTER TABLE [" + tableName + "] ALTER COLUMN [" + acrMemC[i].ToString() + "]" + alterCreators[i].ToString();
                    objDB.ExecuteCmdObj(new SqlCommand(createCommand));
                }
            }

            if (columnsToDrop.Count > 0)
            {
                createCommand = "";
                for (int i = 0; i < columnsToDrop.Count; i++)
                {
                    createCommand = "ALTER TABLE [" + tableName + "] DROP COLUMN [" + columnsToDrop[i].ToString() + "]";
                    objDB.ExecuteCmdObj(new SqlCommand(createCommand));
                }

            }
            objDB = null;
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error " + ex.Message + " in _alterobject Function");
        }
    }
    /// <summary>
    /// Appends one synthetic attribute row for each sy_obj_mas_detail link of the object: type TX,
    /// not a key, size 20, and the nvarchar-first type list that callers cut to nvarchar(20).
    /// dsInp.Tables[0] must already have the columns set here, as the queries in _alterObject and
    /// generateTableAndPage do. objId is not read.
    /// </summary>
    private void addMasterDetailFields(ref DataSet dsInp, string afRowId, string objId)
    {
        //This function will add the masger detail fields as children in object. This will be used to create columns in data table and rebuild the page.
        string sqlCmd = "select * from sy_obj_mas_detail where object_id='" + (afRowId == null ? "" : afRowId.Replace("'", "''")) + "'";
        HDDatabase hd = new HDDatabase();
        DataSet ds = hd.GetDataset(sqlCmd);
        hd = null;
        foreach (DataRow dr in ds.Tables[0].Rows)
        {
            DataRow drTemp = dsInp.Tables[0].NewRow();
            drTemp["attrib_name"] = dr["attrib_id"];
            drTemp["attrib_id"] = dr["attrib_id"];
            drTemp["attrib_data_type"] = "TX";
            drTemp["is_key"] = false;
            drTemp["attrib_size"] = 20;
            drTemp["db_datatype"] = "nvarchar,nchar,ntext,varchar,char,varbinary";
            dsInp.Tables[0].Rows.Add(drTemp);
        }
    }
    /// <summary>
    /// objId is sy_obj.object_id and afRowID is its af_row_id. A blank object_table falls back to
    /// "ap_" plus objId, so object "cust" becomes table ap_cust. A missing table is created from
    /// the attribute metadata, and page controls are generated unless the request path contains
    /// "PageWizard.aspx" (case-sensitive). An existing table goes to _alterObject instead.
    /// Exceptions are logged and return false, which can leave work half done, for example a
    /// created table without its page.
    /// </summary>
    private bool generateTableAndPage(string objId, string afRowID, bool updateMode)
    {
        string tableName = "";
        string createCommand = "";
        string datatypecommand = "", Columndesc = "";
        ArrayList columns = new ArrayList();
        try
        {
            //Statement to get default table name if it is defined
            DataSet dsTemp = new DataSet();
            HDDatabase objDB = new HDDatabase();
            dsTemp = objDB.GetDataset("select object_table from sy_obj where object_id='" + objId.Replace("'", "''") + "'");
            // An unknown object_id returns false before any change is made.
            if (dsTemp.Tables[0].Rows.Count < 1)
                return false;
            tableName = dsTemp.Tables[0].Rows[0]["object_table"].ToString();
            if (tableName == "")
                tableName = "ap_" + objId;

            //Check whether the table already exists
            dsTemp = objDB.GetDataset("select * from sysobjects where type='u' and name='" + tableName.Replace("'", "''") + "'");
            bool tableExists = dsTemp.Tables[0].Rows.Count > 0;

            // The caller's updateMode is replaced here, so it is the table's existence alone that
            // picks the branch.
            updateMode = tableExists;
            if (!updateMode)
            {
                if (tableExists)
                    return false;

                // Must run before the attribute query below, so that the af_row_id and standard
                // attributes it inserts become columns of the new table. The returned names are
                // later used to hide those controls.
                columns = createDefaultColumns(objId, afRowID);
                dsTemp = objDB.GetDataset("select attrib_name, attrib_id, attrib_data_type,is_key, case when (attrib_size='' or  attrib_size is null) then '50' else  attrib_size end as attrib_size, b.mem_name as db_datatype from sy_obj_att a , (select * from sy_acr_mem where acr_id=(select af_row_id from sy_acr where acr_id=3)) as b where object_id = '" + afRowID.Replace("'", "''") + "' and a.attrib_data_type = b.mem_id order by attrib_seq");
                addMasterDetailFields(ref dsTemp, afRowID, objId);
                foreach (DataRow DRtemp in dsTemp.Tables[0].Rows)
                {
                    datatypecommand = DRtemp["db_datatype"].ToString();
                    if (datatypecommand.IndexOf(',') > 0 && datatypecommand.IndexOf("IDENTITY") < 0 && datatypecommand.ToLower().IndexOf("decimal") < 0)
                        datatypecommand = datatypecommand.Substring(0, datatypecommand.IndexOf(','));
                    Columndesc = (datatypecommand.ToLower().Contains("char") ? "(" + DRtemp["attrib_size"].ToString() + ")" : "");
                    createCommand = createCommand + " [" + DRtemp["attrib_id"].ToString() + "] " + datatypecommand + Columndesc + ",";
                }

                // Trim and then TrimEnd(',') remove the comma after the last column. Example: "
                // [af_row_id] nvarchar(20), [qty] int," gives "create table [ap_cust] ([af_row_id]
                // nvarchar(20), [qty] int)".
                createCommand = "create table [" + tableName + "] (" + createCommand.Trim().TrimEnd(',') + ")";

                objDB.ExecuteCmdObj(new SqlCommand(createCommand));
                // This test is case-sensitive, unlike the lower-cased pagewizard.aspx test in
                // validatePrimaryValues.
                if (HttpContext.Current.Request.Path.IndexOf("PageWizard.aspx") == -1)
                    createPageControls(objId, afRowID, columns, false);
            }
            else
            {
                if (!tableExists)
                    return false;
                _alterObject(objId, afRowID, tableName);
            }
            objDB = null;
            return true;
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error " + ex.Message + " in generateTableAndPage Function");
            return false;
        }
    }
    #endregion
    #region alter page
    private void _updateChildRecordsWithObjectID(string objectId, string afRowId, ref HDDatabase hd)
    {
        try
        {
            // Sets object_id to afRowId on the sy_obj_att row whose own af_row_id is afRowId.
            // objectId is not read, and failures are logged under the name _updateKeyField.
            hd.ExecuteCmdObj(new SqlCommand("update sy_obj_att set object_id='" + afRowId + "' where af_row_id='" + afRowId + "'"));
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error in _updateKeyField function. Error: " + ex.Message);
        }
    }

    /// <summary>
    /// Finds the highest attrib_seq for the object and clears is_Key on all its attributes. It then
    /// inserts af_row_id as the only key attribute, followed by one attribute per sy_acr_mem member
    /// of the fixed acr_id in the query, in mem_seq order. Example: with a maximum seq of 5,
    /// af_row_id gets 6 and the members get 7, 8 and so on. It returns the inserted attribute ids.
    /// After an exception it returns the ids inserted so far, and the exception is logged.
    /// </summary>
    private ArrayList createDefaultColumns(string objectId, string afRowID)
    {
        HDDatabase hd = new HDDatabase();
        int iSeq = 0;
        DataSet dsObjAttMemo, dsAttrib, dsTemp;
        string insertSQL = "";
        ArrayList myList = new ArrayList();
        try
        {
            dsTemp = hd.GetDataset("select max(attrib_seq) from sy_obj_att where object_id='" + afRowID.Replace("'", "''") + "'");
            if (dsTemp != null)
            {
                try
                {
                    // With no attributes, MAX returns NULL, and DBNull.ToString() is "", so
                    // Convert.ToInt32 throws and the inner catch sets the sequence to 0.
                    iSeq = dsTemp.Tables[0].Rows.Count > 0 ? Convert.ToInt32(dsTemp.Tables[0].Rows[0][0].ToString()) : 0;
                }
                catch (Exception exp)
                {
                    iSeq = 0;
                }
            }
            // Runs before the inserts, so the af_row_id attribute added next ends up as the
            // object's only key.
            _updateKeyField(objectId, afRowID, ref hd);
            iSeq++;
            // UtcNow is joined into the SQL with the current culture's date format, and the
            // created_by, modified_by and owner_id values all come from Session["user_afrowid"].
            insertSQL = "insert into sy_obj_att(af_row_id,object_id,attrib_id,is_Key,attrib_seq,attrib_name,attrib_data_type,attrib_size" +
                ",created_by,modified_by,owner_id,created_at,modified_at) values('" + getHashKey() + "','" + afRowID.Replace("'", "''") + "','af_row_id',1," + iSeq + ",'af_row_id','TX','20','"
                + HttpContext.Current.Session["user_afrowid"].ToString() + "','" + HttpContext.Current.Session["user_afrowid"].ToString() + "','"
                + HttpContext.Current.Session["user_afrowid"].ToString() + "','"
                + DateTime.UtcNow + "','" + DateTime.UtcNow + "')";

            myList.Add("af_row_id");
            hd.ExecuteCmdObj(new SqlCommand(insertSQL));

            dsObjAttMemo = hd.GetDataset("select * from sy_acr_mem where acr_id='cee69885ce44589c' order by mem_seq");
            dsAttrib = new DataSet();
            dsAttrib.Tables.Add(map_datatype().Copy());
            foreach (DataRow DRTemp in dsObjAttMemo.Tables[0].Rows)
            {
                iSeq++;
                insertSQL = "insert into sy_obj_att(af_row_id,object_id,attrib_id,is_Key,attrib_seq,attrib_name,attrib_data_type,attrib_size" +
                    ",created_by,modified_by,owner_id,created_at,modified_at) values('" + getHashKey() + "','"
                    + afRowID.Replace("'", "''") + "','" + DRTemp["mem_id"].ToString() + "',0," + iSeq + ",'" + DRTemp["mem_name"].ToString()
                    + "','" + getDataTypeCode(DRTemp["mem_value1"].ToString(), dsAttrib.Tables[0]) + "',"
                    + (DRTemp["mem_value2"].ToString() == "" ? "null" : "'" + DRTemp["mem_value2"].ToString() + "'") + ",'"
                    + HttpContext.Current.Session["user_afrowid"].ToString() + "','" + HttpContext.Current.Session["user_afrowid"].ToString() + "','"
                    + HttpContext.Current.Session["user_afrowid"].ToString() + "','"
                    + DateTime.UtcNow + "','" + DateTime.UtcNow + "')";

                myList.Add(DRTemp["mem_id"].ToString());
                hd.ExecuteCmdObj(new SqlCommand(insertSQL));
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error in createDefaultColumns function. Error: " + ex.Message);
        }
        finally
        {
            dsObjAttMemo = null;
            dsAttrib = null;
            dsTemp = null;
            hd = null;
        }
        return myList;
    }

    /// <summary>
    /// A new ScreenReader is made for each call. Its getHashKey result is used as the af_row_id of
    /// new rows throughout this class.
    /// </summary>
    private string getHashKey()
    {
        ScreenReader objSR = new ScreenReader();
        string hashKey = objSR.getHashKey();
        objSR = null;
        return hashKey;
    }

    private void _updateKeyField(string objId, string afRowId, ref HDDatabase hd)
    {
        try
        {
            // Clears the key flag on every attribute of the object, which is found by its
            // af_row_id. objId is not read.
            hd.ExecuteCmdObj(new SqlCommand("update sy_obj_att set is_Key=0 where object_id='" + afRowId.Replace("'", "''") + "'"));//make all the fields created to False in is_key column;            
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error in _updateKeyField function. Error: " + ex.Message);
        }

    }

    /// <summary>
    /// Builds "[mem_id] [type] NULL" fragments from the sy_acr_mem rows with acr_id 23 and splices
    /// them in before the last character of createCommand, which is expected to be ")". Only types
    /// containing "varchar" get a size. Example: "create table [t] ([a] int)" plus member x of
    /// nvarchar size 10 gives "create table [t] ([a] int,[x] [nvarchar](10) NULL)". Exceptions are
    /// logged and leave createCommand as it was at that point.
    /// </summary>
    private void getDefaultFields(ref string createCommand)
    {
        HDDatabase hd = new HDDatabase();
        string additionalFlds = "", datatypecommand = "";
        DataSet ds, dsAttrib;
        try
        {
            dsAttrib = new DataSet();
            dsAttrib.Tables.Add(map_datatype().Copy());
            ds = hd.GetDataset("select * from sy_acr_mem where acr_id=23 order by mem_seq");
            foreach (DataRow DRTemp in ds.Tables[0].Rows)
            {
                additionalFlds = additionalFlds + "[" + DRTemp["mem_id"].ToString() + "]";
                datatypecommand = getDataType(DRTemp["mem_value1"].ToString(), dsAttrib.Tables[0]);
                additionalFlds = additionalFlds + " [" + datatypecommand + "]";
                if (datatypecommand.ToLower().IndexOf("varchar") > -1)
                {
                    additionalFlds = additionalFlds + "(" + DRTemp["mem_value2"].ToString() + ")";
                }
                additionalFlds += " NULL,";
            }
            additionalFlds = (additionalFlds.Length > 0 ? "," + additionalFlds.TrimEnd(',') : "");
            if (additionalFlds.Length > 0)
            {
                createCommand = createCommand.TrimEnd().Substring(0, createCommand.Length - 1);
                createCommand = createCommand + additionalFlds + ")";
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error in getDefaultFields function. Error: " + ex.Message);
        }
        finally
        {
            ds = null;
            dsAttrib = null;
            hd = null;
        }
    }

    /// <summary>
    /// Finds the map_datatype row whose description matches code (ignoring case) and returns
    /// obj_datatype up to the first comma. Example: description "Text" with obj_datatype "TX"
    /// returns "TX". An empty table returns "", and no match returns code unchanged.
    /// </summary>
    private string getDataTypeCode(string code, DataTable dtView)
    {
        if (dtView.Rows.Count < 1)
            return "";
        foreach (DataRow DRTemp in dtView.Rows)
        {
            if (DRTemp["obj_datatype_desc"].ToString().ToLower() == code.ToLower())
            {
                return (DRTemp["obj_datatype"].ToString().IndexOf(",") > -1 ? DRTemp["obj_datatype"].ToString().Substring(0, DRTemp["obj_datatype"].ToString().IndexOf(",")) : DRTemp["obj_datatype"].ToString());
            }
        }
        return code;
    }

    /// <summary>
    /// Same search as getDataTypeCode, but it returns the first entry of db_datatype, for example
    /// "nvarchar" from "nvarchar,nchar". An empty table returns "", and no match returns code
    /// unchanged.
    /// </summary>
    private string getDataType(string code, DataTable dtView)
    {
        if (dtView.Rows.Count < 1)
            return "";
        foreach (DataRow DRTemp in dtView.Rows)
        {
            if (DRTemp["obj_datatype_desc"].ToString().ToLower() == code.ToLower())
            {
                return (DRTemp["db_datatype"].ToString().IndexOf(",") > -1 ? DRTemp["db_datatype"].ToString().Substring(0, DRTemp["db_datatype"].ToString().IndexOf(",")) : DRTemp["db_datatype"].ToString());
            }
        }
        return code;
    }

    /// <summary>
    /// Page-side twin of addMasterDetailFields. Each master-detail link becomes a non-key TX row
    /// with linked_object_id and linked_attrib_id set from master_obj and display_att, which makes
    /// createPageControls render it as "DD". dsInp.Tables[0] must have those columns, as the query
    /// in createPageControls supplies. objId is not read.
    /// </summary>
    private void addChildRecords4Page(ref DataSet dsInp, string objId, string afRowID)
    {
        string sqlCmd = "select * from sy_obj_mas_detail where object_id='" + (afRowID == null ? "" : afRowID.Replace("'", "''")) + "'";
        HDDatabase hd = new HDDatabase();
        DataSet ds = hd.GetDataset(sqlCmd);
        hd = null;
        foreach (DataRow dr in ds.Tables[0].Rows)
        {
            DataRow drTemp = dsInp.Tables[0].NewRow();
            drTemp["attrib_name"] = dr["attrib_id"];
            drTemp["attrib_id"] = dr["attrib_id"];
            drTemp["attrib_data_type"] = "TX";
            drTemp["is_key"] = 0;
            drTemp["linked_object_id"] = dr["master_obj"];
            drTemp["linked_attrib_id"] = dr["display_att"];
            dsInp.Tables[0].Rows.Add(drTemp);
        }
    }

    /// <summary>
    /// Creates the default page "p_" plus objId for an object. It inserts one sy_pg row, whose
    /// multiple_recs_page comes from is_child, then one sy_pg_ctr row per attribute and
    /// master-detail link in attrib_seq order. Key attributes also get sy_pg_key rows numbered from
    /// 1. rebuildMode first removes the old page. If any page, key or control rows remain, it logs
    /// and returns false. There is no try block, so a failure propagates to generateTableAndPage
    /// after the earlier inserts have been made.
    /// </summary>
    private bool createPageControls(string objId, string afRowID, ArrayList defaultColumns, bool rebuildMode)
    {
        string pageTable = "", insertSQL = "";
        bool isChild = false;
        int bindId = 0;
        int seqId = 0;
        string conVisible = "1", fields = "";
        string pageId = "", controlHtml = "";
        string afRowIdPC = "";
        int pageKeySeq = 0;
        DataSet dsTemp = new DataSet(), dsAttrib = new DataSet();
        DataSet dsDlist = new DataSet();
        HDDatabase hd = new HDDatabase();
        ScreenReader objSR = new ScreenReader();
        // This key becomes the new sy_pg af_row_id, and every control and key row refers to it as
        // page_id.
        afRowIdPC = objSR.getHashKey();
        objId = objId.Replace("'", "''");


        dsTemp = hd.GetDataset("select object_table,is_child from sy_obj where object_id='" + objId + "'");
        pageTable = dsTemp.Tables[0].Rows[0]["object_table"].ToString().Replace("'", "''");
        // A blank is_child means false. Otherwise bool.Parse needs "True" or "False".
        isChild = (dsTemp.Tables[0].Rows[0]["is_child"].ToString().Trim() == "" ? false : bool.Parse(dsTemp.Tables[0].Rows[0]["is_child"].ToString()));

        if (dsTemp.Tables[0].Rows.Count < 1)
            return false;

        pageId = "p_" + objId;

        if (rebuildMode)
        {
            // Controls and keys are deleted before the sy_pg row, because their subqueries locate
            // the page through that row.
            hd.ExecuteCmdObj(new SqlCommand("delete from sy_pg_ctr where page_id in (select af_row_id from sy_pg where page_id ='" + pageId + "')"));
            hd.ExecuteCmdObj(new SqlCommand("delete from sy_pg_key where page_id in (select af_row_id from sy_pg where page_id ='" + pageId + "')"));
            hd.ExecuteCmdObj(new SqlCommand("delete from sy_pg where page_id ='" + pageId + "'"));
        }
        if (hd.GetDataTable("select * from sy_pg where page_id = '" + pageId + "'").Rows.Count > 0 
            || hd.GetDataTable("select * from sy_pg_key where page_id in (select af_row_id from sy_pg where page_id = '" + pageId + "')").Rows.Count > 0
            || hd.GetDataTable("select * from sy_pg_ctr where page_id in (select af_row_id from sy_pg where page_id = '" + pageId + "')").Rows.Count > 0)
        {
            LogWriter.WriteLog("Page already exists: " + pageId);
            return false;
        }
        insertSQL = "insert into sy_pg (af_row_id, page_id, page_name, page_table_name, object_id, multiple_recs_page, modified_at, created_at,modified_by, created_by) values ('"
                    + afRowIdPC + "','" + pageId + "', 'Dynamic Page for " + objId + "', '" + pageTable + "', '" + objId + "', "
                    + (isChild? "1" : "0") +",'" +
                    DateTime.Now.ToUniversalTime().ToString() + "','" + DateTime.Now.ToUniversalTime().ToString() + "','" + HttpContext.Current.Session["user_afrowid"].ToString() + "','" + HttpContext.Current.Session["user_afrowid"].ToString() + "')";
        hd.ExecuteCmdObj(new SqlCommand(insertSQL));//insert into sy_pg table

        dsTemp = hd.GetDataset("select attrib_id, attrib_name, attrib_data_type , is_key, linked_object_id, linked_attrib_id from sy_obj_att where object_id='" + afRowID.Replace("'", "''") + "' order by attrib_seq");
        addChildRecords4Page(ref dsTemp, objId, afRowID);

        foreach (DataRow DRTemp in dsTemp.Tables[0].Rows)
        {
            seqId++;

            //---------get Datatype control html from acr_mem
            dsAttrib = hd.GetDataset("select mem_value1 as control_html from sy_acr_mem where acr_id=(select af_row_id from sy_acr where acr_id=3) and mem_id='" + DRTemp["attrib_data_type"].ToString() + "'");
            // Looks up control_html for the attribute's type code. If the code has no member,
            // Rows[0] throws and the page is left with only the rows inserted so far.
            controlHtml = dsAttrib.Tables[0].Rows[0]["control_html"].ToString();
            if (DRTemp["linked_object_id"].ToString() != "" && DRTemp["linked_object_id"].ToString() != null)
            {
                // Linked attributes get "DD" in place of the type's control_html. bindId is never
                // set above 0, so control_bind_id is always written as null.
                controlHtml = "DD";
            }
            else
                bindId = 0;

            // Caption: the first letter is upper-cased and underscores become spaces, so
            // "order_date" gives "Order date". An empty attrib_id would throw in Substring.
            fields = DRTemp["attrib_id"].ToString().Substring(0, 1).ToUpper()
                + DRTemp["attrib_id"].ToString().Substring(1, DRTemp["attrib_id"].ToString().Length - 1).Replace("_", " ");

            // Default columns from createDefaultColumns are hidden (0) and the rest are shown (1).
            // A null list hides every control, because checkInArrayList returns true for null.
            conVisible = (checkInArrayList(defaultColumns, DRTemp["attrib_id"].ToString()) ? "0" : "1");

            insertSQL = "insert into sy_pg_ctr (af_row_id, page_id, control_id, control_seq, control_name,control_html, control_attrib_id," +
                "control_bind_id, control_attrib_type,control_visible,modified_at,created_at,modified_by, created_by) values ('" +
                getHashKey() +
                "','" + afRowIdPC + "','" + DRTemp["attrib_id"].ToString().Replace("'", "''") + "', " + seqId + ", '" + fields.Replace("'", "''") + "','" + controlHtml + "','" +
                DRTemp["attrib_id"].ToString().Replace("'", "''") + "'," + (bindId == 0 ? "null" : bindId.ToString()) + ",'" +
                DRTemp["attrib_data_type"].ToString() + "'," + conVisible + ",'" + DateTime.Now.ToUniversalTime().ToString() +
                "','" + DateTime.Now.ToUniversalTime().ToString() + "','" + HttpContext.Current.Session["user_afrowid"].ToString() +
                "','" + HttpContext.Current.Session["user_afrowid"].ToString() + "')";

            hd.ExecuteCmdObj(new SqlCommand(insertSQL));

            // Only attributes flagged is_key get a page key, numbered in attrib_seq order. After
            // createDefaultColumns that is af_row_id alone.
            if (bool.Parse(DRTemp["is_key"].ToString()))
            {
                pageKeySeq++;
                insertSQL = "insert into sy_pg_key (af_row_id,page_id, page_key_seq, page_key) values ('" + getHashKey() + "','" + afRowIdPC + "'," + pageKeySeq + ",'" + DRTemp["attrib_id"].ToString().Replace("'", "''") + "')";
                hd.ExecuteCmdObj(new SqlCommand(insertSQL));
            }
        }
        hd = null;
        objSR = null;
        return true;
    }

    /// <summary>
    /// Compares ignoring case. A null list counts as containing every value.
    /// </summary>
    private bool checkInArrayList(ArrayList al, string inp)
    {
        if (al == null)
            return true;
        for (int i = 0; i < al.Count; i++)
        {
            if (al[i].ToString().ToLower() == inp.ToLower())
                return true;
        }
        return false;
    }
    #endregion
    /// <summary>
    /// Returns false when PageCtrl or Page is missing. The page comes from the first PageCtrl row,
    /// and every row of its table is read. missingColumns collects the control attributes that the
    /// result table lacks, looked up under the table's name, and no columns are created. The result
    /// is true if these steps finish and false after any exception, which is not logged.
    /// </summary>
    private bool createColumnsInObject(DataSet pageInfo, DataSet inputInfo)
    {
        try
        {
            string objectTable = "";
            ArrayList myList = new ArrayList();
            ArrayList missingColumns = new ArrayList();
            if (!pageInfo.Tables.Contains("PageCtrl"))
                return false;
            if (!pageInfo.Tables.Contains("Page"))
                return false;

            string pageName = "";

            foreach (DataRow drCtrl in pageInfo.Tables["PageCtrl"].Rows)
            {
                myList.Add(drCtrl["control_attrib_id"].ToString().Replace("'", "''"));
            }
            pageName = pageInfo.Tables["PageCtrl"].Rows[0]["page_id"].ToString().Replace("'", "''");
            objectTable = pageInfo.Tables["Page"].Select("page_id='" + pageName.Replace("'", "''") + "'")[0]["page_table_name"].ToString().Replace("'", "''");
            {
                HDDatabase hd = new HDDatabase();
                {
                    DataSet dsObjAtt = new DataSet();
                    dsObjAtt = hd.GetDataset("select * from [" + objectTable.Replace("'", "''") + "]");
                    hd = null;
                    for (int i = 0; i < myList.Count; i++)
                    {
                        if (!dsObjAtt.Tables[objectTable].Columns.Contains(myList[i].ToString()))
                        {
                            missingColumns.Add(myList[i]);
                        }
                    }
                    return true;
                }
            }
        }
        catch (Exception ex)
        {
            return false;
        }
    }
    /// <summary>
    /// This function will replace system variables present in the given query and returns the modified query.
    /// </summary>
    /// <param name="value"></param>
    /// <param name="sysVar"></param>
    /// <returns></returns>
    public string ReplaceVariables(string value, ref Hashtable sysVar)
    {
        // Replaces placeholders in value. A system variable key in braces is used as written. A
        // "table.column" key is rewritten as "[object_id.column]" using sy_obj, so "orders.total"
        // with object "ord" matches "[ord.total]". Application variables from
        // security.loadAppVariables are then replaced as plain substrings. Any outer exception
        // returns "".
        HDDatabase objHD = new HDDatabase();
        security sec = new security();
        try
        {
            if (sysVar != null)
            {
                foreach (string key in sysVar.Keys)
                {
                    string value1 = "";
                    if (key.StartsWith("{") && key.EndsWith("}"))
                        value1 = key;
                    else if (key.Contains("."))
                    {
                        string tableName = key.Substring(0, key.IndexOf("."));
                        string cmd = "Select object_id from sy_obj where object_table='" + tableName + "'";
                        string objectId = objHD.GetColumnValue(cmd);
                        value1 = "[" + key.Replace(tableName, objectId) + "]";
                    }
                    // Keys that are neither braced nor dotted leave value1 empty. Replace with an
                    // empty old value throws ArgumentException, which the inner catch absorbs, as
                    // it does for a null variable value.
                    if (value.Contains(value1))
                    {
                        try
                        {
                            value = value.Replace(value1, sysVar[key].ToString());
                        }
                        catch { }
                    }

                }
            }

            Hashtable htAV = new Hashtable();
            // loadAppVariables fills htAV through ref. These keys need no braces, so any matching
            // substring is replaced.
            sec.loadAppVariables(ref htAV);
            if (htAV != null)
            {
                foreach (string key in htAV.Keys)
                {

                    if (value.Contains(key))
                        value = value.Replace(key, htAV[key].ToString());
                }
            }
            return value;
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error in ReplaceVariables function: " + ex.Message);
            return "";
        }
    }
    /// <summary>
    /// Handles only events whose Event_Type is "ad". The sy_page_events_advanced row named by
    /// event_function gives the DLL (under CustomFunctions in the current directory), the
    /// namespace, class and method. The method runs with the event name "AFTER_DELETE" once per row
    /// of the audit snapshot. It depends on getAuditLogData having filled GlobalValues.dsAudit. It
    /// returns the method's result, or null for other event types and after logged errors.
    /// </summary>
    private object invokeEvent(DataSet dsePageInfo, DataSet dseInputInfo, string strOpr, string strPageKeys, DataRow drPageEvent)
    {
        DataTable dtInput = null;
        DataRow drAdv = null;
        object retValue = null;
        try
        {
            if (drPageEvent["Event_Type"].ToString().ToLower() == "ad")
            {
                dtInput = GlobalValues.dsAudit.Tables[0];
                drAdv = HDD.GetTableRow("select * from sy_page_events_advanced where af_row_id = '" + drPageEvent["event_function"].ToString() + "'");
                retValue = runMethod(HttpContext.Current.Server.MapPath(".") + "\\CustomFunctions\\" + drAdv["dll_name"].ToString().Trim() + ".dll", drAdv["namespace"].ToString().Trim() + "." + drAdv["class"].ToString().Trim(), drAdv["function_name"].ToString().Trim(), "AFTER_DELETE", dtInput);
                drAdv = null;
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("invokeEvent : error : " + ex.Message);
        }
        finally
        {
            drAdv = null;
            dtInput = null;
        }
        return retValue;
    }
    /// <summary>
    /// Loads the type through LoadDLL and finds a public method by name. With an input table, the
    /// method is invoked once per row and the last call's result is returned, so zero rows give
    /// null. The six arguments are the session dbcon, company_id and user_afrowid, a record key,
    /// the request "mn" value and the event name. Exceptions, including a null object from LoadDLL
    /// and the TargetInvocationException that wraps a method's own failure, are logged and give
    /// null.
    /// </summary>
    private object runMethod(string assemblyFileName, string typeName, string methodName, string Event, DataTable InputInfo)
    {
        object obj;
        object retValue = null;
        try
        {
            obj = LoadDLL(assemblyFileName, typeName, null);
            Type type = obj.GetType();
            MethodInfo methodInfo = type.GetMethod(methodName);
            object[] parameters;
            if (InputInfo != null)
            {
                foreach (DataRow drTemp in InputInfo.Rows)
                {
                    parameters = null;
                    // With no "MK" request value, each call gets that row's af_row_id. When "MK"
                    // is present, every call gets that same value instead.
                    if (HttpContext.Current.Request["MK"] == null)
                        parameters = new object[] { HttpContext.Current.Session["dbcon"], HttpContext.Current.Session["company_id"], 
                    HttpContext.Current.Session["user_afrowid"], drTemp["af_row_id"].ToString() ,HttpContext.Current.Request["mn"] 
                        ,Event};
                    else
                        parameters = new object[] { HttpContext.Current.Session["dbcon"], HttpContext.Current.Session["company_id"], 
                    HttpContext.Current.Session["user_afrowid"], HttpContext.Current.Request["MK"],HttpContext.Current.Request["mn"] ,
			Event};
                    if (methodName.ToLower().EndsWith("_ver1"))
                    {
                        // Methods whose names end in "_ver1" get a seventh argument. The array
                        // grows from 6 to 7 and the Hashtable goes in at index 6.
                        Array.Resize<object>(ref parameters, parameters.Length + 1);
                        parameters.SetValue(addAdditionalParam(drTemp), (parameters.Length) - 1);
                    }
                    object obj1 = methodInfo.Invoke(obj, parameters);
                    retValue = obj1;
                }
            }
            else
            {
                // Without an input table, the method runs once with "" as the record key, and a
                // "_ver1" method gets a Hashtable whose DataRow is null.
                parameters = new object[] { HttpContext.Current.Session["dbcon"], HttpContext.Current.Session["company_id"], HttpContext.Current.Session["user_afrowid"], "",HttpContext.Current.Request["mn"] ,  Event };
                if (methodName.ToLower().EndsWith("_ver1"))
                {
                    DataRow drTemp = null;
                    Array.Resize<object>(ref parameters, parameters.Length + 1);
                    parameters.SetValue(addAdditionalParam(drTemp), (parameters.Length) - 1);
                }
                object obj1 = methodInfo.Invoke(obj, parameters);
                retValue = obj1;
            }
            methodInfo = null;
            type = null;
        }
        catch (Exception ex)
        {
            retValue = null;
            LogWriter.WriteLog("Error in invoking method: " + methodName + " in assembly " + assemblyFileName + ". \r\nError:\r\n" + ex.Message);
        }
        finally
        {
            obj = null;
        }
        return retValue;
    }

    /// <summary>
    /// Returns a Hashtable with the keys "DataRow", "RequestURL" and "URLReferer" (spelled as
    /// here). The URL values are "" when absent and the row may be null. Errors are logged and the
    /// table is returned with whatever was added.
    /// </summary>
    private object addAdditionalParam(DataRow DR)
    {
        Hashtable ht = new Hashtable();
        string localURL = "";
        string urlReferrer = "";

        try
        {
            if (HttpContext.Current.Request != null)
            {
                if (HttpContext.Current.Request.Url != null)
                {
                    localURL = HttpContext.Current.Request.Url.ToString();
                }
                if (HttpContext.Current.Request.UrlReferrer != null)
                {
                    urlReferrer = HttpContext.Current.Request.UrlReferrer.ToString();
                }
            }


            ht.Add("DataRow", DR);
            ht.Add("RequestURL", localURL);
            ht.Add("URLReferer", urlReferrer);
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error while getting object:" + ex.Message);
        }
        return ht;
    }

    /// <summary>
    /// Assembly.LoadFrom loads the file, and CreateInstance needs the full type name and a public
    /// parameterless constructor. It returns null when the type is not found. args is not used. Any
    /// load error also returns null, without logging.
    /// </summary>
    public object LoadDLL(string DLLName, string ClassName, object[] args)
    {
        object doc = null;
        try
        {
            Assembly a = Assembly.LoadFrom(DLLName);
            doc = a.CreateInstance(ClassName);
        }
        catch (Exception ex)
        {
            return null;
        }
        return doc;
    }

    /// <summary>
    /// Looks up the sy_pg row named by the table's TableName. For multi-record pages, each row's
    /// "[object_id.column]" tokens are replaced and the expression is evaluated as VBScript, with
    /// the result stored in hsAssignControl under event_ass_cont + "_" + index (row 2 of "total"
    /// gives "total_2"). The unsubstituted fn_code is then returned. For single-record pages the
    /// expression is not evaluated and is returned with its session-variable tokens filled in.
    /// </summary>
    private string getExpression(ref DataRow dr, DataRow drEventInfo,ref Hashtable hsAssignControl, ref DataTable PageInfo)
    {
        string expression = "";
        try
        {
            expression = dr["fn_code"].ToString();
            string cmd1="Select * from sy_pg where page_id='"+ PageInfo.TableName + "'";
            DataRow drPG = HDD.GetTableRow(cmd1);
            string mulRecPage = drPG["multiple_recs_page"].ToString();
            bool isMulRecPage = System.Convert.ToBoolean(mulRecPage == "" ? "false" : mulRecPage);
            string pageTable = drPG["page_table_name"].ToString();
            string objectid = drPG["object_id"].ToString();
            if (isMulRecPage)
            {
                MSScriptControl.ScriptControl objScriptControl = new MSScriptControl.ScriptControlClass();
                objScriptControl.Language = "vbscript";
                string evAssignCont=drEventInfo["event_ass_cont"].ToString();
                for (int i = 0; i < PageInfo.Rows.Count; i++)
                {
                    string expression1 = expression;
                    DataRow drValue=PageInfo.Rows[i];
                    foreach (DataColumn dc in PageInfo.Columns)
                    {
                        string strPattern = "[" + objectid + "." + dc.ColumnName + "]";
                        if (expression1.IndexOf(strPattern) != -1)
                        {
                            expression1 = expression1.Replace(strPattern, drValue[dc.ColumnName].ToString());
                        }
                    }
                    object result = objScriptControl.Eval(expression1);
                    if (!hsAssignControl.Contains(evAssignCont + "_" + i.ToString()))
                        hsAssignControl.Add(evAssignCont + "_" + i.ToString(), result);
                    else hsAssignControl[evAssignCont + "_" + i.ToString()]=result;
                }
            }
            else
            {
                // ASP.NET session keys ignore case, so "SysVar" reads the same Hashtable that
                // UpdateVariablesWithValues stores as "sysvar".
                Hashtable hsSysVar = (Hashtable)HttpContext.Current.Session["SysVar"];
                if (hsSysVar != null)
                {
                    foreach (string key in hsSysVar.Keys)
                    {
                        if (key.Contains("."))
                        {
                            // Only dotted keys are used, with the page's table name replaced by
                            // its object_id. For example "orders.qty" becomes "[ord.qty]" when
                            // object_id is "ord".
                            string value1 = "[" + key.Replace(pageTable, objectid) + "]";
                            if (expression.IndexOf(value1) != -1)
                            {
                                expression = expression.Replace(value1, hsSysVar[key].ToString());
                            }
                        }
                    }
                }
            }

        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("getExpression : error : " + ex.Message);
        }
        return expression;
    }
    private void loadAdvancedfunction(DataSet dsePageInfo, DataSet dseInputInfo, string strOpr, string strPageKeys)
    {
        try
        {
            // Uses the first Page row. page_id is matched through its sy_pg af_row_id, and the
            // query has no ORDER BY, so events run in whatever order the database returns them.
            string cmd = "select * from sy_pg_evnt where page_id=(select af_row_id from sy_pg where page_id='" + dsePageInfo.Tables["Page"].Rows[0]["page_id"].ToString() + "')";
            DataTable dtEvents = HDD.GetDataTable(cmd);
            foreach (DataRow drTemp in dtEvents.Rows)
            {
               // Only "PAD" events are invoked, and their return values are discarded. Failures in
               // invokeEvent are logged there and do not stop the other events.
               if (drTemp["page_event"].ToString().ToUpper() == "PAD")
                {
                    invokeEvent(dsePageInfo, dseInputInfo, strOpr, strPageKeys, drTemp);
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("loadAdvancedfunction : error : " + ex.Message);
        }
    }

    /// <summary>
    /// Reads all sy_var rows in order and stores each one as "{!name}". A "DQ" value is a query run
    /// through ReplaceVariables first, so it can use variables set by earlier rows. A "CO" value is
    /// a constant, with sy_var_defaultvalue used when the value is empty. Other types are ignored.
    /// Errors are logged and keep the entries already set.
    /// </summary>
    private void loadSystemVariables(ref Hashtable sysVar)
    {
        try
        {
            DataSet dsTemp = new DataSet();
            string temp = "";
            HDDatabase hd = new HDDatabase();
            dsTemp = hd.GetDataset("select * from sy_var");
            if (dsTemp.Tables.Count > 0)
            {
                foreach (DataRow DRTemp in dsTemp.Tables[0].Rows)
                {
                    switch (DRTemp["sy_var_type"].ToString())
                    {
                        case "DQ":
                            {
                                temp = hd.GetColumnValue(ReplaceVariables(DRTemp["sy_var_value"].ToString(), ref sysVar));
                                if (sysVar.Contains("{!" + DRTemp["sy_var_name"].ToString() + "}"))
                                {
                                    // An existing "DQ" entry changes only when the new result is
                                    // non-blank and differs from the trimmed stored value. A blank
                                    // query result never erases an earlier value.
                                    if (temp.ToLower() != sysVar["{!" + DRTemp["sy_var_name"].ToString() + "}"].ToString().Trim() && temp.ToString().Trim() != "")
                                        sysVar["{!" + DRTemp["sy_var_name"].ToString() + "}"] = temp;
                                }
                                else
                                    sysVar.Add("{!" + DRTemp["sy_var_name"].ToString() + "}", temp);
                                break;
                            }
                        case "CO":
                            {
                                if (DRTemp["sy_var_value"].ToString().Length > 0)
                                    sysVar["{!" + DRTemp["sy_var_name"].ToString() + "}"] = DRTemp["sy_var_value"];
                                else
                                    sysVar["{!" + DRTemp["sy_var_name"].ToString() + "}"] = DRTemp["sy_var_defaultvalue"];
                                break;
                            }
                    }
                }
            }
            dsTemp = null;
            hd = null;
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error in loadSystemVariables function: " + ex.Message);
        }
    }
    /// <summary>
    /// Runs before every operation. For each column of the first input table, a "table.column"
    /// session entry that is still blank is filled from the first input row. Example:
    /// "orders.cust_id" = "" and input "C7" gives "C7". Entries that already hold a value are kept.
    /// The system variables are then reloaded so that query variables see the new values, and the
    /// Hashtable is stored back. Nothing happens when the session has no "sysvar" entry.
    /// </summary>
    private void UpdateVariablesWithValues(DataSet dsePageInfo, DataSet dseInputInfo)
    {
        //This function update the {<Page_Set_Name><table_name>.<column_name>} varaiables with the present value
        if (HttpContext.Current.Session["sysvar"] != null)
        {
            Hashtable sysVar = (Hashtable)HttpContext.Current.Session["sysvar"];
            if (sysVar != null)
            {
                string dsName = "";
                if (dsePageInfo != null && dsePageInfo.Tables["Page"] != null && dsePageInfo.Tables["Page"].Rows.Count > 0)
                {
                    dsName = dsePageInfo.Tables["Page"].Rows[0]["page_table_name"].ToString();
                }
                if (dsName != "")
                {
                    if (dseInputInfo != null && dseInputInfo.Tables.Count > 0 && dseInputInfo.Tables[0].Rows.Count > 0)
                    {
                        string rowName = "";

                        foreach (DataColumn dc in dseInputInfo.Tables[0].Columns)
                        {
                            rowName = dsName + "." + dc.ColumnName;
                            if (sysVar.Contains(rowName) && sysVar[rowName].ToString().Trim() == "")
                            {
                                sysVar[rowName] = dseInputInfo.Tables[0].Rows[0][dc].ToString();
                            }
                        }

                    }
                }
                loadSystemVariables(ref sysVar);
                HttpContext.Current.Session["sysvar"] = sysVar;
            }
        }
    }
}
