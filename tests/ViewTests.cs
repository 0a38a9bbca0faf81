/*
 * Switches DisplayGrid.aspx to the tree view (TV) or the category view (CV) by posting the view
 * drop-down, then checks the markup. The tests cover which nodes or groups show, what expanding a
 * tree node or paging a category loads, how delete links quote names, and where links go under an
 * edit override rule. OpenView and Expand both post the chosen view, because each postback to the
 * grid carries it. Tests that add rows give them fixed keys and delete them in finally.
 */
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using Xunit;

/// <summary>
/// On the running site: the tree and category views of DisplayGrid.aspx (departments and
/// tasks of db/seed_views.sql, 10 records a page).
/// </summary>
public class ViewTests
{
    /// <summary>
    /// The tree's control name, used as the postback target and written by the page into its
    /// __doPostBack links.
    /// </summary>
    private const string Tree = "ctl00$ContentPlaceHolder3$UltraWebTree1";

    private static string OpenView(SiteClient site, string query, string view)
    {
        site.Get("DisplayGrid.aspx?" + query);
        Dictionary<string, string> fields = new Dictionary<string, string>();
        fields["ctl00$ContentPlaceHolder3$ddlPageViewType"] = view;
        // The second argument names the control that raised the postback, so the page runs the
        // drop-down's change handler.
        return site.PostBack(fields, "ctl00$ContentPlaceHolder3$ddlPageViewType");
    }

    /// <summary>Clicks the expand link of the node whose view link shows text (the browser posts the
    /// chosen view with it).</summary>
    private static string Expand(SiteClient site, string text)
    {
        // Group 1 is the node path, digits joined by underscores, taken from the link's
        // __doPostBack call. The rest ties that link to the node's text in the same li, whether
        // the text is a link or plain, and must end at a nested ul or the li's end, so "Sales"
        // does not match "Sales Border".
        Match node = Regex.Match(site.Html, "__doPostBack\\(&#39;" + Regex.Escape(Tree) + "&#39;,&#39;([0-9_]+)&#39;\\)\" title=\"Expand\">\\+</a> (?:(?:(?!</li>).)*?>)?" + Regex.Escape(text) + "(</a>)?(<ul>|</li>)");
        Assert.True(node.Success, "no expand link for " + text);
        Dictionary<string, string> fields = new Dictionary<string, string>();
        fields["__EVENTARGUMENT"] = node.Groups[1].Value;
        // The browser posts the chosen view with every click, so it is posted here too.
        fields["ctl00$ContentPlaceHolder3$ddlPageViewType"] = "TV";
        return site.PostBack(fields, Tree);
    }

    [Fact]
    public void Tree_ShowsTheRootsAndExpandingANodeLoadsItsChildren()
    {
        SiteClient site = new SiteClient();
        site.SignIn("afadmin", "Admin#Pass1");
        string html = OpenView(site, "mn=121&pgs_id=ps_department", "TV");
        Assert.Contains(">Head Office</a>", html);
        Assert.Contains(">Sales</a>", html);
        Assert.DoesNotContain("Sales Border", html);

        // Expanding Sales loads only its first child; the rest wait behind a More.. node.
        html = Expand(site, "Sales");
        Assert.Contains(">Sales Border</a>", html);
        Assert.DoesNotContain("Sales North", html);

        // Expanding More.. adds the next children in its place, and the earlier child stays.
        html = Expand(site, "More..");
        Assert.Contains(">Sales North</a>", html);
        Assert.Contains(">Sales Border</a>", html);
        Assert.DoesNotContain("More..", html);
    }

    [Fact]
    public void Tree_RootWithAnEmptyParent_KeepsTheOwnerFilter()
    {
        SiteClient site = new SiteClient();
        site.SignIn("clerk", "Clerk#Pass1");
        string html = OpenView(site, "mn=121&pgs_id=ps_department", "TV");
        Assert.Contains(">Head Office</a>", html);
        // clerk sees Head Office but not Archive, so roots with an empty parent still pass through
        // the owner filter.
        Assert.DoesNotContain(">Archive</a>", html);
    }

    [Fact]
    public void Tree_MoreRootsKeepTheRootsWithAnEmptyParent()
    {
        SiteClient site = new SiteClient();
        site.SignIn("afadmin", "Admin#Pass1");
        try
        {
            // eight roots with an empty parent, older than the seeded ones: the last two go to "More.."
            for (int i = 1; i <= 8; i++)
            {
                // The keys end in 1 to 8 after the prefix the finally block deletes by, and
                // modified_at runs from 2020-01-01 to 2020-01-08, which makes Depot 1 the oldest.
                SiteClient.Query("insert into ap_department (af_row_id, dept_name, dept_code, parent_code, modified_at) values ('b7ee0dd00000000" + i
                    + "', @value, 'DEP" + i + "', '', '2020-01-0" + i + " 00:00:00')", "Depot " + i);
            }
            string html = OpenView(site, "mn=121&pgs_id=ps_department", "TV");
            Assert.Contains(">Depot 3</a>", html);
            // Depot 3 shows and Depot 2 doesn't, so newer roots come first and Depots 2 and 1 are
            // left for More...
            Assert.DoesNotContain(">Depot 2</a>", html);

            html = Expand(site, "More..");
            Assert.Contains(">Depot 2</a>", html);
            Assert.Contains(">Depot 1</a>", html);
        }
        finally
        {
            SiteClient.Query("delete from ap_department where af_row_id like @value", "b7ee0dd%");
        }
    }

