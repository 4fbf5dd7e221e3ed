using System;
using System.Globalization;
using System.Xml.Linq;
using System.Text.RegularExpressions;
using System.Text;
using Microsoft.Extensions.Logging;
using Pellalix.Common.Logging;

namespace LannoRio.Export
{
    /// <summary>
    /// Binds a numFmt element and converts its formatCode between .NET format strings and
    /// spreadsheet number format codes.
    /// </summary>
    public class XLNumberFormat
    {
        public XLNumberFormat()
        {
            Element = new XElement(XLWorkbook.SheetNS + "numFmt");
        }

        public XLNumberFormat(XElement element)
        {
            Element = element ?? new XElement(XLWorkbook.SheetNS + "numFmt");
        }

        public XElement Element { get; private set; }

        internal string FormatCode {
            get {
                if (this.Element.Attribute("formatCode") != null) {
                    return this.Element.Attribute("formatCode").Value;
                }

                return string.Empty;
            }
            set {
                // Setting null removes the attribute, and the getter then returns an empty string.
                this.Element.SetAttributeValue("formatCode", value);
            }
        }

        //"All ids below 164 are reserved for common numFmts."
        public int? Id {
            get {
                if (Element.Attribute("numFmtId") != null) {
                    // int.Parse throws if numFmtId holds anything but an integer. Setting null
                    // removes the attribute.
                    return int.Parse(this.Element.Attribute("numFmtId").Value, CultureInfo.InvariantCulture);
                }

                return null;
            }
            set {
                Element.SetAttributeValue("numFmtId", value);
            }
        }

        ///<summary>
        ///Sets the date/number format using DotNet.
        /// Examples: "dd MMMM yyyy", "HH:mm:ss"
        ///</summary>
        public void SetDotNetFormat(string fmt, Type dataType) {
            FormatCode = FormatDotNetToXL(fmt, dataType);
        }

        ///<summary>
        ///Gets the number format using DotNet.
        /// Examples: "dd MMMM yyyy", "HH:mm:ss"
        ///</summary>
        public string GetDotNetFormat() {
            return FormatXLToDotNet(FormatCode);
        }

        //// <summary>
        //// Override for compare calls
        //// </summary>
        public override bool Equals(object obj) {
            var tmp = obj as XLNumberFormat;
            // Formats compare by formatCode text only. The id is ignored.
            return (tmp != null) && FormatCode.Equals(tmp.FormatCode);
        }

        //// <summary>
        //// Override for comparison calls 
        //// </summary>
        public override int GetHashCode() {
            return FormatCode.GetHashCode();
        }



