/*
 * Frames each page: it redirects to the expiry address when security reports one and stores the
 * URL with Navigator for lnkBack_Click. It links the session theme's stylesheet and, on the first
 * request, fills the menus, quick links, logo, user name and theme list; a theme change saves the
 * theme and reloads the page.
 */
using System;
using System.IO;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

/// <summary>
/// Master page of the site: menu, quick links, last accessed menus, logo, theme, back and sign-out.
/// </summary>
public class SiteMaster : MasterPage
{
    protected Literal ltrl_logo;
    protected Literal ltrl_quicklinks;
    protected Label lblUserName;
    protected DropDownList ddlTheme;
    protected Menu mnuMain;
    protected Menu mnuLastAccessed;

    protected void Page_Load(object sender, EventArgs e)
    {
        security sec = new security();

        if (sec.setSessionExpiryURL() != "")
        {
            Response.Redirect(sec.SessionExpiryURL);
            return;
        }

        Navigator.storeURL(Request.RawUrl, IsPostBack, false, false);

        string strTheme = Session["Theme"].ToString();
        HtmlLink lnkTheme = new HtmlLink();
        // For example, theme BlueTheme gives App_Themes/BlueTheme/blue.css, since the file name is
        // the lowercased folder name with "theme" removed.
        lnkTheme.Href = "App_Themes/" + strTheme + "/" + strTheme.ToLower().Replace("theme", "") + ".css";
        lnkTheme.Attributes.Add("rel", "stylesheet");
        Page.Header.Controls.Add(lnkTheme);

        if (!IsPostBack)
        {
            // A mn value the user may not use sends them to their home page instead.
            if (Request.QueryString["mn"] != null && !sec.validate_menu(Request.QueryString["mn"]))
            {
                Response.Redirect(new Navigator().getUserHomePage());
                return;
            }

            sec.load_menu(mnuMain);
            sec.loadLastAccessedMenu(mnuLastAccessed);
            ltrl_quicklinks.Text = sec.loadQuickLinks().ToString();
            sec.setLogo(ref ltrl_logo);
            lblUserName.Text = Session["user_name"].ToString();

            foreach (string strDir in Directory.GetDirectories(Server.MapPath("App_Themes")))
            {
                ddlTheme.Items.Add(Path.GetFileName(strDir));
            }
            // Setting SelectedValue to a value absent from the items throws, so a session theme
            // without a folder leaves the first folder selected.
            if (ddlTheme.Items.FindByValue(strTheme) != null)
            {
                ddlTheme.SelectedValue = strTheme;
            }
        }
    }

    protected void ddlTheme_SelectedIndexChanged(object sender, EventArgs e)
    {
        Session["Theme"] = ddlTheme.SelectedValue;
        new security().updateUserTheme();
        // Reloads the same URL so that Page_Load links the stylesheet of the new theme.
        Response.Redirect(Request.RawUrl);
    }

    protected void lnkBack_Click(object sender, EventArgs e)
    {
        Response.Redirect(Navigator.getURL(Request.RawUrl));
    }
}
