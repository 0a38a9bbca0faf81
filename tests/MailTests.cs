/*
 * Tests sending mail from a contact's compose page end to end: Send hands the message to a local
 * mail server, and the test reads the delivered message files back. openCompose resets a fixed
 * contact row, follows the envelope link from its edit page and leaves the client on
 * ComposeEmail.aspx. send fills in and posts the compose form and returns the page's result text,
 * and received finds delivered messages by subject. Each test deletes the contact row in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

/// <summary>
/// From the browser's side: the envelope of a contact's e-mail field (db/seed_form.sql) opens
/// ComposeEmail.aspx (setting 62b95ed0102fc1cb of db/seed_mail.sql); Send goes through
/// CommonFunctions.SendEmailBasedOnConfig to the mail server of scripts/start-site.sh, whose Maildir
/// is .data/mail.
/// </summary>
public class MailTests
{
    /// <summary>
    /// Fixed key: openCompose deletes and re-inserts this row, so every test starts from the same
    /// contact.
    /// </summary>
    private const string ContactId = "e3a1c00000000001";
    private const string Email = "mia.mail@example.com";
    private const string Prefix = "ctl00$ContentPlaceHolder3$";

    // The compose page as the envelope next to the contact's e-mail field on its edit page opens it.
    private static SiteClient openCompose()
    {
        SiteClient.Query("delete from ap_contact where af_row_id=@value", ContactId);
        SiteClient.Query("insert into ap_contact (af_row_id, contact_name, email, owner_id, created_at, modified_at) "
            + "values (@value, 'Mia Mail', '" + Email + "', 'e51e0327224a2eb9', '2024-01-01 00:00:00', '2024-01-01 00:00:00')", ContactId);
        SiteClient site = new SiteClient();
        site.SignIn("afadmin", "Admin#Pass1");
        string html = site.Get("DynamicScreen.aspx?pgs_id=ps_contact&mn=104&PK=" + ContactId);
        // The compose URL is the third argument of the handleEmailField script call next to the
        // e-mail field.
        Match envelope = Regex.Match(html, "handleEmailField\\('ctl00_ContentPlaceHolder3_p_contact_email',true,'([^']*)'\\)");
        Assert.True(envelope.Success, "no compose envelope next to the e-mail field");
        // In the page the URL is both HTML-encoded and a script string, so it is HTML-decoded
        // first and its backslash escapes are undone second.
        string url = Regex.Unescape(HttpUtility.HtmlDecode(envelope.Groups[1].Value));
        site.Get(url);
        Assert.Equal("/ComposeEmail.aspx", site.Url.AbsolutePath);
        return site;
    }

    private static string send(SiteClient site, string to, string cc, string subject, string body)
    {
        Dictionary<string, string> form = new Dictionary<string, string>();
        form[Prefix + "txtTo"] = to;
        form[Prefix + "txtCc"] = cc;
        form[Prefix + "txtBcc"] = "";
        form[Prefix + "txtSubject"] = subject;
        form[Prefix + "txtBody"] = body;
        form[Prefix + "btnSend"] = "Send";
        string html = site.PostBack(form, null);
        // The result is the decoded text of lblMessage. If the span is missing, the failed match
        // gives an empty string, which never equals "success".
        return HttpUtility.HtmlDecode(Regex.Match(html, "<span id=\"ctl00_ContentPlaceHolder3_lblMessage\">([^<]*)</span>").Groups[1].Value);
    }

    // Messages in the mail server's Maildir whose text holds the subject.
    private static string[] received(string subject)
    {
        string dir = Path.Combine(SiteClient.RepoRoot, ".data", "mail", "new");
        // Only the new folder is read, and a missing folder counts as no mail; each subject has a
        // random suffix, so messages from earlier runs don't match.
        return Directory.Exists(dir) ? Directory.GetFiles(dir).Select(File.ReadAllText).Where(m => m.Contains("Subject: " + subject)).ToArray() : new string[0];
    }

    [Fact]
    public void Send_MessageToTheRecordAndACcArrivesInTheMailbox()
    {
        try
        {
            SiteClient site = openCompose();
            Assert.Contains("value=\"" + Email + "\"", site.Html);

            string subject = "Visit " + Guid.NewGuid().ToString("N").Substring(0, 8);
            // The Cc entry carries a display name; the address inside it must still reach the
            // server.
            Assert.Equal("success", send(site, Email, "Otto Office <otto@example.com>", subject, "See you on Monday."));

            string message = Assert.Single(received(subject));
            Assert.Contains("To: " + Email, message);
            Assert.Contains("otto@example.com", Regex.Match(message, "^Cc: .*$", RegexOptions.Multiline).Value);
            // X-RcptTo lists both addresses in order, so the Cc address was a recipient as well as
            // the To address.
            Assert.Contains("X-RcptTo: " + Email + ", otto@example.com", message);
            Assert.Contains("See you on Monday.", message);
        }
        finally
        {
            SiteClient.Query("delete from ap_contact where af_row_id=@value", ContactId);
        }
    }

    [Fact]
    public void Send_AnEmptyEntryInTheListDropsNoLaterRecipient()
    {
        try
        {
            SiteClient site = openCompose();
            string subject = "Both " + Guid.NewGuid().ToString("N").Substring(0, 8);
            // In Email;;otto the empty entry between the semicolons is skipped, and both addresses
            // receive the message.
            Assert.Equal("success", send(site, Email + ";;otto@example.com", "", subject, "Two of us."));
            Assert.Contains("X-RcptTo: " + Email + ", otto@example.com", Assert.Single(received(subject)));

            // A mistyped entry fails the send, rather than going out without the entries after it
            subject = "Typo " + Guid.NewGuid().ToString("N").Substring(0, 8);
            Assert.NotEqual("success", send(site, Email + ";otto at example.com;otto@example.com", "", subject, "Two of us."));
            Assert.Empty(received(subject));
        }
        finally
        {
            SiteClient.Query("delete from ap_contact where af_row_id=@value", ContactId);
        }
    }

    [Fact]
    public void Send_WithNoRecipientIsRefusedWithTheResultText()
    {
        try
        {
            SiteClient site = openCompose();
            string subject = "Nobody " + Guid.NewGuid().ToString("N").Substring(0, 8);
            string result = send(site, "", "", subject, "Lost words.");
            // With no recipient, the send fails at the RCPT step, the result text names it, and
            // nothing arrives.
            Assert.Contains("RCPT", result);
            Assert.Empty(received(subject));
        }
        finally
        {
            SiteClient.Query("delete from ap_contact where af_row_id=@value", ContactId);
        }
    }
}
