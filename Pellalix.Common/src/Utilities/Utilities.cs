using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Globalization;
using Pellalix.Common.Security;
using System.Net;
using System.Text.RegularExpressions;
namespace Pellalix.Common.Utilities
{
    #region Utilities

    /// <summary>
    /// Contains Various General Functions.
    /// </summary>
    public static class Utilities
    {
        #region EnumToList

        /// <summary>
        /// Converts an enum type T into a list of T. The enum must be of type T.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static List<T> EnumToList<T>()
        {
            var enumType = typeof(T);

            if (enumType.BaseType != typeof(Enum))
            {
                throw new ArgumentException("T must be of type System.Enum");
            }

            Array enumValArray = Enum.GetValues(enumType);

            List<T> enumValList = new List<T>(enumValArray.Length);

            foreach (int val in enumValArray)
            {
                enumValList.Add((T)Enum.Parse(enumType, val.ToString()));
            }

            return enumValList;
        }
        
        /// <summary>
        /// Converts an enum type T into a list of T. The enum must be of type T.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static List<T> EnumToList<T>(UsageType usageType)
        {
            var enumType = typeof(T);

            if (enumType.BaseType != typeof(Enum))
            {
                throw new ArgumentException("T must be of type System.Enum");
            }

            Array enumValArray = Enum.GetValues(enumType);

            List<T> enumValList = new List<T>(enumValArray.Length);

            var usageMatchList = new List<string>();
            if(usageType != UsageType.None)
            {
                foreach(MemberInfo member in enumType.GetMembers())
                {
                    var attributeResult = member.GetCustomAttributes(typeof(Usage), false);
                    if(attributeResult!=null && attributeResult.Length > 0)
                    {
                        var usage = attributeResult[0] as Usage;
                        if(usage.Usages.Contains(UsageType.All) || usage.Usages.Contains(usageType))
                        {
                            usageMatchList.Add(member.Name);
                        }
                    }
                }
            }

            foreach (var val in enumValArray)
            {
                if(usageType == UsageType.None || usageMatchList.Contains(val.ToString()))
                {
                    enumValList.Add((T)Enum.Parse(enumType, val.ToString()));
                }
            }

            return enumValList;
        }

        /// <summary>
        /// Converts an Enum of type T to a List of Strings from the type named. 
        /// </summary>
        /// <typeparam name="T">The Enum Type.</typeparam>
        /// <returns>The List</returns>
        public static List<string> EnumToStringList<T>()
        {
            var ret = new List<string>();

            foreach(var val in System.Enum.GetValues(typeof(T)))
            {
                string o = val.ToString();
                ret.Add(o);
            }

            return ret;
        }

        #endregion EnumToList

        #region ByteArrayToString
        
        /// <summary> 
        /// Converts an array of bytes to a readable string. 
        /// </summary> 
        /// <param name="ba">The array with bytes.</param> 
        /// <returns>The converted string.</returns> 
        public static String ByteArrayToString(byte[] ba)
        {
            return BitConverter.ToString(ba).Replace("-", "");
        }

        #endregion ByteArrayToString
        #region HexStringToByteArray

        /// <summary>
        /// Converts a string to an array of bytes.
        /// </summary>
        /// <param name="hexString">The string to convert.</param>
        /// <returns></returns>
        public static byte[] HexStringToByteArray(string hexString)
        {
            int len = hexString.Length;
            byte[] ba = new byte[len / 2];
            for (int i = 0; i < len; i += 2)
                ba[i / 2] = Convert.ToByte(((hexString[i] > '@' ? hexString[i] - 55 : hexString[i] - 48) << 4) + ((hexString[i + 1] > '@' ? hexString[i + 1] - 55 : hexString[i + 1] - 48)));
            return ba;
        }

        #endregion HexStringToByteArray

        /// <summary>
        /// Converts a boolean to 1 = true, 0 = false
        /// </summary>
        public static short BoolToInt(this bool val)
        {
            return (val) ? ((short)1) : ((short)0);
        }

        /// <summary>
        /// Converts a bool? to 1 = true, 0 = false or null
        /// </summary>
        public static short BoolToInt(this bool? val)
        {
            return (val.HasValue) ? ((val.Value)? (short)1 : (short)0) : ((short)0);
        }

        /// <summary>
        /// Converts a short to a bool: 0 = false, anything else = true.
        /// </summary>
        public static bool IntToBool(this short val)
        {
            return (val == 0) ? false : true;
        }

