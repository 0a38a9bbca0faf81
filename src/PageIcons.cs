/*
 * Builds relative image paths for page icons under Images/MBIcons, which has Small, Medium and
 * Large folders. The file name comes from sy_pg.page_icon for a page_id, with a default image used
 * when that value is empty or the lookup fails. The pageset methods first resolve pageset_id to
 * its sy_pgs af_row_id, then to a page_id from sy_pgs_mem, and reuse the sized lookup. Each method
 * creates its own HDDatabase in the shared Hdd field and clears it in finally.
 */
using System;
using System.Web;
using System.Collections;

/// <summary>
/// Summary description for PageIcons
/// </summary>
public class PageIcons
{
    public static string strdefaulticon = "Images/MBIcons/Small/Default.PNG";
	public PageIcons()
	{
	}
    /// <summary>
    /// Replaced at the start of every method and set to null in finally. A pageset method that
    /// calls geticons ends with it null, which does no harm because neither method uses it
    /// afterwards.
    /// </summary>
    private HDDatabase Hdd;
    string path = "Images/MBIcons/";

    /// <summary>
    /// Always returns all three keys: 1, 2 and 3 for the Small, Medium and Large paths.
    /// </summary>
    public Hashtable geticons(string pageid)
    {
        Hdd = new HDDatabase();
        Hashtable icons = new Hashtable(3);
        try
        {

            // Prefixing an empty string turns a null pageid into an empty one before quotes are
            // doubled for the filter.
            string icon = Hdd.GetColumnValue("sy_pg", "page_icon", "page_id = '" + ("" + pageid).Replace("'", "''") + "'");
            if (icon != "")
            {
                icons.Add(1, path + "Small/" + icon);
                icons.Add(2, path + "Medium/" + icon);
                icons.Add(3, path + "Large/" + icon);
            }
            else
            {
                icons.Add(1, path + "Small/Default.PNG");
                icons.Add(2, path + "Medium/Default.PNG");
                icons.Add(3, path + "Large/Default.PNG");
            }
        }
        catch (Exception exc)
        {
            LogWriter.WriteLog("ERROR :geticons(string)" + exc.Message);
            icons.Add(1, path + "Small/Default.PNG");
            icons.Add(2, path + "Medium/Default.PNG");
            icons.Add(3, path + "Large/Default.PNG");
        }
        finally {
            Hdd = null;
        }
        return icons;
    }

    /// <summary>
    /// iconsize 1, 2 and 3 select Small, Medium and Large; any other value falls back to Small.
    /// </summary>
    public string geticons(string pageid, int iconsize)
    {
        Hdd = new HDDatabase();
        string icons = "";
        try
        {
            string icon = Hdd.GetColumnValue("sy_pg", "page_icon", "page_id = '" + ("" + pageid).Replace("'", "''") + "'");
            if (icon != "")
            {
                switch (iconsize)
                {
                    case 1:
                        icons = (path + "Small/" + icon);
                        break;
                    case 2:
                        icons = (path + "Medium/" + icon);
                        break;
                    case 3:
                        icons = ( path + "Large/" + icon);
                        break;
                    default:
                        icons = (path + "Small/" + icon);
                        break;
                }

            }
            else
            {
                switch (iconsize)
                {
                    case 1:
                        // The fallback here is spelled default.PNG, unlike Default.PNG in the
                        // Hashtable overload and strdefaulticon.
                        icons = (path + "Small/" + "default.PNG");
                        break;
                    case 2:
                        icons = (path + "Medium/" + "default.PNG");
                        break;
                    case 3:
                        icons = (path + "Large/" + "default.PNG");
                        break;
                    default:
                        icons = (path + "Small/" + "default.PNG");
                        break;
                }
                
            }
        }
        catch (Exception exc)
        {
            LogWriter.WriteLog("ERROR :Geticons(string,int)" + exc.Message);
            // After an error the Small default is returned, whatever size was requested.
            icons = path + "Small/" + "default.PNG";
        }
        finally
        {
            Hdd = null;
        }
        return icons;
    }
    public string geticonsfrompageset(string pagesetid, int iconsize)
    {
        Hdd = new HDDatabase();
        string icons = "";
        try
        {
            // Two lookups lead from the pageset to one of its member pages, whose icon is then
            // used.
            string strPageSetID = Hdd.GetColumnValue("sy_pgs", "af_row_id", "pageset_id = '" + ("" + pagesetid).Replace("'", "''") + "'");
            string pageid = Hdd.GetColumnValue("sy_pgs_mem", "page_id", "pageset_id='" + ("" + strPageSetID).Replace("'", "''") + "'");
            icons = this.geticons(pageid, iconsize);
        }
        catch (Exception exc)
        {
            LogWriter.WriteLog("Error geticonsfrompageset:" + exc.Message);
            icons = path + "Small/" + "default.PNG";
        }
        finally
        {
            Hdd = null;
        }
        return icons;
    }
    public string geticontextfrompageset(string pagesetid, int iconsize)
    {
        Hdd = new HDDatabase();
        string icons = "";
        try
        {
            string strPageSetID = Hdd.GetColumnValue("sy_pgs", "af_row_id", "pageset_id = '" + ("" + pagesetid).Replace("'", "''") + "'");
            string pageid = Hdd.GetColumnValue("sy_pgs_mem", "page_id", "pageset_id='" + ("" + strPageSetID).Replace("'", "''") + "'");
            icons = this.geticons(pageid, iconsize);
            // The path is placed unquoted in the src attribute of an img element.
            icons = "<img src=" + icons + "></img>";
        }
        catch (Exception exc)
        {
            LogWriter.WriteLog("Error geticonsfrompageset:" + exc.Message);
            icons = "<img src=" + (path + "Small/" + "default.PNG") + "></img>";
        }
        finally
        {
            Hdd = null;
        }
        return icons;
    }
}
