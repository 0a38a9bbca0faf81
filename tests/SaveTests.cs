/*
 * Exercises saves and deletes of contacts through SiteClient and checks their effects directly in
 * the database. save posts the contact form, either for a new contact or for an existing key; add
 * wraps save for a save that must succeed and returns the new key; query runs SQL with a single
 * @value parameter. Record limits are checked through the message shown and the row count, the
 * workflow through work items and history rows, and the audit through action rows joined to their
 * key and value rows by audit and rows. Some tests first rewrite shared seed rows or add contacts
 * until a count is reached, so they still hold on whatever earlier runs left in the tables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Xunit;

/// <summary>
/// What a save on DynamicScreen.aspx sets going (db/seed_save.sql): record limits, the workflow's
/// work items and the audit trail of the contact object; deletes from the list page DisplayGrid.aspx.
/// </summary>
public class SaveTests
{
    /// <summary>
    /// Contact form URL; save appends &amp;PK=key to open an existing contact for editing.
    /// </summary>
    private const string FormUrl = "DynamicScreen.aspx?pgs_id=ps_contact&mn=104";
    /// <summary>
    /// Prefix of the contact form's field names; the customer lookup and the Save button are posted
    /// under their own full names.
    /// </summary>
    private const string Prefix = "ctl00$ContentPlaceHolder3$p_contact_";
    /// <summary>
    /// The action_by value the audit is expected to hold for saves made while signed in as planner.
    /// </summary>
    private const string Planner = "f07a000000001201";

    private static SiteClient signIn(string user)
    {
        SiteClient site = new SiteClient();
        // Every user these tests sign in as shares this password.
        site.SignIn(user, "Clerk#Pass1");
        return site;
    }

    private static string unique(string name)
    {
        // The first 8 hex digits of a new GUID, so the name picks out one row among the rows of
        // all runs.
        return name + " " + Guid.NewGuid().ToString("N").Substring(0, 8);
    }

    // Saves the contact form: a new contact when key is null, else the contact with that key.
    private static string save(SiteClient site, string key, string name, string city, string budget)
    {
        // The form is loaded first so the post goes back from it; for an edit, that is the page of
        // the given key.
        site.Get(FormUrl + (key == null ? "" : "&PK=" + key));
        Dictionary<string, string> form = new Dictionary<string, string>();
        form[Prefix + "contact_name"] = name;
        // The first non-empty customer name in sort order fills the customer lookup; an empty
        // customer table makes Rows[0] throw.
        form["ctl00$ContentPlaceHolder3$txt_p_contact_customer_id"] = query("select top 1 customer_name from ap_customer where customer_name <> @value order by customer_name", "").Rows[0][0].ToString();
        form[Prefix + "city"] = city;
        form[Prefix + "budget"] = budget;
        form["ctl00$ContentPlaceHolder3$btnSave"] = "Save";
        // Returns the page the save leads to: the list after a save that succeeds, or the form
        // again with its message after a refusal.
        return site.PostBack(form, null);
    }

    private static string add(SiteClient site, string name, string city, string budget)
    {
        save(site, null, name, city, budget);
        // Landing on the list page counts as a successful save; a refused save stays on
        // DynamicScreen.aspx.
        Assert.Equal("/DisplayGrid.aspx", site.Url.AbsolutePath);
        // The key is looked up by the unique name, and later saves and audit queries use it.
        return SiteClient.Query("select af_row_id from ap_contact where contact_name = @value", name).Rows[0][0].ToString();
    }

    private static DataTable query(string sql, string value)
    {
        return SiteClient.Query(sql, value);
    }

    [Fact]
    public void LimitWithACondition_RefusesTheRecordPastIt_AddedOrChanged()
    {
        SiteClient site = signIn("planner");
        const string count = "select count(*) from ap_contact where city = @value";
        // Adds contacts in Capeville until there are at least 2, the limit, so the next one is the
        // first past it.
        while (Convert.ToInt32(query(count, "Capeville").Rows[0][0]) < 2)
        {
            add(site, unique("Cape"), "Capeville", "100");
        }

        string name = unique("Cape");
        // A refused add stays on the form with the rule's message and writes no row.
        string html = save(site, null, name, "Capeville", "100");
        Assert.Equal("/DynamicScreen.aspx", site.Url.AbsolutePath);
        Assert.Contains("No more than 2 contacts may be kept in Capeville.", html);
        Assert.Empty(query("select * from ap_contact where contact_name = @value", name).Rows);

        // The same name is added elsewhere and then moved to Capeville; the change is refused, the
        // stored city stays Elsewhere and Capeville still holds 2.
        string key = add(site, name, "Elsewhere", "100");
        html = save(site, key, name, "Capeville", "100");
        Assert.Contains("No more than 2 contacts may be kept in Capeville.", html);
        Assert.Equal("Elsewhere", query("select city from ap_contact where af_row_id = @value", key).Rows[0][0]);
        Assert.Equal(2, Convert.ToInt32(query(count, "Capeville").Rows[0][0]));
    }

    [Fact]
    public void LimitForOneUserWithoutACondition_RefusesThatUsersAddAndChange()
    {
        SiteClient planner = signIn("planner");
        string key = add(planner, unique("Kept"), "Elsewhere", "100");
        // Makes sure at least 3 contacts with a non-empty name exist, enough for the trainee's
        // rule to apply.
        while (query("select af_row_id from ap_contact where contact_name <> @value", "").Rows.Count < 3)
        {
            add(planner, unique("Kept"), "Elsewhere", "100");
        }

        SiteClient trainee = signIn("trainee");
        string name = unique("Tried");
        string html = save(trainee, null, name, "Elsewhere", "100");
        Assert.Contains("Trainees may not save contacts once the list holds more than one.", html);
        Assert.Empty(query("select * from ap_contact where contact_name = @value", name).Rows);

        // Editing the planner's contact is refused as well, and its stored name stays as it was.
        html = save(trainee, key, name, "Elsewhere", "100");
        Assert.Contains("Trainees may not save contacts once the list holds more than one.", html);
        Assert.NotEqual(name, query("select contact_name from ap_contact where af_row_id = @value", key).Rows[0][0]);
    }

    [Fact]
    public void Workflow_SavedRecordOverTheTriggerGoesToTheRuleUserAndTheManager()
    {
        // a second trigger, on a field the contact page does not show, is skipped with the "and" before it
        query("update sy_workflow_triggers set and_or = 'and' where af_row_id = @value", "5a7e000000000302");
        // Deleting before inserting the fixed-key trigger means repeated runs leave one such row
        // rather than adding another.
        query("delete from sy_workflow_triggers where af_row_id = @value", "5a7e000000000303");
        query("insert into sy_workflow_triggers (af_row_id, ruleset_id, sequence, field, operator, value) values (@value, '5a7e000000000301', 2, 'rating', '> %C%', '5')", "5a7e000000000303");
        SiteClient site = signIn("planner");
        // A budget of 2500 meets the trigger: two work items follow, ordered by rule id, and the
        // second carries the title Administrator, the status Submitted and its page set, with two
        // history rows.
        string key = add(site, unique("Flow"), "Elsewhere", "2500");

        DataTable items = query("select rule_id, for_user, status, source_title, target_title, pageset_id from sy_workitem_user where key_value = @value order by rule_id", key);
        Assert.Equal(2, items.Rows.Count);
        Assert.Equal("5a7e000000000311", items.Rows[0]["rule_id"]);
        Assert.Equal("c1e5a0b2d3f40e01", items.Rows[0]["for_user"]);
        Assert.Equal("5a7e000000000312", items.Rows[1]["rule_id"]);
        Assert.Equal("e51e0327224a2eb9", items.Rows[1]["for_user"]);
        Assert.Equal("Administrator", items.Rows[1]["target_title"]);
        Assert.Equal("Submitted", items.Rows[1]["status"]);
        Assert.Equal("f07a000000000801", items.Rows[1]["pageset_id"]);
        Assert.Equal(2, query("select * from sy_workflow_history where key_value = @value", key).Rows.Count);

        // A budget of 500 does not meet the trigger, so no work item is made.
        key = add(site, unique("Flow"), "Elsewhere", "500");
        Assert.Empty(query("select * from sy_workitem_user where key_value = @value", key).Rows);
    }

    // The audit rows of one record: its actions, oldest first, with each action's key and value rows.
    private static DataTable audit(string key)
    {
        // Joins each action to its key row for af_row_id holding this record's key; the key row's
        // log_seq is the action's af_row_id, and the action's own log_seq orders them oldest
        // first.
        return query("select a.af_row_id, a.action, a.action_result, a.action_by from sy_audit_actions a, sy_audit_log_key k "
            + "where k.log_seq = a.af_row_id and k.attrib_id = 'af_row_id' and k.key_value = @value order by a.log_seq", key);
    }

    private static Dictionary<string, DataRow> rows(string table, string log)
    {
        // The rows of a key or value table for one log, keyed by attrib_id; if an attribute
        // repeats, the last row read wins.
        Dictionary<string, DataRow> byAttrib = new Dictionary<string, DataRow>();
        foreach (DataRow row in query("select * from " + table + " where log_seq = @value", log).Rows)
        {
            byAttrib[row["attrib_id"].ToString()] = row;
        }
        return byAttrib;
    }

    [Fact]
    public void Audit_AddAndChangeLogTheActionTheKeyAndOldAndNewValues()
    {
        SiteClient site = signIn("planner");
        string name = unique("Audit");
        string key = add(site, name, "Oldtown", "2500");
        // The change renames the contact and alters its city and budget, so the update logs an old
        // and a new value for each.
        save(site, key, name + " renamed", "Newtown", "300");
        Assert.Equal("/DisplayGrid.aspx", site.Url.AbsolutePath);

        DataTable actions = audit(key);
        Assert.Equal(2, actions.Rows.Count);
        Assert.Equal("INSERT", actions.Rows[0]["action"]);
        // For the insert, the city typed on add is in new_value.
        Assert.Equal("Oldtown", rows("sy_audit_log_value", actions.Rows[0]["af_row_id"].ToString())["city"]["new_value"]);
        Assert.Equal("UPDATE", actions.Rows[1]["action"]);
        Assert.Equal("True", actions.Rows[1]["action_result"]);
        Assert.Equal(Planner, actions.Rows[1]["action_by"]);

        string log = actions.Rows[1]["af_row_id"].ToString();
        Dictionary<string, DataRow> keys = rows("sy_audit_log_key", log);
        // The key table's contact_name row keeps the old name as old_value and the new name as
        // key_value.
        Assert.Equal(name, keys["contact_name"]["old_value"]);
        Assert.Equal(name + " renamed", keys["contact_name"]["key_value"]);
        Dictionary<string, DataRow> values = rows("sy_audit_log_value", log);
        Assert.Equal("Oldtown", values["city"]["old_value"]);
        Assert.Equal("Newtown", values["city"]["new_value"]);
        // Budgets are compared as decimals, so the form in which the value is stored does not
        // matter.
        Assert.Equal(2500m, Convert.ToDecimal(values["budget"]["old_value"]));
        Assert.Equal(300m, Convert.ToDecimal(values["budget"]["new_value"]));
    }

    [Fact]
    public void Audit_DeleteFromTheListLogsTheDeletedRowsValues()
    {
        SiteClient site = signIn("planner");
        string name = unique("Gone");
        string key = add(site, name, "Lasttown", "100");
        site.Get("DisplayGrid.aspx?pgs_id=ps_contact&mn=104");
        site.PostBack(new Dictionary<string, string> { { "DPK", key } }, null);
        Assert.Contains("Deleted Successfully", site.Html);
        Assert.Empty(query("select * from ap_contact where af_row_id = @value", key).Rows);

        DataTable actions = audit(key);
        // The last action of the key is taken, since the insert comes earlier in log order.
        Assert.Equal("DELETE", actions.Rows[actions.Rows.Count - 1]["action"]);
        string log = actions.Rows[actions.Rows.Count - 1]["af_row_id"].ToString();
        Assert.Equal(name, rows("sy_audit_log_key", log)["contact_name"]["key_value"]);
        // A delete records the removed row's values in new_value.
        Assert.Equal("Lasttown", rows("sy_audit_log_value", log)["city"]["new_value"]);
    }

    [Fact]
    public void Audit_DeleteOfATwoPageRecordLogsItsFirstPagesValues()
    {
        string risk = Guid.NewGuid().ToString("N").Substring(0, 16), milestone = Guid.NewGuid().ToString("N").Substring(0, 16);
        // Replaces the audit setting for risk with insert and update off, delete on and all values
        // logged; deleting it first keeps one such row across runs.
        query("delete from sy_audit_settings where af_row_id = @value", "5a7e000000000402");
        query("insert into sy_audit_settings (af_row_id, object_id, [INSERT], [UPDATE], [DELETE], log_all_values) values (@value, 'risk', 0, 0, 1, 1)", "5a7e000000000402");
        // The risk and the milestone are inserted directly under one project, each with its own
        // random 16-digit key.
        query("insert into ap_risk (af_row_id, project_id, risk_name, impact, owner_id) values (@value, 'de7a00000000a002', 'Flooded basement', 2, 'e51e0327224a2eb9')", risk);
        query("insert into ap_milestone (af_row_id, project_id, milestone_name, hours, owner_id) values (@value, 'de7a00000000a002', 'Pumps', 5, 'e51e0327224a2eb9')", milestone);
        SiteClient site = new SiteClient();
        site.SignIn("afadmin", "Admin#Pass1");
        site.Get("DynamicScreen.aspx?pgs_id=ps_project&mn=141&PK=de7a00000000a002");
        // DPK joins the two keys with '|' and DeletePageset names the set, so a single delete
        // removes the record from both pages.
        site.PostBack(new Dictionary<string, string> { { "DPK", risk + "|" + milestone }, { "DeletePageset", "ps_project_risk" } }, null);
        Assert.Empty(query("select * from ap_risk where af_row_id = @value", risk).Rows);
        Assert.Empty(query("select * from ap_milestone where af_row_id = @value", milestone).Rows);

        // The delete is audited under the risk key, with risk_name as its key row and impact
        // stored as the text 2.
        DataTable actions = audit(risk);
        Assert.Equal("DELETE", actions.Rows[actions.Rows.Count - 1]["action"]);
        string log = actions.Rows[actions.Rows.Count - 1]["af_row_id"].ToString();
        Assert.Equal("Flooded basement", rows("sy_audit_log_key", log)["risk_name"]["key_value"]);
        Assert.Equal("2", rows("sy_audit_log_value", log)["impact"]["new_value"]);
    }
}
