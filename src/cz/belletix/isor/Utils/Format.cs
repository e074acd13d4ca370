/*
 * Converts between user-entered strings, database values and display text for dates and numbers in
 * a fixed day-month-year layout with a space as group separator and a comma as decimal separator.
 * It forwards the remaining checks and text conversions to FormatHelper. GetFormat supplies the
 * date, time and number patterns that both the parsing and the output methods build on, so
 * changing a pattern there changes both directions. The object overloads turn null and DBNull into
 * an empty string and otherwise go through ObjectToDateTime, which accepts strings, DateTime and
 * the Oracle date and timestamp types. CheckAndNormalize picks a check by a one-letter type code
 * and rewrites valid input into a normalized form.
 */
using System;
using System.Data;
using System.Globalization;
using System.Web;
using Oracle.DataAccess.Client;
using Oracle.DataAccess.Types;
using cz.belletix.db;
using log4net;


namespace cz.belletix.isor.Utils
{
    /// <summary>
    /// This class is used for all data-formating operation.
    /// </summary>
    public class Format
    {
        /// <summary>
        /// Selects which pattern GetFormat returns.
        /// </summary>
        public enum FormatType
        {
            Date = 0,
            Time,
            Number
        };

        public const string cacheItemFormats = "Formats";

        /// <summary>
        /// One-letter type codes that CheckAndNormalize accepts; FormatHelper declares the same
        /// values.
        /// </summary>
        public const char DateType = 'D';
        public const char FloatType = 'N';
        public const char IntegerType = 'I';
        public const char UnsignedType = 'U';
        public const char CharType = 'C';

        #region Format

        /// <summary>
        /// Gets the format based on a format type.
        /// </summary>
        /// <param name="format">The Format type.</param>
        /// <param name="regularExpression">Returns Format regular expresion.</param>
        /// <param name="formatExpression">Returns Format expresion.</param>
        private static void GetFormat(FormatType format, out string regularExpression, out string formatExpression)
        {
            // regularExpression is always returned empty; only formatExpression varies.
            regularExpression = "";
            switch (format)
            {
                case FormatType.Date:
                    formatExpression = "d.M.yyyy";
                    break;
                case FormatType.Time:
                    formatExpression = "H:mm";
                    break;
                case FormatType.Number:
                    // The number pattern is read by position: character 0 is the group separator
                    // (a space), 1 the group size (3), 2 the decimal separator (a comma) and 3 the
                    // number of decimal digits (2). This gives output such as 1 234 567,89.
                    formatExpression = " 3,2";
                    break;
                default:
                    formatExpression = "";
                    break;
            }
        }

        #endregion

        #region StringToDate, IsValidDate, DateToString

        /// <summary>
        /// The layout CheckAndNormalize writes dates in, with no zero padding and a 24-hour clock.
        /// </summary>
        public const string normalizedDateFormat = "d.M.yyyy H:mm";

        /// <summary>
        /// Converts a string to a date.
        /// </summary>
        /// <param name="date">The date that should be in the correct date format.</param>
        /// <returns>Returns a new DateTime instance.</returns>
        public static DateTime StringToDate(string date)
        {
            string formatDate, regExDate;
            GetFormat(FormatType.Date, out regExDate, out formatDate);
            string formatTime, regExTime;
            GetFormat(FormatType.Time, out regExTime, out formatTime);

            // Date with time is tried first, then date alone: "5.3.2021 14:05" parses to 14:05 and
            // "5.3.2021" to midnight. A null provider means the current culture, and the
            // white-space flags also accept input such as " 5.3.2021  14:05 ".
            var dateTimeFormats = new[] { formatDate + ' ' + formatTime, formatDate };

            return DateTime.ParseExact(date, dateTimeFormats, null,
                DateTimeStyles.AllowLeadingWhite |
                DateTimeStyles.AllowTrailingWhite |
                DateTimeStyles.AllowInnerWhite |
                DateTimeStyles.NoCurrentDateDefault);
        }

