/*
 * Tests parsing, validation, normalisation and display of dates and numbers in the application's
 * d.M.yyyy H:mm layout with space-grouped, comma-decimal numbers. It also covers reading dates
 * from strings, DateTime and the Oracle value types, and the text helpers for reports. The
 * constructor sets up a web request before each test.
 */
using System;
using System.Linq;
using cz.belletix.isor.Utils;
using Oracle.DataAccess.Types;
using Xunit;

/// <summary>
/// User input by type code, the application's display layout, and report text.
/// </summary>
public class FormatTests
{
    /// <summary>
    /// 14:05 on 5 March 2021; day comes before month in every string below.
    /// </summary>
    static readonly DateTime March5 = new DateTime(2021, 3, 5, 14, 5, 0);

    public FormatTests() => Web.Request();

    [Fact]
    public void ParsesTypedDatesAndNumbers()
    {
        // Surrounding and doubled spaces are tolerated. "1 234,5" reads the space as a group
        // separator and the comma as the decimal point.
        Assert.Equal(March5, Format.StringToDate(" 5.3.2021  14:05 "));
        Assert.Equal(March5.Date, Format.StringToDate("05.03.2021"));
        Assert.Equal(1234.5, Format.StringToNumber("1 234,5"));
        Assert.Equal(DBNull.Value, Format.StringToDateOrDbNull(""));
        Assert.Equal(DBNull.Value, Format.StringToNumberOrDbNull(""));
        Assert.Equal(DBNull.Value, Format.StringToIntOrDbNull(""));
        Assert.Equal(12, Format.StringToIntOrDbNull("12"));
        Assert.Equal(-1, Format.StringToIntOrDefault("abc", -1));
        // The FormatHelper variant is expected to throw rather than return DBNull, naming the
        // input as inputString:'x' in its message.
        Assert.Contains("inputString:'x'", Assert.Throws<Exception>(() => FormatHelper.StringToIntOrDbNull("x")).Message);
    }

    [Fact]
    public void ValidatorsRejectBadInput()
    {
        Assert.True(Format.IsValidDate("1.1.2020 8:00"));
        Assert.False(Format.IsValidDate("31.2.2021"));
        Assert.False(Format.IsValidDate(null));
        Assert.True(Format.IsValidDateInFormat("05.03.2021"));
        // IsValidDateInFormat wants two-digit day and month, so 5.3.2021 fails where 05.03.2021
        // passes.
        Assert.False(FormatHelper.IsValidDateInFormat("5.3.2021"));
        Assert.False(FormatHelper.IsValidDateInFormat("31.02.2021"));
        Assert.False(Format.IsValidNumber("12a"));
        Assert.False(Format.IsValidNumber(null));
        Assert.True(Format.IsValidInteger(" 12 "));
        Assert.False(Format.IsValidInteger("1,5"));
        Assert.False(Format.IsValidUnsignedInteger("-1"));
        // 4294967295 is the largest unsigned 32-bit value and is still accepted.
        Assert.True(FormatHelper.IsValidUnsignedInteger("4294967295"));
        Assert.True(Format.IsValidPhoneNumber("+420 123-456"));
        Assert.False(Format.IsValidPhoneNumber("(12) 345"));
    }

    [Fact]
    public void CheckAndNormalizeRewritesOnlyValidValues()
    {
        // Valid values are rewritten: 05.03.2021 becomes 5.3.2021 0:00, and 1 234,567 becomes
        // 1234.57 with two decimals and a dot. Integers are trimmed, and CharType returns the text
        // untouched, spaces included.
        var cases = new[] { ("05.03.2021", Format.DateType, "5.3.2021 0:00"), ("1 234,567", Format.FloatType, "1234.57"),
            (" 42 ", Format.IntegerType, "42"), (" 7 ", Format.UnsignedType, "7"), (" any ", Format.CharType, " any ") };
        foreach (var (input, type, expected) in cases)
        {
            var value = input;
            Assert.True(Format.CheckAndNormalize(ref value, type));
            Assert.Equal(expected, value);
        }
        // "-x" fails for every type, the unknown code 'Z' included, and the value is expected to
        // stay as given.
        foreach (var type in new[] { Format.DateType, Format.FloatType, Format.IntegerType, Format.UnsignedType, 'Z' })
        {
            var value = "-x";
            Assert.False(Format.CheckAndNormalize(ref value, type));
            Assert.Equal("-x", value);
        }
    }

    [Fact]
    public void IdentNumberIsPaddedToEightDigits()
    {
        // " 1234 " is trimmed and padded to eight digits; nine digits or a letter fail.
        Assert.True(Format.GetValidIdentNumber(" 1234 ", out var ident));
        Assert.Equal("00001234", ident);
        Assert.False(FormatHelper.GetValidIdentNumber("123456789", out ident));
        Assert.False(Format.GetValidIdentNumber("12a", out ident));
    }

