/*
 * Static string helpers that build and take apart bracketed names: wrapping table names in single
 * quotes and columns in square brackets, stripping those marks per dot-separated part, cutting the
 * '&' value part off unique names, and splitting a member into dimension, hierarchy and level or
 * member. Some helpers return a default or pass null and empty input through, while others call
 * string methods on the argument and throw on null. ResolveDaxDateElement instead copies level
 * metadata onto a client element.
 */
using System;
using System.Collections.Generic;
using Pellalix.Engine.Result.Client;
using System.Linq;

namespace LannoRio.Pellalix.Engine.Query.State.Dax {
    public static class DaxHelperFunctions {
        private static string GetDateValue(string uniqueName) {
            int index = uniqueName.IndexOf("&");
            return uniqueName.Substring(index + 1).Replace("[", "").Replace("]", "").Replace("{", "").Replace("}", "");
        }

        /// <returns> tableName and columnName concatenated and seperated by [] and '', like 'DimDate'[CalendarDate].
        /// </returns>
        public static string CreateDaxName(string tableName, string columnName) {
            // Neither mark is added twice. An empty table name passes through, so ("", "Qty")
            // yields "[Qty]", and an empty column yields "[]".
            return EnsureSingleQuotes(tableName) + EnsureSquareBrackets(columnName);
        }

        public static List<string> CreateDaxNamePath(string tableName, string columnNames) {
            var fullPath = new List<string>();
            // Splits on commas without trimming: ("Sales", "Qty,Price") gives 'Sales'[Qty] and
            // 'Sales'[Price], and a space after a comma stays inside the brackets. Null
            // columnNames throws.
            foreach (var columnName in columnNames.Split(',').ToList()) {
                var daxName = EnsureSingleQuotes(tableName) + EnsureSquareBrackets(columnName);
                fullPath.Add(daxName);
            }
            return fullPath;
        }

        public static string NaivResolveDPLevelName(string uniqueName) {
            var levelName = uniqueName;
            if (!string.IsNullOrEmpty(levelName)) {
                // Only a '&' after the first character counts. The substring drops the '&' and the
                // character before it, then strips outer braces and parentheses, so
                // "{[DimDate].[Year].&[5]}" becomes "[DimDate].[Year]".
                var index = levelName.IndexOf("&");
                if (index > 0) {
                    levelName = levelName.Substring(0, index - 1);
                    levelName = levelName.Trim('{').Trim('}');
                    levelName = levelName.Trim('(').Trim(')');
                }
            }
            return levelName;
        }

        public static ClientElement ResolveDaxDateElement(ClientElement element, LevelMetadata levelMetadata) {
            // Mutates and returns the same element instance; a null argument throws.
            element.LevelAttributeHierarchyName = levelMetadata.LevelAttributeHierarchyName;
            element.Dim = levelMetadata.DimensionUniqueName;
            element.Hier = levelMetadata.HierarchyUniqueName;
            return element;
        }

        public static string EnsureSquareBrackets(string name) {
            // Null or empty gives the empty pair "[]" rather than the input.
            if (!string.IsNullOrEmpty(name)) {
                return InternalEnsureBrackets(name);
            }
            return "[]";
        }

        public static string EnsureSingleQuotes(string name) {
            // Unlike EnsureSquareBrackets, null or empty input is returned as is. Each end is
            // checked separately, so "'Sales" becomes "'Sales'".
            if (!string.IsNullOrEmpty(name)) {
                string csn = name;
                if (!csn.StartsWith("\'")) {
                    csn = "\'" + csn;
                }
                if (!csn.EndsWith("\'")) {
                    csn = csn + "\'";
                }
                return csn;
            }
            return name;
        }

        public static string EnsureNoSquareBrackets(string name) {
            // Each dot-separated part loses its leading '[' and trailing ']', and the trailing dot
            // is then trimmed, so "[DimCustomer].[Key]" becomes "DimCustomer.Key". Dots at either
            // end of the input are trimmed too, and null input throws.
            if (name.Contains(".")) {
                var nameFixed = "";
                foreach (var element in name.Split('.')) {
                    nameFixed += InternalEnsureNoBrackets(element) + ".";
                }
                nameFixed = nameFixed.Trim('.');
                return nameFixed;
            }
            return InternalEnsureNoBrackets(name);
        }

        public static string EnsureNoSingleQuotes(string name) {
            // Null is guarded and returned unchanged. Text without a quote passes through whole;
            // otherwise each dot-separated part is unquoted, so "'Sales'.'Qty'" becomes
            // "Sales.Qty".
            if (name != null && name.Contains("'")) {
                var nameFixed = "";
                foreach (var element in name.Split('.')) {
                    nameFixed += InternalEnsureNoSingleQuotes(element) + ".";
                }
                nameFixed = nameFixed.Trim('.');
                return nameFixed;
            }
            return InternalEnsureNoSingleQuotes(name);
        }

