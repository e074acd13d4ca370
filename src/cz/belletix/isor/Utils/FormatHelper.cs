/*
 * Implements the checks and conversions that Format forwards to: lenient number conversion, strict
 * date and phone checks, padding of ident numbers, Roman numerals, letter labels, and clean-up of
 * text bound for PDF, Word and XML output. The methods are static and work on their arguments
 * alone. GetValidIdentNumber relies on IsValidUnsignedInteger, and FormatNBSPsForDOCXParam builds
 * on FormatNBSPsForDOCX. SafeStringForXml and RightInnerXml encode and decode the same five XML
 * entities.
 */
using System;

using System.Reflection;
using System.Text.RegularExpressions;
using System.Text;
using cz.belletix.db;


using log4net;


namespace cz.belletix.isor.Utils
{
    public class FormatHelper
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public const char DateType = 'D';
        public const char FloatType = 'N';
        public const char IntegerType = 'I';
        public const char UnsignedType = 'U';
        public const char CharType = 'C';

        public const string cacheItemFormats = "Formats";
        public const string normalizedDateFormat = "d.M.yyyy H:mm";

        public static double ConvertToDoubleOrZero(object o)
        {
            double dblOut = 0;
            try
            {
                dblOut = Convert.ToDouble(o);
            }
            catch
            {
                dblOut = 0;
            }
            return dblOut;
        }

