using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Linq;
using Microsoft.Extensions.Logging;

namespace Pellalix.Common.Utilities
{
    #region StringFunctions

    /// <summary>
    /// Helper Class for String Manipulation.
    /// </summary>
    public static class StringFunctions
    {
        #region IsNumeric

        /// <summary>
        /// Returns true if the given Value is a number.
        /// </summary>
        /// <returns>Returns True or False.</returns>
        public static Boolean IsNumeric(string numberString)
        {
            char[] Buffer = numberString.ToString().ToCharArray();

            for (int i = 0; i < Buffer.Length; i++)
            {
                if ((!Char.IsNumber(Buffer[i])) && (Buffer[i] != '.') && (Buffer[i] != ','))
                {
                    return false;
                }
            }

            if (numberString.ToString().Trim() == "")
            {
                return false;
            }

            return true;
        }

        #endregion IsNumeric

        /// <summary>
        /// Returns the Excel Column Name for a given column number. 1 = A, 2 = B and so forth; 0 also returns A.
        /// </summary>
        public static string GetExcelColumnName(int columnNumber)
        {
            // Return the A column for 0.
            if (columnNumber == 0)
            {
                return "A";
            }

            int dividend = columnNumber;
            string columnName = String.Empty;
            int modulo;

            while (dividend > 0)
            {
                modulo = (dividend - 1) % 26;
                columnName = Convert.ToChar(65 + modulo).ToString() + columnName;
                dividend = (dividend - modulo) / 26;
            }

            return columnName;
        }

        /// <summary>
        /// Checks for braces and removes/adds them as specified. By default this function adds braces if the string isnt braced.
        /// </summary>
        /// <param name="toCheck">The string to be formatted.</param>
        /// <param name="remove">True if it should remove the brackets, false otherwise.</param>
        public static void CheckForBraces(ref string toCheck, bool remove)
        {
            if (remove)
            {
                toCheck = toCheck.Replace("[", String.Empty);
                toCheck = toCheck.Replace("]", String.Empty);
            }
            else
            {
                if (!toCheck.StartsWith("["))
                {
                    toCheck = "[" + toCheck;
                }

                if (!toCheck.EndsWith("]"))
                {
                    toCheck = toCheck + "]";
                }
            }
        }

