using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

/// <summary>
/// Compose and send an e-mail: ComposeEmail.aspx?pgs_id=&amp;mn=&amp;PK=&amp;CnID=[&amp;MK=], opened from an e-mail
/// column of a list (pgs_id = page set, PK = the row's keys) or the envelope of an e-mail field on a form
/// (pgs_id = page id without "p_", PK = record, MK = the row of a multi-record page). To is filled from the
/// field CnID of that record; Send hands the message to CommonFunctions.SendEmailBasedOnConfig (sender: the
/// "from" of system.net/mailSettings in web.config) and shows the text it returns.
/// </summary>
public class ComposeEmail : System.Web.UI.Page
{
    protected TextBox txtTo;
    protected TextBox txtCc;
    protected TextBox txtBcc;
    protected TextBox txtSubject;
    protected TextBox txtBody;
    protected Label lblMessage;

    protected void Page_Load(object sender, EventArgs e)
    {
        //signed out: the master page sends the user to the sign-in page
        if (Session["userid"] == null || IsPostBack)
        {
            return;
        }
        try
        {
            txtTo.Text = getRecordEmail(Request.QueryString["pgs_id"] ?? "", Request.QueryString["CnID"] ?? "", Request.QueryString["MK"] ?? Request.QueryString["PK"] ?? "");
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : ComposeEmail.Page_Load : " + ex.Message);
        }
    }

    protected void btnSend_Click(object sender, EventArgs e)
    {
        string str = new CommonFunctions().SendEmailBasedOnConfig(txtTo.Text, "", false, txtSubject.Text, txtBody.Text, null, "", txtCc.Text, txtBcc.Text);
        lblMessage.Text = HttpUtility.HtmlEncode(str);
    }

    // The value of the e-mail field in the table of the page that holds it; strKeys is one af_row_id or
    // the list's keys of all pages of the page set, joined by '|'.
    private string getRecordEmail(string strPgsId, string strCnId, string strKeys)
    {
        HDDatabase hdd = new HDDatabase();
        SqlCommand objCmd = new SqlCommand("select a.page_table_name from sy_pg a inner join sy_pg_ctr b on b.page_id = a.af_row_id where b.control_attrib_id = @ctr"
            + " and (a.page_id = @pg or a.page_id in (select c.page_id from sy_pgs_mem c inner join sy_pgs d on d.af_row_id = c.pageset_id where d.pageset_id = @pgs))", hdd.GetConnection());
        objCmd.Parameters.AddWithValue("@ctr", strCnId);
        objCmd.Parameters.AddWithValue("@pg", "p_" + strPgsId);
        objCmd.Parameters.AddWithValue("@pgs", strPgsId);
        DataTable dta = new DataTable();
        new SqlDataAdapter(objCmd).Fill(dta);
        foreach (DataRow drw in dta.Rows)
        {
            foreach (string strKey in strKeys.Split('|'))
            {
                DataTable dtaRecord = PageData.getTable("record", "select [" + strCnId + "] from [" + drw["page_table_name"].ToString() + "] where af_row_id = @value", strKey);
                if (dtaRecord.Rows.Count > 0)
                {
                    return dtaRecord.Rows[0][0].ToString();
                }
            }
        }
        return "";
    }
}
