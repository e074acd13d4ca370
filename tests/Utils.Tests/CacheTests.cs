/*
 * Tests the XML serializer and the AppCache helpers over the ASP.NET cache of HttpContext.Current.
 * xUnit builds a new instance for each test, so the constructor sets up a web request and removes
 * every key starting with "test." before each one. Keys outside that prefix, such as other.test,
 * are left in place and outlive a test.
 */
using System;
using System.Web;
using Utils;
using Xunit;

/// <summary>
/// Its fields are public, and the serialization test looks for them as the elements Id and Name.
/// </summary>
public class Item
{
    public int Id;
    public string Name;
}

/// <summary>
/// XML serialization and the web cache.
/// </summary>
public class CacheTests
{
    /// <summary>
    /// An expiry long enough that no entry runs out while a test runs.
    /// </summary>
    static readonly TimeSpan Minute = TimeSpan.FromMinutes(1);

    public CacheTests()
    {
        // The tests read HttpContext.Current.Cache, so this call has to come before the ClearItems
        // below and before any test body.
        Web.Request();
        AppCache.ClearItems(key => key.StartsWith("test."));
    }

    [Fact]
    public void SerializesObjectToXmlTextAndElement()
    {
        var item = new Item { Id = 1, Name = "a" };

        Assert.Contains("<Id>1</Id>", ObjectSerializer.SerializeToXml(item));
        Assert.Equal("a", ObjectSerializer.SerializeToXmlElement(item)["Name"].InnerText);
        // With a prefix and a namespace, the test expects the element name to stay "Item" and the
        // prefix to appear only as the xmlns:p declaration.
        var element = ObjectSerializer.SerializeToXmlElement(item, "p", "urn:test");
        Assert.Equal("Item", element.Name);
        Assert.Equal("urn:test", element.GetAttribute("xmlns:p"));
        Assert.Equal("1", element["Id"].InnerText);
    }

    [Fact]
    public void GetBuildsValueOnMissOnly()
    {
        // calls counts the factory runs. The first Get and the first GetWithAbsoluteExpiration
        // each build (1, then 2), and their repeats return the cached value.
        int calls = 0;
        Assert.Equal(1, AppCache.Get("test.sliding", Minute, () => ++calls));
        Assert.Equal(1, AppCache.Get("test.sliding", Minute, () => ++calls));
        Assert.Equal(2, AppCache.GetWithAbsoluteExpiration("test.absolute", Minute, () => ++calls));
        Assert.Equal(2, AppCache.GetWithAbsoluteExpiration("test.absolute", Minute, () => ++calls));

        // A factory that returns null is expected to run on both calls, raising calls from 2 to 4,
        // so null is not kept.
        AppCache.Get<string>("test.null", Minute, () => { calls++; return null; });
        AppCache.Get<string>("test.null", Minute, () => { calls++; return null; });
        Assert.Equal(4, calls);

        // Without a context the test expects no cache: the same key builds again and gives 5.
        HttpContext.Current = null;
        Assert.Equal(5, AppCache.Get("test.sliding", Minute, () => ++calls));
    }

    [Fact]
    public void ClearDropsOneKeyAndClearItemsEveryPickedKey()
    {
        AppCache.Set("test.one", "a", Minute);
        AppCache.SetWithAbsoluteExpiration("test.two", "b", Minute);
        AppCache.Set("other.test", "c", Minute);

        AppCache.Clear("test.one");
        Assert.Null(HttpContext.Current.Cache["test.one"]);
        Assert.Equal("b", HttpContext.Current.Cache["test.two"]);

        // Removes test.two but keeps other.test, because the predicate sees only keys starting
        // with "test.".
        AppCache.ClearItems(key => key.StartsWith("test."));
        Assert.Null(HttpContext.Current.Cache["test.two"]);
        Assert.Equal("c", HttpContext.Current.Cache["other.test"]);
    }
}
