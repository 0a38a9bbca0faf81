/*
 * Runs extra steps after a page set is saved. For the ps_company_server page set,
 * ExecuteCustomFunction first swaps each row's company_id for the value looked up in ngcompany,
 * then checks or sets up the company's SQL Server. Inserts go through processNewCompany, which
 * connects to the target server and adds ngcompanyuser rows. When no login matches the company id,
 * it also creates the database, login, user and role, then runs the schema scripts through
 * ExecuteDBScript. Updates only test that the stored server details connect, and failures are kept
 * in a shared error string that ErrorMessage returns.
 */
using System;
using System.Web;
using System.Data.SqlClient;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections;

public class PageFunctionsCustom
{

        /// <summary>
        /// Holds the last failure text set by processNewCompany or processExistingCompany; it is
        /// never cleared, so a message from an earlier row or call is still returned by
        /// ErrorMessage after a later success.
        /// </summary>
        string strErrMessage = "";
        /// <summary>
        /// Shared instance on the default connection, used by loadCompanyID for its ngcompany
        /// lookups.
        /// </summary>
        HDDatabase HDD = new HDDatabase();
	public PageFunctionsCustom()
	{
	}
    /// <summary>
    /// Returns true for every page set other than ps_company_server and for DELETE. The pageset id
    /// is read from the first PageSet row, so that table must have at least one row.
    /// </summary>
    public bool ExecuteCustomFunction(string strOperation, DataSet dsePageInfo, DataSet dseInputInfo)
    {
        bool bRes = true;
        string pagesetid = "";

        pagesetid = dsePageInfo.Tables["PageSet"].Rows[0]["pageset_id"].ToString();

        switch (pagesetid.ToLower())
        {
            case "ps_object":
                switch (strOperation.ToUpper())
                {
                    case "INSERT": break;
                    case "UPDATE": break;
                    case "DELETE": break;
                }
                break;
            case "ps_company_server":
                switch (strOperation.ToUpper())
                {
                    // Order matters: company_id must be changed from the ngcompany row id to the
                    // real company id before processNewCompany uses it for logins and
                    // ngcompanyuser rows. The dbpassword write-back runs even when setting up the
                    // company fails.
                    case "INSERT":
                        DataTable dtDbServerI = dseInputInfo.Tables["p_ngcompanyserver"];
                        loadCompanyID(dtDbServerI);
                        bRes = processNewCompany(dtDbServerI);
                        EncryptCompanyPassword(dtDbServerI);
                        break;
                    case "UPDATE":
                        DataTable dtDbServerU = dseInputInfo.Tables["p_ngcompanyserver"];
                        loadCompanyID(dtDbServerU);
                        bRes = processExistingCompany(dtDbServerU);
                        // On update the dbpassword write-back is skipped unless at least one row
                        // connected.
                        if (bRes)
                            EncryptCompanyPassword(dtDbServerU);
                        break;
                    case "DELETE": break;
                }
                break;       
 
        }


        return bRes;
    }


    /// <summary>
    /// Writes each row's dbpassword value, exactly as it is in the input table, to ngcompanyserver,
    /// matching rows by af_row_id. An exception stops the remaining rows and is only logged.
    /// </summary>
    private void EncryptCompanyPassword(DataTable dtDbServer)
    {

        try
        {
            HDDatabase localHDD = new HDDatabase();

            string strSQL = "";
            SqlCommand updateCmdObj;

            foreach (DataRow dr in dtDbServer.Rows)
            {
                strSQL = "update ngcompanyserver set dbpassword='" + dr["dbpassword"].ToString().Replace("'", "''") + "' where af_row_id='" + dr["af_row_id"].ToString().Replace("'", "''") + "'";
                updateCmdObj = new SqlCommand(strSQL);
                localHDD.ExecuteCmdObj(updateCmdObj);
            }
            localHDD = null;
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error in EncryptCompanyPassword function. " + ex.Message);
        }
    }

