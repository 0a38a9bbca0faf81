using System;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using Xunit;

// The tests share HttpContext.Current and the application's static state: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Gives the code under test an HttpContext.Current with a session, as a page request has.
/// By default the session points the database helpers at a closed local port, so code that
/// looks rows up finds none.
/// </summary>
public static class WebContext
{
    public const string NoDatabase = "Data Source=127.0.0.1,1;Initial Catalog=none;User Id=none;Password=none;Connect Timeout=1";

    /// <summary>The site folder (web/), the application root that web.config and Server.MapPath read.</summary>
    public static readonly string SiteRoot;

    static WebContext()
    {
        DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
        while (dir != null && !File.Exists(Path.Combine(dir.FullName, "App.csproj")))
        {
            dir = dir.Parent;
        }
        SiteRoot = Path.Combine(dir.FullName, "web") + Path.DirectorySeparatorChar;
        // What the ASP.NET host sets up before the first request.
        AppDomain.CurrentDomain.SetData(".appPath", SiteRoot);
        AppDomain.CurrentDomain.SetData(".appVPath", "/");
        AppDomain.CurrentDomain.SetData(".appId", "tests");
    }

    public static HttpSessionState Start()
    {
        return Start("http://127.0.0.1/Default.aspx", "");
    }

    public static HttpSessionState Start(string url, string query)
    {
        HttpRequest request = new HttpRequest("Default.aspx", url, query);
        HttpContext context = new HttpContext(request, new HttpResponse(new StringWriter()));
        HttpSessionStateContainer session = new HttpSessionStateContainer("test", new SessionStateItemCollection(),
            new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
        SessionStateUtility.AddHttpSessionStateToContext(context, session);
        HttpContext.Current = context;
        context.Session["servercon"] = NoDatabase;
        context.Session["dbcon"] = NoDatabase;
        return context.Session;
    }

    /// <summary>
    /// A request for a page of the site whose Server.MapPath maps into web/, with an empty session,
    /// so the database helpers connect through the INI file there (the run needs MONO_IOMAP=all, as
    /// the site does, for the code's '\' separators).
    /// </summary>
    public static HttpSessionState StartInSite()
    {
        HttpContext context = new HttpContext(new SiteWorkerRequest());
        HttpSessionStateContainer session = new HttpSessionStateContainer("test", new SessionStateItemCollection(),
            new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
        SessionStateUtility.AddHttpSessionStateToContext(context, session);
        HttpContext.Current = context;
        return context.Session;
    }

    // Mono's SimpleWorkerRequest maps no path outside a hosted application domain.
    private class SiteWorkerRequest : SimpleWorkerRequest
    {
        public SiteWorkerRequest() : base("/", SiteRoot, "Default.aspx", "", new StringWriter())
        {
        }

        public override string MapPath(string path)
        {
            return Path.Combine(SiteRoot, path.TrimStart('/'));
        }
    }
}
