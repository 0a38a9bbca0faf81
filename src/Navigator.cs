using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Data;
using System.Web.UI.WebControls;
using System.Collections;

/// <summary>
/// Summary description for Navigator
/// </summary>
public class Navigator
{
	public Navigator()
	{
	}

    /// <summary>
    /// Returns the URL of the home menu set for the session user, or the welcome page when there is
    /// no user, no home menu, no access or any error.
    /// </summary>
    public string getUserHomePage()
    {
        try
        {
            if (HttpContext.Current.Session["userid"] == null)
            {
                return "welcome.aspx?id=default";
            }
            else if (HttpContext.Current.Session["userid"].ToString().Trim() == "")
            {
                return "welcome.aspx?id=default";
            }
            else
            {
                HDDatabase dbobj = new HDDatabase();
                System.Data.DataRow droPageMenu = null;
                System.Data.DataTable dtaPageMenu = null;
                string homepage_menu_id = dbobj.GetColumnValue("sy_usr", "home_page_menu", "user_id='" + HttpContext.Current.Session["userid"].ToString().Replace("'", "''") + "'");
                if (homepage_menu_id != "")
                {
                    dtaPageMenu = new System.Data.DataTable();
                    // homepage_menu_id comes from the user's own record and is placed in the query
                    // with its quotes doubled.
                    dtaPageMenu = dbobj.GetDataTable("select * from sy_mnu where af_row_id='" + homepage_menu_id.Replace("'", "''") + "'");
                    if (dtaPageMenu != null && dtaPageMenu.Rows.Count > 0)
                    {
                        string menuid = dtaPageMenu.Rows[0]["menu_id"].ToString();
                        string pagesetid = dtaPageMenu.Rows[0]["pageset_id"].ToString();
                        droPageMenu = dtaPageMenu.Rows[0];
                    }
                    dtaPageMenu = null;
                }
                
                dbobj = null;

                // A home menu id with no matching menu row gives a null row, which getMenuURL
                // turns into the welcome page.
                if (homepage_menu_id == "")
                    return "welcome.aspx?id=default";
                else
                    return getMenuURL(droPageMenu);
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error " + ex.Message + " in getUserHomePage Function");
            return "welcome.aspx?id=default";
        }
    }

    /// <summary>
    /// This function retrives the navigation url for the menu item
    /// </summary>
    /// <param name="drMenu"></param>
    /// <returns></returns>
    private string getMenuURL(DataRow drMenu)
    {
        if (drMenu == null)
            return "welcome.aspx?id=default";
        else
        {
            security clsSecurity = new security();
            // An empty URL from the security check means the user cannot open the screen.
            string retVal = checkPageset(clsSecurity.getMenuNavigateUrl(drMenu));
            clsSecurity = null;
            if (retVal.Trim() != "")//User can navigate to the screen
            {
                return retVal;
            }
            else
            {
                return "welcome.aspx?id=default";
            }
        }
    }

    /// <summary>
    /// Check whether the url contains a pageset id; if the pageset id is empty
    /// return the default page
    /// </summary>
    /// <param name="url">url to be validated</param>
    /// <returns></returns>
    private string checkPageset(string url)
    {
        if (url == "")
            return "";
        url = url.ToLower();
        if (url.IndexOf(".aspx?") > -1)
        {
            string[] params_in_query = url.Split('&');
            for (int i = 0; i < params_in_query.Length; i++)
            {
                if (params_in_query[i].IndexOf("pgs_id=") > -1)
                {
                    if (params_in_query[i].Length >= 8)
                        break;
                    else
                        return "welcome.aspx?id=default";
                }
            }
        }
        return url;
    }

    #region PAGE_URL_STAUTS

    /// <summary>
    /// To store in session a history of URL's, which can be used to 
    /// come back to a screen or exit to the first screen of the current pageset
    /// </summary>
    /// <param name="url"></param>
    public static void storeURL(string url, bool ispostback, bool mustAdd, bool clearCache)
    {
        ArrayList urlArrList = null;
        if (HttpContext.Current.Session["URLs"] == null)
        {
            urlArrList = new ArrayList();
        }
        else
        {
            urlArrList = (ArrayList)HttpContext.Current.Session["URLs"];
        }
        // On postback the repeat is skipped whatever mustAdd is, since the check that follows
        // applies in every case.
        if (ispostback && urlArrList.Count > 0 && urlArrList[urlArrList.Count - 1].ToString().ToLower() ==
            url.ToLower() && !mustAdd)
            return;
        else
        {
            if (urlArrList.Count > 0 && urlArrList[urlArrList.Count - 1].ToString().ToLower() == url.ToLower())
                return;
            if (clearCache)//To ensure ArrayList does not hold url which was cleared previously
                urlArrList.Clear();
            urlArrList.Add(url);
            HttpContext.Current.Session["URLs"] = urlArrList;
        }
    }

    /// <summary>
    /// To get the previous URL from the stored session ArrayList
    /// </summary>
    /// <param name="curURL">The url(passed from client side) from where we are looking for previous URL</param>
    /// <returns></returns>
    public static string getURL(string curURL)
    {
        try
        {
            if (HttpContext.Current.Session["URLs"] == null)
            {
                return "welcome.aspx?id=default";
            }
            else
            {
                ArrayList urlArrList = (ArrayList)HttpContext.Current.Session["URLs"];
                for (int i = 0; i < urlArrList.Count; i++)
                {
                    if (urlArrList[i].ToString().ToLower() == curURL.ToLower())
                    {
                        // A match at index 0 reads index -1, which throws and ends in the catch,
                        // returning the welcome page. An empty list also throws on the line after
                        // the loop.
                        return urlArrList[i - 1].ToString();
                    }
                }
                return urlArrList[urlArrList.Count - 1].ToString();//If current url not found, return the last stored url
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error " + ex.Message + " in Navigator getURL Function");
            return "welcome.aspx?id=default";
        }
    }
    #endregion
}
