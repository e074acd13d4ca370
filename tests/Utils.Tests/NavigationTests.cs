/*
 * Tests the navigation stack kept in the session, the URL parameter builder AppUrlParameters, and
 * the page history used by Util.SetHistory. Each test gets a fresh instance whose constructor
 * starts a request with the query Id=5 and takes its stack. PopUrl for a page is expected to
 * remove that page and the one below it and return the full URL of the one below, or an
 * alternative when none is left.
 */
using System;
using cz.belletix.isor.Utils;
using Xunit;

/// <summary>
/// The navigation stack and the dialog history in the session, and URL parameters.
/// </summary>
public class NavigationTests
{
    readonly NavigationStack ns;

    public NavigationTests()
    {
        Web.Request("Id=5");
        // The next test step expects GetNS to return this same object, so the stack lives in the
        // session rather than per call.
        ns = NavigationStack.GetNS();
    }

    [Fact]
    public void StackInSessionGoesBackPastCurrentPage()
    {
        ns.PushUrl("A.aspx", "A.aspx?x=1");
        Assert.Same(ns, NavigationStack.GetNS());
        // A different page is pushed, giving level 2. The same page again only replaces the top's
        // full URL, so the level stays 2.
        Assert.Equal(2, ns.PushOrSetTopUrl("B.aspx", "B.aspx?y=1"));
        Assert.Equal(2, ns.PushOrSetTopUrl("B.aspx", "B.aspx?y=2"));
        Assert.Equal("B.aspx?y=2", ns.GetTopFullUrl());
        // Page names are expected to compare regardless of case.
        Assert.True(ns.OnTopIs("b.ASPX"));

        Assert.Equal("A.aspx?x=1", ns.PopUrl("B.aspx"));
        Assert.True(ns.IsEmpty);
    }

    [Fact]
    public void PopOnEmptyStackNeedsAlternative()
    {
        ns.PushUrl("A.aspx", "A.aspx?x=1");
        Assert.Equal("Home.aspx", ns.PopUrl("A.aspx", "Home.aspx"));
        // With the stack empty and no alternative, both pops are expected to throw
        // InvalidOperationException.
        Assert.Throws<InvalidOperationException>(() => ns.PopUrl("A.aspx"));
        Assert.Throws<InvalidOperationException>(() => ns.PopUrlFullUrl("A.aspx"));
        var home = new AppUrlParameters { PgUrl = "Home.aspx" };
        Assert.Equal("/app/app/MainFrame.aspx?PgUrl=Home.aspx", ns.PopUrl("A.aspx", home));
    }

    [Fact]
    public void WithParamsVariantsCompareFullUrl()
    {
        ns.PushOrSetTopUrlWithParams("A.aspx", "A.aspx?x=1");
        // The WithParams variant compares full URLs: x=2 differs from x=1 and is pushed (level 2),
        // while the same x=2 again only sets the top.
        Assert.Equal(2, ns.PushOrSetTopUrlWithParams("A.aspx", "A.aspx?x=2"));
        Assert.Equal(2, ns.PushOrSetTopUrlWithParams("A.aspx", "A.aspx?x=2"));
        Assert.Equal("A.aspx?x=1", ns.PopUrlFullUrl("A.aspx?x=2"));

        ns.PushUrl("List.aspx", "List.aspx?Id=1");
        ns.PushUrl("Detail.aspx", "Detail.aspx?Id=5");
        ns.PushUrl("Detail.aspx", "Detail.aspx?Id=5&Tab=2");
        var parameters = new AppUrlParameters();
        parameters.AddParameter("Id", "5");
        // Both Detail entries with Id 5 are passed over, so the page to return to is
        // List.aspx?Id=1.
        Assert.Equal("List.aspx?Id=1", ns.PopUrlWithParam("Detail.aspx", "Id", parameters));
    }

    [Fact]
    public void FindUrlCutsEverythingAboveIt()
    {
        ns.PushUrl("A.aspx", "A.aspx?1");
        ns.PushUrl("B.aspx", "B.aspx?1");
        ns.PushUrl("C.aspx", "C.aspx?1");

        // A page that is not on the stack gives null and leaves all three levels.
        Assert.Null(ns.FindUrlAndMakeItTop("X.aspx"));
        Assert.Equal(3, ns.NestingLevel);
        // Finding B drops C above it, leaving two levels; FindUrlPopItAndCutRest then removes A as
        // well and returns its full URL.
        Assert.Equal("B.aspx?1", ns.FindUrlAndMakeItTop("B.aspx"));
        Assert.Equal(2, ns.NestingLevel);
        Assert.Equal("A.aspx?1", ns.FindUrlPopItAndCutRest("A.aspx"));
        Assert.True(ns.IsEmpty);
    }

