/*
 * Fills the lookup list on every request, with the rows of a bind definition or of a master table
 * filtered by the search box. Page_Load picks the source from whether the query string has bind,
 * and getRowsHtml turns the resulting table into HTML in litRows. Any failure is logged and leaves
 * the table null, which shows as "No records found." A signed-out request returns before litRows
 * is set.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

/// <summary>
/// Lookup window opened by openlookupwindow (bound fields: Lookup.aspx?bind=&hf=&tb=&PK=&pgs_id=) and
/// openlookupwindowForMasterDetail (master/detail keys: Lookup.aspx?hf=&tb=&table=&fld=&pgs_id=).
/// Lists the values, searches them, and hands the chosen one back to the form (lookupSelected in form.js).
/// </summary>
public class Lookup : System.Web.UI.Page
{
    protected TextBox txtSearch;
    protected Literal litRows;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["userid"] == null)
        {
            return;
        }
        DataTable dta = null;
        // Empty on the first request, so the first list is unfiltered; a postback from the search
        // box narrows it.
        string strSearch = txtSearch.Text.Trim();
        try
        {
            if (Request.QueryString["bind"] != null)
            {
                string strDisplay, strStorage;
                // The second argument tells getBindData whether to filter at all, so an empty
                // search lists every bound value.
                DataSet dse = new BindControl().getBindData(Request.QueryString["bind"], strSearch != "", strSearch, out strDisplay, out strStorage, "");
                if (dse.Tables.Count > 0)
                {
                    dta = dse.Tables[0];
                }
            }
            else
            {
                dta = getMasterData(Request.QueryString["table"], Request.QueryString["fld"], strSearch);
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : Lookup : " + ex.Message);
        }
        litRows.Text = getRowsHtml(dta);
    }

    // Master rows of a master/detail key (sy_obj_mas_detail): af_row_id and the display attribute.
    private DataTable getMasterData(string strTable, string strField, string strSearch)
    {
        HDDatabase objHDD = new HDDatabase();
        // Counts the master/detail definitions whose master object uses this table and display
        // attribute.
        string strSql = "select count(*) from sy_obj_mas_detail a inner join sy_obj b on b.object_id = a.master_obj where b.object_table = @table and a.display_att = @fld";
        SqlConnection objConn = objHDD.GetConnection();
        try
        {
            SqlCommand objCmd = new SqlCommand(strSql, objConn);
            objCmd.Parameters.AddWithValue("@table", strTable ?? "");
            objCmd.Parameters.AddWithValue("@fld", strField ?? "");
            objConn.Open();
            // With no such definition the table and field from the query string go no further, and
            // the page shows no rows.
            if (Convert.ToInt32(objCmd.ExecuteScalar()) == 0)
            {
                return null;
            }
            objCmd = new SqlCommand("select af_row_id as Val, [" + strField + "] from [" + strTable + "] where [" + strField + "] like @search order by [" + strField + "]", objConn);
            // Both ends are wildcards, so "ab" matches "cab" and "abc"; an empty search matches
            // every non-null value.
            objCmd.Parameters.AddWithValue("@search", "%" + strSearch + "%");
            DataTable dta = new DataTable();
            new SqlDataAdapter(objCmd).Fill(dta);
            return dta;
        }
        finally
        {
            // Runs on the early null return too, so the connection is always closed.
            objConn.Close();
        }
    }

    private string getRowsHtml(DataTable dta)
    {
        if (dta == null || dta.Rows.Count == 0)
        {
            return "<p>No records found.</p>";
        }
        string strHf = HttpUtility.HtmlAttributeEncode(Request.QueryString["hf"] ?? "");
        string strTb = HttpUtility.HtmlAttributeEncode(Request.QueryString["tb"] ?? "");
        StringBuilder sb = new StringBuilder("<table class=\"Grid_Table\" cellpadding=\"2\" cellspacing=\"0\"><tr class=\"Grid_Header\"><td>&nbsp;</td>");
        // Column 0 holds the stored value and gets no header; column 1 onward is shown, so the
        // table needs at least two columns.
        for (int i = 1; i < dta.Columns.Count; i++)
        {
            sb.Append("<td>" + HttpUtility.HtmlEncode(dta.Columns[i].ColumnName) + "</td>");
        }
        sb.Append("</tr>");
        int intRow = 0;
        foreach (DataRow drw in dta.Rows)
        {
            // Rows alternate Grid_Row0, Grid_Row1, Grid_Row0 as intRow counts 0, 1, 2; the link
            // carries the target fields (hf, tb), the value and the text for pick.
            sb.Append("<tr class=\"Grid_Row" + (intRow++ % 2) + "\"><td><a href=\"#\" onclick=\"return pick(this);\" data-hf=\"" + strHf + "\" data-tb=\"" + strTb
                + "\" data-val=\"" + HttpUtility.HtmlAttributeEncode(drw[0].ToString()) + "\" data-text=\"" + HttpUtility.HtmlAttributeEncode(drw[1].ToString())
                + "\"><img src=\"Images/tick4.gif\" border=\"0\" title=\"Click to select this\" /></a></td>");
            for (int i = 1; i < dta.Columns.Count; i++)
            {
                sb.Append("<td>" + HttpUtility.HtmlEncode(drw[i].ToString()) + "</td>");
            }
            sb.Append("</tr>");
        }
        sb.Append("</table>");
        return sb.ToString();
    }
}
