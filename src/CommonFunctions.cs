/*
 * Sends mail over SMTP using server settings read from a database table, HTML-encodes or decodes
 * DataSet values in place, and expands "{!name}" placeholders. Every send entry point leads into
 * one of four sendEmail overloads. Each builds a MailMessage and parses address strings through
 * AddAddressToMail, GetEmailAndNameInArray and SplitEmailAndName, then loads host, port and login
 * from getEmailServerCredentials and sends. The settings come through a connection string held in
 * the web Session ("servercon", or "dbcon" for company-level settings). Without that key the
 * senders report that no settings were found. Send results come back as strings ("success", "No
 * server settings found." or an exception message) rather than as exceptions.
 */
#region Using Directives
using System;
using System.Data;
using Microsoft.JScript;
using System.Net;
using System.Net.Mail;
using System.Collections;
#endregion
public class CommonFunctions
{
    public CommonFunctions()
    {
    }

    /// <summary>
    /// Content comes before subject in this signature, and the two are swapped into the
    /// seven-argument sendEmail's subject-then-content order. No attachment is sent.
    /// </summary>
    public string sendMail(string toAddress, string fromAddress, bool isHTML, string content, string subject)
    {
        return sendEmail(toAddress, fromAddress, isHTML, subject, content, null, "");
    }

    /// <summary>
    /// Holds one row of SMTP settings. name stays "" when no row was read, and the senders treat
    /// that as "no settings found".
    /// </summary>
    private struct serverSettings
    {
        public string name;
        /// <summary>
        /// Zero means the port column was blank, so the SmtpClient keeps its own default port.
        /// </summary>
        public int port;
        public string username;
        public string password;
    }

