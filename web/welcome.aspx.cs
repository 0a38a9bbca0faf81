using System;
using System.Web.UI;
using System.Web.UI.WebControls;

/// <summary>
/// Home page (welcome.aspx?id=default), the fallback of Navigator.getUserHomePage.
/// </summary>
public class welcome : Page
{
    protected Label lblWelcome;

    protected void Page_Load(object sender, EventArgs e)
    {
        lblWelcome.Text = GlobalValues.Welcome + " " + Session["user_name"];
    }
}
