using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

/// <summary>
/// Error page: shows ?msg= (HDDatabase and MyRDLC redirect here).
/// </summary>
public class ErrorPage : Page
{
    protected Label lblMessage;
    protected HyperLink lnkSignIn;

    protected void Page_Load(object sender, EventArgs e)
    {
        lblMessage.Text = HttpUtility.HtmlEncode(Request.QueryString["msg"]);
        lnkSignIn.NavigateUrl = GlobalValues.LoginPage;
    }
}
