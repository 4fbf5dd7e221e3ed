/*
 * Builds the text of SQL INSERT statements for queries, reports, reporting elements, connections,
 * palettes, palette colors, system colors and skins, and returns it as a string without running
 * it. Each method fills two StringBuilders in step, one with column names and one with literal
 * values in the same order, then trims the trailing comma from each and wraps them as INSERT INTO
 * table (columns) VALUES (values). Most text values pass through RemoveHarmfulSQLCharacters, while
 * user names only have single quotes doubled. InsertReport also appends a delete and one
 * filter-link insert per filter via InsertReportFilter, and InsertPalette appends one
 * PaletteColors insert per color, so one returned string can hold several statements. Every method
 * logs start and end at Debug level and rethrows any exception unchanged.
 */
#region

using Microsoft.Extensions.Logging;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.Schemas.Database;
using Pellalix.Common;
using Pellalix.Common.Olap;
using Pellalix.Common.Utilities;
using System;
using System.Data.Common;
using System.Linq;
using System.Text;
using Utilities = Pellalix.Common.Utilities.Utilities;

#endregion

namespace LannoRio.Pellalix.Engine.Providers.Database
{
    public static partial class SQLStatements
    {
        /// <summary>
        /// Returns an INSERT into Queries for any of the four supported query definition kinds,
        /// storing the serialized definition in QueryXML and the matching QueryType name in
        /// QueryTypeID. The optional arguments, when given, take precedence over the values carried
        /// by the query object itself.
        /// </summary>
        public static string InsertQuery( CommonQueryDefinition query
                                      , string folderId = null
                                      , bool? isSystemElement = null
                                      , bool? systemElementNoOverride = null) {
            // The IsEnabled check skips building the log call when Debug output is off; the
            // matching end message is written in the finally block, so it appears on both success
            // and failure.
            if (log.IsEnabled(LogLevel.Debug)) {
                log.LogDebug("Start InsertQuery");
            }
            try {
                StringBuilder queryStatement = new StringBuilder();
                StringBuilder colList = new StringBuilder();
                StringBuilder valList = new StringBuilder();

                // The column order here must match the order of the value appends below exactly,
                // since the statement pairs them by position only.
                colList.Append("QueryID,");
                colList.Append("QueryName,");
                colList.Append("InternalName,");
                colList.Append("QueryXML,");
                colList.Append("QueryDescription,");
                

                colList.Append("IsSystemElement, ");
                // SystemElementNoOverride is optional: the column is added only when the argument
                // or the query has a value, and the value block below uses the same two
                // conditions. Both null means neither the column nor a value is written, leaving
                // the table default to apply; changing one condition without the other would
                // misalign the lists.
                if(systemElementNoOverride.HasValue)
                {
                    colList.Append("SystemElementNoOverride, ");
                }
                else if(query.SystemElementNoOverride.HasValue)
                {
                    colList.Append("SystemElementNoOverride, ");
                }
                colList.Append("Hidden,");
                colList.Append("CreatedDate,");
                colList.Append("UpdatedDate,");
                colList.Append("QueryTypeID,");
                colList.Append("FolderID,");

                var queryText = string.Empty;

                // Picks the serializer and QueryType from the runtime type; the is-checks run in
                // this order, so a type that matched two of them would take the first branch.
                QueryType queryType;
                if (query is QueryDefinition) {
                    queryText = StringFunctions.Serialize(query as QueryDefinition);
                    queryType = QueryType.MDX;
                }
                else if (query is DatabaseQueryDefinition) {
                    queryText = StringFunctions.Serialize(query as DatabaseQueryDefinition);
                    queryType = QueryType.SQL;
                }
                else if(query is AppInsightsQueryDefinition)
                {
                    queryText = StringFunctions.Serialize(query as AppInsightsQueryDefinition);
                    queryType = QueryType.AppInsight;
                }
                else if (query is DaxQueryDefinition) {
                    queryText = StringFunctions.Serialize(query as DaxQueryDefinition);
                    queryType = QueryType.DAX;
                }
                else
                {
                    // Any other CommonQueryDefinition subtype stops here before any SQL text is
                    // produced.
                    throw new ApplicationException("Unknown query type on insert.");
                }

                // Each text value is passed through RemoveHarmfulSQLCharacters and wrapped in
                // single quotes to form a SQL string literal.
                valList.Append($"'{RemoveHarmfulSQLCharacters(query.ID)}',");
                valList.Append($"'{RemoveHarmfulSQLCharacters(query.Caption)}',");
                valList.Append($"'{RemoveHarmfulSQLCharacters(query.Name)}',");
                valList.Append($"'{RemoveHarmfulSQLCharacters(queryText)}',");
                // An empty or null description is stored as SQL NULL rather than as an empty
                // string literal.
                if (!string.IsNullOrEmpty(query.Description)) {
                    valList.Append($"'{RemoveHarmfulSQLCharacters(query.Description)}',");
                }
                else {
                    valList.Append($"NULL,");
                }

                // A bool is interpolated through its ToString, so the literal becomes 'True' or
                // 'False'; the argument overrides query.IsSystemElement when it has a value.
                if(isSystemElement.HasValue) {
                    valList.Append($"'{isSystemElement}',");
                }
                else {
                    valList.Append($"'{query.IsSystemElement}',");
                }
                // Example: with the argument null and query.SystemElementNoOverride false, the
                // column was added above and this writes 'False'; with both null, nothing is
                // appended.
                if (systemElementNoOverride.HasValue) {
                    valList.Append($"'{systemElementNoOverride.Value}',");
                }
                else if (query.SystemElementNoOverride.HasValue) {
                    valList.Append($"'{query.SystemElementNoOverride.Value}',");
                }
                // Hidden goes through BoolToInt instead of the True/False text; AppendLine only
                // puts a line break inside the VALUES list, which SQL reads as whitespace.
                valList.AppendLine($"'{query.Hidden.BoolToInt()}',");
                // LastSaved fills both CreatedDate and UpdatedDate, so a newly inserted query
                // starts with both dates equal.
                valList.Append($"'{RemoveHarmfulSQLCharacters(query.LastSaved)}',");
                valList.Append($"'{RemoveHarmfulSQLCharacters(query.LastSaved)}',");
                // The enum name chosen above, for example "MDX" or "SQL", is stored as the
                // QueryTypeID text.
                valList.Append($"'{queryType.ToString()}',");
                // Folder precedence: a folderId argument that is not blank wins, then query.Folder
                // if not empty, else NULL. Example: folderId "   " is treated as missing, so a
                // query with Folder "F1" is stored under 'F1'.
                if (!string.IsNullOrWhiteSpace(folderId)) {
                    valList.Append($"'{RemoveHarmfulSQLCharacters(folderId)}',");
                }
                else if (!string.IsNullOrEmpty(query.Folder)) {
                    valList.Append($"'{RemoveHarmfulSQLCharacters(query.Folder)}',");
                }
                else {
                    valList.Append($"NULL,");
                }

                queryStatement.AppendLine("INSERT INTO Queries");
                // TrimEnd(',') drops only the final comma, so "QueryID,QueryName," becomes
                // "QueryID,QueryName"; every column and value append above ends in a comma for
                // this reason.
                queryStatement.AppendLine($"({colList.ToString().TrimEnd(',')})");
                queryStatement.AppendLine("VALUES");
                queryStatement.AppendLine($"({valList.ToString().TrimEnd(',')})");

                return queryStatement.ToString();
            }
            catch (Exception ex) {
                // The bare throw keeps the original stack trace; the finally block still logs the
                // end marker.
                throw;
            }
            finally {
                if (log.IsEnabled(LogLevel.Debug)) {
                    log.LogDebug("End InsertQuery");
                }
            }
        }

