/*
 * Opens reports from the report list and reads what the viewer shows, taking the text in its pre
 * element as the report. That text holds the title line, a tab-separated header, the group and
 * total expressions as written in the definition, then the data rows. FirstOrderRow builds the
 * expected first order line, which the object report test and both exports share. The SQL report
 * test changes the report's stored query and restores it in finally.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// On the running site: reports opened from the report list (db/seed_report.sql), their
/// RDLC definition and data as the report viewer stand-in shows them, parameters and exports.
/// </summary>
public class ReportTests
{
    private const string ObjectReport = "report.aspx?pgs_id=ps_report&PK=b13e000000000061&mn=130";
    private const string SqlReport = "report.aspx?pgs_id=ps_report&PK=b13e000000000062&mn=130";

    // What the viewer shows: the report's text inside the viewer's pre element
    private static string Viewer(string html)
    {
        // Singleline lets the match span the multi-line report. No pre gives "", which the
        // parameter test uses to see that no report was run yet.
        Match pre = Regex.Match(html, "<pre>(.*?)</pre>", RegexOptions.Singleline);
        return pre.Success ? WebUtility.HtmlDecode(pre.Groups[1].Value) : "";
    }

    // SO-1001 as afadmin (time zone UTC, no locale) sees it: customer and creator by name, the order
    // date in the user's date format, the creation time shifted to the user's time zone
    private static string FirstOrderRow()
    {
        // The expected time is 14:30 UTC moved to the local zone of the machine running the tests,
        // written with an invariant AM/PM; e.g. at UTC+1 it reads 03/05/2024 03:30 PM.
        string createdAt = DateTime.SpecifyKind(new DateTime(2024, 3, 5, 14, 30, 0), DateTimeKind.Utc).ToLocalTime()
            .ToString("MM/dd/yyyy hh:mm tt", CultureInfo.InvariantCulture);
        // Columns are tab-separated in header order, and the amount has two decimals.
        return "North\tSO-1001\tNordic Timber\t03/05/2024\t1200.50\tafadmin\t" + createdAt;
    }

    [Fact]
    public void ObjectReport_FromTheList_HoldsItsGroupAndTotalsAndRowsFormattedForTheUser()
    {
        SiteClient site = new SiteClient();
        site.SignIn("afadmin", "Admin#Pass1");
        string html = site.Get("DisplayGrid.aspx?mn=130&pgs_id=ps_report");
        // The list links to the report with its URL HTML-encoded, so & appears as &amp;.
        Assert.Contains(WebUtility.HtmlEncode(ObjectReport), html);

        string report = Viewer(site.Get(ObjectReport));
        Assert.StartsWith("Orders by region", report);
        Assert.Contains("Region\tOrder\tCustomer\tOrder date\tAmount\tCreated by\tCreated at", report);
        // The group and total expressions appear as written in the RDLC, not evaluated.
        Assert.Contains("Group: =Fields!region.Value", report);
        Assert.Contains("Group total: =FormatNumber(Sum(Fields!order_amount.Value),2)", report);
        Assert.Contains("Total: =Sum(Fields!order_amount.Value)", report);
        Assert.Contains(FirstOrderRow(), report);
        // This row's creation time is left open; only the start of the line is checked.
        Assert.Contains("South\tSO-1002\tAlder Foods\t03/06/2024\t800.00\tclerk\t", report);
        Assert.DoesNotContain("a5c0c05700000001", report);
    }

    [Fact]
    public void ObjectReportNamingAttributesByRowId_ShowsItsRowsGroupAndTotal()
    {
        SiteClient site = new SiteClient();
        site.SignIn("afadmin", "Admin#Pass1");
        string report = Viewer(site.Get("report.aspx?pgs_id=ps_report&PK=2500000000000001&mn=130"));
        Assert.StartsWith("Order totals by region", report);
        Assert.Contains("Region\tOrder\tCustomer\tAmount\tCreated by\tCreated at", report);
        Assert.Contains("Group: =Fields!region.Value", report);
        Assert.Contains("Group total: =FormatNumber(Sum(Fields!order_amount.Value),2)", report);
        Assert.Contains("Total: =Sum(Fields!order_amount.Value)", report);
        Assert.Contains("North\tSO-1001\tNordic Timber\t1200.50\tafadmin\t", report);
        Assert.Contains("South\tSO-1002\tAlder Foods\t800.00\tclerk\t", report);
    }

    [Fact]
    public void SqlReport_TakesItsParameter()
    {
        SiteClient site = new SiteClient();
        site.SignIn("afadmin", "Admin#Pass1");
        string html = site.Get(SqlReport);
        Assert.Contains("ctl00$ContentPlaceHolder3$txt_param_1", html);
        // Before View is pressed, the page only asks for the parameter and shows no report.
        Assert.Equal("", Viewer(html));

        Dictionary<string, string> fields = new Dictionary<string, string>();
        fields["ctl00$ContentPlaceHolder3$txt_param_1"] = "South";
        fields["ctl00$ContentPlaceHolder3$btnView"] = "View";
        // The typed South filters by region, so only South orders come back.
        string report = Viewer(site.PostBack(fields, null));
        Assert.StartsWith("Orders of a region", report);
        Assert.Contains("SO-1002\tSouth\t800.00", report);
        Assert.Contains("SO-1004\tSouth\t450.00", report);
        Assert.DoesNotContain("North", report);

        // The same query with the placeholder not in quotes takes the typed text as a value too
        const string Sql = "select order_no, region, order_amount from ap_order where region = $region$";
        try
        {
            // The stored query is changed for this check only. The finally block puts quotes back
            // around the placeholder, '$region$', and both forms must treat South as a value.
            SiteClient.Query("update sy_report_sql set report_base_sql = @value where af_row_id = 'b13e000000000091'", Sql);
            report = Viewer(site.PostBack(fields, null));
            Assert.Contains("SO-1004\tSouth\t450.00", report);
            Assert.DoesNotContain("North", report);
        }
        finally
        {
            SiteClient.Query("update sy_report_sql set report_base_sql = @value where af_row_id = 'b13e000000000091'", Sql.Replace("$region$", "'$region$'"));
        }
    }

    [Fact]
    public void PdfAndExcelExports_ReturnTheComputedRows()
    {
        SiteClient site = new SiteClient();
        site.SignIn("afadmin", "Admin#Pass1");
        foreach (string button in new string[] { "btnPDF", "btnExcel" })
        {
            // The page is opened again for each button because the export reply is the file
            // itself, not the report page.
            site.Get(ObjectReport);
            Dictionary<string, string> fields = new Dictionary<string, string>();
            fields["ctl00$ContentPlaceHolder3$" + button] = "Export";
            string export = site.PostBack(fields, null);
            Assert.StartsWith("Orders by region", export);
            Assert.Contains(FirstOrderRow(), export);
            Assert.DoesNotContain("<html", export);
        }
    }

    [Fact]
    public void RoleWithoutAccess_DoesNotSeeTheReport()
    {
        SiteClient clerk = new SiteClient();
        clerk.SignIn("clerk", "Clerk#Pass1");
        string html = clerk.Get("DisplayGrid.aspx?mn=130&pgs_id=ps_report");
        // The clerk's list holds only the report that role may open; afadmin also sees the other
        // one.
        Assert.Contains("Orders by region", html);
        Assert.DoesNotContain("Orders of a region", html);

        SiteClient admin = new SiteClient();
        admin.SignIn("afadmin", "Admin#Pass1");
        html = admin.Get("DisplayGrid.aspx?mn=130&pgs_id=ps_report");
        Assert.Contains("Orders of a region", html);
    }
}
