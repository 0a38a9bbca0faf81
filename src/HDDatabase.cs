/*
 * Wraps SQL Server access for an ASP.NET application that keeps its connection strings in session
 * state. The default constructor picks a connection string from the session keys dbcon and
 * servercon, filling servercon from an INI file or an app setting, and most methods open a fresh
 * connection from that string. Reads log any failure and return an empty DataSet, "" or null
 * instead of throwing, so callers must check ErrorMessage. Writes go through ExecuteTransaction,
 * which runs page events before and after one SqlTransaction, retries once on a deadlock, and
 * mirrors user records into ngcompanyuser.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Web;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The default constructor needs HttpContext.Current and its Session. The string overload does not,
/// but GetConnection(string), the filtered reads and the transaction path still read the session.
/// </summary>
public class HDDatabase
{
    
    /// <summary>
    /// Uses the given string as is and never consults the session, so GetConnection() and every
    /// unfiltered read go to this database.
    /// </summary>
    public HDDatabase(string strConString)
    {
        this.strConString = strConString;
    }
    
    /// <summary>
    /// Order of preference: a dbcon value in the session, then servercon (from the session or the
    /// INI file). If neither exists, a string built from the ModelDBLogin app setting is used and
    /// saved as servercon.
    /// </summary>
    public HDDatabase()
    {
        // ReadAppFrameINI returns true when servercon was already in the session or was just
        // loaded from the INI file.
        if (ReadAppFrameINI())
        {
            // A dbcon value set earlier in the session wins over servercon, so a per-session
            // database choice carries over to new instances.
            if (HttpContext.Current.Session["dbcon"] != null)
            {
                this.strConString = HttpContext.Current.Session["dbcon"].ToString();
            }
            else if (HttpContext.Current.Session["servercon"].ToString() != "")
            {
                // Copying servercon into dbcon means later instances take the first branch and use
                // dbcon directly.
                this.strConString = HttpContext.Current.Session["servercon"].ToString();
                HttpContext.Current.Session["dbcon"] = HttpContext.Current.Session["servercon"];
            }
            // Covers a dbcon entry that exists but holds an empty string: it falls back to
            // servercon and overwrites dbcon.
            if (this.strConString == "" && HttpContext.Current.Session["servercon"].ToString() != "")
            {
                this.strConString = HttpContext.Current.Session["servercon"].ToString();
                HttpContext.Current.Session["dbcon"] = HttpContext.Current.Session["servercon"];
                return;
            }
        }
        else
        {
            // Neither the INI file nor servercon is available, but dbcon is still preferred when
            // it is set.
            if (HttpContext.Current.Session["dbcon"] != null)
            {
                this.strConString = HttpContext.Current.Session["dbcon"].ToString();
            }
            else
            {
                // Appends the ModelDBLogin app setting, which supplies the remaining key=value
                // pairs, to a fixed data source. The result is stored as servercon, so the next
                // ReadAppFrameINI call returns true early.
                this.strConString = "Data Source=dbserver.example;" + System.Configuration.ConfigurationManager.AppSettings["ModelDBLogin"];
                HttpContext.Current.Session["servercon"] = this.strConString;
            }
            // The same fallback applies when dbcon was present but empty.
            if (this.strConString == "")
            {
                this.strConString = "Data Source=dbserver.example;" + System.Configuration.ConfigurationManager.AppSettings["ModelDBLogin"];
                HttpContext.Current.Session["servercon"] = this.strConString;
            }
        }
    }
    
    /// <summary>
    /// Returns an unopened connection. Callers either open it themselves or let SqlDataAdapter.Fill
    /// open and close it.
    /// </summary>
    public SqlConnection GetConnection()
    {
        SqlConnection objCon = new SqlConnection(strConString);
        return objCon;
    }
    
    /// <summary>
    /// Takes the connection string from the named session key. If the key is missing or empty, the
    /// connection has no connection string and opening it fails. Called with "servercon" to reach
    /// the database that holds ngcompanyuser.
    /// </summary>
    public SqlConnection GetConnection(string ConVariable)
    {
        SqlConnection objCon = new SqlConnection();
        if (HttpContext.Current.Session[ConVariable] != null)
        {
            if (HttpContext.Current.Session[ConVariable].ToString() != "")
            {
                objCon = new SqlConnection(HttpContext.Current.Session[ConVariable].ToString());
            }
        }
        return objCon;
    }
    
    /// <summary>
    /// Table and column names are bracketed with quotes doubled, but strWhere is appended verbatim
    /// and must already be valid SQL with its literals quoted. Example: ("sy_usr", "user_id",
    /// "af_row_id='5'") builds select [user_id] from [sy_usr] where af_row_id='5'. An empty
    /// strWhere adds no where clause.
    /// </summary>
    public string GetColumnValue(string strTableName, string strColName, string strWhere)
    {
        string strRetValue = "";
        string strSql;
        strSql = "select [" + strColName.Replace("'", "''") + "] from [" + strTableName.Replace("'", "''") + "]";
        if (strWhere != "")
        {
            strSql += " where " + strWhere;
        }
        strRetValue = GetColumnValue(strSql);
        return strRetValue;
    }
    
    /// <summary>
    /// Returns the first column of the first row as text. It returns "" when there are no rows,
    /// when the value is DBNull, or when the query failed, because GetDataset swallows errors and
    /// the table comes back empty.
    /// </summary>
    public string GetColumnValue(string strSql)
    {
        string strRetValue = "";
        DataTable dtbl = GetDataTable(strSql);
        if (dtbl.Rows.Count > 0)
        {
            strRetValue = dtbl.Rows[0][0].ToString();
        }
        return strRetValue;
    }
    
    /// <summary>
    /// Same as above, but reads through the security-filtered path, so the row used is the first
    /// one the filter lets through.
    /// </summary>
    public string GetColumnValue(string strSql, bool filter)
    {
        string strRetValue = "";
        DataTable dtbl = GetDataTable(strSql, filter);
        if (dtbl.Rows.Count > 0)
        {
            strRetValue = dtbl.Rows[0][0].ToString();
        }
        return strRetValue;
    }
    
    /// <summary>
    /// Builds the query the same way as GetColumnValue but returns the whole first row, or null
    /// when nothing matches or the query fails.
    /// </summary>
    public DataRow GetTableRow(string strTableName, string strColName, string strWhere)
    {
        string strSql;
        strSql = "select [" + strColName.Replace("'", "''") + "] from [" + strTableName.Replace("'", "''") + "]";
        if (strWhere != "")
        {
            strSql += " where " + strWhere;
        }
        return GetTableRow(strSql);
    }
    
    public DataRow GetTableRow(string strSql)
    {
        DataRow drw = null;
        DataTable dtbl = GetDataTable(strSql);
        if (dtbl.Rows.Count > 0)
        {
            drw = dtbl.Rows[0];
        }
        return drw;
    }
    
    /// <summary>
    /// Returns every matching row. On no match or failure it returns an empty table, not null.
    /// </summary>
    public DataTable GetTable(string strTableName, string strColName, string strWhere)
    {
        string strSql;
        strSql = "select [" + strColName.Replace("'", "''") + "] from [" + strTableName.Replace("'", "''") + "]";
        if (strWhere != "")
        {
            strSql += " where " + strWhere;
        }
        return GetDataTable(strSql);
    }
    
    /// <summary>
    /// Unfiltered read that keeps the first table's name unchanged.
    /// </summary>
    public DataTable GetDataTable(string strSql)
    {
        return GetDataTable(strSql, "");
    }
    
    public DataTable GetDataTable(string strSql, bool filter)
    {
        return GetDataTable(strSql, "", filter);
    }
	
	/// <summary>
	/// isSearch only selects the three-argument GetDataset; see that overload for how the filtered
	/// path changes.
	/// </summary>
	public DataTable GetDataTable(string strSql, bool filter, bool isSearch)
    {
        return GetDataTable(strSql, "", filter, isSearch);
    }
    
    /// <summary>
    /// Renames the first result table when a name is given, so callers can merge it or look it up
    /// by that name. Result sets after the first are not returned. If the query failed and produced
    /// no table, a new empty DataTable is returned.
    /// </summary>
    public DataTable GetDataTable(string strSql, string strTargetTableName)
    {
        DataTable dtbl = new DataTable();
        DataSet dse = GetDataset(strSql);
        if (dse.Tables.Count > 0)
        {
            if (strTargetTableName != "")
            {
                dse.Tables[0].TableName = strTargetTableName;
            }
            dtbl = dse.Tables[0];
        }
        return dtbl;
    }

    /// <summary>
    /// Same as the unnamed-filter version, but reads through the filter decision in
    /// GetDataset(string, bool).
    /// </summary>
    public DataTable GetDataTable(string strSql, string strTargetTableName, bool filter)
    {
        DataTable dtbl = new DataTable();
        DataSet dse = GetDataset(strSql, filter);
        if (dse.Tables.Count > 0)
        {
            if (strTargetTableName != "")
            {
                dse.Tables[0].TableName = strTargetTableName;
            }
            dtbl = dse.Tables[0];
        }
        return dtbl;
    }
    
    /// <summary>
    /// Same again, but uses the three-argument filter decision.
    /// </summary>
    public DataTable GetDataTable(string strSql, string strTargetTableName, bool filter, bool isSearch)
    {
        DataTable dtbl = new DataTable();
        DataSet dse = GetDataset(strSql, filter, isSearch);
        if (dse.Tables.Count > 0)
        {
            if (strTargetTableName != "")
            {
                dse.Tables[0].TableName = strTargetTableName;
            }
            dtbl = dse.Tables[0];
        }
        return dtbl;
    }

    /// <summary>
    /// Core unfiltered read that fills a new DataSet on a new connection. Any exception is logged
    /// together with the SQL and stored in ErrorMessage, and whatever was filled (usually no
    /// tables) is returned.
    /// </summary>
    public DataSet GetDataset(string strSql)
    {
        DataSet dse = new DataSet();
        SqlCommand objCmd = null;
        try
        {
            objCmd = new SqlCommand(strSql, GetConnection());
            SqlDataAdapter objAdp = new SqlDataAdapter(objCmd);
            objAdp.Fill(dse);
        }
        catch (SqlException objEx)
        {
            this.strErrMessage = objEx.Message;
            LogWriter.WriteLog(this.strErrMessage);
            LogWriter.WriteLog("Error SQL : " + strSql);
            // SQL Server error number 18456 sends the browser to Error.aspx with a login-failed
            // message instead of returning normally.
            if (objEx.Number == 18456)
            {
                HttpContext.Current.Response.Redirect("Error.aspx?msg=Login failed.");
            }
        }
        catch (Exception objEx)
        {
            this.strErrMessage = objEx.Message;
            LogWriter.WriteLog(this.strErrMessage);
            LogWriter.WriteLog("Error SQL : " + strSql);
        }
        finally
        {
            // Fill closes a connection it opened itself. This block still closes the connection if
            // it was left open, then detaches it from the command.
            if (objCmd != null)
            {
                if (objCmd.Connection != null)
                {
                    if (objCmd.Connection.State != ConnectionState.Closed)
                    {
                        objCmd.Connection.Close();
                    }
                    objCmd.Connection = null;
                }                
                objCmd = null;
            }            
        }
        return dse;
    }
    
    /// <summary>
    /// Chooses between the raw read and SecurityFilter.GetFilterDataset. filter is forced off for
    /// users who pass allRightsForNGMODEL. With filtering on, WF=1 in the query string bypasses the
    /// filter, while any other WF value or no WF uses it. Errors are logged and give an empty
    /// DataSet.
    /// </summary>
    public DataSet GetDataset(string strSql, bool filter)
    {
        DataSet dse = new DataSet();
        try
        {
            security objSec = new security();
            if (objSec.allRightsForNGMODEL())
            {
                filter = false;
            }
            objSec = null;
            if (filter)
            {
                if (HttpContext.Current.Request.QueryString["WF"] != null)
                {
                    if (HttpContext.Current.Request.QueryString["WF"].ToString() == "1")
                    {
                        dse = GetDataset(strSql);
                    }
                    else
                    {
                        SecurityFilter objFilter = new SecurityFilter();
                        dse = objFilter.GetFilterDataset(strSql);
                    }
                }
                else
                {
                    SecurityFilter objFilter = new SecurityFilter();
                    dse = objFilter.GetFilterDataset(strSql);
                }
            }
            else
            {
                dse = GetDataset(strSql);
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error in GetDataset function : " + ex.Message);
        }
        return dse;
    }
    
    /// <summary>
    /// Makes the same decision as the two-argument overload. The only difference is that, with no
    /// WF in the query string, the filter is called with an extra true argument.
    /// </summary>
    public DataSet GetDataset(string strSql, bool filter, bool isSearch)
    {
        DataSet dse = new DataSet();
        try
        {
            security objSec = new security();
            if (objSec.allRightsForNGMODEL())
            {
                filter = false;
            }
            objSec = null;
            if (filter)
            {
                if (HttpContext.Current.Request.QueryString["WF"] != null)
                {
                    if (HttpContext.Current.Request.QueryString["WF"].ToString() == "1")
                    {
                        dse = GetDataset(strSql);
                    }
                    else
                    {
                        SecurityFilter objFilter = new SecurityFilter();
                        dse = objFilter.GetFilterDataset(strSql);
                    }
                }
                else
                {
                    SecurityFilter objFilter = new SecurityFilter();
                    // This is the only branch that differs from the two-argument overload.
                    dse = objFilter.GetFilterDataset(strSql, true);
                }
            }
            else
            {
                dse = GetDataset(strSql);
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error in GetDataset function : " + ex.Message);
        }
        return dse;
    }
    
    /// <summary>
    /// Adds the row owner as af_c_by, which is the column FilterDataset filters on and then
    /// removes. Example: select a, b from t becomes select a, b, owner_id as af_c_by from t.
    /// Replace changes every lowercase " from ", including any in subqueries. A query containing *
    /// anywhere is returned unchanged.
    /// </summary>
    public string GetQuery(string strSql)
    {
        try
        {
            if (strSql.Contains("*"))
            {
                return strSql;
            }
           strSql = strSql.Replace(" from ", ", owner_id as af_c_by from ");
            
            return strSql;
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error in GetQuery function : " + ex.Message + ", " + strSql);
        }
        return strSql;
    }
    
    /// <summary>
    /// Expects the first table to have an af_c_by column. Looks up the session user's role through
    /// sy_usr_rol and sy_rol. Role afadmin:accessrights keeps every row, modifying and returning
    /// the input itself. Other roles keep rows whose creator is not the afadmin user or is null.
    /// af_c_by is removed either way. Any error returns an empty copy of the schema.
    /// </summary>
    public DataSet FilterDataset(DataSet dseObj)
    {
        try
        {
            string strUserRole = GetColumnValue("select role_id from sy_usr_rol where user_id='" + HttpContext.Current.Session["user_afrowid"].ToString().Replace("'", "''") + "'");
            string strRoleID = GetColumnValue("select role_id from sy_rol where af_row_id='" + strUserRole.Replace("'", "''") + "'");
            string strAfadminID = GetColumnValue("select af_row_id from sy_usr where user_id='afadmin'");
            DataRow[] objRows;
            DataSet dseRetValue = new DataSet();
            // Clone copies the schema without rows, so only rows that pass the Select are
            // imported.
            dseRetValue = dseObj.Clone();
            if (strRoleID == "afadmin:accessrights")
            {
                dseObj.Tables[0].Columns.Remove("af_c_by");
                return dseObj;
            }
            else
            {
                // If no afadmin user is found, strAfadminID is "" and rows are compared against an
                // empty string.
                objRows = dseObj.Tables[0].Select("af_c_by <> '" + strAfadminID + "' or af_c_by IS NULL");
                foreach (DataRow drw in objRows)
                {
                    dseRetValue.Tables[0].ImportRow(drw);
                }
            }
            dseRetValue.Tables[0].Columns.Remove("af_c_by");
            return dseRetValue;
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error in FilterDataset function : " + ex.Message);
            return dseObj.Clone();
        }
    }
    
    /// <summary>
    /// Acts only when the error text contains "invalid object name". It rebuilds the string from
    /// connectionString up to its first semicolon plus the ModelDBLogin setting, then refills ds.
    /// Example: Data Source=S;Initial Catalog=C;... becomes Data Source=S; followed by that
    /// setting. After the fill, strConString is set to connectionString, not to its earlier value.
    /// </summary>
    public void fillDataOnError(ref DataSet ds, string error, string connectionString, string strSql)
    {
        SqlCommand objCmd = null;
        try
        {
            if (error.ToLower().IndexOf("invalid object name") > -1)
            {
                strConString = connectionString.Substring(0, connectionString.IndexOf(";")) + ";" + System.Configuration.ConfigurationManager.AppSettings["ModelDBLogin"];
                objCmd = new SqlCommand(strSql, GetConnection());
                SqlDataAdapter objAdp = new SqlDataAdapter(objCmd);
                objAdp.Fill(ds);
                strConString = connectionString;
            }
        }
        catch (Exception ex)
        {
            this.strErrMessage = ex.Message;
            LogWriter.WriteLog(this.strErrMessage);
            LogWriter.WriteLog("Error SQL : " + strSql);
        }
        finally
        {
            if (objCmd != null)
            {
                if (objCmd.Connection != null)
                {
                    if (objCmd.Connection.State != ConnectionState.Closed)
                    {
                        objCmd.Connection.Close();
                    }
                    objCmd.Connection = null;
                }
                objCmd = null;
            }
        }
    }
    
    /// <summary>
    /// Reports whether the first result table has at least one row. Any error gives false,
    /// including a statement that returns no result set, because Tables[0] then throws.
    /// </summary>
    public bool isDataRecordExists(string strSql)
    {
        DataSet dse = new DataSet();
        bool result = false;
        SqlCommand objCmd = null;
        try
        {
            objCmd = new SqlCommand(strSql, GetConnection());
            SqlDataAdapter objAdp = new SqlDataAdapter(objCmd);
            objAdp.Fill(dse);
            if (dse.Tables[0].Rows.Count > 0)
            {
                result = true;
            }
        }
        catch (Exception ex)
        {
            this.strErrMessage = ex.Message;
            LogWriter.WriteLog(this.strErrMessage);
            LogWriter.WriteLog("Error SQL : " + strSql);
            result = false;
        }
        finally
        {
            if (objCmd != null)
            {
                if (objCmd.Connection != null)
                {
                    if (objCmd.Connection.State != ConnectionState.Closed)
                    {
                        objCmd.Connection.Close();
                    }
                    objCmd.Connection = null;
                }
                objCmd = null;
            }            
        }
        return result;
    }

    /// <summary>
    /// Two lookups: the af_row_id of the sy_acr row with the given acr_id, then mem_value1 from
    /// sy_acr_mem for that id and member id. An unknown acr_id leaves acrId as "", so the second
    /// query searches for acr_id=''.
    /// </summary>
    public string getAcrMemValue(string strAcrId, string strAcrMemId)
    {
        string strWhere;
        strWhere = "select af_row_id from sy_acr where acr_id = '" + strAcrId.Replace("'", "''") + "'";
        string acrId = GetColumnValue(strWhere);
        strWhere = "select mem_value1" +
                       " from sy_acr_mem" +
                       " where acr_id='" + acrId + "'" +
                       " and mem_id='" + strAcrMemId.Replace("'", "''") + "'";
        return GetColumnValue(strWhere);
    }

    /// <summary>
    /// Runs the commands in one transaction with no page events and no custom page function,
    /// keeping the single deadlock retry.
    /// </summary>
    public bool ExecuteTransaction(ArrayList arlCmdObj)
    {
        return ExecuteTransaction(arlCmdObj, "", null, null);
    }

    private bool applyEventChanges(ArrayList arlCmdObj, string strOperation, DataSet dsePageInfo, Hashtable hsValues, ref DataSet dseInputInfo)
    {
        bool result = true;
        try
        {
            // multiple_recs_page must be empty or parse as a boolean. Any other value throws, and
            // the method returns false before applying anything.
            string multiRecords = dsePageInfo.Tables["Page"].Rows[0]["multiple_recs_page"].ToString();
            bool isMultiRecs = false;
            if (multiRecords != "")
            {
                isMultiRecs = Convert.ToBoolean(multiRecords);
            }
            foreach (string strKey in hsValues.Keys)
            {
                // Example key [usr].[theme]: objId is usr and colName is theme. For
                // [usr].[theme]_2 the raw column text is theme]_, and the check below cuts it back
                // to theme.
                string objId = strKey.Substring(1, strKey.IndexOf("].[") - 1);
                // If no page row has this object id, this line throws and ends the whole method
                // with false.
                string tblName = dsePageInfo.Tables["page"].Select("object_id = '" + objId + "'")[0]["page_table_name"].ToString();
                string colName = strKey.Substring(strKey.IndexOf("].[") + 3, strKey.Length - (strKey.IndexOf("].[") + 3) - 1);
                if (colName.Contains("]_"))
                {
                    colName = colName.Substring(0, colName.IndexOf("]_"));
                }
                for (int count = 0; count < arlCmdObj.Count; count++)
                {
                    SqlCommand objCmd = (SqlCommand)arlCmdObj[count];
                    // Commands are matched by the bracketed table name in their SQL text, so they
                    // must write tables as [table].
                    if (objCmd.CommandText.Contains("[" + tblName + "]"))
                    {
                        if (isMultiRecs)
                        {
                            if (objCmd.Parameters.Contains("@" + colName))
                            {
                                // On multi-record pages, a key with the command's index appended
                                // beats the shared key. The command's position in arlCmdObj is
                                // also its row index in the first input table. Example:
                                // [usr].[theme]=blue and [usr].[theme]_1=red give command 0 blue
                                // and command 1 red.
                                if (hsValues.Contains(strKey + "_" + count.ToString()))
                                {
                                    objCmd.Parameters["@" + colName].Value = hsValues[strKey + "_" + count.ToString()].ToString();
                                    dseInputInfo.Tables[0].Rows[count][colName] = hsValues[strKey + "_" + count.ToString()].ToString();
                                }
                                else
                                {
                                    objCmd.Parameters["@" + colName].Value = hsValues[strKey].ToString();
                                    dseInputInfo.Tables[0].Rows[count][colName] = hsValues[strKey].ToString();
                                }
                            }
                        }
                        else
                        {
                            if (objCmd.Parameters.Contains("@" + colName))
                            {
                                objCmd.Parameters["@" + colName].Value = hsValues[strKey].ToString();
                                // Single-record pages always write into row 0.
                                dseInputInfo.Tables[0].Rows[0][colName] = hsValues[strKey].ToString();
                            }
                        }
                        arlCmdObj[count] = objCmd;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("applyEventChanges : Error : " + ex.Message);
            result = false;
        }
        return result;
    }

    /// <summary>
    /// Runs each page's configured events. INSERT, UPDATE, AFTER_INSERT and AFTER_UPDATE map to PS,
    /// PU, PAS and PAU; any other operation, including "", triggers nothing. hsValues is shared by
    /// all pages in the loop. A failed event stops the loop, takes DeleteMessage as the error and
    /// returns false. With no page info the method returns true.
    /// </summary>
    private bool applyPageEvents(ArrayList arlCmdObj, string strOperation, DataSet dsePageInfo, DataSet dseInputInfo)
    {
        bool result = true;
        try
        {
            Hashtable hsValues = new Hashtable();
            if (dsePageInfo != null)
            {
                PageInfoLoad objPageInfo = new PageInfoLoad();
                foreach (DataRow drwPage in dsePageInfo.Tables["Page"].Rows)
                {
                    DataSet dseEvents = objPageInfo.pageEventHandler(drwPage["page_id"].ToString());
                    if (dseEvents != null && dseEvents.Tables.Count > 0 && dseEvents.Tables[0].Rows.Count != 0)
                    {
                        string actType = "";
                        switch (strOperation)
                        {
                            case "INSERT":
                                actType = "PS";
                                break;
                            case "UPDATE":
                                actType = "PU";
                                break;
                            case "AFTER_INSERT":
                                actType = "PAS";
                                break;
                            case "AFTER_UPDATE":
                                actType = "PAU";
                                break;
                        }
                        if (actType != "")
                        {
                            if (!objPageInfo.triggerEvent(dseEvents, actType, ref hsValues, ref dseInputInfo, null))
                            {
                                this.strErrMessage = objPageInfo.DeleteMessage;
                                result = false;
                                break;
                            }
                            // Only pre-operation events change the commands. After-events run once
                            // the commands have already executed.
                            if (!strOperation.Contains("AFTER_"))
                            {
                                applyEventChanges(arlCmdObj, strOperation, dsePageInfo, hsValues, ref dseInputInfo);
                            }
                        }
                    }   
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("applyPageEvents : Error : " + ex.Message);
            this.strErrMessage = ex.Message;
            result = false;
        }
        return result; 
    }

    /// <summary>
    /// For a delete on [sy_usr], returns the same statement aimed at [ngcompanyuser]; otherwise
    /// returns "". Example: delete from [sy_usr] where af_row_id='x' becomes delete from
    /// [ngcompanyuser] where af_row_id='x'.
    /// </summary>
    private string checkForUserDeletion(string SQL)
    {
        string sql ="";
        if (SQL.ToLower().StartsWith("delete ") && SQL.ToLower().Contains("[sy_usr]"))
        {
            sql = SQL.Replace("[sy_usr]", "[ngcompanyuser]");
        }
        return sql;
    }


    /// <summary>
    /// Runs the collected mirror deletes on the servercon database, skipping the empty entries. It
    /// uses its own connection and no transaction. The first failing statement is logged and the
    /// rest are skipped.
    /// </summary>
    private bool deleteUserFromNG(List<string> SQL)
    {
        bool result = false;
        SqlConnection objConn = null;
        SqlCommand objCmd = null;
        try
        {
            objConn = GetConnection("servercon");
            objConn.Open();
            foreach (string joSQL in SQL)
            {
                if (joSQL != "")
                {
                    objCmd = new SqlCommand(joSQL, objConn);
                    int recordsAffected = objCmd.ExecuteNonQuery();
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("deleteUserFromNG : Error : " + ex.Message);
        }
        finally
        {
            if (objConn != null)
            {
                if (objConn.State != ConnectionState.Closed)
                {
                    objConn.Close();
                }
                objConn = null;
            }


            if (objCmd != null)
            {
                objCmd.Dispose();
                objCmd = null;
            }
        }
        return result;
    }



    /// <summary>
    /// Public entry point for writes. If the first attempt was a deadlock victim, it waits two
    /// seconds and repeats the whole attempt once, pre-operation page events included. A second
    /// deadlock is not retried, and the last attempt's result is returned.
    /// </summary>
    public bool ExecuteTransaction(ArrayList arlCmdObj, string strOperation, DataSet dsePageInfo, DataSet dseInputInfo)
    {
        bool result = false;
        try
        {
            bool deadLockError = false;
            result = ExecuteTransaction(arlCmdObj, strOperation, dsePageInfo, dseInputInfo, ref deadLockError);
            if (deadLockError)
            {
                LogWriter.WriteLog("Re-attempting deadlock query");
                System.Threading.Thread.Sleep(2000);
                LogWriter.WriteLog("Re-attempting deadlock query - after delay");
                result = ExecuteTransaction(arlCmdObj, strOperation, dsePageInfo, dseInputInfo, ref deadLockError);
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("ExecuteTransaction: Error : " + ex.Message);
        }
       
        return result;
    }

    /// <summary>
    /// Order of one attempt: pre-events, every command on one connection and transaction, the
    /// custom function for strOperation, session and ngcompanyuser updates, commit, mirror deletes,
    /// after-events. A failed pre-event returns false before any connection opens. A failed custom
    /// function rolls back. An exception rolls back and sets deadLockError from the message.
    /// </summary>
    private bool ExecuteTransaction(ArrayList arlCmdObj, string strOperation, DataSet dsePageInfo, DataSet dseInputInfo, ref bool deadLockError)
    {
        bool result = true;
        string strDeadLockSql = "";
        SqlTransaction objTran = null;
        int count = 0;
        SqlConnection objConn = null;
        try
        {
            //Apply PageEvents..
            bool actionResult = applyPageEvents(arlCmdObj, strOperation, dsePageInfo, dseInputInfo);
            if (actionResult)
            {
                objConn = GetConnection();
                objConn.Open();
                objTran = objConn.BeginTransaction();
                // Records, for each command, either a mirror delete for ngcompanyuser or "", so
                // the deletes can run after commit.
                List<string> setSQL = new List<string>(); ;
                for (int cmdIndex = 0; cmdIndex < arlCmdObj.Count; cmdIndex++)
                {
                    SqlCommand objCmd = (SqlCommand)arlCmdObj[cmdIndex];
                    strDeadLockSql = objCmd.CommandText;
                    setSQL.Add(checkForUserDeletion(strDeadLockSql));
                    objCmd.Connection = objConn;
                    objCmd.Transaction = objTran;
                    // Remembers the index of the running command so the catch block can log it.
                    count = cmdIndex;
                    objCmd.ExecuteNonQuery();
                }
                // An empty operation skips the custom function and leaves result true.
                if (strOperation != "")
                {
                    //Apply page Actions..
                    PageFunctionsCustom objFunCustom = new PageFunctionsCustom();
                    result = objFunCustom.ExecuteCustomFunction(strOperation, dsePageInfo, dseInputInfo);
                    this.strErrMessage = objFunCustom.ErrorMessage;
                }
                if (result)
                {
                    if (dsePageInfo != null)
                    {
                        // Only when the page has exactly one usr object: if the saved p_usr row is
                        // the logged-in user, the session theme and userid are refreshed at once.
                        if (dsePageInfo.Tables["page"].Select("object_id='usr'").Length == 1)
                        {
                            if (dseInputInfo != null)
                            {
                                if (HttpContext.Current.Session["user_afrowid"].ToString() == dseInputInfo.Tables["p_usr"].Rows[0]["af_row_id"].ToString())
                                {
                                    HttpContext.Current.Session["theme"] = dseInputInfo.Tables["p_usr"].Rows[0]["theme"].ToString();
                                    HttpContext.Current.Session["userid"] = dseInputInfo.Tables["p_usr"].Rows[0]["user_id"].ToString();
                                }
                            }
                            // Runs before Commit on its own servercon connection, so it is outside
                            // objTran. An exception from it reaches the catch below and rolls back
                            // the main transaction. If Commit later fails, its change stays.
                            UsersinNGMODEL(strOperation, dseInputInfo);
                        }
                    }
                    objTran.Commit();
                    // Runs only after a successful commit. Its failures are logged inside it and
                    // do not change result.
                    deleteUserFromNG(setSQL);
                    objConn.Close();
                    // After-events run once the connection is closed, and their outcome is not
                    // returned to the caller.
                    actionResult = applyPageEvents(arlCmdObj, "AFTER_" + strOperation, dsePageInfo, dseInputInfo);
                }
                else
                {
                    objTran.Rollback();
                }
                objConn.Close();
            }
            else
            {
                result = actionResult;
            }
        }
        catch (Exception ex)
        {
            result = false;
            this.strErrMessage = ex.Message;
            LogWriter.WriteLog("Error : " + this.strErrMessage);
            LogWriter.WriteLog("Query : " + arlCmdObj[count].ToString());
            // Deadlocks are detected from the message text, and this flag lets the public overload
            // retry.
            deadLockError = ex.Message.ToLower().IndexOf("deadlock victim") > -1;
            try
            {
                // objTran is null if the failure came before BeginTransaction, for example when
                // opening the connection fails. The rollback then throws, is caught, and clears
                // deadLockError, so no retry follows.
                objTran.Rollback();
                LogWriter.WriteLog("Transaction Rollbacked");
            }
            catch (Exception exRoll)
            {
                deadLockError = false;
                LogWriter.WriteLog("Error in Rollback. " + exRoll.Message);
            }
        }
        finally
        {
            if (objConn != null)
            {
                if (objConn.State != ConnectionState.Closed)
                {
                    objConn.Close();
                }
                objConn = null;
            }
        }
        return result;
    }
    
    /// <summary>
    /// Runs one command on a fresh connection with the single deadlock retry of ExecuteCmdObject.
    /// </summary>
    public int ExecuteCmdObj(SqlCommand cmdObj)
    {
        return ExecuteCmdObject(cmdObj, true);
    }
    
    /// <summary>
    /// Blank command text returns 0 without touching the database. Success returns the affected-row
    /// count; a non-deadlock failure returns -1 and sets ErrorMessage. Every path sets retry to
    /// true, so the loop body runs once. A deadlock is retried inside the catch after one second.
    /// </summary>
    private int ExecuteCmdObject(SqlCommand cmdObj, bool processAgainIfDeadlock)
    {
        if (cmdObj.CommandText.Trim() == "")
        {
            return 0;
        }
        int result = -1;
        bool retry = false;
        while (!retry)
        {
            try
            {
                cmdObj.Connection = GetConnection();
                cmdObj.Connection.Open();
                result = cmdObj.ExecuteNonQuery();
                retry = true;
            }
            catch (Exception ex)
            {
                this.strErrMessage = ex.Message;
                LogWriter.WriteLog("Error : " + this.strErrMessage);
                LogWriter.WriteLog("Error Sql : " + cmdObj.CommandText);
                if (processAgainIfDeadlock)
                {
                    if (ex.Message.ToLower().IndexOf("deadlock victim") > -1)
                    {
                        try
                        {
                            LogWriter.WriteLog("Re-attempting deadlock query");
                            System.Threading.Thread.Sleep(1000);
                            // Reuses the same connection, which the finally block has not closed
                            // yet.
                            result = cmdObj.ExecuteNonQuery();
                            LogWriter.WriteLog("Result : " + result.ToString());
                            cmdObj.Connection.Close();
                            retry = true;
                        }
                        catch (Exception exSub)
                        {
                            retry = true;
                            this.strErrMessage = exSub.Message;
                            LogWriter.WriteLog("Error : " + this.strErrMessage);
                        }
                    }
                    else
                    {
                        retry = true;
                    }
                }
                else
                {
                    retry = true;
                }
            }
            finally
            {
                if (cmdObj != null && cmdObj.Connection != null)
                {
                    if (cmdObj.Connection.State != ConnectionState.Closed)
                    {
                        cmdObj.Connection.Close();
                    }
                    // The command is left without a connection, so callers cannot reuse it until
                    // they assign one.
                    cmdObj.Connection = null;
                }                
            }
        }
        return result;
    }
    
    /// <summary>
    /// With rollBackEnabled, the command runs in its own transaction: committed on success, rolled
    /// back on any error, with rollback errors ignored. -1 means failure, and ErrorMessage holds
    /// the reason. Without it, the call goes to the deadlock-retry path, which uses no transaction.
    /// </summary>
    public int ExecuteCmdObj(SqlCommand cmdObj, bool rollBackEnabled)
    {
        if (!rollBackEnabled)
        {
            return ExecuteCmdObj(cmdObj);
        }
        if (cmdObj.CommandText.Trim() == "")
        {
            return 0;
        }
        int result = -1;
        SqlTransaction objTran = null;
        try
        {
            cmdObj.Connection = GetConnection();
            cmdObj.Connection.Open();
            objTran = cmdObj.Connection.BeginTransaction();
            cmdObj.Transaction = objTran;
            result = cmdObj.ExecuteNonQuery();
            LogWriter.WriteLog("Result : " + result.ToString());
            objTran.Commit();
        }
        catch (Exception ex)
        {
            try
            {
                if (objTran != null)
                {
                    objTran.Rollback();
                }
            }
            catch (Exception)
            {
            }
            this.strErrMessage = ex.Message;
            LogWriter.WriteLog("Error : " + this.strErrMessage);
            LogWriter.WriteLog("Error Sql : " + cmdObj.CommandText);
        }
        finally
        {
            if (cmdObj != null && cmdObj.Connection != null)
            {
                if (cmdObj.Connection.State != ConnectionState.Closed)
                {
                    cmdObj.Connection.Close();
                }
                cmdObj.Connection = null;
            }
        }
        return result;
    }
    
    /// <summary>
    /// Writes each parameter's name and value to the log and returns true.
    /// </summary>
    private bool WriteParameters(SqlCommand cmdObj)
    {
        bool result = true;
        for (int count = 0; count < cmdObj.Parameters.Count; count++)
        {
            LogWriter.WriteLog("Param Name : " + cmdObj.Parameters[count].ParameterName.ToString() + "; Value : " + cmdObj.Parameters[count].Value.ToString());
        }
        return result;
    }
    
    /// <summary>
    /// Holds the last error stored by a failed call. Successful calls do not clear it, except that
    /// ExecuteTransaction copies the custom function's message when strOperation is set. Read it
    /// only after a failure result.
    /// </summary>
    public string ErrorMessage
    {
        get
        {
            return this.strErrMessage;
        }
        set
        {
            this.strErrMessage = value;
        }
    }
    
    /// <summary>
    /// Looks the column up in syscolumns by table name, and any failure reads as false.
    /// </summary>
    public bool isTableColumnExists(string strTableName, string strColumnName)
    {
        bool result = false;
        string strSql;
        strSql = "Select name from syscolumns where object_name(id) = '" + strTableName.Replace("'", "''")
             + "' and name='" + strColumnName.Replace("'", "''") + "'";

        result = isDataRecordExists(strSql);
        return result;
    }
    
    /// <summary>
    /// Opens and closes a connection from the current string. Returns false and sets ErrorMessage
    /// when it cannot connect.
    /// </summary>
    public bool isValidConnection()
    {
        bool result = false;
        SqlConnection objCon = GetConnection();
        try
        {
            objCon.Open();
            result = true;
        }
        catch (Exception ex)
        {
            this.strErrMessage = ex.Message;
            LogWriter.WriteLog("Error : " + this.strErrMessage);
        }
        finally
        {
            if (objCon != null)
            {
                if (objCon.State != ConnectionState.Closed)
                {
                    objCon.Close();
                }
                objCon = null;
            }
        }
        return result;
    }   

    /// <summary>
    /// Mirrors the input's p_usr row into ngcompanyuser on the servercon database, keyed by the
    /// session company_id and the row's af_row_id. Operation is compared in lower case. insert adds
    /// the user and update rewrites user id, password and hints. delete removes the row whose
    /// af_row_id is in Session["DPK"]. Other operations run nothing. Always returns true, and
    /// database errors propagate after the connection closes.
    /// </summary>
    private bool UsersinNGMODEL(string Operation, DataSet dsInput)
    {  
        SqlConnection con;
        string strSQL = "";
        con = GetConnection("servercon");
        ScreenReader sc = new ScreenReader();
        con.Open();
        string strUser="";
        string strPass="";
        if (Operation.ToLower() != "delete")
        {
            strUser = dsInput.Tables["p_usr"].Rows[0]["user_id"].ToString();
            strPass = dsInput.Tables["p_usr"].Rows[0]["password"].ToString();
            if (Operation.ToLower() == "insert")
            {
                strSQL = "insert into ngcompanyuser(company_id,user_id,password,af_row_id,hint_question,hint_answer) values('" + HttpContext.Current.Session["company_id"].ToString().Replace("'","''") + "','" + strUser.Replace("'","''") + "','" + strPass.Replace("'","''") + "','" + dsInput.Tables["p_usr"].Rows[0]["af_row_id"].ToString().Replace("'","''") + "','" + dsInput.Tables["p_usr"].Rows[0]["hint_question"].ToString().Replace("'","''") + "','" + dsInput.Tables["p_usr"].Rows[0]["hint_answer"].ToString().Replace("'","''") + "')";
            }
            else if (Operation.ToLower() == "update")
            {
                strSQL = "update ngcompanyuser set user_id = '" + strUser.Replace("'","''") + "' , password = '" + strPass.Replace("'","''") + "', hint_question = '" + dsInput.Tables["p_usr"].Rows[0]["hint_question"].ToString().Replace("'","''") + "', hint_answer = '" + dsInput.Tables["p_usr"].Rows[0]["hint_answer"].ToString().Replace("'","''") + "' where company_id='" + HttpContext.Current.Session["company_id"].ToString().Replace("'","''") + "' and af_row_id ='" + dsInput.Tables["p_usr"].Rows[0]["af_row_id"].ToString().Replace("'","''")+"'";
            }
        }
        else 
        {
            // A delete needs no p_usr row. It runs only when the session holds DPK; otherwise no
            // SQL is built.
            if (HttpContext.Current.Session["DPK"] != null)
            {
                strSQL = "delete from ngcompanyuser where company_id='" + HttpContext.Current.Session["company_id"].ToString().Replace("'","''") + "' and af_row_id ='" + HttpContext.Current.Session["DPK"].ToString().Replace("'","''")+"'";
            }
        }
        
        // The command is created even when strSQL is empty; only the execution is skipped.
        SqlCommand  cmd = new SqlCommand(strSQL, con);  
        try
        {
            if (strSQL != "")
                cmd.ExecuteNonQuery();
        }
        finally
        {
            con.Close();
        }
        con.Dispose();
        con = null;
        cmd.Dispose();
        cmd = null;
        return true;
    }

    /// <summary>
    /// Returns true at once when servercon is already non-empty in the session. Otherwise it reads
    /// the INI file in the folder of the current request path, builds a connection string from the
    /// [SERVER] section, and stores it as servercon, with the catalog as ServerCatalog. A missing
    /// file or any read error returns false.
    /// </summary>
    private bool ReadAppFrameINI()
    {
        bool result = true;
        StreamReader objReader;
        try
        {
            if (HttpContext.Current.Session["servercon"] != null)
            {
                if (HttpContext.Current.Session["servercon"].ToString() != "")
                {
                    return true;
                }
            }
            #region Read from INI file
            if (result & File.Exists(HttpContext.Current.Server.MapPath(".") + "\\maxblox.ini"))
            {
                objReader = new StreamReader(HttpContext.Current.Server.MapPath(".") + "\\maxblox.ini");
                string temp;
                string section = null;
                string conString = null;
                do
                {
                    temp = objReader.ReadLine();
                    if (temp != null)
                    {
                        // A bracketed line starts a new section, and the lines that follow belong
                        // to it until the next header.
                        if (temp.StartsWith("[") & temp.EndsWith("]"))
                        {
                            section = temp;
                        }
                        switch (section)
                        {
                            case "[SERVER]":
                                if (temp.IndexOf("=") != -1)
                                {                                    
                                    // Keys must match exactly, with no spaces before '=', and
                                    // unknown keys are ignored. The value is everything after the
                                    // first '='.
                                    switch (temp.Substring(0, temp.IndexOf('=')))
                                    {
                                        case "NAME":
                                            // NAME starts the string and discards anything built
                                            // before it, so it must come first in the section; the
                                            // other keys append. Example: NAME=s, CATALOG=c,
                                            // USERNAME=u give Data Source=s;Initial Catalog=c;User
                                            // Id=u;.
                                            conString = "Data Source=" + temp.Substring(temp.IndexOf('=') + 1) + ";";
                                            break;

                                        case "CATALOG":
                                            string Catalog = temp.Substring(temp.IndexOf('=') + 1);
                                            conString += "Initial Catalog=" + Catalog + ";";
                                            HttpContext.Current.Session["ServerCatalog"] = Catalog;
                                            break;

                                        case "USERNAME":
                                            conString += "User Id=" + temp.Substring(temp.IndexOf('=') + 1) + ";";
                                            break;

                                        case "PASSWORD":
                                            // The stored password goes through security.decrypt
                                            // before it is added.
                                            conString += "Password=" + security.decrypt(temp.Substring(temp.IndexOf('=') + 1)) + ";";
                                            break;
                                            
                                    }
                                }

                                break;

                        }
                    }
                } while (temp != null);
                objReader.Close();
                objReader.Dispose();
                objReader = null;
                HttpContext.Current.Session["servercon"] = conString;                
            }
            else
            {
                result = false;
            }
            #endregion
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog(ex.Message);
            result = false;
        }
        return result;
    }
    
    /// <summary>
    /// Connection string used by GetConnection(). Set by the constructors and switched by
    /// fillDataOnError during its retry.
    /// </summary>
    private string strConString = "";
    /// <summary>
    /// Most recent failure text, exposed through ErrorMessage.
    /// </summary>
    private string strErrMessage = "";

}
