using System;
using System.Collections;
using System.Data;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

/// <summary>
/// Dashboard page (DashboardDesigner.aspx?pgs_id=&amp;mn=&amp;PK=&lt;dashboard&gt;&amp;VMODE=1&amp;DBD=1, security.GetDashboardNavigateURL):
/// the widgets of dashboard PK listed in lstSelectedDashboards, drawn into td_dashboard in ddlLayoutStyle columns.
/// Opened from a menu without PK, it goes on to the user's default dashboard.
/// The widgets are drawn again on every postback, so that their OK buttons can re-query them.
/// </summary>
public class DashboardDesigner : Page
{
    protected ListBox lstSelectedDashboards;
    protected DropDownList ddlLayoutStyle;
    protected HtmlTableCell td_dashboard;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["userid"] == null || Request.QueryString["PK"] == null)
        {
            return;
        }
        if (!IsPostBack)
        {
            LoadDashboard(Request.QueryString["PK"]);
        }

        ArrayList arlWidgets = new ArrayList();
        foreach (ListItem li in lstSelectedDashboards.Items)
        {
            arlWidgets.Add(li.Value);
        }
        int intColumns = Convert.ToInt32(ddlLayoutStyle.SelectedValue);
        int intRows = (arlWidgets.Count + intColumns - 1) / intColumns;
        new Dashboards().GenerateDashboards(ref td_dashboard, arlWidgets, intRows, intColumns, Form);
    }

    // After the master page has checked the menu: on to the user's default dashboard.
    protected void Page_LoadComplete(object sender, EventArgs e)
    {
        if (Request.QueryString["PK"] == null)
        {
            Response.Redirect(new security().GetDashboardNavigateURL(Request.QueryString["mn"], Request.QueryString["pgs_id"]));
        }
    }

    private void LoadDashboard(string strDashboard)
    {
        foreach (DataRow drw in PageData.getTable("dashboard", "select a.layout_style, c.af_row_id, c.name from sy_dashboard a inner join sy_dashboard_widgets b on b.dashboard_id = a.af_row_id inner join sy_widgets c on c.af_row_id = b.widget_id where a.af_row_id = @value order by b.seq", strDashboard).Rows)
        {
            lstSelectedDashboards.Items.Add(new ListItem(drw["name"].ToString(), drw["af_row_id"].ToString()));
            if (ddlLayoutStyle.Items.FindByValue(drw["layout_style"].ToString()) != null)
            {
                ddlLayoutStyle.SelectedValue = drw["layout_style"].ToString();
            }
        }
    }
}