        /// <summary>
        /// Accepts only the fixed dd.MM.yyyy layout: "05.03.2021" passes, "5.3.2021" fails the
        /// length check and "31.02.2021" fails in the DateTime constructor. date must not be null.
        /// </summary>
        public static bool IsValidDateInFormat(string date)
        {
            //V dokumentaci se pouziva format d.m.yyyy, ale toto by je RACIONALNI :-)
            if (date.Length != 10)
                return false;

            if (date.Substring(2, 1) != "." || date.Substring(5, 1) != ".")
                return false;

            try
            {
                string[] items = date.Split('.');
                // Building the DateTime serves only as a range check; parts that are not digits
                // fail in Convert.ToInt32 and also end in the catch.
                new DateTime(Convert.ToInt32(items[2]), Convert.ToInt32(items[1]), Convert.ToInt32(items[0]));
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        public static string DateToStringFix(DateTime date, string stFormatString)
        {
            return date.ToString(stFormatString);
        }


        /// <summary>
        /// Převede systémový čas na decimální (C# => 9:30:00 -> 9:50, decimální => 9.83)
        /// </summary>
        public static decimal DateToDecimalTime(DateTime date)
        {
            TimeSpan time = date.TimeOfDay;

            // Returns fractional hours: 9:30:00 gives 9.5, and 9:45:36 gives 9 + 0.75 + 0.01 =
            // 9.76. Milliseconds are ignored.
            return time.Hours + time.Minutes / 60m + time.Seconds / 3600m;

        }

        public static bool IsValidPhoneNumber(string aNumber)
        {
            // Accepts an optional leading plus, then groups of digits, each optionally followed by
            // one hyphen and any spaces, ending in a digit. "+420 123-456" matches; "123--456" and
            // "(12) 345" do not. Null input throws ArgumentNullException.
            return (Regex.IsMatch(aNumber, "^[+]?(\\d+-?\\s*)*\\d+$"));
        }

        public static object StringToIntOrDbNull(string number)
        {
            try
            {
                if (number.Length > 0)
                {
                    return Convert.ToInt32(number);
                }
                else
                {
                    return Convert.DBNull;
                }
            }
            catch (Exception e)
            {
                // Wraps any failure, including a null number, adding the input text to the message
                // and keeping the original exception as inner.
                throw new Exception(string.Format("{0} inputString:'{1}'", e.Message, number), e);
            }
        }

        public static bool IsValidInteger(string number)
        {
            try
            {
                // A null string counts as valid because Convert.ToInt32 maps null to 0;
                // surrounding white space is also accepted.
                Convert.ToInt32(number);
            }
            catch (ArgumentException)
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

        public static bool IsValidUnsignedInteger(string number)
        {
            try
            {
                // The same check for UInt32: "-1" fails with OverflowException, and "4294967295"
                // is the largest value accepted.
                Convert.ToUInt32(number);
            }
            catch (ArgumentException)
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
        /// Checks if a string is valid ident number.
        /// </summary>
        /// <param name="number">The string that should be validated.</param>
        /// <returns>Will return more formated number if string passed the validation process otherwise false.</returns>
        public static bool GetValidIdentNumber(string number, out string validIdentNumber)
        {
            // Trimmed first, so the length check counts only the digits.
            validIdentNumber = number.Trim();
            if (!IsValidUnsignedInteger(validIdentNumber))
                return false;

            // Left-pads to exactly 8 characters, so "1234" becomes "00001234", while nine or more
            // digits fail. On failure, validIdentNumber still holds the trimmed input.
            if (validIdentNumber.Length <= 8)
            {
                while (validIdentNumber.Length < 8)
                    validIdentNumber = "0" + validIdentNumber;
            }
            else
            {
                return false;
            }

            return true;
        }

        #region Roman numerals

        public static string GetRomanNumber(int val)
        {
            // Rows are the digit values 1 to 9, and columns are the thousands, hundreds, tens and
            // units places. Thousands stop at 3, so the supported range is 1 to 3999.
            string[,] romanNumeralTable = 
			{
				{"M" , "C" , "X" , "I"},
				{"MM", "CC", "XX", "II"},
				{"MMM", "CCC", "XXX", "III"},
				{null , "CD", "XL", "IV"},
				{null ,"D" , "L" , "V"},
				{null , "DC", "LX", "VI"},
				{null , "DCC", "LXX", "VII"},
				{null , "DCCC", "LXXX", "VIII"},
				{null ,"CM", "XC", "IX" }
			};
            var sb = new StringBuilder(15);
            for (var place = 0; place < 4; place++)
            {
                int placeValue = Convert.ToInt32(Math.Pow(10, 3 - place));
                // Takes one decimal place per pass: 1994 yields M, CM, XC and IV, giving
                // "MCMXCIV". A zero digit appends nothing, and val 0 returns an empty string.
                int digit = val / placeValue;
                val -= digit * placeValue;
                if (digit > 0)
                    sb.Append(romanNumeralTable[digit - 1, place]);
            }
            return sb.ToString();
        }

        #endregion

        #region Number to alpha

        public static string GetNumberToAlphaNS(int val)
        {
            string[] alpha = { "a", "b", "c", "d", "e", "f", "g", "h", "i", "j", "k", "l", 
                            "m", "n", "o", "p", "q", "r", "s", "t", "u", "v", "w", "x", 
                            "y", "z" };
            StringBuilder sb = new StringBuilder(15);
            int letterIndex;
            // Cycles through the alphabet and repeats the letter once more for each full cycle: 1
            // gives "a", 26 "z", 27 "aa", 28 "bb" and 53 "aaa". val must be at least 1.
            int repeats = Math.DivRem(val - 1, alpha.Length, out letterIndex);
            for (var i = 0; i <= repeats; i++)
                sb.Append(alpha[letterIndex]);
            return sb.ToString();
        }

        #endregion

        #region Text-Reporting

        static string ReplaceQuotesCZ(string text, int pos)
        {
            // Swaps only the character at pos, so the length is unchanged and later positions stay
            // valid.
            return text.Substring(0, pos) + "„" + text.Substring(pos + 1);
        }
        static string ReplaceUpperQuotesCZ(string text, int pos)
        {
            return text.Substring(0, pos) + "“" + text.Substring(pos + 1);
        }

        /// <summary>
        /// Nahrazuje v poskytnutém textu uvozovky anglické za české. Metoda je naivní a předpokládá, že
        /// počet uvozovek v textu je sudý. V opačném případě bude nahrazena jen poslední uvozovka
        /// </summary>
        /// <param name="text">Text, ve kterém se formátuje</param>
        public static string FormatQuotesToCZ(string text)
        {
            string newText = text;
            int qp = newText.IndexOf('"');
            if (qp > -1)
            {
                newText = ReplaceQuotesCZ(newText, qp);
                // Searching again from qp works because that position now holds the opening quote,
                // so the next straight quote is found.
                qp = newText.IndexOf('"', qp);
                if (qp != -1)
                {
                    newText = ReplaceUpperQuotesCZ(newText, qp);
                    // Steps past the closing quote before looking for the next pair: a "b" c "d"
                    // becomes a „b“ c „d“.
                    qp++;

                    while ((qp = newText.IndexOf('"', qp)) > -1)
                    {
                        newText = ReplaceQuotesCZ(newText, qp);
                        qp = newText.IndexOf('"', qp);
                        if (qp == -1) break;
                        newText = ReplaceUpperQuotesCZ(newText, qp);
                        qp++;
                    }
                }
            }
            // Entity forms become the same characters only after the pairing, so they take no part
            // in the alternation.
            newText = newText.Replace("&bdquo;", "„").Replace("&ldquo;", "“");
            return newText;
        }

        /// <summary>
        /// Nahrazuje v textu HTML entity mezer (&nbsp, &#32, &amp;#32, &00032) tak, aby se nezalamoval text v tabulce.
        /// Metoda naivně předpokládá, že je řetězec zakončen mezerou za zkratkou, ne před ní
        /// </summary>
        /// <param name="text">Text, ve kterém se formátuje</param>
        /// <param name="notAtLineEnd">Zkratky nesmějí být na konci řádku</param>
        public static string FormatNBSPsForPDF(string text, string[] notAtLineEnd)
        {
            // &amp;#32; is replaced before &amp;; in the other order it would turn into a literal
            // &#32; that is never converted.
            var newText = text.Replace("&nbsp;", "\xA0").Replace("&#32;", "\xA0")
                                         .Replace("&amp;#32;", "\xA0").Replace("&0000032;", "\xA0")
                                         .Replace("&gt;", ">").Replace("&apos;", "'").Replace("&amp;", "&");
            for (int i = 0; i < notAtLineEnd.Length; i++)
            {
                // Binds each listed word to the next one with a non-breaking space: with "v" in
                // the list, "byl v Praze" becomes "byl v" plus a non-breaking space plus "Praze".
                // A listed word at the start of the text or before punctuation has no space on
                // both sides and is left as it is.
                newText = newText.Replace(" " + notAtLineEnd[i] + " ", " " + notAtLineEnd[i] + "\xA0");
            }
            return newText;
        }


        /// <summary>
        /// Nahrazuje v textu HTML entity mezer (&nbsp, &#32, &amp;#32, &00032) tak, aby se nezalamoval text v tabulce.
        /// na PDF
        /// </summary>
        /// <param name="aText">priznak .DOCX</param>
        public static string FormatNBSPsForDOCX(string aText)
        {
            // Decodes the same entities as FormatNBSPsForPDF, without binding words.
            return aText.Replace("&nbsp;", "\xA0").Replace("&#32;", "\xA0")
                                         .Replace("&amp;#32;", "\xA0").Replace("&0000032;", "\xA0")
                                         .Replace("&gt;", ">").Replace("&apos;", "'").Replace("&amp;", "&");
        }

        /// <summary>
        /// Nahrazuje v textu HTML entity mezer (&nbsp, &#32, &amp;#32, &00032) tak, aby se nezalamoval text v tabulce.
        /// </summary>
        /// <param name="aText">Text, ve kterém se formátuje</param>
        public static string FormatNBSPsForDOCXParam(string aText)
        {
            // Square brackets are removed after decoding, for example "[Name]" becomes "Name".
            return FormatNBSPsForDOCX(aText).Replace("[", "").Replace("]","");
        }


        #endregion

        /// <summary>
        /// Parses toParse to number using System.Globalization
        /// </summary>
        /// <param name="toParse">Float value as string</param>
        /// <param name="def">Default if parsing fails</param>
        public static float SafeParse(object toParse, float def)
        {
            if (toParse == null) return def;

            try
            {
                // Uses the current culture, so whether "1,5" or "1.5" parses depends on it; any
                // exception returns def.
                return float.Parse(toParse.ToString());
            }
            catch { }
            return def;
        }

        public static string SafeStringForXml(string str)
        {
            // Ampersands are escaped first; otherwise the & of entities written by the later steps
            // would be escaped again, as in &amp;lt;.
            str = str.Replace("&", "&amp;");
            str = str.Replace("<", "&lt;");
            str = str.Replace(">", "&gt;");
            str = str.Replace("'", "&apos;");
            str = str.Replace("\"", "&quot;");

            return str;
        }

        public static string RightInnerXml(string aInnerXml)
        {
            // Decodes the five entities SafeStringForXml writes, so
            // RightInnerXml(SafeStringForXml("a<b")) returns "a<b".
            aInnerXml = aInnerXml.Replace("&lt;", "<");
            aInnerXml = aInnerXml.Replace("&gt;", ">");
            aInnerXml = aInnerXml.Replace("&apos;", "'");
            aInnerXml = aInnerXml.Replace("&quot;", "\"");
            aInnerXml = aInnerXml.Replace("&amp;", "&");

            return aInnerXml;
        }
    }
}