        //// <summary>
        //// FormatDotNetToXL
        //// </summary>
        private static string FormatDotNetToXL(string fmt, Type dataType)
        {
            if (fmt == null || fmt.Length == 0)
            {
                // An empty .NET format is read as the short date "d" for DateTime and gives no
                // code for anything else.
                if (dataType == typeof(DateTime)) { fmt = "d"; }
                else { return string.Empty; }
            }

            // determine if it is a date or number
            bool isEmptyType = dataType == null || dataType == typeof(Object) || dataType == typeof(DateTime);
            // The current UI culture supplies digit counts, currency layout and date patterns, so
            // one .NET format can give different codes on machines with different cultures.
            NumberFormatInfo nfi = CultureInfo.CurrentUICulture.NumberFormat;
            DateTimeFormatInfo dtfi = CultureInfo.CurrentUICulture.DateTimeFormat;

            // determine digits
            int digits = nfi.NumberDecimalDigits;
            // Currency uses the culture's currency digits instead of its number digits.
            if (fmt.StartsWith("c") || fmt.StartsWith("C")) digits = nfi.CurrencyDecimalDigits;
            // A letter followed by digits sets an explicit precision. "N2" becomes fmt "N" with
            // digits 2 and strDigits ".00".
            if (_rxCharDigits.Match(fmt).Success)
            {
                try
                {
                    // A digit count too large for int throws here, and the culture default is
                    // kept.
                    digits = int.Parse(fmt.Substring(1), CultureInfo.InvariantCulture);
                    fmt = fmt.Substring(0, 1);
                    isEmptyType = false; // prevent date formatting
                }
                catch { /* ignore format exceptions and fallback to non-specified digits */ }
            }
            string strDigits = string.Empty;
            // Zero digits leave out the decimal part, so "N0" gives "#,##0".
            if (digits > 0) { strDigits = "." + new string('0', digits); }

            // convert the .NET format string to an Excel format string
            // shortcuts:
            // http://support.microsoft.com/kb/264372
            // numeric formats are at http://support.microsoft.com/kb/264372
            // date formats are described at http://support.microsoft.com/default.aspx?kbid=264372
            switch (fmt)
            {
                case "C": case "c":

                    return GetCurrencyFormat(nfi, strDigits);

                case "I": case "i":

                    return "#,##0";

                case "N": case "n":

                    return string.Format("#,##0{0}", strDigits);

                case "P": case "p":

                    // "P2" gives "0.00%". Both .NET and the spreadsheet scale the value by 100.
                    return string.Format("0{0}%", strDigits);

                case "E": case "e":

                    // "E3" gives "0.000E+000". Only zero digits fall back to the fixed six-digit
                    // mantissa.
                    if (strDigits.Length > 0) return string.Format("0{0}E+000", strDigits);
                    return "000000E+000";

                case "X": case "x":

                    // Hexadecimal has no spreadsheet form, so no code is produced.
                    return string.Empty;
            }

            // D, F and G are numeric only for a typed non-date value or when digits were given.
            // Otherwise they fall through to the date patterns below.
            if (!isEmptyType)
            {
                switch (fmt)
                {
                    case "D": case "d":

                        // "D5" gives "00000". At least one digit is always shown.
                        return new string('0', Math.Max(1, digits));

                    case "f": case "F":

                        return string.Format("0{0}", strDigits);

                    case "g": case "G":

                        return string.Empty;
                }
            }

            if (isEmptyType)
            {
                switch (fmt)
                {
                    // Standard .NET date letters are expanded to the culture's full pattern first.
                    // Any other fmt is treated as a custom pattern.
                    case "D": fmt = dtfi.LongDatePattern; break;
                    case "d": fmt = dtfi.ShortDatePattern; break;
                    case "t": fmt = dtfi.ShortTimePattern; break;
                    case "T": fmt = dtfi.LongTimePattern; break;
                    case "f": fmt = string.Format(
                        "{0} {1}", dtfi.LongDatePattern, dtfi.ShortTimePattern); break;
                    case "F": fmt = string.Format(
                        "{0} {1}", dtfi.LongDatePattern, dtfi.LongTimePattern); break;
                    case "g": fmt = string.Format(
                        "{0} {1}", dtfi.ShortDatePattern, dtfi.ShortTimePattern); break;
                    case "G": fmt = string.Format(
                        "{0} {1}", dtfi.ShortDatePattern, dtfi.LongTimePattern); break;
                    case "M": case "m": fmt = dtfi.MonthDayPattern; break;

                    case "R": case "r": fmt = dtfi.RFC1123Pattern; break;
                    case "s": fmt = dtfi.SortableDateTimePattern; break;
                    case "u": fmt = dtfi.UniversalSortableDateTimePattern; break;
                    case "U": fmt = dtfi.FullDateTimePattern; break;
                    case "Y": case "y": fmt = dtfi.YearMonthPattern; break;
                }
            }

            // convert the .NET format string to an Excel format string
            if (isEmptyType)
            {
                // Both checks use this lowercase copy taken before any replacement, so a later
                // substitution cannot change which branch runs.
                string fmtLower = fmt.ToLower();

                // deal with date seperately from time specific formats
                if (IndexOfAnyUnquoted(fmtLower, _timeChars) > -1)
                {
                    // correction for fractions of a second
                    fmt = ReplaceUnquoted(fmt, ".ff", ".00");
                    // ".ff" must be replaced before ".f", or ".ff" would become ".0f".
                    fmt = ReplaceUnquoted(fmt, ".f", ".0");

                    // correction for AM/PM: Excel VBA wants "AM/PM", .NET wants "tt" and "t"
                    if (fmt.IndexOf('t') > -1) fmt = ReplaceUnquoted(fmt, "h", "H");
                }
                // After this step both M and m are m. The spreadsheet reads m as minutes only next
                // to h or s.
                if (IndexOfAnyUnquoted(fmtLower, _dateChars) > -1)
                {
                    // minute may be MM or mm the second M is month
                    fmt = ReplaceUnquoted(fmt, "M", "m");
                    // d and y become upper case here, and FormatXLToDotNet turns them back.
                    fmt = ReplaceUnquoted(fmt, "d", "D");
                    fmt = ReplaceUnquoted(fmt, "y", "Y");
                }
                // "tt" must be replaced before "t", or it would become "A/PA/P".
                fmt = ReplaceUnquoted(fmt, "tt", "AM/PM");
                fmt = ReplaceUnquoted(fmt, "t", "A/P"); // see MSDN for A/P
            }

            // Single-quoted .NET literals become double-quoted spreadsheet literals.
            fmt = fmt.Replace("'", "\"");
            return fmt;
        }