    [Fact]
    public void AppUrlParametersGoOnStackAsMainFrameUrl()
    {
        var parameters = new AppUrlParameters { PgUrl = "app/Page.aspx", IdTab = "3" };
        ns.PushUrl(parameters);
        Assert.Equal("app/Page.aspx", ns.GetTopPgUrl());
        // Parameters are written in name order into the main-frame URL: IdTab before PgUrl.
        Assert.Equal("/app/app/MainFrame.aspx?IdTab=3&PgUrl=app/Page.aspx", ns.GetTopUrlInfo().FullUrl);

        ns.SetTopUrl("X.aspx", "X.aspx?1");
        Assert.True(ns.IsOnlyThisPage("X.aspx"));
        ns.SetTopUrl("X.aspx?2");
        // The argumentless PopUrl is expected to return the top's own full URL.
        Assert.Equal("X.aspx?2", ns.PopUrl());
        ns.PushUrl("Y.aspx", "Y.aspx");
        ns.Clear();
        Assert.True(ns.IsEmpty);
    }

    [Fact]
    public void AppUrlParametersBuildUrlParamString()
    {
        var parameters = new AppUrlParameters { PgUrl = "app/P.aspx", IdFolderType = "12", FolderTypeCode = "FT", ClientSubmitTime = "2021/3/5/14/5/9" };
        parameters.AddParameter("Empty", "");
        parameters.AddParameter("Name", "a b&c");

        // The empty parameter and the properties IdFolderType, FolderTypeCode and ClientSubmitTime
        // are left out; the rest is sorted by name and URL-encoded unless false is passed.
        Assert.Equal("Name=a+b%26c&PgUrl=app%2fP.aspx", parameters.GetUrlParamString());
        Assert.Equal("Name=a b&c&PgUrl=app/P.aspx", parameters.GetUrlParamString(false));
        Assert.Equal("", parameters.IdTab);
        // The text 2021/3/5/14/5/9 is read as year, month, day, hour, minute and second.
        Assert.Equal(new DateTime(2021, 3, 5, 14, 5, 9), parameters.ClientSubmitTime);

        var copy = new AppUrlParameters(parameters);
        Assert.Equal(parameters.GetUrlParamString(false), copy.GetUrlParamString(false));
        Assert.Equal(12, copy.IdFolderType);
        Assert.Equal("FT", copy.FolderTypeCode);
        // The copy is expected to carry the folder fields but not ClientSubmitTime.
        Assert.Null(copy.ClientSubmitTime);
    }

    [Fact]
    public void HistoryCutsTheRestWhenPageComesAgain()
    {
        var history = new History();
        history.InsertHItem("A", "");
        history.InsertHItem("B", "b");
        history.InsertHItem("C", "");
        Assert.Equal("C", history.GetHItem(2).pageId);

        // Inserting B again replaces its parameter and cuts C, which followed it.
        history.InsertHItem("B", "new");
        Assert.Equal("new", history.GetHItem(1).pageParam);
        Assert.Null(history.GetHItem(2));

        history.InsertParamHItem("A", "a");
        // InsertParamHItem keeps the later items. A's empty parameter becomes a, while B keeps
        // new.
        history.InsertParamHItem("B", "ignored");
        Assert.Equal("a", history.GetHItem(0).pageParam);
        Assert.Equal("new", history.GetHItem(1).pageParam);
        history.RemoveHItemsAt("B");
        Assert.Null(history.GetHItem(1));
        history.RemoveAllHItems();
        Assert.Null(history.GetHItem(0));
    }

    [Fact]
    public void SetHistoryRecordsPagesAndWhereTheyWereLeftFor()
    {
        var history = new History();
        Util.SetHistory("List", "List.aspx");
        // This History is not in the session yet, so SetHistory cannot reach it and it stays
        // empty.
        Assert.Null(history.GetHItem(0));

        Web.Request("Id=5").Session[History.KEY_HISTORY] = history;
        Util.SetHistory("List", "List.aspx");
        Util.SetHistory("Detail", "Detail.aspx");
        Assert.Equal("List", history.GetHItem(0).pageId);
        // When Detail is recorded, the List entry receives the URL to return to it: here the
        // main-frame URL with the request's query Id=5.
        Assert.Equal("/app/app/MainFrame.aspx?Id=5", history.GetHItem(0).pageParam);

        NavigationStack.GetNS().PushUrl("Detail.aspx", "Detail.aspx?Id=6");
        Util.SetHistory("Edit", "Edit.aspx");
        // With Detail.aspx?Id=6 on top of the navigation stack, recording Edit stores that URL on
        // the Detail entry.
        Assert.Equal("Detail.aspx?Id=6", history.GetHItem(1).pageParam);
        Assert.Equal("Edit", history.GetHItem(2).pageId);

        Util.SetHistoryExtra("Detail");
        // SetHistoryExtra cuts from Detail on, and ResetHistory then empties the rest.
        Assert.Null(history.GetHItem(1));
        Util.ResetHistory();
        Assert.Null(history.GetHItem(0));
    }
}
