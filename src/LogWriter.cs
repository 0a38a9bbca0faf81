/*
 * Appends timestamped lines to a per-user, per-day text file in a Log folder under the web
 * application's physical root. WriteLog gets the file path from GetLogFileName. That method reads
 * the session user name, strips characters not allowed in file names through removeInvalidChars,
 * and creates the folder when it does not exist. The path is kept in a static field shared by
 * every request in the application.
 */
using System;

using System.Web;
using System.IO;
public static class LogWriter
{
    static string strLogFile = "";
    /*************** To write log in file *********/

    public static void WriteLog(string strLog)
    {
        try
        {
            
            // The path is rebuilt on every call, so a change of user or day takes effect on the
            // next line written.
            strLogFile = GetLogFileName();
            string sEmpName;

            if (HttpContext.Current.Session["user_name"] != null)
            {
                if (HttpContext.Current.Session["user_name"].ToString() != "")
                {
                    sEmpName = HttpContext.Current.Session["user_name"].ToString();
                    removeInvalidChars(ref sEmpName);
                    // The comparison uses the cleaned name, which is the same form GetLogFileName
                    // puts into the path.
                    if (strLogFile.IndexOf(sEmpName) == (-1))
                    {
                        strLogFile = GetLogFileName();
                    }
                }
            }
            // Append mode creates the file if it is absent. A failure here or above is caught, and
            // the line is dropped without notice.
            StreamWriter sWrtLog = new StreamWriter(strLogFile, true);//true-Allow write at end
            sWrtLog.WriteLine(DateTime.Now + " : " + strLog);
            sWrtLog.Close();
        }
        catch (Exception e)
        {
        }
    }

    private static void removeInvalidChars(ref string inp)
    {
        try
        {
            // An empty string is returned untouched.
            if (inp.Length < 1)
                return;

            // Removes backslash, slash, colon, question mark, double quote, angle brackets, pipe
            // and space, so "a b/c" becomes "abc".
            char[] invalidChars = { '\\', '/', ':', '?', '"', '<', '>', '|', ' ' };
            for (int i = 0; i < invalidChars.Length; i++)
            {
                inp = inp.Replace(invalidChars[i].ToString(), "");
            }
        }
        catch (Exception e)
        {
        }
    }



    private static string GetLogFileName()
    {
        string sFile = "";
        string sDate = "";
        string sPath = "";
        string sEmpName = "";
        // Maps the application's virtual root to its physical folder on disk.
        sPath = HttpContext.Current.Request.ApplicationPath;
        sPath = HttpContext.Current.Server.MapPath(sPath);

        if (sPath.LastIndexOf("\\") != -1)
        {
            sPath += "\\";
        }

        sPath += "Log";
        DirectoryInfo dInfo = new DirectoryInfo(sPath);

        if (!dInfo.Exists)
        {
            dInfo.Create();
        }

        // Month and day are zero-padded to two digits and the four-digit year follows, so month 3
        // and day 7 give "0307" followed by the year.
        if (Convert.ToInt32(DateTime.Now.Month) > 9)
        {
            sDate = DateTime.Now.Month.ToString();
        }
        else
        {
            sDate = "0" + DateTime.Now.Month.ToString();
        }

        if (Convert.ToInt32(DateTime.Now.Day) > 9)
        {
            sDate = sDate + DateTime.Now.Day.ToString();
        }
        else
        {
            sDate = sDate + "0" + DateTime.Now.Day.ToString();
        }

        sDate = sDate + DateTime.Now.Year.ToString();
        try
        {
            // With no user name in the session, the name stays empty and the file is named by the
            // date alone.
            sEmpName = (HttpContext.Current.Session["user_name"] == null ? "" : HttpContext.Current.Session["user_name"].ToString());
        }
        catch (Exception ex)
        {
        }
        removeInvalidChars(ref sEmpName);

        // The file name is the cleaned user name, then the date string, then ".log"; user ab on
        // month 3, day 7 gives ab0307, the year and .log.
        sFile = sPath + "\\" + sEmpName + sDate + ".log";
        return sFile;
    }

}