        /// <summary>
        /// Serializes an object to a string using the XmlSerializer. RootName can be optionally provided, this specifies the Root Element of the Serialization.
        /// </summary>
        public static string Serialize<T>(this T value, string rootName = null)
        {
            if (value == null)
            {
                return null;
            }

            XmlSerializer xmlSerializer;

            if ((string.IsNullOrWhiteSpace(rootName)))
            {
                xmlSerializer = new XmlSerializer(typeof(T));
            }
            else
            {
                xmlSerializer = new XmlSerializer(typeof(T), new XmlRootAttribute(rootName));
            }

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = new UTF8Encoding(false, true);
            settings.Indent = false;
            settings.OmitXmlDeclaration = false;
            using (StringWriter textWriter = new StringWriter())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(textWriter, settings))
                {
                    xmlSerializer.Serialize(xmlWriter, value);
                }
                return textWriter.ToString().Replace("<?xml version=\"1.0\" encoding=\"utf-16\"?>", string.Empty);
            }
        }

        /// <summary>
        /// Serializes a value using the type of provided value instead of providing the type of the incoming type, which is sometimes not possible for some objects. 
        /// </summary>
        public static string SerializeUsingTypeFromValue<T>(T value, string rootName = null)
        {
            if (value == null)
            {
                return null;
            }

            XmlSerializer xmlSerializer;

            if (string.IsNullOrWhiteSpace(rootName))
            {
                xmlSerializer = new XmlSerializer(value.GetType());
            }
            else
            {
                xmlSerializer = new XmlSerializer(value.GetType(), new XmlRootAttribute(rootName));
            }

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = new UTF8Encoding(false, true);
            settings.Indent = false;
            settings.OmitXmlDeclaration = false;
            using (StringWriter textWriter = new StringWriter())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(textWriter, settings))
                {
                    xmlSerializer.Serialize(xmlWriter, value);
                }
                return textWriter.ToString().Replace("<?xml version=\"1.0\" encoding=\"utf-16\"?>", string.Empty);
            }
        }

        /// <summary>
        /// Removes translation tags ([[ and ]]) from a string..
        /// </summary>
        /// <param name="text">The string from which to remove the tags.</param>
        /// <returns>The new string without the tags.</returns>
        public static string RemoveTranslationTags(string text)
        {
            string newText = text;

            if (text.StartsWith("[["))
            {
                newText = newText.Remove(0, 2);
            }
            if (text.EndsWith("]]"))
            {
                newText = newText.Remove(newText.Length - 2, 2);
            }

            return newText;
        }

        /// <summary>
        /// Counts how many times a pattern appears in the provided string.
        /// </summary>
        /// <param name="text">The string in which the pattern is looked for.</param>
        /// <param name="pattern">The pattern to count.</param>
        /// <returns>An integer with the number of times the pattern can be found in the text.</returns>
        public static int CountStringOccurrences(string text, string pattern)
        {
            int count = 0;
            int i = 0;

            while ((i = text.IndexOf(pattern, i)) != -1)
            {
                i += pattern.Length;
                count++;
            }

            return count;
        }
        
        public static List<string> FindOccurences(string text, String startPattern, String endPattern)
        {
            int index = 0;
            List<string> foundedStrings = new List<string>();

            while ((index = text.IndexOf(startPattern, index)) != -1)
            {
                var endIndex = text.IndexOf(endPattern, index);
                if (endIndex == -1)
                {
                    break;
                }
                var newString = text.Substring(index, (endIndex + endPattern.Length) - index);
                foundedStrings.Add(newString);
                index += startPattern.Length;
            }

            return foundedStrings;
        }

        /// <summary>
        /// Deserializes an object from a Xml Serialized string.
        /// </summary>
        /// <typeparam name="T">The type to return.</typeparam>
        public static T Deserialize<T>(this string xml, string rootName = null)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return default(T);
            }

            XmlSerializer xmlSerializer;
            if (string.IsNullOrWhiteSpace(rootName))
            {
                xmlSerializer = new XmlSerializer(typeof(T));
            }
            else
            {
                xmlSerializer = new XmlSerializer(typeof(T), new XmlRootAttribute(rootName));
            }

            XmlReaderSettings settings = new XmlReaderSettings();
            // No settings need modifying here
            using (StringReader textReader = new StringReader(xml))
            {
                using (XmlReader xmlReader = XmlReader.Create(textReader, settings))
                {
                    return (T)xmlSerializer.Deserialize(xmlReader);
                }
            }
        }

        public static T StringToEnum<T>(string txt)
        {
            try
            {
                if (string.IsNullOrEmpty(txt))
                {
                    return (T)Enum.ToObject(typeof(T), 0);
                }

                return (T)Enum.Parse(typeof(T), txt);
            }
            catch (Exception exp)
            {
                log.LogError(exp, string.Empty);
                throw;
            }
        }

        /// <summary>
        /// Uses magic characters to indicate whether a string is valid for use with the translation engine -bracket wise.
        /// If the string is valid, it will return true.
        /// </summary>
        /// <returns>True if valid.</returns>
        public static bool ValidateTranslationBrackets(string text)
        {
            char magicCharOpen = '\0';
            const char magicCharClose = '\uFFFF';

            if (text.Contains(magicCharOpen) || text.Contains(magicCharClose))
            {
                return true;
            }

            string markedText = text.Replace("[[", ("" + magicCharOpen)).Replace("]]", ("" + magicCharClose));

            if (markedText.Contains(("" + magicCharOpen) + "[")
                || markedText.Contains("[" + magicCharOpen)
                || markedText.Contains(("" + magicCharOpen) + "]")
                || markedText.Contains("]" + magicCharOpen)
                || markedText.Contains(("" + magicCharClose) + "[")
                || markedText.Contains("[" + magicCharClose)
                || markedText.Contains(("" + magicCharClose) + "]")
                || markedText.Contains("]" + magicCharClose))
            {
                return false;
            }

            if (markedText.Count(x => x == magicCharOpen) != markedText.Count(x => x == magicCharClose))
            {
                return false;
            }

            char waitingFor = '\0';
            bool waiting = false; 
            long i = 0;
            for (i = 0; i < markedText.Length; i++)
            {
                if (waiting && markedText[((int)(i))] == waitingFor)
                {
                    return false;
                }
                else if (!waiting && markedText[((int)(i))] == magicCharClose)
                {
                    return false;
                }
                else if (markedText[((int)(i))] == magicCharOpen || markedText[((int)(i))] == magicCharClose)
                {
                    waitingFor = markedText[((int)(i))];
                    waiting = true;
                }
            }
            return true;
        }

        private static ILogger log = Pellalix.Common.Logging.Logging.LoggerFactory.CreateLogger("StringFunctions");
    }

    #endregion
}