        //// <summary>
        //// FormatXLToDotNet
        //// </summary>
        private static string FormatXLToDotNet(string fmt)
        {
            // Null or empty is returned unchanged.
            if (fmt == null || fmt.Length == 0) return fmt;

            // replace currency quotes with dot net format
            fmt = _rxCurrency.Replace(fmt, "'$1'");

            // remove all color, condition and format constraints (several per fmt string)
            fmt = _rxBrackets.Replace(fmt, string.Empty);

            // fractions have the format "# ?/?"
            fmt = _rxFraction.Replace(fmt, ".####");

            // remove all padding and spaces (one char after underscore)
            fmt = ReplaceUnquoted(fmt, "*", string.Empty);
            fmt = ReplaceUnquoted(fmt, "\\", string.Empty);
            fmt = ReplaceUnquoted(fmt, "_(", string.Empty);
            fmt = ReplaceUnquoted(fmt, "_)", string.Empty);
            fmt = ReplaceUnquoted(fmt, "_-", string.Empty);
            // The "_(", "_)" and "_-" pairs go first so their padding character is dropped too. A
            // lone "_" leaves the following character in place.
            fmt = ReplaceUnquoted(fmt, "_", string.Empty);

            // check for unsopported format (not a constraint, :=(text[1-3]);):
            // @: can be "{text1}" or "{text1};{text2}" or "{text1};{text2};{text3}"
            fmt = ReplaceUnquoted(fmt, "@", string.Empty);

            // check what it is
            string fmtLower = fmt.ToLower();

            // deal with time seperately
            if (IndexOfAnyUnquoted(fmtLower, _timeChars) > -1)
            {
                // minute must be converted from mm to MM (or m to M)
                fmt = ReplaceUnquoted(fmt, "h", "H");
                // Upper case S becomes s, the .NET seconds specifier.
                fmt = ReplaceUnquoted(fmt, "S", "s");
                // ".00" comes before ".0", the reverse of the order used in FormatDotNetToXL.
                fmt = ReplaceUnquoted(fmt, ".00", ".ff");
                fmt = ReplaceUnquoted(fmt, ".0", ".f");
                // In a combined date and time code, only an m right after a colon stays a minute.
                // The date step below turns every other m into month M.
                if (IndexOfAnyUnquoted(fmtLower, _dateChars) > -1)
                {
                    fmt = ReplaceUnquoted(fmt, ":MM", ":mm");
                    fmt = ReplaceUnquoted(fmt, ":M", ":m");
                }
                else
                {
                    fmt = ReplaceUnquoted(fmt, "M", "m");
                }

                // correction for AM/PM: Excel VBA wants "AM/PM", .NET wants "tt" and "t"
                fmt = ReplaceUnquoted(fmt, "am/pm", "tt", true);
                fmt = ReplaceUnquoted(fmt, "a/p", "t", true);
                // With a 12-hour marker present, hours go back to h, since H would show 24-hour
                // time.
                if (fmt.IndexOf('t') > -1) fmt = ReplaceUnquoted(fmt, "H", "h");

                // never process more than one section
                int idx = fmt.IndexOf(';');
                // Only the first section is kept. "h:mm;@" becomes "H:mm".
                if (idx > -1) fmt = fmt.Substring(0, idx);
            }
            // fmtLower still holds the text from before the time step, so a code with both date
            // and time characters passes through both branches.
            if (IndexOfAnyUnquoted(fmtLower, _dateChars) > -1)
            {
                // month must be converted from mm to MM (or m to M)
                // M may be m (see above)
                fmt = ReplaceUnquoted(fmt, "m", "M");
                fmt = ReplaceUnquoted(fmt, "D", "d");
                fmt = ReplaceUnquoted(fmt, "Y", "y");
                if (IndexOfAnyUnquoted(fmtLower, _timeChars) > -1)
                {
                    // Restores minutes that the blanket m-to-M change turned into months.
                    // "dd/mm/yyyy hh:mm" ends as "dd/MM/yyyy HH:mm".
                    fmt = ReplaceUnquoted(fmt, ":MM", ":mm");
                    fmt = ReplaceUnquoted(fmt, ":M", ":m");
                }

                // never process more than one section
                int idx = fmt.IndexOf(';');
                if (idx > -1) fmt = fmt.Substring(0, idx);
            }
            // Double-quoted literals become single-quoted, the .NET literal form.
            fmt = fmt.Replace("\"", "'");
            return fmt;
        }

