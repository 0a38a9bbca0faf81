/*
 * Writes audit trail rows for insert, update and delete operations on screen data, and writes
 * login and logout rows to sy_userlog. WriteAuditLog is the entry point: for each page row it
 * calls IsAuditLogged, which checks the object's settings row and collects its key attribute
 * names. When the operation is enabled, InsertAuditLog builds one action statement plus key and
 * optional value statements, and InsertAuditLogRecords runs them on one connection. Old values for
 * updates are read from the shared GlobalValues.dsAudit, which WriteAuditLog empties at the end of
 * every call. Failures are written with LogWriter and not rethrown.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Net;

public class AuditLog
{
    /// <summary>
    /// Used only for the reads in IsAuditLogged and getLogSeq; every write opens its own
    /// SqlConnection from the session's "dbcon" string.
    /// </summary>
    HDDatabase HDD = new HDDatabase();
	public AuditLog()
	{
	}

    /// <summary>
    /// Doubles single quotes so a value can be placed inside a quoted SQL or filter literal
    /// </summary>
    static string EscapeSql(string value)
    {
        // Null passes through as null, and concatenating null into a literal yields '' in the SQL.
        // For example O'Brien becomes O''Brien.
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Method To Check whether Should I log the 
    /// </summary>
    bool IsAuditLogged(string Object_id, string Operation, ref List<string> KeyAtt, ref DataRow drAL)
    {
        bool result = false;
        try
        {
            // One settings row per object; the column named by Operation (for example "UPDATE")
            // holds that operation's on/off flag.
            string sSql = "Select * from sy_audit_settings where object_id='" + EscapeSql(Object_id) + "'";
            
            drAL = HDD.GetTableRow(sSql);
            // No settings row means auditing is off for this object; KeyAtt is left empty and drAL
            // stays null.
            if (drAL == null)
            {
                return false;
            }

            // Operation must be a column name of sy_audit_settings; any other value makes the
            // indexer throw, and the catch returns false.
            string str = drAL[Operation].ToString();
            if (str != "")
            {
                // Accepts "True" or "False" in any letter case; other text throws and ends in the
                // catch with false.
                result = Convert.ToBoolean(str);
            }
            else
            {
                result = false;
            }

            // sy_obj_att identifies objects by the af_row_id from sy_obj rather than by object_id,
            // so the key attributes need this second lookup.
            sSql = "select af_row_id from sy_obj where object_id='" + EscapeSql(Object_id) + "'";
            str = HDD.GetColumnValue(sSql);
            sSql = "select * from sy_obj_att where object_id='" + EscapeSql(str) + "' and [is_primary]='true'";
            DataTable dt = HDD.GetDataTable(sSql);
            if (dt != null)
            {
                // af_row_id always comes first, so KeyAtt becomes for example [af_row_id, code].
                // The list is filled even when the flag is false.
                KeyAtt.Add("af_row_id");
                foreach (DataRow dr in dt.Rows)
                {
                    KeyAtt.Add(dr["attrib_id"].ToString());
                }
            }
            dt.Dispose();
            dt = null;
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("IsAuditLogged : Error : " + ex.Message);
            // On failure KeyAtt and drAL may already hold partial results, but the false return
            // keeps them unused.
            result = false;
        }
        return result;
    }

    /// <summary>
    /// Method to get the latest Log id from the database
    /// </summary>
    string getLogSeq()
    {
        string result = "1";
        try
        {
            // The next sequence is the current maximum plus one; for example, a maximum of 41
            // gives "42". An empty table returns "" and keeps the default "1".
            string str = HDD.GetColumnValue("Select max(log_seq) from sy_audit_actions");
            if (str != "")
            {
                result = Convert.ToString(Convert.ToInt64(str) + 1);
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("getLogSeq : Error : " + ex.Message);
            // Any failure, including a maximum that is not numeric, falls back to "1".
            return "1";
        }
        return result;
    }

    /// <summary>
    /// Method to Insert Audit Logs to the database
    /// </summary>
    void InsertAuditLogRecords(List<string> SQL)
    {
        
        SqlConnection Conn = null;
        SqlCommand cmd = null;
        try
        {
            // Statements run in list order on one connection without a transaction, so the action
            // row is inserted before its key and value rows.
            Conn = new SqlConnection(HttpContext.Current.Session["dbcon"].ToString());
            Conn.Open();
            // If one statement fails, the loop stops there. Earlier statements stay in the
            // database and later ones are not run.
            foreach (string s in SQL)
            {
                cmd = new SqlCommand(s, Conn);
                cmd.ExecuteNonQuery();        
            }
            cmd.Dispose();
            cmd = null;
            Conn.Close();
            Conn.Dispose();
            Conn = null;
        }
        catch (Exception ex)
        {
            // The error is only logged, so InsertAuditLog cannot tell that the write failed.
            LogWriter.WriteLog("InsertAuditLogRecords : Error : " + ex.Message);
            if (cmd != null)
            {
                cmd.Dispose();
            }
            cmd = null;
            if (Conn != null)
            {
                Conn.Close();
            }
            Conn = null;            
        }
    }

    /// <summary>
    /// Mehtod to Get Old value of an attribute from the Screen Data
    /// </summary>
    string GetOldValue(DataRow PageInfo, string KeyValue,string ColumnName)
    {
        string sVal = null;

        try
        {
            // dsAudit holds one table per page, named by page_id, which is the same naming
            // InputInfo uses.
            DataTable dt = GlobalValues.dsAudit.Tables[PageInfo["page_id"].ToString()];
            if (dt != null)
            {
                // Rows are matched only on af_row_id. With no table or no matching row the result
                // is null, which is stored as an empty old_value.
                DataRow[] dr = dt.Select("af_row_id='" + EscapeSql(KeyValue) + "'");
                if (dr.Length > 0)
                {
                    // DBNull converts to "", so an old null and an old empty string are logged
                    // alike. A missing column throws and ends in the catch with null.
                    sVal = dr[0][ColumnName].ToString();
                }
                else
                {
                    sVal = null;
                }
            }
            else
            {
                sVal = null;
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("GetOldValue : Error : " + ex.Message);
            sVal = null;
        }
        return sVal;
    }

    /// <summary>
    /// Method to log all values of an attribute in a record
    /// </summary>
    void logAllValues(DataRow drPageInfo, DataRow InputInfo, ref List<string> SQL, ref DataTable dt, ref DataSet dsPageInfo,string Operation,string AF_ROW_ID,ref ScreenReader SR,ref List<string> KeyAtt)
    {
        string strSQL = "";
        int AttribNo = 1;
        string OldValue;
        // Every column that is not a key attribute gets its own value row. attrib_seq counts only
        // logged columns: with columns af_row_id, code and name and KeyAtt [af_row_id, code], name
        // gets 1.
        foreach (DataColumn dc in dt.Columns)
        {
            try
            {
                if (!KeyAtt.Contains(dc.ColumnName))
                {
                    // INSERT and DELETE fill only new_value; UPDATE also looks up old_value from
                    // dsAudit.
                    switch (Operation)
                    {
                        case "INSERT":
                        case "DELETE":
                            // The value row gets a fresh af_row_id. Its log_seq column receives
                            // AF_ROW_ID, which InsertAuditLog sets to the action row's af_row_id.
                            strSQL = "INSERT INTO [sy_audit_log_value]([attrib_seq],[attrib_id],[new_value],[af_row_id],[created_by],[owner_id],[created_at],[modified_at],[modified_by],[log_seq]) VALUES (" + AttribNo + ",'" + dc.ColumnName + "','" + EscapeSql(InputInfo[dc.ColumnName].ToString()) + "','" + SR.getHashKey() + "','" + HttpContext.Current.Session["user_afrowid"].ToString() + "','" + HttpContext.Current.Session["user_afrowid"].ToString() + "','" + DateTime.Now.ToUniversalTime().ToString() + "','" + DateTime.Now.ToUniversalTime().ToString() + "','" + HttpContext.Current.Session["user_afrowid"].ToString() + "','" + AF_ROW_ID + "')";
                            break;
                        case "UPDATE":
                            OldValue = GetOldValue(drPageInfo,InputInfo["af_row_id"].ToString(), dc.ColumnName);
                            strSQL = "INSERT INTO [sy_audit_log_value]([attrib_seq],[attrib_id],[old_value],[new_value],[af_row_id],[created_by],[owner_id],[created_at],[modified_at],[modified_by],[log_seq]) VALUES (" + AttribNo + ",'" + dc.ColumnName + "','" + EscapeSql(OldValue) + "','" + EscapeSql(InputInfo[dc.ColumnName].ToString()) + "','" + SR.getHashKey() + "','" + HttpContext.Current.Session["user_afrowid"].ToString() + "','" + HttpContext.Current.Session["user_afrowid"].ToString() + "','" + DateTime.Now.ToUniversalTime().ToString() + "','" + DateTime.Now.ToUniversalTime().ToString() + "','" + HttpContext.Current.Session["user_afrowid"].ToString() + "','" + AF_ROW_ID + "')"; 
                            break;
                    }
                    AttribNo++;
                    SQL.Add(strSQL);
                }
            }
            catch (Exception ex)
            {
                // The try sits inside the loop, so a failing column is skipped and the rest are
                // still logged. Its sequence number is not consumed, because the increment follows
                // the statement build.
                LogWriter.WriteLog("logAllValues : Error : " + ex.Message);
            }
        }
    }

    /// <summary>
    /// Method to log the key values of a record
    /// </summary>
    void logKeyValues(DataRow drPageInfo, DataRow InputInfo, ref List<string> SQL, ref DataTable dt,ref DataSet dsPageInfo, string Operation, string AF_ROW_ID, ref ScreenReader SR, ref List<string> KeyAtt)
    {
        string strSQL = "";
        int AttribNo = 1;
        string OldValue;
        try
        {
            // With no key attributes, a single row for af_row_id with key_seq 1 is logged. This
            // happens for every operation and never carries an old value.
            if (KeyAtt.Count == 0)
            {
                strSQL = "INSERT INTO [sy_audit_log_key]([key_seq],[attrib_id],[key_value],[af_row_id],[created_by],[owner_id],[created_at],[modified_at],[modified_by],[log_seq]) VALUES (1,'af_row_id','" + EscapeSql(InputInfo["af_row_id"].ToString()) + "','" + SR.getHashKey() + "','" + HttpContext.Current.Session["user_afrowid"].ToString() + "','" + HttpContext.Current.Session["user_afrowid"].ToString() + "','" + DateTime.Now.ToUniversalTime().ToString() + "','" + DateTime.Now.ToUniversalTime().ToString() + "','" + HttpContext.Current.Session["user_afrowid"].ToString() + "','" + AF_ROW_ID + "')";
            }
            else
            {
                // Otherwise one row is added per key attribute, in KeyAtt order, with key_seq
                // counting from 1.
                foreach (string AttName in KeyAtt)
                {
                    switch (Operation)
                    {
                        case "INSERT":
                        case "DELETE":
                            strSQL = "INSERT INTO [sy_audit_log_key]([key_seq],[attrib_id],[key_value],[af_row_id],[created_by],[owner_id],[created_at],[modified_at],[modified_by],[log_seq]) VALUES (" + AttribNo + ",'" + AttName + "','" + EscapeSql(InputInfo[AttName].ToString()) + "','" + SR.getHashKey() + "','" + HttpContext.Current.Session["user_afrowid"].ToString() + "','" + HttpContext.Current.Session["user_afrowid"].ToString() + "','" + DateTime.Now.ToUniversalTime().ToString() + "','" + DateTime.Now.ToUniversalTime().ToString() + "','" + HttpContext.Current.Session["user_afrowid"].ToString() + "','" + AF_ROW_ID + "')";
                            break;
                        case "UPDATE":
                            // The old key value is found through the input row's af_row_id, so
                            // that row must also exist in dsAudit.
                            OldValue = GetOldValue(drPageInfo,InputInfo["af_row_id"].ToString(),AttName);
                            strSQL = "INSERT INTO [sy_audit_log_key]([key_seq],[attrib_id],[old_value],[key_value],[af_row_id],[created_by],[owner_id],[created_at],[modified_at],[modified_by],[log_seq]) VALUES (" + AttribNo + ",'" + AttName + "','" + EscapeSql(OldValue) + "','" + EscapeSql(InputInfo[AttName].ToString()) + "','" + SR.getHashKey() + "','" + HttpContext.Current.Session["user_afrowid"].ToString() + "','" + HttpContext.Current.Session["user_afrowid"].ToString() + "','" + DateTime.Now.ToUniversalTime().ToString() + "','" + DateTime.Now.ToUniversalTime().ToString() + "','" + HttpContext.Current.Session["user_afrowid"].ToString() + "','" + AF_ROW_ID + "')";
                            break;
                    }
                    SQL.Add(strSQL);
                    AttribNo++;
                }
            }
        }
        catch (Exception ex)
        {
            // The try wraps the whole loop, so an error drops the remaining key rows for this
            // record. Rows already added to SQL are kept.
            LogWriter.WriteLog("logKeyValues : Error : " + ex.Message);
        }
    }

    /// <summary>
    /// Method to Insert Audit Log Records
    /// </summary>
    void InsertAuditLog(DataRow PageInfo,ref DataSet InputInfo, bool Result, string Operation, ref List<string> KeyAtt, ref DataRow drAL)
    {
        try
        {
            List<string> SQL= new List<string>();
            string strSQL = "";
           
            // The affected rows sit in the InputInfo table named by page_id. If that table is
            // missing, dt is null, the foreach throws, and nothing is written.
            DataTable dt = InputInfo.Tables[PageInfo["page_id"].ToString()];
            // The sequence number is read before any statement runs, so it is the maximum plus one
            // at the time of the call.
            string LogSeq = getLogSeq();
         
            ScreenReader SR = new ScreenReader();
            // This one key identifies the action row and is passed to every key and value row
            // built below.
            string AF_ROW_ID = SR.getHashKey();

            bool logAll = false;
            // An empty log_all_values counts as false.
            logAll = Convert.ToBoolean(drAL["log_all_values"].ToString() == "" ? "false" : drAL["log_all_values"].ToString());

            // Result is written as "True" or "False" by bool.ToString; all timestamps are UTC in
            // the current culture's DateTime.ToString format.
            strSQL = "insert into sy_audit_actions ([log_seq],[object_id],[action_by],[action],[action_result],[log_date],[af_row_id],[created_by],[owner_id],[created_at],[modified_at],[modified_by]) values (" + LogSeq + ",'" + PageInfo["object_id"].ToString() + "','" + HttpContext.Current.Session["user_afrowid"].ToString() + "','" + Operation + "','" + Result + "','" + DateTime.Now.ToUniversalTime().ToString() + "','" + AF_ROW_ID + "','" + HttpContext.Current.Session["user_afrowid"].ToString() + "','" + HttpContext.Current.Session["user_afrowid"].ToString() + "','" + DateTime.Now.ToUniversalTime().ToString() + "','" + DateTime.Now.ToUniversalTime().ToString() + "','" + HttpContext.Current.Session["user_afrowid"].ToString() + "')";
            SQL.Add(strSQL);    
            
            // Each input row adds its key rows and then, if logAll is set, its value rows. For
            // example, two rows with KeyAtt [af_row_id, code] and logAll false give 1 + 2×2 = 5
            // statements.
            foreach (DataRow dr in dt.Rows)
            {
                logKeyValues(PageInfo,dr ,ref SQL, ref dt,ref InputInfo, Operation, AF_ROW_ID, ref SR, ref KeyAtt);
                if (logAll)
                {
                    logAllValues(PageInfo, dr, ref SQL, ref dt, ref InputInfo, Operation, AF_ROW_ID, ref SR, ref KeyAtt);
                }
            }

            SR = null;
            dt = null;
            // Statements are sent only after all of them are built, so an exception above means
            // nothing is written for this page.
            InsertAuditLogRecords(SQL);

            SQL.Clear();
            SQL = null;
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("InsertAuditLog : Error : " + ex.Message);
        }
    }

    /// <summary>
    /// Mehtod to write the log
    /// </summary>
    public bool WriteAuditLog(ref DataSet PageInfo, ref DataSet InputInfo, string Operation, bool Result)
    {
        bool result = true;

        try
        {
            // A request coming from reportwizard.aspx is forced to UPDATE when dsAudit holds
            // exactly three tables and the first is p_sy_report, so old values get logged.
            if (HttpContext.Current.Request.UrlReferrer != null)
            {
                // Appending "" turns a null path into an empty string before ToLower.
                if ((HttpContext.Current.Request.UrlReferrer.AbsolutePath + "").ToLower().EndsWith("/reportwizard.aspx") && GlobalValues.dsAudit.Tables.Count == 3 && GlobalValues.dsAudit.Tables[0].TableName == "p_sy_report")
                {
                    Operation = "UPDATE";
                }
            }
            // PageInfo must contain a "Page" table with object_id and page_id columns. Each row is
            // audited on its own.
            foreach (DataRow dr in PageInfo.Tables["Page"].Rows)
            {
                DataRow drAL = null;
                // A fresh KeyAtt and drAL for each page row keep one object's keys and settings
                // from reaching the next.
                List<string> KeyAtt = new List<string>();
                if (IsAuditLogged(dr["object_id"].ToString(), Operation, ref KeyAtt, ref drAL))
                {
                    if (Operation == "DELETE")
                    {
                        // Deleted rows are taken from dsAudit. Because InputInfo is passed by ref,
                        // the caller's variable also points to dsAudit after this.
                        InputInfo = GlobalValues.dsAudit;
                    }
                    InsertAuditLog(dr, ref InputInfo, Result, Operation, ref KeyAtt, ref drAL);
                }
            }
            // The shared dsAudit is emptied after every call, so old values must be loaded again
            // before the next update is audited.
            if (GlobalValues.dsAudit.Tables.Count > 0)
            {
                GlobalValues.dsAudit.Tables.Clear();
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("WriteAuditLog : Error : " + ex.Message);
            // Only an exception reaching this method returns false; an object with auditing off
            // still returns true.
            result = false;
        }
        return result;
    }

    public bool logUserInCompany()
    {
        bool result = true;
        ScreenReader SR = new ScreenReader();
        SqlConnection Conn = null;
        SqlCommand cmd = null;
        try
        {
            string NetIP = (Dns.Resolve(HttpContext.Current.Request.ServerVariables["remote_addr"])).HostName;
            NetIP.Split(Convert.ToChar("."));
            // A fresh key is the default session id. The ASP.NET session cookie replaces it when
            // present, which lets updateUserInCompany find this row later.
            string SessionID = SR.getHashKey();
            if (HttpContext.Current.Request.Cookies["ASP.Net_Sessionid"] != null)
            {
                SessionID = HttpContext.Current.Request.Cookies["ASP.Net_Sessionid"].Value;
            }

            // This is the Windows identity the server process runs under, not the browser user.
            String UserName = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
            if (UserName.Contains("\\"))
            {
                UserName = " (" + UserName.Substring(0, UserName.IndexOf("\\")) + ")";
            }

            string strSQL = "INSERT INTO [sy_userlog] ([session_id],[user],[log_in],[client_addr],[os],[application],[af_row_id],[created_at],[modified_at]) VALUES ('" +
                EscapeSql(SessionID) + "','" + HttpContext.Current.Session["user_afrowid"].ToString() + "','" + DateTime.Now.ToUniversalTime().ToString() +
                "','" + HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"].ToString() + EscapeSql(UserName) + "','" + EscapeSql(HttpContext.Current.Request.Browser.Platform) + "','" +
                EscapeSql(HttpContext.Current.Request.Browser.Type) + "','" + SR.getHashKey() + "','" + DateTime.Now.ToUniversalTime().ToString() + "','" +
                DateTime.Now.ToUniversalTime().ToString() + "') ";

            Conn = new SqlConnection(HttpContext.Current.Session["dbcon"].ToString());
            cmd = new SqlCommand(strSQL, Conn);
            Conn.Open();
            cmd.ExecuteNonQuery();
        }
        catch (Exception ex)
        {
           LogWriter.WriteLog("logUserInCompany : Error : " + ex.Message);
            result = false;
        }
        finally
        { 
            // The finally block runs on success and on failure, releasing the command and the
            // connection.
            SR = null;
            if (cmd != null)
            {
                cmd.Dispose();
            }
            cmd = null;
            if (Conn != null)
            {
                Conn.Close();
                Conn.Dispose();
            }
            Conn = null;
        }
        return result;
    }

    /// <summary>
    /// Writes a login row keyed by company id and the given user name, with no session_id.
    /// updateUserInCompany matches on session_id, so it does not set log_out on these rows.
    /// </summary>
    public bool logUserInModel(string Company_Id, string User_Name)
    {
        bool result = true;
        ScreenReader SR = new ScreenReader();
        SqlCommand cmd = null;
        SqlConnection Conn = null;
        try
        {
            // A null Company_Id throws here, and the method returns false through the catch.
            string strSQL = "INSERT INTO [sy_userlog] ([company_id],[user],[log_in],[client_addr],[os],[application],[af_row_id],[created_at],[modified_at]) VALUES ('" +
            Company_Id.Replace("'","''") + "','" + EscapeSql(User_Name) + "','" + DateTime.Now.ToUniversalTime().ToString() +
            "','" + HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"].ToString() + "','" + EscapeSql(HttpContext.Current.Request.Browser.Platform) + "','" +
            EscapeSql(HttpContext.Current.Request.Browser.Type) + "','" + SR.getHashKey() + "','" + DateTime.Now.ToUniversalTime().ToString() + "','" +
            DateTime.Now.ToUniversalTime().ToString() + "') ";

            Conn = new SqlConnection(HttpContext.Current.Session["dbcon"].ToString());
            cmd = new SqlCommand(strSQL, Conn);
            Conn.Open();
            cmd.ExecuteNonQuery();
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("logUserInModel : Error : " + ex.Message);
            result = false;
        }
        finally
        {
            if (cmd != null)
            {
                cmd.Dispose();
            }
            cmd = null;
            if (Conn != null)
            {
                Conn.Close();
                Conn.Dispose();
            }
            Conn = null;
            SR = null;
        }
        return result;
    }

    /// <summary>
    /// Sets log_out on every sy_userlog row whose session_id equals the current ASP.NET session
    /// cookie.
    /// </summary>
    public bool updateUserInCompany()
    {
        bool result = true;
        SqlConnection Conn = null;
        SqlCommand cmd = null;
        try
        {

            // A missing session cookie throws here and makes the method return false; zero
            // matching rows update nothing and still return true.
            string strSQL = "update [sy_userlog] set [log_out]='" + DateTime.Now.ToUniversalTime().ToString() + "', [modified_at] = '" +
            DateTime.Now.ToUniversalTime().ToString() + "' where session_id = '" + EscapeSql(HttpContext.Current.Request.Cookies["ASP.Net_Sessionid"].Value) + "'";
            
            Conn = new SqlConnection(HttpContext.Current.Session["dbcon"].ToString());
            cmd = new SqlCommand(strSQL, Conn);
            Conn.Open();
            cmd.ExecuteNonQuery();
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("updateUserInCompany : Error : " + ex.Message);
            result = false;
        }
        finally
        {
            if (cmd != null)
            {
                cmd.Dispose();
            }
            cmd = null;
            if (Conn != null)
            {
                Conn.Close();
                Conn.Dispose();
            }
            Conn = null;
        }
        return result;
    }
}
