/*
 * Drives the site as a browser would through SiteClient, signed in as afadmin, and checks the
 * results with direct queries through SiteClient.Query. Most tests start from defineObject, which
 * saves an object and two attributes under a fresh random name, so runs do not collide. Forms are
 * either built from scratch with single (one record) and lines (numbered lines of a multi-record
 * page), or scraped from the rendered page with shown and changed in a field or two. PostBack
 * sends them, and Url then tells which page the server moved to.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// From the browser's side, signed in as afadmin, with the designer's page sets of
/// db/seed_designer.sql: objects and their attributes on DynamicScreen.aspx (menu Objects), page
/// sets, members and search columns, menus and menu rights; PageWizard.aspx adds and edits attributes
/// (the Add New and Edit of menu Attributes) and saves a whole set of lines (controls), opened with their keys.
/// </summary>
public class DesignerTests
{
    /// <summary>
    /// Name prefix of every field inside the content placeholder; the row count field that lines
    /// adds sits outside it.
    /// </summary>
    private const string Field = "ctl00$ContentPlaceHolder3$";

    private static SiteClient signIn()
    {
        SiteClient site = new SiteClient();
        site.SignIn("afadmin", "Admin#Pass1");
        return site;
    }

    private static string value(string sql, string param)
    {
        DataTable dta = SiteClient.Query(sql, param);
        return dta.Rows.Count == 0 ? null : dta.Rows[0][0].ToString();
    }

    private static List<string> keys(string sql, string param)
    {
        List<string> list = new List<string>();
        foreach (DataRow row in SiteClient.Query(sql, param).Rows)
        {
            list.Add(row[0].ToString());
        }
        return list;
    }

    private static List<string> columns(string table)
    {
        List<string> list = new List<string>();
        // The where clause matches no row, so only the columns come back, in the table's own
        // order, which the tests compare as ordered lists.
        foreach (DataColumn column in SiteClient.Query("select * from [" + table + "] where 1 = 0 and '' = @value", "").Columns)
        {
            list.Add(column.ColumnName);
        }
        return list;
    }

    // The visible fields as the browser posts them: texts, checked boxes, chosen options (the
    // client adds the hidden ones).
    private static Dictionary<string, string> shown(string html)
    {
        Dictionary<string, string> form = new Dictionary<string, string>();
        // Text inputs always count, with an empty value if none is rendered, and checkboxes count
        // only when checked, posting "on" as a browser does; hidden and other inputs are skipped.
        foreach (Match input in Regex.Matches(html, "<input[^>]*type=\"(text|checkbox)\"[^>]*>"))
        {
            Match name = Regex.Match(input.Value, "name=\"([^\"]*)\"");
            Match text = Regex.Match(input.Value, "value=\"([^\"]*)\"");
            if (input.Groups[1].Value == "text")
            {
                form[WebUtility.HtmlDecode(name.Groups[1].Value)] = WebUtility.HtmlDecode(text.Groups[1].Value);
            }
            else if (input.Value.Contains("checked=\"checked\""))
            {
                form[WebUtility.HtmlDecode(name.Groups[1].Value)] = "on";
            }
        }
        // Singleline lets an option list span lines, and the lazy match stops at each select's own
        // end tag; the pattern expects selected ahead of value in the option tag, and a select
        // with no selected option posts an empty value.
        foreach (Match select in Regex.Matches(html, "<select[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
        {
            Match chosen = Regex.Match(select.Groups[2].Value, "<option selected=\"selected\" value=\"([^\"]*)\"");
            form[WebUtility.HtmlDecode(select.Groups[1].Value)] = WebUtility.HtmlDecode(chosen.Groups[1].Value);
        }
        return form;
    }

    // Lines of a multi-record page: { column, value, column, value, ... } per line, master key typed.
    private static Dictionary<string, string> lines(string page, string masterField, string master, params string[][] values)
    {
        Dictionary<string, string> form = new Dictionary<string, string>();
        // For example, two lines of p_dobj_att with master object_id give
        // ctl00$_sysp_dobj_att_RowCount = 2, ctl00$ContentPlaceHolder3$txt_p_dobj_att_object_id_1
        // = the object name and ctl00$ContentPlaceHolder3$p_dobj_att_attrib_id_1 = label, then the
        // same fields ending in _2.
        form["ctl00$_sys" + page + "_RowCount"] = values.Length.ToString();
        for (int row = 1; row <= values.Length; row++)
        {
            form[Field + "txt_" + page + "_" + masterField + "_" + row] = master;
            // Each array must hold column and value pairs; an odd count reads past its end at i +
            // 1.
            for (int i = 0; i < values[row - 1].Length; i += 2)
            {
                form[Field + page + "_" + values[row - 1][i] + "_" + row] = values[row - 1][i + 1];
            }
        }
        // A btnSave value makes the post act as a click on Save.
        form[Field + "btnSave"] = "Save";
        return form;
    }

    private static Dictionary<string, string> single(string page, params string[] values)
    {
        Dictionary<string, string> form = new Dictionary<string, string>();
        for (int i = 0; i < values.Length; i += 2)
        {
            // Single-record fields carry no line suffix, as in
            // ctl00$ContentPlaceHolder3$p_dobj_object_id.
            form[Field + page + "_" + values[i]] = values[i + 1];
        }
        form[Field + "btnSave"] = "Save";
        return form;
    }

    // Object "gadget..." with a required name and a number, saved on the Objects menu's form.
    private static string defineObject(SiteClient site)
    {
        // Eight hex digits of a GUID make the object name, its ap_ table and its p_ page unique to
        // this run.
        string name = "gadget" + Guid.NewGuid().ToString("N").Substring(0, 8);
        // Each PostBack follows a Get of its page, because the post goes back to the page last
        // loaded.
        site.Get("DynamicScreen.aspx?pgs_id=ps_object&mn=171");
        site.PostBack(single("p_dobj", "object_id", name, "object_table", "ap_" + name), null);
        // The object's row key, passed as MK, opens the attribute lines under that object.
        string key = value("select af_row_id from sy_obj where object_id = @value", name);
        site.Get("DynamicScreen.aspx?pgs_id=ps_dobj_att&mn=171&MK=" + key);
        site.PostBack(lines("p_dobj_att", "object_id", name,
            new[] { "attrib_id", "label", "attrib_name", "Label", "attrib_data_type", "TX", "attrib_size", "40", "attrib_seq", "1", "is_primary", "on" },
            new[] { "attrib_id", "qty", "attrib_name", "Quantity", "attrib_data_type", "NU", "attrib_size", "", "attrib_seq", "2" }), null);
        Assert.Equal("/DisplayGrid.aspx", site.Url.AbsolutePath);
        return name;
    }

    [Fact]
    public void NewObject_GetsItsTableWithTheDefaultColumnsAndAPageThatListsAndSavesRecords()
    {
        SiteClient site = signIn();
        string name = defineObject(site);
        // The table holds the attributes in sequence, then the six default columns; the generated
        // page lists its controls in the same order and is keyed on af_row_id.
        Assert.Equal(new List<string> { "label", "qty", "af_row_id", "owner_id", "created_by", "created_at", "modified_by", "modified_at" }, columns("ap_" + name));
        string page = value("select af_row_id from sy_pg where page_id = @value", "p_" + name);
        Assert.Equal(new List<string> { "label", "qty", "af_row_id", "owner_id", "created_by", "created_at", "modified_by", "modified_at" },
            keys("select control_attrib_id from sy_pg_ctr where page_id = @value order by control_seq", page));
        Assert.Equal("af_row_id", value("select page_key from sy_pg_key where page_id = @value", page));

        // its page set, members and list columns on the designer's form page, then a menu and its right
        site.Get("PageWizard.aspx?pgs_id=ps_pageset&mn=173");
        site.PostBack(single("p_dpgs", "pageset_id", "ps_" + name, "pageset_name", "Gadgets"), null);
        string pageSet = value("select af_row_id from sy_pgs where pageset_id = @value", "ps_" + name);
        site.Get("PageWizard.aspx?pgs_id=ps_pgs_mem&mn=173&MK=" + pageSet);
        site.PostBack(lines("p_pgs_mem", "pageset_id", "ps_" + name,
            new[] { "page_id", "p_" + name, "page_seq", "1", "object_id", name, "page_name", "Gadget" }), null);
        site.Get("PageWizard.aspx?pgs_id=ps_pgs_srh&mn=173&MK=" + pageSet);
        site.PostBack(lines("p_pgs_srh", "pageset_id", "ps_" + name,
            new[] { "page_id", "p_" + name, "search_attrib_id", "label", "search_attrib_name", "Gadget label", "list_flag", "on", "search_seq", "1" },
            new[] { "page_id", "p_" + name, "search_attrib_id", "qty", "search_attrib_name", "How many", "list_flag", "on", "search_seq", "2" }), null);
        // The new menu id is one past the highest positive id; for example, 230 gives "231".
        string menu = (Convert.ToInt32(value("select max(menu_id) from sy_mnu where menu_id > @value", "0")) + 1).ToString();
        site.Get("DynamicScreen.aspx?pgs_id=ps_menu&mn=174");
        site.PostBack(single("p_dmnu", "menu_id", menu, "parent_menu_id", "110", "menu_seq", "20", "menu_name", "Gadget list",
            "pageset_id", "ps_" + name, "pageset_url_type", "1", "menu_click", "1", "is_active", "on"), null);
        site.Get("DynamicScreen.aspx?pgs_id=ps_menu_access&mn=175");
        // e7029dafbe379f85 is the sy_rol row whose role_id DatabaseTests reads as
        // afadmin:accessrights; this grants that role the new menu.
        site.PostBack(single("p_rol_acc", "role_id", "e7029dafbe379f85", "menu_id", menu, "is_accessible", "on"), null);

        // The grid shows the menu's name and "How many", the caption given to qty as a search
        // column.
        string html = site.Get("DisplayGrid.aspx?pgs_id=ps_" + name + "&mn=" + menu);
        Assert.Contains("Gadget list", html);
        Assert.Contains("How many", html);
        site.Get("DynamicScreen.aspx?pgs_id=ps_" + name + "&mn=" + menu);
        site.PostBack(single("p_" + name, "label", "First gadget", "qty", "12"), null);
        Assert.Equal("/DisplayGrid.aspx", site.Url.AbsolutePath);
        Assert.Contains("First gadget", site.Html);
        DataRow row = SiteClient.Query("select * from [ap_" + name + "] where label = @value", "First gadget").Rows[0];
        Assert.Equal(12, Convert.ToInt32(row["qty"]));
        // created_by holds the signed-in user's row key, which DatabaseTests finds as the sy_usr
        // row of afadmin.
        Assert.Equal("e51e0327224a2eb9", row["created_by"]);
    }

    // PageWizard.aspx as the Add New of the list of menu Attributes opens it, its one line filled.
    private static string addOnPageWizard(SiteClient site, string name, string column)
    {
        string html = site.Get("DisplayGrid.aspx?mn=221&pgs_id=ps_dobj_att");
        // The Add New button's target sits inside an encoded attribute, so the tag is decoded
        // before its href='...' is taken and followed.
        string button = WebUtility.HtmlDecode(Regex.Match(html, "<input[^>]*btnAddNewTop[^>]*>").Value);
        site.Get(Regex.Match(button, "href='([^']*)'").Groups[1].Value);
        Assert.Equal("/PageWizard.aspx", site.Url.AbsolutePath);
        // One line with no name; the reply's HTML is returned so that a refused save can be
        // checked for its message.
        return site.PostBack(lines("p_dobj_att", "object_id", name,
            new[] { "attrib_id", column, "attrib_data_type", "TX", "attrib_size", "20", "attrib_seq", "9" }), null);
    }

    [Fact]
    public void AttributeAddedOnThePageWizard_KeepsTheAttributesAndAddsTheColumn()
    {
        SiteClient site = signIn();
        string name = defineObject(site);
        string obj = value("select af_row_id from sy_obj where object_id = @value", name);
        // Keys are ordered by sequence, and the new attribute has seq 9, so it sorts after the two
        // existing ones.
        List<string> before = keys("select af_row_id from sy_obj_att where object_id = @value order by attrib_seq", obj);

        addOnPageWizard(site, name, "colour");
        Assert.Equal("/DisplayGrid.aspx", site.Url.AbsolutePath);

        List<string> after = keys("select af_row_id from sy_obj_att where object_id = @value order by attrib_seq", obj);
        Assert.Equal(before.Count + 1, after.Count);
        // The old rows keep their keys, which shows the save added a row instead of rewriting the
        // whole attribute set.
        Assert.Equal(before, after.GetRange(0, before.Count));
        Assert.Equal("colour", value("select attrib_id from sy_obj_att where af_row_id = @value", after[before.Count]));
        Assert.Contains("colour", columns("ap_" + name));
    }

    [Fact]
    public void AttributeEditedOnThePageWizard_KeepsTheOtherAttributesAndColumns()
    {
        SiteClient site = signIn();
        string name = defineObject(site);
        string obj = value("select af_row_id from sy_obj where object_id = @value", name);
        List<string> before = keys("select af_row_id from sy_obj_att where object_id = @value order by attrib_seq", obj);
        List<string> columnsBefore = columns("ap_" + name);

        // the Edit of column label in the list of menu Attributes, its size changed
        string html = WebUtility.HtmlDecode(site.Get("DisplayGrid.aspx?mn=221&pgs_id=ps_dobj_att"));
        // Follows the Edit link whose PK is the first attribute's key: that of label, seq 1.
        site.Get(Regex.Match(html, "title=\"Edit\"[^>]*\"(PageWizard.aspx[^\"]*PK=" + before[0] + "[^\"]*)\"").Groups[1].Value);
        Dictionary<string, string> form = shown(site.Html);
        Assert.Equal("label", form[Field + "p_dobj_att_attrib_id_1"]);
        // Only the size changes; every other shown field posts back as rendered.
        form[Field + "p_dobj_att_attrib_size_1"] = "60";
        form[Field + "btnSave"] = "Save";
        site.PostBack(form, null);
        Assert.Equal("/DisplayGrid.aspx", site.Url.AbsolutePath);

        Assert.Equal(before, keys("select af_row_id from sy_obj_att where object_id = @value order by attrib_seq", obj));
        Assert.Equal(columnsBefore, columns("ap_" + name));
        // The label column was altered in place to the new size.
        Assert.Equal("nvarchar(60)", value("select type from syscolumns where name = 'label' and id = @value", "ap_" + name));
    }

    [Fact]
    public void AttributeWithoutAColumn_IsRefusedOnThePageWizard()
    {
        SiteClient site = signIn();
        string name = defineObject(site);
        string obj = value("select af_row_id from sy_obj where object_id = @value", name);
        int before = keys("select af_row_id from sy_obj_att where object_id = @value", obj).Count;

        string html = addOnPageWizard(site, name, "");
        // An empty column name keeps the wizard open with the message and changes neither the
        // attribute rows nor the table's columns.
        Assert.Equal("/PageWizard.aspx", site.Url.AbsolutePath);
        Assert.Contains("A column name is required", html);
        Assert.Equal(before, keys("select af_row_id from sy_obj_att where object_id = @value", obj).Count);
        Assert.Equal(before, columns("ap_" + name).Count);
    }

    [Fact]
    public void ControlsSavedOnThePageWizard_ReplaceThePagesControlRows()
    {
        SiteClient site = signIn();
        string name = defineObject(site);
        string page = value("select af_row_id from sy_pg where page_id = @value", "p_" + name);
        List<string> before = keys("select af_row_id from sy_pg_ctr where page_id = @value order by control_seq", page);
        List<string> columnsBefore = keys("select control_attrib_id from sy_pg_ctr where page_id = @value order by control_seq", page);

        // the controls of the page on the designer's form page: line 2 (qty) removed, line 1 renamed
        site.Get("PageWizard.aspx?pgs_id=ps_pg_ctr&mn=172&MK=" + page + "&PK=" + string.Join("~", before));
        Dictionary<string, string> form = shown(site.Html);
        Assert.Equal("qty", form[Field + "p_pg_ctr_control_attrib_id_2"]);
        form[Field + "hih_DelPageId"] = "p_pg_ctr";
        form[Field + "hih_DelRowId"] = "2";
        site.PostBack(form, Field + "btn_p_pg_ctr_Remove_2");
        form = shown(site.Html);
        Assert.Equal("af_row_id", form[Field + "p_pg_ctr_control_attrib_id_2"]);
        form[Field + "p_pg_ctr_control_name_1"] = "Gadget label";
        form[Field + "btnSave"] = "Save";
        site.PostBack(form, null);
        Assert.Equal("/DisplayGrid.aspx", site.Url.AbsolutePath);

        columnsBefore.Remove("qty");
        Assert.Equal(columnsBefore, keys("select control_attrib_id from sy_pg_ctr where page_id = @value order by control_seq", page));
        Assert.Equal("Gadget label", value("select control_name from sy_pg_ctr where af_row_id = @value", before[0]));
    }

    [Fact]
    public void FailedAttributeSave_CreatesNoTableOrPage()
    {
        SiteClient site = signIn();
        string name = "broken" + Guid.NewGuid().ToString("N").Substring(0, 8);
        site.Get("DynamicScreen.aspx?pgs_id=ps_object&mn=171");
        site.PostBack(single("p_dobj", "object_id", name, "object_table", "ap_" + name), null);
        string obj = value("select af_row_id from sy_obj where object_id = @value", name);
        site.Get("DynamicScreen.aspx?pgs_id=ps_dobj_att&mn=171&MK=" + obj);
        // seq "first" is not a number, so the save fails when converting it.
        string html = site.PostBack(lines("p_dobj_att", "object_id", name,
            new[] { "attrib_id", "label", "attrib_data_type", "TX", "attrib_size", "30", "attrib_seq", "first" }), null);

        // The failure keeps the page open with the conversion error and leaves no attribute row,
        // no ap_ table (sysobjects type u lists user tables) and no p_ page.
        Assert.Equal("/DynamicScreen.aspx", site.Url.AbsolutePath);
        Assert.Contains("Failed to convert parameter value", html);
        Assert.Empty(keys("select af_row_id from sy_obj_att where object_id = @value", obj));
        Assert.Null(value("select name from sysobjects where type = 'u' and name = @value", "ap_" + name));
        Assert.Null(value("select af_row_id from sy_pg where page_id = @value", "p_" + name));
    }
}