        //// <summary>
        //// GetCurrencyFormat
        //// </summary>
        private static string GetCurrencyFormat(NumberFormatInfo nfi, string strDigits)
        {

            // this is really deprecated according to the Microsoft documentation
            // http://technet.microsoft.com/en-us/library/aa732760.aspx
            string result = string.Empty;
            // Digits are grouped whenever the culture groups currency digits.
            string frmt = (nfi.CurrencyGroupSizes.Length > 0 && nfi.CurrencyGroupSizes[0] > 0) ?
                "#,##0" : "0";
            // strDigits ".00" makes "#,##0.00".
            frmt = frmt + strDigits;
            // I got these from Microsoft Access and Excel
            switch (nfi.CurrencyPositivePattern)
            {
                // n$
                case 1: result = frmt + "$;"; break;
                // $ n
                case 2: result = "$ " + frmt + ";"; break;
                // n $
                case 3: result = frmt + " $;"; break;
                // $n
                default: result = "$" + frmt + ";"; break;
            }

            // I used Access for the ones I didn't have in Excel
            switch (nfi.CurrencyNegativePattern)
            {
                // -$n
                case 1: result = result + "-$" + frmt; break;
                // $-n
                case 2: result = result + "$-" + frmt; break;
                // $n-
                case 3: result = result + "$" + frmt + "-"; break;
                // (n$)
                case 4: result = result + "(" + frmt + "$)"; break;
                // -n$
                case 5: result = result + "-" + frmt + "$"; break;
                // n-$
                case 6: result = result + frmt + "-$"; break;
                // n$-
                case 7: result = result + frmt + "$-"; break;
                // -n $
                case 8: result = result + "-" + frmt + " $"; break;
                // -$ n           Access
                case 9: result = result + "-$ " + frmt; break;
                // n $-           Access
                case 10: result = result + frmt + " $-"; break;
                // $ n-           Access
                case 11: result = result + "$ " + frmt + "-"; break;
                // $ -n           Access
                case 12: result = result + "$ -" + frmt; break;
                // n- $           Access
                case 13: result = result + frmt + "- $"; break;
                // ($ n)          Access
                case 14: result = result + "($ " + frmt + ")"; break;
                // (n $)          Access
                case 15: result = result + "(" + frmt + " $)"; break;

                // ($n)
                default: result = result + "($" + frmt + ")"; break;
            }
            // '$' is only a placeholder, and every '$' becomes the quoted culture symbol. With
            // "€", positive pattern 0 and negative pattern 8 the result is "€"#,##0.00;-#,##0.00
            // "€". The result always has a positive and a negative section.
            if (nfi.CurrencySymbol != "$") result = result.Replace("$", "\"" + nfi.CurrencySymbol + "\"");
            return result;
        }

