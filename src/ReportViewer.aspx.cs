/*
 * Builds HTML controls for a per-row actions menu in a grid. CreateActionDIV adds a label to a
 * table cell, and the label holds a table of action links that client-side script shows and hides
 * on mouse events. CreateContent renders one link per action row from its target_url, name and
 * description columns. CreateNavigateURL appends the record key and an action flag to each link's
 * query string. CreateActionImage adds a standalone Actions caption with an icon. Cells are passed
 * by ref and gain the new controls as children.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Infragistics.WebUI.UltraWebGrid;
using System.Drawing;

/// <summary>
/// Summary description for Action
/// </summary>
public class Action
{
    public Action()
    {

    }

    /// <summary>
    /// Does nothing when dractions is null or empty. The label's ID and the arguments of all three
    /// script calls are each "div_" plus targetcontrolid, so the mouse handlers act on this label.
    /// </summary>
    public void CreateActionDIV(ref HtmlTableCell htc, DataRow[] dractions, string targetcontrolid, string strkey,bool isheader)
    {
        if (dractions != null)
        {
            if (dractions.Length > 0)
            {
                System.Web.UI.WebControls.Label lbl = new System.Web.UI.WebControls.Label();
                string lblID = "div_" + targetcontrolid;
                lbl.ID = lblID;
                lbl.CssClass = "Grid_Row_actions";
                HtmlTable tbl = new HtmlTable();
                // The empty table created above is replaced by the one CreateContent returns.
                tbl = CreateContent(dractions, strkey);
                tbl.BorderColor = "GrayText";
                tbl.Style.Add("border-bottom", "1px");
                tbl.Style.Add("border-top", "1px");
                tbl.Style.Add("border-left", "1px");
                tbl.Style.Add("border-right", "1px");
                lbl.BorderColor = Color.FromName("GrayText");
                lbl.BorderWidth = Unit.Pixel(1);
                lbl.Controls.Add(tbl);
                // In a header cell the menu stays visible and in normal flow. In any other cell it
                // starts hidden and is absolutely positioned until the cell's mouseover handler
                // shows it.
                if (!isheader)
                    lbl.Style.Add("display", "none");
                if (!isheader)
                    lbl.Style.Add(HtmlTextWriterStyle.Position, "absolute");
                lbl.Attributes.Add("onmouseout", "javascript:HideDivForActions('div_" + targetcontrolid  +  "');");
                htc.Attributes.Add("onmouseover", "javascript:ShowDivForActions('div_" + targetcontrolid + "');");
                htc.Attributes.Add("onmouseout", "javascript:HideDivForActions('div_" + targetcontrolid  +  "');");
                htc.Controls.Add(lbl);
            }
        }
    }

    /// <summary>
    /// Returns a borderless, full-width table whose first row is an Actions caption and whose later
    /// rows hold one link each, in array order. With no actions, the table is returned with no
    /// rows.
    /// </summary>
    private HtmlTable CreateContent(DataRow[] drractions, string strkeyValue)
    {
        HtmlTable tblActions = new HtmlTable();
        tblActions.Border = 0;
        tblActions.Width = "100%";
        tblActions.CellPadding = 0;
        tblActions.CellSpacing = 0;
        tblActions.BorderColor = "GrayText";
        HtmlTableRow tr = new HtmlTableRow();
        HtmlTableCell td = new HtmlTableCell();

        if (drractions != null)
        {
            if (drractions.Length > 0)
            {
                td = new HtmlTableCell();
                td.NoWrap = true;

                System.Web.UI.WebControls.Label lbl = new System.Web.UI.WebControls.Label();
                lbl.Width = Unit.Percentage(100);
                lbl.Text = "<img style=\"vertical-align:bottom\" src=\"Images/action_16.gif\"></img><span style=\"vertical-align:bottom\">&nbsp;Actions</span>";
                lbl.CssClass = "controlfont pgForm_title";
                td.Controls.Add(lbl);

                tr.Controls.Add(td);
                tblActions.Controls.Add(tr);

                for (int i = 0; i < drractions.Length; i++)
                {
                    tr = new HtmlTableRow();
                    td = new HtmlTableCell();
                    td.NoWrap = true;
                    lbl = new System.Web.UI.WebControls.Label();

                    // The target URL is HTML-encoded before the key is appended, and the name is
                    // encoded for display. For target_url "edit.aspx" and key "42", the link
                    // becomes edit.aspx?ID=42&action=1.
                    lbl.Text = "&nbsp;&nbsp;<a href=\"" + CreateNavigateURL(HttpUtility.HtmlEncode(drractions[i]["target_url"].ToString()), strkeyValue) + "\">" + HttpUtility.HtmlEncode(drractions[i]["name"].ToString()) + "</a>&nbsp;&nbsp;";
                    lbl.ToolTip = drractions[i]["description"].ToString();
                    lbl.Width = Unit.Percentage(100);
                    lbl.CssClass = "controlfont Grid_Row_actions";
                    td.Controls.Add(lbl);
                    lbl = new System.Web.UI.WebControls.Label();
                    lbl.Text = "";
                    lbl.CssClass = "Grid_Row_actions";
                    td.Controls.Add(lbl);

                    tr.Controls.Add(td);
                    tblActions.Controls.Add(tr);
                }
            }
        }
        return tblActions;
    }

    /// <summary>
    /// Adds a label with the action icon and caption under the given id. Any exception is caught
    /// and ignored.
    /// </summary>
    public void CreateActionImage(string id, ref HtmlTableCell htc)
    {
        try
        {
            System.Web.UI.WebControls.Label lbl = new System.Web.UI.WebControls.Label();
            lbl.Text = "<img style=\"vertical-align:bottom\" src=\"images/action_16.gif\"></img><span style=\"vertical-align:bottom\">&nbsp;Actions&nbsp;</span>";
            lbl.CssClass = "controlfont";
            lbl.ID = id;
            htc.Controls.Add(lbl);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Returns the first sy_mnu row whose pageset_url equals url, with its pageset_id and menu_id.
    /// It returns null for a blank url or when the query fails. Single quotes in url are doubled to
    /// fit the SQL literal.
    /// </summary>
    private DataRow GetPageSetIDFromURL(string url)
    {
        DataRow dr = null;
        HDDatabase hdb = new HDDatabase();
        try
        {
            if (url.Trim() != "")
            {
                string sSql = "select top 1 pageset_id,menu_id from sy_mnu where pageset_url = '" + url.Replace("'", "''") + "'";
                dr = hdb.GetTableRow(sSql);
            }
        }
        catch
        {
        }
        finally
        {
            hdb = null;
        }
        return dr;
    }

    /// <summary>
    /// Adds ID and action=1 to url, starting with &amp; when a query string already exists and with
    /// ? otherwise; a blank url is returned unchanged.
    /// </summary>
    private string CreateNavigateURL(string url, string strID)
    {
        string url1 = url;
        try
        {
            
            if (url.Trim() != "")
            {
                if (url.Contains("?"))
                {
                    url = url + "&ID=" + strID + "&action=1";
                }
                else
                {
                    url = url + "?ID=" + strID + "&action=1";
                }
            }
        }
        catch (Exception ex)
        {
            // On failure the error is logged and the parameters are appended to the original url
            // after a ?.
            LogWriter.WriteLog("Error : CreateNavigateURL : " + ex.Message);
            url = url1 + "?ID=" + strID + "&action=1";
        }
        return url;
    }
}
