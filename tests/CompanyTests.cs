/*
 * Drives the site through SiteClient as a browser would, and checks the results both in the
 * returned pages and directly in the databases. signIn first GETs the start page and then posts
 * its login fields back to it. server builds a connection from the web folder's INI file, and
 * query uses that connection to run raw SQL in a chosen catalog; SiteClient.Query takes its SQL
 * plus one value for @value. Rows that tests alter persist between runs, so each test sets them
 * back or first restores the seeded state: a company's version, a setting, a dropped column.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// From the browser's side: sign-in with a company id into the company's own catalog,
/// the upgrade of an older company at sign-in, and a company provisioned by saving a company server
/// (companies "acme" and "oldco" of db/seed_company.sql, their catalogs from db/acme_data, db/oldco_data).
/// </summary>
public class CompanyTests
{
    /// <summary>
    /// Uses a new client; the overload below lets a test reuse one client to show what its session
    /// keeps across sign-ins.
    /// </summary>
    private static SiteClient signIn(string company, string user, string password)
    {
        return signIn(new SiteClient(), company, user, password);
    }

    private static SiteClient signIn(SiteClient site, string company, string user, string password)
    {
        // The GET comes first so that the fields below are posted back as a submit of the sign-in
        // page.
        site.Get("");
        Dictionary<string, string> fields = new Dictionary<string, string>();
        fields["txtCompanyId"] = company;
        fields["txtUserId"] = user;
        fields["txtPassword"] = password;
        // Posting btnLogin with its caption marks that button as clicked, so the page runs its
        // sign-in handler.
        fields["btnLogin"] = "Sign in";
        site.PostBack(fields, null);
        return site;
    }

    // The SQL Server stand-in as the INI file in web/ names it, in the given catalog.
    private static SqlConnectionStringBuilder server(string catalog)
    {
        SqlConnectionStringBuilder con = new SqlConnectionStringBuilder();
        // Reads the first INI file in web/, and it throws when there is none; lines are split on
        // the first '=' only, so a value may itself contain '='.
        foreach (string line in File.ReadAllLines(Directory.GetFiles(Path.Combine(SiteClient.RepoRoot, "web"), "*.ini")[0]))
        {
            string[] pair = line.Split(new[] { '=' }, 2);
            if (pair[0] == "NAME") con.DataSource = pair[1];
            if (pair[0] == "USERNAME") con.UserID = pair[1];
            // The INI holds the password encoded; security.decrypt gives the plain text that the
            // connection string needs.
            if (pair[0] == "PASSWORD") con.Password = security.decrypt(pair[1]);
        }
        // InitialCatalog picks the database the connection opens in, so query can reach a
        // company's own catalog as well as the site's.
        con.InitialCatalog = catalog;
        return con;
    }

    private static DataTable query(string catalog, string sql)
    {
        DataTable table = new DataTable();
        using (SqlConnection con = new SqlConnection(server(catalog).ConnectionString))
        {
            // The adapter opens and closes the connection itself; statements that return no rows,
            // such as alter or create, still run and leave the table empty.
            new SqlDataAdapter(sql, con).Fill(table);
        }
        return table;
    }

    [Fact]
    public void CompanyUser_SignsIn_AndSeesTheCompanysOwnData()
    {
        // A sign-in with a company id must land on welcome.aspx, and the customer grid must show
        // acme's rows but not Nordic Timber.
        SiteClient site = signIn("acme", "afadmin", "Admin#Pass1");
        Assert.Equal("/welcome.aspx", site.Url.AbsolutePath);

        string html = site.Get("DisplayGrid.aspx?mn=101&pgs_id=ps_customer");
        Assert.Contains("Acme Anvils", html);
        Assert.Contains("Acme Rockets", html);
        Assert.DoesNotContain("Nordic Timber", html);
    }

    [Fact]
    public void CompanyUser_WrongPassword_IsRefused()
    {
        SiteClient site = signIn("acme", "afadmin", "Admin#Pass2");
        // A refused sign-in must leave the session signed out, so asking for welcome.aspx
        // afterwards ends on index.aspx.
        Assert.Contains("Login failed, please try again", site.Html);

        site.Get("welcome.aspx");
        Assert.Equal("/index.aspx", site.Url.AbsolutePath);
    }

    [Fact]
    public void RefusedCompanySignIn_LeavesTheSessionSignedOut()
    {
        // oldco below the oldest upgradable version (2.0.1.18) for this sign-in only
        const string version = "update ngcompanyserver set company_version=@value where af_row_id='cc00000000000012'";
        // The seeded version is read first and written back right after the sign-in, before any
        // assert, so a failing assert leaves no lowered version for other tests.
        string seeded = SiteClient.Query("select company_version from ngcompanyserver where dbname=@value", "oldco_data").Rows[0][0].ToString();
        SiteClient.Query(version, "2.0.1.5");
        SiteClient site = signIn("oldco", "afadmin", "Admin#Pass1");
        SiteClient.Query(version, seeded);
        Assert.Contains("Organizational data is not upgradable.", site.Html);

        site.Get("welcome.aspx");
        Assert.Equal("/index.aspx", site.Url.AbsolutePath);
        // Signing into acme on the same client afterwards shows that the refusal left nothing in
        // the session that blocks a valid sign-in.
        signIn(site, "acme", "afadmin", "Admin#Pass1");
        Assert.Equal("/welcome.aspx", site.Url.AbsolutePath);
    }

    [Fact]
    public void OlderCompany_IsUpgradedToTheCurrentVersionAtSignIn()
    {
        // oldco as seeded: version 3.0.1.6, no credit_limit (again, when an earlier run upgraded it)
        SiteClient.Query("update ngcompanyserver set company_version='3.0.1.6' where dbname=@value", "oldco_data");
        // Dropping credit_limit when it is present resets the seeded schema, so the upgrade steps
        // that add and fill the column run again each time.
        if (query("oldco_data", "select * from ap_customer").Columns.Contains("credit_limit"))
        {
            query("oldco_data", "alter table ap_customer drop column credit_limit");
        }

        SiteClient site = signIn("oldco", "afadmin", "Admin#Pass1");
        Assert.Equal("/welcome.aspx", site.Url.AbsolutePath);
        Assert.Equal("3.0.1.53", SiteClient.Query("select company_version from ngcompanyserver where dbname=@value", "oldco_data").Rows[0][0]);

        // 3.0.1.9 added the column, 3.0.1.10 filled it; the list shows it
        string html = site.Get("DisplayGrid.aspx?mn=101&pgs_id=ps_customer");
        // Whitespace runs are collapsed to one space, so .* (which stops at line breaks) can span
        // the markup between the customer name and its 5000.
        Assert.Matches("Old Mill Bakery.*5000", Regex.Replace(html, "\\s+", " "));
    }

    [Fact]
    public void EditedCompanyServer_IsSavedOnlyWhenItsLoginConnects()
    {
        // PK names the company server row being edited; prefix is the posted name of the form's
        // field container, so each key below is one input's name.
        const string edit = "DynamicScreen.aspx?pgs_id=ps_company_server&mn=116&PK=cc00000000000011";
        const string prefix = "ctl00$ContentPlaceHolder3$p_ngcompanyserver_";
        SiteClient admin = new SiteClient();
        admin.SignIn("afadmin", "Admin#Pass1");
        Dictionary<string, string> fields = new Dictionary<string, string>();
        fields[prefix + "company_id"] = "cc00000000000001";
        // Server, user and catalog come from the INI or a fixed value, so only the password varies
        // below, and it decides whether the save can connect.
        fields[prefix + "server"] = server("").DataSource;
        fields[prefix + "dbname"] = "acme_data";
        fields[prefix + "dbuser"] = server("").UserID;
        fields[prefix + "company_version"] = "3.0.1.53";
        fields["ctl00$ContentPlaceHolder3$btnSave"] = "Save";

        // with the original password kept, a viewer the settings do not show it to finds it nowhere in the page
        const string keep = "update sy_acr_mem set mem_value1=@value where af_row_id='f84a123da0c21f70'";
        // The finally sets the value back even when the assert fails, because it persists for
        // other tests.
        SiteClient.Query(keep, "true");
        try
        {
            Assert.DoesNotContain(server("").Password, admin.Get(edit));
        }
        finally
        {
            SiteClient.Query(keep, "false");
        }

        const string stored = "select dbpassword from ngcompanyserver where af_row_id=@value";
        // Reading the stored value first lets the test prove that a refused save left it
        // unchanged, not just that an error showed.
        object before = SiteClient.Query(stored, "cc00000000000011").Rows[0][0];
        // Ticks make the wrong password differ on each run, so it never matches a value saved
        // earlier.
        fields[prefix + "dbpassword"] = "Wrong#" + DateTime.Now.Ticks;
        // Each save is preceded by a GET of the form, so the post goes back to a freshly loaded
        // form rather than to the previous result page.
        admin.Get(edit);
        admin.PostBack(fields, null);
        Assert.Contains("Error in connecting the server, database information mismatch", admin.Html);
        Assert.Equal(before, SiteClient.Query(stored, "cc00000000000011").Rows[0][0]);

        fields[prefix + "dbpassword"] = server("").Password;
        admin.Get(edit);
        admin.PostBack(fields, null);
        Assert.Equal("/DisplayGrid.aspx", admin.Url.AbsolutePath);
        // The save stores the password encoded: decrypting the stored dbpassword must give back
        // the plain one that was posted.
        Assert.Equal(server("").Password, security.decrypt(SiteClient.Query(stored, "cc00000000000011").Rows[0][0].ToString()));
    }

    // Saves a new company on its form, then opens the company server form, which lists it.
    private static string addCompany(SiteClient admin, string company)
    {
        admin.Get("DynamicScreen.aspx?pgs_id=ps_company&mn=115");
        Dictionary<string, string> fields = new Dictionary<string, string>();
        fields["ctl00$ContentPlaceHolder3$p_ngcompany_company_id"] = company;
        fields["ctl00$ContentPlaceHolder3$btnSave"] = "Save";
        admin.PostBack(fields, null);
        // The returned HTML is the company server form, whose company list holds the new company
        // with its generated key.
        return admin.Get("DynamicScreen.aspx?pgs_id=ps_company_server&mn=116");
    }

    [Fact]
    public void NewCompanyServer_CreatesACatalogWhoseUserCanSignIn()
    {
        // A hex tick suffix gives a fresh company and catalog name on each run, since this test
        // drops none of the catalogs it creates.
        string company = "co" + DateTime.Now.Ticks.ToString("x");
        SiteClient admin = new SiteClient();
        admin.SignIn("afadmin", "Admin#Pass1");

        // the company server form as a browser posts it: its defaults (server setting, current version) and the entries
        string html = addCompany(admin, company);
        Dictionary<string, string> fields = new Dictionary<string, string>();
        // Collects each text input's value by name so the post repeats the form's defaults as a
        // browser would; the pattern needs type, then value, then name in each tag.
        foreach (Match input in Regex.Matches(html, "<input type=\"text\" value=\"([^\"]*)\"[^>]*name=\"([^\"]*)\""))
        {
            fields[input.Groups[2].Value] = input.Groups[1].Value;
        }
        const string prefix = "ctl00$ContentPlaceHolder3$p_ngcompanyserver_";
        Assert.Equal(server("").DataSource, fields[prefix + "server"]);
        // The company list shows the name but posts a hex key, so the key is taken from the option
        // whose text is the new company.
        fields[prefix + "company_id"] = Regex.Match(html, "<option value=\"([0-9a-f]+)\">" + company + "<").Groups[1].Value;
        fields[prefix + "dbname"] = company + "_db";
        fields[prefix + "dbuser"] = server("").UserID;
        fields["ctl00$ContentPlaceHolder3$btnSave"] = "Save";

        // refused for a wrong password: no company user written
        const string users = "select user_id from ngcompanyuser where company_id=@value";
        fields[prefix + "dbpassword"] = "Wrong#" + DateTime.Now.Ticks;
        admin.PostBack(fields, null);
        // A wrong password must show the connection error and write no company users, so nothing
        // is provisioned before the login is checked.
        Assert.Contains("Error in connecting the server, database information mismatch", admin.Html);
        Assert.Empty(SiteClient.Query(users, company).Rows);

        fields[prefix + "dbpassword"] = server("").Password;
        admin.Get("DynamicScreen.aspx?pgs_id=ps_company_server&mn=116");
        admin.PostBack(fields, null);
        Assert.Equal("/DisplayGrid.aspx", admin.Url.AbsolutePath);
        // A successful save writes four company users and creates the catalog, which must then
        // appear once in master..sysdatabases.
        Assert.Equal(4, SiteClient.Query(users, company).Rows.Count);
        Assert.Single(SiteClient.Query("select name from master..sysdatabases where name=@value", company + "_db").Rows);

        SiteClient user = signIn(company, "admin", "Admin#Pass1");
        Assert.Equal("/welcome.aspx", user.Url.AbsolutePath);
        Assert.Matches("Showing record\\(s\\) 1 to \\d+ of \\d+", user.Get("DisplayGrid.aspx?mn=101&pgs_id=ps_customer"));
        // Provisioning sets the admin's last_name in the new catalog to the company id.
        Assert.Equal(company, query(company + "_db", "select last_name from sy_usr where user_id='admin'").Rows[0][0]);

        // refused when the catalog's tables cannot be created: a catalog that already holds one of them
        query("", "create database [" + company + "b_db]");
        query(company + "b_db", "create table ngcompany (af_row_id nvarchar(16))");
        html = addCompany(admin, company + "b");
        fields[prefix + "company_id"] = Regex.Match(html, "<option value=\"([0-9a-f]+)\">" + company + "b<").Groups[1].Value;
        fields[prefix + "dbname"] = company + "b_db";
        admin.PostBack(fields, null);
        Assert.Contains("Error in creating the tables of the company database", admin.Html);
        // The failed table creation must also leave no company server row for the new company's
        // key.
        Assert.Empty(SiteClient.Query("select * from ngcompanyserver where company_id=@value", fields[prefix + "company_id"]).Rows);
    }
}