        /// <summary>
        /// Converts a string to a date or DBNull value in case of an empty string.
        /// </summary>
        /// <param name="date">The date that should be in the correct date format.</param>
        /// <returns>Returns a new DateTime instance or DBNull value.</returns>
        public static object StringToDateOrDbNull(string date)
        {
            // An empty string becomes DBNull for a nullable database column. A null string is not
            // accepted, because Length is read directly.
            if (date.Length > 0)
            {
                return StringToDate(date);
            }
            else
            {
                return Convert.DBNull;
            }
        }

        public static int StringToIntOrDefault(string num, int def)
        {
            try
            {
                // Any failure, such as "abc" or a value beyond Int32, returns def. A null string
                // yields 0 rather than def, since Convert.ToInt32 maps null to 0.
                return Convert.ToInt32(num);
            }
            catch (Exception)
            {
                return def;
            }
        }

        public static double ConvertToDoubleOrZero(object o)
        {
            return FormatHelper.ConvertToDoubleOrZero(o);
        }

        /// <summary>
        /// Checks if a string contains a date.
        /// </summary>
        /// <param name="date">The date that should be in the correct date format.</param>
        /// <returns>Returns true if the date is OK otherwise false.</returns>
        public static bool IsValidDate(string date)
        {
            try
            {
                // The string is parsed only for its exceptions. ArgumentNullException (null input)
                // and FormatException become false, and any other exception propagates.
                StringToDate(date);
            }
            catch (ArgumentNullException)
            {
                return false;
            }
            catch (FormatException)
            {
                return false;
            }
            return true;
        }

        public static bool IsValidDateInFormat(string date)
        {
            return FormatHelper.IsValidDateInFormat(date);
        }

        public static string DateToStringFix(DateTime date, string stFormatString)
        {
            return FormatHelper.DateToStringFix(date, stFormatString);
        }

        public static string DateToString(DateTime date)
        {
            string formatDate, regExDate;
            GetFormat(FormatType.Date, out regExDate, out formatDate);
            string formatTime, regExTime;
            GetFormat(FormatType.Time, out regExTime, out formatTime);

            // 5 March 2021 at 14:05 gives "5.3.2021 14:05"; in a custom format string the colon is
            // the current culture's time separator.
            return date.ToString(formatDate + ' ' + formatTime);
        }

        public static decimal DateToDecimalTime(DateTime date)
        {
            return FormatHelper.DateToDecimalTime(date);
        }

        public static string DateToStringShort(DateTime date)
        {
            string formatDate, regExDate;
            GetFormat(FormatType.Date, out regExDate, out formatDate);

            // Writes the date part only, for example "5.3.2021".
            return date.ToString(formatDate);
        }

        public static string DateToString(object date)
        {
            // null and DBNull give an empty string. Any other value must be convertible by
            // ObjectToDateTime, or that method throws.
            if (!Convert.IsDBNull(date) && (date != null))
                return DateToString(ObjectToDateTime(date));
            else
                return String.Empty;
        }

        public static string DateToStringFixSafe(object date)
        {
            // The default layout is zero-padded and includes seconds, for example "05.03.2021
            // 14:05:09".
            return DateToStringFixSafe(date, "dd.MM.yyyy HH:mm:ss");
        }

        public static string DateToStringFixSafe(object date, string stFormatString)
        {
            if ((date != null) && (!Convert.IsDBNull(date)))
            {
                DateTime dtDate = ObjectToDateTime(date);
                return DateToStringFix(dtDate, stFormatString);
            }
            else
                return String.Empty;
        }

        public static string DateToStringSafe(object date)
        {
            if ((date != null) && (!Convert.IsDBNull(date)))
            {
                return DateToString(ObjectToDateTime(date));
            }
            else
                return String.Empty;
        }
        public static string DateToStringShort(object date)
        {
            // Empty text is found through ToString, so an empty string gives an empty result. A
            // null argument is not checked here, unlike in DateToStringShortSafe.
            if (!Convert.IsDBNull(date) && !String.IsNullOrEmpty(date.ToString()))
                return DateToStringShort(ObjectToDateTime(date));
            else
                return String.Empty;
        }

