/*
 * Drives the contact form through SiteClient as a signed-in user would, then reads the stored rows
 * straight from the database with SiteClient.Query. Each test gives its contact a random
 * eight-character suffix, so rows from earlier runs don't clash and contact(name) finds only this
 * test's row. fields builds a fully filled-in form that each test alters before posting, and add
 * opens the add page and posts that form. The edit, view and copy pages are the same page set URL
 * with PK, VMODE or CPY added.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Xunit;

/// <summary>
/// From the browser's side: add, edit, view and copy a contact on DynamicScreen.aspx
/// (page set ps_contact of db/seed_form.sql), signed in as "planner", whose time zone is +5.30.
/// </summary>
public class FormTests
{
    private const string FormUrl = "DynamicScreen.aspx?pgs_id=ps_contact&mn=104";
    /// <summary>
    /// Posted control names are this prefix plus the column name, e.g. Prefix + "city"; lookup
    /// fields use a txt_p_contact_ text box name instead.
    /// </summary>
    private const string Prefix = "ctl00$ContentPlaceHolder3$p_contact_";

    private static SiteClient signIn()
    {
        SiteClient site = new SiteClient();
        site.SignIn("planner", "Clerk#Pass1");
        return site;
    }

    private static DataRow customer(int index)
    {
        // Queried afresh on each call; ordering by name makes customer(0) and customer(1) the same
        // two rows every time while the table is unchanged, and Rows[index] throws if there are
        // fewer rows.
        return SiteClient.Query("select af_row_id, customer_name from ap_customer where customer_name <> @value order by customer_name", "").Rows[index];
    }

    private static DataTable contact(string name)
    {
        // Returns every matching row, not just one, so tests can check that a duplicate or a copy
        // left a single row of that name.
        return SiteClient.Query("select * from ap_contact where contact_name = @value", name);
    }

    // The form's fields as a user fills them in; each test changes what it needs.
    private static Dictionary<string, string> fields(string name)
    {
        Dictionary<string, string> form = new Dictionary<string, string>();
        form[Prefix + "contact_name"] = name;
        // A lookup field is posted through its txt_ text box with the shown text, here a
        // customer's name; the Add test expects customer_id to be stored as that customer's
        // af_row_id.
        form["ctl00$ContentPlaceHolder3$txt_p_contact_customer_id"] = customer(0)["customer_name"].ToString();
        form[Prefix + "email"] = "anna@example.com";
        form[Prefix + "phone"] = "555-123-4567";
        form[Prefix + "city"] = "Springfield";
        // A checked box posts "on", which the Add test expects stored as true.
        form[Prefix + "active"] = "on";
        form[Prefix + "time_zone"] = "IST";
        form[Prefix + "start_date"] = "03/15/2024";
        // Dates are MM/dd/yyyy; meeting_at also carries a time, which is stored shifted by the
        // user's time zone.
        form[Prefix + "meeting_at"] = "03/15/2024 10:30 AM";
        form[Prefix + "budget"] = "750.5";
        // referred_by is posted as the key itself, unlike customer_id, and must come back
        // unchanged.
        form[Prefix + "referred_by"] = customer(1)["af_row_id"].ToString();
        form[Prefix + "pin"] = "s3cret";
        form[Prefix + "remarks"] = "first meeting";
        form["ctl00$ContentPlaceHolder3$txt_p_contact_owner_id"] = "planner";
        // Posting the button's name and value makes the page run its Save handler.
        form["ctl00$ContentPlaceHolder3$btnSave"] = "Save";
        return form;
    }

    private static string add(SiteClient site, Dictionary<string, string> form)
    {
        // The page is fetched first because PostBack sends the form from the page the client has
        // open; without it the fields would go to whatever page was open before.
        site.Get(FormUrl);
        return site.PostBack(form, null);
    }

    [Fact]
    public void Add_StoresEachControlTypeAsTheCodeConvertsIt()
    {
        SiteClient site = signIn();
        // Before anything is typed, the add page shows the field defaults: Springfield in city and
        // the user's name in the owner text area.
        string html = site.Get(FormUrl);
        Assert.Contains("Contact - Add", html);
        Assert.Contains("value=\"Springfield\"", html);
        Assert.Matches(">\\s*planner</textarea>", html);

        string name = "Anna " + Guid.NewGuid().ToString("N").Substring(0, 8);
        object last = SiteClient.Query("select max(contact_no) from ap_contact where contact_name <> @value", "").Rows[0][0];
        // contact_no is expected to be one more than the highest so far, and 1 in an empty table;
        // e.g. a highest of 41 gives 42.
        int next = (last == DBNull.Value ? 0 : Convert.ToInt32(last)) + 1;
        site.PostBack(fields(name), null);
        // A successful save ends on the grid page, while a refused one stays on
        // DynamicScreen.aspx, as the validation tests check.
        Assert.Equal("/DisplayGrid.aspx", site.Url.AbsolutePath);

        DataRow row = contact(name).Rows[0];
        Assert.Equal(next, Convert.ToInt32(row["contact_no"]));
        Assert.Equal(customer(0)["af_row_id"], row["customer_id"]);
        Assert.Equal(customer(1)["af_row_id"], row["referred_by"]);
        Assert.Equal("555-123-4567", row["phone"]);
        Assert.True((bool)row["active"]);
        Assert.Equal("IST", row["time_zone"]);
        Assert.Equal(new DateTime(2024, 3, 15), (DateTime)row["start_date"]);
        // planner's time zone is +5.30, so 10:30 AM typed is stored 5 hours 30 minutes earlier, at
        // 05:00; start_date has no time and keeps the typed day.
        Assert.Equal(new DateTime(2024, 3, 15, 5, 0, 0), (DateTime)row["meeting_at"]);
        Assert.Equal(750.5m, Convert.ToDecimal(row["budget"]));
        // The pin is stored encrypted: the column differs from the typed text, but
        // security.decrypt gives it back.
        Assert.NotEqual("s3cret", row["pin"]);
        Assert.Equal("s3cret", security.decrypt(row["pin"].ToString()));
        // The owner typed as planner and the row's creator come back as the same key.
        Assert.Equal("f07a000000001201", row["owner_id"]);
        Assert.Equal("f07a000000001201", row["created_by"]);
    }

    [Fact]
    public void Edit_ChangesTheRecord_ViewShowsItReadOnly_CopyMakesASecondOne()
    {
        SiteClient site = signIn();
        string name = "Bert " + Guid.NewGuid().ToString("N").Substring(0, 8);
        add(site, fields(name));
        DataRow row = contact(name).Rows[0];
        string key = row["af_row_id"].ToString();

        // Adding &PK= with the row key to the form URL opens that record for editing.
        string html = site.Get(FormUrl + "&PK=" + key);
        Assert.Contains("Contact - Edit", html);
        // The edit page turns the stored 05:00 back into the user's 10:30 AM.
        Assert.Contains("value=\"03/15/2024 10:30 AM\"", html);
        Assert.Contains("Created By:", html);
        Dictionary<string, string> form = fields(name);
        // The group separator is accepted, so 1,820.00 is stored as 1820.
        form[Prefix + "budget"] = "1,820.00";
        form[Prefix + "meeting_at"] = "03/16/2024 09:00 AM";
        site.PostBack(form, null);
        Assert.Equal("/DisplayGrid.aspx", site.Url.AbsolutePath);
        DataRow changed = contact(name).Rows[0];
        // Editing keeps both the row key and contact_no.
        Assert.Equal(key, changed["af_row_id"]);
        Assert.Equal(row["contact_no"], changed["contact_no"]);
        Assert.Equal(1820m, Convert.ToDecimal(changed["budget"]));
        // 09:00 AM on the 16th minus 5.30 gives 03:30 on the same day.
        Assert.Equal(new DateTime(2024, 3, 16, 3, 30, 0), (DateTime)changed["meeting_at"]);

        // VMODE=1 opens the same record read-only, with inputs disabled and no Save button.
        html = site.Get(FormUrl + "&PK=" + key + "&VMODE=1");
        Assert.Contains("Contact - View", html);
        Assert.Matches("name=\"" + Prefix.Replace("$", "\\$") + "contact_name\"[^>]*disabled=\"disabled\"", html);
        Assert.DoesNotContain("btnSave", html);

        // CPY=0 opens the record as a new one. Posting it under another name adds a row with its
        // own key and contact_no, and the source stays the only row of its name.
        site.Get(FormUrl + "&PK=" + key + "&CPY=0");
        Assert.Contains("Contact - Copy", site.Html);
        site.PostBack(fields(name + " copy"), null);
        DataRow copy = contact(name + " copy").Rows[0];
        Assert.NotEqual(key, copy["af_row_id"]);
        Assert.NotEqual(row["contact_no"], copy["contact_no"]);
        Assert.Single(contact(name).Rows);
    }

    [Fact]
    public void PrintPage_ShowsTheRecordReadOnly_WithoutSave()
    {
        SiteClient site = signIn();
        string name = "Carl " + Guid.NewGuid().ToString("N").Substring(0, 8);
        add(site, fields(name));
        string key = contact(name).Rows[0]["af_row_id"].ToString();

        // On Print.aspx the field names are plain p_contact_ names without the ctl00 prefix, and
        // the page has no printer-friendly link of its own.
        string html = site.Get("Print.aspx?pgs_id=ps_contact&PK=" + key + "&mn=104");
        Assert.Contains("Contact - View", html);
        Assert.Matches("value=\"" + name + "\"[^>]*name=\"p_contact_contact_name\"[^>]*disabled=\"disabled\"", html);
        Assert.Contains("value=\"Springfield\"", html);
        Assert.DoesNotContain("btnSave", html);
        Assert.DoesNotContain("Printer friendly page", html);
    }

    [Fact]
    public void EmptyRequiredField_IsRefusedWithTheValidatorMessage()
    {
        SiteClient site = signIn();
        // Every contact is counted before and after, so any row the refused post added would show.
        int count = SiteClient.Query("select * from ap_contact where contact_name <> @value", "").Rows.Count;
        string html = add(site, fields(""));
        Assert.Equal("/DynamicScreen.aspx", site.Url.AbsolutePath);
        Assert.Contains("This is a required field.", html);
        Assert.Equal(count, SiteClient.Query("select * from ap_contact where contact_name <> @value", "").Rows.Count);
    }

    [Fact]
    public void DuplicatePrimaryValue_IsRefusedWithTheCodesMessage()
    {
        SiteClient site = signIn();
        string name = "Cleo " + Guid.NewGuid().ToString("N").Substring(0, 8);
        add(site, fields(name));
        // The second post repeats customer_id as well, since fields always takes customer(0), so
        // both columns named in the message match the first row.
        string html = add(site, fields(name));
        Assert.Equal("/DynamicScreen.aspx", site.Url.AbsolutePath);
        Assert.Contains("Data entered already exists in contact_name,customer_id", html);
        Assert.Single(contact(name).Rows);
    }

    [Fact]
    public void BlankBudget_IsSavedEmptyOnAddAndEdit()
    {
        SiteClient site = signIn();
        string name = "Dora " + Guid.NewGuid().ToString("N").Substring(0, 8);
        Dictionary<string, string> form = fields(name);
        // An empty budget must be stored as NULL, not as 0.
        form[Prefix + "budget"] = "";
        add(site, form);
        DataRow row = contact(name).Rows[0];
        Assert.Equal(DBNull.Value, row["budget"]);

        // The same form, now with a new city, goes to the edit page; budget must stay NULL through
        // the update.
        site.Get(FormUrl + "&PK=" + row["af_row_id"]);
        form[Prefix + "city"] = "Shelbyville";
        site.PostBack(form, null);
        Assert.Equal("Shelbyville", contact(name).Rows[0]["city"]);
        Assert.Equal(DBNull.Value, contact(name).Rows[0]["budget"]);
    }

    // A lookup whose bind joins two tables (bind_table "a,b") lists its rows
    [Fact]
    public void LookupOfABindOnTwoTables_ListsItsRows()
    {
        // A random 16-character key lets the finally block delete exactly this bind row.
        string key = Guid.NewGuid().ToString("N").Substring(0, 16);
        // bind_table names two tables; the lookup must still list the sy_timezone rows, IST among
        // them.
        SiteClient.Query("insert into sy_bnd (af_row_id, bind_id, bind_text, bind_value, bind_table, include_empty_value, is_security_applied) "
            + "values (@value, 97001, 'timezone_id', 'sy_timezone.af_row_id', 'sy_timezone,sy_currency', 1, 0)", key);
        try
        {
            string html = signIn().Get("Lookup.aspx?bind=97001&hf=h&tb=t");
            Assert.Contains("<td>IST</td>", html);
        }
        finally
        {
            SiteClient.Query("delete from sy_bnd where af_row_id = @value", key);
        }
    }

    // A multi-record page (db/seed_detail.sql) keeps created_at in a hidden field per line
    [Fact]
    public void EditOnAMultiRecordPage_KeepsCreatedAt()
    {
        SiteClient site = signIn();
        string name = "Kept " + Guid.NewGuid().ToString("N").Substring(0, 8);
        Dictionary<string, string> form = new Dictionary<string, string>();
        // Fields on a multi-record page end in the line number, _1 for the first line; the project
        // lookup is posted by its text.
        form["ctl00$ContentPlaceHolder3$txt_p_milestone_project_id_1"] = "City Library";
        form["ctl00$ContentPlaceHolder3$p_milestone_milestone_name_1"] = name;
        form["ctl00$ContentPlaceHolder3$btnSave"] = "Save";
        // Opened without PK the page adds a line; opened again with PK, the same form edits that
        // line.
        site.Get("DynamicScreen.aspx?pgs_id=ps_milestone&mn=141&MK=de7a00000000a002");
        site.PostBack(form, null);
        DataRow row = SiteClient.Query("select af_row_id, created_at from ap_milestone where milestone_name = @value", name).Rows[0];

        site.Get("DynamicScreen.aspx?pgs_id=ps_milestone&mn=141&MK=de7a00000000a002&PK=" + row["af_row_id"]);
        site.PostBack(form, null);
        // created_at after the edit must equal the value written by the add.
        Assert.Equal(row["created_at"], SiteClient.Query("select created_at from ap_milestone where milestone_name = @value", name).Rows[0][0]);
        SiteClient.Query("delete from ap_milestone where milestone_name = @value", name);
    }
}
