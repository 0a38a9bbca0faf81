/*
 * Creates invoices through the page as a user would. browse collects the page's fields and inline
 * handlers, runs the site's scripts and the user's steps in a Node.js sandbox, and returns what a
 * browser would post. click sends that through SiteClient.PostSBack, looping while a step triggers
 * a postback. addInvoice builds a three-line invoice that both tests check against the database
 * and the reopened page. Customer names get a random suffix, so each run finds only its own
 * invoice.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using Xunit;

/// <summary>
/// From the browser's side: an invoice with its lines on TransDoc.aspx (page set ps_invoice of
/// db/seed_transdoc.sql, menu 170), signed in as afadmin. What a browser's scripts do on the page
/// (form.js, transdoc.js and the handlers in the page's HTML) runs in Node.js over the page's fields.
/// </summary>
public class TransDocTests
{
    private const string DocUrl = "TransDoc.aspx?pgs_id=ps_invoice&mn=170";
    /// <summary>
    /// Client-id prefix of the controls in the content placeholder: elements are found by these
    /// ids, but posted under names joined with '$'.
    /// </summary>
    private const string Prefix = "ctl00_ContentPlaceHolder3_";
    private const string Lines = Prefix + "p_invline_";
    private const string Header = Prefix + "p_invoice_";

    private static SiteClient signIn()
    {
        SiteClient site = new SiteClient();
        site.SignIn("afadmin", "Admin#Pass1");
        return site;
    }

    private static DataTable lines(string customer)
    {
        // Lines are reached through their invoice's customer name and sorted by item, so the three
        // lines come back as Bolt, Gear, Nut.
        return SiteClient.Query("select l.* from ap_invoice_line l inner join ap_invoice i on i.af_row_id = l.invoice_id where i.customer_name = @value order by l.item", customer);
    }

    // The user's steps (element id, value or null, event to fire) run by the page's scripts, with their
    // timers, up to the first that posts back (__doPostBack, then __EVENTTARGET is among the fields);
    // the steps run are taken off the list. The fields a browser posts afterwards, keyed by name.
    private static Dictionary<string, string> browse(SiteClient site, List<string[]> steps)
    {
        List<Dictionary<string, object>> elements = new List<Dictionary<string, object>>();
        Dictionary<string, string> names = new Dictionary<string, string>();
        // Only input, select, a and span tags followed by whitespace are read, and tags without an
        // id are skipped.
        foreach (Match tag in Regex.Matches(site.Html, "<(input|select|a|span)\\s[^>]*>", RegexOptions.IgnoreCase))
        {
            string id = attribute(tag.Value, "id");
            if (id == null)
            {
                continue;
            }
            Dictionary<string, object> element = new Dictionary<string, object>();
            element["id"] = id;
            // An input without a type counts as text; other tags take their tag name, so a span's
            // value is later read from its innerHTML.
            element["type"] = tag.Groups[1].Value == "input" ? attribute(tag.Value, "type") ?? "text" : tag.Groups[1].Value;
            element["value"] = attribute(tag.Value, "value") ?? "";
            // Any checked= attribute marks the element as checked, whatever its value.
            element["checked"] = tag.Value.Contains("checked=");
            // The text up to the next '<', such as a span's content; it is empty when markup
            // follows directly.
            element["text"] = Regex.Match(site.Html.Substring(tag.Index + tag.Length), "^[^<]*").Value;
            if (tag.Groups[1].Value == "select")
            {
                // Finds the first selected option or the closing tag, whichever comes first after
                // the select; if </select> comes first, the group is empty and the value is "".
                Match option = Regex.Match(site.Html.Substring(tag.Index), "<option selected=\"selected\" value=\"([^\"]*)\"|</select>");
                element["value"] = option.Groups[1].Value;
            }
            foreach (string handler in new string[] { "onchange", "onblur", "onclick" })
            {
                element[handler] = attribute(tag.Value, handler);
            }
            elements.Add(element);
            // Only named, enabled, non-button fields whose ids do not start with "__" are posted;
            // PostBack adds the hidden "__" fields itself, and buttons are posted only by click.
            if (attribute(tag.Value, "name") != null && !tag.Value.Contains("disabled=") && !Regex.IsMatch(element["type"].ToString(), "submit|button|image") && !id.StartsWith("__"))
            {
                names[id] = attribute(tag.Value, "name");
            }
        }
        List<string> scripts = new List<string>();
        scripts.Add(File.ReadAllText(Path.Combine(SiteClient.RepoRoot, "web", "scripts", "form.js")));
        scripts.Add(File.ReadAllText(Path.Combine(SiteClient.RepoRoot, "web", "scripts", "transdoc.js")));
        // In the regex, '.' stops at a line break, so only the one line declaring
        // transdoc_document is taken.
        scripts.Add(Regex.Match(site.Html, "var transdoc_document = .*").Value);

        JavaScriptSerializer json = new JavaScriptSerializer();
        string harness = Path.GetTempFileName();
        // addEventListener keeps every listener, whatever its event, and they run once after the
        // scripts; setTimeout only queues, and __doPostBack records its target. Each inline
        // handler runs as a function body with this bound to its element. Each step sets the value
        // (a checkbox takes checked from 'true'), fires the on-event handler, then drains queued
        // timers, including any queued while draining; the run stops after the first step that
        // posted back.
        File.WriteAllText(harness, @"
const vm = require('vm'), input = JSON.parse(require('fs').readFileSync(0, 'utf8'));
const loads = [], els = {}, timers = [];
let postback = null, done = 0;
const ctx = { addEventListener: (e, f) => loads.push(f), setTimeout: f => timers.push(f), __doPostBack: target => postback = target };
ctx.window = ctx;
ctx.document = { getElementById: id => els[id] || null };
vm.createContext(ctx);
for (const d of input.elements) {
    const el = els[d.id] = { id: d.id, type: d.type, value: d.value, checked: d.checked, innerHTML: d.text, disabled: false };
    for (const h of ['onchange', 'onblur', 'onclick']) {
        if (d[h]) el[h] = function () { return vm.runInContext('(function () {' + d[h] + '\n})', ctx).call(el); };
    }
}
for (const s of input.scripts) vm.runInContext(s, ctx);
loads.forEach(f => f());
for (const [id, value, event] of input.steps) {
    const el = els[id];
    if (value !== null) { if (el.type == 'checkbox') el.checked = value == 'true'; else el.value = value; }
    if (event) el['on' + event]();
    while (timers.length) { const f = timers.shift(); if (typeof f == 'string') vm.runInContext(f, ctx); else f(); }
    done++;
    if (postback) break;
}
const out = {};
for (const id in els) out[id] = els[id].type == 'checkbox' ? (els[id].checked ? 'on' : null) : els[id].type == 'span' ? els[id].innerHTML : els[id].value;
process.stdout.write(JSON.stringify({ values: out, postback: postback, done: done }));
");
        // The harness prints checkboxes as 'on' or null, spans as their innerHTML and the rest as
        // their value, plus the postback target and the number of steps run.
        ProcessStartInfo psi = new ProcessStartInfo("node", harness);
        psi.UseShellExecute = false;
        psi.RedirectStandardInput = true;
        psi.RedirectStandardOutput = true;
        psi.RedirectStandardError = true;
        string output;
        using (Process node = Process.Start(psi))
        {
            node.StandardInput.Write(json.Serialize(new Dictionary<string, object> { { "elements", elements }, { "scripts", scripts }, { "steps", steps } }));
            // Closing stdin lets readFileSync(0) in the harness see the end of its input.
            node.StandardInput.Close();
            output = node.StandardOutput.ReadToEnd();
            string errors = node.StandardError.ReadToEnd();
            node.WaitForExit();
            // A script error makes node exit non-zero, and so does a step naming an id the page
            // lacks; its stderr goes into the exception.
            if (node.ExitCode != 0)
            {
                throw new InvalidOperationException("node: " + errors);
            }
        }
        File.Delete(harness);

        Dictionary<string, object> result = json.Deserialize<Dictionary<string, object>>(output);
        // Removing the steps already run lets the caller's next browse resume after the one that
        // posted back: a postback at step 3 of 10 leaves 7.
        steps.RemoveRange(0, (int)result["done"]);
        Dictionary<string, string> fields = new Dictionary<string, string>();
        // Present only when a handler called __doPostBack; click keeps looping while it is there.
        if (result["postback"] != null)
        {
            fields["__EVENTTARGET"] = result["postback"].ToString();
        }
        foreach (KeyValuePair<string, object> value in (Dictionary<string, object>)result["values"])
        {
            // Null values, such as unchecked checkboxes, and elements without a name are left out,
            // as a browser would leave them out.
            if (names.ContainsKey(value.Key) && value.Value != null)
            {
                fields[names[value.Key]] = value.Value.ToString();
            }
        }
        return fields;
    }

    private static string attribute(string tag, string name)
    {
        Match value = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"", RegexOptions.IgnoreCase);
        return value.Success ? WebUtility.HtmlDecode(value.Groups[1].Value) : null;
    }

    // Clicks the Save button, or a link: its onclick, then its post back. A step that posts back
    // (a quantity list) sends the page first; the steps after it run on the page that comes back.
    private static void click(SiteClient site, string control, params string[][] steps)
    {
        List<string[]> all = new List<string[]>(steps);
        // The Save button gets no step of its own; it is "clicked" at the end by posting its name
        // and text.
        if (control != "btnSave")
        {
            all.Add(new string[] { Prefix + control, null, "click" });
        }
        Dictionary<string, string> form = browse(site, all);
        // Each postback sends the page with its target (PostBack gets null, so __EVENTTARGET from
        // the fields stands). The remaining steps then run on the fields of the page that comes
        // back.
        while (form.ContainsKey("__EVENTTARGET"))
        {
            site.PostBack(form, null);
            form = browse(site, all);
        }
        if (control == "btnSave")
        {
            form["ctl00$ContentPlaceHolder3$btnSave"] = "Save";
        }
        // A link is posted with its '$'-joined control name as event target, as its __doPostBack
        // does.
        site.PostBack(form, control == "btnSave" ? null : "ctl00$ContentPlaceHolder3$" + control);
    }

    private static string[] type(string id, string value, string evt)
    {
        return new string[] { id, value, evt };
    }

    // A new invoice with three lines typed as a user does: item, quantity, unit price (the amount
    // follows), one line not taxable, 10 % tax; saved.
    private static string addInvoice(SiteClient site, string customer)
    {
        site.Get(DocUrl);
        // A new document starts with one line and each click adds one, which the count of item
        // fields below checks.
        click(site, "btn_p_invline_Transdoc_Add_1");
        click(site, "btn_p_invline_Transdoc_Add_1");
        Assert.Equal(3, Regex.Matches(site.Html, "name=\"ctl00\\$ContentPlaceHolder3\\$p_invline_item_\\d\"").Count);
        // Amounts: Bolt 2×10=20, Nut 3×10=30 untaxed, Gear 1×70=70, for a total of 120. The tax is
        // 10% of the taxable 90, which is 9, so the grand total is 129. The quantity change and
        // the price blur fire the handlers that fill each amount.
        click(site, "btnSave",
            type(Header + "customer_name", customer, null), type(Header + "invoice_date", "05/02/2024", null),
            type(Lines + "item_1", "Bolt", null), type(Lines + "quantity_1", "2", "change"), type(Lines + "unit_price_1", "10", "blur"),
            type(Lines + "item_2", "Nut", null), type(Lines + "quantity_2", "3", "change"), type(Lines + "unit_price_2", "10", "blur"),
            type(Lines + "taxable_2", "false", "click"),
            type(Lines + "item_3", "Gear", null), type(Lines + "quantity_3", "1", "change"), type(Lines + "unit_price_3", "70", "blur"),
            type(Header + "tax_rate", "10", "change"));
        Assert.Equal("/DisplayGrid.aspx", site.Url.AbsolutePath);
        // Rows[0] throws when the save created no invoice for this customer.
        return SiteClient.Query("select af_row_id from ap_invoice where customer_name = @value", customer).Rows[0][0].ToString();
    }

    [Fact]
    public void Document_SavesHeaderAndLines_WithTotalsTaxAndGrandTotalFromTheLines()
    {
        SiteClient site = signIn();
        // The random suffix keeps the name unique across runs, since lines and addInvoice find the
        // invoice only by it.
        string customer = "Zed " + Guid.NewGuid().ToString("N").Substring(0, 8);
        string key = addInvoice(site, customer);

        DataRow invoice = SiteClient.Query("select * from ap_invoice where af_row_id = @value", key).Rows[0];
        Assert.Equal(10m, Convert.ToDecimal(invoice["tax_rate"]));
        Assert.Equal(9m, Convert.ToDecimal(invoice["tax_amount"]));
        Assert.Equal(129m, Convert.ToDecimal(invoice["grand_total"]));
        // The typed date is read month first.
        Assert.Equal(new DateTime(2024, 5, 2), (DateTime)invoice["invoice_date"]);
        DataTable saved = lines(customer);
        // Items are in alphabetical order from lines, so Nut is row 2, the line checked as not
        // taxable.
        Assert.Equal(new object[] { "Bolt", "Gear", "Nut" }, new object[] { saved.Rows[0]["item"], saved.Rows[1]["item"], saved.Rows[2]["item"] });
        Assert.Equal(new decimal[] { 20m, 70m, 30m }, new decimal[] { Convert.ToDecimal(saved.Rows[0]["amount"]), Convert.ToDecimal(saved.Rows[1]["amount"]), Convert.ToDecimal(saved.Rows[2]["amount"]) });
        Assert.False((bool)saved.Rows[2]["taxable"]);
        foreach (DataRow line in saved.Rows)
        {
            Assert.Equal(key, line["invoice_id"]);
        }

        // Reopened: the lines' totals under their columns, "Total:" before the last, tax and grand total below.
        site.Get(DocUrl + "&PK=" + key);
        Assert.Contains("Invoice - Edit", site.Html);
        // The quantity total is 2+3+1=6, shown under its column with two decimals.
        Assert.Matches("id=\"" + Prefix + "td_trans_doc_sub_total_2\"[^>]*><span id=\"" + Prefix + "total_p_invline_quantity\"[^>]*>6.00<", site.Html);
        Assert.Matches("id=\"" + Prefix + "td_trans_doc_sub_total_3\"[^>]*><span[^>]*>Total:<", site.Html);
        // The amount total is 20+30+70=120; the tax and grand total fields show four decimals.
        Assert.Matches("id=\"" + Prefix + "td_trans_doc_sub_total_4\"[^>]*><span id=\"" + Prefix + "total_p_invline_amount\"[^>]*>120.00<", site.Html);
        Assert.Matches("Tax %&nbsp;</span></td><td[^>]*><input[^>]*id=\"" + Header + "tax_rate\"[^>]*/></td><td[^>]*><input[^>]*value=\"9.0000\"[^>]*id=\"" + Header + "tax_amount\"", site.Html);
        Assert.Matches("Grand total&nbsp;</span></td><td[^>]*><input[^>]*value=\"129.0000\"[^>]*id=\"" + Header + "grand_total\"", site.Html);
    }

    [Fact]
    public void Edit_RemovesAMiddleAndTheLastLine_AndAddsAnother()
    {
        SiteClient site = signIn();
        string customer = "Yew " + Guid.NewGuid().ToString("N").Substring(0, 8);
        string key = addInvoice(site, customer);

        // Bolt, Gear, Nut: Gear goes, then Nut, now the last line; the line added takes no removed key.
        site.Get(DocUrl + "&PK=" + key);
        click(site, "btn_p_invline_Remove_2");
        Assert.DoesNotContain("value=\"Gear\"", site.Html);
        Assert.Matches("total_p_invline_amount\"[^>]*>50.00<", site.Html);
        click(site, "btn_p_invline_Remove_2");
        Assert.DoesNotContain("value=\"Nut\"", site.Html);
        click(site, "btn_p_invline_Transdoc_Add_1");
        click(site, "btnSave",
            type(Lines + "item_2", "Spring", null), type(Lines + "quantity_2", "4", "change"), type(Lines + "unit_price_2", "5", "blur"),
            type(Lines + "taxable_2", "true", "click"));
        Assert.Equal("/DisplayGrid.aspx", site.Url.AbsolutePath);

        DataTable saved = lines(customer);
        Assert.Equal(new object[] { "Bolt", "Spring" }, new object[] { saved.Rows[0]["item"], saved.Rows[1]["item"] });
        Assert.Equal(20m, Convert.ToDecimal(saved.Rows[1]["amount"]));
        DataRow invoice = SiteClient.Query("select * from ap_invoice where af_row_id = @value", key).Rows[0];
        Assert.Equal(4m, Convert.ToDecimal(invoice["tax_amount"]));
        Assert.Equal(44m, Convert.ToDecimal(invoice["grand_total"]));
    }
}
