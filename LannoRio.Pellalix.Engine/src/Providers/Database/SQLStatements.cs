/*
 * Builds SQL Server statement text as plain strings for reading the Queries table and its lookup
 * tables (environments, skins, filter groups, column types, doc types, input definitions); nothing
 * here opens a connection or runs SQL. Most builders share one shape: a debug log entry on entry,
 * the text assembled with StringBuilder or concatenation, and a debug log entry on exit from a
 * finally block. String arguments are put inside single-quoted T-SQL literals after their quotes
 * are doubled, and QueryType filters are written as the enum's name. The usage lookups split the
 * QueryXML column into rows with XQuery nodes() over fixed element paths and merge the branches
 * with UNION. The methods share only the logger and a constant, so they can be called in any
 * order.
 */
using System;
using System.Text;
using Microsoft.Extensions.Logging;
using LannoRio.Pellalix.Engine.Schemas.Database;

namespace LannoRio.Pellalix.Engine.Providers.Database
{
    /// <summary>
    /// Centralized SQL statement generation for Pellalix database queries.
    /// </summary>
    public static partial class SQLStatements
    {
        #region Transaction Locking
        private const string _raiseError = "if @@ROWCOUNT < 1 \n\r BEGIN \n\r RAISERROR (N'Data has changed since you last read from the database. Other users may have changed the same data you are trying to change.', 10, 1); \n\r RETURN \n\rEND";
        #endregion Transaction Locking