        public static string DateToStringShortSafe(object date)
        {
            if ((date != null) && (!Convert.IsDBNull(date)) && (!String.IsNullOrEmpty(date.ToString())))
            {
                DateTime dt = ObjectToDateTime(date);
                // DateTime.MinValue is shown as an empty string instead of "1.1.0001".
                if (dt == DateTime.MinValue)
                    return string.Empty;
                return DateToStringShort(dt);
            }
            else
                return String.Empty;
        }

        #endregion

        #region ObjectToDateTimeSafe, ObjectToDateTime

        public static DateTime? ObjectToDateTimeSafe(object oDate)
        {
            try
            {
                // Every failure becomes null, including null input, unsupported types and
                // unparsable strings.
                return ObjectToDateTime(oDate);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Convertes an object value to a DateTime value.
        /// </summary>
        /// <param name="oDate">An object value to convert. Only the types 'OracleDate', 'OracleTimeStamp', 'OracleTimeStampLTZ' and 'OracleTimeStampTZ' are suported here.</param>
        /// <returns>Returns a DateTime value.</returns>
        public static DateTime ObjectToDateTime(object oDate)
        {
            DateTime date = DateTime.MinValue;
            // Dispatches on the full name of the runtime type; types that are not listed go to the
            // default branch. A null oDate throws NullReferenceException on GetType.
            switch (oDate.GetType().FullName)
            {
                case "System.String":
                    string stDate = (string)oDate;
                    // Strings are parsed with DateTime.Parse and the current culture, which
                    // accepts more layouts than the fixed patterns of StringToDate.
                    date = DateTime.Parse(stDate);
                    break;
                case "System.DateTime":
                    date = (DateTime)oDate;
                    break;
                case "Oracle.DataAccess.Types.OracleDate":
                    OracleDate odDate = (Oracle.DataAccess.Types.OracleDate)oDate;
                    date = odDate.Value;
                    break;
                case "Oracle.DataAccess.Types.OracleTimeStamp":
                    OracleTimeStamp otsDate = (OracleTimeStamp)oDate;
                    date = otsDate.Value;
                    break;
                case "Oracle.DataAccess.Types.OracleTimeStampLTZ":
                    OracleTimeStampLTZ otsLTZDate = (OracleTimeStampLTZ)oDate;
                    date = otsLTZDate.Value;
                    break;
                case "Oracle.DataAccess.Types.OracleTimeStampTZ":
                    OracleTimeStampTZ otsTZDate = (OracleTimeStampTZ)oDate;
                    date = otsTZDate.Value;
                    break;
                case "Oracle.DataAccess.Types.OracleString":
                    OracleString oStDate = (OracleString)oDate;
                    date = DateTime.Parse(oStDate.Value);
                    break;
                default:
                    try
                    {
                        // Covers other convertible values. A failed conversion is reported as
                        // NotSupportedException with the type name, and the original exception is
                        // not kept.
                        date = Convert.ToDateTime(oDate);
                    }
                    catch
                    {
                        throw new NotSupportedException(String.Format("Conversion of the '{0}'-type to 'System.DateTime' is not supported here!",
                                                                      oDate.GetType().FullName));
                    }
                    break;
            }
            return date;
        }

        #endregion

        #region StringToNumber, IsValidNumber, NumberToString

        /// <summary>
        /// Converts a string to a number.
        /// </summary>
        /// <param name="number">The string that should be converted to a number.</param>
        /// <returns>Returns a number.</returns>
        public static double StringToNumber(string number)
        {
            string formatNumber, regExNumber;
            GetFormat(FormatType.Number, out regExNumber, out formatNumber);

            // Builds the number rules from the pattern, so parsing matches NumberToString output:
            // "1 234,5" parses to 1234.5.
            NumberFormatInfo numberFormatInfo = new NumberFormatInfo();
            numberFormatInfo.NumberGroupSeparator = formatNumber.Substring(0, 1);
            numberFormatInfo.NumberGroupSizes = new int[] { Convert.ToInt32(formatNumber.Substring(1, 1)) };
            numberFormatInfo.NumberDecimalSeparator = formatNumber.Substring(2, 1);
            numberFormatInfo.NumberDecimalDigits = Convert.ToInt32(formatNumber.Substring(3, 1));

            double num;
            // When the pattern rules fail, the string is parsed again with the current culture. If
            // that also fails, the FormatException, ArgumentNullException or OverflowException
            // reaches the caller, which IsValidNumber relies on.
            if (!Double.TryParse(number, NumberStyles.AllowLeadingWhite |
                NumberStyles.AllowTrailingWhite |
                NumberStyles.AllowLeadingSign |
                NumberStyles.AllowDecimalPoint |
                NumberStyles.AllowThousands, numberFormatInfo, out num))
                num = Double.Parse(number);

            return num;
        }

        /// <summary>
        /// Converts a string to a number or DBNull value in case of an empty string.
        /// </summary>
        /// <param name="number">The string that should be converted to a number.</param>
        /// <returns>Returns a number or DBNull.</returns>
        public static object StringToNumberOrDbNull(string number)
        {
            // An empty string becomes DBNull; a null string is not accepted here.
            if (number.Length > 0)
            {
                return StringToNumber(number);
            }
            else
            {
                return Convert.DBNull;
            }
        }

        /// <summary>
        /// Checks if a string contains a float (valid) number.
        /// </summary>
        /// <param name="number">The string that should be checked.</param>
        /// <returns>Returns false if the number contains a string, a wrong decimal part and so on and returns true if number is OK.</returns>
        public static bool IsValidNumber(string number)
        {
            try
            {
                // The number is parsed only for its exceptions, and the value is discarded.
                StringToNumber(number);
            }
            catch (ArgumentNullException)
            {
                return false;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (OverflowException)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks if a string contains a valid phone number.
        /// </summary>
        /// <param name="aNumber">The string that should be checked.</param>
        /// <returns>Returns false if the number contains a string, a wrong decimal part and so on and returns true if number is OK.</returns>
        public static bool IsValidPhoneNumber(string aNumber)
        {
            return FormatHelper.IsValidPhoneNumber(aNumber);
        }

        /// <summary>
        /// Formats a number.
        /// </summary>
        /// <param name="number">The number that should be formated.</param>
        /// <returns>Returnes new number string.</returns>
        public static string NumberToString(double number)
        {
            string formatNumber, regExNumber;
            GetFormat(FormatType.Number, out regExNumber, out formatNumber);

            NumberFormatInfo numberFormatInfo = new NumberFormatInfo();
            numberFormatInfo.NumberGroupSeparator = formatNumber.Substring(0, 1);
            numberFormatInfo.NumberGroupSizes = new int[] { Convert.ToInt32(formatNumber.Substring(1, 1)) };
            numberFormatInfo.NumberDecimalSeparator = formatNumber.Substring(2, 1);
            numberFormatInfo.NumberDecimalDigits = Convert.ToInt32(formatNumber.Substring(3, 1));

            // The N format adds group separators and rounds to two decimals: 1234567.891 gives "1
            // 234 567,89" and -0.5 gives "-0,50".
            return number.ToString("N", numberFormatInfo);
        }

        public static string NumberToString(double number, int decimalDigits)
        {
            string formatNumber, regExNumber;
            GetFormat(FormatType.Number, out regExNumber, out formatNumber);

            NumberFormatInfo numberFormatInfo = new NumberFormatInfo();
            numberFormatInfo.NumberGroupSeparator = formatNumber.Substring(0, 1);
            numberFormatInfo.NumberGroupSizes = new int[] { Convert.ToInt32(formatNumber.Substring(1, 1)) };
            numberFormatInfo.NumberDecimalSeparator = formatNumber.Substring(2, 1);
            // Keeps the space grouping and the comma separator but takes the number of decimals
            // from the caller: 1234.56 with 1 gives "1 234,6".
            numberFormatInfo.NumberDecimalDigits = decimalDigits;

            return number.ToString("N", numberFormatInfo);

        }

        public static string NumberToString(object number, int decimalDigits)
        {
            if ((number != null) && (!Convert.IsDBNull(number)) && (!String.IsNullOrEmpty(number.ToString())))
            {
                return NumberToString(Convert.ToDouble(number.ToString().Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)), decimalDigits);
            }
            else
                return String.Empty;
        }

        public static string NumberToString(object number)
        {
            if ((number != null) && (!Convert.IsDBNull(number)))
            {
                return NumberToString(Convert.ToDouble(number.ToString()));
            }
            else
                return String.Empty;
        }

        public static object StringToIntOrDbNull(string number)
        {
            return FormatHelper.StringToIntOrDbNull(number);
        }

        public static bool IsValidInteger(string number)
        {
            return FormatHelper.IsValidInteger(number);
        }

        public static bool IsValidUnsignedInteger(string number)
        {
            return FormatHelper.IsValidUnsignedInteger(number);
        }

        public static bool GetValidIdentNumber(string number, out string validIdentNumber)
        {
            return FormatHelper.GetValidIdentNumber(number, out validIdentNumber);
        }

        #endregion

        /// <summary>
        /// Checks val against the type code and, when it is valid, rewrites it in place to a
        /// normalized form. On false, val is left unchanged, and unknown codes always return false.
        /// </summary>
        public static bool CheckAndNormalize(ref string val, char type)
        {
            switch (type)
            {
                case CharType:
                    // Free text is accepted as it is.
                    return true;
                case DateType:
                    if (IsValidDate(val))
                    {
                        // For example, "05.03.2021" becomes "5.3.2021 0:00".
                        val = StringToDate(val).ToString(normalizedDateFormat);
                        return true;
                    }
                    break;
                case FloatType:
                    if (IsValidNumber(val))
                    {
                        var formatInfo = new NumberFormatInfo();
                        formatInfo.NumberGroupSeparator = "";
                        // A single group size of 0 turns grouping off. Together with the empty
                        // separator, the point and two decimals, "1 234,567" becomes "1234.57".
                        formatInfo.NumberGroupSizes = new int[1];
                        formatInfo.NumberDecimalSeparator = ".";
                        formatInfo.NumberDecimalDigits = 2;
                        val = StringToNumber(val).ToString("N", formatInfo);
                        return true;
                    }
                    break;
                case IntegerType:
                    if (IsValidInteger(val))
                    {
                        // The integer check already tolerates surrounding white space, so trimming
                        // is the only normalization needed.
                        val = val.Trim();
                        return true;
                    }
                    break;
                case UnsignedType:
                    if (IsValidUnsignedInteger(val))
                    {
                        val = val.Trim();
                        return true;
                    }
                    break;
            }
            return false;
        }

        public static string GetRomanNumber(int val)
        {
            return FormatHelper.GetRomanNumber(val);
        }

        public static string GetNumberToAlphaNS(int val)
        {
            return FormatHelper.GetNumberToAlphaNS(val);
        }



        public static string FormatQuotesToCZ(string text)
        {
            return FormatHelper.FormatQuotesToCZ(text);
        }


        public static string FormatNBSPsForPDF(string text, string[] notAtLineEnd)
        {
            return FormatHelper.FormatNBSPsForPDF(text, notAtLineEnd);
        }

        public static string FormatNBSPsForDOCX(string aText)
        {
            return FormatHelper.FormatNBSPsForDOCX(aText);
        }

        public static string FormatNBSPsForDOCXParam(string aText)
        {
            return FormatHelper.FormatNBSPsForDOCXParam(aText);
        }


        public static float SafeParse(object toParse, float def)
        {
            return FormatHelper.SafeParse(toParse, def);
        }

        public static string SafeStringForXml(string str)
        {
            return FormatHelper.SafeStringForXml(str);
        }

        public static string RightInnerXml(string aInnerXml)
        {
            return FormatHelper.RightInnerXml(aInnerXml);
        }
    }
}
