using System;
using System.Web.UI;

/// <summary>
/// Sign-out: logs the logout (AuditLog), ends the session and returns to the sign-in page.
/// </summary>
public class Logout : Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["userid"] != null)
        {
            new AuditLog().updateUserInCompany();
        }
        Session.Abandon();
        Response.Redirect(GlobalValues.LoginPage);
    }
}
