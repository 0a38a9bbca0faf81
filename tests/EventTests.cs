/*
 * Exercises the visit form's page events by saving visits as planner and reading back the ap_visit
 * rows carrying planner's user key. signIn first deletes those rows, so each test starts from zero
 * visits and references count from 1. save fills in only the visit name and posts the visitor and
 * reference as the form showed them, leaving the rest to the events. The tests check the computed
 * references, a validation that refuses a third visit, function code with an extra procedure, and
 * a plug-in's insert and delete log lines.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// On the running site: the page events of db/seed_events.sql on the visit form
/// (DynamicScreen.aspx, page set ps_visit) and its list, signed in as "planner" (first name Paul).
/// Each test starts with none of planner's visits.
/// </summary>
public class EventTests
{
    private const string FormUrl = "DynamicScreen.aspx?pgs_id=ps_visit&mn=160";
    private const string ListUrl = "DisplayGrid.aspx?pgs_id=ps_visit&mn=160";
    private const string Prefix = "ctl00$ContentPlaceHolder3$p_visit_";
    /// <summary>
    /// The created_by value of planner's visits, used both for cleanup and in the expected log
    /// lines.
    /// </summary>
    private const string Planner = "f07a000000001201";

    private static SiteClient signIn()
    {
        SiteClient.Query("delete from ap_visit where created_by = @value", Planner);
        SiteClient site = new SiteClient();
        site.SignIn("planner", "Clerk#Pass1");
        return site;
    }

    private static string shown(string html, string field)
    {
        Match input = Regex.Match(html, "<input[^>]*name=\"" + Regex.Escape(field) + "\"[^>]*>");
        // The \s before value keeps attributes that merely end in "value" from matching. A missing
        // input or attribute gives an empty string.
        Match value = Regex.Match(input.Value, "\\svalue=\"([^\"]*)\"");
        return value.Groups[1].Value;
    }

    // Opens the form and saves it as the user fills it in: the visit's name, the rest as shown.
    private static string save(SiteClient site, string name)
    {
        string html = site.Get(FormUrl);
        Dictionary<string, string> form = new Dictionary<string, string>();
        form[Prefix + "visit_name"] = name;
        // Posted as the form showed them, so what the load event filled in reaches the save.
        form[Prefix + "visited_by"] = shown(html, Prefix + "visited_by");
        form[Prefix + "reference"] = shown(html, Prefix + "reference");
        form["ctl00$ContentPlaceHolder3$btnSave"] = "Save";
        return site.PostBack(form, null);
    }

    private static DataTable visits()
    {
        return SiteClient.Query("select * from ap_visit where created_by = @value order by reference", Planner);
    }

    [Fact]
    public void Load_AssignsTheVisitor_SaveComputesTheReference()
    {
        SiteClient site = signIn();
        // The load event fills visited_by with planner's first name.
        Assert.Equal("Paul", shown(site.Get(FormUrl), Prefix + "visited_by"));

        save(site, "Harbor Tools");
        Assert.Equal("/DisplayGrid.aspx", site.Url.AbsolutePath);
        save(site, "Maple Dairy");
        DataTable saved = visits();
        Assert.Equal(2, saved.Rows.Count);
        Assert.Equal("Paul", saved.Rows[0]["visited_by"]);
        // References count planner's visits from 1, and ordering by reference puts the first save
        // first.
        Assert.Equal("VIS-planner-1", saved.Rows[0]["reference"]);
        Assert.Equal("VIS-planner-2", saved.Rows[1]["reference"]);
    }

    [Fact]
    public void FunctionCodeWithASecondProcedure_RunsBothAndTheLastGivesTheReference()
    {
        SiteClient site = signIn();
        // The original code is read before the try, so the finally can always put it back.
        string code = SiteClient.Query("select fn_code from my_function where af_row_id = @value", "e4e0000000000702").Rows[0][0].ToString();
        try
        {
            // Prepends a second function to the stored code. The reference must still come from
            // the original code, which now comes last.
            SiteClient.Query("update my_function set fn_code = @value where af_row_id = 'e4e0000000000702'",
                "Function ev_prefix(prefix)\n    ev_prefix = prefix\nEnd Function\n" + code);
            save(site, "Cedar Mills");
            Assert.Equal("VIS-planner-1", visits().Rows[0]["reference"]);
        }
        finally
        {
            SiteClient.Query("update my_function set fn_code = @value where af_row_id = 'e4e0000000000702'", code);
        }
    }

    [Fact]
    public void ThirdVisit_IsRefusedWithTheValidationsMessage()
    {
        SiteClient site = signIn();
        save(site, "Alder Foods");
        save(site, "Quay Marine");
        string html = save(site, "Birch Textiles");
        // The refused save stays on the form, and apostrophes in the message arrive as &#39;.
        Assert.Equal("/DynamicScreen.aspx", site.Url.AbsolutePath);
        Assert.Contains("The Event &#39;Two visits a user&#39; (ev_visit_quota) with parameter(s) : {!ev_my_visits}, 2 returned False", html);
        // Only the first two saves were stored.
        Assert.Equal(2, visits().Rows.Count);
    }

    [Fact]
    public void PlugIn_RunsAfterInsertAndAfterDelete()
    {
        // the example plug-in (examples/VisitEvents) writes each call to its log
        string log = Path.Combine(SiteClient.RepoRoot, ".data", "VisitEvents.log");
        SiteClient site = signIn();
        save(site, "Zenith Print");
        string key = visits().Rows[0]["af_row_id"].ToString();
        // A log line ends in "\n" and holds the event, the row key, planner's user key and the 160
        // from mn in the URLs.
        Assert.Contains("AFTER_INSERT " + key + " " + Planner + " 160\n", File.ReadAllText(log));

        site.Get(ListUrl);
        // Posting DPK from the list deletes the visit, which must log AFTER_DELETE with the same
        // key.
        site.PostBack(new Dictionary<string, string> { { "DPK", key } }, null);
        Assert.Contains("Deleted Successfully", site.Html);
        Assert.Empty(visits().Rows);
        Assert.Contains("AFTER_DELETE " + key + " " + Planner + " 160\n", File.ReadAllText(log));
    }
}
