/*
 * Handles login, session setup, menu building, access-right checks, row-level filter SQL and a few
 * page helpers for an ASP.NET web application. Both login paths, validate_user and
 * SaaSUserAuthenticate, write session keys such as userid, user_afrowid, company_id, dbcon and
 * Theme, and most later methods read those keys back from HttpContext.Current.Session, so a login
 * must run first in the session. allRightsForNGMODEL compares the session connection string with a
 * catalog name, and when it matches, most right checks return true without querying. The menu
 * loaders fill the dt_menu and dtPageset fields, which load_child_menu and fillMenuItem then read,
 * so those private helpers depend on a loader having run on the same instance.
 */
using System;
using System.Collections;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Text;
using System.IO;
using Infragistics.WebUI.UltraWebGrid;
using AFSecurity;
using System.Text.RegularExpressions;
using System.Linq;


public class security
{
    /// <summary>
    /// Login name of the current user, set by a constructor. Most queries embed it with single
    /// quotes doubled, but several methods call user_id.Replace without a null guard, so a null
    /// value makes those methods throw.
    /// </summary>
    private string user_id;
    /// <summary>
    /// Text for the user after a failed login, an inactive account or a failed upgrade; it is
    /// exposed through Message and keeps its last value until another failure overwrites it.
    /// </summary>
    private string message;
    public HDDatabase hddb;
    /// <summary>
    /// Menu rows loaded by either load_menu overload; load_child_menu filters this same table for
    /// every level of the tree, so it must stay assigned while a menu is being built.
    /// </summary>
    private DataTable dt_menu;
    /// <summary>
    /// All sy_pgs rows. fillMenuItem looks up pageset ids here and dereferences the field, so it
    /// must be loaded on this instance before fillMenuItem runs; load_menu(Menu) and
    /// loadLastAccessedMenu assign it.
    /// </summary>
    private DataTable dtPageset;
    public HDFunctions hdfu;
    /// <summary>
    /// Starts as the LoginPage app setting; setSessionExpiryURL may replace it with index.aspx, and
    /// SessionExpiryURL appends the return address to whatever it holds at that moment.
    /// </summary>
    private string sRedirectUrl = System.Configuration.ConfigurationManager.AppSettings["LoginPage"];

    /// <summary>
    /// Takes the user id from HDFunctions.getUserId; the other constructor receives it from the
    /// caller instead.
    /// </summary>
    public security()
    {
        hddb = new HDDatabase();
        hdfu = new HDFunctions();
        user_id = hdfu.getUserId();
    }

    public static string encrypt(string encryptString)
    {
        // An empty or whitespace-only input returns "" without calling the cipher. A null argument
        // throws here, because this check sits outside the try.
        if (encryptString.Trim() == "")
        {
            return "";
        }

        // Any exception from the cipher is logged and turned into "", so a caller cannot tell a
        // failure apart from an empty input.
        try
        {
            return Security.MaxBloxEncrypt(encryptString);
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error in encrypt function. Error: " + ex.Message);
            return "";
        }
    }

    /// <summary>
    /// Mirror of encrypt with the same empty-input and failure rules. SaaSUserAuthenticate uses it
    /// to turn the stored company-user password back into text before comparing.
    /// </summary>
    public static string decrypt(string decryptString)
    {
        if (decryptString.Trim() == "")
        {
            return "";
        }

        try
        {
            return Security.MaxBloxDecrypt(decryptString);
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error in decrypt function. Error: " + ex.Message);
            return "";
        }
    }

    public security(string strUserId)
    {
        hddb = new HDDatabase();
        hdfu = new HDFunctions();
        user_id = strUserId;
    }

    public string Message
    {
        get
        {
            return message;
        }
    }

    public void loadAppVariables(ref Hashtable hsAppVar)
    {
        if (HttpContext.Current.Session["company_id"] != null)
            hsAppVar.Add("{@current_company}", HttpContext.Current.Session["company_id"].ToString());
        if (HttpContext.Current.Session["user_afrowid"] != null)
            hsAppVar.Add("{@current_userafrowid}", HttpContext.Current.Session["user_afrowid"].ToString());
        if (HttpContext.Current.Session["userid"] != null)
            hsAppVar.Add("{@current_userid}", HttpContext.Current.Session["userid"].ToString());
        if (HttpContext.Current.Session["user_name"] != null)
            hsAppVar.Add("{@current_username}", HttpContext.Current.Session["user_name"].ToString());
    }

    /// <summary>
    /// Password check against the sy_usr table of the current connection, using exact string
    /// equality with the stored password column. An empty supplied password fails even if the
    /// stored value is empty.
    /// </summary>
    public bool validate_user(string password)
    {
        string strUserName = "";
        string strClause = "";
        string strUserIdSql = (user_id ?? "").Replace("'", "''");
        // Every sy_usr column is fetched with its own query, all using the same quote-doubled user
        // id.
        string strPassword = hddb.GetColumnValue("sy_usr", "password", "user_id='" + strUserIdSql + "'");

        if (password != "" && password == strPassword)
        {
            // On success the session receives userid, user_afrowid, Theme and user_name, which the
            // right checks and menu methods read later.
            HttpContext.Current.Session["userid"] = user_id.Replace("'", "''");
            HttpContext.Current.Session["user_afrowid"] = hddb.GetColumnValue("sy_usr", "af_row_id", "user_id='" + strUserIdSql + "'");
            HttpContext.Current.Session["Theme"] = hddb.GetColumnValue("sy_usr", "theme", "user_id='" + strUserIdSql + "'");

            strUserName = hddb.GetColumnValue("sy_usr", "first_name", "user_id='" + strUserIdSql + "'");
            strClause = hddb.GetColumnValue("sy_usr", "last_name", "user_id='" + strUserIdSql + "'");

            // First and last names are joined with no separator: first_name "Jo" and last_name
            // "Ray" give "JoRay". The result is HTML-encoded before it goes into the session.
            strUserName = strUserName + strClause;

            HttpContext.Current.Session["user_name"] = HttpUtility.HtmlEncode(strUserName);
            return true;
        }
        else
        {
            // Only the failure path sets message; a success leaves any earlier message in place.
            message = "Login failed, please try again";
            return false;
        }
    }

