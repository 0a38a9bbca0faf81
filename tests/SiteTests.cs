/*
 * Each test creates its own SiteClient and so signs in on a fresh session. Tests that write to the
 * database through SiteClient.Query delete their own rows first, so they can run again on the same
 * database. Pages are judged by the final URL after redirects and by text in the returned HTML.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Xunit;

/// <summary>
/// From the browser's side: sign-in, sign-out, menu and navigation on the running site
/// (users, menus and quick links of db/seed.sql and db/seed_site.sql).
/// </summary>
public class SiteTests
{
    [Fact]
    public void SignIn_EachUserSeesItsOwnMenuAndQuickLinks()
    {
        // Two clients keep separate cookies, so the two users' sessions cannot share a menu.
        SiteClient admin = new SiteClient();
        string html = admin.SignIn("afadmin", "Admin#Pass1");
        Assert.Equal("/welcome.aspx", admin.Url.AbsolutePath);
        Assert.Contains("Welcome Administrator", html);
        Assert.Contains("Customers", html);
        Assert.Contains("Administration", html);
        Assert.Contains(">Customer list</a>", html);

        SiteClient clerk = new SiteClient();
        html = clerk.SignIn("clerk", "Clerk#Pass1");
        Assert.Equal("/welcome.aspx", clerk.Url.AbsolutePath);
        Assert.Contains("Welcome CarlaClerk", html);
        Assert.Contains("Customers", html);
        // The clerk's menu lacks the Administration entry and the Customer list quick link that
        // afadmin's has.
        Assert.DoesNotContain("Administration", html);
        Assert.Contains(">Home</a>", html);
        Assert.DoesNotContain(">Customer list</a>", html);
    }

    [Fact]
    public void SignIn_WrongPassword_IsRefusedWithTheMessage()
    {
        SiteClient site = new SiteClient();
        string html = site.SignIn("afadmin", "Admin#Pass2");
        Assert.Contains("Login failed, please try again", html);

        // After the refused sign-in, welcome.aspx redirects to index.aspx, showing the session was
        // never signed in.
        site.Get("welcome.aspx");
        Assert.Equal("/index.aspx", site.Url.AbsolutePath);
    }

    [Fact]
    public void SignIn_UnknownUserWithEmptyPassword_IsRefused()
    {
        SiteClient site = new SiteClient();
        string html = site.SignIn("nobody", "");
        Assert.Contains("Login failed, please try again", html);
    }

    [Fact]
    public void SignIn_RootMenuStoredWithParentZero_IsShownWithItsItems()
    {
        // Deleting first lets reruns insert the same menu ids; '' = @value is always true with an
        // empty value and is there only because Query binds @value.
        SiteClient.Query("delete from sy_mnu where menu_id in (9001, 9002) and '' = @value", "");
        // The root is stored with parent 0 rather than null, with item 9002 under it; the item's
        // name is passed as @value.
        SiteClient.Query("insert into sy_mnu (af_row_id, menu_id, parent_menu_id, menu_seq, menu_name, pageset_id, pageset_url, pageset_url_type, menu_click, is_active) values "
            + "('5b1f0c2e7a9d4e91', 9001, 0, 9, 'Zero root', null, null, '1', '1', 1), ('5b1f0c2e7a9d4e92', 9002, 9001, 1, @value, 'ps_customer', null, '1', '1', 1)", "Zero item");
        SiteClient.Query("delete from sy_rol_acc where menu_id in (9001, 9002) and '' = @value", "");
        // The access rows are cleared and re-added in the same way, so each grant exists once for
        // the role passed as @value.
        SiteClient.Query("insert into sy_rol_acc (af_row_id, role_id, menu_id, is_accessible) values ('5b1f0c2e7a9d4e93', @value, 9001, 1), ('5b1f0c2e7a9d4e94', @value, 9002, 1)", "e7029dafbe379f85");

        string html = new SiteClient().SignIn("afadmin", "Admin#Pass1");
        Assert.Contains("Zero root", html);
        Assert.Contains("Zero item", html);
    }

    [Fact]
    public void MenuClick_IsRecordedInLastAccessedMenus()
    {
        // Clearing clerk's history means the "Start page" entry cannot come from an earlier run,
        // and Single below counts only this visit.
        SiteClient.Query("delete from sy_las_acc_mnu where user_id=@value", "clerk");
        SiteClient site = new SiteClient();
        string html = site.SignIn("clerk", "Clerk#Pass1");
        Assert.DoesNotContain("&nbsp;&nbsp;Start page", html);

        // Opening menu 102 through welcome.aspx with its page set is the visit that gets recorded.
        html = site.Get("welcome.aspx?mn=102&pgs_id=ps_customer");
        Assert.Contains("&nbsp;&nbsp;Start page", html);
        Assert.Single(SiteClient.Query("select menu_id from sy_las_acc_mnu where user_id=@value", "clerk").Rows);
    }

    [Fact]
    public void Back_ReturnsToThePreviousPage()
    {
        SiteClient site = new SiteClient();
        site.SignIn("clerk", "Clerk#Pass1");
        site.Get("welcome.aspx?mn=102&pgs_id=ps_customer");

        // Posts the current page with lnkBack as the event target, as that link's __doPostBack
        // would.
        site.PostBack(new Dictionary<string, string>(), "ctl00$lnkBack");
        Assert.Equal("/welcome.aspx?id=default", site.Url.PathAndQuery);
    }

    [Fact]
    public void SignOut_EndsTheSessionAndLogsSignInAndOut()
    {
        SiteClient site = new SiteClient();
        site.SignIn("afadmin", "Admin#Pass1");
        // Read before signing out, because the sign-in log row is looked up by this session id.
        string sessionId = site.SessionId;

        site.Get("Logout.aspx");
        Assert.Equal("/index.aspx", site.Url.AbsolutePath);
        site.Get("welcome.aspx");
        // A second request after Logout confirms the session no longer counts as signed in.
        Assert.Equal("/index.aspx", site.Url.AbsolutePath);

        DataTable log = SiteClient.Query("select [user], log_in, log_out from sy_userlog where session_id=@value", sessionId);
        // One row for the session holds both times, so sign-in and sign-out are recorded on the
        // same row.
        Assert.Single(log.Rows);
        Assert.Equal("e51e0327224a2eb9", log.Rows[0]["user"].ToString());
        Assert.NotEqual(DBNull.Value, log.Rows[0]["log_in"]);
        Assert.NotEqual(DBNull.Value, log.Rows[0]["log_out"]);
    }
}