        /// <summary>
        /// Returns an INSERT into Reports followed by statements that replace the report's filter
        /// links, so the string holds several statements meant to run together. Optional arguments
        /// override the report's own folder and system-element flags as in InsertQuery.
        /// </summary>
        public static string InsertReport( Report report
                                         , string folderId = null
                                         , bool? isSystemElement = null
                                         , bool? systemElementNoOverride = null) {
            if (log.IsEnabled(LogLevel.Debug)) {
                log.LogDebug("Start InsertReport");
            }
            try {
                StringBuilder reportStatement = new StringBuilder();
                StringBuilder colList = new StringBuilder();
                StringBuilder valList = new StringBuilder();
                
                // These column names end in ", " and the last one, QueryID, has no comma, so the
                // TrimEnd below leaves the column list unchanged; keep QueryID last or add its
                // comma handling if the order changes.
                colList.Append("ReportID, ");
                colList.Append("ReportName, ");
                colList.Append("InternalName,");
                colList.Append("CachePolicy, ");
                colList.Append("ReportXML, ");
                colList.Append("IsSystemElement, ");
                if(systemElementNoOverride.HasValue)
                {
                    colList.Append("SystemElementNoOverride, ");
                }
                else if (report.SystemElementNoOverride.HasValue)
                {
                    colList.Append("SystemElementNoOverride, ");
                }
                colList.Append("Hidden, ");                
                colList.Append("CreatedDate, ");
                colList.Append("UpdatedDate, ");
                colList.Append("ReportDescription, ");
                colList.Append("FolderID, ");
                colList.Append("QueryID ");

                // The whole report object is serialized into ReportXML, separate from the
                // individual columns written alongside it.
                var reportXML = StringFunctions.Serialize(report);

                valList.Append($"'{RemoveHarmfulSQLCharacters(report.ID)}',");
                valList.Append($"'{RemoveHarmfulSQLCharacters(report.Caption)}',");
                valList.Append($"'{RemoveHarmfulSQLCharacters(report.Name)}',");
                // CachePolicy is written as its numeric enum value without quotes, unlike the text
                // columns around it.
                valList.Append($"{(int)report.CachePolicy}, ");
                valList.Append($"'{RemoveHarmfulSQLCharacters(reportXML)}',");

                // Same override rule as in InsertQuery: the argument wins when it has a value,
                // otherwise the report's own flag is used, written as 'True' or 'False'.
                if(isSystemElement.HasValue) {
                    valList.Append($"'{isSystemElement}',");
                }
                else {
                    valList.Append($"'{report.IsSystemElement}',");
                }
                // This value is appended only under the same two conditions that added the
                // SystemElementNoOverride column above, keeping the lists aligned.
                if (systemElementNoOverride.HasValue) {
                    valList.Append($"'{systemElementNoOverride.Value}',");
                }
                else if (report.SystemElementNoOverride.HasValue) {
                    valList.Append($"'{report.SystemElementNoOverride.Value}',");
                }
                // LastSaved is used for both CreatedDate and UpdatedDate in the next two appends.
                valList.AppendLine($"'{report.Hidden.BoolToInt()}',");
                valList.Append($"'{RemoveHarmfulSQLCharacters(report.LastSaved)}',");
                valList.Append($"'{RemoveHarmfulSQLCharacters(report.LastSaved)}',");

                if (!string.IsNullOrEmpty(report.Description)) {
                    valList.Append($"'{RemoveHarmfulSQLCharacters(report.Description)}',");
                }
                else {
                    valList.Append($"NULL,");
                }

                if (!string.IsNullOrWhiteSpace(folderId)) {
                    valList.Append($"'{RemoveHarmfulSQLCharacters(folderId)}',");
                }
                else if (!string.IsNullOrEmpty(report.Folder)) {
                    valList.Append($"'{RemoveHarmfulSQLCharacters(report.Folder)}',");
                }
                else {
                    valList.Append($"NULL,");
                }

                // QueryID is the last value and carries no trailing comma; a report without a
                // query is stored with NULL there.
                if(report.Query != null) {
                    valList.Append($"'{RemoveHarmfulSQLCharacters(report.Query.ID)}'");
                }
                else {
                    valList.Append($"NULL");
                }

                reportStatement.AppendLine("INSERT INTO Reports");
                reportStatement.AppendLine($"({colList.ToString().TrimEnd(',')})");
                reportStatement.AppendLine("VALUES");
                reportStatement.AppendLine($"({valList.ToString().TrimEnd(',')})");
                // Existing links for this report ID are deleted before the new ones are appended,
                // so running the script leaves exactly the links built below.
                reportStatement.AppendLine("DELETE FROM ReportFilterLinks WHERE ReportID = '" + RemoveHarmfulSQLCharacters(report.ID) + "'");

                #region links to report filters
                // Associations flagged IsFromFilterCategory are skipped; each remaining one adds
                // the statement text returned by InsertReportFilter, in collection order.
                foreach (var filterAssociation in report.FilterAssociations.Where(x => x.IsFromFilterCategory == false)) {
                    reportStatement.AppendLine(InsertReportFilter(report, filterAssociation));
                }
                #endregion links to report filters
                return reportStatement.ToString();
            }
            catch (Exception ex) {
                throw;
            }
            finally {
                if (log.IsEnabled(LogLevel.Debug)) {
                    log.LogDebug("End InsertReport");
                }
            }
        }

