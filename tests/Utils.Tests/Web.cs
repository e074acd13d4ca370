/*
 * Prepares what the Util helpers read from hosting. The static constructor fills the AppDomain
 * hosting data before any request exists. Request then builds a current request with an in-process
 * session and the cs-CZ culture, and Connection opens Oracle with the configured connection
 * string. User supplies a fixed identity named tester.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using cz.belletix.isor.Utils;
using Oracle.DataAccess.Client;
using Utils.Interfaces;

// The tests share the web cache, the session and the database.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Gives a test what an application page has: a web request of application /app with a session,
/// the culture cs-CZ, the database of App.config and a logged user.
/// </summary>
static class Web
{
    /// <summary>
    /// Runs before the first Request call, so the application path and the virtual path /app are in
    /// place when the worker request is built.
    /// </summary>
    static Web()
    {
        var domain = AppDomain.CurrentDomain;
        domain.SetData(".appPath", domain.BaseDirectory.TrimEnd('/') + "/");
        domain.SetData(".appVPath", "/app");
        domain.SetData(".hostingVirtualPath", "/app");
        domain.SetData(".:!MonoAspNetHostedApp!:.", "yes");
        domain.SetData(".hostingInstallDir", Path.GetDirectoryName(typeof(object).Assembly.Location));
    }

    public static HttpContext Request(string query = "")
    {
        var culture = new CultureInfo("cs-CZ");
        // Setting both the defaults and the current thread culture also gives cs-CZ to threads
        // that start later, such as those of Parallel.For.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = culture;
        Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = culture;
        var context = new HttpContext(new SimpleWorkerRequest("page.aspx", query, new StringWriter()));
        // Attaches an in-process, cookie-based session with a 20-minute timeout, so
        // session-reading helpers find one.
        SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("session", new SessionStateItemCollection(),
            new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
        // Static helpers reach the request only through HttpContext.Current.
        HttpContext.Current = context;
        return context;
    }

    public static OracleConnection Connection()
    {
        // The connection string comes from the application settings, and the caller owns the
        // opened connection and must dispose it.
        var connection = new OracleConnection(Util.GetWebStringParameter("ConnectionString", null));
        connection.Open();
        return connection;
    }
}

class User : IUserIdentity
{
    public int IdUser { get; set; } = 7;
    public string ShortName => "tester";
    public int IdAdminUser { get; set; } = -1;
    public string LangCode { get; set; }
    public string AuthName { get; set; }
    public string DisplayName => ShortName;
    public string Name => ShortName;
}
