/*
 * Drives the customer list page through a signed-in SiteClient and checks the names it draws
 * against the seed order. Each test opens a session with Open or OpenInCompany, then posts form
 * fields built by Fields, with MovePage for paging, and reads the visible rows back with Rows. Seq
 * and Range turn seed numbers into names, so the expected rows are written as seed numbers. The
 * session keeps its state between calls: each paging, sort or filter post acts on the page that
 * the previous call left in site.Html.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// On the running site: the customer list of db/seed_grid.sql (34 customers, 10 a page;
/// clerk sees 30 of them) drawn by GridPaging on DisplayGrid.aspx.
/// </summary>
public class GridTests
{
    /// <summary>
    /// Every list test starts from this URL, and the paging, sort and search posts then post back
    /// from the page it returned.
    /// </summary>
    private const string List = "DisplayGrid.aspx?mn=101&pgs_id=ps_customer";
    /// <summary>
    /// Prefix of the server control names inside the content placeholder; a posted field reaches
    /// its control only with it, e.g. Field + "btngo" for the quick search Go button.
    /// </summary>
    private const string Field = "ctl00$ContentPlaceHolder3$";

    // seed order: customer n was modified at minute n, the list shows the latest first
    private static readonly string[] Customers = { "Nordic Timber", "Alder Foods", "Quay Marine", "Birch Textiles",
        "Harbor Tools", "Zenith Print", "Maple Dairy", "Orion Freight", "Cobalt Games", "Fjord Fisheries", "Lumen Lighting",
        "Granite Works", "Pine Bakery", "Delta Optics", "Kestrel Air", "Juniper Books", "Ember Coffee", "Vista Glass",
        "Tundra Outdoor", "Falcon Steel", "Indigo Dyes", "Willow Crafts", "Yarrow Herbs", "Saffron Spices", "Echo Audio",
        "Ridge Cycles", "Umber Pottery", "Hazel Toys", "Basil Kitchen", "Xenon Labs", "Copper Kettle", "North Wind Sails",
        "Garnet Jewels", "Polar Ice" };

    /// <summary>
    /// Maps 1-based seed numbers to names in the order given, so Seq(27, 17, 1) yields seeds 27, 17
    /// and 1 in that order; a number outside 1 to 34 throws IndexOutOfRangeException.
    /// </summary>
    private static string[] Seq(params int[] numbers)
    {
        return numbers.Select(n => Customers[n - 1]).ToArray();
    }

    /// <summary>
    /// Names from seed from down to seed to, newest first as the list shows them; from must be at
    /// least to, or the count is negative and Enumerable.Range throws.
    /// </summary>
    private static string[] Range(int from, int to)
    {
        // Range(34, 25) builds 25..34 and reverses it to 34..25, the ten rows of page one.
        return Enumerable.Range(to, from - to + 1).Reverse().Select(n => Customers[n - 1]).ToArray();
    }

    private static string[] Rows(string html)
    {
        // Every non-greedy match of a blue font element counts as one row, so the assertions hold
        // only while the grid draws each name in that tag and nothing else on the page uses it;
        // HtmlDecode turns entities such as &amp; back into the plain name.
        return Regex.Matches(html, "<font color=\"blue\">(.*?)</font>").Cast<Match>()
            .Select(m => WebUtility.HtmlDecode(m.Groups[1].Value)).ToArray();
    }

    private static SiteClient Open(string user, string password)
    {
        // Leaves site.Html on page one in the default latest-first order.
        SiteClient site = new SiteClient();
        site.SignIn(user, password);
        site.Get(List);
        return site;
    }

    // a company's catalog (db/seed_company.sql): rights apply there, in the master catalog every
    // user has them all (security.allRightsForNGMODEL)
    private static SiteClient OpenInCompany(string company, string user, string password)
    {
        SiteClient site = new SiteClient();
        // The root page is fetched so that PostBack has its login form to post, and the company id
        // posted with it opens the session in that company's catalog.
        site.Get("");
        site.PostBack(Fields("txtCompanyId", company, "txtUserId", user, "txtPassword", password, "btnLogin", "Sign in"), null);
        site.Get(List);
        return site;
    }

    private static Dictionary<string, string> Fields(params string[] pairs)
    {
        Dictionary<string, string> fields = new Dictionary<string, string>();
        // Reads the pairs as name, value, name, value; an odd count throws on pairs[i + 1], and a
        // repeated name keeps its last value.
        for (int i = 0; i < pairs.Length; i += 2)
        {
            fields[pairs[i]] = pairs[i + 1];
        }
        return fields;
    }

    private static string MovePage(SiteClient site, int page)
    {
        // Posts the wanted page in the hidden current-page field, with the .x and .y coordinates
        // by which an image button's click is posted; the assertions show the grid then draws that
        // page, e.g. 2 gives seeds 24 down to 15, rows 11 to 20.
        return site.PostBack(Fields(Field + "hihCurrentPageId", page.ToString(), Field + "btnNext.x", "1", Field + "btnNext.y", "1"), null);
    }

    [Fact]
    public void Paging_ShowsTheRowsOfTheFirstMiddleAndLastPage()
    {
        SiteClient site = Open("afadmin", "Admin#Pass1");
        Assert.Equal(Range(34, 25), Rows(site.Html));
        Assert.Contains("Showing record(s) 1 to 10 of 34", site.Html);

        // Jumping from page 1 to 2 and then from 2 to 4 checks that the wanted page need not
        // follow the current one.
        Assert.Equal(Range(24, 15), Rows(MovePage(site, 2)));
        // Page four is the short last page: 34 − 30 = 4 rows, seeds 4 to 1.
        Assert.Equal(Range(4, 1), Rows(MovePage(site, 4)));
        Assert.Contains("Showing record(s) 31 to 34 of 34", site.Html);
    }

    [Fact]
    public void Paging_MiddlePageOfAnExactMultipleOfThePageSize()
    {
        // clerk sees its own 26 customers and the 4 without owner: 3 full pages
        SiteClient site = Open("clerk", "Clerk#Pass1");
        // 30 rows make exactly three pages of 10, so page three is full rather than short.
        Assert.Contains("of 30", site.Html);
        Assert.Equal(Range(24, 15), Rows(MovePage(site, 2)));
        // Page three ending at seed 5 means the four customers the clerk cannot see are seeds 4 to
        // 1, the oldest.
        Assert.Equal(Range(14, 5), Rows(MovePage(site, 3)));
    }

    [Fact]
    public void Sort_ColumnHeaderSortsAscendingThenDescending()
    {
        SiteClient site = Open("afadmin", "Admin#Pass1");
        // Expected order comes from an ordinal comparison; for these names, each starting with a
        // capital and made of ASCII letters and spaces, that is alphabetical order.
        string[] byName = Customers.OrderBy(n => n, StringComparer.Ordinal).ToArray();

        // Posting the same column to the hidden sort field twice toggles the order: ascending
        // first, with the up arrow image, then descending.
        site.PostBack(Fields("hdnSortData", "[p_customer].[Name]"), null);
        Assert.Equal(byName.Take(10), Rows(site.Html));
        Assert.Contains("Images/sort_up.gif", site.Html);

        site.PostBack(Fields("hdnSortData", "[p_customer].[Name]"), null);
        Assert.Equal(byName.Reverse().Take(10), Rows(site.Html));
    }

    [Fact]
    public void QuickSearch_ValueNarrowsTheRows()
    {
        SiteClient site = Open("afadmin", "Admin#Pass1");
        // Opening the filter panel first is what puts the city options into the page, and the
        // quick search is then posted from that page.
        site.PostBack(Fields(Field + "hffilterclick", "1", Field + "btnfilter", "Filter"), null);
        Assert.Contains("<option value=\"Oslo\">Oslo</option>", site.Html);

        site.PostBack(Fields(Field + "Quick_Search_p_customer_city", "Oslo", Field + "btngo", " Go "), null);
        // 12 customers in Oslo: page one shows ten of them newest first, so the other two are
        // older than seed 6.
        Assert.Contains("of 12", site.Html);
        Assert.Equal(Seq(32, 29, 26, 23, 20, 17, 14, 12, 9, 6), Rows(site.Html));
    }

    [Fact]
    public void ObjectSearch_FindsTheNamesContainingTheText()
    {
        SiteClient site = Open("afadmin", "Admin#Pass1");
        // Matches names that contain the text anywhere; the three names holding "ber" come back
        // newest first.
        site.PostBack(Fields(Field + "txtObjectSearch", "ber", Field + "btnObjectSearch", "Search"), null);
        Assert.Equal(Seq(27, 17, 1), Rows(site.Html));
        Assert.Contains("Search results for <b>\"ber\"</b>", site.Html);
    }

    // a customer added on the form gets its key and owner (the page's system-column controls) and
    // is deleted from the list by that key
    [Fact]
    public void Delete_RemovesTheRecordAddedOnTheForm()
    {
        // A random suffix keeps the name unique, so the database lookups find only this test's row
        // even after earlier runs.
        string name = "Short Lived " + Guid.NewGuid().ToString("N").Substring(0, 8);
        SiteClient site = new SiteClient();
        site.SignIn("afadmin", "Admin#Pass1");
        site.Get("DynamicScreen.aspx?pgs_id=ps_customer&mn=101");
        site.PostBack(Fields(Field + "p_customer_customer_name", name, Field + "p_customer_city", "Oslo", Field + "btnSave", "Save"), null);
        System.Data.DataRow row = SiteClient.Query("select af_row_id, owner_id from ap_customer where customer_name=@value", name).Rows[0];
        Assert.Equal("e51e0327224a2eb9", row["owner_id"]);
        // The key read from the table must appear in the list's delete link, with its quote
        // HTML-encoded as &#39;.
        Assert.Contains("DeleteClick(&#39;" + row["af_row_id"] + "&#39;", site.Get(List));

        // Posting the key in DPK from the list is the delete; the row must then be gone from both
        // the grid and the table.
        site.PostBack(Fields("DPK", row["af_row_id"].ToString()), null);
        Assert.Contains("Deleted Successfully", site.Html);
        Assert.DoesNotContain(name, Rows(site.Html));
        Assert.Empty(SiteClient.Query("select af_row_id from ap_customer where customer_name=@value", name).Rows);
    }

    // db/seed_rowlevel.sql: the clerk's role is limited to the city Oslo in the quick search, the
    // customer's child grid of contacts and the contact form's bound list of customers
    [Fact]
    public void RowLevelRule_LimitsTheClerksQuickSearchChildGridAndBoundList()
    {
        SiteClient clerk = Open("clerk", "Clerk#Pass1");
        // The row-level rule also shapes the filter panel's city options, so Oslo is offered and
        // Bergen is not.
        clerk.PostBack(Fields(Field + "hffilterclick", "1", Field + "btnfilter", "Filter"), null);
        Assert.Contains("<option value=\"Oslo\">Oslo</option>", clerk.Html);
        Assert.DoesNotContain("<option value=\"Bergen\">Bergen</option>", clerk.Html);

        // The customer form opened by key carries its child grid of contacts, where the rule drops
        // the contact outside Oslo.
        string html = clerk.Get("DynamicScreen.aspx?pgs_id=ps_customer&mn=101&PK=a5c0c05700000005");
        Assert.Contains("Olav Strand", html);
        Assert.DoesNotContain("Berit Dahl", html);

        // MK opens the contact form under that customer; its bound customer list keeps one
        // customer and drops the other.
        html = clerk.Get("DynamicScreen.aspx?pgs_id=ps_contact&mn=101&MK=a5c0c05700000005");
        Assert.Contains(">Quay Marine</option>", html);
        Assert.DoesNotContain(">Alder Foods</option>", html);
    }

    [Fact]
    public void Rights_WithoutCreateAndDeleteNoAddButtonAndNoDelete()
    {
        // afadmin still gets the Add button in the company catalog, so its absence for the clerk
        // comes from rights and not from the catalog.
        Assert.Contains("id=\"ctl00_ContentPlaceHolder3_btnAddNew\"", OpenInCompany("acme", "afadmin", "Admin#Pass1").Html);

        SiteClient clerk = OpenInCompany("acme", "clerk", "Clerk#Pass1");
        Assert.Equal(new[] { "Acme Rockets" }, Rows(clerk.Html));
        Assert.DoesNotContain("btnAddNew", clerk.Html);
        Assert.DoesNotContain("DeleteClick(", clerk.Html);

        // A delete posted by hand with DPK still leaves the single row in place.
        clerk.PostBack(Fields("DPK", "cc0000000000a002"), null);
        Assert.Equal(new[] { "Acme Rockets" }, Rows(clerk.Html));
    }

    // db/seed_multipage.sql: a page set of two pages (risks, milestones), both details of a project,
    // is a child grid of the project's edit page
    [Fact]
    public void PageSetOfTwoPages_ChildGridListsTheRecordsRowsOfEachPage()
    {
        SiteClient site = new SiteClient();
        site.SignIn("afadmin", "Admin#Pass1");
        string html = site.Get("DynamicScreen.aspx?pgs_id=ps_project&mn=141&PK=de7a00000000a002");
        // The row link's PK joins the risk and milestone keys with %7c, the URL-encoded '|', and
        // &amp; is the HTML-encoded '&'.
        Assert.Contains("ps_project_risk&amp;PK=7e1100000000a002%7cde7a00000000b004", html);
        Assert.DoesNotContain("Storm season", html);
    }
}
