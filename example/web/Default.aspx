<%@ Page Language="C#" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="cz.belletix.isor.Utils" %>
<%@ Import Namespace="Oracle.DataAccess.Client" %>
<%@ Import Namespace="Utils.Interfaces" %>
<script runat="server">
    // The logged user, which the application hands to the library.
    class ExampleUser : IUserIdentity
    {
        public int IdUser { get; set; }
        public string ShortName { get { return "example"; } }
        public int IdAdminUser { get; set; }
        public string LangCode { get; set; }
        public string AuthName { get; set; }
        public string DisplayName { get { return ShortName; } }
        public string Name { get { return ShortName; } }
    }

    protected string name, today, number, stack, history;
    protected DataTable rows;

    protected void Page_Load(object sender, EventArgs e)
    {
        name = Util.GetUrlStringParameter("Name", "nikdo");

        // The application keeps the dialog history in the session.
        if (Session[History.KEY_HISTORY] == null)
            Session[History.KEY_HISTORY] = new History();
        Util.SetHistory("Default-" + name, "Default.aspx");
        History h = (History)Session[History.KEY_HISTORY];
        for (int i = 0; h.GetHItem(i) != null; i++)
            history += h.GetHItem(i).pageId + " [" + h.GetHItem(i).pageParam + "] ";

        NavigationStack ns = NavigationStack.GetNS();
        ns.PushOrSetTopUrlWithParams("Default.aspx", Request.RawUrl);
        stack = ns.NestingLevel + ", nahoře " + ns.GetTopFullUrl();

        today = Format.DateToString(DateTime.Now);
        number = Format.NumberToString(1234567.891);

        using (OracleConnection con = new OracleConnection(Util.GetWebStringParameter("ConnectionString", "")))
        {
            con.Open();
            rows = new CacheDb("example.rcbparam").GetData(new ExampleUser { IdAdminUser = -1 }, con,
                "SELECT code, ivalue FROM rm_rcbparam ORDER BY code", 5).Tables[0];
        }
    }
</script>
<html>
<body>
<p>Jméno z URL: <%= Server.HtmlEncode(name) %></p>
<p>Dnes: <%= today %>, číslo: <%= number %></p>
<p>Zásobník navigace: <%= Server.HtmlEncode(stack) %></p>
<p>Historie: <%= Server.HtmlEncode(history) %></p>
<table>
<% foreach (DataRow row in rows.Rows) { %>
<tr><td><%= row["code"] %></td><td><%= row["ivalue"] %></td></tr>
<% } %>
</table>
</body>
</html>