        #region StringToEnum

        /// <summary>
        /// Converts a string into an Enum of given type T.
        /// </summary>
        /// <typeparam name="T">The Type of Enum.</typeparam>
        /// <param name="input">A string containing the enum name, NOT the integer value.</param>
        public static T StringToEnum<T>(this string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return default(T);
            }

            return (T)Enum.Parse(typeof(T), input, true);
        }

        #endregion StringToEnum
        
        #region CreateDBDateString
        
        /// <summary>
        /// Converts a DateTime object into a Valid Date String for use in Database Queries. This function also spits out the word 'Null' if the string is a DateTime.MinValue if you know
        /// what I mean.
        /// </summary>
        public static string CreateDBDateString(DateTime theDate)
        {
            return theDate == DateTime.MinValue ? CreateDBDateStringValue(theDate) : "'" + CreateDBDateStringValue(theDate) + "'";
        }

        /// <summary>
        /// Converts a DateTime object into a Valid Date String for use in Database Queries. This function also spits out the word 'Null' if the string is a DateTime.MinValue if you know
        /// what I mean.
        /// </summary>
        public static string CreateDBDateStringValue(this DateTime theDate)
        {
            if (theDate == DateTime.MinValue)
            {
                return "Null";
            }

            return theDate.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Converts a DateTime object into a Valid Date String for use in Database Queries. This function also spits out the word 'Null' if the string is a DateTime.MinValue if you know
        /// what I mean.
        /// </summary>
        public static string CreateDBDateStringValue(this string datestring)
        {
            try
            {
                return CreateDBDateStringValue(DateTime.ParseExact(datestring, "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture));
            }
            catch
            {
                return null;
            }
        }

        #endregion CreateDBDateString

        #region RemoveHarfmullXMLCharacters

        /// <summary>
        /// Removes all the privileged XML Characters from a given string and replaces it with their
        /// Escape Sequences.
        /// </summary>
        public static string RemoveHarfmullXMLCharacters(string Value)
        {
            Value = Value.Replace("&", "&amp;");
            Value = Value.Replace("'", "&apos;");
            Value = Value.Replace("\"", "&quot;");
            Value = Value.Replace(">", "&gt;");
            Value = Value.Replace("<", "&lt;");
            return Value;
        }

        #endregion RemoveHarfmullXMLCharacters

        #region RemoveHarfmullFileNameCharacters

        /// <summary>
        /// Removes all privileged harfmüll characters, and replaces it with an under score
        /// </summary>
        public static string RemoveHarfmullFileNameCharacters(string Value)
        {
            Value = Value.Replace("'", "_");
            Value = Value.Replace("\"", "_");
            Value = Value.Replace("/", "_");
            Value = Value.Replace("&", "_");
            Value = Value.Replace(">", "_");
            Value = Value.Replace("<", "_");
            return Value;
        }
        
        #endregion RemoveHarfmullFileNameCharacters

        /// <summary>
        /// Translates a string from or to the given language.
        /// </summary>
        /// <param name="input">The String to translate.</param>
        /// <param name="languagePair">
        /// The language pair string to use in the translation. 
        /// EN|DE for example translates from English to German.
        /// </param>
        /// <returns>The translated string.</returns>
        public static string TranslateText(string input, string languagePair)
        {
            string[] languageBits = languagePair.Split('|');
            input = input.Replace("&", "%26");
            
            string url = string.Format("https://www.googleapis.com/language/translate/v2?key=YOUR_API_KEY&q={0}&source={1}&target={2}", input, languageBits[0].ToLower(), languageBits[1].ToLower());

            url = url.Replace("#", "%23");

            WebClient wc = new WebClient();
            var utf8 = Encoding.UTF8;
            wc.Encoding = utf8;
            string s = wc.DownloadString(url);
            s = s.Replace("  ", "");
            int loc = s.IndexOf("translatedText");
            int end = s.IndexOf("}", loc);
            s = s.Substring(loc + 18, end - (loc + 20));
            s = Regex.Unescape(s);
            s = System.Web.HttpUtility.HtmlDecode(s);
            if(input.Length > 0 && char.IsUpper(input[0]) && char.IsLower(s[0]))
            {
                char[] strARRAY = s.ToCharArray();
                strARRAY[0] = char.ToUpper(strARRAY[0]);
                s = new string(strARRAY);
            }

            return s.Trim();
        }
    }

    #endregion
}