        //// <summary>
        //// IndexOfAnyUnquoted
        //// </summary>
        private static int IndexOfAnyUnquoted(string s, params char[] chars)
        {
            // Returns the first position of any of chars outside quotes, square brackets and the
            // character after a backslash, or -1 if there is none.
            bool inDoubleQuotes = false;
            bool inSingleQuotes = false;
            bool inSlash = false;
            bool inSquareBraket = false;

            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (!inDoubleQuotes && !inSingleQuotes && !inSlash && !inSquareBraket)
                {
                    foreach (char target in chars) { if (c == target) return i; }
                }
                // Only the character right after a lone backslash is skipped. A double backslash
                // does not protect the next character.
                inSlash = (!inSlash && c == '\\');
                if (c == '\'' && !inDoubleQuotes) inSingleQuotes = !inSingleQuotes;
                if (c == '"' && !inSingleQuotes) inDoubleQuotes = !inDoubleQuotes;
                if (c == '[' && !inDoubleQuotes && !inSingleQuotes) inSquareBraket = true;
                if (c == ']' && !inDoubleQuotes && !inSingleQuotes) inSquareBraket = false;
            }
            return -1;
        }
        private static string ReplaceUnquoted(string s, string find, string replace)
        {
            return ReplaceUnquoted(s, find, replace, false);
        }

        //// <summary>
        //// ReplaceUnquoted
        //// </summary>
        private static string ReplaceUnquoted(string s, string find, string replace, bool ignoreCase)  // does not handle square brakets ******
        {
            // With ignoreCase the quick IndexOf test is skipped, because that test is
            // case-sensitive.
            if (!ignoreCase && s.IndexOf(find) < 0) return s;

            bool inDoubleQuotes = false;
            bool inSingleQuotes = false;
            bool inSlash = false;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];

                // ignore anything in a string or after a slash (tested in Excel)
                bool ignore = (inDoubleQuotes || inSingleQuotes || inSlash);

                // check for match
                int length = find.Length;
                if (!ignore)
                {
                    if (string.Compare(s, i, find, 0, length,
                        ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) == 0)
                    {
                        // A match is consumed whole and its replacement is not scanned again, so
                        // replacing h with H cannot loop.
                        i += length - 1; // -1 because it will be +1 after loop
                        sb.Append(replace);
                        continue;
                    }
                }

                // append and check constraintss
                sb.Append(c);
                inSlash = (!inSlash && c == '\\');
                if (c == '\'' && !inDoubleQuotes) inSingleQuotes = !inSingleQuotes;
                if (c == '"' && !inSingleQuotes) inDoubleQuotes = !inDoubleQuotes;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Lowercase test sets: s, a or a colon mark time, and d, y or a slash mark a date. m is in
        /// neither because it can mean month or minute.
        /// </summary>
        private static char[] _timeChars = new char[] { 's', 'a', ':' };
        private static char[] _dateChars = new char[] { 'd', 'y', '/' };
        /// <summary>
        /// Captures the symbol after $ up to a hyphen or closing bracket, so "[$€]" becomes '€'.
        /// </summary>
        private static Regex _rxCurrency = new Regex(@"\[\$([^\-\]]+)[^\]]*\]");
        /// <summary>
        /// Matches a letter with a precision such as "N2" or "D10", never a longer custom pattern.
        /// </summary>
        private static Regex _rxCharDigits = new Regex(@"^[A-Za-z][0-9]+$");
        private static Regex _rxBrackets = new Regex(@"\[[^\]]*\]");
        /// <summary>
        /// Only a fraction at the end of the code is replaced. "# ?/?" becomes "#.####".
        /// </summary>
        private static Regex _rxFraction = new Regex(@" \?+/[0-9\?]+$");

    }
}
