/*
 * Drives the project, milestone and note pages of the seeded detail data through SiteClient as a
 * browser would, posting hand-built form dictionaries. Results are read both from the returned
 * HTML and directly from the database. lines builds the numbered milestone fields, value and note
 * read inputs back out of a page, and addNote saves a note and looks up its key by title. Tests
 * that create rows give them a random six-character tag so their own cleanup queries find only
 * them. The markup test deletes its inserted rows in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// From the browser's side (db/seed_detail.sql): the multi-record milestone page,
/// the detail grids and related records on a project's edit page, deleting a project with its
/// details, and viewAllNotes.aspx. Signed in as "planner" (administrator role) unless said.
/// </summary>
public class DetailTests
{
    /// <summary>
    /// Keys of the two seeded projects, posted on forms as "Harbor Bridge" and "City Library".
    /// </summary>
    private const string Harbor = "de7a00000000a001";
    private const string Library = "de7a00000000a002";
    /// <summary>
    /// Posted-name prefix of the controls in the content area; rendered IDs use "_" instead of "$".
    /// </summary>
    private const string Field = "ctl00$ContentPlaceHolder3$";
    private const string MilestoneUrl = "DynamicScreen.aspx?pgs_id=ps_milestone&mn=141";
    private const string ProjectUrl = "DynamicScreen.aspx?pgs_id=ps_project&mn=141";

    /// <summary>
    /// All users signed in here share one password, so only the user name varies.
    /// </summary>
    private static SiteClient signIn(string user)
    {
        SiteClient site = new SiteClient();
        site.SignIn(user, "Clerk#Pass1");
        return site;
    }

    // Posted fields of the milestone lines as a browser sends them, then the given fields.
    private static Dictionary<string, string> lines(string project, string[] names, params string[] pairs)
    {
        Dictionary<string, string> form = new Dictionary<string, string>();
        for (int i = 0; i < names.Length; i++)
        {
            form[Field + "txt_p_milestone_project_id_" + (i + 1)] = project;
            form[Field + "p_milestone_milestone_name_" + (i + 1)] = names[i];
            form[Field + "p_milestone_hours_" + (i + 1)] = ((i + 1) * 11).ToString();
        }
        // pairs alternate name and value and must have an even count. Because they are written
        // after the line fields, a pair can override one, as "p_milestone_hours_1" set to "70"
        // does.
        for (int i = 0; i < pairs.Length; i += 2)
        {
            form[pairs[i]] = pairs[i + 1];
        }
        return form;
    }

    private static DataTable milestones(string project)
    {
        // Only the row count of this result is used by the tests.
        return SiteClient.Query("select * from ap_milestone where project_id = @value order by milestone_name", project);
    }

    private static string value(string html, string name)
    {
        // Returns null when no input carries the name, which tests use to prove a line is gone.
        // Returns an empty string when the input has no value attribute.
        Match input = Regex.Match(html, "<input[^>]*name=\"" + Regex.Escape(name) + "\"[^>]*>");
        return input.Success ? Regex.Match(input.Value, "value=\"([^\"]*)\"").Groups[1].Value : null;
    }

    // The note form's fields as a browser posts them, then Save; text null keeps the text area's text
    // (the browser drops the line break right after <textarea>, and keeps all else).
    private static Dictionary<string, string> note(string html, string title, string text)
    {
        // An optional line break after the opening tag is skipped, matching what the browser
        // drops. [^<]* takes the rest of the text as shown, before decoding.
        Match area = Regex.Match(html, "<textarea[^>]*name=\"" + Regex.Escape(Field + "p_notes_notes") + "\"[^>]*>\r?\n?([^<]*)</textarea>");
        // The date is posted back as the form showed it. btnSave, posted as a plain field, makes
        // the post a Save without naming a button to PostBack.
        return new Dictionary<string, string> { { Field + "p_notes_title", title }, { Field + "p_notes_notes_date", value(html, Field + "p_notes_notes_date") },
            { Field + "p_notes_notes", text ?? WebUtility.HtmlDecode(area.Groups[1].Value) }, { Field + "btnSave", "Save" } };
    }

    private static string addNote(SiteClient site, string title, string text)
    {
        // Opens the note form under City Library and saves it, then finds the note by its title.
        // Titles passed in must therefore be unique, so callers add a random tag.
        site.PostBack(note(site.Get("DynamicScreen.aspx?pgs_id=ps_notes&mn=141&MK=" + Library), title, text), null);
        return SiteClient.Query("select af_row_id from sy_notes where title = @value", title).Rows[0][0].ToString();
    }

    [Fact]
    public void MultiRecordPage_AddsLines_RemovesOne_SavesTheOthers()
    {
        SiteClient site = signIn("planner");
        // Six hex characters from a new Guid keep these names apart from other runs and let the
        // cleanup match "% " plus the tag.
        string tag = Guid.NewGuid().ToString("N").Substring(0, 6);
        string[] names = { "One " + tag, "Two " + tag, "Three " + tag };
        site.Get(MilestoneUrl + "&MK=" + Harbor);
        // A new multi-record page starts with one line.
        Assert.Equal("1", value(site.Html, "ctl00$_sysp_milestone_RowCount"));

        // Add twice: AddRow raises the line count, the page draws the lines posted so far.
        site.PostBack(lines("Harbor Bridge", new[] { names[0] }, "ctl00$_sysp_milestone_RowCount", "2"), Field + "btn_p_milestone_Add_1");
        site.PostBack(lines("Harbor Bridge", new[] { names[0], "" }, "ctl00$_sysp_milestone_RowCount", "3"), Field + "btn_p_milestone_Add_1");
        Assert.Equal(names[0], value(site.Html, Field + "p_milestone_milestone_name_1"));
        Assert.NotNull(value(site.Html, Field + "p_milestone_milestone_name_3"));

        // Remove line 2: line 3 moves up, two lines are left.
        string html = site.PostBack(lines("Harbor Bridge", names, Field + "hih_DelPageId", "p_milestone", Field + "hih_DelRowId", "2"), Field + "btn_p_milestone_Remove_2");
        Assert.Equal("2", value(html, "ctl00$_sysp_milestone_RowCount"));
        Assert.Equal(names[2], value(html, Field + "p_milestone_milestone_name_2"));
        Assert.Null(value(html, Field + "p_milestone_milestone_name_3"));

        // Saving posts the two remaining lines, with hours 11 and 22, and the site then moves on
        // to the list page.
        site.PostBack(lines("Harbor Bridge", new[] { names[0], names[2] }, Field + "btnSave", "Save"), null);
        Assert.Equal("/DisplayGrid.aspx", site.Url.AbsolutePath);
        DataTable stored = SiteClient.Query("select * from ap_milestone where milestone_name like @value order by hours", "% " + tag);
        Assert.Equal(2, stored.Rows.Count);
        Assert.Equal(names[0], stored.Rows[0]["milestone_name"]);
        Assert.Equal(names[2], stored.Rows[1]["milestone_name"]);
        // The posted project text is the name, yet the stored project_id is Harbor's key.
        Assert.Equal(Harbor, stored.Rows[1]["project_id"]);
        Assert.Equal(22, Convert.ToInt32(stored.Rows[1]["hours"]));
        SiteClient.Query("delete from ap_milestone where milestone_name like @value", "% " + tag);
    }

    [Fact]
    public void MultiRecordPage_EditedLineReplacesItsRow()
    {
        SiteClient site = signIn("planner");
        string name = "Edit " + Guid.NewGuid().ToString("N").Substring(0, 6);
        site.Get(MilestoneUrl + "&MK=" + Library);
        // Saving under City Library creates one row, whose key is read back for the edit URL.
        site.PostBack(lines("City Library", new[] { name }, Field + "btnSave", "Save"), null);
        string key = SiteClient.Query("select af_row_id from ap_milestone where milestone_name = @value", name).Rows[0][0].ToString();

        // Adding PK to the URL opens that row for editing instead of a blank line.
        site.Get(MilestoneUrl + "&PK=" + key + "&MK=" + Library);
        Assert.Contains("Milestone - Edit", site.Html);
        site.PostBack(lines("City Library", new[] { name }, Field + "p_milestone_hours_1", "70", Field + "btnSave", "Save"), null);
        DataTable stored = SiteClient.Query("select * from ap_milestone where milestone_name = @value", name);
        // A single row with the same key and the new hours shows the save updated the row rather
        // than adding another.
        Assert.Single(stored.Rows);
        Assert.Equal(key, stored.Rows[0]["af_row_id"]);
        Assert.Equal(70, Convert.ToInt32(stored.Rows[0]["hours"]));
        SiteClient.Query("delete from ap_milestone where milestone_name = @value", name);
    }

    // db/seed_multipage.sql: the two pages of a page set (a risk, then milestone lines) drawn on one
    // form, each saving and loading its own row
    [Fact]
    public void PageSetOfTwoPages_AddsAndEditsARowOfEachPage()
    {
        SiteClient site = signIn("planner");
        string name = "Pair " + Guid.NewGuid().ToString("N").Substring(0, 6);
        site.Get("DynamicScreen.aspx?pgs_id=ps_project_risk&mn=141&MK=" + Library);
        // One post carries the risk page's fields and the milestone lines together, and a single
        // Save stores a row for each page.
        site.PostBack(lines("City Library", new[] { name }, Field + "txt_p_risk_project_id", "City Library", Field + "p_risk_risk_name", name, Field + "btnSave", "Save"), null);
        // The page set's key is the risk key and the milestone key joined by "|", in page order.
        string key = SiteClient.Query("select af_row_id from ap_risk where risk_name = @value", name).Rows[0][0] + "|"
            + SiteClient.Query("select af_row_id from ap_milestone where milestone_name = @value", name).Rows[0][0];

        site.Get("DynamicScreen.aspx?pgs_id=ps_project_risk&mn=141&MK=" + Library + "&PK=" + key);
        Assert.Equal(name, value(site.Html, Field + "p_risk_risk_name"));
        Assert.Equal("11", value(site.Html, Field + "p_milestone_hours_1"));
        site.PostBack(lines("City Library", new[] { name }, Field + "txt_p_risk_project_id", "City Library", Field + "p_risk_risk_name", name,
            Field + "p_risk_impact", "4", Field + "p_milestone_hours_1", "70", Field + "btnSave", "Save"), null);
        // Changing impact to 4 and hours to 70 in one save must update both rows.
        Assert.Equal(4, Convert.ToInt32(SiteClient.Query("select impact from ap_risk where risk_name = @value", name).Rows[0][0]));
        Assert.Equal(70, Convert.ToInt32(SiteClient.Query("select hours from ap_milestone where milestone_name = @value", name).Rows[0][0]));
        SiteClient.Query("delete from ap_milestone where milestone_name = @value", name);
        SiteClient.Query("delete from ap_risk where risk_name = @value", name);
    }

    [Fact]
    public void EditPage_ListsOnlyTheProjectsMilestonesAndNotes_AddNewCarriesTheMasterKey()
    {
        // On Harbor's edit page its milestones Survey and Lighting and its note Kick-off are
        // listed, and Design and Shelving are not.
        string html = signIn("planner").Get(ProjectUrl + "&PK=" + Harbor);
        Assert.Contains("Project - Edit", html);
        Assert.Contains(">Survey<", html);
        Assert.Contains(">Lighting<", html);
        Assert.Contains(">Kick-off<", html);
        Assert.DoesNotContain(">Design<", html);
        Assert.DoesNotContain(">Shelving<", html);
        // The add links of the milestone grid and of the notes list both carry Harbor's key.
        Assert.Contains("DynamicScreen.aspx?pgs_id=ps_milestone&amp;mn=141&amp;MK=" + Harbor, html);
        Assert.Contains("viewAllNotes.aspx?PK=" + Harbor + "&amp;mn=141", html);
    }

    // A child grid's Edit holds one onclick, with the cross-page post to the line's form.
    [Fact]
    public void EditPage_ChildGridEditOpensTheMilestonesForm()
    {
        SiteClient site = signIn("planner");
        string html = site.Get(ProjectUrl + "&PK=" + Harbor);
        // Finds the image button whose markup names the seeded milestone row's key, decoded so its
        // attribute values read with plain quotes.
        string edit = WebUtility.HtmlDecode(Regex.Match(html, "<input type=\"image\"[^>]*title=\"Edit\"[^>]*PK=de7a00000000b001&amp;[^>]*>").Value);
        // Exactly one onclick attribute must be present on the button.
        Assert.Single(Regex.Matches(edit, "\\sonclick=", RegexOptions.IgnoreCase));
        // The third quoted argument of WebForm_DoPostback is the address of the milestone form,
        // requested directly here.
        site.Get(Regex.Match(edit, "WebForm_DoPostback\\(\"[^\"]*\",\"\",\"([^\"]+)\"").Groups[1].Value);
        Assert.Contains("Milestone - Edit", site.Html);
        Assert.Equal("Survey", value(site.Html, Field + "p_milestone_milestone_name_1"));
    }

    [Fact]
    public void EditPage_ShowsAClerkOnlyTheMilestonesTheClerkOwns()
    {
        // The same page is opened as the clerk: Lighting stays and Survey disappears.
        string html = signIn("clerk").Get(ProjectUrl + "&PK=" + Harbor);
        Assert.Contains(">Lighting<", html);
        Assert.DoesNotContain(">Survey<", html);
    }

    [Fact]
    public void EditPage_RelatedRecordsShowTheQueryRowsOfTheRecord()
    {
        SiteClient site = signIn("planner");
        string html = site.Get(ProjectUrl + "&PK=" + Harbor);
        // The related-records block, titled by its query, lists the record's milestones of at
        // least 40 hours. Each cell is padded with &nbsp;, and the Deck row shows name, hours 80
        // and owner planner in adjacent cells.
        Assert.Contains("Milestones of 40 hours or more", html);
        Assert.Matches("&nbsp;Deck&nbsp;</span></td><td[^>]*><span>&nbsp;80&nbsp;</span></td><td[^>]*><span>&nbsp;planner&nbsp;", html);
        Assert.Contains("&nbsp;Foundations&nbsp;", html);
        Assert.DoesNotContain("&nbsp;Fit-out&nbsp;", html);

        // Fit-out belongs to City Library, so it appears only in that record's block.
        html = site.Get(ProjectUrl + "&PK=" + Library);
        Assert.Contains("&nbsp;Fit-out&nbsp;", html);
        Assert.DoesNotContain("&nbsp;Deck&nbsp;", html);

        // A value holding markup is shown as the text it is
        string key = Guid.NewGuid().ToString("N").Substring(0, 16);
        try
        {
            SiteClient.Query("insert into ap_project (af_row_id, project_name, budget) values (@value, 'Markup', 1)", key);
            // The same key serves as the milestone's own key and as its project_id. 50 hours
            // passes the 40-hour threshold, so the row shows in the block.
            SiteClient.Query("insert into ap_milestone (af_row_id, project_id, milestone_name, hours) values (@value, @value, 'Roof <b>and</b> walls', 50)", key);
            // The name must appear HTML-encoded, so its tags show as text.
            Assert.Contains("&nbsp;Roof &lt;b&gt;and&lt;/b&gt; walls&nbsp;", site.Get(ProjectUrl + "&PK=" + key));
        }
        finally
        {
            // The milestone is deleted before its project.
            SiteClient.Query("delete from ap_milestone where project_id = @value", key);
            SiteClient.Query("delete from ap_project where af_row_id = @value", key);
        }
    }

    [Fact]
    public void DeletingAProject_DeletesItsMilestonesAndNotes()
    {
        SiteClient site = signIn("planner");
        string name = "Gone " + Guid.NewGuid().ToString("N").Substring(0, 6);
        site.Get(ProjectUrl);
        // A new project is created from a blank form, and its key is then read back by name.
        site.PostBack(new Dictionary<string, string> { { Field + "p_project_project_name", name }, { Field + "p_project_budget", "5" }, { Field + "btnSave", "Save" } }, null);
        string key = SiteClient.Query("select af_row_id from ap_project where project_name = @value", name).Rows[0][0].ToString();
        site.Get(MilestoneUrl + "&MK=" + key);
        // One milestone and one note are added under the new key, so the delete has detail rows to
        // remove.
        site.PostBack(lines(name, new[] { "Only " + name }, Field + "btnSave", "Save"), null);
        site.Get("DynamicScreen.aspx?pgs_id=ps_notes&mn=141&MK=" + key);
        site.PostBack(new Dictionary<string, string> { { Field + "p_notes_title", "About " + name }, { Field + "p_notes_notes", "text" }, { Field + "btnSave", "Save" } }, null);
        Assert.Single(milestones(key).Rows);
        Assert.Single(SiteClient.Query("select * from sy_notes where related_af_row_id = @value", key).Rows);

        site.Get("DisplayGrid.aspx?mn=141&pgs_id=ps_project");
        // Posting DPK with the key on the list page deletes the project. The queries that follow
        // check that the project, its milestones and its notes are all gone.
        site.PostBack(new Dictionary<string, string> { { "DPK", key } }, null);
        Assert.Empty(SiteClient.Query("select * from ap_project where af_row_id = @value", key).Rows);
        Assert.Empty(milestones(key).Rows);
        Assert.Empty(SiteClient.Query("select * from sy_notes where related_af_row_id = @value", key).Rows);
    }

    [Fact]
    public void EditPage_DetailGridDelete_DeletesTheRow()
    {
        SiteClient site = signIn("planner");
        string name = "Drop " + Guid.NewGuid().ToString("N").Substring(0, 6);
        site.Get(MilestoneUrl + "&MK=" + Library);
        site.PostBack(lines("City Library", new[] { name }, Field + "btnSave", "Save"), null);
        string key = SiteClient.Query("select af_row_id from ap_milestone where milestone_name = @value", name).Rows[0][0].ToString();
        Assert.Contains(">" + name + "<", site.Get(ProjectUrl + "&PK=" + Library));

        // DeleteClick, UpdateMK and UpdateDeletePageset of the row's Delete button
        string html = site.PostBack(new Dictionary<string, string> { { "DPK", key }, { "MK", Library }, { "DeletePageset", "ps_milestone" } }, null);
        Assert.Empty(SiteClient.Query("select * from ap_milestone where af_row_id = @value", key).Rows);
        Assert.DoesNotContain(">" + name + "<", html);
        Assert.Contains(">Design<", html);
    }

    [Fact]
    public void ViewAllNotes_ListsTheRecordsNotesWithEditAndCopy()
    {
        SiteClient site = signIn("planner");
        // Harbor's notes page lists its notes' text and titles with their dates, and not City
        // Library's note.
        string html = site.Get("viewAllNotes.aspx?PK=" + Harbor + "&mn=141");
        Assert.Contains("Crew of six starts on the north bank.", html);
        Assert.Contains("03/12/2024 - Permit", html);
        Assert.DoesNotContain("Oak shelving", html);
        // A note has an Edit link and a Copy link, the latter marked CPY=0, both carrying the
        // record's key as MK.
        Assert.Contains("DynamicScreen.aspx?pgs_id=ps_notes&amp;PK=de7a00000000c001&amp;mn=141&amp;MK=" + Harbor, html);
        Assert.Contains("DynamicScreen.aspx?pgs_id=ps_notes&amp;PK=de7a00000000c001&amp;mn=141&amp;CPY=0&amp;MK=" + Harbor, html);
        // each note's Edit and Copy have their own IDs
        List<string> ids = new List<string>();
        // The id attributes of the Edit and Copy buttons are collected, and a repeated one fails
        // the check.
        foreach (Match id in Regex.Matches(html, "id=\"(ctl00_ContentPlaceHolder3_btn(Edit|Cpy)Top[^\"]*)\""))
        {
            Assert.DoesNotContain(id.Value, ids);
            ids.Add(id.Value);
        }
        // At least four such IDs must be found.
        Assert.True(ids.Count >= 4);

        // The Edit link opens the note with its title, Kick-off.
        html = site.Get("DynamicScreen.aspx?pgs_id=ps_notes&PK=de7a00000000c001&mn=141&MK=" + Harbor);
        Assert.Equal("Kick-off", value(html, Field + "p_notes_title"));
    }

    [Fact]
    public void Note_OpenedAndSavedUnchanged_KeepsItsText()
    {
        SiteClient site = signIn("planner");
        // The text has a carriage-return line break inside, which must survive the round trip
        // through the text area.
        string text = "Crane booked.\r\nSecond crew from May.";
        string key = addNote(site, "Text " + Guid.NewGuid().ToString("N").Substring(0, 6), text);
        site.Get("DynamicScreen.aspx?pgs_id=ps_notes&PK=" + key + "&mn=141&MK=" + Library);
        // Null text posts the text area's content as the browser would, so saving unchanged must
        // store exactly the original string.
        site.PostBack(note(site.Html, value(site.Html, Field + "p_notes_title"), null), null);
        Assert.Equal(text, SiteClient.Query("select notes from sy_notes where af_row_id = @value", key).Rows[0][0]);
    }

    [Fact]
    public void CopiedNote_IsListedAmongItsRecordsNotes()
    {
        SiteClient site = signIn("planner");
        string title = "Copy " + Guid.NewGuid().ToString("N").Substring(0, 6);
        string key = addNote(site, title, "Lift inspected.");
        // CPY=0 opens the note as a copy, and saving it under a new title adds a note to the same
        // record.
        site.Get("DynamicScreen.aspx?pgs_id=ps_notes&PK=" + key + "&mn=141&CPY=0&MK=" + Library);
        site.PostBack(note(site.Html, title + " again", null), null);
        // The copy appears on City Library's notes page.
        Assert.Contains(title + " again", site.Get("viewAllNotes.aspx?PK=" + Library + "&mn=141"));
    }
}