    [Fact]
    public void ShowsDatesAndNumbersInApplicationLayout()
    {
        var date = March5.AddSeconds(9);
        // The nine seconds are dropped in the display layout but kept by DateToStringFixSafe,
        // which pads day and month to two digits.
        Assert.Equal("5.3.2021 14:05", Format.DateToString(date));
        Assert.Equal("5.3.2021 14:05", Format.DateToStringSafe((object)date));
        Assert.Equal("5.3.2021", Format.DateToStringShort(date));
        Assert.Equal("5.3.2021", Format.DateToStringShort((object)"5.3.2021 14:05"));
        Assert.Equal("05.03.2021 14:05:09", Format.DateToStringFixSafe(date));
        Assert.Equal("2021-03-05", Format.DateToStringFix(date, "yyyy-MM-dd"));
        Assert.Equal("", Format.DateToStringSafe(DBNull.Value));
        Assert.Equal("", Format.DateToString((object)null));
        // DateTime.MinValue is shown as empty, just like null and DBNull.
        Assert.Equal("", Format.DateToStringShortSafe(DateTime.MinValue));
        Assert.Equal("1 234 567,89", Format.NumberToString(1234567.891));
        Assert.Equal("1 234,6", Format.NumberToString(1234.56, 1));
        Assert.Equal("1 234,6", Format.NumberToString((object)"1234.56", 1));
        // Two decimals by default, so -0.5 shows as -0,50.
        Assert.Equal("-0,50", Format.NumberToString((object)-0.5));
        Assert.Equal("", Format.NumberToString((object)DBNull.Value));
        // 9:45:36 gives 9.76 because 45 minutes 36 seconds is 2736 seconds, and 2736 / 3600 = 0.76
        // of an hour.
        Assert.Equal(9.76m, Format.DateToDecimalTime(new DateTime(2021, 1, 1, 9, 45, 36)));
        Assert.Equal(0, Format.ConvertToDoubleOrZero("x"));
        Assert.Equal(2.5f, Format.SafeParse("2,5", 0));
        Assert.Equal(1f, FormatHelper.SafeParse("x", 1));
        // The culture is switched last: the layout is still expected to use a space and a comma
        // under the invariant culture.
        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
        Assert.Equal("1 234,5", Format.NumberToString((object)1234.5, 1));
    }

    [Fact]
    public void ObjectToDateTimeReadsStringsDateTimesAndOracleTypes()
    {
        foreach (var value in new object[] { "5.3.2021 14:05", March5, new OracleDate(March5), new OracleTimeStamp(March5),
            new OracleTimeStampLTZ(March5), new OracleTimeStampTZ(March5), new OracleString("5.3.2021 14:05") })
            Assert.Equal(March5, Format.ObjectToDateTime(value));
        // Any other type is expected to throw NotSupportedException, while the Safe variant
        // returns null for text it cannot read.
        Assert.Throws<NotSupportedException>(() => Format.ObjectToDateTime(new object()));
        Assert.Null(Format.ObjectToDateTimeSafe("x"));
    }

    [Fact]
    public void PreparesTextForReports()
    {
        // 1994 is M + CM + XC + IV.
        Assert.Equal("MCMXCIV", Format.GetRomanNumber(1994));
        // 1 gives a, and past z the letter repeats: 27 gives aa and 28 gives bb.
        Assert.Equal(new[] { "a", "aa", "bb" }, new[] { 1, 27, 28 }.Select(FormatHelper.GetNumberToAlphaNS));
        Assert.Equal("a „b“ c „d“", Format.FormatQuotesToCZ("a \"b\" c \"d\""));
        // Only the space after the listed word v becomes a non-breaking space, along with &nbsp;.
        // The &gt; and &amp; entities are decoded.
        Assert.Equal("byl v\u00A0Praze\u00A0> R&D", Format.FormatNBSPsForPDF("byl v Praze&nbsp;&gt; R&amp;D", new[] { "v" }));
        // A space entity whose ampersand is itself encoded becomes a non-breaking space too.
        Assert.Equal("a\u00A0b", Format.FormatNBSPsForDOCX("a&amp;#32;b"));
        Assert.Equal("Name\u00A0x", Format.FormatNBSPsForDOCXParam("[Name]&#32;x"));
        var xml = Format.SafeStringForXml("a<b & \"c\" 'd'>");
        Assert.Equal("a&lt;b &amp; &quot;c&quot; &apos;d&apos;&gt;", xml);
        // RightInnerXml is expected to turn the five escapes back into the original text.
        Assert.Equal("a<b & \"c\" 'd'>", Format.RightInnerXml(xml));
    }
}
