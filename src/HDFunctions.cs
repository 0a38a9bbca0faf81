/*
 * Reads the current user's id from the web session, in a form ready to be placed inside SQL text.
 */
using System;
using System.Web;
using System.Security;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;
using Infragistics.WebUI.UltraWebGrid;
using Infragistics.WebUI.Shared;

public class HDFunctions
{
    /// <summary>
    /// Summary description for HDFunctions
    /// </summary>
    public HDFunctions()
    {
    }

    public string getUserId()
    {
        if (HttpContext.Current.Session["userid"] != null)
        {
            // Single quotes are doubled so the id fits inside a quoted SQL literal; a missing
            // session value gives an empty string.
            return HttpContext.Current.Session["userid"].ToString().Replace("'", "''");
        }
        return "";
    }
}
