/*
 * Exercises the static helpers of Util and Resource against a fake request from Web.Request, so
 * each helper that reads the current request sees the query values Name, Count and Big under
 * application /app. The script tests add an HtmlForm to a fresh Page, call the helpers and then
 * search the output of Render for the emitted script text. The grid tests bind a DataGrid to a
 * Numbers table through the Cells template, so each row carries a check box and a radio button.
 * xUnit builds a new instance for each test, so the context field and its culture are set up again
 * before every test.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using cz.belletix.isor.Utils;
using Xunit;

/// <summary>
/// The request, client script, list and grid controls, resources, logged users,
/// settings, string and ID helpers, Czech identifiers and temporary files.
/// </summary>
public class UtilTests
{
    /// <summary>
    /// Big is above int.MaxValue (2147483647), so it is read only through the Int64 and long
    /// getters. Creating this field also makes the request current for the whole test.
    /// </summary>
    readonly HttpContext context = Web.Request("Name=Jan&Count=12&Big=5000000000");

    /// <summary>
    /// Gives every grid row a check box with ID check and a radio button with ID radio, so
    /// FindControl can locate them row by row.
    /// </summary>
    class Cells : ITemplate
    {
        public void InstantiateIn(Control container)
        {
            container.Controls.Add(new CheckBox { ID = "check" });
            container.Controls.Add(new RadioButton { ID = "radio" });
        }
    }

    /// <summary>
    /// Holds one int column id whose values are ten times the row number. For example, count 3
    /// gives 10, 20, 30, which the grids use as keys.
    /// </summary>
    static DataTable Numbers(int count)
    {
        var table = new DataTable();
        table.Columns.Add("id", typeof(int));
        for (int i = 1; i <= count; i++)
            table.Rows.Add(i * 10);
        return table;
    }

    /// <summary>
    /// Renders the whole page so its registered scripts can be searched as text. Callers add an
    /// HtmlForm to the page first.
    /// </summary>
    static string Render(Page page)
    {
        var writer = new StringWriter();
        page.RenderControl(new HtmlTextWriter(writer));
        return writer.ToString();
    }

    [Fact]
    public void ReadsRequestParametersAndApplicationUrls()
    {
        Assert.Equal("Jan", Util.GetUrlStringParameter("Name"));
        // A missing parameter gives an empty string unless a default is passed, while the int and
        // long getters give null.
        Assert.Equal("", Util.GetUrlStringParameter("None"));
        Assert.Equal("-", Util.GetUrlStringParameter("None", "-"));
        Assert.Equal(12, Util.GetUrlIntParameter("Count"));
        Assert.Null(Util.GetUrlIntParameter("None"));
        Assert.Equal(3, Util.GetUrlIntParameter("None", 3));
        Assert.Equal(5000000000L, Util.GetUrlInt64Parameter("Big"));
        Assert.Equal(5000000000L, Util.GetUrlLongParameter("Big"));
        Assert.Null(Util.GetUrlLongParameter("None"));

        Assert.Equal("http://127.0.0.1/", Util.GetServerUrl(false));
        Assert.Equal("http://127.0.0.1/app/", Util.GetServerAppUrl());
        Assert.Equal("/app/", Util.AppPathWithSlash());
        Assert.Equal("/app/app/MainFrame.aspx", Util.PgUrl);
        Assert.Equal("/app/images/cs-CZ/a.png", Util.GetImagePath("a.png"));
        Assert.Equal("/app/images/cs-CZ/a.png", Resource.GetImagePath("a.png"));
        Assert.Equal("/app/Excels/a.xls", Resource.GetExcelPath("a.xls"));
        // The fake request carries no browser details, and for it IsSupportedBrowser returns
        // false.
        Assert.False(Util.IsSupportedBrowser());
    }

    [Fact]
    public void PutsClientScriptWithTextEscapedForJavaScript()
    {
        Assert.Equal("It\\u0027s \\\"ok\\\"\\n", Util.ConvertStringForJS("It's \"ok\"\n"));
        var page = new Page();
        page.Controls.Add(new HtmlForm());
        Util.Alert(page, "It's");
        // The hidden-field name hid is appended to the script variable name. Passing true adds the
        // line that submits the first form once the user confirms.
        Util.Confirm(page, "Sure?", "hid", true);
        Util.Focus(page, "name'");
        Util.Jump(page, "end");
        Util.WindowOpen(page, "Title", "Text");
        Util.FocusControlOnPageLoad(page, "grid");
        // All the script registrations are rendered in one pass, so every assertion below searches
        // the same output.
        var html = Render(page);

        Assert.Contains("var txt = 'It\\u0027s';", html);
        Assert.Contains("var txtConfirmhid = 'Sure?';", html);
        Assert.Contains("if (bResul)document.forms[0].submit();", html);
        Assert.Contains("document.getElementById('name\\u0027').focus()", html);
        Assert.Contains("document.location.href='#end';", html);
        Assert.Contains("var stWindowOpenTitle = 'Title';", html);
        Assert.Contains("document.getElementById('grid');", html);

        // WaitText writes into the button's onclick attribute rather than into page script, so no
        // page is needed.
        var button = new ImageButton();
        Util.WaitText(button, "Wait'");
        Assert.Equal("f_wait('Wait\\u0027');", button.Attributes["onclick"]);
    }

    [Fact]
    public void SetCalendarRegistersItsScriptOnce()
    {
        var page = new Page();
        page.Controls.Add(new HtmlForm());
        Util.SetCalendar(page);
        // The key alone stands for the type Page on .NET; Mono takes another type for it.
        Assert.True(page.ClientScript.IsStartupScriptRegistered(typeof(Page), "Calendar"));
        // The second call must not add the script again. The first and last index of the function
        // name are equal only when it occurs once, and the registration assertion above shows that
        // it is there.
        Util.SetCalendar(page);
        var html = Render(page);
        Assert.Equal(html.IndexOf("function f_showcalendar"), html.LastIndexOf("function f_showcalendar"));
    }

    [Fact]
    public void SelectsListItems()
    {
        var list = new DropDownList();
        // A list with no items returns DBNull.Value, not null or an empty string.
        Assert.Equal(DBNull.Value, Util.CbGetSelectedValue(list));
        list.Items.Add(new ListItem("Jedna", "1"));
        list.Items.Add(new ListItem("Dva", "2"));

        Util.CbSelectItemByValue(list, "2");
        Assert.Equal("2", Util.CbGetSelectedValue(list));
        Assert.Equal(2, Util.CbGetSelectedIntValue(list));
        Assert.Equal(2L, Util.CbGetSelectedInt64Value(list));
        Util.CbSelectItemByText(list, "Jedna");
        // Value 9 matches no item, so the selection stays on Jedna, whose value is 1.
        Util.SelectItemByValue(list.Items, "9");
        Assert.Equal("1", list.SelectedValue);

        var radios = new RadioButtonList();
        radios.Items.Add("a");
        Util.RblSelectItemByValue(radios, "a");
        Assert.Equal("a", radios.SelectedValue);
    }

    [Fact]
    public void ReadsGridRowsByKeyCheckBoxAndRadioButton()
    {
        // Numbers(3) gives the keys 10, 20 and 30. Through DataKeyField the helpers can find rows
        // by these keys.
        var grid = new DataGrid { DataKeyField = "id", AutoGenerateColumns = false, DataSource = Numbers(3) };
        grid.Columns.Add(new TemplateColumn { ItemTemplate = new Cells() });
        // Binding creates the items from the template, so the boxes can be checked only after this
        // call.
        grid.DataBind();
        ((CheckBox)grid.Items[0].FindControl("check")).Checked = true;
        ((CheckBox)grid.Items[2].FindControl("check")).Checked = true;
        ((RadioButton)grid.Items[1].FindControl("radio")).Checked = true;

        // Rows 0 and 2 are checked, so their keys 10 and 30 are joined with a comma in row order.
        Assert.Equal("10,30", Util.DgGetCheckedIdToString(grid, "check"));
        // The padded string " 20 " still matches row 1 with key 20. Key 40 has no row and gives
        // null, while a null key throws.
        Assert.Same(grid.Items[1], Util.DgGetRowWithGivenPrimaryKey(grid, " 20 "));
        Assert.Null(Util.DgGetRowWithGivenPrimaryKey(grid, 40));
        Assert.Throws<ArgumentNullException>(() => Util.DgGetRowWithGivenPrimaryKey(grid, null));
        Assert.Same(grid.Items[1], Util.DgGetRowMarkedWithRadioButton(grid, "radio"));
        // Naming a control that is not a RadioButton throws ArgumentException.
        Assert.Throws<ArgumentException>(() => Util.DgGetRowMarkedWithRadioButton(grid, "check"));

        // The text is parsed into CurrentPageIndex, and text that is not a number resets the index
        // to 0.
        Util.SetDataGridPage(grid, "2");
        Assert.Equal(2, grid.CurrentPageIndex);
        Util.SetDataGridPage(grid, "x");
        Assert.Equal(0, grid.CurrentPageIndex);
    }

    [Fact]
    public void SplitsTextAndSelectsRowRanges()
    {
        var table = new Table();
        // Each piece between separators becomes one table row. The label joins the pieces with
        // <BR>.
        Util.ParseTextToTable(table, "a|b", '|');
        Assert.Equal(2, table.Rows.Count);
        var label = new Label();
        Util.ParseTextToLabel(label, "a|b", '|');
        Assert.Equal("a<BR>b", label.Text);

        var numbers = Numbers(5);
        // The bounds are 1-based and inclusive: rows 2 to 4 of 10..50 give 20, 30 and 40. An end
        // past the last row is clipped, so 4 to 9 gives 40 and 50.
        Assert.Equal(new[] { 20, 30, 40 }, Util.SelectFromDataTable(numbers, 2, 4).Rows.Cast<DataRow>().Select(row => (int)row["id"]));
        Assert.Equal(new[] { 40, 50 }, Util.SelectFromDataTable(numbers, 4, 9).Rows.Cast<DataRow>().Select(row => (int)row["id"]));
    }

    [Fact]
    public void TakesStringsAndGridHeadersFromResources()
    {
        // Y and N map to the Czech resource strings, and any other value gives an empty string.
        Assert.Equal("Ano", Util.YesNoString("Y"));
        Assert.Equal("Ne", Util.YesNoString("N"));
        Assert.Equal("", Util.YesNoString("x"));

        var grid = new DataGrid();
        var bound = new BoundColumn { DataField = "name" };
        var link = new HyperLinkColumn { DataTextField = "id" };
        grid.Columns.Add(bound);
        grid.Columns.Add(link);
        grid.Columns.Add(new TemplateColumn());
        // After the grid, the arguments come in pairs of data field and resource key. Column name
        // is matched by DataField and column id by DataTextField. The leading id and format string
        // go into the hyperlink column's navigate URL settings.
        Util.AssignDataGridHeaderTexts("id", "Detail.aspx?id={0}", grid, "name", "Str_Yes", "id", "Str_No");
        Assert.Equal("Ano", bound.HeaderText);
        Assert.Equal("Ne", link.HeaderText);
        Assert.Equal("id", link.DataNavigateUrlField);
        Assert.Equal("Detail.aspx?id={0}", link.DataNavigateUrlFormatString);

        // A field without its resource key throws ArgumentException, and so does a null format
        // string.
        Assert.Throws<ArgumentException>(() => Util.AssignDataGridHeaderTexts(grid, "name"));
        Assert.Throws<ArgumentException>(() => Util.AssignDataGridHeaderTexts("id", null, grid));
        // A complete name and key pair passed without the link arguments throws
        // NotSupportedException on this grid, which holds a hyperlink column and a template
        // column.
        Assert.Throws<NotSupportedException>(() => Util.AssignDataGridHeaderTexts(grid, "name", "Str_Yes"));
    }

    [Fact]
    public void KeepsLoggedUsersInApplicationState()
    {
        var application = context.Application;
        // Sessions s1 and s2 record users 7 and 8 in the shared Application state. Removing s1
        // drops only user 7.
        Util.SetSessionLoggedUser(application, "s1", 7);
        Util.SetSessionLoggedUser(application, "s2", 8);
        Assert.True(Util.IsUserLogged(application, 7));

        Util.RemoveSessionLoggedUser(application, "s1");
        Assert.False(Util.IsUserLogged(application, 7));
        Assert.True(Util.IsUserLogged(application, 8));

        // 2000 concurrent writers with distinct sessions and user ids 100 to 2099 check that no
        // entry is lost when calls overlap.
        System.Threading.Tasks.Parallel.For(0, 2000, i => Util.SetSessionLoggedUser(application, "p" + i, 100 + i));
        Assert.All(Enumerable.Range(100, 2000), id => Assert.True(Util.IsUserLogged(application, id)));
    }

    [Fact]
    public void ReadsApplicationSettings()
    {
        // The values come from the test configuration: Grid gives 25, while BadGrid and the absent
        // None both fall back to the default 10.
        Assert.Equal("Údržba", Util.GetMaintenanceSubject());
        Assert.Equal("-", Util.GetWebStringParameter("None", "-"));
        Assert.Equal(25, Util.DgGetPageSize("Grid", 10));
        Assert.Equal(10, Util.DgGetPageSize("BadGrid", 10));
        Assert.Equal(10, Util.DgGetPageSize("None", 10));
    }

    [Fact]
    public void ShortensAndConvertsStrings()
    {
        // CropString keeps the first n characters. CutString counts the "..." within the limit, so
        // 5 leaves two letters, but a custom suffix is added after n characters.
        Assert.Equal("abc", Util.CropString("abcdef", 3));
        Assert.Equal("ab...", Util.CutString("abcdefgh", 5));
        Assert.Equal("abc~", Util.CutString("abcdef", 3, "~"));
        Assert.Equal("ab", Util.Substring("abcdef", 2));
        // A limit of 10 keeps six characters plus " ...", which makes ten in all. Short text is
        // returned unchanged.
        Assert.Equal("abcdef ...", Util.TextToTab("abcdefghijkl", 10));
        Assert.Equal("short", Util.TextToTab("short"));
        Assert.Equal("abc|def|g hi", Util.ParseLongString("abcdefg hi", ' ', '|', 2));
        Assert.Equal("Prilis zlutoucky kun", Util.RemoveDiacritics("Příliš žluťoučký kůň"));
        Assert.Equal("'a','b'", Util.JoinArray(new[] { "a", "b" }, ",", "'"));
        Assert.Equal("1,5", Util.ReplacePointByComma("1.5"));
        // The helper returns the named group value, or an empty string when the pattern does not
        // match.
        Assert.Equal("42", Util.GetValueByRegex("id=\"42\"", "id=\"(?<value>\\w+)\""));
        Assert.Equal("", Util.GetValueByRegex("x", "id=(?<value>\\w+)"));
    }

    [Fact]
    public void ConvertsObjectsWithDefaults()
    {
        // An empty string converts to long.MinValue, not zero.
        Assert.Equal(long.MinValue, Util.ConvertObjectToInt64(""));
        Assert.Equal(5L, Util.ConvertObjectToInt64("5"));
        Assert.Null(Util.ConvertObjectToNullableLong("x"));
        Assert.Equal(1.5m, Util.ConvertToDecimalDef("1.5", 0));
        Assert.Equal(-1m, Util.ConvertToDecimalDef(DBNull.Value, -1));
        Assert.Equal(-1, Util.ConvertToIntDef("x", -1));
        Assert.Null(Util.GetNullableLong("x"));
        // Under cs-CZ the comma is the decimal separator, so "2,5" parses and "1,5" counts as
        // numeric but not as an integer.
        Assert.Equal(2.5m, Util.GetNullableDecimal("2,5"));
        Assert.Null(Util.GetNullableDate("x"));
        Assert.True(Util.IsNumeric("1,5"));
        Assert.False(Util.IsInteger("1,5"));
        Assert.True(Util.IsInteger("2"));
        Assert.False(Util.NotNull(DBNull.Value));
        Assert.True(Util.IsNullOrDBNull(null));
        // A date before MaxDate is valid, and MaxDate itself is not.
        Assert.True(Util.IsValid(DateTime.Now.AddDays(-1), Util.MaxDate));
        Assert.False(Util.IsValid(Util.MaxDate, Util.MaxDate));
        // This changes the culture only for the current thread. The next test runs Web.Request
        // again, which sets cs-CZ back.
        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
        Assert.Equal(1.5m, Util.ConvertToDecimalDef(1.5, 0));
    }

    [Fact]
    public void TurnsIdListsIntoStringsAndBack()
    {
        // Spaces around each id are trimmed, and every id comes back boxed as a long.
        var ids = Util.StringToArrOfIDs(" 1, 22 ,3");
        Assert.Equal(new object[] { 1L, 22L, 3L }, ids);
        Assert.Equal("1,22,3", Util.ArrOfIDsToString(ids));
        // A null array gives an empty string, and a blank string gives an empty array, but a null
        // string throws.
        Assert.Equal("", Util.ArrOfIDsToString(null));
        Assert.Empty(Util.StringToArrOfIDs(" "));
        Assert.Throws<ArgumentNullException>(() => Util.StringToArrOfIDs(null));
    }

    [Fact]
    public void ChecksCzechBusinessIdentifiers()
    {
        // A letter among the eight characters makes the IC number invalid.
        Assert.True(Util.IsValidIcNumber("12345678"));
        Assert.False(Util.IsValidIcNumber("1234567a"));
        // The same digits are accepted with the slash and rejected without it.
        Assert.True(Util.IsValidRcNumber("801231/1234"));
        Assert.False(Util.IsValidRcNumber("8012311234"));
        // An empty value counts as valid, and a five-digit value does not.
        Assert.True(Util.IsValidMidasOrNull(""));
        Assert.True(Util.IsValidMidasOrNull("123456"));
        Assert.False(Util.IsValidMidasOrNull("12345"));
        Assert.True(Util.IsValidTSOrNull("1234567"));
        Assert.False(Util.IsValidTSOrNull("12345a7"));
    }

    [Fact]
    public void GetTempPathNameCreatesNewFiles()
    {
        // Each call creates a real file, so the test deletes both afterwards.
        var first = Util.GetTempPathName();
        var second = Util.GetTempPathName();

        Assert.NotEqual(first, second);
        // GetTempPath ends with a separator and GetDirectoryName does not, hence the TrimEnd.
        Assert.Equal(Path.GetTempPath().TrimEnd('/'), Path.GetDirectoryName(first));
        Assert.True(File.Exists(first) && File.Exists(second));
        File.Delete(first);
        File.Delete(second);
    }
}
