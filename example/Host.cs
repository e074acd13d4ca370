/*
 * Does the web server's part for the example, since Debian's xsp4 does not start under Mono 6.8:
 * hosts the web root example/web in Mono's ASP.NET runtime in this process, sends the requests
 * given on the command line in one session, passing the session cookie on, and prints each
 * response.
 */
using System;
using System.IO;
using System.Threading;
using System.Web;
using System.Web.Hosting;

public class Host : MarshalByRefObject
{
    static void Main(string[] urls)
    {
        var webRoot = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ".."));
        var host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/app", webRoot);
        string cookie = null;
        foreach (var url in urls)
        {
            Console.WriteLine("GET /app/" + url);
            Console.WriteLine(host.Get(url, ref cookie));
        }
    }

    public string Get(string url, ref string cookie)
    {
        var parts = url.Split(new[] { '?' }, 2);
        var output = new StringWriter();
        var request = new Request(parts[0], parts.Length > 1 ? parts[1] : "", output, cookie);
        HttpRuntime.ProcessRequest(request);
        request.Done.WaitOne();
        cookie = request.Cookie;
        return output.ToString();
    }

    class Request : SimpleWorkerRequest
    {
        public readonly ManualResetEvent Done = new ManualResetEvent(false);
        public string Cookie;

        public Request(string page, string query, TextWriter output, string cookie) : base(page, query, output)
        {
            Cookie = cookie;
        }

        public override string GetKnownRequestHeader(int index)
        {
            return index == HeaderCookie ? Cookie : base.GetKnownRequestHeader(index);
        }

        public override void SendKnownResponseHeader(int index, string value)
        {
            if (index == HeaderSetCookie)
                Cookie = value.Split(';')[0];
        }

        public override void SendUnknownResponseHeader(string name, string value)
        {
            if (name == "Set-Cookie")
                Cookie = value.Split(';')[0];
        }

        public override void EndOfRequest()
        {
            Done.Set();
        }
    }
}