    [Fact]
    public void Category_ShowsOneGroupPerValueAndThePagingReturnsTheNextItems()
    {
        SiteClient site = new SiteClient();
        site.SignIn("afadmin", "Admin#Pass1");
        string html = OpenView(site, "mn=122&pgs_id=ps_task", "CV");
        foreach (string status in new[] { "Open", "In progress", "Done" })
        {
            // Each status heads exactly one group.
            Assert.Single(Regex.Matches(html, "<B>" + status + "</B>"));
        }
        Assert.Contains("Update price list", html);
        Assert.DoesNotContain("Check invoices", html);

        Match more = Regex.Match(html, "DemandMoreRecord\\(this , 'CVI','CATEGORYOpen_','Open','([^']*)',true\\)");
        // The Open group's More link carries the paging state as four |-separated values, which
        // the test passes back unchanged.
        Assert.Equal("12|12|10|1", more.Groups[1].Value);
        string json = site.Get("CategoryData.aspx?mn=122&pgs_id=ps_task&view=CVI&field=status&value=Open&paging=" + more.Groups[1].Value);
        // JavaScriptSerializer turns objects into Dictionary<string, object> and arrays into
        // object[], hence the casts.
        Dictionary<string, object> data = (Dictionary<string, object>)new JavaScriptSerializer().DeserializeObject(json);
        List<string> tasks = new List<string>();
        foreach (Dictionary<string, object> row in (IEnumerable)data["DATA"])
        {
            // Row values are keyed by column caption.
            tasks.Add(row["Task"] + "/" + row["Assigned to"]);
        }
        Assert.Equal(new[] { "Call supplier/clerk", "Check invoices/afadmin" }, tasks);
        // In the answer, the second value drops from 12 to 2 and the last rises from 1 to 2.
        Assert.Equal("12|2|10|2", ((Dictionary<string, object>)((object[])data["PAGEINFO"])[0])["PAGEDETAILS"]);
    }

    [Fact]
    public void DeleteLinks_PassANameWithQuotesAsOneScriptString()
    {
        SiteClient site = new SiteClient();
        site.SignIn("afadmin", "Admin#Pass1");
        try
        {
            // SQL doubles the single quote, so the stored name is O'Neil "Lab".
            SiteClient.Query("insert into ap_department (af_row_id, dept_name, dept_code) values (@value, 'O''Neil \"Lab\"', 'ONL')", "b7ee0d00000000f2");
            SiteClient.Query("insert into ap_task (af_row_id, task_name, status, modified_at) values (@value, 'Bob''s \"big\" task', 'Open', '2030-01-01 00:00:00')", "b7ee7a00000000f2");
            string tree = WebUtility.HtmlDecode(OpenView(site, "mn=121&pgs_id=ps_department", "TV"));
            // After HTML decoding, the script string must escape both quotes with a backslash,
            // O\'Neil \"Lab\", so the name stays one argument.
            Assert.Contains("&DPK=b7ee0d00000000f2&mn=121&cp=0','O\\'Neil \\\"Lab\\\"');", tree);
            string category = WebUtility.HtmlDecode(OpenView(site, "mn=122&pgs_id=ps_task", "CV"));
            Assert.Contains("DeleteCategoryRow(this,'Bob\\'s \\\"big\\\" task','b7ee7a00000000f2'", category);
        }
        finally
        {
            SiteClient.Query("delete from ap_department where af_row_id = @value", "b7ee0d00000000f2");
            SiteClient.Query("delete from ap_task where af_row_id = @value", "b7ee7a00000000f2");
        }
    }

    [Fact]
    public void EditOverrideRule_SendsOnlyTheMatchingRecordsToNoAccessWhichShowsTheRulesMessage()
    {
        SiteClient site = new SiteClient();
        site.SignIn("afadmin", "Admin#Pass1");
        string html = OpenView(site, "mn=121&pgs_id=ps_department", "TV");
        // Only the department the rule matches links to NoAccess.aspx; the others still open
        // DynamicScreen.aspx.
        Assert.Contains("href='NoAccess.aspx?pgs_id=ps_department&PK=b7ee0000000000a1&mn=121'", html);
        Assert.Single(Regex.Matches(html, "NoAccess.aspx"));
        Assert.Contains("href='DynamicScreen.aspx?pgs_id=ps_department&PK=b7ee0d0000000001&mn=121'", html);
        Assert.Contains(">Production keeps its own records<", site.Get("NoAccess.aspx?pgs_id=ps_department&PK=b7ee0000000000a1&mn=121"));

        html = OpenView(site, "mn=122&pgs_id=ps_task", "CV");
        // The category view writes & as &amp; here, and all ten NoAccess links name the same
        // record.
        Assert.Equal(10, Regex.Matches(html, "NoAccess.aspx\\?pgs_id=ps_task&amp;PK=b7ee0000000000a2&amp;mn=122").Count);
        Assert.Equal(10, Regex.Matches(html, "NoAccess.aspx").Count);
    }
}
