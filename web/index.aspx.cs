using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;

/// <summary>
/// Sign-in page (appSettings LoginPage): user id and password, or company id, user id and password.
/// </summary>
public class index : Page
{
    protected TextBox txtCompanyId;
    protected TextBox txtUserId;
    protected TextBox txtPassword;
    protected Label lblMessage;

    protected void btnLogin_Click(object sender, EventArgs e)
    {
        string strCompanyId = txtCompanyId.Text.Trim();
        string strUserId = txtUserId.Text.Trim();
        security sec = new security(strUserId);
        bool blnValid;

        if (strCompanyId != "")
        {
            blnValid = sec.SaaSUserAuthenticate(strCompanyId, strUserId, txtPassword.Text);
        }
        else
        {
            // Passwords saved through the forms are stored encrypted (ControlReader).
            blnValid = sec.validate_user(security.encrypt(txtPassword.Text));
        }

        if (!blnValid)
        {
            lblMessage.Text = sec.Message;
            return;
        }

        // What the classes read later and the sign-in methods leave unset.
        if (strCompanyId != "")
        {
            Session["user_afrowid"] = getValue("select af_row_id from sy_usr where user_id=@value", strUserId);
            Session["hasCustomLogo"] = getValue("select count(*) from ngcompany where company_id=@value and logo_content is not null", strCompanyId, Session["servercon"].ToString());
        }
        Session["roleid"] = getValue("select role_id from sy_usr_rol where user_id=@value", Session["user_afrowid"].ToString());
        Session["custodian"] = getValue("select custodian_filter from sy_usr where af_row_id=@value", Session["user_afrowid"].ToString());
        if (Session["Theme"].ToString() == "")
        {
            Session["Theme"] = GlobalValues.DefaultTheme;
        }

        new AuditLog().logUserInCompany();

        string strContinue = Request.QueryString["continue"];
        Response.Redirect(string.IsNullOrEmpty(strContinue) ? new Navigator().getUserHomePage() : strContinue);
    }

    // The first column of the first row, "" when there is none.
    private string getValue(string strSql, string strValue)
    {
        return getValue(strSql, strValue, null);
    }

    private string getValue(string strSql, string strValue, string strConString)
    {
        DataTable dta = PageData.getTable("value", strSql, strValue, strConString);
        return dta.Rows.Count > 0 ? dta.Rows[0][0].ToString() : "";
    }
}
