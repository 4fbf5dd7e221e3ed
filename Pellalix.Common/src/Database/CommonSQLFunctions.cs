/*
 * Formats a DateTime as the SQL Server expression Convert(DateTime,'…', 121) for building query
 * text; DateTime.MinValue yields the literal Null.
 */
using System;
using System.Globalization;

namespace Pellalix.Common.Database
{
    public class CommonSQLFunctions
    {
        public static string CreateDBDateString(DateTime theDate)
        {
            string retVal = string.Empty;


            if (theDate == DateTime.MinValue)
            {
                return "Null";
            }
            // Invariant culture keeps the separators fixed whatever the thread culture, matching
            // the yyyy-mm-dd hh:mi:ss.mmm layout of style 121.
            retVal = "'"+theDate.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)+"'";
            retVal = "Convert(DateTime," + retVal + ", 121)";
            return retVal;
        }
    }
}