    private serverSettings getEmailServerCredentials()
    {
        // Reads the first active row of email_server_settings, lowest sequence first, through
        // Session["servercon"], and uses the password as stored. Any error is logged, and the
        // struct is returned as far as it was filled.
        serverSettings ss = new serverSettings();
        // Starting with "" keeps ss.name.Length safe to test when no row is found. username and
        // password then stay null, and callers read them only when name is non-empty.
        ss.name = "";
        try
        {
            // Without this session key no query runs and the empty name is returned. A null
            // HttpContext.Current throws here, and the outer handler logs it.
            if (System.Web.HttpContext.Current.Session["servercon"] != null)
            {

                HDDatabase hddb = null;
                try
                {

                    hddb = new HDDatabase(System.Web.HttpContext.Current.Session["servercon"].ToString());
                    DataTable dtConfig = hddb.GetDataTable("select * from email_server_settings where active=1 order by sequence");
                    if (dtConfig != null && dtConfig.Rows.Count > 0)
                    {
                        DataRow dr = dtConfig.Rows[0];
                        ss.name = dr["name"].ToString();
                        // "587" becomes 587 and "" becomes 0. A non-numeric value throws, is
                        // logged, and leaves name set while username and password stay unset.
                        ss.port = dr["port"].ToString() == "" ? 0 : System.Convert.ToInt32(dr["port"].ToString());
                        ss.username = dr["username"].ToString();
                        ss.password = dr["password"].ToString();
                    }
                }
                catch (Exception ex)
                {
                    LogWriter.WriteLog("Error in getEmailServerCredentials function. " + ex.Message);
                }
                finally
                {
                    hddb = null;
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error in getEmailServerCredentials function." + ex.Message);
        }

        return ss;
    }

    public string sendEmail(string toAddress, string fromAddress, bool isHTML, string subject, string content, byte[] attachFile, string attachmentFileName)
    {
        // Builds the message, resolves server settings, then sends synchronously. Every failure,
        // including a bad address rethrown by AddAddressToMail or an SMTP error, becomes the
        // returned string, so callers must compare the result against "success".
        try
        {
            System.Net.Mail.MailMessage msg = new System.Net.Mail.MailMessage();
            // The attachment always gets the image/png media type and the given file name; the
            // MemoryStream wraps the caller's byte array.
            if (attachFile != null)
            {
                System.IO.MemoryStream ms = new System.IO.MemoryStream(attachFile);
                msg.Attachments.Add(new System.Net.Mail.Attachment(ms, attachmentFileName, "image/png"));
            }
            msg.IsBodyHtml = isHTML;
            msg.Body = content;
            msg.Subject = subject;
            // To is parsed before From, so a bad To address throws before From is looked at.
            AddAddressToMail(ref msg, "to", toAddress);
            AddAddressToMail(ref msg, "from", fromAddress);

            // Uses the session's "servercon" settings; company-level settings are reached only
            // through the overloads taking CompanyServerSettings.
            serverSettings ss = getEmailServerCredentials();
            // A non-empty name means a settings row was read, so username is non-null in this
            // branch.
            if (ss.name.Length > 0)
            {
                System.Net.Mail.SmtpClient smtpClient = new System.Net.Mail.SmtpClient(ss.name);
                // Timeout is in milliseconds: 400000 ms is 400 seconds, six minutes forty, for the
                // synchronous Send.
                smtpClient.Timeout = 400000;
                if (ss.port != 0)
                {
                    smtpClient.Port = ss.port;
                }
                // A blank username falls back to the credentials of the current security context
                // instead of a named login.
                if (ss.username.Trim() != "")
                {

                    smtpClient.Credentials = new System.Net.NetworkCredential((string)ss.username, (string)ss.password);
                }
                else
                {
                    smtpClient.Credentials = CredentialCache.DefaultNetworkCredentials;

                }

                smtpClient.Send(msg);

                msg = null;
                smtpClient = null;

                return "success";
            }
            else
            {
                return "No server settings found.";
            }
        }
        catch (Exception ex)
        {
            return ex.Message;
        }

    }

    public string sendEmail(string toAddress, string fromAddress, string fromAddressDisplayName, bool isHTML, string subject, string content, byte[] attachFile, string attachmentFileName)
    {
        // Same flow as the seven-argument overload, but fromAddress goes straight to MailAddress
        // together with the optional display name. It is not split on ';' or ','. An empty
        // fromAddress makes MailAddress throw, and its message is returned.
        try
        {
            System.Net.Mail.MailMessage msg = new System.Net.Mail.MailMessage();
            if (attachFile != null)
            {
                System.IO.MemoryStream ms = new System.IO.MemoryStream(attachFile);
                msg.Attachments.Add(new System.Net.Mail.Attachment(ms, attachmentFileName, "image/png"));
            }
            msg.IsBodyHtml = isHTML;
            msg.Body = content;
            if (fromAddressDisplayName != "")
                msg.From = new System.Net.Mail.MailAddress(fromAddress, fromAddressDisplayName);
            else
                msg.From = new System.Net.Mail.MailAddress(fromAddress);

            msg.Subject = subject;
            AddAddressToMail(ref msg, "to", toAddress);

            serverSettings ss = getEmailServerCredentials();
            if (ss.name.Length > 0)
            {
                System.Net.Mail.SmtpClient smtpClient = new System.Net.Mail.SmtpClient(ss.name);
                smtpClient.Timeout = 400000;
                if (ss.port != 0)
                {
                    smtpClient.Port = ss.port;
                }
                if (ss.username.Trim() != "")
                {

                    smtpClient.Credentials = new System.Net.NetworkCredential((string)ss.username, (string)ss.password);
                }
                else
                {
                    smtpClient.Credentials = CredentialCache.DefaultNetworkCredentials;

                }

                smtpClient.Send(msg);

                msg = null;
                smtpClient = null;

                return "success";
            }
            else
            {
                return "No server settings found.";
            }
        }
        catch (Exception ex)
        {
            return ex.Message;
        }

    }
    /// <summary>
    /// To get email server credentials 
    /// </summary>
    private serverSettings getEmailServerCredentials(bool CompanyServerSettings)
    {
        // The flag picks the source. True reads sy_email_server_settings through Session["dbcon"]
        // and decrypts the password; false reads email_server_settings through
        // Session["servercon"]. Either way only the first active row by sequence is used. A
        // missing session key leaves hddb null, so name stays "".
        serverSettings ss = new serverSettings();
        ss.name = "";
        try
        {
            HDDatabase hddb = null;
            string SqlQry = "";
            try
            {

                if (CompanyServerSettings)
                {
                    if (System.Web.HttpContext.Current.Session["dbcon"] != null)
                    {
                        hddb = new HDDatabase(System.Web.HttpContext.Current.Session["dbcon"].ToString());
                    }
                    SqlQry = "select top 1 * from sy_email_server_settings where active=1 order by sequence";
                }
                else
                {
                    if (System.Web.HttpContext.Current.Session["servercon"] != null)
                    {
                        hddb = new HDDatabase(System.Web.HttpContext.Current.Session["servercon"].ToString());
                    }
                    SqlQry = "select top 1 * from email_server_settings where active=1 order by sequence";
                }
                if (hddb != null)
                {
                    DataTable dtConfig = hddb.GetDataTable(SqlQry);
                    if (dtConfig != null && dtConfig.Rows.Count > 0)
                    {
                        DataRow dr = dtConfig.Rows[0];
                        ss.name = dr["name"].ToString();
                        ss.port = dr["port"].ToString() == "" ? 0 : System.Convert.ToInt32(dr["port"].ToString());
                        ss.username = dr["username"].ToString();
                        if (CompanyServerSettings)
                            ss.password = dr["password"].ToString().Trim() != "" ? security.decrypt(dr["password"].ToString()) : dr["password"].ToString();
                        else
                            ss.password = dr["password"].ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                LogWriter.WriteLog("Error in getEmailServerCredentials function. " + ex.Message);
            }
            finally
            {
                hddb = null;
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error in getEmailServerCredentials function." + ex.Message);
        }

        return ss;
    }
    /// <summary>    
    /// To send mail 
    ///  </summary>
    public string sendMail(string toAddress, string fromAddress, bool isHTML, string content, string subject, string ccAddress, string bccAddress, bool CompanyServerSettings)
    {
        // content and subject are swapped into sendEmail's order, as in the five-argument
        // sendMail; no attachment is sent.
        return sendEmail(toAddress, fromAddress, isHTML, subject, content, null, "", ccAddress, bccAddress, CompanyServerSettings);
    }

    /// <summary>
    /// To send email 
    /// </summary>
    public string sendEmail(string toAddress, string fromAddress, bool isHTML, string subject, string content, byte[] attachFile, string attachmentFileName, string ccAddress, string bccAddress, bool CompanyServerSettings)
    {
        // Main sender behind the config-based, company-based and object-based entry points. From
        // is parsed like the recipients, so "Name <addr>" and "Name [addr]" both work. With a
        // list, the last entry becomes From. cc and bcc may be "" to add none.
        try
        {
            System.Net.Mail.MailMessage msg = new System.Net.Mail.MailMessage();
            if (attachFile != null)
            {
                System.IO.MemoryStream ms = new System.IO.MemoryStream(attachFile);
                msg.Attachments.Add(new System.Net.Mail.Attachment(ms, attachmentFileName, "image/png"));
            }
            msg.IsBodyHtml = isHTML;
            msg.Body = content;
            msg.Subject = subject;
            AddAddressToMail(ref msg, "from", fromAddress);
            AddAddressToMail(ref msg, "to", toAddress);
            AddAddressToMail(ref msg, "cc", ccAddress);
            AddAddressToMail(ref msg, "bcc", bccAddress);
            // The flag chooses company-level or server-level settings; see the
            // getEmailServerCredentials overload that takes it.
            serverSettings ss = getEmailServerCredentials(CompanyServerSettings);
            if (ss.name.Length > 0)
            {
                System.Net.Mail.SmtpClient smtpClient = new System.Net.Mail.SmtpClient(ss.name);
                smtpClient.Timeout = 400000;
                if (ss.port != 0)
                {
                    smtpClient.Port = ss.port;
                }
                if (ss.username.Trim() != "")
                {
                    smtpClient.Credentials = new System.Net.NetworkCredential((string)ss.username, (string)ss.password);

                }
                else
                {
                    smtpClient.Credentials = CredentialCache.DefaultNetworkCredentials;

                }
                smtpClient.Send(msg);
                msg = null;
                smtpClient = null;
                return "success";
            }
            else
            {
                return "No server settings found.";
            }
        }
        catch (Exception ex)
        {
            return ex.Message;
        }

    }
    /// <summary>
    /// To send email
    /// </summary>
    public string sendEmail(string toAddress, string fromAddress, string fromAddressDisplayName, bool isHTML, string subject, string content, byte[] attachFile, string attachmentFileName, string ccAddress, string bccAddress, bool CompanyServerSettings)
    {
        try
        {
            // Like the overload above, but From is built directly from fromAddress and the
            // optional display name instead of going through AddAddressToMail.
            System.Net.Mail.MailMessage msg = new System.Net.Mail.MailMessage();
            if (attachFile != null)
            {
                System.IO.MemoryStream ms = new System.IO.MemoryStream(attachFile);
                msg.Attachments.Add(new System.Net.Mail.Attachment(ms, attachmentFileName, "image/png"));
            }
            msg.IsBodyHtml = isHTML;
            msg.Body = content;
            if (fromAddressDisplayName != "")
                msg.From = new System.Net.Mail.MailAddress(fromAddress, fromAddressDisplayName);
            else
                msg.From = new System.Net.Mail.MailAddress(fromAddress);

            msg.Subject = subject;
            AddAddressToMail(ref msg, "to", toAddress);
            AddAddressToMail(ref msg, "cc", ccAddress);
            AddAddressToMail(ref msg, "bcc", bccAddress);
            serverSettings ss = getEmailServerCredentials(CompanyServerSettings);
            if (ss.name.Length > 0)
            {
                System.Net.Mail.SmtpClient smtpClient = new System.Net.Mail.SmtpClient(ss.name);
                smtpClient.Timeout = 400000;
                if (ss.port != 0)
                {
                    smtpClient.Port = ss.port;
                }
                if (ss.username.Trim() != "")
                {
                    smtpClient.Credentials = new System.Net.NetworkCredential((string)ss.username, (string)ss.password);
                }
                else
                {
                    smtpClient.Credentials = CredentialCache.DefaultNetworkCredentials;
                }
                smtpClient.Send(msg);
                msg = null;
                smtpClient = null;
                return "success";
            }
            else
            {
                return "No server settings found.";
            }
        }
        catch (Exception ex)
        {
            return ex.Message;
        }

    }
    /// <summary>
    /// To add receiver To,Cc,Bcc address to mail
    /// </summary>
    private void AddAddressToMail(ref System.Net.Mail.MailMessage eMail, string type, string address)
    {
        // Parses address into name/address pairs and adds each pair to the field named by type,
        // matched case-insensitively. An unknown type adds nothing, and so does a blank address,
        // but a null address throws on Trim. Every exception is logged and rethrown, so the
        // calling sendEmail reports it in its result string.
        try
        {
            if (address.Trim() != "")
            {
                string[,] emailInfo = GetEmailAndNameInArray(address);
                // Null comes back only when parsing failed before the array was made. Rows for
                // entries that failed to parse are null, and the check below skips them.
                if (emailInfo != null)
                {
                    int len = emailInfo.GetLength(0);
                    for (int i = 0; i < len; i++)
                    {
                        // Empty entries are skipped; a malformed address throws, and the send fails.
                        if (emailInfo[i, 1] != null && emailInfo[i, 1].ToString().Trim() != "")
                        {
                            switch (type.ToLower())
                            {
                                case "from":
                                    if (emailInfo[i, 0].ToString().Trim() != "")
                                        eMail.From = new System.Net.Mail.MailAddress(emailInfo[i, 1].ToString(), emailInfo[i, 0].ToString());
                                    else
                                        eMail.From = new System.Net.Mail.MailAddress(emailInfo[i, 1].ToString());
                                    break;
                                case "to":
                                    if (emailInfo[i, 0].ToString().Trim() != "")
                                        eMail.To.Add(new System.Net.Mail.MailAddress(emailInfo[i, 1].ToString(), emailInfo[i, 0].ToString()));
                                    else
                                        eMail.To.Add(new System.Net.Mail.MailAddress(emailInfo[i, 1].ToString()));

                                    break;
                                case "cc":
                                    if (emailInfo[i, 0].ToString().Trim() != "")
                                        eMail.CC.Add(new System.Net.Mail.MailAddress(emailInfo[i, 1].ToString(), emailInfo[i, 0].ToString()));
                                    else
                                        eMail.CC.Add(new System.Net.Mail.MailAddress(emailInfo[i, 1].ToString()));

                                    break;
                                case "bcc":
                                    if (emailInfo[i, 0].ToString().Trim() != "")
                                        eMail.Bcc.Add(new System.Net.Mail.MailAddress(emailInfo[i, 1].ToString(), emailInfo[i, 0].ToString()));
                                    else
                                        eMail.Bcc.Add(new System.Net.Mail.MailAddress(emailInfo[i, 1].ToString()));

                                    break;
                            }

                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : AddAddressToMail :" + ex.Message);
            throw;
        }
    }

    #region " Company Level Email Server Settings "

    /// <summary>
    /// To get Email Server Settings Flag from sy_acr_mem table 
    /// </summary>
    private bool UseCompanyEmailServerSettings()
    {
        // Reads one flag from sy_acr_mem, which must be "true" or "false" in any case for
        // Convert.ToBoolean. An empty value gives false silently. A value that doesn't parse, such
        // as "1", or any database error also gives false, after logging.
        bool allow_company_settings = false;
        HDDatabase hd = null;
        try
        {
            hd = new HDDatabase();
            string SqlQry = "select mem_value1 from sy_acr_mem where af_row_id = '1d2e972deaa0b88e'";
            string value = hd.GetColumnValue(SqlQry);
            allow_company_settings = value.ToString() != "" ? System.Convert.ToBoolean(value) : false;
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : UseCompanyEmailServerSettings : " + ex.Message);
        }
        finally
        {
            hd = null;
        }
        return allow_company_settings;
    }

    #endregion

    #region Embed MaxBlox Email

    /// <summary>
    /// To get Embedded MaxBlox MAil Flag from sy_acr_mem table 
    /// </summary>
    private bool UseMaxBloxEmailCompose()
    {
        // Same pattern as UseCompanyEmailServerSettings for another sy_acr_mem row, except the
        // value is trimmed first, so "  " gives false without an error.
        bool bMaxBloxMail = false;
        HDDatabase hddb = null;
        try
        {
            hddb = new HDDatabase();
            string sQry = "select mem_value1 from sy_acr_mem where af_row_id = '62b95ed0102fc1cb'";
            string Result = hddb.GetColumnValue(sQry);
            bMaxBloxMail = Result.Trim() != "" ? System.Convert.ToBoolean(Result) : false;
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : UseMaxBloxEmailCompose :" + ex.Message);
        }
        finally
        {
            hddb = null;
        }
        return bMaxBloxMail;

    }
    #endregion

    #region " Common Mail Functions"
    /// <summary>
    /// To get Email Address and Name in Array
    /// </summary>
    private string[,] GetEmailAndNameInArray(string input)
    {
        string[,] arrEmails = null;
        try
        {
            if (input.Trim() != "")
            {
                if (input.Contains(";"))
                {
                    string[] arr1 = input.Split(';');
                    if (arr1.Length > 0)
                    {
                        int cnt = arr1.Length;
                        arrEmails = new string[cnt, 2];
                        for (int j = 0; j < cnt; j++)
                        {
                            string[] tempArr2 = SplitEmailAndName(arr1[j].ToString());
                            if (tempArr2 != null)
                            {
                                arrEmails[j, 0] = tempArr2[0].ToString();
                                arrEmails[j, 1] = tempArr2[1].ToString();
                            }

                        }
                    }
                }
                else if (input.Contains(","))
                {
                    string[] arr1 = input.Split(',');
                    if (arr1.Length > 0)
                    {
                        int cnt = arr1.Length;
                        arrEmails = new string[cnt, 2];
                        for (int j = 0; j < cnt; j++)
                        {
                            string[] tempArr2 = SplitEmailAndName(arr1[j].ToString());
                            if (tempArr2 != null)
                            {
                                arrEmails[j, 0] = tempArr2[0].ToString();
                                arrEmails[j, 1] = tempArr2[1].ToString();
                            }

                        }
                    }
                }
                else
                {
                    arrEmails = new string[1,2];
                    string[] tempArr2 = SplitEmailAndName(input);
                    if (tempArr2 != null)
                    {
                        arrEmails[0, 0] = tempArr2[0].ToString();
                        arrEmails[0, 1] = tempArr2[1].ToString();
                    }

                }
            }
        }
        catch (Exception ex)
        {
            // After logging, the array is returned as far as it was filled, or null if it was
            // never made.
            LogWriter.WriteLog("Error : GetEmailAndNameInArray :" + ex.Message);
        }
        return arrEmails;
    }

    /// <summary>
    /// To Split EmailAddress and Name
    /// </summary>
    /// <param name="inp">Name &lt;name@example.com&gt;</param>
    private string[] SplitEmailAndName(string inp)
    {
        string[] arrEmail = null;
        try
        {
            if (inp.Trim() != "")
            {
                arrEmail = new string[2];
                if (inp.Contains("<"))
                {
                    string[] st1 = inp.Split('<');
                    if (st1.Length > 0)
                    {
                        arrEmail[0] = st1[0];
                        // Without '>', IndexOf gives -1 and Substring throws. The catch returns
                        // the array with the name set and the address null, so the entry is later
                        // skipped.
                        arrEmail[1] = st1[1].Substring(0, st1[1].IndexOf(">"));
                    }
                }
                else if (inp.Contains("["))
                {
                    string[] st1 = inp.Split('[');
                    if (st1.Length > 0)
                    {
                        arrEmail[0] = st1[0];
                        arrEmail[1] = st1[1].Substring(0, st1[1].IndexOf("]"));
                    }
                }
                else
                {
                    arrEmail[0] = "";
                    arrEmail[1] = inp;
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : SplitEmailAndName : " + ex.Message);
        }
        return arrEmail;
    }

    #endregion

    #region " Common Functions for Sending Mail - Client Functions "

    /// <summary>
    /// To Send Email based on the Email Server Configuration Settings 
    /// </summary>
    public string SendEmailBasedOnConfig(string toAddress, string fromAddress, bool isHTML, string subject, string content, byte[] attachFile, string attachmentFileName, string ccAddress, string bccAddress)
    {
        // The sy_acr_mem flag is read on every call, so a change to it applies to the next mail.
        bool company_level_mail = UseCompanyEmailServerSettings();
        return sendEmail(toAddress, fromAddress, isHTML, subject, content, attachFile, attachmentFileName, ccAddress, bccAddress, company_level_mail);
    }
    /// <summary>
    /// To send email to clients based on company emailserver settings
    /// </summary>
    public string SendEmailBasedOnCompanyServerSettings(string toAddress, string fromAddress, bool isHTML, string subject, string content, byte[] attachFile, string attachmentFileName, string ccAddress, string bccAddress)
    {
        // Always uses company-level settings from Session["dbcon"], with no flag lookup.
        return sendEmail(toAddress, fromAddress, isHTML, subject, content, attachFile, attachmentFileName, ccAddress, bccAddress, true);
    }
    #endregion

    #region "New Methods"
    /// <summary>
    /// To send Email
    /// </summary>
    /// <param name="toaddress">object</param>
    /// <param name="fromaddress">object</param>
    /// <param name="ccAddress">object</param>
    /// <param name="bccAddress">object</param>
    /// <returns>string success or failure</returns>
    public string sendMail(object toaddress, object fromaddress, bool isHTML, string subject, string content, byte[] attachFile, string attachmentFileName, object ccAddress, object bccAddress, bool UseCompanyServerSettings)
    {
        // Turns each address argument into a list string, then sends with the ten-argument
        // sendEmail. An unsupported or null argument becomes "". A null cc therefore adds no Cc,
        // but a null to leaves no recipients, so the send fails and its error text is returned.
        string return_value = "";
        try
        {
            string toAddress = GetAddressFromObject(toaddress);
            string fromAddress = GetAddressFromObject(fromaddress);
            string ccAddress1 = GetAddressFromObject(ccAddress);
            string bccAddress1 = GetAddressFromObject(bccAddress);

            return_value = sendEmail(toAddress, fromAddress, isHTML, subject, content, attachFile, attachmentFileName, ccAddress1, bccAddress1, UseCompanyServerSettings);

        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : sendMail : " + ex.Message);
        }
        return return_value;
    }
    /// <summary>
    /// To extract the email address object 
    /// </summary>
    /// <returns>string</returns>
    private string GetAddressFromObject(object obj)
    {
        // Flattens the supported address shapes into the ';'-separated "Name<addr>" text that
        // GetEmailAndNameInArray parses, choosing the case by the lower-cased runtime type name.
        // Any other type returns "". A null object also returns "", after the exception from
        // GetType is logged.
        string finalstr = "";
        try
        {
            switch (obj.GetType().Name.ToLower())
            {
                case "string":
                    string str = (string)obj;
                    finalstr = str;
                    break;
                case "string[]":
                    string[] strArray = (string[])obj;

                    for (int i = 0; i < strArray.Length; i++)
                    {
                        finalstr += strArray[i] + ";";
                    }

                    break;
                case "mailaddress":
                    System.Net.Mail.MailAddress mailaddress = (System.Net.Mail.MailAddress)obj;
                    finalstr = mailaddress.DisplayName + "<" + mailaddress.Address + ">";
                    mailaddress = null;
                    break;
                case "mailaddress[]":
                    System.Net.Mail.MailAddress[] mailaddresses = (System.Net.Mail.MailAddress[])obj;
                    foreach (System.Net.Mail.MailAddress mladd in mailaddresses)
                    {
                        if (mladd != null)
                        {
                            if (mladd.DisplayName.Trim() != "")
                                finalstr += " " + mladd.DisplayName + "<" + mladd.Address + ">;";
                            else
                                finalstr += mladd.Address + ";";
                        }
                    }
                    mailaddresses = null;
                    break;
                case "hashtable":
                    Hashtable hsAddr = (Hashtable)obj;
                    if (hsAddr.Count > 0)
                    {
                        foreach (string k in hsAddr.Keys)
                        {
                            finalstr = finalstr + " " + k + "<" + hsAddr[k].ToString() + ">;";
                        }

                    }
                    hsAddr = null;
                    break;
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : GetAddressFromObject :" + ex.Message);
        }
        return finalstr;
    }
    #endregion
    /// <summary>
    /// HTML-encodes in place every non-null, non-empty value in every table, skipping the columns
    /// checkSystemField lists. Each value passes through ToString and is written back, so a
    /// non-string column must accept the encoded text. A cell that fails is logged, and the loop
    /// carries on. AcceptChanges is not called, so changed rows stay Modified.
    /// </summary>
    public static void encodeData(DataSet ds)
    {
        try
        {
            foreach (DataTable dt in ds.Tables)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    foreach (DataColumn dc in dt.Columns)
                    {
                        try
                        {
                            if (checkSystemField(dc.ColumnName))
                                continue;
                            if (dr[dc] == System.DBNull.Value)
                                continue;
                            if (dr[dc].ToString() == "")
                                continue;
                            // Each call adds one level of encoding: "a<b" becomes "a&lt;b", and a
                            // second call gives "a&amp;lt;b". A current HttpContext is needed;
                            // without one every cell throws and is logged.
                            dr[dc] = System.Web.HttpContext.Current.Server.HtmlEncode(dr[dc].ToString());
                        }
                        catch (Exception ex)
                        {
                            LogWriter.WriteLog("Error : encodeDataset-1 :" + ex.Message);
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : encodeDataset :" + ex.Message);
        }
    }
    /// <summary>
    /// Single-table form of encodeData(DataSet), with the same skips and per-cell error handling.
    /// </summary>
    public static void encodeData(DataTable dt)
    {
        try
        {
            foreach (DataRow dr in dt.Rows)
            {
                foreach (DataColumn dc in dt.Columns)
                {
                    try
                    {
                        if (checkSystemField(dc.ColumnName))
                            continue;
                        if (dr[dc] == System.DBNull.Value)
                            continue;
                        if (dr[dc].ToString() == "")
                            continue;
                        dr[dc] = System.Web.HttpContext.Current.Server.HtmlEncode(dr[dc].ToString());
                    }
                    catch (Exception ex)
                    {
                        LogWriter.WriteLog("Error : encodeDataTable-1 :" + ex.Message);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : encodeDataTable :" + ex.Message);
        }
    }
    /// <summary>
    /// Reverses one level of encodeData for every table, e.g. "a&amp;lt;b" back to "a&lt;b", with
    /// the same skipped columns.
    /// </summary>
    public static void decodeData(DataSet ds)
    {
        try
        {
            foreach (DataTable dt in ds.Tables)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    foreach (DataColumn dc in dt.Columns)
                    {
                        try
                        {
                            if (checkSystemField(dc.ColumnName))
                                continue;
                            if (dr[dc] == System.DBNull.Value)
                                continue;
                            if (dr[dc].ToString() == "")
                                continue;
                            dr[dc] = System.Web.HttpContext.Current.Server.HtmlDecode(dr[dc].ToString());
                        }
                        catch (Exception ex)
                        {
                            LogWriter.WriteLog("Error : decodeDataset-1 :" + ex.Message);
                        }
                    }
                }
            }
            // Marks every row Unchanged, so the decoded values are not seen as edits by code that
            // saves only changed rows.
            ds.AcceptChanges();
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : decodeDataset :" + ex.Message);
        }
    }
    private static bool checkSystemField(string colname)
    {
        // Matches, ignoring case, the key, audit and owner columns that encoding and decoding
        // leave untouched: "Created_At" gives true, "name" false. A null name throws on ToLower,
        // is logged and gives false.
        bool bSys = false;
        try
        {

            switch (colname.ToLower())
            {
                case "af_row_id":
                case "created_at":
                case "created_by":
                case "modified_by":
                case "modified_at":
                case "owner_id":
                    bSys = true;
                    break;
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : checkSystemField :" + ex.Message);
        }
        return bSys;
    }
    /// <summary>
    /// Single-table form of decodeData(DataSet); it also ends with AcceptChanges.
    /// </summary>
    public static void decodeData(DataTable dt)
    {
        try
        {
            foreach (DataRow dr in dt.Rows)
            {
                foreach (DataColumn dc in dt.Columns)
                {
                    try
                    {
                        if (checkSystemField(dc.ColumnName))
                            continue;
                        if (dr[dc] == System.DBNull.Value)
                            continue;
                        if (dr[dc].ToString() == "")
                            continue;
                        dr[dc] = System.Web.HttpContext.Current.Server.HtmlDecode(dr[dc].ToString());
                    }
                    catch (Exception ex)
                    {
                        LogWriter.WriteLog("Error : decodeDataTable-1 :" + ex.Message);
                    }
                }
            }
            dt.AcceptChanges();
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : decodeDataTable :" + ex.Message);
        }
    }
    public static void decodeData(DataRow dr)
    {
        // Decodes one row in place with the same skips, but without AcceptChanges, so the decoded
        // values stay pending as changes on the row.
        try
        {
            foreach (DataColumn dc in dr.Table.Columns)
            {
                try
                {
                    if (checkSystemField(dc.ColumnName))
                        continue;
                    if (dr[dc] == System.DBNull.Value)
                        continue;
                    if (dr[dc].ToString() == "")
                        continue;
                    dr[dc] = System.Web.HttpContext.Current.Server.HtmlDecode(dr[dc].ToString());
                }
                catch (Exception ex)
                {
                    LogWriter.WriteLog("Error : decodeDataRow-1 :" + ex.Message);
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : decodeDataRow :" + ex.Message);
        }
    }

    public static string replaceSystemVariables(string strValue)
    {
        // Expands "{!name}" placeholders from sy_var. A "CO" row gives its value, or its default
        // when the value is empty. A "DQ" row starts with its default; its value is a query that
        // gets app variables substituted and a ";" appended, and the first cell of the query's
        // first row replaces the default. Other types are ignored. Every replacement value passes
        // through SafeEncode.
        HDDatabase hDDatabase = new HDDatabase();
        System.Data.DataSet ds = new System.Data.DataSet();
        System.Data.DataTable tblVar = new System.Data.DataTable();
        Hashtable myHashTable = new Hashtable();
        Hashtable myHashTablelu = new Hashtable();
        string execqry = "";
        try
        {
            tblVar = hDDatabase.GetDataTable("select * from sy_var");
            foreach (System.Data.DataRow dr in tblVar.Rows)
            {
                switch (dr["sy_var_type"].ToString())
                {
                    case "DQ":
                        // Add throws on a duplicate sy_var_name. The outer catch then logs it, and
                        // strValue comes back with nothing replaced.
                        myHashTable.Add("{!" + dr["sy_var_name"].ToString() + "}", dr["sy_var_defaultvalue"]);
                        execqry = ReplaceAppVariables(dr["sy_var_value"].ToString());
                        // ReplaceAppVariables returns "" on error; then no query is queued and the
                        // default stays.
                        if (execqry != "")
                            myHashTablelu.Add("{!" + dr["sy_var_name"].ToString() + "}", execqry + ";");
                        break;
                    case "CO":
                        if (dr["sy_var_value"].ToString().Length > 0)
                            myHashTable.Add("{!" + dr["sy_var_name"].ToString() + "}", dr["sy_var_value"]);
                        else
                            myHashTable.Add("{!" + dr["sy_var_name"].ToString() + "}", dr["sy_var_defaultvalue"]);

                        break;



                }
            }
            foreach (string k in myHashTablelu.Keys)
            {
                if (myHashTablelu[k].ToString() != "")
                {
                    tblVar = hDDatabase.GetDataTable(myHashTablelu[k].ToString());
                    if (tblVar != null && tblVar.Rows.Count > 0)
                    {

                        // A query with no rows leaves the default in place. For a DQ row named
                        // Today whose query returns "Mon", "{!Today}" becomes "Mon".
                        myHashTable[k] = tblVar.Rows[0][0].ToString();

                    }
                }
            }
            foreach (string k in myHashTable.Keys)
            {
                // Matching is case-sensitive and includes the braces, so "{!today}" is not matched
                // by the key "{!Today}". Replace swaps every occurrence.
                if (strValue.Contains(k))
                {
                    // A DBNull value or default gives "", so that placeholder is removed from the
                    // text rather than left in it.
                    strValue = strValue.Replace(k, SafeEncode(myHashTable[k].ToString()));
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : replaceSystemVariables :" + ex.Message);
        }
        finally
        {
            if (tblVar != null)
                tblVar.Dispose();
            ds.Dispose();
            hDDatabase = null;
            myHashTable.Clear();
        }
        return strValue;
    }
    public static string ReplaceAppVariables(string value)
    {
        // Substitutes the app variables loaded by security.loadAppVariables with plain substring
        // replacement, wherever each key occurs. Returns "" if loading or replacing throws, and
        // replaceSystemVariables treats "" as no query.
        security eSecurity = new security();
        Hashtable ht = new Hashtable();
        try
        {
            eSecurity.loadAppVariables(ref ht);
            if (ht != null)
            {
                foreach (string v in ht.Keys)
                {
                    if (value.Contains(v))
                    {
                        value = value.Replace(v, ht[v].ToString());
                    }
                }
            }
            return (value);
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error in ReplaceAppVariables function: " + ex.Message);
            return ("");
        }
    }
    /// <summary>
    /// HTML-encodes the tags in the list, ignoring case, and any tag with an event-handler attribute.
    /// "&lt;script&gt;" becomes "&amp;lt;script&amp;gt;"; other markup is left as it is.
    /// </summary>
    public static string SafeEncode(string strValue)
    {
        // The loop handles only these exact bare tags; the expression after it covers forms with
        // attributes or extra spacing.
        string[] tags = new string[] { "<SCRIPT>", "</SCRIPT>",
                                       "<OBJECT>", "</OBJECT>",
                                       "<APPLET>", "</APPLET>",
                                       "<EMBED>", "</EMBED>",
                                       "<FORM>", "</FORM>"
                                     };

        try
        {
            foreach (string tag in tags)
            {
                // The upper-cased copy only decides whether to replace. The replacement itself
                // ignores case and inserts the upper-case encoded tag, so "<Script>" becomes
                // "&lt;SCRIPT&gt;".
                if (strValue.ToUpper().Contains(tag))
                {
                    // The tags hold no regex metacharacters, so each is matched literally. This
                    // pass leaves no '<' in the tags it encodes, so the pattern below cannot
                    // encode them a second time.
                    strValue = System.Text.RegularExpressions.Regex.Replace(strValue, tag, System.Web.HttpUtility.HtmlEncode(tag), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // The same tags with attributes, and tags with an on... handler, are encoded whole.
            strValue = System.Text.RegularExpressions.Regex.Replace(strValue, @"</?(script|object|applet|embed|form)\b[^>]*>|<[^>]*\son\w+\s*=[^>]*>", m => System.Web.HttpUtility.HtmlEncode(m.Value), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }
        catch (Exception ex)
        {
            // On an exception the value is returned as far as it was encoded. A null strValue
            // throws on ToUpper and comes back as null.
            LogWriter.WriteLog("Error : SafeEncode :" + ex.Message);
        }
        return strValue;
    }
}
