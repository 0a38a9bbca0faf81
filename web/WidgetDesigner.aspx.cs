using System;
using System.Collections;
using System.Data;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

/// <summary>
/// Widget designer (WidgetDesigner.aspx?PK=&lt;widget&gt;): the columns of the widget's source listed in lstColumns
/// (Dashboards.GetWidgetQuery) and the widget previewed in tdPreview, active or not.
/// The widget is drawn again on every postback, so that its OK button can re-query it.
/// </summary>
public class WidgetDesigner : Page
{
    protected ListBox lstColumns;
    protected HtmlTableCell tdPreview;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["userid"] == null || Request.QueryString["PK"] == null)
        {
            return;
        }
        Dashboards objDashboards = new Dashboards();
        if (!IsPostBack)
        {
            DataTable dta = PageData.getTable("widget", "select source_type, source from sy_widgets where af_row_id = @value", Request.QueryString["PK"]);
            if (dta.Rows.Count > 0)
            {
                string str = "";
                DataTable dtaData = new DataTable();
                Hashtable htColumns = new Hashtable();
                objDashboards.GetWidgetQuery(dta.Rows[0]["source_type"].ToString(), dta.Rows[0]["source"].ToString(), ref str, ref dtaData, Form, ref htColumns);
                foreach (DictionaryEntry de in htColumns)
                {
                    lstColumns.Items.Add(new ListItem(de.Value.ToString(), de.Key.ToString()));
                }
            }
        }
        objDashboards.GenerateWidgets(Request.QueryString["PK"], ref tdPreview, true, Form, false);
    }
}