        /// <summary>
        /// Returns an INSERT into ReportingElements; ElementXML is stored as already held by the
        /// element, and both timestamps are set by the database server rather than by the caller.
        /// </summary>
        public static string InsertReportingElement(ReportingElement reportingElement, string userName)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start InsertReportingElement");
            }
            try
            {
                StringBuilder reportStatement = new StringBuilder();
                StringBuilder colList = new StringBuilder();
                StringBuilder valList = new StringBuilder();

                colList.Append("ReportingElementID, ");
                colList.Append("ReportingElementName, ");
                colList.Append("ReportingElementDescription, ");
                colList.Append("ReportingElementType, ");
                colList.Append("ReportingElementXML, ");
                colList.Append("CreatedDate, ");
                colList.Append("UpdatedDate, ");
                colList.Append("UpdatedBy ");

                
                // Description is always quoted here, so a null description is stored as whatever
                // RemoveHarmfulSQLCharacters returns for null inside quotes, not as SQL NULL.
                valList.Append($"'{RemoveHarmfulSQLCharacters(reportingElement.ID)}',");
                valList.Append($"'{RemoveHarmfulSQLCharacters(reportingElement.Caption)}',");
                valList.Append($"'{RemoveHarmfulSQLCharacters(reportingElement.Description)}',");
                valList.Append($"'{RemoveHarmfulSQLCharacters(reportingElement.ElementType.ToString())}',");
                var elementXML = reportingElement.ElementXML;
                valList.Append($"'{RemoveHarmfulSQLCharacters(elementXML)}',");
                // getDate() is placed unquoted, so the server evaluates it at execution time for
                // CreatedDate and UpdatedDate.
                valList.Append($"{"getDate()"},");
                valList.Append($"{"getDate()"},");
                // The user name only has single quotes doubled, for example O'Neil becomes
                // O''Neil; a null user name interpolates as empty text and is stored as '' rather
                // than NULL.
                valList.Append($"'{userName?.Replace("'", "''")}',");
                
                
                

                reportStatement.AppendLine("INSERT INTO ReportingElements");
                reportStatement.AppendLine($"({colList.ToString().TrimEnd(',')})");
                reportStatement.AppendLine("VALUES");
                reportStatement.AppendLine($"({valList.ToString().TrimEnd(',')})");
                
                return reportStatement.ToString();
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End InsertReportingElement");
                }
            }
        }

        /// <summary>
        /// Returns an INSERT into Connections, storing the serialized connection plus its server,
        /// catalog and default flag as separate columns, with server-side timestamps.
        /// </summary>
        public static string InsertConnection(QueryConnection Connection, string userName)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start InsertConnection");
            }
            try
            {
                StringBuilder statement = new StringBuilder();
                StringBuilder colList = new StringBuilder();
                StringBuilder valList = new StringBuilder();

                colList.Append("ConnectionID, ");
                colList.Append("ConnectionName, ");
                colList.Append("ConnectionDescription, ");
                colList.Append("ConnectionTypeID, ");
                colList.Append("ConnectionXML, ");
                colList.Append("DataSource, ");
                colList.Append("InitialCatalog, ");
                colList.Append("ConnectionDefault, ");
                colList.Append("CreatedDate, ");
                colList.Append("UpdatedDate, ");
                colList.Append("UpdatedBy ");


                valList.Append($"'{RemoveHarmfulSQLCharacters(Connection.ID)}',");
                valList.Append($"'{RemoveHarmfulSQLCharacters(Connection.Caption)}',");
                valList.Append($"'{RemoveHarmfulSQLCharacters(Connection.Description)}',");
                // ConnectionTypeID stores a QueryType name derived from the server type, so
                // connections and queries share the same type codes. Example: a PostgreSQL
                // connection is stored as 'SQL', the same as a database-engine one.
                switch (Connection.ServerType) {
                    case ServerTypes.AnalysisServices:
                        valList.Append($"'{RemoveHarmfulSQLCharacters(QueryType.MDX.ToString())}',");
                        break;
                    case ServerTypes.DatabaseEngine:
                    case ServerTypes.Vertica:
                    case ServerTypes.MySQL:
                    case ServerTypes.PostgreSQL:
                        valList.Append($"'{RemoveHarmfulSQLCharacters(QueryType.SQL.ToString())}',");
                        break;
                    case ServerTypes.WebApi:
                        valList.Append($"'{RemoveHarmfulSQLCharacters(QueryType.API.ToString())}',");
                        break;
                    case ServerTypes.AppInsights:
                        valList.Append($"'{RemoveHarmfulSQLCharacters(QueryType.AppInsight.ToString())}',");
                        break;
                    default:
                        break;
                }
                // The full connection is serialized into ConnectionXML in addition to the separate
                // columns written next.
                var elementXML = StringFunctions.Serialize(Connection);
                valList.Append($"'{RemoveHarmfulSQLCharacters(elementXML)}',");
                valList.Append($"'{RemoveHarmfulSQLCharacters(Connection.Server)}',");
                valList.Append($"'{RemoveHarmfulSQLCharacters(Connection.InitialCatalog)}',");
                // ConnectionDefault is written unquoted as the result of BoolToInt.
                valList.Append($"{Connection.IsDefault.BoolToInt()}, ");

                valList.Append($"{"getDate()"},");
                valList.Append($"{"getDate()"},");
                valList.Append($"'{userName?.Replace("'", "''")}',");




                statement.AppendLine("INSERT INTO Connections");
                statement.AppendLine($"({colList.ToString().TrimEnd(',')})");
                statement.AppendLine("VALUES");
                statement.AppendLine($"({valList.ToString().TrimEnd(',')})");

                return statement.ToString();
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End InsertConnection");
                }
            }
        }

        /// <summary>
        /// Returns an INSERT into Palettes followed by one INSERT into PaletteColors per color,
        /// each statement ending in a semicolon so they run as one batch; a palette with no colors
        /// yields only the Palettes insert.
        /// </summary>
        public static string InsertPalette(Palette palette, string userName)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start InsertPalette");
            }
            try
            {
                StringBuilder sqlStatement = new StringBuilder();
                StringBuilder colList = new StringBuilder();
                StringBuilder valList = new StringBuilder();

                // Square brackets are T-SQL identifier quoting; the column names inside them are
                // used as written.
                colList.Append("[PaletteID], ");
                colList.Append("[PaletteDescription], ");
                colList.Append("[IsStandardPalette], ");
                colList.Append("CreatedDate, ");
                colList.Append("CreatedBy, ");
                colList.Append("UpdatedDate, ");
                colList.Append("UpdatedBy ");


                valList.Append($"'{RemoveHarmfulSQLCharacters(palette.PaletteID)}',");
                valList.Append($"'{RemoveHarmfulSQLCharacters(palette.PaletteDescription)}',");
                // IsStandardPalette is stored as the text 'True' or 'False' from bool formatting.
                valList.Append($"'{palette.IsStandardPalette}',");
                valList.Append($"{"getDate()"},");
                // CreatedBy and UpdatedBy both receive the same user name, with single quotes
                // doubled.
                valList.Append($"'{userName?.Replace("'", "''")}',");
                valList.Append($"{"getDate()"},");
                valList.Append($"'{userName?.Replace("'", "''")}',");

                sqlStatement.AppendLine("INSERT INTO Palettes");
                sqlStatement.AppendLine($"({colList.ToString().TrimEnd(',')})");
                sqlStatement.AppendLine("VALUES");
                sqlStatement.AppendLine($"({valList.ToString().TrimEnd(',')});");

                // Every color row repeats the parent PaletteID, linking it back to the palette
                // inserted just above.
                foreach (var color in palette.Colors)
                {
                    // Fresh builders for each color so the column and value lists of the previous
                    // color are not carried over into this statement.
                    colList = new StringBuilder();
                    valList = new StringBuilder();

                    colList.Append("[PaletteID], ");
                    colList.Append("[ColorID], ");
                    colList.Append("CreatedDate, ");
                    colList.Append("CreatedBy, ");
                    colList.Append("UpdatedDate, ");
                    colList.Append("UpdatedBy ");

                    valList.Append($"'{RemoveHarmfulSQLCharacters(palette.PaletteID)}',");
                    // ColorID is written without quotes, so it is sent as a numeric literal.
                    valList.Append($"{RemoveHarmfulSQLCharacters(color.ColorID.ToString())},");
                    valList.Append($"{"getDate()"},");
                    valList.Append($"'{userName?.Replace("'", "''")}',");
                    valList.Append($"{"getDate()"},");
                    valList.Append($"'{userName?.Replace("'", "''")}',");

                    sqlStatement.AppendLine("INSERT INTO PaletteColors");
                    sqlStatement.AppendLine($"({colList.ToString().TrimEnd(',')})");
                    sqlStatement.AppendLine("VALUES");
                    sqlStatement.AppendLine($"({valList.ToString().TrimEnd(',')})");
                    sqlStatement.AppendLine(";");

                }

                return sqlStatement.ToString();
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End InsertPalette");
                }
            }
        }

        /// <summary>
        /// Same Palettes insert as InsertPalette but without any PaletteColors statements, for
        /// callers that add color rows separately, for example with InsertPaletteColor.
        /// </summary>
        public static string InsertPaletteSimple(Palette palette, string userName)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start InsertPaletteSimple");
            }
            try
            {
                StringBuilder sqlStatement = new StringBuilder();
                StringBuilder colList = new StringBuilder();
                StringBuilder valList = new StringBuilder();

                colList.Append("[PaletteID], ");
                colList.Append("[PaletteDescription], ");
                colList.Append("[IsStandardPalette], ");
                colList.Append("CreatedDate, ");
                colList.Append("CreatedBy, ");
                colList.Append("UpdatedDate, ");
                colList.Append("UpdatedBy ");


                valList.Append($"'{RemoveHarmfulSQLCharacters(palette.PaletteID)}',");
                valList.Append($"'{RemoveHarmfulSQLCharacters(palette.PaletteDescription)}',");
                valList.Append($"'{palette.IsStandardPalette}',");
                valList.Append($"{"getDate()"},");
                valList.Append($"'{userName?.Replace("'", "''")}',");
                valList.Append($"{"getDate()"},");
                valList.Append($"'{userName?.Replace("'", "''")}',");

                sqlStatement.AppendLine("INSERT INTO Palettes");
                sqlStatement.AppendLine($"({colList.ToString().TrimEnd(',')})");
                sqlStatement.AppendLine("VALUES");
                sqlStatement.AppendLine($"({valList.ToString().TrimEnd(',')});");


                return sqlStatement.ToString();
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End InsertPaletteSimple");
                }
            }
        }

        /// <summary>
        /// Returns an INSERT into PaletteColors that supplies PaletteColorID explicitly, along with
        /// the palette and color it links.
        /// </summary>
        public static string InsertPaletteColor(PaletteColor paletteColor, bool identityInsertOn, string userName)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start InsertPaletteColor");
            }
            try
            {
                StringBuilder sqlStatement = new StringBuilder();
                StringBuilder colList = new StringBuilder();
                StringBuilder valList = new StringBuilder();

                colList.Append("PaletteColorID, ");
                colList.Append("PaletteID, ");
                colList.Append("ColorID, ");
                colList.Append("CreatedDate, ");
                colList.Append("CreatedBy, ");
                colList.Append("UpdatedDate, ");
                colList.Append("UpdatedBy ");


                // PaletteColorID and PaletteId are quoted text literals, while ColorId on the next
                // line is written as a bare number.
                valList.Append($"'{RemoveHarmfulSQLCharacters(paletteColor.PaletteColorId)}',");
                valList.Append($"'{RemoveHarmfulSQLCharacters(paletteColor.PaletteId)}',");
                valList.Append($"{RemoveHarmfulSQLCharacters(paletteColor.ColorId.ToString())},");
                valList.Append($"{"getDate()"},");
                valList.Append($"'{userName?.Replace("'", "''")}',");
                valList.Append($"{"getDate()"},");
                valList.Append($"'{userName?.Replace("'", "''")}',");

                // SQL Server rejects explicit values for an identity column unless IDENTITY_INSERT
                // is on for that table, which is why this precedes the insert that names
                // PaletteColorID.
                sqlStatement.AppendLine("SET IDENTITY_INSERT PaletteColors ON;");
                sqlStatement.AppendLine("INSERT INTO PaletteColors");
                sqlStatement.AppendLine($"({colList.ToString().TrimEnd(',')})");
                sqlStatement.AppendLine("VALUES");
                sqlStatement.AppendLine($"({valList.ToString().TrimEnd(',')})");
                sqlStatement.AppendLine(";");


                return sqlStatement.ToString();
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End InsertPaletteColor");
                }
            }
        }

        /// <summary>
        /// Returns an INSERT into Colors with the color's ID, description, start and end color
        /// values and server-side timestamps.
        /// </summary>
        public static string InsertSystemColor(SystemColor systemColor, string userName)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start InsertSystemColor");
            }
            try
            {
                StringBuilder sqlStatement = new StringBuilder();
                StringBuilder colList = new StringBuilder();
                StringBuilder valList = new StringBuilder();

                colList.Append("[ColorID], ");
                colList.Append("[ColorDescription], ");
                colList.Append("[Start], ");
                // End is a T-SQL keyword, so the column name must stay in brackets to parse as an
                // identifier.
                colList.Append("[End], ");
                colList.Append("CreatedDate, ");
                colList.Append("CreatedBy, ");
                colList.Append("UpdatedDate, ");
                colList.Append("UpdatedBy ");


                // ColorID is written unquoted as a number; the description and both color values
                // that follow are quoted text.
                valList.Append($"{RemoveHarmfulSQLCharacters(systemColor.ColorID.ToString())},");
                valList.Append($"'{RemoveHarmfulSQLCharacters(systemColor.ColorDescription)}',");
                valList.Append($"'{RemoveHarmfulSQLCharacters(systemColor.StartColor)}',");
                valList.Append($"'{RemoveHarmfulSQLCharacters(systemColor.EndColor)}',");
                valList.Append($"{"getDate()"},");
                valList.Append($"'{userName?.Replace("'", "''")}',");
                valList.Append($"{"getDate()"},");
                valList.Append($"'{userName?.Replace("'", "''")}',");
                sqlStatement.AppendLine("INSERT INTO Colors");
                sqlStatement.AppendLine($"({colList.ToString().TrimEnd(',')})");
                sqlStatement.AppendLine("VALUES");
                sqlStatement.AppendLine($"({valList.ToString().TrimEnd(',')})");
                sqlStatement.AppendLine(";");


                return sqlStatement.ToString();
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End InsertSystemColor");
                }
            }
        }

        /// <summary>
        /// Returns an INSERT into Skins with the skin's CSS text and the same optional
        /// system-element override rules as InsertQuery and InsertReport.
        /// </summary>
        public static string InsertSkin(Skin skin, string userName, bool? isSystemElement = null, bool? systemElementNoOverride = null) {
            if (log.IsEnabled(LogLevel.Debug)) {
                log.LogDebug("Start InsertSkin");
            }
            try {
                StringBuilder sqlStatement = new StringBuilder();
                StringBuilder colList = new StringBuilder();
                StringBuilder valList = new StringBuilder();

                colList.Append("[SkinID], ");
                colList.Append("[SkinName], ");
                colList.Append("[SkinDescription], ");
                colList.Append("[SkinCss], ");
                colList.Append("IsSystemElement, ");
                // The SystemElementNoOverride column is added under the same two conditions used
                // for its value further down, so the column and value lists stay the same length.
                if(systemElementNoOverride.HasValue)
                {
                    colList.Append("SystemElementNoOverride, ");
                }
                else if (skin.SystemElementNoOverride.HasValue)
                {
                    colList.Append("SystemElementNoOverride, ");
                }

                colList.Append("CreatedDate, ");
                colList.Append("UpdatedDate, ");
                colList.Append("UpdatedBy ");


                valList.Append($"'{RemoveHarmfulSQLCharacters(skin.SkinID)}',");
                valList.Append($"'{RemoveHarmfulSQLCharacters(skin.SkinName)}',");
                valList.Append($"'{RemoveHarmfulSQLCharacters(skin.SkinDescription)}',");
                valList.Append($"'{RemoveHarmfulSQLCharacters(skin.SkinCss)}',");
                if(isSystemElement.HasValue) {
                    valList.Append($"'{isSystemElement}',");
                }
                else {
                    valList.Append($"'{skin.IsSystemElement}',");
                }
                if (systemElementNoOverride.HasValue) {
                    valList.Append($"'{systemElementNoOverride.Value}',");
                }
                else if (skin.SystemElementNoOverride.HasValue) {
                    valList.Append($"'{skin.SystemElementNoOverride.Value}',");
                }
                // Both dates come from the server's getDate(), and UpdatedBy is the only user
                // column here, unlike the palette and color inserts, which also fill CreatedBy.
                valList.Append($"{"getDate()"},");
                valList.Append($"{"getDate()"},");
                valList.Append($"'{userName?.Replace("'", "''")}',");

                sqlStatement.AppendLine("INSERT INTO Skins");
                sqlStatement.AppendLine($"({colList.ToString().TrimEnd(',')})");
                sqlStatement.AppendLine("VALUES");
                sqlStatement.AppendLine($"({valList.ToString().TrimEnd(',')})");
                sqlStatement.AppendLine(";");


                return sqlStatement.ToString();
            }
            catch (Exception ex) {
                throw;
            }
            finally {
                if (log.IsEnabled(LogLevel.Debug)) {
                    log.LogDebug("End InsertSkin");
                }
            }
        }
        
    }
}