        public static string EnsureNoSpaces(string name) {
            if (!string.IsNullOrEmpty(name)) {
                // Every space becomes an underscore, so "Net Sales" gives "Net_Sales".
                name = name.Replace(" ", "_");
            }
            return name;
        }

        public static string EnsureDoubleQuotes(string value) {
            // Null throws. An empty string ends up as a single double-quote character, because the
            // quote added in front also satisfies the end check.
            if (!value.StartsWith(Constants.DOUBLEQUOTE)) {
                value = Constants.DOUBLEQUOTE + value;
            }
            if (!value.EndsWith(Constants.DOUBLEQUOTE)) {
                value = value + Constants.DOUBLEQUOTE;
            }
            return value;
        }

        public static string ExtractTableNameFromDaxName(string name) {
            var tableName = string.Empty;
            if (!string.IsNullOrEmpty(name)) {
                // The table part is everything before the first '[', with surrounding single
                // quotes trimmed, so "'Sales'[Qty]" gives "Sales". Without a '[' the whole name is
                // returned with its quotes, and null or empty gives an empty string.
                int startIndex = name.IndexOf(@"[");
                if (startIndex >= 0) {
                    tableName = name.Substring(0, startIndex);
                    tableName = tableName.Trim('\'');
                } else {
                    tableName = name;
                }
            }
            return tableName;
        }

        public static string ExtractColumnNameFromDaxName(string name) {
            var columnName = string.Empty;
            if (!string.IsNullOrEmpty(name)) {
                // The column part follows the first '[' and has ']' trimmed from both ends, so
                // "'Sales'[Qty]" gives "Qty". Without a '[' the whole name is returned.
                int startIndex = name.IndexOf(@"[");
                if (startIndex >= 0) {
                    columnName = name.Substring(startIndex + 1);
                    columnName = columnName.Trim(']');
                } else {
                    columnName = name;
                }
            }
            return columnName;
        }

        /// <summary>
        /// Strips unique name from table and column. 
        /// Example: 
        /// [DimCustomer].[SalesTerritoryKey].&[3] becomes [DimCustomer].[SalesTerritoryKey]
        /// </summary>
        /// <param name="name">Name to process</param>
        /// <returns>Returns new name</returns>
        public static string StripValueFromTableAndColumn(string name) {
            string tableColumnName;
            // The '&' must sit beyond index 1, and it is dropped together with the character just
            // before it. Null throws.
            int index = name.IndexOf("&");
            if (index > 1) {
                tableColumnName = name.Substring(0, index - 1);
            } else {
                tableColumnName = name;

            }
            return tableColumnName;
        }

        /// <summary>
        /// Splits member and returns [0] = Dimension, [1] = Hierarchy, [2] = Level or member
        /// </summary>
        /// <param name="member">[DimProduct].[Product_Categories].[Category] becomes ["DimProduct","Product_Categories","Category"]</param>
        /// <returns>Returns dimension, hierarchy and level/member</returns>
        public static string[] SplitTupleMember(string member) {
            if (!string.IsNullOrEmpty(member)) {
                string[] replace = new string[] { "[", "]" };
                // Splitting on the bracket characters leaves the dots as elements, so
                // "[A].[B].[C]" gives A, ".", B, ".", C and elements 0, 2 and 4 are returned.
                // "[A].[B].&[7]" yields A, B, "7" because ".&" fills an odd slot. Four elements
                // give an empty third entry, and any other count returns null.
                string[] memberElements = member.Split(replace, StringSplitOptions.RemoveEmptyEntries);
                if (memberElements.Length == 5) {
                    return new string[] { memberElements[0], memberElements[2], memberElements[4] };
                } else if (memberElements.Length == 4) {
                    return new string[] { memberElements[0], memberElements[2], "" };
                }
            }
            return null;
        }



        /// <summary>
        /// Adds whichever bracket is missing, so "Qty]" becomes "[Qty]" and "[Qty]" is unchanged.
        /// </summary>
        public static string InternalEnsureBrackets(string name) {
            if (!string.IsNullOrEmpty(name)) {
                string csn = name;
                if (!csn.StartsWith("[")) {
                    csn = "[" + csn;
                }
                if (!csn.EndsWith("]")) {
                    csn = csn + "]";
                }
                return csn;
            }
            return "[]";
        }

        static string InternalEnsureNoBrackets(string name) {
            if (!string.IsNullOrEmpty(name)) {
                // TrimStart and TrimEnd remove every repeated bracket at that end, so "[[x]]"
                // becomes "x"; inner brackets are kept.
                return name.TrimStart('[').TrimEnd(']');
            }
            return name;
        }

        static string InternalEnsureNoSingleQuotes(string name) {
            if (!string.IsNullOrEmpty(name)) {
                // Works the same way for single quotes; null or empty is returned unchanged.
                return name.TrimStart('\'').TrimEnd('\'');
            }
            return name;
        }
    }
}
