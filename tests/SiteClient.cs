/*
 * Each SiteClient has its own cookie container, so each instance is one browser session, while all
 * instances share one static start-up check run under a lock. Get and PostBack both go through
 * Send, which records the final URL and body in Url and Html. PostBack reads its form out of the
 * last Html, so a page must be loaded before it. Query and RepoRoot need no instance and reach the
 * database and file system directly, for preparing and checking data.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// Drives the running site over HTTP as a browser does: keeps the session cookie, follows
/// redirects and posts a WebForms page back with its hidden fields. The site is started with
/// scripts/start-site.sh when it does not answer.
/// </summary>
public class SiteClient
{
    /// <summary>
    /// Taken from SITE_URL when it is set; Get and the cookie lookup in SessionId both resolve
    /// against it.
    /// </summary>
    public static readonly string BaseUrl = Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:8080/";
    private static readonly object startLock = new object();
    /// <summary>
    /// Set once the site has answered, so later instances skip the probe; it is read and written
    /// only under startLock.
    /// </summary>
    private static bool started;

    private readonly CookieContainer cookies = new CookieContainer();

    public string Html { get; private set; }
    public Uri Url { get; private set; }

    public SiteClient()
    {
        EnsureSite();
    }

    /// <summary>Repository root: the folder above the test assembly that holds scripts/start-site.sh.</summary>
    public static string RepoRoot
    {
        get
        {
            // Walks up from the test assembly's folder; the result is null when no ancestor holds
            // the script, and Path.Combine on it then throws.
            DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "scripts", "start-site.sh")))
            {
                dir = dir.Parent;
            }
            return dir == null ? null : dir.FullName;
        }
    }

    public string SessionId
    {
        get
        {
            // The cookie is looked up for BaseUrl, so this is null until a response has set it.
            Cookie cookie = cookies.GetCookies(new Uri(BaseUrl))["ASP.NET_SessionId"];
            return cookie == null ? null : cookie.Value;
        }
    }

    public string Get(string path)
    {
        return Send(new Uri(new Uri(BaseUrl), path), null);
    }

    /// <summary>Posts the current page's form: its hidden fields, then the given fields; eventTarget
    /// names the control of a __doPostBack (LinkButton, AutoPostBack list).</summary>
    public string PostBack(IDictionary<string, string> fields, string eventTarget)
    {
        Dictionary<string, string> form = new Dictionary<string, string>();
        // Only hidden inputs written with type="hidden" in double quotes are carried over; one
        // without a value posts an empty string.
        foreach (Match input in Regex.Matches(Html, "<input[^>]*type=\"hidden\"[^>]*>", RegexOptions.IgnoreCase))
        {
            string name = Attribute(input.Value, "name");
            if (name != null)
            {
                form[name] = Attribute(input.Value, "value") ?? "";
            }
        }
        // The caller's fields are applied after these two, so a field named __EVENTTARGET
        // overrides eventTarget; TransDocTests relies on this by passing null.
        form["__EVENTTARGET"] = eventTarget ?? "";
        form["__EVENTARGUMENT"] = "";
        foreach (KeyValuePair<string, string> field in fields)
        {
            form[field.Key] = field.Value;
        }

        StringBuilder body = new StringBuilder();
        foreach (KeyValuePair<string, string> field in form)
        {
            // Keys and values are percent-encoded, and the dictionary's order sets the order of
            // the fields in the body.
            body.Append(body.Length == 0 ? "" : "&").Append(Uri.EscapeDataString(field.Key)).Append('=').Append(Uri.EscapeDataString(field.Value));
        }

        Match formTag = Regex.Match(Html, "<form[^>]*>", RegexOptions.IgnoreCase);
        // A relative action is resolved against the current page; with no form or no action, the
        // post goes back to the current URL.
        string action = formTag.Success ? Attribute(formTag.Value, "action") : null;
        return Send(action == null ? Url : new Uri(Url, action), body.ToString());
    }

    /// <summary>Signs in on the sign-in page the site opens with.</summary>
    public string SignIn(string userId, string password)
    {
        // Loading the start page first gets the session cookie and the sign-in form whose hidden
        // fields PostBack resends.
        Get("");
        Dictionary<string, string> fields = new Dictionary<string, string>();
        fields["txtCompanyId"] = "";
        fields["txtUserId"] = userId;
        fields["txtPassword"] = password;
        fields["btnLogin"] = "Sign in";
        return PostBack(fields, null);
    }

    private string Send(Uri uri, string postBody)
    {
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
        request.CookieContainer = cookies;
        request.AllowAutoRedirect = true;
        // Two minutes per request, including the redirects that are followed.
        request.Timeout = 120000;
        if (postBody != null)
        {
            byte[] data = Encoding.UTF8.GetBytes(postBody);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.ContentLength = data.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);
            }
        }

        HttpWebResponse response;
        try
        {
            response = (HttpWebResponse)request.GetResponse();
        }
        catch (WebException ex)
        {
            // No response means the server was not reached or the request timed out; only then is
            // the error rethrown, while error statuses are read like any page.
            if (ex.Response == null)
            {
                throw;
            }
            response = (HttpWebResponse)ex.Response;
        }

        using (response)
        using (StreamReader reader = new StreamReader(response.GetResponseStream()))
        {
            // ResponseUri is the URL after redirects, which is what the tests assert on.
            Url = response.ResponseUri;
            Html = reader.ReadToEnd();
            // Server errors throw with the page body, so the site's error text appears in the
            // failing test; 4xx pages return normally.
            if ((int)response.StatusCode >= 500)
            {
                throw new InvalidOperationException(uri + " answered " + (int)response.StatusCode + ":\n" + Html);
            }
        }
        return Html;
    }

    /// <summary>Runs SQL with one parameter @value on the site's database, reached as the INI file
    /// in web/ names it (the one *.ini file there).</summary>
    public static DataTable Query(string sql, string value)
    {
        string conString = "";
        // The first *.ini file found in web/ is used; with none, indexing [0] throws.
        foreach (string line in File.ReadAllLines(Directory.GetFiles(Path.Combine(RepoRoot, "web"), "*.ini")[0]))
        {
            // The line splits at the first '=' only, so values may contain '='. Lines without '='
            // get an empty key and match no case, and keys are compared case-sensitively.
            int pos = line.IndexOf('=');
            string key = pos < 0 ? "" : line.Substring(0, pos);
            string text = pos < 0 ? "" : line.Substring(pos + 1);
            if (key == "NAME") conString += "Data Source=" + text + ";";
            if (key == "CATALOG") conString += "Initial Catalog=" + text + ";";
            if (key == "USERNAME") conString += "User Id=" + text + ";";
            // The stored password is decrypted with the same security.decrypt that SecurityTests
            // checks.
            if (key == "PASSWORD") conString += "Password=" + security.decrypt(text) + ";";
        }
        DataTable table = new DataTable();
        using (SqlConnection con = new SqlConnection(conString))
        using (SqlCommand cmd = new SqlCommand(sql, con))
        {
            // @value is bound on every call; statements in SiteTests that have nothing to bind
            // still mention it through an always-true '' = @value.
            cmd.Parameters.AddWithValue("@value", value);
            // Fill opens and closes the connection itself; a statement without a result set leaves
            // the table empty.
            new SqlDataAdapter(cmd).Fill(table);
        }
        return table;
    }

    private static string Attribute(string tag, string name)
    {
        // A whitespace must come before the name and the value must be in double quotes, so
        // "value" does not match inside "data-value"; entities such as &amp; are decoded.
        Match value = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"", RegexOptions.IgnoreCase);
        return value.Success ? WebUtility.HtmlDecode(value.Groups[1].Value) : null;
    }

    private static bool Answers()
    {
        try
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(BaseUrl);
            request.Timeout = 5000;
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                // Only a 200 counts. Any WebException, whether a refused connection, a timeout or
                // an error status, means not answering.
                return response.StatusCode == HttpStatusCode.OK;
            }
        }
        catch (WebException)
        {
            return false;
        }
    }

    private static void EnsureSite()
    {
        lock (startLock)
        {
            if (started || Answers())
            {
                started = true;
                return;
            }
            // The script path is relative, which works because the working directory is set to
            // RepoRoot.
            ProcessStartInfo psi = new ProcessStartInfo("/bin/sh", "scripts/start-site.sh");
            psi.WorkingDirectory = RepoRoot;
            psi.UseShellExecute = false;
            using (Process process = Process.Start(psi))
            {
                // Waits up to ten minutes. The script's exit code is not checked; only whether the
                // site answers afterwards matters.
                process.WaitForExit(600000);
            }
            started = Answers();
            if (!started)
            {
                // On failure started stays false, so the next SiteClient tries to start the site
                // again.
                throw new InvalidOperationException("The site did not start (scripts/start-site.sh); see .data/.");
            }
        }
    }
}