        /// <summary>
        /// Finds non-deleted queries whose definition XML contains the given connection ID. Each
        /// QueryXML value is turned into text and matched as a substring against the exact element
        /// markup, so the XML is never parsed. Results are ordered by QueryID.
        /// </summary>
        public static string GetQueriesUsingConnection(string connectionID)
        {
            // The IsEnabled check means the interpolated message is only built when Debug logging
            // is on. Every builder below repeats this guard.
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug($"Start {nameof(GetQueriesUsingConnection)}");
            }
            try
            {
                // Doubling single quotes keeps the ID inside the string literal. For example, a'b
                // becomes a''b. A null ID stays null and interpolates as an empty string, which
                // gives the pattern '%<ConnectionID></ConnectionID>%'.
                connectionID = connectionID?.Replace("'", "''");
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT QueryName");
                sql.AppendLine(",InternalName ");
                sql.AppendLine(",QueryID ");
                sql.AppendLine(",QueryTypeID");
                sql.AppendLine("FROM");
                // QueryXML is cast to varchar(MAX) in a derived table so that LIKE can run on it.
                // The alias x exists only because SQL Server requires a derived table to have a
                // name.
                sql.AppendLine("(SELECT *, CONVERT(varchar(MAX), [QueryXML]) as [XMLDataString]");
                sql.AppendLine("FROM [dbo].[Queries]) x");
                // The element tags are part of the pattern. Because of this, the ID must match the
                // whole element content, not just part of it, and the XML must be stored with no
                // whitespace inside the tags.
                sql.AppendLine($"WHERE [XMLDataString] like '%<ConnectionID>{connectionID}</ConnectionID>%'");
                sql.AppendLine("and DeletedDate is null");
                sql.AppendLine("ORDER BY QueryID");
                return sql.ToString();
            }
            catch (Exception)
            {
                // A bare throw rethrows the same exception and keeps its stack trace. The finally
                // block still writes the End log entry before the exception leaves the method.
                throw;
            }
            finally
            {
                // Runs on both the normal return and the rethrow path, so every Start entry is
                // matched by an End entry.
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug($"End {nameof(GetQueriesUsingConnection)}");
                }
            }
        }

        /// <summary>
        /// Builds a query for all non-deleted queries. When type is QueryType.All it returns every
        /// type; otherwise it returns only the given type.
        /// </summary>
        public static string GetQueries(QueryType type)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug($"Start {nameof(GetQueries)}");
            }
            try
            {
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT");
                sql.Append("QueryID, ");
                sql.Append("QueryName, ");
                sql.Append("InternalName, ");
                sql.Append("QueryXML, ");
                sql.Append("QueryDescription, ");
                sql.Append("IsSystemElement, ");
                sql.Append("SystemElementNoOverride, ");
                sql.Append("Hidden, ");
                sql.Append("CreatedDate, ");
                sql.Append("DeletedDate, ");
                sql.Append("QueryTypeID, ");
                sql.Append("FolderID ");
                sql.AppendLine("FROM Queries");
                sql.AppendLine("WHERE DeletedDate is null");

                // QueryType.All adds no type filter. Any other value is interpolated through the
                // enum's ToString, so the text name, not the numeric value, is compared with
                // QueryTypeID.
                if (type != QueryType.All)
                {
                    sql.AppendLine($"AND QueryTypeID = '{type}'");
                }

                sql.AppendLine("ORDER BY QueryID");
                return sql.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug($"End {nameof(GetQueries)}");
                }
            }
        }

        /// <summary>
        /// Lists non-deleted queries that at least one report points to, with the report's ID
        /// appended to the same column set as GetQueries except for Hidden.
        /// </summary>
        public static string GetQueriesUsedInReports(QueryType type)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug($"Start {nameof(GetQueriesUsedInReports)}");
            }
            try
            {
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT");
                sql.Append("q.QueryID, ");
                sql.Append("q.QueryName, ");
                sql.Append("q.InternalName, ");
                sql.Append("q.QueryXML, ");
                sql.Append("q.QueryDescription, ");
                sql.Append("q.IsSystemElement, ");
                sql.Append("q.SystemElementNoOverride, ");
                sql.Append("q.CreatedDate, ");
                sql.Append("q.DeletedDate, ");
                sql.Append("q.QueryTypeID, ");
                sql.Append("q.FolderID, ");
                sql.Append("r.ReportID ");
                // The LEFT OUTER JOIN combined with the IS NOT NULL test below keeps only queries
                // that have a matching report, so it behaves like an inner join. A query used by
                // two reports produces two rows that differ only in ReportID.
                sql.AppendLine("FROM Queries q LEFT OUTER JOIN Reports r ON q.QueryId = r.QueryId ");
                sql.AppendLine("WHERE q.DeletedDate is null AND r.ReportID IS NOT NULL ");
                if (type != QueryType.All)
                {
                    sql.AppendLine($"AND q.QueryTypeID = '{type}'");
                }
                sql.AppendLine("ORDER BY q.QueryID");
                return sql.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug($"End {nameof(GetQueriesUsedInReports)}");
                }
            }
        }

        /// <summary>
        /// Returns a smaller column set than GetQueries, with no QueryXML, dates or folder. It is
        /// meant for lists where the definition body is not needed, and it uses the same deleted
        /// and type filters.
        /// </summary>
        public static string GetQueriesLite(QueryType type)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug($"Start {nameof(GetQueriesLite)}");
            }
            try
            {
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT");
                sql.Append("QueryID, ");
                sql.Append("QueryName, ");
                sql.Append("InternalName, ");
                sql.Append("Hidden, ");
                sql.Append("QueryDescription, ");
                sql.Append("QueryTypeID ");
                sql.AppendLine("FROM Queries");
                sql.AppendLine("WHERE DeletedDate is null");
                if (type != QueryType.All)
                {
                    sql.AppendLine($"AND QueryTypeID = '{type}'");
                }
                sql.AppendLine("ORDER BY QueryID");
                return sql.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug($"End {nameof(GetQueriesLite)}");
                }
            }
        }

        /// <summary>
        /// The statement is a fixed string with no parameters. There is no catch here, so any
        /// exception goes straight through the finally logging.
        /// </summary>
        public static string GetBuildNumber()
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug($"Start {nameof(GetBuildNumber)}");
            }
            try
            {
                // TOP (1) limits the result to one row and one column, so the caller can read it
                // as a single scalar.
                return "SELECT TOP (1) [BuildNumber] FROM [dbo].[vBuildNumber]";
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug($"End {nameof(GetBuildNumber)}");
                }
            }
        }

        /// <summary>
        /// Loads one query row by ID with its full definition and audit columns. There is no
        /// DeletedDate filter, so a soft-deleted query is still returned. Callers can check
        /// DeletedDate to tell the two cases apart.
        /// </summary>
        public static string GetQuery(string queryID)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug($"Start {nameof(GetQuery)}");
            }
            try
            {
                // Quote doubling keeps the ID inside the literal. A null ID yields WHERE QueryID =
                // '', which matches no row whose ID is non-empty.
                queryID = queryID?.Replace("'", "''");
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT");
                sql.Append("QueryID, ");
                sql.Append("QueryName, ");
                sql.Append("InternalName, ");
                sql.Append("QueryXML, ");
                sql.Append("QueryDescription, ");
                sql.Append("IsSystemElement, ");
                sql.Append("SystemElementNoOverride, ");
                sql.Append("Hidden, ");
                sql.Append("CreatedDate, ");
                sql.Append("DeletedDate, ");
                // Style 121 is the ODBC canonical format with milliseconds, yyyy-mm-dd
                // hh:mi:ss.mmm, which is used when UpdatedDate is stored as text. The alias keeps
                // the original column name for readers.
                sql.Append("Convert(DateTime,UpdatedDate,121) AS UpdatedDate, ");
                sql.Append("UpdatedBy, ");
                sql.Append("QueryTypeID, ");
                sql.Append("FolderID ");
                sql.AppendLine("FROM Queries");
                sql.AppendLine("WHERE QueryID = '" + queryID + "'");
                return sql.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug($"End {nameof(GetQuery)}");
                }
            }
        }

        /// <summary>
        /// Lists every environment, enabled or not, since there is no filter on IsEnabled.
        /// </summary>
        public static string GetEnvironments()
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug($"Start {nameof(GetEnvironments)}");
            }
            try
            {
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT");
                sql.Append("EnvironmentID, ");
                sql.Append("EnvironmentDescription, ");
                sql.Append("IsDefault, ");
                sql.Append("IsEnabled, ");
                sql.Append("CreatedDate, ");
                sql.Append("UpdatedDate, ");
                sql.Append("UpdatedBy ");
                sql.AppendLine("FROM [Environments]");
                // IsDefault DESC puts the default environment (bit 1) first. The remaining
                // environments follow in EnvironmentID order.
                sql.AppendLine("ORDER BY IsDefault DESC, EnvironmentID");
                return sql.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug($"End {nameof(GetEnvironments)}");
                }
            }
        }

        /// <summary>
        /// Loads a single environment by ID. Unlike GetEnvironments, this column list leaves out
        /// IsEnabled.
        /// </summary>
        public static string GetEnvironment(string environmentID)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug($"Start {nameof(GetEnvironment)}");
            }
            try
            {
                // Doubling quotes keeps the ID inside the literal. A null ID becomes an empty
                // literal.
                environmentID = environmentID?.Replace("'", "''");
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT");
                sql.Append("EnvironmentID, ");
                sql.Append("EnvironmentDescription, ");
                sql.Append("IsDefault, ");
                sql.Append("CreatedDate, ");
                sql.Append("UpdatedDate, ");
                sql.Append("UpdatedBy ");
                sql.AppendLine("FROM [Environments]");
                sql.AppendLine($"WHERE EnvironmentID = '{environmentID}'");
                return sql.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug($"End {nameof(GetEnvironment)}");
                }
            }
        }

        /// <summary>
        /// Returns all skins, including their CSS body, ordered by SkinID.
        /// </summary>
        public static string GetSkins()
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug($"Start {nameof(GetSkins)}");
            }
            try
            {
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT");
                sql.Append("SkinID, ");
                sql.Append("SkinName, ");
                sql.Append("SkinDescription, ");
                sql.Append("SkinCss, ");
                sql.Append("IsSystemElement, ");
                sql.Append("SystemElementNoOverride, ");
                sql.Append("CreatedDate, ");
                sql.Append("UpdatedDate, ");
                sql.Append("UpdatedBy ");
                sql.AppendLine("FROM [Skins]");
                sql.AppendLine("ORDER BY SkinID");
                return sql.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug($"End {nameof(GetSkins)}");
                }
            }
        }

        /// <summary>
        /// Returns all filter groups. There is no ORDER BY, so SQL Server guarantees no row order,
        /// and callers that need SortOrder applied must sort the rows themselves.
        /// </summary>
        public static string GetFilterGroups()
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug($"Start {nameof(GetFilterGroups)}");
            }
            try
            {
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT");
                sql.Append("ID, ");
                sql.Append("Name, ");
                sql.Append("Description, ");
                sql.Append("SortOrder, ");
                sql.Append("OpenByDefault, ");
                sql.Append("CreatedBy, ");
                sql.Append("CreatedDate, ");
                sql.Append("UpdatedDate, ");
                sql.Append("UpdatedBy ");
                sql.AppendLine("FROM [FilterGroups]");
                return sql.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug($"End {nameof(GetFilterGroups)}");
                }
            }
        }

        /// <summary>
        /// Returns the whole column-type lookup table, ordered by its ID.
        /// </summary>
        public static string GetColumnTypes()
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug($"Start {nameof(GetColumnTypes)}");
            }
            try
            {
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT");
                sql.Append("ID, ");
                sql.Append("Caption, ");
                sql.Append("Description, ");
                sql.Append("Category, ");
                sql.Append("CreatedDate, ");
                sql.Append("UpdatedDate, ");
                sql.Append("UpdatedBy ");
                sql.AppendLine("FROM [ColumnTypes] ");
                sql.AppendLine("ORDER BY Id");
                return sql.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug($"End {nameof(GetColumnTypes)}");
                }
            }
        }

        /// <summary>
        /// Finds every query that has at least one member with the given ColumnType. Five branches
        /// each split QueryXML at one element path and read that element's first ColumnType child
        /// with value(). Four paths belong to QueryDefinition documents and one to
        /// DaxQueryDefinition documents. UNION removes duplicate rows, so a query whose two
        /// measures both match appears once. Deleted queries are not filtered out.
        /// </summary>
        public static string GetQueriesUsingColumnType(string columnType)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug($"Start {nameof(GetQueriesUsingColumnType)}");
            }
            try
            {
                // Doubling quotes keeps the value inside every literal it is placed into below. A
                // null value becomes an empty literal, so only members whose ColumnType text is
                // empty would match.
                columnType = columnType?.Replace("'", "''");
                // Each inner SELECT lists its columns in a different order, but the outer SELECT
                // of every branch names them in one fixed order. UNION pairs columns by position,
                // so that outer order must stay the same in every branch.
                return "SELECT QueryId, InternalName, QueryName, QueryTypeID, ColumnType" +
                        " FROM (SELECT QueryId, QueryName, InternalName, QueryTypeID,xmlData.value('(ColumnType)[1]', 'VARCHAR(8000)') as ColumnType" +
                        " FROM Queries CROSS APPLY QueryXML.nodes('/QueryDefinition/CalculatedMembers/CalculatedMember') as QueryRows(xmlData)) temp" +
                        " WHERE ColumnType = '" + columnType + "'" +
                        " UNION" +
                        " SELECT QueryId, InternalName, QueryName, QueryTypeID, ColumnType" +
                        " FROM (SELECT QueryId, QueryName, QueryTypeID,InternalName, xmlData.value('(ColumnType)[1]', 'VARCHAR(8000)') as ColumnType" +
                        " FROM Queries CROSS APPLY QueryXML.nodes('/QueryDefinition/Measures/DefinitionElement') as QueryRows(xmlData)) temp" +
                        " WHERE ColumnType = '" + columnType + "'" +
                        " UNION" +
                        " SELECT QueryId, InternalName, QueryName, QueryTypeID, ColumnType" +
                        " FROM (SELECT QueryId, QueryName, QueryTypeID,InternalName, xmlData.value('(ColumnType)[1]', 'VARCHAR(8000)') as ColumnType" +
                        " FROM Queries CROSS APPLY QueryXML.nodes('/QueryDefinition/XAxis/Elements/DefinitionElement') as QueryRows(xmlData)) temp" +
                        " WHERE ColumnType = '" + columnType + "'" +
                        " UNION" +
                        " SELECT QueryId, InternalName, QueryName, QueryTypeID, ColumnType" +
                        " FROM (SELECT QueryId, QueryName, QueryTypeID,InternalName, xmlData.value('(ColumnType)[1]', 'VARCHAR(8000)') as ColumnType" +
                        " FROM Queries CROSS APPLY QueryXML.nodes('/QueryDefinition/AlternativeAxes/AlternativeAxis/Axis/Elements/DefinitionElement') as QueryRows(xmlData)) temp" +
                        " WHERE ColumnType = '" + columnType + "'" +
                        "UNION" +
                        " SELECT QueryId, InternalName, QueryName, QueryTypeID, ColumnType" +
                        " FROM (SELECT QueryId, QueryTypeID,QueryName, InternalName, xmlData.value('(ColumnType)[1]', 'VARCHAR(8000)') as ColumnType" +
                        " FROM Queries CROSS APPLY QueryXML.nodes('/DaxQueryDefinition/QueryMembers/DaxDefinitionQueryMemberBase') as QueryRows(xmlData)) temp" +
                        " WHERE ColumnType = '" + columnType + "'";
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug($"End {nameof(GetQueriesUsingColumnType)}");
                }
            }
        }

        /// <summary>
        /// Returns the whole doc type lookup table, ordered by Name rather than by ID.
        /// </summary>
        public static string GetDocTypes()
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug($"Start {nameof(GetDocTypes)}");
            }
            try
            {
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT");
                sql.Append("DocTypeId, ");
                sql.Append("Name, ");
                sql.Append("Description, ");
                sql.Append("Category, ");
                sql.Append("CreatedDate, ");
                sql.Append("UpdatedDate, ");
                sql.Append("UpdatedBy ");
                sql.AppendLine("FROM [DocTypes] ");
                sql.AppendLine("ORDER BY Name");
                return sql.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug($"End {nameof(GetDocTypes)}");
                }
            }
        }

        /// <summary>
        /// Finds queries that refer to a doc type, in two ways. The first five branches compare a
        /// member's DocTypeId element exactly. The last two look for a special member whose Caption
        /// or ColumnName is __DocTypeId__ and whose Expression or Content contains the ID. Those
        /// two branches return NULL as DocTypeId, so a query matched both ways comes back twice,
        /// once with the ID and once with NULL.
        /// </summary>
        public static string GetQueriesUsingDocType(string docTypeId)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug($"Start {nameof(GetQueriesUsingDocType)}");
            }
            try
            {
                // The escaped ID is used both in exact-match literals and inside LIKE patterns. A
                // null ID becomes an empty literal and the pattern '%%', which matches any
                // non-null Expression or Content.
                docTypeId = docTypeId?.Replace("'", "''");
                // In the special-member branches the inner query adds Caption, Expression,
                // ColumnName or Content only for the WHERE filter. The outer SELECT still returns
                // the same five columns as the other branches, so UNION lines them up by position.
                return "SELECT QueryId, InternalName, QueryName, QueryTypeID, DocTypeId" +
                        " FROM (SELECT QueryId, QueryName, QueryTypeID,InternalName, xmlData.value('(DocTypeId)[1]', 'VARCHAR(8000)') as DocTypeId" +
                        " FROM Queries CROSS APPLY QueryXML.nodes('/QueryDefinition/CalculatedMembers/CalculatedMember') as QueryRows(xmlData)) temp" +
                        " WHERE DocTypeId = '" + docTypeId + "'" +
                        " UNION" +
                        " SELECT QueryId, InternalName, QueryName, QueryTypeID, DocTypeId" +
                        " FROM (SELECT QueryId, QueryName, QueryTypeID,InternalName, xmlData.value('(DocTypeId)[1]', 'VARCHAR(8000)') as DocTypeId" +
                        " FROM Queries CROSS APPLY QueryXML.nodes('/QueryDefinition/Measures/DefinitionElement') as QueryRows(xmlData)) temp" +
                        " WHERE DocTypeId = '" + docTypeId + "'" +
                        " UNION" +
                        " SELECT QueryId, InternalName, QueryName, QueryTypeID, DocTypeId" +
                        " FROM (SELECT QueryId, QueryName, QueryTypeID,InternalName, xmlData.value('(DocTypeId)[1]', 'VARCHAR(8000)') as DocTypeId" +
                        " FROM Queries CROSS APPLY QueryXML.nodes('/QueryDefinition/XAxis/Elements/DefinitionElement') as QueryRows(xmlData)) temp" +
                        " WHERE DocTypeId = '" + docTypeId + "'" +
                        " UNION" +
                        " SELECT QueryId, InternalName, QueryName, QueryTypeID, DocTypeId" +
                        " FROM (SELECT QueryId, QueryName, QueryTypeID,InternalName, xmlData.value('(DocTypeId)[1]', 'VARCHAR(8000)') as DocTypeId" +
                        " FROM Queries CROSS APPLY QueryXML.nodes('/QueryDefinition/AlternativeAxes/AlternativeAxis/Axis/Elements/DefinitionElement') as QueryRows(xmlData)) temp" +
                        " WHERE DocTypeId = '" + docTypeId + "'" +
                        "UNION" +
                        " SELECT QueryId, InternalName, QueryName, QueryTypeID, DocTypeId" +
                        " FROM (SELECT QueryId, QueryName, QueryTypeID,InternalName, xmlData.value('(DocTypeId)[1]', 'VARCHAR(8000)') as DocTypeId" +
                        " FROM Queries CROSS APPLY QueryXML.nodes('/DaxQueryDefinition/QueryMembers/DaxDefinitionQueryMemberBase') as QueryRows(xmlData)) temp" +
                        " WHERE DocTypeId = '" + docTypeId + "'" +
                        "UNION" +
                        " SELECT QueryId, InternalName, QueryName, QueryTypeID, DocTypeId" +
                        " FROM (SELECT QueryId, QueryName, QueryTypeID,InternalName, xmlData.value('(Caption)[1]', 'VARCHAR(8000)') as Caption, xmlData.value('(Expression)[1]', 'VARCHAR(8000)') as Expression, NULL as DocTypeId" +
                        " FROM Queries CROSS APPLY QueryXML.nodes('/QueryDefinition/CalculatedMembers/CalculatedMember') as QueryRows(xmlData)) temp" +
                        " WHERE Caption = '__DocTypeId__'" +
                        " AND Expression LIKE '%" + docTypeId + "%'" +
                        "UNION" +
                        " SELECT QueryId, InternalName, QueryName, QueryTypeID, DocTypeId" +
                        " FROM (SELECT QueryId, QueryName, QueryTypeID,InternalName, xmlData.value('(ColumnName)[1]', 'VARCHAR(8000)') as ColumnName, xmlData.value('(Content)[1]', 'VARCHAR(8000)') as Content, NULL as DocTypeId" +
                        " FROM Queries CROSS APPLY QueryXML.nodes('/DaxQueryDefinition/SpecialMembers/DaxDefinitionQueryMemberBase') as QueryRows(xmlData)) temp" +
                        " WHERE ColumnName = '__DocTypeId__'" +
                        " AND Content LIKE '%" + docTypeId + "%'";
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug($"End {nameof(GetQueriesUsingDocType)}");
                }
            }
        }

        /// <summary>
        /// Get all members (calculated members, measures, dimensions, columns, attributes) of a query that use a DocType
        /// </summary>
        public static string GetMembersWithDocTypesForQuery(string queryId)
        {
            // No debug logging is done in this method. Quote doubling keeps the ID inside each
            // WHERE literal.
            queryId = queryId?.Replace("'", "''");
            // Every branch reads DocTypeId, a name and Caption from one XML path. It then joins
            // DocTypes by casting the table's DocTypeId to NVARCHAR(50), because the XML value is
            // text. Members with no DocTypeId element give NULL and are removed by the inner join.
            // The DAX branch puts ColumnName in the UniqueName position. The result column is
            // still called UniqueName, since UNION takes its names from the first SELECT.
            return "SELECT DISTINCT QueryId, temp.DocTypeId, dt.Name AS DocTypeName, dt.Description AS DocTypeDescription, UniqueName, Caption" +
                   " FROM (SELECT QueryId, xmlData.value('(DocTypeId)[1]', 'VARCHAR(8000)') AS DocTypeId, xmlData.value('(UniqueName)[1]', 'VARCHAR(8000)') AS UniqueName, xmlData.value('(Caption)[1]', 'VARCHAR(8000)') AS Caption" +
                   " FROM Queries CROSS APPLY QueryXML.nodes('/QueryDefinition/CalculatedMembers/CalculatedMember') AS QueryRows(xmlData)) temp" +
                   " JOIN DocTypes dt ON CAST(dt.DocTypeId AS NVARCHAR(50)) = temp.DocTypeId" +
                   " WHERE QueryID = '" + queryId + "'" +
                   " UNION" +
                   " SELECT DISTINCT QueryId, temp.DocTypeId, dt.Name AS DocTypeName, dt.Description AS DocTypeDescription, UniqueName, Caption" +
                   " FROM (SELECT QueryId, xmlData.value('(DocTypeId)[1]', 'VARCHAR(8000)') AS DocTypeId, xmlData.value('(UniqueName)[1]', 'VARCHAR(8000)') AS UniqueName, xmlData.value('(Caption)[1]', 'VARCHAR(8000)') AS Caption" +
                   " FROM Queries CROSS APPLY QueryXML.nodes('/QueryDefinition/Measures/DefinitionElement') AS QueryRows(xmlData)) temp" +
                   " JOIN DocTypes dt ON CAST(dt.DocTypeId AS NVARCHAR(50)) = temp.DocTypeId" +
                   " WHERE QueryID = '" + queryId + "'" +
                   " UNION" +
                   " SELECT DISTINCT QueryId, temp.DocTypeId, dt.Name AS DocTypeName, dt.Description AS DocTypeDescription, UniqueName, Caption" +
                   " FROM (SELECT QueryId, xmlData.value('(DocTypeId)[1]', 'VARCHAR(8000)') AS DocTypeId, xmlData.value('(UniqueName)[1]', 'VARCHAR(8000)') AS UniqueName, xmlData.value('(Caption)[1]', 'VARCHAR(8000)') AS Caption" +
                   " FROM Queries CROSS APPLY QueryXML.nodes('/QueryDefinition/XAxis/Elements/DefinitionElement') AS QueryRows(xmlData)) temp" +
                   " JOIN DocTypes dt ON CAST(dt.DocTypeId AS NVARCHAR(50)) = temp.DocTypeId" +
                   " WHERE QueryID = '" + queryId + "'" +
                   " UNION" +
                   " SELECT DISTINCT QueryId, temp.DocTypeId, dt.Name AS DocTypeName, dt.Description AS DocTypeDescription, UniqueName, Caption" +
                   " FROM (SELECT QueryId, xmlData.value('(DocTypeId)[1]', 'VARCHAR(8000)') AS DocTypeId, xmlData.value('(UniqueName)[1]', 'VARCHAR(8000)') AS UniqueName, xmlData.value('(Caption)[1]', 'VARCHAR(8000)') AS Caption" +
                   " FROM Queries CROSS APPLY QueryXML.nodes('/QueryDefinition/AlternativeAxes/AlternativeAxis/Axis/Elements/DefinitionElement') AS QueryRows(xmlData)) temp" +
                   " JOIN DocTypes dt ON CAST(dt.DocTypeId AS NVARCHAR(50)) = temp.DocTypeId" +
                   " WHERE QueryID = '" + queryId + "'" +
                   " UNION" +
                   " SELECT DISTINCT QueryId, temp.DocTypeId, dt.Name AS DocTypeName, dt.Description AS DocTypeDescription, ColumnName, Caption" +
                   " FROM (SELECT QueryId, xmlData.value('(DocTypeId)[1]', 'VARCHAR(8000)') AS DocTypeId, xmlData.value('(ColumnName)[1]', 'VARCHAR(8000)') AS ColumnName, xmlData.value('(Caption)[1]', 'VARCHAR(8000)') AS Caption" +
                   " FROM Queries CROSS APPLY QueryXML.nodes('/DaxQueryDefinition/QueryMembers/DaxDefinitionQueryMemberBase') AS QueryRows(xmlData)) temp" +
                   " JOIN DocTypes dt ON CAST(dt.DocTypeId AS NVARCHAR(50)) = temp.DocTypeId" +
                   " WHERE QueryID = '" + queryId + "'";
        }

        /// <summary>
        /// Get all DocType usages (calculated members, measures, dimensions, columns, attributes) for a member unique name
        /// </summary>
        public static string GetDocTypeUsagesForMemberUniqueName(string memberUniqueName)
        {
            // Searches across all queries, not one, for members whose name equals the given value,
            // and returns the doc type attached to each. Quote doubling keeps the value inside
            // each literal.
            memberUniqueName = memberUniqueName?.Replace("'", "''");
            // The branches follow the same path-by-path join pattern as
            // GetMembersWithDocTypesForQuery. The DAX branch compares ColumnName instead of
            // UniqueName, and its rows still appear under the UniqueName column. A member that has
            // a name but no matching DocTypes row is left out.
            return "SELECT DISTINCT UniqueName, Caption, temp.DocTypeId, dt.Name AS DocTypeName, QueryId" +
                   " FROM (SELECT QueryId, xmlData.value('(DocTypeId)[1]', 'VARCHAR(8000)') AS DocTypeId, xmlData.value('(UniqueName)[1]', 'VARCHAR(8000)') AS UniqueName, xmlData.value('(Caption)[1]', 'VARCHAR(8000)') AS Caption" +
                   " FROM Queries CROSS APPLY QueryXML.nodes('/QueryDefinition/CalculatedMembers/CalculatedMember') AS QueryRows(xmlData)) temp" +
                   " JOIN DocTypes dt ON CAST(dt.DocTypeId AS NVARCHAR(50)) = temp.DocTypeId" +
                   " WHERE UniqueName = '" + memberUniqueName + "'" +
                   " UNION" +
                   " SELECT DISTINCT UniqueName, Caption, temp.DocTypeId, dt.Name AS DocTypeName, QueryId" +
                   " FROM (SELECT QueryId, xmlData.value('(DocTypeId)[1]', 'VARCHAR(8000)') AS DocTypeId, xmlData.value('(UniqueName)[1]', 'VARCHAR(8000)') AS UniqueName, xmlData.value('(Caption)[1]', 'VARCHAR(8000)') AS Caption" +
                   " FROM Queries CROSS APPLY QueryXML.nodes('/QueryDefinition/Measures/DefinitionElement') AS QueryRows(xmlData)) temp" +
                   " JOIN DocTypes dt ON CAST(dt.DocTypeId AS NVARCHAR(50)) = temp.DocTypeId" +
                   " WHERE UniqueName = '" + memberUniqueName + "'" +
                   " UNION" +
                   " SELECT DISTINCT UniqueName, Caption, temp.DocTypeId, dt.Name AS DocTypeName, QueryId" +
                   " FROM (SELECT QueryId, xmlData.value('(DocTypeId)[1]', 'VARCHAR(8000)') AS DocTypeId, xmlData.value('(UniqueName)[1]', 'VARCHAR(8000)') AS UniqueName, xmlData.value('(Caption)[1]', 'VARCHAR(8000)') AS Caption" +
                   " FROM Queries CROSS APPLY QueryXML.nodes('/QueryDefinition/XAxis/Elements/DefinitionElement') AS QueryRows(xmlData)) temp" +
                   " JOIN DocTypes dt ON CAST(dt.DocTypeId AS NVARCHAR(50)) = temp.DocTypeId" +
                   " WHERE UniqueName = '" + memberUniqueName + "'" +
                   " UNION" +
                   " SELECT DISTINCT UniqueName, Caption, temp.DocTypeId, dt.Name AS DocTypeName, QueryId" +
                   " FROM (SELECT QueryId, xmlData.value('(DocTypeId)[1]', 'VARCHAR(8000)') AS DocTypeId, xmlData.value('(UniqueName)[1]', 'VARCHAR(8000)') AS UniqueName, xmlData.value('(Caption)[1]', 'VARCHAR(8000)') AS Caption" +
                   " FROM Queries CROSS APPLY QueryXML.nodes('/QueryDefinition/AlternativeAxes/AlternativeAxis/Axis/Elements/DefinitionElement') AS QueryRows(xmlData)) temp" +
                   " JOIN DocTypes dt ON CAST(dt.DocTypeId AS NVARCHAR(50)) = temp.DocTypeId" +
                   " WHERE UniqueName = '" + memberUniqueName + "'" +
                   " UNION" +
                   " SELECT DISTINCT ColumnName, Caption, temp.DocTypeId, dt.Name AS DocTypeName, QueryId" +
                   " FROM (SELECT QueryId, xmlData.value('(DocTypeId)[1]', 'VARCHAR(8000)') AS DocTypeId, xmlData.value('(ColumnName)[1]', 'VARCHAR(8000)') AS ColumnName, xmlData.value('(Caption)[1]', 'VARCHAR(8000)') AS Caption" +
                   " FROM Queries CROSS APPLY QueryXML.nodes('/DaxQueryDefinition/QueryMembers/DaxDefinitionQueryMemberBase') AS QueryRows(xmlData)) temp" +
                   " JOIN DocTypes dt ON CAST(dt.DocTypeId AS NVARCHAR(50)) = temp.DocTypeId" +
                   " WHERE ColumnName = '" + memberUniqueName + "'";
        }

        /// <summary>
        /// Returns every input definition, including its XML body, ordered by InputId.
        /// </summary>
        public static string GetInputDefinitions()
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug($"Start {nameof(GetInputDefinitions)}");
            }
            try
            {
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT");
                sql.Append("InputGuid, ");
                sql.Append("InputId, ");
                sql.Append("InputDescription, ");
                sql.Append("InputXML, ");
                sql.Append("CreatedDate, ");
                sql.Append("UpdatedDate, ");
                sql.Append("UpdatedBy ");
                sql.AppendLine("FROM [InputDefinitions]");
                sql.AppendLine("ORDER BY InputId");
                return sql.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug($"End {nameof(GetInputDefinitions)}");
                }
            }
        }

    }
}