    /// <summary>
    /// Reads one column from the first row whose matchfield equals value. The value goes into the
    /// quotes exactly as given, so the caller escapes it; SaaSUserAuthenticate passes it with
    /// quotes already doubled. When the query returns no rows, Rows[0] throws, and the catch logs
    /// the error and returns "".
    /// </summary>
    private string getMasterField(string field, string value, string tableName, string matchfield)
    {
        try
        {
            string strQuery = "select " + field + " from " + tableName + " where " + matchfield + "='" + value + "'";
            HDDatabase localHddb = new HDDatabase();
            DataSet dsMaster = localHddb.GetDataset(strQuery);
            localHddb = null;
            if (dsMaster.Tables.Count > 0)
            {
                return dsMaster.Tables[0].Rows[0][field].ToString();
            }
            else
            {
                return "";
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error " + ex.Message + " in getMasterField Function");
            return "";
        }
    }

    /// <summary>
    /// This method would authenticate SaaS organizational user.
    /// It sets organizational database connection string into session.
    /// </summary>
    /// <param name="strCompanyId"></param>
    /// <param name="strUserId"></param>
    /// <param name="password"></param>
    /// <returns></returns>
    public bool SaaSUserAuthenticate(string strCompanyId, string strUserId, string password)
    {
        // Checks the company user in the master database, then switches the session to that
        // company's own database. validUser stays false on every failure path, and each failure
        // sets message.
        bool validUser = false;
        string strMasterDBConn = "";

        // The company code and the user id, both with quotes doubled, identify the company-user
        // row in the master database.
        string strClause = "company_id='" + strCompanyId.Replace("'", "''") + "' and  user_id='" + user_id.Replace("'", "''") + "'";
        // The master connection string is kept before the switch, because doDBUpgrade reads the
        // upgrade scripts from it and writes the new company version back to it.
        strMasterDBConn = hddb.GetConnection().ConnectionString;

        DataRow drCompanyUser = hddb.GetTableRow("ngcompanyuser", "password", strClause);
        if (drCompanyUser != null)
        {
            // The stored password is encrypted and is decrypted for an exact comparison with the
            // typed one.
            string strPassword = decrypt(drCompanyUser["password"].ToString());

            if (password == strPassword)
            {
                // The server row is first looked up by company code; if none is found, the
                // fallback looks it up by the company's af_row_id from ngcompany, so
                // ngcompanyserver.company_id may hold either form.
                DataTable dtbl = hddb.GetDataTable("select * from ngcompanyserver where company_id='" + strCompanyId.Replace("'", "''") + "'");

                if (dtbl.Rows.Count < 1)
                {
                    dtbl = hddb.GetDataTable("select * from ngcompanyserver where company_id='" + getMasterField("af_row_id", strCompanyId.Replace("'", "''"), "ngcompany", "company_id") + "'");
                }

                if (dtbl.Rows.Count > 0)
                {
                    DataRow drServerInfo = dtbl.Rows[0];
                    // The company connection uses the server and database from the server row,
                    // with the company code as login and the company code plus the
                    // CompanyDBPasswordSuffix setting as password. For example, company "c1" with
                    // suffix "_s" gives User Id "c1" and Password "c1_s".
                    string strComConn = "Data Source=\"" + drServerInfo["server"] + "\";User Id=\"" + strCompanyId + "\";Password=\"" + strCompanyId + System.Configuration.ConfigurationManager.AppSettings["CompanyDBPasswordSuffix"] + "\";Initial Catalog=\"" + drServerInfo["dbname"].ToString() + "\"";
                    HDDatabase org_HDDB = new HDDatabase(strComConn);

                    // Only a connection that isValidConnection accepts leads on to the user and
                    // upgrade checks; otherwise the login fails with the generic message.
                    if (org_HDDB.isValidConnection())
                    {
                        string strTheme = "";

                        //Get the user active status
                        bool UserActive = true;
                        // A missing user row, or a missing theme or active column, leaves the
                        // theme empty and UserActive true.
                        DataTable dt_user = org_HDDB.GetDataTable("select * from sy_usr where user_id = '" + (user_id).Replace("'", "''") + "'");

                        if (dt_user != null && dt_user.Rows.Count > 0)
                        {
                            if (dt_user.Columns.Contains("theme"))
                            {
                                strTheme = dt_user.Rows[0]["theme"].ToString();
                            }

                            if (dt_user.Columns.Contains("active"))
                            {
                                // Convert2Bool treats an empty or unparseable value as true, so
                                // only a value that parses as False blocks the login.
                                UserActive = Convert2Bool(dt_user.Rows[0]["active"].ToString());
                            }
                        }

                        if (!UserActive)
                        {
                            message = "Your login is inactive. Please contact your administrator";
                            return false;
                        }

                        // The upgrade runs before any session key changes. If it fails, the method
                        // returns false and the session still points at its previous database.
                        validUser = doDBUpgrade(drServerInfo["company_version"].ToString(), strMasterDBConn, strComConn, drServerInfo["af_row_id"].ToString());
                        if (!validUser)
                        {
                            return false;
                        }

                        //Change the Session Values

                        HttpContext.Current.Session["dbcon"] = strComConn;
                        // Session keys are written only after every check has passed; later
                        // methods read dbcon, userid, company_id and company_afrowid from here.
                        HttpContext.Current.Session["userid"] = user_id;
                        HttpContext.Current.Session["company_id"] = strCompanyId;
                        // company_afrowid is taken from the server row's company_id column.
                        // setLogo and createCustomLogo use it as the file name prefix for the
                        // custom logo.
                        HttpContext.Current.Session["company_afrowid"] = drServerInfo["company_id"].ToString();

                        if (strTheme == "")
                        {
                            strTheme = GlobalValues.DefaultTheme;
                        }

                        HttpContext.Current.Session["Theme"] = strTheme;
                        // user_name is cleared here, unlike validate_user, which stores the
                        // encoded full name.
                        HttpContext.Current.Session["user_name"] = "";
                    }
                    else
                    {
                        validUser = false;
                        message = "Login failed, please try again.";
                    }

                }
                else
                {
                    validUser = false;
                    message = "Login failed, please try again.";
                }

            }
            else
            {
                message = "Login failed, please try again";
            }
        }
        else
        {
            message = "Login failed, please try again";
        }

        return validUser;
    }

    /// <summary>
    /// Do database upgrade for a given organization connection string
    /// </summary>
    /// <param name="strComConn"></param>
    private bool doDBUpgrade(string companyVersion, string modelConString, string compConString, string server_af_row_id)
    {
        // The company connection is opened only when there are scripts to run; the finally block
        // closes it whatever path the method takes.
        System.Data.SqlClient.SqlConnection _sqlConn = null;

        try
        {
            // Company databases older than this version are refused, not upgraded.
            string freezedVersion = "2.0.1.18";

            // A blank company version stops the login with the message that the data is not
            // compatible.
            if (companyVersion.Trim() == "")
            {
                LogWriter.WriteLog("DB Upgrade cancelled.");
                message = "Organizational data is not compatible.";
                return false;
            }

            //Check DB version is less then freezed version
            if (new Version(freezedVersion).CompareTo(new Version(companyVersion)) == 1)
            {
                LogWriter.WriteLog("DB lower than freezed version.");
                message = "Organizational data is not upgradable.";
                return false;
            }

            //Check DB version is less than current version. if yes, go for upgradation.
            string currentVersion = "3.0.1.53";

            // Only a company version below currentVersion runs scripts; an equal or higher version
            // returns true straight away.
            if (new Version(companyVersion).CompareTo(new Version(currentVersion)) == -1)
            {
                //Get the ddl and dml scripts to apply
                DataSet dstScripts = new DataSet();
                bool doRollback = false;
                string StrSql = " select * from upgrade_scripts";
                HDDatabase hd_db = new HDDatabase(modelConString);
                dstScripts = hd_db.GetDataset(StrSql);
                DataRow[] drScripts = dstScripts.Tables[0].Select().Where(drw => new Version(drw["version"].ToString()) > new Version(companyVersion) && new Version(drw["version"].ToString()) <= new Version(currentVersion)).OrderBy(drw => new Version(drw["version"].ToString())).ToArray();
                hd_db = null;

                if (dstScripts.Tables.Count < 0)
                {
                    return true;
                }

                System.Data.SqlClient.SqlCommand sqlCom = new System.Data.SqlClient.SqlCommand();
                _sqlConn = new System.Data.SqlClient.SqlConnection(compConString);
                System.Data.SqlClient.SqlTransaction sqltran = null;

                // With no matching scripts, no transaction is opened, doRollback stays false, and
                // the stored company version is still moved to currentVersion below.
                if (drScripts.Length > 0)
                {
                    sqlCom.Connection = _sqlConn;
                    sqlCom.Connection.Open();
                    // All scripts share one named transaction, so a failure in any row undoes the
                    // statements of every earlier row as well.
                    sqltran = _sqlConn.BeginTransaction("DBUPGRADE");
                    sqlCom.Transaction = sqltran;

                    // Each row can run up to three statements, DDL, then DML, then additional; a
                    // blank column is skipped.
                    foreach (DataRow drScript in drScripts)
                    {
                        try
                        {
                            //DDL
                            if (drScript["ddl_script"].ToString().Trim() != "")
                            {
                                sqlCom.CommandText = drScript["ddl_script"].ToString();
                                sqlCom.ExecuteNonQuery();
                            }

                            //DML
                            if (drScript["dml_script"].ToString().Trim() != "")
                            {
                                sqlCom.CommandText = drScript["dml_script"].ToString();
                                sqlCom.ExecuteNonQuery();
                            }
                            if (drScript["additional_script"].ToString().Trim() != "")
                            {
                                sqlCom.CommandText = drScript["additional_script"].ToString();
                                sqlCom.ExecuteNonQuery();
                            }
                        }
                        catch (Exception)
                        {
                            // The first failing statement is logged with the script's version and
                            // stops the loop; the exception is not rethrown, and the rollback
                            // below undoes the batch.
                            doRollback = true;

                            LogWriter.WriteLog("Error in Upgrading DB. Company version: " + companyVersion + ". Current Version: " + currentVersion + ". Script file version: " + drScript["version"].ToString());

                            break;
                        }
                    }

                    // Exactly one of rollback or commit runs, and only when a transaction was
                    // opened.
                    if (doRollback)
                    {
                        //Rollback
                        sqltran.Rollback("DBUPGRADE");
                    }
                    else
                    {
                        //Commit
                        sqltran.Commit();
                    }
                }

                sqlCom = null;
                sqltran = null;

                //Update the organization version
                if (!doRollback)
                {
                    hd_db = new HDDatabase(modelConString);
                    // The new version is written to the master database only after a successful
                    // commit, so a failed batch is retried from the same version at the next
                    // login.
                    hd_db.ExecuteCmdObj(new SqlCommand("update ngcompanyserver set company_version='" + currentVersion + "' where af_row_id='" + server_af_row_id + "'"));
                    hd_db = null;
                }

                if (doRollback)
                {
                    message = "Organizational maintenance failed.";
                }
                // The result is true after a commit, or when there was nothing to run, and false
                // after a rollback.
                return !doRollback;
            }
            else
                return true;
        }
        catch (Exception ex)
        {
            // This catch covers a malformed version, a connection failure or a failed rollback or
            // commit, and each of these rejects the login.
            LogWriter.WriteLog("Error in doDBUpgrade Function: " + ex.Message);
            message = "Organizational maintenance failed";
            return false;
        }
        finally
        {
            // Closes the company connection if it was opened, on every path including the early
            // returns.
            if (_sqlConn != null)
            {
                if (_sqlConn.State != System.Data.ConnectionState.Closed)
                {
                    _sqlConn.Close();
                }
                _sqlConn = null;
            }
        }
    }

    /// <summary>
    /// The user has the menu when the syv_user_menu view has a row for the user and menu pair. A
    /// hit also records the click, but the result of that logging does not change the return value.
    /// </summary>
    public bool validate_menu(string strMenuId)
    {
        string strMenu = hddb.GetColumnValue("syv_user_menu", "menu_id", "user_id='" + (user_id ?? "").Replace("'", "''") + "' and menu_id='" + (strMenuId ?? "").Replace("'", "''") + "'");

        if (strMenu != "")
        {
            logMenuClick(strMenuId);
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Builds the menu from SQL supplied by the caller. Top-level rows are added in menu_seq order
    /// at increasing positions, and each row's subtree is then filled from the same table by
    /// load_child_menu.
    /// </summary>
    public Menu load_menu(Menu mn_main, string strMenuSql)
    {
        dt_menu = hddb.GetDataTable(strMenuSql, "Menu");

        DataTable dtblMenu = new DataTable();
        dtblMenu = dt_menu;
        string filterClause = "parent_menu_id is null or parent_menu_id = 0";
        string sortRows = "menu_seq,parent_menu_id";
        // DataTable.Select uses ADO.NET filter syntax, not SQL; the sort string orders by menu_seq
        // and then by parent_menu_id.
        DataRow[] drResult = dtblMenu.Select(filterClause, sortRows);

        int index = 0;

        foreach (DataRow dr in drResult)
        {
            MenuItem mi_child = new MenuItem();

            if (dr["parent_menu_id"].ToString() == "")
            {
                mi_child.Text = dr["menu_name"].ToString();
                mi_child.Value = dr["menu_id"].ToString();
                mi_child.Selectable = true;
                // In this overload, a non-empty pageset_id makes the item clickable without
                // checking that the pageset exists; the other overload also checks dtPageset.
                if (dr["pageset_id"].ToString() != "")
                {
                    mi_child.Selectable = true;
                    mi_child.NavigateUrl = getMenuNavigateUrl(dr);
                }
                else
                {
                    mi_child.Selectable = false;
                }
                mi_child.ToolTip = dr["menu_name"].ToString();
                mn_main.Items.AddAt(index++, mi_child);
            }

            // Recursion builds every level below this row using the same dt_menu.
            load_child_menu(mi_child, dr["menu_id"].ToString());
        }

        return mn_main;
    }

    /// <summary>
    /// Same as the four-argument getMasterField, but always matches on af_row_id. The value is
    /// embedded as given, and an empty result is caught and returned as "".
    /// </summary>
    private string getMasterField(string field, string value, string tableName)
    {
        try
        {
            string strQuery = "select " + field + " from " + tableName + " where af_row_id='" + value + "'";
            HDDatabase localHddb = new HDDatabase();
            DataSet dsMaster = localHddb.GetDataset(strQuery);
            localHddb = null;
            if (dsMaster.Tables.Count > 0)
            {
                return dsMaster.Tables[0].Rows[0][field].ToString();
            }
            else
            {
                return "";
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error " + ex.Message + " in getMasterField Function");
            return "";
        }
    }

    /// <summary>
    /// Resolves the user's af_row_id, then the role value that GetColumnValue returns from
    /// sy_usr_rol, and loads the menus linked to that role.
    /// </summary>
    public DataTable getMenuForUser()
    {
        DataTable dtbl = new DataTable("Menu");

        string user_id_af_row = hddb.GetColumnValue("select af_row_id from sy_usr where user_id='" + user_id.Replace("'", "''") + "'");
        string role_id = hddb.GetColumnValue("select role_id from sy_usr_rol where user_id='" + user_id_af_row + "'");

        // When allRightsForNGMODEL is true, every menu linked to the role is returned; otherwise
        // only rows marked accessible and active.
        if (allRightsForNGMODEL())
        {
            dtbl = hddb.GetDataTable("select distinct(mnu.menu_id),  mnu.* from sy_mnu mnu, sy_rol_acc rol_acc where mnu.menu_id=rol_acc.menu_id and role_id='" + role_id + "'", "Menu");
        }
        else
        {
            dtbl = hddb.GetDataTable("select distinct(mnu.menu_id), mnu.* from sy_mnu mnu, sy_rol_acc rol_acc where mnu.menu_id=rol_acc.menu_id and role_id='" + role_id + "' and rol_acc.is_accessible=1 and is_active=1", "Menu");
        }

        return dtbl;
    }

    public Menu load_menu(Menu mn_main)
    {
        // Both tables are loaded first, because fillMenuItem, called through load_child_menu,
        // reads dtPageset and the recursion reads dt_menu.
        dt_menu = getMenuForUser();
        dtPageset = hddb.GetDataTable("select * from sy_pgs");

        DataTable dtblMenu = new DataTable();
        dtblMenu = dt_menu;
        string filterClause = "parent_menu_id is null or parent_menu_id = 0";
        string sortRows = "menu_seq,parent_menu_id";
        DataRow[] drResult = dtblMenu.Select(filterClause, sortRows);

        int index = 0;

        foreach (DataRow dr in drResult)
        {
            MenuItem mi_child = new MenuItem();

            // A parent value of either null or 0 marks a top-level row, matching the filter above.
            if (dr["parent_menu_id"].ToString() == "" || dr["parent_menu_id"].ToString() == "0")
            {
                mi_child.Text = CommonFunctions.SafeEncode(dr["menu_name"].ToString());
                mi_child.Value = dr["menu_id"].ToString();
                // An item is clickable only if its pageset_id is non-empty and found in sy_pgs;
                // the lookup quotes the id for the DataTable filter.
                if (dr["pageset_id"].ToString() != "" && dtPageset.Select("pageset_id='" + dr["pageset_id"].ToString() + "'").Length > 0)
                {
                    mi_child.Selectable = true;
                    mi_child.NavigateUrl = getMenuNavigateUrl(dr);
                }
                else
                {
                    mi_child.Selectable = false;
                }

                mi_child.ToolTip = CommonFunctions.SafeEncode(dr["menu_name"].ToString());
                mn_main.Items.AddAt(index++, mi_child);
            }

            load_child_menu(mi_child, dr["menu_id"].ToString());
        }

        return mn_main;
    }

    /// <summary>
    /// Adds every row whose parent is parent_menu_id as a child item, then recurses into that row.
    /// The menu data must form a tree, because a row that is its own ancestor would recurse without
    /// end.
    /// </summary>
    private void load_child_menu(MenuItem mi, string parent_menu_id)
    {
        DataTable dtblMenu = new DataTable();
        dtblMenu = dt_menu;
        // The parent id is inserted as a bare number in the filter, and a null parent counts as 0,
        // so menu ids must be numeric for this expression to parse.
        string filterClause = "isnull(parent_menu_id,0) = " + parent_menu_id;
        string sortRows = "menu_seq,parent_menu_id";
        DataRow[] drResult = dtblMenu.Select(filterClause, sortRows);
        MenuItem mi_child;
        foreach (DataRow dr in drResult)
        {
            mi_child = new MenuItem();
            mi_child = fillMenuItem(dr, mi_child, false);
            mi.ChildItems.Add(mi_child);
            // Depth-first: a child's whole subtree is built before its next sibling is added.
            load_child_menu(mi_child, dr["menu_id"].ToString());
        }
    }

    /// <summary>
    /// Fills a quick-link item and one level of children taken from the same table, sorted by
    /// link_sequence. Deeper descendants are not added.
    /// </summary>
    private MenuItem quickLink(DataRow dr, MenuItem MI)
    {
        MenuItem MI_child;

        // The visible text starts with two non-breaking spaces, "::" and one more space; the
        // tooltip has only the bare name.
        MI.Text = "&nbsp;&nbsp;" + "::" + "&nbsp;" + dr["link_name"].ToString();
        MI.ToolTip = dr["link_name"].ToString();
        if (dr["link"] != DBNull.Value)
        {
            MI.Value = dr["link"].ToString();
            MI.NavigateUrl = dr["link"].ToString();
            MI.Selectable = true;
            // Convert.ToBoolean accepts only "True" or "False", ignoring case, so any other
            // is_new_window text, including an empty value from DBNull, throws.
            if (Convert.ToBoolean(dr["is_new_window"].ToString()))
            {
                MI.Target = "_blank";
            }
        }

        // Children are those rows whose parent_link equals this row's af_row_id.
        foreach (DataRow drChild in dr.Table.Select("parent_link='" + dr["af_row_id"].ToString() + "'", "link_sequence"))
        {
            MI_child = new MenuItem();

            MI_child.Text = "&nbsp;&nbsp;" + "::" + "&nbsp;" + drChild["link_name"].ToString();
            MI_child.ToolTip = drChild["link_name"].ToString();
            if (drChild["link"] != DBNull.Value)
            {
                MI_child.Value = drChild["link"].ToString();
                MI_child.NavigateUrl = drChild["link"].ToString();
                MI_child.Selectable = true;
                if (Convert.ToBoolean(drChild["is_new_window"].ToString()))
                {
                    MI_child.Target = "_blank";
                }
            }

            MI.ChildItems.Add(MI_child);
        }

        return MI;
    }

    /// <summary>
    /// Sets text, tooltip, value and clickability for one menu row. Tree children pass false and
    /// get plain text; the recent-menu list passes true and gets an icon before the name.
    /// </summary>
    private MenuItem fillMenuItem(DataRow row, MenuItem mi_child1, bool isLastMenu)
    {
        if (isLastMenu == false)
        {
            mi_child1.Text = CommonFunctions.SafeEncode(row["menu_name"].ToString());
        }
        else
        {
            PageIcons pgIcon = new PageIcons();
            string icon;
            try
            {
                // When the icon lookup throws, the error is logged and the default icon is used.
                icon = pgIcon.geticonsfrompageset(row["pageset_id"].ToString(), 1);
            }
            catch (Exception ex)
            {
                LogWriter.WriteLog("Error :fillMenuItem" + ex.Message);
                icon = PageIcons.strdefaulticon.ToString();
            }
            pgIcon = null;
            mi_child1.Text = "<img border=\"0\" src=\"" + icon + "\" />&nbsp;&nbsp;" + CommonFunctions.SafeEncode(row["menu_name"].ToString());
        }
        mi_child1.ToolTip = CommonFunctions.SafeEncode(row["menu_name"].ToString());
        mi_child1.Value = row["menu_id"].ToString();

        // In every branch, the item becomes clickable only when dtPageset has a row with this
        // pageset_id; any other row stays unclickable.
        if (row["pageset_id"].ToString() != "" || (row["pageset_url_type"].ToString() == "3" && (row["pageset_url"].ToString() != "")) || (row["pageset_url_type"].ToString() == "2" && (row["pageset_url"].ToString() != "")))
        {
            if (dtPageset.Select("pageset_id='" + row["pageset_id"].ToString() + "'").Length > 0)
            {
                mi_child1.Selectable = true;
                mi_child1.NavigateUrl = getMenuNavigateUrl(row);
            }
            else
            {
                mi_child1.Selectable = false;
            }
        }
        else
        {
            mi_child1.Selectable = false;
        }
        mi_child1.ToolTip = CommonFunctions.SafeEncode(row["menu_name"].ToString());
        // URL type "3" opens in a new browser window whatever the clickability.
        if (row["pageset_url_type"].ToString() == "3")
        {
            mi_child1.Target = "_blank";
        }

        return mi_child1;
    }

    /// <summary>
    /// Chooses the target page from menu_click and pageset_url_type. For example, menu_click "1",
    /// type "1", menu 12 and pageset "ps1" give "DisplayGrid.aspx?mn=12&amp;pgs_id=ps1"; menu_click
    /// "2" with type "1" gives "DynamicScreen.aspx?mn=12&amp;pgs_id=ps1".
    /// </summary>
    public string getMenuNavigateUrl(DataRow row)
    {
        string naviGateUrl = "";
        string urlType = row["pageset_url_type"].ToString();
        string MenuType = row["menu_click"].ToString();

        string finalURLPage = "";

        // The menu id and pageset id are appended without URL encoding.
        string urlString = "?mn=" + row["menu_id"].ToString() + "&pgs_id=" + row["pageset_id"].ToString();

        // A menu_click of "1", "3", "4" or empty leads to the grid page, except with type "3"; "2"
        // leads to the dynamic screen page or its own URL.
        if (MenuType == "1" || MenuType == "" || MenuType == "3" || MenuType == "4")
        {
            switch (urlType)
            {
                case "1":
                    finalURLPage = "DisplayGrid.aspx";
                    break;

                case "2":
                    finalURLPage = "DisplayGrid.aspx";
                    break;

                case "3":
                    finalURLPage = row["pageset_url"].ToString();
                    break;

                default:
                    finalURLPage = "DisplayGrid.aspx";
                    break;
            }
        }
        else if (MenuType == "2")
        {
            switch (urlType)
            {
                case "1":
                    finalURLPage = "DynamicScreen.aspx";
                    break;

                case "2":
                    finalURLPage = row["pageset_url"].ToString();
                    break;

                case "3":
                    break;

                default:
                    finalURLPage = "DynamicScreen.aspx";
                    break;
            }
        }

        if (urlType == "3")
        {
            if (!finalURLPage.StartsWith("http", StringComparison.OrdinalIgnoreCase))
            {
                finalURLPage = "http://" + finalURLPage;
            }

            naviGateUrl = finalURLPage;
        }
        else
        {
            naviGateUrl = finalURLPage + urlString;
        }

        return naviGateUrl;
    }

    /// <summary>
    /// Records a menu access in sy_las_acc_mnu. Only when the insert reports exactly one affected
    /// row does it start the cleanup of older rows for the same user and menu. Any exception,
    /// including a missing user_afrowid in the session, is logged and returns false.
    /// </summary>
    public bool logMenuClick(string strMenuId)
    {
        ScreenReader sr = new ScreenReader();
        SqlCommand sqlCom = null;
        bool ReturnValue = false;

        try
        {
            // The new row's key is also handed to the cleanup, so the cleanup can keep this row
            // and delete the others.
            string af_row_id = sr.getHashKey();
            string sqlInsertScript = "Insert into sy_las_acc_mnu (" +
                "af_row_id," +
                "menu_id," +
                "user_id," +
                "last_accessed_date," +
                "created_by," +
                "created_at," +
                "modified_at," +
                "modified_by," +
                "owner_id" +
            ") values ('" +
                af_row_id + "','" +
                (strMenuId ?? "").Replace("'", "''") + "','" +
                user_id.Replace("'", "''") + "','" +
                System.DateTime.Now.ToUniversalTime().ToString(System.Globalization.CultureInfo.InvariantCulture) + "','" +
                HttpContext.Current.Session["user_afrowid"].ToString().Replace("'", "''") + "','" +
                System.DateTime.Now.ToUniversalTime().ToString(System.Globalization.CultureInfo.InvariantCulture) + "','" +
                System.DateTime.Now.ToUniversalTime().ToString(System.Globalization.CultureInfo.InvariantCulture) + "','" +
                HttpContext.Current.Session["user_afrowid"].ToString().Replace("'", "''") + "','" +
                HttpContext.Current.Session["user_afrowid"].ToString().Replace("'", "''") + "')";

            // All three timestamps are UTC text in the invariant culture, and the creator,
            // modifier and owner are all the session's user_afrowid.
            sqlCom = new System.Data.SqlClient.SqlCommand(sqlInsertScript);

            int returnCode = hddb.ExecuteCmdObj(sqlCom);
            if (returnCode == 1)
            {
                RemoveDuplicates(af_row_id, strMenuId);
                ReturnValue = true;
            }
            else
            {
                ReturnValue = false;
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error in logMenuClick. " + ex.Message);
            ReturnValue = false;
        }
        finally
        {
            sr = null;
            sqlCom = null;
        }

        return ReturnValue;
    }

    /// <summary>
    /// Runs the cleanup on a background thread at lowest priority, so the request does not wait for
    /// it; a background thread ends when the process does.
    /// </summary>
    private void RemoveDuplicates(string af_row_id, string strMenuId)
    {
        try
        {
            // The thread entry point receives an object and casts it back to a string array.
            System.Threading.ParameterizedThreadStart myThreadDelegate = new System.Threading.ParameterizedThreadStart(logMenuRemoveDuplicates);
            System.Threading.Thread myThread = new System.Threading.Thread(myThreadDelegate);

            //Other properties
            myThread.IsBackground = true;
            // The array order, menu id then new row key, is the order logMenuRemoveDuplicates
            // reads.
            myThread.Priority = System.Threading.ThreadPriority.Lowest;

            //Parameters
            string[] threadParams = { strMenuId, af_row_id };

            //Start
            myThread.Start(threadParams);
        }
        catch (System.Threading.ThreadAbortException TaEx)
        {
            LogWriter.WriteLog("Error in RemoveDuplicates. " + TaEx.Message);
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error in RemoveDuplicates. " + ex.Message);
        }
    }

    /// <summary>
    /// Deletes up to 500 earlier rows for this user and menu, keeping only the row just inserted,
    /// so each pair keeps about one row.
    /// </summary>
    private void logMenuRemoveDuplicates(object Param)
    {
        string[] threadParams = (string[])Param;


        // The row key is embedded without doubling quotes, and this thread uses the shared hddb
        // instance and the user_id field of this object.
        string sqlDeleteScript = "delete top(500) from sy_las_acc_mnu where menu_id='" + (threadParams[0] ?? "").Replace("'", "''") + "' and user_id='" + user_id.Replace("'", "''") + "' and isnull(af_row_id,'')<>'" + threadParams[1] + "'";
        System.Data.SqlClient.SqlCommand sqlCom = new System.Data.SqlClient.SqlCommand(sqlDeleteScript);
        hddb.ExecuteCmdObj(sqlCom);
        sqlCom = null;
    }

    /// <summary>
    /// Returns the user's most recently used menus, newest first. A parent_menu_id column of null
    /// is added so that fillMenuItem and getMenuNavigateUrl can read these rows like tree rows.
    /// </summary>
    public DataTable getLastAccessedMenu()
    {
        // The count comes from a configuration entry, with 5 when it is empty; a non-numeric value
        // makes Convert.ToInt32 throw.
        string last_accessed_menus = hddb.getAcrMemValue("7", "1");
        if (last_accessed_menus == "")
        {
            last_accessed_menus = "5";
        }

        int mem_value_count = Convert.ToInt32(last_accessed_menus);

        string strSql = "";

        // With allRightsForNGMODEL, or when the session has no role or a blank role, the list is
        // filtered only by the user's own access history.
        if (allRightsForNGMODEL())
        {
            strSql = "select distinct a.menu_seq, a.menu_id, a.menu_name, null as parent_menu_id, a.pageset_id, a.menu_click, a.pageset_url, a.pageset_url_type, b.access_date from sy_mnu a, (select top " + mem_value_count + " menu_id, max(last_accessed_date) access_date from sy_las_acc_mnu where user_id='" + user_id.Replace("'", "''") + "' group by user_id, menu_id order by access_date desc) b where a.menu_id=b.menu_id order by access_date desc";
        }
        else
        {
            if (HttpContext.Current.Session["roleid"] == null)
            {
                strSql = "select distinct a.menu_seq, a.menu_id, a.menu_name, null as parent_menu_id, a.pageset_id, a.menu_click, a.pageset_url, a.pageset_url_type, b.access_date from sy_mnu a, (select top " + mem_value_count + " menu_id, max(last_accessed_date) access_date from sy_las_acc_mnu where user_id='" + user_id.Replace("'", "''") + "' group by user_id, menu_id order by access_date desc) b where a.menu_id=b.menu_id order by access_date desc";
            }
            else if (HttpContext.Current.Session["roleid"].ToString().Trim() == "")
            {
                strSql = "select distinct a.menu_seq, a.menu_id, a.menu_name, null as parent_menu_id, a.pageset_id, a.menu_click, a.pageset_url, a.pageset_url_type, b.access_date from sy_mnu a, (select top " + mem_value_count + " menu_id, max(last_accessed_date) access_date from sy_las_acc_mnu where user_id='" + user_id.Replace("'", "''") + "' group by user_id, menu_id order by access_date desc) b where a.menu_id=b.menu_id order by access_date desc";
            }
            else
            {
                // With a role set, menus must also be active and accessible to that role in
                // sy_rol_acc.
                strSql = "select distinct a.menu_seq, a.menu_id, a.menu_name, null as parent_menu_id, a.pageset_id, a.menu_click, a.pageset_url, a.pageset_url_type, b.access_date from sy_mnu a, (select top " + mem_value_count + " menu_id, max(last_accessed_date) access_date from sy_las_acc_mnu where user_id='" + user_id.Replace("'", "''") + "' group by user_id, menu_id order by access_date desc) b,sy_rol_acc c where a.menu_id=b.menu_id and a.menu_id=c.menu_id and c.role_id='" + HttpContext.Current.Session["roleid"].ToString() + "' and a.is_active=1 and c.is_accessible=1 order by access_date desc";
            }
        }

        DataTable dtZone = hddb.GetDataTable(strSql);

        return dtZone;
    }

    /// <summary>
    /// Joins the links with the access rows for the session role, keeping rows whose is_accessible
    /// is '1'. The session must hold roleid, or ToString throws.
    /// </summary>
    public DataTable getQuickLinks()
    {
        string strSql = "select * from sy_quick_links, sy_quick_link_access where sy_quick_links.af_row_id = sy_quick_link_access.quick_link and sy_quick_link_access.is_accessible='1' and role_id='" + HttpContext.Current.Session["roleid"].ToString() + "'";

        DataTable dtQuickLinks = hddb.GetDataTable(strSql);

        return dtQuickLinks;
    }

    /// <summary>
    /// Adds the top-level quick links in link_sequence order as Menu items, each with its children,
    /// and stops after the configured count, or 5 when the count is empty.
    /// </summary>
    public Menu loadQuickLinks(Menu mn)
    {
        DataTable dtblMenu = new DataTable();
        dtblMenu = getQuickLinks();

        int index = 0;

        string mem_value = hddb.getAcrMemValue("30", "1");
        if (mem_value == "")
        {
            mem_value = "5";
        }

        // A result without parent_link or link_sequence columns adds nothing and returns the menu
        // unchanged.
        if (dtblMenu != null && dtblMenu.Columns.Contains("parent_link") && dtblMenu.Columns.Contains("link_sequence"))
        {
            foreach (DataRow dr in dtblMenu.Select("parent_link is null", "link_sequence"))
            {
                MenuItem mi_child = new MenuItem();

                mi_child = quickLink(dr, mi_child);

                mn.Items.Add(mi_child);

                index++;
                // The limit is compared as text, so a count of "3" stops after three items, while
                // a value such as "03" or "0" never matches and all links are added.
                if (index.ToString() == mem_value)
                {
                    break;
                }
            }
        }

        return mn;
    }

    /// <summary>
    /// HTML version of loadQuickLinks with the same limit, taken from the same configuration entry.
    /// </summary>
    public StringBuilder loadQuickLinks()
    {
        StringBuilder QLB = new StringBuilder();

        DataTable dtblMenu = new DataTable();
        dtblMenu = getQuickLinks();

        int index = 0;

        string mem_value = hddb.getAcrMemValue("30", "1");
        if (mem_value == "")
        {
            mem_value = "5";
        }

        if (dtblMenu != null && dtblMenu.Columns.Contains("parent_link") && dtblMenu.Columns.Contains("link_sequence"))
        {
            foreach (DataRow dr in dtblMenu.Select("parent_link is null", "link_sequence"))
            {
                // quickLinkNew writes markup only for parents that have children, yet each parent
                // counts toward the limit, so a limit of 5 can render fewer than 5 blocks.
                QLB = quickLinkNew(dr, QLB);

                index++;
                if (index.ToString() == mem_value)
                {
                    break;
                }
            }
        }
        // The closing spacer table is added only when some markup was produced, so no links give
        // an empty builder.
        if (QLB.Length > 0)
            QLB.Append("<table  border=\"0\" cellpadding=\"0\" cellspacing=\"0\" style=\"width:100%\"><tr class='ChildLink'><td colspan='2' style=\"height:2px;\"></td></tr></table>");
        return QLB;
    }

    /// <summary>
    /// Fills the recent-menu list with icon items. It reloads dtPageset because fillMenuItem needs
    /// it.
    /// </summary>
    public Menu loadLastAccessedMenu(Menu mn)
    {
        DataTable dtblMenu = new DataTable();
        dtblMenu = getLastAccessedMenu();
        dtPageset = hddb.GetDataTable("select * from sy_pgs");

        int index = 0;

        string mem_value = hddb.getAcrMemValue("7", "1");
        if (mem_value == "")
        {
            mem_value = "5";
        }

        foreach (DataRow dr in dtblMenu.Select())
        {
            // Menus are skipped when getRightsForMRUObjects denies read, and skipped menus do not
            // count toward the limit.
            if (getRightsForMRUObjects(dr["pageset_id"].ToString(), "read"))
            {
                MenuItem mi_child = new MenuItem();
                mi_child = fillMenuItem(dr, mi_child, true);
                mn.Items.Add(mi_child);

                index++;
                if (index.ToString() == mem_value)
                {
                    break;
                }
            }
        }

        return mn;
    }

    /// <summary>
    /// Collects row-level filter SQL for each page row, using page_id as the column prefix and
    /// page_table_name as the table. With one contributing page X, the result is " and " followed
    /// by X's clause.
    /// </summary>
    public string GridRowLevelSecuritySql(DataTable dtaPage)
    {
        string rowLevelSQL = "";
        string pageID = "";
        string strTableName = "";
        string RowLevelColumn;

        foreach (DataRow dr in dtaPage.Select())
        {
            pageID = dr["page_id"].ToString();
            strTableName = dr["page_table_name"].ToString();
            RowLevelColumn = getRowLevelSecurityData(pageID, strTableName);
            if (RowLevelColumn != "")
            {
                rowLevelSQL = rowLevelSQL + rowLevelSQL + " and " + RowLevelColumn;
            }
        }

        return rowLevelSQL;
    }

    /// <summary>
    /// Same as GridRowLevelSecuritySql, but the table name is also the column prefix, for queries
    /// that use table names directly.
    /// </summary>
    public string GridRowLevelSecuritySqlForQuickSearch(DataTable dtaPage)
    {
        string rowLevelSQL = "";
        string strTableName = "";
        string RowLevelColumn;
        foreach (DataRow dr in dtaPage.Select())
        {
            strTableName = dr["page_table_name"].ToString();
            RowLevelColumn = getRowLevelSecurityData(strTableName, strTableName);
            if (RowLevelColumn != "")
            {
                rowLevelSQL = rowLevelSQL + rowLevelSQL + " and " + RowLevelColumn;
            }
        }

        return rowLevelSQL;
    }

    /// <summary>
    /// Turns one granted data value into a list of quoted values, each followed by a comma, for an
    /// IN list. A direct attribute of the table returns the value itself, as in "'v',". A
    /// master-detail attribute returns the af_row_id of every master row whose display attribute
    /// equals the value, as in "'r1','r2',". When neither is found, the result is "".
    /// </summary>
    private string RowLevelData(string TableName, string ColumnName, string ColumnValue)
    {
        string strReturn = "";
        string SQl, Object_Id;
        DataRow dr;
        string RefTable;
        try
        {
            // Finds the object that owns the table, then looks for the column among that object's
            // attributes.
            SQl = "Select af_row_id from sy_obj where object_table = '" + TableName.Replace("'", "''") + "'";
            Object_Id = hddb.GetColumnValue(SQl);
            SQl = "Select * from sy_obj_att where object_id = '" + Object_Id + "' and attrib_id='" + ColumnName.Replace("'", "''") + "'";
            dr = hddb.GetTableRow(SQl);
            if (dr == null)
            {
                // The column is not a plain attribute, so it is looked up as a link to a master
                // object.
                SQl = SQl = "Select * from sy_obj_mas_detail where object_id = '" + Object_Id + "' and attrib_id='" + ColumnName.Replace("'", "''") + "'";
                dr = hddb.GetTableRow(SQl);
                if (dr != null)
                {
                    SQl = "select object_table from sy_obj where object_id = '" + dr["master_obj"].ToString().Replace("'", "''") + "'";
                    RefTable = hddb.GetColumnValue(SQl);
                    // The master table and display attribute come from metadata; the data value is
                    // compared with the display attribute, not with the key.
                    SQl = "Select af_row_id from " + RefTable.Replace("'", "''") + " where " + dr["display_att"].ToString().Replace("'", "''") + "='" + ColumnValue.Replace("'", "''") + "'";

                    DataTable dtb = hddb.GetDataTable(SQl);
                    foreach (DataRow dr_loc in dtb.Rows)
                    {
                        strReturn = strReturn + "'" + dr_loc[0].ToString() + "',";
                    }
                }
            }
            else
            {
                strReturn = "'" + ColumnValue + "',";
            }
        }
        catch (Exception e)
        {
            LogWriter.WriteLog("RowLevelData : error : " + e.Message);
            // On any error, the raw value is returned as a single quoted item, so the filter still
            // has an entry.
            return "'" + ColumnValue + "',";
        }
        return strReturn;
    }

    /// <summary>
    /// Builds an OR clause that limits a table to the data granted to the user's roles. Each
    /// configured column that exists on the table adds "prefix.column in (...)". Two columns give "
    /// ( p.a in ('x') or p.b in ('y','z') ) ". With no grants the result is "", and that column
    /// adds no limit.
    /// </summary>
    public string getRowLevelSecurityData(string strPageID, string strTableName)
    {
        string strClause = "";
        string strColumnName = "";
        string strFinalResult = "";

        // The inner query's result feeds the outer one: the acr row's af_row_id selects which
        // member rows are read.
        string strCustFilter = "select af_row_id from sy_acr where acr_id=9";
        strCustFilter = "select mem_id, mem_value1 from sy_acr_mem where acr_id='" + hddb.GetColumnValue(strCustFilter) + "'";
        DataTable dtblCustFilter = hddb.GetDataTable(strCustFilter);
        DataTable dtblColumnValues;

        // Each member row gives a column name in mem_value1 and its type of data in mem_id.
        foreach (DataRow dr in dtblCustFilter.Select(""))
        {
            strColumnName = dr["mem_value1"].ToString();
            // A configured column that the table lacks is skipped.
            if (hddb.isTableColumnExists(strTableName, strColumnName))
            {
                // data_id values are taken from every role of the user for this type of data.
                strClause = "select distinct data_id from sy_usr_rol a, sy_rol_acc_dat b where a.role_id=b.role_id and a.user_id='" + hddb.GetColumnValue("select af_row_id from sy_usr where user_id='" + (user_id ?? "").Replace("'", "''") + "'") + "' and type_of_data='" + dr["mem_id"] + "'";
                dtblColumnValues = hddb.GetDataTable(strClause);
                strClause = "";
                foreach (DataRow drValues in dtblColumnValues.Select())
                {
                    strClause = strClause + RowLevelData(strTableName, strColumnName, drValues["data_id"].ToString());
                }
                if (strClause != "")
                {
                    // Removes the trailing comma left by RowLevelData.
                    strClause = strClause.Substring(0, strClause.Length - 1);
                    strFinalResult = strFinalResult + strPageID + "." + strColumnName.ToString() + " in (" + strClause + ") or ";
                }
            }
        }
        if (strFinalResult != "")
        {
            // Removes the final " or ", four characters long, then wraps the whole clause in
            // parentheses so it can follow " and ".
            strFinalResult = strFinalResult.Substring(0, strFinalResult.Length - 4);
            strFinalResult = " ( " + strFinalResult + " ) ";
        }
        return strFinalResult;
    }

    /// <summary>
    /// Reads the catalog name from maxblox.ini in the directory of the current request's path. A
    /// missing file or key, or any error, gives "afModel".
    /// </summary>
    public string getServerCatalog()
    {
        string strCatalog = "afModel";//Initial catalog for SaaS

        try
        {
            if (File.Exists(HttpContext.Current.Server.MapPath(".") + "\\maxblox.ini"))
            {
                StreamReader sr = new StreamReader(HttpContext.Current.Server.MapPath(".") + "\\maxblox.ini");

                string strLine = null;
                string strSection = null;

                //Read it thro
                do
                {
                    strLine = sr.ReadLine();
                    if (strLine != null)
                    {
                        // A line in square brackets starts a new section, and that section stays
                        // in effect until the next header.
                        if (strLine.StartsWith("[") & strLine.EndsWith("]"))
                        {
                            strSection = strLine;
                        }
                        switch (strSection)
                        {
                            case "[SERVER]":
                                if (strLine.IndexOf("=") != -1)
                                {
                                    // The key must be exactly "CATALOG", upper case and with no
                                    // spaces before "="; the rest of the line is taken as it is,
                                    // and a later CATALOG line overrides an earlier one.
                                    switch (strLine.Substring(0, strLine.IndexOf("=")))
                                    {
                                        case "CATALOG":
                                            strCatalog = strLine.Substring(strLine.IndexOf("=") + 1);
                                            break;
                                    }
                                }
                                break;
                        }
                    }
                } while (!(strLine == null));
                sr.Close();
                sr.Dispose();
                sr = null;
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("getServerCatalog : error : " + ex.Message);
            return "afModel";
        }

        return strCatalog;
    }

    /// <summary>
    /// Returns true if the organization db connection is SaaS common database 'NGMODEL'
    /// otherwise false
    /// </summary>
    /// <returns></returns>
    public bool allRightsForNGMODEL()
    {
        // Returns true when the session connection string contains the catalog name as a
        // substring, ignoring case. For example, a dbcon containing Initial Catalog="afconsole"
        // matches the default. Without dbcon, the result is false.
        string catalog = "afconsole";

        // A non-empty ServerCatalog in the session replaces the default catalog name.
        if (HttpContext.Current.Session["ServerCatalog"] != null && HttpContext.Current.Session["ServerCatalog"].ToString() != "")
        {
            catalog = HttpContext.Current.Session["ServerCatalog"].ToString();
        }

        if (catalog == "")
        {
            catalog = this.getServerCatalog().ToLower();
        }
        
        if (HttpContext.Current.Session["dbcon"] != null && HttpContext.Current.Session["dbcon"].ToString() != "" && HttpContext.Current.Session["dbcon"].ToString().ToLower().IndexOf(catalog.ToLower()) != -1)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// With isOr true, the right is granted as soon as one object in the pageset grants it. With
    /// isOr false, it is refused as soon as one object refuses it. The result starts as the
    /// opposite of isOr, so a pageset with no objects gives false for isOr true and true for isOr
    /// false.
    /// </summary>
    public bool getRightsForPagesetObjects(string Pageset_Id, string Right, bool isOr)
    {
        if (allRightsForNGMODEL())
        {
            return true;
        }

        string strResult1;
        string strResult2 = "";

        // An empty pageset id returns isOr directly.
        if (Pageset_Id == "")
        {
            return isOr;
        }
        // The pageset's text id is turned into its af_row_id, which sy_pgs_mem references.
        string strPageset_Id = this.getAF_ROW_ID("sy_pgs", "pageset_id", Pageset_Id);
        bool retunResult = !isOr;

        strResult1 = "select [object_id] from [sy_pgs_mem] where pageset_id='" + strPageset_Id + "'";

        DataTable dtblResult = hddb.GetDataTable(strResult1);

        foreach (DataRow dr in dtblResult.Rows)
        {
            // The right name becomes the bracketed column to read from sy_obj_acc for the session
            // user's roles.
            strResult1 = "select acc.[" + Right.Replace("'", "\'") + "] from sy_obj_acc acc inner join sy_rol rol on rol.af_row_id=acc.role_id inner join sy_usr_rol usr_rol on usr_rol.role_id=rol.af_row_id and user_id in (select af_row_id from sy_usr where user_id='" + HttpContext.Current.Session["userid"].ToString().Replace("'", "''") + "') and object_id='" + dr["object_id"].ToString().Replace("'", "''") + "'";
            strResult2 = hddb.GetColumnValue(strResult1);

            // The value is compared as text with "True" or "False", the string form of isOr; any
            // other value, including empty, does not end the loop.
            if (strResult2 == isOr.ToString())
            {
                retunResult = isOr;
                break;
            }
        }

        return retunResult;
    }

    /// <summary>
    /// Read and edit are granted if any object allows them; create and delete are refused if any
    /// object refuses them. Each right runs its own set of queries.
    /// </summary>
    public void getPagesetRights(string Pageset_id, ref bool read, ref bool create, ref bool edit, ref bool delete)
    {
        if (allRightsForNGMODEL())
        {
            read = true;
            create = true;
            edit = true;
            delete = true;
        }
        else
        {


            read = getRightsForPagesetObjects(Pageset_id, "read", true);
            create = getRightsForPagesetObjects(Pageset_id, "create", false);
            edit = getRightsForPagesetObjects(Pageset_id, "edit", true);
            delete = getRightsForPagesetObjects(Pageset_id, "delete", false);
        }
    }

    /// <summary>
    /// Same rules as the four-right overload, without read.
    /// </summary>
    public void getPagesetRights(string Pageset_id, ref bool create, ref bool edit, ref bool delete)
    {

        if (allRightsForNGMODEL())
        {
            create = true;
            edit = true;
            delete = true;
        }
        else
        {


            create = getRightsForPagesetObjects(Pageset_id, "create", false);
            edit = getRightsForPagesetObjects(Pageset_id, "edit", true);
            delete = getRightsForPagesetObjects(Pageset_id, "delete", false);
        }
    }

    /// <summary>
    /// Reads one right for one object across the session user's roles. An empty value gives false.
    /// Convert.ToBoolean throws on anything other than "True" or "False", and this method does not
    /// catch it.
    /// </summary>
    public bool getObjectRightsForUser(string Object_Id, string Right)
    {
        if (allRightsForNGMODEL())
        {
            return true;
        }

        bool retunResult = false;

        string sqlStmt = "select acc.[" + Right.Replace("'", "\'") + "] from sy_obj_acc acc inner join sy_rol rol on rol.af_row_id=acc.role_id inner join sy_usr_rol usr_rol on usr_rol.role_id=rol.af_row_id and user_id in (select af_row_id from sy_usr where user_id='" + HttpContext.Current.Session["userid"].ToString().Replace("'", "''") + "') and object_id='" + Object_Id.Replace("'", "''") + "'";

        string returnVal = hddb.GetColumnValue(sqlStmt);

        if (returnVal == "")
        {
            retunResult = false;
        }
        else
        {
            retunResult = Convert.ToBoolean(returnVal);
        }

        return retunResult;
    }

    /// <summary>
    /// Returns the role-access row for the session user and the menu in the "mn" query string, or
    /// whatever GetTableRow gives when nothing matches.
    /// </summary>
    public DataRow getMenuRightsForUser()
    {
        string sqlStmt = "select rol.user_id, acc.* from sy_rol_acc acc, sy_usr_rol rol where acc.role_id = rol.role_id and user_id='" + HttpContext.Current.Session["userid"].ToString().Replace("'", "''") + "' and menu_id='" + (HttpContext.Current.Request.QueryString["mn"] ?? "").Replace("'", "''") + "'";
        DataRow drMenu = hddb.GetTableRow(sqlStmt);
        return drMenu;
    }

    /// <summary>
    /// No pageset id gives false, a pageset with no objects gives true, and otherwise the first
    /// object's value decides, because both branches of the loop break.
    /// </summary>
    public bool getRightsForMRUObjects(string Pageset_Id, string Right)
    {
        if (allRightsForNGMODEL())
        {
            return true;
        }

        bool returnResult = false;
        if (Pageset_Id == "")
        {
            return returnResult;
        }

        string strResult1 = "select [object_id] from [sy_pgs_mem] pgs_mem, sy_pgs pgs where pgs_mem.pageset_id=pgs.af_row_id and pgs.pageset_id='" + Pageset_Id.Replace("'", "''") + "'";
        DataTable dtblResult1 = hddb.GetDataTable(strResult1);
        if (dtblResult1.Rows.Count == 0)
        {
            returnResult = true;
        }

        string strResult2;

        foreach (DataRow dr1 in dtblResult1.Rows)
        {
            strResult1 = "select acc.[" + Right.Replace("'", "\'") + "] from sy_obj_acc acc inner join sy_rol rol on rol.af_row_id=acc.role_id inner join sy_usr_rol usr_rol on usr_rol.role_id=rol.af_row_id and user_id in (select af_row_id from sy_usr where user_id='" + HttpContext.Current.Session["userid"].ToString().Replace("'", "''") + "') and object_id='" + dr1["object_id"].ToString().Replace("'", "''") + "'";
            strResult2 = hddb.GetColumnValue(strResult1);

            if (strResult2 == "")
            {
                returnResult = false;
                break;
            }
            else
            {
                returnResult = Convert.ToBoolean(strResult2);
                break;
            }
        }

        return returnResult;
    }

    /// <summary>
    /// Returns "" when a user is signed in and only updates sRedirectUrl, to index.aspx for
    /// allRightsForNGMODEL and to the login page otherwise. A blank userid returns sRedirectUrl,
    /// and a missing userid returns the login page.
    /// </summary>
    public string setSessionExpiryURL()
    {
        string redirectUrlVal = "";

        if (HttpContext.Current.Session["userid"] != null)
        {
            if (HttpContext.Current.Session["userid"].ToString() != "")
            {
                if (allRightsForNGMODEL())
                {
                    sRedirectUrl = "index.aspx";
                }
                else
                {
                    sRedirectUrl = System.Configuration.ConfigurationManager.AppSettings["LoginPage"];
                }
            }
            else
            {
                redirectUrlVal = sRedirectUrl;
            }
        }
        else
        {
            redirectUrlVal = System.Configuration.ConfigurationManager.AppSettings["LoginPage"];
        }
        return redirectUrlVal;
    }

    /// <summary>
    /// Adds the current request URL, URL-encoded, as the continue parameter; a login page of
    /// "login.aspx" gives "login.aspx?continue=http%3a%2f%2fhost%2fpage.aspx".
    /// </summary>
    public string SessionExpiryURL
    {
        get
        {
            return sRedirectUrl + "?continue=" + HttpUtility.UrlEncode(HttpContext.Current.Request.Url.ToString());
        }
    }

    /// <summary>
    /// Sets the help button's client click from each page row that has an object_id; a later row's
    /// help overwrites an earlier one. The button is hidden when no help id set a click script.
    /// </summary>
    public void displayHelp(DataTable dtPage, System.Web.UI.Control ImageButton)
    {
        ImageButton imgbtn;
        try
        {
            foreach (DataRow dr in dtPage.Rows)
            {
                if (dr["object_id"].ToString() != "")
                {
                    imgbtn = (ImageButton)ImageButton;
                    string strsql = "Select object_help_id from sy_obj where object_id ='" + dr["object_id"].ToString() + "'";
                    string object_help_id = hddb.GetColumnValue(strsql);
                    if (object_help_id != "")
                    {
                        if (Regex.IsMatch(object_help_id, @"(http(s)?://)?([\w-]+\.)+[\w-]+[.com]+(/[/?%&=]*)?") || object_help_id.Contains("/"))
                        {
                            imgbtn.OnClientClick = "window.open('" + ((object_help_id.Contains("http") ? object_help_id : "https://" + object_help_id)) + "');return false;";
                        }
                        else
                        {
                            imgbtn.OnClientClick = "window.open('displayhelp.aspx?h_id=" + object_help_id + "',null,'toolbar=no,menubar=no,scrollbars=yes,resizable=yes,height=600,width=800,top=50,left=100');return false;";
                        }
                        imgbtn.Visible = true;
                    }
                    if (imgbtn.OnClientClick == "") imgbtn.Visible = false;
                }
            }
        }
        catch (Exception ex)
        {
            ImageButton imgbtn1 = (ImageButton)ImageButton;
            imgbtn1.Visible = false;
            LogWriter.WriteLog(ex.Message);
        }
    }

    /// <summary>
    /// Saves the session theme for the session user, but only when sy_usr has a theme column. The
    /// column check loads the whole table. ASP.NET session keys ignore case, so "theme" here reads
    /// the value stored as "Theme".
    /// </summary>
    public void updateUserTheme()
    {
        DataTable dtbl = null;
        try
        {
            string strQry = "select * from sy_usr";
            dtbl = hddb.GetDataTable(strQry);
            if (dtbl.Columns.Contains("theme"))
            {
                strQry = "update sy_usr set theme='" + HttpContext.Current.Session["theme"].ToString().Trim().Replace("'", "''") + "' where user_id='" + HttpContext.Current.Session["userid"].ToString().Trim().Replace("'", "''") + "'";
                System.Data.SqlClient.SqlCommand sqlCom = new System.Data.SqlClient.SqlCommand(strQry);
                hddb.ExecuteCmdObj(sqlCom);
            }
            dtbl.Dispose();
            dtbl = null;
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog(ex.Message);
            if (dtbl != null)
            {
                dtbl.Dispose();
                dt_menu = null;
            }
        }
    }

    /// <summary>
    /// Looks up a row's af_row_id by a unique field. For example, ("sy_pgs", "pageset_id", "ps1")
    /// runs Select af_row_id from [sy_pgs] where [pageset_id] = 'ps1'.
    /// </summary>
    public string getAF_ROW_ID(string ObjectName, string UniqueField, string FieldValue)
    {
        string sqlQry, getvalue;
        sqlQry = "Select af_row_id from [" + ObjectName.Replace("'", "''") + "] where [" + UniqueField.Replace("'", "''") + "] = '" + FieldValue.Replace("'", "''") + "'";
        getvalue = hddb.GetColumnValue(sqlQry);
        return getvalue;
    }

    /// <summary>
    /// Appends the HTML for one parent link and its children. The parent row toggles the child
    /// table through ShowHideChild, and the child table's id is the parent's af_row_id. A parent
    /// with no children appends nothing.
    /// </summary>
    private StringBuilder quickLinkNew(DataRow dr, StringBuilder QuickLink)
    {
        DataRow[] drChild = dr.Table.Select("parent_link='" + dr["af_row_id"].ToString() + "'", "link_sequence");

        if (drChild.Length > 0)
        {
            string strLogoName = "";

            QuickLink.Append("<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" style=\"width:100%\"><tr><td colspan=\"2\" style=\"height:2px;\"></td></tr><tr style=\"cursor:pointer;\" onclick=\"javascript:ShowHideChild('" + dr["af_row_id"].ToString() + "');\" class=\"ParentLink\"><td style=\"padding-left:4px;text-align:left;\">$caption$</td><td style=\"text-align:right;padding-right:2px;\">$img$</td></tr></table>");
            // Replace works on the whole builder, which is correct only because each placeholder
            // is replaced right after it is appended, so only one copy exists at a time.
            QuickLink.Replace("$caption$", dr["link_name"].ToString());
            QuickLink.Replace("$img$", "<img id=\"img_" + dr["af_row_id"].ToString() + "\" style=\"cursor:pointer;\" alt='Click to collapse' src='Images/collapse3.gif'/>");

            QuickLink.Append("<table id=\"" + dr["af_row_id"].ToString() + "\" border=\"0\" cellpadding=\"0\" cellspacing=\"0\" style=\"width:100%;display:block;\"><tr class='ChildLink' style=\"width:100%;\"><td colspan=\"2\" style=\"height:2px;\"></td><td></td></tr>");

            foreach (DataRow child in dr.Table.Select("parent_link='" + dr["af_row_id"].ToString() + "'", "link_sequence"))
            {
                QuickLink.Append("<tr class='ChildLink' style=\"height:20px;\"><td colspan=\"2\" style=\"padding-left:4px;text-align:left;\">$image$</td><td style=\"text-align:left;padding-left:2px;width:100%;vertical-align:bottom;\">$content$</td></tr>");

                // A child without a logo uses Default.PNG from the small icon folder.
                strLogoName = "Default.PNG";
                if (child["logo"].ToString() != "")
                {
                    strLogoName = child["logo"].ToString();
                }

                QuickLink.Replace("$image$", "<img src=\"Images/MBIcons/Small/" + strLogoName + "\"></img>");
                QuickLink.Replace("$content$", "&nbsp;<a class='ChildLink' href='" + child["link"].ToString() + "'" + (Convert.ToBoolean(child["is_new_window"].ToString()) ? " target= '_blank'" : "") + " title='" + child["tooltip"].ToString() + "'>" + child["link_name"].ToString() + "</a>");
            }

            QuickLink.Append("</table>");
        }

        return QuickLink;
    }

    /// <summary>
    /// Writes the company logo stored in the master database, reached through the session
    /// servercon, to Images\CustomLogo, named by company_afrowid plus the extension of the stored
    /// file name. Returns true only when a file was written, and logs any error.
    /// </summary>
    public bool createCustomLogo(ref string fileName, ref string extension)
    {
        HDDatabase efs_HDDB = null;
        bool bReturn = false;
        string org_SQl = "";

        try
        {
            efs_HDDB = new HDDatabase(HttpContext.Current.Session["servercon"].ToString());
            org_SQl = "select logo_content,logo_file_name from ngcompany where company_id='" + HttpContext.Current.Session["company_id"].ToString() + "'";
            DataTable dtControlLogo = efs_HDDB.GetDataTable(org_SQl);

            if (dtControlLogo.Rows.Count > 0)
            {
                if (dtControlLogo.Rows[0]["logo_content"] != DBNull.Value)
                {
                    byte[] ImginBytes = (byte[])dtControlLogo.Rows[0]["logo_content"];
                    string strFinalFileName = dtControlLogo.Rows[0]["logo_file_name"].ToString();
                    // The extension keeps its dot: "logo.png" gives ".png". A name without a dot
                    // makes Substring throw, which the catch turns into a false result.
                    strFinalFileName = strFinalFileName.Substring(strFinalFileName.LastIndexOf("."));

                    extension = strFinalFileName;
                    // FileMode.Create replaces any existing logo for the company.
                    FileStream fs = new FileStream(HttpContext.Current.Server.MapPath(".") + "\\Images\\CustomLogo\\" + HttpContext.Current.Session["company_afrowid"].ToString() + strFinalFileName, FileMode.Create);
                    fs.Write(ImginBytes, 0, ImginBytes.Length);
                    fs.Flush();
                    fs.Close();
                    fs = null;
                    bReturn = true;
                }
            }
        }
        catch (Exception e)
        {
            LogWriter.WriteLog("Error :createCustomLogo()" + e.Message);
        }
        finally
        {
            efs_HDDB = null;
        }
        return bReturn;
    }

    //  Get the User Status
    public bool GetUserActiveStatus(string userid, HDDatabase HDD)
    {
        // Reads the active flag through the connection the caller supplies. Convert2Bool turns an
        // empty or unparseable value into true.
        bool Useractive = false;
        Useractive = Convert2Bool(HDD.GetColumnValue("select active from sy_usr where user_id ='" + (userid ?? "").Replace("'", "''") + "'"));
        return Useractive;
    }

    //  Check the Value and Convert to Bool
    private bool Convert2Bool(string strdata)
    {
        // Starts at true, and only text that parses as a boolean changes it: "false" gives false,
        // while "0" or "" stays true because the parse error is swallowed.
        bool blnActive = true;

        try
        {
            if (strdata != "")
            {
                blnActive = Convert.ToBoolean(strdata);
            }
        }
        catch (Exception) { }

        return blnActive;
    }

    /// <summary>
    /// Starts with the placeholder div. A session hasCustomLogo of "0" keeps that placeholder.
    /// Otherwise the first file named with the company_afrowid prefix becomes the logo background.
    /// </summary>
    public void setLogo(ref System.Web.UI.WebControls.Literal ltrl_logo)
    {
        ltrl_logo.Text = "<div class='backs'></div>";

        DynamicDisplayI DD_DI = new DynamicDisplayI();

        try
        {
            if (HttpContext.Current.Session["hasCustomLogo"] != null && HttpContext.Current.Session["hasCustomLogo"].ToString() == "0")
            {
                return;
            }

            if (HttpContext.Current.Session["company_afrowid"] != null)
            {
                DirectoryInfo dir = new DirectoryInfo(HttpContext.Current.Server.MapPath(".") + "\\Images\\CustomLogo");
                FileInfo[] ImagesArray = dir.GetFiles(HttpContext.Current.Session["company_afrowid"].ToString() + "*");

                string strSearchImage;
                if (ImagesArray.Length > 0)
                {
                    // When several files share the prefix, the first one GetFiles returns is used.
                    strSearchImage = "url('images/CustomLogo/" + ImagesArray[0].Name + "')";
                    ltrl_logo.Text = "<table border='0' cellpadding='0' cellspacing='0' width='236' height='76'><tr><td align=\"center\" valign=\"middle\" style=background:url('images/CustomLogo/" + ImagesArray[0].Name + "');background-repeat:no-repeat;>&nbsp;</td></tr></table>";
                }
                else if (HttpContext.Current.Session["hasCustomLogo"] != null)
                {
                    string fileName = "";
                    string extension = "";
                    // When no file exists yet and hasCustomLogo is set, the logo is written from
                    // the database first; if that fails, the extension stays empty and the markup
                    // points at a name without one.
                    createCustomLogo(ref fileName, ref extension);

                    ltrl_logo.Text = "<table border='0' cellpadding='0' cellspacing='0' width='236' height='76'><tr><td align=\"center\" valign=\"middle\" style=background:url('images/CustomLogo/" + HttpContext.Current.Session["company_afrowid"] + extension + "'); background-repeat:no-repeat;>&nbsp;</td></tr></table>";
                }
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Returns the user's default dashboard, falling back to the role's default. A missing session
    /// roleid throws, which is logged, and the empty result is kept.
    /// </summary>
    public string GetDefaultDashboard()
    {
        HDDatabase hddbLocal = new HDDatabase();
        string strDashBoard = "";
        try
        {
            if (HttpContext.Current.Session["user_afrowid"] != null)
            {
                string strQry = "select default_dashboard from sy_usr where af_row_id = '" + HttpContext.Current.Session["user_afrowid"].ToString() + "'";
                strDashBoard = hddbLocal.GetColumnValue(strQry);

                if (strDashBoard.Trim() == "")
                {
                    strQry = "select default_dashboard From sy_rol where af_row_id = '" + HttpContext.Current.Session["roleid"].ToString() + "'";
                    strDashBoard = hddbLocal.GetColumnValue(strQry);
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : GetDefaultDashboard :" + ex.Message);
        }
        finally
        {
            hddbLocal = null;
        }

        return strDashBoard;
    }

    /// <summary>
    /// Example: menu "12", pageset "ps1" and dashboard "d7" give
    /// DashboardDesigner.aspx?pgs_id=ps1&amp;mn=12&amp;PK=d7&amp;VMODE=1&amp;DBD=1; without a
    /// dashboard the grid page is used instead.
    /// </summary>
    public string GetDashboardNavigateURL(string mnuid, string pageset_id)
    {
        string strNavigateUrl = "";
        try
        {
            string strDashboard = GetDefaultDashboard();

            if (strDashboard.Trim() != "")
            {
                strNavigateUrl = "DashboardDesigner.aspx?pgs_id=" + pageset_id + "&mn=" + mnuid + "&PK=" + strDashboard + "&VMODE=1&DBD=1";
            }
            else
            {
                strNavigateUrl = "DisplayGrid.aspx?pgs_id=" + pageset_id + "&mn=" + mnuid + "&DBD=1";
            }

        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : GetDashboardNavigateURL :" + ex.Message);
        }

        return strNavigateUrl;
    }

    /// <summary>
    /// Starts as accessible and denies only for a user whose custodian_filter is "mr", when the
    /// record has an owner other than that user. Records with no owner stay open. Any error denies
    /// access.
    /// </summary>
    public bool checkRecordAccess(string af_row_id, string pageset_id)
    {
        bool isAccessible = true;
        HDDatabase hd_db = new HDDatabase();

        try
        {
            string tblName = "";
            string strMrCustody = "";
            string strOwnerId = "";

            strMrCustody = "";
            strMrCustody = hd_db.GetColumnValue("select custodian_filter from sy_usr where af_row_id='" + HttpContext.Current.Session["user_afrowid"].ToString() + "'");
            if (strMrCustody.Trim() != "mr")
            {
                return isAccessible;
            }

            tblName = "";
            // The table name comes from the pages of the pageset; an empty name skips the owner
            // check.
            tblName = hd_db.GetColumnValue("select page_table_name from sy_pg pg, sy_pgs pgs, sy_pgs_mem mem where pg.page_id=mem.page_id and mem.pageset_id=pgs.af_row_id and pgs.pageset_id='" + (pageset_id ?? "").Replace("'", "''") + "'");
            if (tblName.Trim() != "")
            {
                strOwnerId = hd_db.GetColumnValue("select isnull(owner_id,'')[owner_id] from " + tblName + " where af_row_id='" + (af_row_id ?? "").Replace("'", "''") + "'");
                if (strOwnerId.Trim() != "")
                {
                    if (strOwnerId.ToLower() != HttpContext.Current.Session["user_afrowid"].ToString().ToLower())
                    {
                        // For the report pageset, a read right on the report's object still allows
                        // someone else's record; in every other pageset an owner mismatch denies
                        // it.
                        if (pageset_id == "ps_report")
                        {
                            string strObject_id = hd_db.GetColumnValue("select object_id from sy_report_obj where rpt_id = '" + (af_row_id ?? "").Replace("'", "''") + "';");
                            if (!getObjectRightsForUser(strObject_id, "read"))
                            {
                                isAccessible = false;
                            }
                        }
                        else
                        {
                            isAccessible = false;
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : checkRecordAccess :" + ex.Message);
            isAccessible = false;
        }
        finally
        {
            hd_db = null;
        }

        return isAccessible;
    }

    /// <summary>
    /// For the given menu Id check whether logged in user has rights
    /// </summary>
    /// <param name="menu_id"></param>
    /// <returns></returns>
    public bool checkObjectMenuAccess(string menu_id)
    {
        // Uses its own database helper under the field's name. With no user_afrowid in the
        // session, it grants access.
        HDDatabase hddb = new HDDatabase();
        bool retVal = false;

        try
        {
            if (HttpContext.Current.Session["user_afrowid"] == null)
            {
                return true;
            }

            string strSql = "select acc.is_accessible from sy_rol_acc acc, sy_usr_rol rol where acc.role_id=rol.role_id and [user_id]='" + HttpContext.Current.Session["user_afrowid"].ToString() + "' and menu_id='" + (menu_id ?? "").Replace("'", "''") + "'";

            // An empty or non-boolean value makes Convert.ToBoolean throw, which is caught and
            // gives false.
            retVal = Convert.ToBoolean(hddb.GetColumnValue(strSql));
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Security: checkObjectMenuAccess: Error: " + ex.Message);
        }
        finally
        {
            hddb = null;
        }

        return retVal;
    }

    /// <summary>
    /// Escapes only double quotes: he said "x" becomes he said \"x\". For a null input the Replace
    /// call throws, the error is logged, and null is returned.
    /// </summary>
    public string encodeForJs(string sVal)
    {
        try
        {
            sVal = sVal.Replace("\"", "\\\"");
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Security: encodeForJs: Error: " + ex.Message);
        }

        return sVal;
    }
}