    /// <summary>
    /// Treats the incoming company_id column as an ngcompany af_row_id and replaces it with that
    /// row's company_id. If there is no match, or the match is blank, the original value stays.
    /// Errors are logged rather than thrown, so any rows after the failing one keep their value.
    /// </summary>
    private void loadCompanyID(DataTable dtDbServer)
    {
        if (dtDbServer == null)
            return;

        try
        {
            if (dtDbServer.Rows.Count > 0)
            {
                foreach (DataRow dr in dtDbServer.Rows)
                {
                    string company_id = "";
                    string af_row_id = dr["company_id"].ToString();
                    DataSet dsGetCompanyId = HDD.GetDataset("select company_id from ngcompany where af_row_id='" + af_row_id.Replace("'", "''") + "'");
                    if (dsGetCompanyId != null && dsGetCompanyId.Tables.Count > 0 && dsGetCompanyId.Tables[0].Rows.Count > 0)
                    {
                        company_id = dsGetCompanyId.Tables[0].Rows[0]["company_id"].ToString();
                    }
                    if (company_id.Trim().Length > 0)
                    {
                        dr["company_id"] = company_id;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error in loadCompanyID function. " + ex.Message);
        }
    }

    /// <summary>
    /// Only the command built from the last p_dobj row is kept, so generate_table_and_page_controls
    /// runs once. The method returns true whenever ExecuteCmdObj does not throw.
    /// </summary>
    public bool PageSetInsertProcess(System.Data.DataSet dsePageInfo, System.Data.DataSet dseInputInfo)
    {
        bool bRes = false;
        string strCmd = "";
        string sqlserver_path = "";

        DataTable dInputTable = dseInputInfo.Tables["p_dobj"];


        foreach (DataRow dr in dInputTable.Select())
        {
            strCmd = "exec generate_table_and_page_controls '" + dr["object_id"].ToString().Replace("'", "''") + "',1";
        }

        HDDatabase hdd = new HDDatabase();
        SqlCommand cmdObj = new SqlCommand(sqlserver_path);

        cmdObj.CommandText = strCmd;

        hdd.ExecuteCmdObj(cmdObj);
        bRes = true;

        return bRes;
    }

    /// <summary>
    /// Returns true if any row connects with its server, dbname, dbuser and decrypted dbpassword. A
    /// failing row sets the error text but does not undo a true from an earlier row, and an empty
    /// table gives false.
    /// </summary>
    public bool processExistingCompany(DataTable dtDbServer)
    {
        bool bRes = false;

        string conn_str = "";
        HDDatabase cHDD;

        foreach (DataRow dr in dtDbServer.Select())
        {
            conn_str = BuildConnectionString(dr["server"].ToString(), dr["dbname"].ToString(), dr["dbuser"].ToString(), security.decrypt(dr["dbpassword"].ToString()));
            cHDD = new HDDatabase(conn_str);

            if (cHDD.isValidConnection())
            {
                bRes = true;
            }
            else
            {
                strErrMessage = "Error in connecting the server, database information mismatch";
            }           
        }
        return bRes;
    }

    /// <summary>
    /// Starts as true and only turns false when a row's server cannot be reached or its schema
    /// scripts fail, so an empty table returns true.
    /// </summary>
    public bool processNewCompany(DataTable dtDbServer)
    {
        bool bRes = true;
        string strSQL = "";
        SqlCommand insCmdObj;

        string conn_str = "";
        HDDatabase cHDD;

        foreach (DataRow dr in dtDbServer.Select())
        {
            // No database is given, so the check works even when the company database does not
            // exist yet.
            conn_str = BuildConnectionString(dr["server"].ToString(), null, dr["dbuser"].ToString(), security.decrypt(dr["dbpassword"].ToString()));            
            cHDD = new HDDatabase(conn_str);
            if (cHDD.isValidConnection())
            {                                
                // The ngcompanyuser rows go through the default connection, not the company
                // server. They are added every time the server connects, even when the login
                // already exists.
                HDDatabase localHDD = new HDDatabase();

                strSQL = "insert into ngcompanyuser (company_id, user_id, password,af_row_id) values "
                        + "('" + dr["company_id"].ToString().Replace("'", "''") + "','admin','N5w7Za26AuG20ROGIu6vKg==','650a333596bbf348')";
                insCmdObj = new SqlCommand(strSQL);
                localHDD.ExecuteCmdObj(insCmdObj);

                strSQL = "insert into ngcompanyuser (company_id, user_id, password,af_row_id) values "
                        + "('" + dr["company_id"].ToString().Replace("'", "''") + "','update_user','TOKyKKg7RwlZkZFbmYlTCw==','ea5ab41af276215a')";
                insCmdObj = new SqlCommand(strSQL);
                localHDD.ExecuteCmdObj(insCmdObj);

                strSQL = "insert into ngcompanyuser (company_id, user_id, password,af_row_id) values "
                        + "('" + dr["company_id"].ToString().Replace("'", "''") + "','view_user','TOKyKKg7RwlZkZFbmYlTCw==','322d53926d947f73')";
                insCmdObj = new SqlCommand(strSQL);
                localHDD.ExecuteCmdObj(insCmdObj);

                strSQL = "insert into ngcompanyuser (company_id, user_id, password,af_row_id) values "
                        + "('" + dr["company_id"].ToString().Replace("'", "''") + "','afadmin','N5w7Za26AuG20ROGIu6vKg==','e51e0327224a2eb9')";
                insCmdObj = new SqlCommand(strSQL);
                localHDD.ExecuteCmdObj(insCmdObj);

                strSQL = "select * from master..syslogins where name='" + dr["company_id"].ToString().Replace("'", "''") + "'";
                // An existing login named after the company id skips all of the setup below,
                // including database creation and scripts.
                if (!(cHDD.isDataRecordExists(strSQL)))
                {
                    strSQL = "select * from master..sysdatabases where name='" + dr["dbname"].ToString().Replace("'", "''") + "'";
                    if (!(cHDD.isDataRecordExists(strSQL)))
                    {
                        insCmdObj = new SqlCommand("create database [" + dr["dbname"].ToString().Replace("]", "]]") + "]");
                        cHDD.ExecuteCmdObj(insCmdObj);
                    }

                    // The new login's password is the company id followed by the
                    // CompanyDBPasswordSuffix setting, and dbname is its default database. The
                    // later connection as this login uses the same pair.
                    insCmdObj = new SqlCommand("sp_addlogin '" + dr["company_id"].ToString().Replace("'", "''") + "','" + dr["company_id"].ToString().Replace("'", "''") + System.Configuration.ConfigurationManager.AppSettings["CompanyDBPasswordSuffix"].Replace("'", "''") + "','" + dr["dbname"].ToString().Replace("'", "''") + "'");
                    cHDD.ExecuteCmdObj(insCmdObj);

                    // Reconnects with the row's own credentials, now inside dbname, so sp_adduser
                    // and sp_addrolemember act on the company database.
                    conn_str = BuildConnectionString(dr["server"].ToString(), dr["dbname"].ToString(), dr["dbuser"].ToString(), security.decrypt(dr["dbpassword"].ToString()));
                    cHDD = new HDDatabase(conn_str);

                    insCmdObj = new SqlCommand("sp_adduser '" + dr["company_id"].ToString().Replace("'", "''") + "','" + dr["company_id"].ToString().Replace("'", "''") + "'");
                    cHDD.ExecuteCmdObj(insCmdObj);

                    insCmdObj = new SqlCommand("sp_addrolemember 'db_ddladmin','" + dr["company_id"].ToString().Replace("'", "''") + "'");
                    cHDD.ExecuteCmdObj(insCmdObj);

                    // Connects as the new login to run the schema scripts. If a script fails, the
                    // result becomes false, but the sy_usr update still runs.
                    conn_str = BuildConnectionString(dr["server"].ToString(), dr["dbname"].ToString(), dr["company_id"].ToString(), dr["company_id"].ToString() + System.Configuration.ConfigurationManager.AppSettings["CompanyDBPasswordSuffix"]);
                    HDDatabase hdd_cmp_db = new HDDatabase(conn_str);
                    if (!ExecuteDBScript(hdd_cmp_db))
                    {
                        bRes = false;
                        strErrMessage = "Error in creating the tables of the company database";
                    }
                    hdd_cmp_db.ExecuteCmdObj(new SqlCommand("update sy_usr set last_name='" + dr["company_id"].ToString().Replace("'", "''") + "'"));

                }                
            }
            else
            {
                bRes = false;
                strErrMessage = "Error in connecting the server, database information mismatch";
            }
        }
        return bRes;
    }

    /// <summary>
    /// In the Target Database, Creates the Tables, Procedures, Views
    /// </summary>
    /// <returns></returns>
    public bool ExecuteDBScript(HDDatabase hdObj)
    {
        // Both script transactions always run, and the result is true only if both succeed.
        // Whether the help data command succeeds is not counted.
        bool bRes = true;

        string sqlserver_path = "";
        string path_str = "";

        sqlserver_path = System.Web.HttpContext.Current.Request.ApplicationPath;
        sqlserver_path = System.Web.HttpContext.Current.Server.MapPath(sqlserver_path);

        // A backslash is added whenever the mapped path contains one anywhere. For example,
        // C:\sites\app becomes C:\sites\app\ before AppDBScriptLocation is appended.
        if (sqlserver_path.LastIndexOf("\\") != -1)
            sqlserver_path += "\\";

        path_str = sqlserver_path + GlobalValues.AppDBScriptLocation;

        PageCommonFunctions pc = new PageCommonFunctions();


        // ngschema.txt and help_data.txt are read with true and ngschema_data.sql with false;
        // PageCommonFunctions decides what that flag does.
        ArrayList insCmdObjArray = pc.GetCmdObj(path_str + "\\ngschema.txt", true);
        bRes = hdObj.ExecuteTransaction(insCmdObjArray);

        insCmdObjArray = pc.GetCmdObj(path_str + "\\ngschema_data.sql", false);
        bRes = hdObj.ExecuteTransaction(insCmdObjArray) && bRes;

        SqlCommand aInsCommand = pc.GetHelpCmdObj(path_str + "\\help_data.txt",true);
        hdObj.ExecuteCmdObj(aInsCommand);

        return bRes;
        
    }

    /// <summary>
    /// Returns the text of the most recent failure, or an empty string if none has happened on this
    /// instance.
    /// </summary>
    public string ErrorMessage
    {
        get { return strErrMessage; }
    }

    /// <summary>
    /// A null database leaves InitialCatalog unset, so the connection opens in the login's default
    /// database. The builder quotes values such as passwords that contain semicolons.
    /// </summary>
    private static string BuildConnectionString(string server, string database, string userId, string password)
    {
        SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder();
        csb.DataSource = server;
        if (database != null)
            csb.InitialCatalog = database;
        csb.UserID = userId;
        csb.Password = password;
        return csb.ConnectionString;
    }
}
