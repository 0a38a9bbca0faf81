using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

/// <summary>
/// No-access page (NoAccess.aspx?pgs_id=&amp;PK=&lt;access-override rule ids&gt;&amp;mn=), where the list,
/// tree and category views send an Edit that an override rule denies, and report.aspx a report the
/// role may not open: the message of each rule in PK, else the plain no-access line.
/// </summary>
public class NoAccess : Page
{
    protected Label lblMessage;

    protected void Page_Load(object sender, EventArgs e)
    {
        //signed out: the master page sends the user to the sign-in page
        if (Session["userid"] == null)
        {
            return;
        }
        foreach (string strRuleId in (Request.QueryString["PK"] ?? "").Split(','))
        {
            foreach (DataRow drw in PageData.getTable("Rule", "select message from sy_object_access_override where af_row_id = @value", strRuleId).Rows)
            {
                lblMessage.Text += (lblMessage.Text == "" ? "" : "<br />") + HttpUtility.HtmlEncode(drw["message"].ToString());
            }
        }
        if (lblMessage.Text == "")
        {
            lblMessage.Text = "You do not have sufficient access permission.";
        }
    }
}
