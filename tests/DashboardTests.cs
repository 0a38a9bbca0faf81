/*
 * Signs in to the running site through SiteClient and checks the seeded dashboard's widgets by
 * scraping the rendered HTML with regular expressions. Rows turns any widget or grid into an array
 * of "|"-joined cell texts, so each test compares whole row lists against expected arrays. The
 * dashboard test posts back each widget's own parameter box and button. The WidgetsView tests
 * switch between the data and view actions. One test rewrites the seeded report filters in the
 * database and restores them in a finally block, so later runs see the seed again.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// On the running site: afadmin's default dashboard of db/seed_dashboard.sql drawn by
/// Dashboards on DashboardDesigner.aspx, and one widget's larger view and data view on WidgetsView.aspx.
/// </summary>
public class DashboardTests
{
    private const string Chart = "ce2e7dd9349dd06b";   // column chart, sy_report_sql query with $minamount$
    private const string Table = "10d8c96cfc7f03fa";   // table widget, query
    private const string Report = "6201150de0a7f3f4";  // pie chart, object report
    private const string Filtered = "f402707859534753"; // table, object report with source filters "North or South"
    private const string Region = "be78910b6d6b64dd";   // table, query with [Region][ap_sales.region] and $minimum$
    /// <summary>
    /// Posted form names use "$" separators while rendered IDs use "_", so this prefix builds field
    /// and button names and Rows builds IDs with "ctl00_ContentPlaceHolder3_" instead.
    /// </summary>
    private const string Field = "ctl00$ContentPlaceHolder3$";

    /// <summary>
    /// This is the header plus the eight seeded sales. The table widget and the data grids list
    /// them in this order, so several asserts reuse it, and the chart totals below are sums of
    /// these amounts.
    /// </summary>
    private static readonly string[] Sales = { "product|region|amount", "Nuts & Bolts|East|15", "Nuts & Bolts|North|25", "Nuts & Bolts|North|80",
        "Nuts & Bolts|South|40", "Nuts & Bolts|West|300", "Widgets|East|60", "Widgets|North|120", "Widgets|South|200" };

    // The rows inside the element with the given ID (chart points, grid rows), cells joined by "|".
    private static string[] Rows(string html, string id, string endTag)
    {
        // Lazily takes the first match from the element's id attribute to the first endTag after
        // it. If the ID is absent the match fails, no row matches in its empty value, and the
        // method returns no rows, which Assert.Empty relies on.
        Match element = Regex.Match(html, "id=\"ctl00_ContentPlaceHolder3_" + id + "\".*?" + endTag, RegexOptions.Singleline);
        // Each row's th and td cells are HTML-decoded, so a cell rendered as "Nuts &amp; Bolts"
        // compares as "Nuts & Bolts". Header rows count as rows, which is why the grid arrays
        // start with column names.
        return Regex.Matches(element.Value, "<tr[^>]*>(.*?)</tr>", RegexOptions.Singleline).Cast<Match>()
            .Select(row => string.Join("|", Regex.Matches(row.Groups[1].Value, "<t[dh][^>]*>(.*?)</t[dh]>").Cast<Match>()
                .Select(cell => WebUtility.HtmlDecode(cell.Groups[1].Value))))
            .ToArray();
    }

    [Fact]
    public void DashboardMenu_ShowsEachWidgetsData_OkQueriesAgainWithTheTypedParameter()
    {
        SiteClient site = new SiteClient();
        site.SignIn("afadmin", "Admin#Pass1");
        string html = site.Get("DashboardDesigner.aspx?mn=112&pgs_id=ps_dashboard");
        // This is checked after the Get, so the address the site ends on must carry the seeded
        // default dashboard's key.
        Assert.Contains("&PK=eb44b7b4ce5b3d80&", site.Url.Query);

        // Totals per region: East 15+60=75, North 25+80+120=225, South 40+200=240, West 300.
        Assert.Equal(new[] { "East|75", "North|225", "South|240", "West|300" }, Rows(html, "wgt_" + Chart, "</div>"));
        Assert.Equal(Sales, Rows(html, "wgt_" + Table, "</div>"));
        Assert.Equal(new[] { "Widgets|120", "Nuts & Bolts|80", "Widgets|200", "Nuts & Bolts|40", "Widgets|60", "Nuts & Bolts|300", "Nuts & Bolts|25", "Nuts & Bolts|15" },
            Rows(html, "wgt_" + Report, "</div>"));
        // An inactive widget is not drawn; this message stands in its place.
        Assert.Contains("The widget \"Monthly trend\" is inactive.", html);

        Dictionary<string, string> fields = new Dictionary<string, string>();
        // The parameter box and button names end in the widget's key, so this value reaches only
        // the chart.
        fields[Field + "txt_param_1" + Chart] = "100";
        html = site.PostBack(fields, Field + "btn_" + Chart);

        // With 100 the minimum applies to each sale before grouping. East loses both its rows (15,
        // 60), North keeps only 120 of its 225, South only 200, and West keeps 300.
        Assert.Equal(new[] { "North|120", "South|200", "West|300" }, Rows(html, "wgt_" + Chart, "</div>"));
        // The table widget's rows are unchanged, so posting one widget's button leaves the other
        // widgets' queries as they were.
        Assert.Equal(Sales, Rows(html, "wgt_" + Table, "</div>"));

        // The same dictionary is reused, and the chart's value is overwritten rather than added.
        fields[Field + "txt_param_1" + Chart] = "1000";
        html = site.PostBack(fields, Field + "btn_" + Chart);
        // No single sale reaches 1000, so the chart has no rows and shows the no-data text inside
        // its own element instead.
        Assert.Empty(Rows(html, "wgt_" + Chart, "</div>"));
        Assert.Matches("wgt_" + Chart + "\"[^>]*>\\s*Data not available\\s*</div>", html);
    }

    [Fact]
    public void WidgetsView_DataListsTheQuerysRows_ViewShowsTheWidgetLarger()
    {
        SiteClient site = new SiteClient();
        site.SignIn("afadmin", "Admin#Pass1");

        // The data action lists the query's result in a grid, with its column names as the first
        // row, and does not draw the widget itself.
        string html = site.Get("WidgetsView.aspx?pk=" + Chart + "&Action=data");
        Assert.Equal(new[] { "region|total", "East|75", "North|225", "South|240", "West|300" }, Rows(html, "wgt_GridView", "</table>"));
        Assert.DoesNotContain("wgt_" + Chart, html);

        html = site.Get("WidgetsView.aspx?pk=" + Table + "&Action=data");
        Assert.Equal(Sales, Rows(html, "wgt_GridView", "</table>"));

        // The view action draws the widget alone, at a fixed 500px height and full width, without
        // the data grid.
        html = site.Get("WidgetsView.aspx?pk=" + Table + "&Action=view");
        Assert.Contains("id=\"ctl00_ContentPlaceHolder3_wgt_" + Table + "\" style=\"border-color:LightGrey;height:500px;width:100%;\"", html);
        Assert.Equal(Sales, Rows(html, "wgt_" + Table, "</div>"));
        Assert.DoesNotContain("wgt_GridView", html);
    }

    [Fact]
    public void ObjectReportWidget_KeepsItsFilters_ClerkSeesOnlyOwnAndUnownedRowsOfThem()
    {
        SiteClient site = new SiteClient();
        site.SignIn("afadmin", "Admin#Pass1");
        // The filter grouping keeps North or South sales: five of the eight, with the header
        // first.
        string html = site.Get("WidgetsView.aspx?pk=" + Filtered + "&Action=data");
        Assert.Equal(new[] { "Region|Amount", "North|120", "North|80", "South|200", "South|40", "North|25" }, Rows(html, "wgt_GridView", "</table>"));

        site = new SiteClient();
        // The clerk, signed in on a new client, gets only the North 25 row of those five through
        // the same widget.
        site.SignIn("clerk", "Clerk#Pass1");
        html = site.Get("WidgetsView.aspx?pk=" + Filtered + "&Action=data");
        Assert.Equal(new[] { "Region|Amount", "North|25" }, Rows(html, "wgt_GridView", "</table>"));
    }

    [Fact]
    public void ObjectReportWidget_TenFiltersOrAFilterOffThePage_StillGiveRows()
    {
        SiteClient site = new SiteClient();
        site.SignIn("afadmin", "Admin#Pass1");
        // The seeded filter rows are rewritten in the database, so the finally block puts
        // sequence, field, condition and grouping back even when an assertion fails.
        try
        {
            // "North" stays filter 1, "South" becomes filter 10, eight that match nothing come between
            SiteClient.Query("update sy_report_source_filter set sequence = 10 where af_row_id = @value", "70409f89126c5deb");
            for (int i = 2; i <= 9; i++)
            {
                // Each key is the prefix plus one digit, 16 characters for i from 2 to 9, which
                // the finally block deletes by the "f17e%" pattern.
                SiteClient.Query("insert into sy_report_source_filter (af_row_id, rpt_id, sequence, field, condition, field_value) values ('f17e00000000000" + i + "', '677c37bde44e625a', " + i + ", 'd568085bb89384c6', 'EQ', @value)", "Nowhere");
            }
            // All ten sequences are joined with "or". The eight "Nowhere" filters match no region,
            // so the result must equal the two-filter case.
            SiteClient.Query("update sy_report set source_filter_grouping = @value where af_row_id = '677c37bde44e625a'", "1 or 2 or 3 or 4 or 5 or 6 or 7 or 8 or 9 or 10");
            string html = site.Get("WidgetsView.aspx?pk=" + Filtered + "&Action=data");
            Assert.Equal(new[] { "Region|Amount", "North|120", "North|80", "South|200", "South|40", "North|25" }, Rows(html, "wgt_GridView", "</table>"));

            // a filter on a field that is not among the page's controls leaves the rows unfiltered
            SiteClient.Query("update sy_report_source_filter set field = 'f17e000000000000' where af_row_id = @value", "70409f89126c5deb");
            html = site.Get("WidgetsView.aspx?pk=" + Filtered + "&Action=data");
            // Nine is the header plus all eight sales.
            Assert.Equal(9, Rows(html, "wgt_GridView", "</table>").Length);

            // "not South" grouped with "and North": the not-equal filter's "or is null" stays inside it
            SiteClient.Query("update sy_report_source_filter set field = 'd568085bb89384c6', condition = 'NEQ' where af_row_id = @value", "70409f89126c5deb");
            // Sequence 10 is now "region not South" and 1 is "region is North"; joined with "and",
            // only the three North sales remain.
            SiteClient.Query("update sy_report set source_filter_grouping = @value where af_row_id = '677c37bde44e625a'", "10 and 1");
            html = site.Get("WidgetsView.aspx?pk=" + Filtered + "&Action=data");
            Assert.Equal(new[] { "Region|Amount", "North|120", "North|80", "North|25" }, Rows(html, "wgt_GridView", "</table>"));
        }
        finally
        {
            // Runs after every outcome. It removes the eight added filters, returns the moved
            // filter to sequence 2 with its seeded field and EQ, and resets the grouping to "1 or
            // 2".
            SiteClient.Query("delete from sy_report_source_filter where af_row_id like @value", "f17e%");
            SiteClient.Query("update sy_report_source_filter set sequence = 2, field = 'd568085bb89384c6', condition = 'EQ' where af_row_id = @value", "70409f89126c5deb");
            SiteClient.Query("update sy_report set source_filter_grouping = @value where af_row_id = '677c37bde44e625a'", "1 or 2");
        }
    }

    [Fact]
    public void QueryWidget_ParametersOfBothForms_AreShownAndApplied()
    {
        SiteClient site = new SiteClient();
        site.SignIn("afadmin", "Admin#Pass1");
        string html = site.Get("WidgetsView.aspx?pk=" + Region + "&Action=view");
        // Opened without posted parameters, the widget already lists the three North sales of 25,
        // 80 and 120.
        Assert.Equal(new[] { "product|amount", "Nuts & Bolts|25", "Nuts & Bolts|80", "Widgets|120" }, Rows(html, "wgt_" + Region, "</div>"));
        // The dollar-form parameter gets a numbered box, named "txt_param_1" plus the widget key.
        Assert.Contains("name=\"" + Field + "txt_param_1" + Region + "\"", html);

        Dictionary<string, string> fields = new Dictionary<string, string>();
        // The bracket-form parameter's box is named after its full bracket text plus the widget
        // key.
        fields[Field + "txt_[Region][ap_sales.region]" + Region] = "South";
        fields[Field + "txt_param_1" + Region] = "50";
        html = site.PostBack(fields, Field + "btn_" + Region);

        // South has sales of 40 and 200; a minimum of 50 leaves only the 200.
        Assert.Equal(new[] { "product|amount", "Widgets|200" }, Rows(html, "wgt_" + Region, "</div>"));
    }

    [Fact]
    public void WidgetEditInTheWidgetList_OpensWidgetDesignerWithTheSourcesColumnsAndAPreview()
    {
        SiteClient site = new SiteClient();
        site.SignIn("afadmin", "Admin#Pass1");
        string html = site.Get("DisplayGrid.aspx?mn=222&pgs_id=ps_widget");
        // the edit page the row's Edit button posts the list to: the menu's WidgetDesigner.aspx
        string edit = Regex.Match(html, "title=\"Edit\"[^>]*&quot;(WidgetDesigner\\.aspx\\?[^&]*&amp;PK=" + Chart + "&amp;mn=222)&quot;").Groups[1].Value;
        html = site.Get(WebUtility.HtmlDecode(edit));

        Assert.Equal("/WidgetDesigner.aspx", site.Url.AbsolutePath);
        // The column list offers the chart query's columns, total then region, read from the
        // option values of the lstColumns select.
        Assert.Equal(new[] { "total", "region" }, Regex.Matches(Regex.Match(html, "<select[^>]*lstColumns.*?</select>", RegexOptions.Singleline).Value,
            "<option value=\"([^\"]*)\"").Cast<Match>().Select(option => option.Groups[1].Value).ToArray());
        // The designer also draws a preview with the same region totals as the dashboard.
        Assert.Equal(new[] { "East|75", "North|225", "South|240", "West|300" }, Rows(html, "wgt_" + Chart, "</div>"));
    }
}
