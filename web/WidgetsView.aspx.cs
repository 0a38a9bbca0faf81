using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

/// <summary>
/// One widget in its own window (WidgetsView.aspx?pk=&lt;widget&gt;&amp;Action=view|data, the links of each widget):
/// the larger widget with Action=view, the rows of its query in wgt_GridView (or lblNoDataMsg) with Action=data.
/// The widget is drawn again on every postback, so that its OK button can re-query it.
/// </summary>
public class WidgetsView : Page
{
    protected HtmlTableCell td_widget;
    protected Label lblNoDataMsg;
    protected GridView wgt_GridView;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["userid"] == null || Request.QueryString["pk"] == null)
        {
            return;
        }
        bool bData = Request.QueryString["Action"] == "data";
        td_widget.Visible = !bData;
        wgt_GridView.Visible = bData;
        lblNoDataMsg.Visible = bData;
        new Dashboards().GenerateWidgets(Request.QueryString["pk"], ref td_widget, false, Form, false);
    }
}
