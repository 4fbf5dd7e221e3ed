/*
 * Builds T-SQL batches as strings for saving report-definition entities and for keeping revision
 * history of queries and template groups; nothing here runs SQL, every method only returns text
 * for the caller to execute. Each Save method wraps the matching Insert and Update builder in an
 * IF NOT EXISTS / ELSE IF guard, so one batch either creates the row or updates it, depending on
 * what the database holds when it runs. The history methods copy a live row into its History
 * table, restore it or copy it out again by id and revision date, list revisions, and prune old
 * ones. Pruning takes two steps: a candidates query whose Id and RevisionDate rows can be gathered
 * into the pairs the matching delete builder accepts. Ids, names and user names go into literals
 * through EscapeSqlLiteral, and revision dates are written with the invariant culture and seven
 * fractional digits wherever a revision is looked up.
 */
using System;
using System.Text;
using Microsoft.Extensions.Logging;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.Containers;
using LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.Menu;
using LannoRio.Pellalix.Engine.ReportDefinition.Image;
using System.Collections.Generic;
using System.Globalization;


namespace LannoRio.Pellalix.Engine.Providers.Database
{
    public static partial class SQLStatements
    {
        /// <summary>
        /// Returns one batch that inserts the query when no row has its ID and otherwise updates
        /// it. The update is skipped when the existing row has SystemElementNoOverride = 1, and it
        /// is never emitted when the query has NoLocalUpdate set. The branch is chosen when the
        /// batch runs, not here, so the text stays valid even if the row appears or disappears
        /// between building and executing it.
        /// </summary>
        public static string SaveQuery(CommonQueryDefinition query, string oldTimeStamp, bool ignoreTimeStamp, string folderId, bool isSystemElement, string userName)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start SaveQuery");
            }
            // The banner begins with two dashes, so SQL reads it as a line comment; it stays
            // harmless only because a line break follows it before any statement.
            StringBuilder SQLStatement = new StringBuilder
            (
                "------------------------ Query ---------------------------"
            );
            // Without this line break the IF below would land on the banner's line and be
            // commented out, leaving the BEGIN/END block to run on its own.
            SQLStatement.AppendLine();
            //if not exists
            SQLStatement.AppendLine($"IF NOT EXISTS (SELECT 1 FROM Queries WHERE QueryID = '{EscapeSqlLiteral(query.ID)}')");
            SQLStatement.AppendLine("BEGIN");
            // The Insert builder's text is embedded whole inside BEGIN/END, so it must form a
            // statement block that is valid within an IF branch.
            SQLStatement.AppendLine(InsertQuery(query, folderId, isSystemElement, false));
            SQLStatement.AppendLine("END");
            // When NoLocalUpdate is true, no ELSE branch is written, so a query that already
            // exists is left exactly as stored and the batch only ever inserts.
            if (!query.NoLocalUpdate)
            {
                //else if not exists and SystemElementNoOverride
                SQLStatement.AppendLine($"ELSE IF NOT EXISTS (SELECT 1 FROM Queries WHERE QueryID = '{EscapeSqlLiteral(query.ID)}' AND SystemElementNoOverride = 1)");
                SQLStatement.AppendLine("BEGIN");
                // oldTimeStamp and ignoreTimeStamp are handed to the Update builder unchanged;
                // this method only decides whether that update text is included.
                SQLStatement.AppendLine(UpdateQuery(query, oldTimeStamp, ignoreTimeStamp, userName, folderId, isSystemElement, false));
                SQLStatement.AppendLine("END");
            }
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("End SaveQuery");
            }
            // The returned string holds the banner, the guarded insert and, when allowed, the
            // guarded update, each ending with a line break.
            return SQLStatement.ToString();
        }

        /// <summary>
        /// Uses the same guard pattern as SaveQuery against the Reports table, keyed by ReportID.
        /// The new row's folder and system flag come from folderId and isSystemElement, while
        /// userName reaches only the update.
        /// </summary>
        public static string SaveReport(Report report, string oldTimeStamp, bool ignoreTimeStamp, string folderId, bool isSystemElement, string userName)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start SaveReport");
            }
            StringBuilder SQLStatement = new StringBuilder
            (
                "------------------------ Report ---------------------------"
            );
            SQLStatement.AppendLine();
            //if not exists
            SQLStatement.AppendLine($"IF NOT EXISTS (SELECT 1 FROM Reports WHERE ReportID = '{EscapeSqlLiteral(report.ID)}')");
            SQLStatement.AppendLine("BEGIN");
            SQLStatement.AppendLine(InsertReport(report, folderId, isSystemElement, false));
            SQLStatement.AppendLine("END");
            // As with queries, a report marked NoLocalUpdate can be created by this batch but is
            // never changed by it once it exists.
            if (!report.NoLocalUpdate)
            {
                //else if not exists and SystemElementNoOverride
                SQLStatement.AppendLine($"ELSE IF NOT EXISTS (SELECT 1 FROM Reports WHERE ReportID = '{EscapeSqlLiteral(report.ID)}' AND SystemElementNoOverride = 1)");
                SQLStatement.AppendLine("BEGIN");
                SQLStatement.AppendLine(UpdateReport(report, oldTimeStamp, ignoreTimeStamp, userName, folderId, isSystemElement, false));
                SQLStatement.AppendLine("END");
            }
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("End SaveReport");
            }
            return SQLStatement.ToString();
        }

        /// <summary>
        /// Uses the same insert-or-guarded-update pattern for TileTemplates, keyed by
        /// TileTemplateID.
        /// </summary>
        public static string SaveTileTemplate(TileTemplate tileTemplate, string oldTimeStamp, bool ignoreTimeStamp, string folderId, bool isSystemElement, string userName)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start SaveTileTemplate");
            }
            StringBuilder SQLStatement = new StringBuilder
            (
                "------------------------ TileTemplate ---------------------------"
            );
            SQLStatement.AppendLine();
            //if not exists
            SQLStatement.AppendLine($"IF NOT EXISTS (SELECT 1 FROM TileTemplates WHERE TileTemplateID = '{EscapeSqlLiteral(tileTemplate.ID)}')");
            SQLStatement.AppendLine("BEGIN");
            // Unlike queries and reports, the tile template insert also receives userName, so the
            // creating user can be written at insert time as well as on update.
            SQLStatement.AppendLine(InsertTileTemplate(tileTemplate, userName, folderId, isSystemElement, false));
            SQLStatement.AppendLine("END");
            if (!tileTemplate.NoLocalUpdate)
            {
                //else if not exists and SystemElementNoOverride
                SQLStatement.AppendLine($"ELSE IF NOT EXISTS (SELECT 1 FROM TileTemplates WHERE TileTemplateID = '{EscapeSqlLiteral(tileTemplate.ID)}' AND SystemElementNoOverride = 1)");
                SQLStatement.AppendLine("BEGIN");
                SQLStatement.AppendLine(UpdateTileTemplate(tileTemplate, oldTimeStamp, ignoreTimeStamp, userName, folderId, isSystemElement, false));
                SQLStatement.AppendLine("END");
            }
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("End SaveTileTemplate");
            }
            return SQLStatement.ToString();
        }

        /// <summary>
        /// Uses the same insert-or-guarded-update pattern for ReportContainers, keyed by
        /// ReportContainerID; userName goes only to the update builder.
        /// </summary>
        public static string SaveReportContainer(ReportContainer reportContainer, string oldTimeStamp, bool ignoreTimeStamp, string folderId, bool isSystemElement, string userName)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start SaveReportContainer");
            }
            StringBuilder SQLStatement = new StringBuilder
            (
                "------------------------ ReportContainer ---------------------------"
            );
            SQLStatement.AppendLine();
            //if not exists
            SQLStatement.AppendLine($"IF NOT EXISTS (SELECT 1 FROM ReportContainers WHERE ReportContainerID = '{EscapeSqlLiteral(reportContainer.ID)}')");
            SQLStatement.AppendLine("BEGIN");
            SQLStatement.AppendLine(InsertReportContainer(reportContainer, folderId, isSystemElement, false));
            SQLStatement.AppendLine("END");
            if (!reportContainer.NoLocalUpdate)
            {
                //else if not exists and SystemElementNoOverride
                SQLStatement.AppendLine($"ELSE IF NOT EXISTS (SELECT 1 FROM ReportContainers WHERE ReportContainerID = '{EscapeSqlLiteral(reportContainer.ID)}' AND SystemElementNoOverride = 1)");
                SQLStatement.AppendLine("BEGIN");
                SQLStatement.AppendLine(UpdateReportContainer(reportContainer, oldTimeStamp, ignoreTimeStamp, userName, folderId, isSystemElement, false));
                SQLStatement.AppendLine("END");
            }
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("End SaveReportContainer");
            }
            return SQLStatement.ToString();
        }

        /// <summary>
        /// Uses the same pattern for the Filters table. No userName is passed, so neither the
        /// insert nor the update builder receives a user from this method.
        /// </summary>
        public static string SaveFilter(Filter filter, string oldTimeStamp, bool ignoreTimeStamp, string folderId, bool isSystemElement)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start SaveFilter");
            }
            StringBuilder SQLStatement = new StringBuilder
            (
                "------------------------ Filter ---------------------------"
            );
            SQLStatement.AppendLine();
            //if not exists
            SQLStatement.AppendLine($"IF NOT EXISTS (SELECT 1 FROM Filters WHERE FilterID = '{EscapeSqlLiteral(filter.ID)}')");
            SQLStatement.AppendLine("BEGIN");
            SQLStatement.AppendLine(InsertFilter(filter, folderId, isSystemElement, false));
            SQLStatement.AppendLine("END");
            if (!filter.NoLocalUpdate)
            {
                //else if not exists and SystemElementNoOverride
                SQLStatement.AppendLine($"ELSE IF NOT EXISTS (SELECT 1 FROM Filters WHERE FilterID = '{EscapeSqlLiteral(filter.ID)}' AND SystemElementNoOverride = 1)");
                SQLStatement.AppendLine("BEGIN");
                SQLStatement.AppendLine(UpdateFilter(filter, oldTimeStamp, ignoreTimeStamp, folderId, isSystemElement, false));
                SQLStatement.AppendLine("END");
            }
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("End SaveFilter");
            }
            return SQLStatement.ToString();
        }

        /// <summary>
        /// Writes to the same Filters table as SaveFilter, keyed by FilterID. An ID already used by
        /// a plain filter therefore skips the insert here and falls through to the context-filter
        /// update.
        /// </summary>
        public static string SaveContextFilter(ContextFilter contextFilter, string oldTimeStamp, bool ignoreTimeStamp, string folderId, bool isSystemElement)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start SaveContextFilter");
            }
            StringBuilder SQLStatement = new StringBuilder
            (
                "------------------------ ContextFilter ---------------------------"
            );
            SQLStatement.AppendLine();
            //if not exists
            SQLStatement.AppendLine($"IF NOT EXISTS (SELECT 1 FROM Filters WHERE FilterID = '{EscapeSqlLiteral(contextFilter.ID)}')");
            SQLStatement.AppendLine("BEGIN");
            SQLStatement.AppendLine(InsertContextFilter(contextFilter, folderId, isSystemElement, false));
            SQLStatement.AppendLine("END");
            if (!contextFilter.NoLocalUpdate)
            {
                //else if not exists and SystemElementNoOverride
                SQLStatement.AppendLine($"ELSE IF NOT EXISTS (SELECT 1 FROM Filters WHERE FilterID = '{EscapeSqlLiteral(contextFilter.ID)}' AND SystemElementNoOverride = 1)");
                SQLStatement.AppendLine("BEGIN");
                SQLStatement.AppendLine(UpdateContextFilter(contextFilter, oldTimeStamp, ignoreTimeStamp, folderId, isSystemElement, false));
                SQLStatement.AppendLine("END");
            }
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("End SaveContextFilter");
            }
            return SQLStatement.ToString();
        }

        /// <summary>
        /// Uses the same insert-or-guarded-update pattern for MenuGroups, keyed by MenuGroupID,
        /// with no user name passed to either builder.
        /// </summary>
        public static string SaveMenuGroup(MenuGroup menuGroup, string oldTimeStamp, bool ignoreTimeStamp, string folderId, bool isSystemElement)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start SaveMenuGroup");
            }
            StringBuilder SQLStatement = new StringBuilder
            (
                "------------------------ MenuGroup ---------------------------"
            );
            SQLStatement.AppendLine();
            //if not exists
            SQLStatement.AppendLine($"IF NOT EXISTS (SELECT 1 FROM MenuGroups WHERE MenuGroupID = '{EscapeSqlLiteral(menuGroup.ID)}')");
            SQLStatement.AppendLine("BEGIN");
            SQLStatement.AppendLine(InsertMenuGroup(menuGroup, folderId, isSystemElement, false));
            SQLStatement.AppendLine("END");
            if (!menuGroup.NoLocalUpdate)
            {
                //else if not exists and SystemElementNoOverride
                SQLStatement.AppendLine($"ELSE IF NOT EXISTS (SELECT 1 FROM MenuGroups WHERE MenuGroupID = '{EscapeSqlLiteral(menuGroup.ID)}' AND SystemElementNoOverride = 1)");
                SQLStatement.AppendLine("BEGIN");
                SQLStatement.AppendLine(UpdateMenuGroup(menuGroup, oldTimeStamp, ignoreTimeStamp, folderId, isSystemElement, false));
                SQLStatement.AppendLine("END");
            }
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("End SaveMenuGroup");
            }
            return SQLStatement.ToString();
        }

        /// <summary>
        /// Uses the same pattern for the Images table, whose key column is written ImageId; the
        /// literal is the image's ID.
        /// </summary>
        public static string SaveImage(Image image, string oldTimeStamp, bool ignoreTimeStamp, string folderId, bool isSystemElement)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start SaveImage");
            }
            StringBuilder SQLStatement = new StringBuilder
            (
                "------------------------ Image ---------------------------"
            );
            SQLStatement.AppendLine();
            //if not exists
            SQLStatement.AppendLine($"IF NOT EXISTS (SELECT 1 FROM Images WHERE ImageId = '{EscapeSqlLiteral(image.ID)}')");
            SQLStatement.AppendLine("BEGIN");
            SQLStatement.AppendLine(InsertImage(image, folderId, isSystemElement, false));
            SQLStatement.AppendLine("END");
            if (!image.NoLocalUpdate)
            {
                //else if not exists and SystemElementNoOverride
                SQLStatement.AppendLine($"ELSE IF NOT EXISTS (SELECT 1 FROM Images WHERE ImageId = '{EscapeSqlLiteral(image.ID)}' AND SystemElementNoOverride = 1)");
                SQLStatement.AppendLine("BEGIN");
                SQLStatement.AppendLine(UpdateImage(image, oldTimeStamp, ignoreTimeStamp, folderId, isSystemElement, false));
                SQLStatement.AppendLine("END");
            }
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("End SaveImage");
            }
            return SQLStatement.ToString();
        }

        /// <summary>
        /// Uses the same pattern for HtmlTemplates. No folderId is involved, and userName reaches
        /// only the insert builder, not the update.
        /// </summary>
        public static string SaveHtmlTemplate(HtmlTemplate htmlTemplate, string oldTimeStamp, bool ignoreTimeStamp, bool isSystemElement, string userName)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start SaveImage");
            }
            StringBuilder SQLStatement = new StringBuilder
            (
                "------------------------ HtmlTemplate ---------------------------"
            );
            SQLStatement.AppendLine();
            //if not exists
            SQLStatement.AppendLine($"IF NOT EXISTS (SELECT 1 FROM HtmlTemplates WHERE HtmlTemplateId = '{EscapeSqlLiteral(htmlTemplate.ID)}')");
            SQLStatement.AppendLine("BEGIN");
            SQLStatement.AppendLine(InsertHtmlTemplate(htmlTemplate, userName, isSystemElement, false));
            SQLStatement.AppendLine("END");
            // An HTML template marked NoLocalUpdate is only ever inserted by this batch, never
            // overwritten.
            if (!htmlTemplate.NoLocalUpdate)
            {
                //else if not exists and SystemElementNoOverride
                SQLStatement.AppendLine($"ELSE IF NOT EXISTS (SELECT 1 FROM HtmlTemplates WHERE HtmlTemplateId = '{EscapeSqlLiteral(htmlTemplate.ID)}' AND SystemElementNoOverride = 1)");
                SQLStatement.AppendLine("BEGIN");
                SQLStatement.AppendLine(UpdateHtmlTemplate(htmlTemplate, oldTimeStamp, ignoreTimeStamp, isSystemElement, false));
                SQLStatement.AppendLine("END");
            }
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("End SaveImage");
            }
            return SQLStatement.ToString();
        }

        /// <summary>
        /// Skins are keyed by SkinID rather than ID. No oldTimeStamp or ignoreTimeStamp parameters
        /// exist here, so the update builder receives only the skin, the user and the system flag.
        /// </summary>
        public static string SaveSkin(General.Skin skin, bool isSystemElement, string userName)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start SaveImage");
            }
            StringBuilder SQLStatement = new StringBuilder
            (
                "------------------------ Skin ---------------------------"
            );
            SQLStatement.AppendLine();
            //if not exists
            SQLStatement.AppendLine($"IF NOT EXISTS (SELECT 1 FROM Skins WHERE SkinID = '{EscapeSqlLiteral(skin.SkinID)}')");
            SQLStatement.AppendLine("BEGIN");
            SQLStatement.AppendLine(InsertSkin(skin, userName, isSystemElement, false));
            SQLStatement.AppendLine("END");
            if (!skin.NoLocalUpdate)
            {
                //else if not exists and SystemElementNoOverride
                SQLStatement.AppendLine($"ELSE IF NOT EXISTS (SELECT 1 FROM Skins WHERE SkinID = '{EscapeSqlLiteral(skin.SkinID)}' AND SystemElementNoOverride = 1)");
                SQLStatement.AppendLine("BEGIN");
                SQLStatement.AppendLine(UpdateSkin(skin, userName, isSystemElement, false));
                SQLStatement.AppendLine("END");
            }
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("End SaveImage");
            }
            return SQLStatement.ToString();
        }

        /// <summary>
        /// Returns an INSERT ... SELECT that snapshots the current Queries row into QueriesHistory,
        /// stamping it with the database's UTC time, the given user and the publish flag. If no
        /// query has this ID, the statement inserts zero rows and raises no error.
        /// </summary>
        public static string CopyQueryToHistory(string queryId, bool isPublishRevision, string userName)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start CopyQueryToHistory");
            }
            try
            {
                // The column lists are positional: the three revision columns are filled from
                // literals and GETUTCDATE(), and the remaining twelve are copied one to one from
                // Queries. Adding a column requires editing both lists in the same position.
                var result =
                    $"INSERT INTO QueriesHistory (RevisionDate, RevisionBy, IsPublishRevision, QueryID, QueryName, QueryDescription, QueryTypeID, QueryXML, FolderID, InternalName, CreatedDate, CustomerID, UpdatedBy, UpdatedDate, DeletedDate){Environment.NewLine}" +
                    $"SELECT GETUTCDATE(), '{EscapeSqlLiteral(userName)}', {(isPublishRevision ? 1 : 0)}, QueryID, QueryName, QueryDescription, QueryTypeID, QueryXML, FolderID, InternalName, CreatedDate, CustomerID, UpdatedBy, UpdatedDate, DeletedDate{Environment.NewLine}" +
                    $"FROM Queries{Environment.NewLine}"
                    + $"WHERE QueryID = '{EscapeSqlLiteral(queryId)}'";
                return result;
            }
            catch (Exception)
            {
                // The bare throw rethrows with the original stack trace; only string building
                // happens inside the try.
                throw;
            }
            finally
            {
                // The finally block runs after the return value is computed, so the End message is
                // logged both on return and on a rethrown exception.
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End CopyQueryToHistory");
                }
            }
        }

        /// <summary>
        /// Returns a MERGE that overwrites the live Queries row with the history row matching both
        /// the id and the exact revision date. There is no WHEN NOT MATCHED branch, so if the live
        /// row no longer exists, nothing is inserted.
        /// </summary>
        internal static string RestoreQueryFromHistory(string id, DateTime revisionDate)
        {
            // Seven fractional digits keep the full DateTime tick precision, so the literal can
            // equal the stored RevisionDate exactly instead of matching by rounding. The invariant
            // culture keeps the separators independent of the server's locale.
            string d = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fffffff}", revisionDate);

            // The id and date filters sit in the ON clause, so only one history revision can
            // match. All columns except QueryID are copied back, including DeletedDate, which
            // means restoring a revision whose DeletedDate was set writes that value back as well.
            return $"MERGE INTO Queries Q\r\n" +
                      "                      USING QueriesHistory QH\r\n" +
                        $"                        ON Q.QueryId = QH.QueryID AND QH.QueryId = '{EscapeSqlLiteral(id)}' AND QH.RevisionDate = '{d}'\r\n" +
                      "                      WHEN MATCHED THEN\r\n" +
                        "                        UPDATE\r\n" +
                         "                         SET QueryName = QH.QueryName, QueryDescription = QH.QueryDescription, QueryTypeID = QH.QueryTypeID, " +
                         "QueryXML = QH.QueryXML, FolderID = QH.FolderID, InternalName = QH.InternalName, CreatedDate = QH.CreatedDate, " +
                         "CustomerID = QH.CustomerID, UpdatedBy = QH.UpdatedBy, UpdatedDate = QH.UpdatedDate, DeletedDate = QH.DeletedDate;";
        }

        /// <summary>
        /// Returns an INSERT ... SELECT that creates a new query from one stored revision under
        /// newId and newName. Description, type, folder and customer come from the history row,
        /// while the XML is replaced by the supplied details.
        /// </summary>
        internal static string RestoreQueryCopyFromHistory(string id, DateTime revisionDate, string details, string newId, string newName, DateTime now, string userName)
        {
            string d = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fffffff}", revisionDate);
            // The creation time uses millisecond precision, unlike the seven-digit revision date
            // used to look up the source row.
            string n = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff}", now);
            // details is cleaned by RemoveHarmfulSQLCharacters rather than EscapeSqlLiteral before
            // being placed between quotes as the QueryXML value.
            details = RemoveHarmfulSQLCharacters(details);
            // newName fills both QueryName and InternalName. CreatedDate and UpdatedDate both get
            // the same now value, UpdatedBy gets userName, and DeletedDate is NULL, so the copy
            // starts as a live query.
            return $"INSERT INTO Queries (QueryID, QueryName, QueryDescription, QueryTypeID, QueryXML, FolderID, InternalName, CreatedDate, CustomerID, UpdatedBy, UpdatedDate, DeletedDate){Environment.NewLine}" +
            $"SELECT '{EscapeSqlLiteral(newId)}', '{EscapeSqlLiteral(newName)}', QueryDescription, QueryTypeID, '{details}', FolderID, '{EscapeSqlLiteral(newName)}', '{n}', CustomerID, '{EscapeSqlLiteral(userName)}', '{n}', NULL{Environment.NewLine}" +
            $"FROM QueriesHistory{Environment.NewLine}" +
            $"WHERE QueryID = '{EscapeSqlLiteral(id)}' AND RevisionDate = '{d}'";
        }

        /// <summary>
        /// Returns a SELECT of every history column for one query. There is no ORDER BY, so the
        /// database may return revisions in any order and callers must sort them by RevisionDate if
        /// order matters.
        /// </summary>
        public static string GetQueryHistory(string queryId)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start GetQueryHistory");
            }
            try
            {
                return $"SELECT * FROM QueriesHistory WHERE QueryID = '{EscapeSqlLiteral(queryId)}'";
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End GetQueryHistory");
                }
            }
        }

        /// <summary>
        /// Selects the history rows that may be pruned: everything outside the keep set. The keep
        /// set holds all revisions newer than days days before now (UTC), plus the earliest
        /// revision per query for each calendar day. Example: with days = 30, a revision
        /// made 40 days ago survives only if it is that query's first in its group.
        /// </summary>
        internal static string GetCleanupQueryHistoryCandidates(int days)
        {
            // The UNION removes duplicate pairs, so a revision that is both recent and first of
            // its day appears once among the keepers. With days = 0 the first branch keeps only
            // revisions dated after the current UTC time, leaving nearly all retention to the
            // first-per-day branch. The outer query compares rows by concatenating id and date as
            // text and returns those absent from the keepers.
            return $"\r\n" +
            $"            WITH Keepers AS\r\n" +
            $"            (\r\n" +
            $"                -- Keep all from last 'days' days:\r\n" +
            $"\t\t\t\tSELECT QueryId, RevisionDate\r\n" +
            $"\t\t\t\tFROM QueriesHistory\r\n" +
            $"\t\t\t\tWHERE RevisionDate > DATEADD(day, -{days}, GETUTCDATE())\r\n" +
            $"\r\n" +
            $"\t\t\t\tUNION \r\n" +
            $"\r\n" +
            $"                -- Plus one from each day (first one): \r\n" +
            $"\t\t\t\tSELECT QueryId, RevisionDate\r\n" +
            $"\t\t\t\tFROM QueriesHistory\r\n" +
            $"\t\t\t\tWHERE RevisionDate IN\r\n" +
            $"\t\t\t\t(\r\n" +
            $"\t\t\t\t\tSELECT MIN(RevisionDate)\r\n" +
            $"\t\t\t\t\tFROM QueriesHistory\r\n" +
            $"\t\t\t\t\tGROUP BY CAST(RevisionDate AS date), QueryID\r\n" +
            $"\t\t\t\t)\r\n" +
            $"\r\n" +
            $"             )\r\n" +
            $"\r\n" +
            $"             SELECT QueryId AS Id, RevisionDate FROM QueriesHistory \r\n" +
            $"             WHERE CONCAT(QueryId, RevisionDate) NOT IN(SELECT CONCAT(QueryId, RevisionDate) FROM Keepers)";

        }

        /// <summary>
        /// Builds a single DELETE whose WHERE clause ORs together one exact id-and-revision-date
        /// match per candidate. Example with two pairs: the output is the DELETE line, then
        /// (QueryId = 'a' AND RevisionDate = '…') OR (QueryId = 'b' AND RevisionDate = '…').
        /// </summary>
        internal static string GetCleanupQueryHistoryDelete(List<Tuple<string, DateTime>> candidates)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("DELETE FROM QueriesHistory WHERE ");
            // i counts the pairs already written, so it can spot the final pair, which must not be
            // followed by OR.
            int i = 0;
            foreach (Tuple<string, DateTime> d in candidates)
            {
                // The comparison uses the list's Count, so this works only with a List whose size
                // does not change during the loop.
                if (i == candidates.Count - 1)
                {
                    // last one:
                    sb.Append($"(QueryId = '{EscapeSqlLiteral(d.Item1)}' AND RevisionDate = '{string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fffffff}", d.Item2)}')");
                }
                else
                {
                    // Every pair except the last is written with a trailing OR joining it to the
                    // next condition. Duplicate pairs simply repeat a condition and change nothing
                    // about which rows are deleted.
                    sb.Append($"(QueryId = '{EscapeSqlLiteral(d.Item1)}' AND RevisionDate = '{string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fffffff}", d.Item2)}') OR ");
                }
                i++;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Works like CopyQueryToHistory for TemplateGroups: it snapshots the live row into
        /// TemplateGroupsHistory with a UTC revision time, the user and the publish flag, and
        /// inserts nothing when no row has the id.
        /// </summary>
        public static string CopyTemplateGroupToHistory(string templateGroupId, bool isPublishRevision, string userName)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start CopyTemplateGroupToHistory");
            }
            try
            {
                // TemplateGroups has no type column, so this list has eleven copied columns after
                // the three revision columns; the INSERT and SELECT lists must stay aligned.
                var result =
                    $"INSERT INTO TemplateGroupsHistory (RevisionDate, RevisionBy, IsPublishRevision, TemplateGroupID, TemplateGroupName, TemplateGroupDescription, TemplateGroupXML, FolderID, InternalName, CreatedDate, CustomerID, UpdatedBy, UpdatedDate, DeletedDate){Environment.NewLine}" +
                    $"SELECT GETUTCDATE(), '{EscapeSqlLiteral(userName)}', {(isPublishRevision ? 1 : 0)}, TemplateGroupID, TemplateGroupName, TemplateGroupDescription, TemplateGroupXML, FolderID, InternalName, CreatedDate, CustomerID, UpdatedBy, UpdatedDate, DeletedDate{Environment.NewLine}" +
                    $"FROM TemplateGroups{Environment.NewLine}"
                    + $"WHERE TemplateGroupID = '{EscapeSqlLiteral(templateGroupId)}'";
                return result;
            }
            catch (Exception)
            {
                // Rethrows unchanged; the finally block below still logs the End message.
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End CopyTemplateGroupToHistory");
                }
            }
        }

        /// <summary>
        /// Returns a MERGE that writes one template group revision, chosen by id and exact revision
        /// date, back over the live row. No row is created when the live template group is missing.
        /// </summary>
        internal static string RestoreTemplateGroupFromHistory(string id, DateTime revisionDate)
        {
            // The seven-digit invariant format matches the one used by the delete builder, so a
            // revision date is written the same way wherever it is looked up.
            string d = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fffffff}", revisionDate);

            return $"MERGE INTO TemplateGroups Q\r\n" +
                      "                      USING TemplateGroupsHistory QH\r\n" +
                        $"                        ON Q.TemplateGroupId = QH.TemplateGroupID AND QH.TemplateGroupId = '{EscapeSqlLiteral(id)}' AND QH.RevisionDate = '{d}'\r\n" +
                      "                      WHEN MATCHED THEN\r\n" +
                        "                        UPDATE\r\n" +
                         "                         SET TemplateGroupName = QH.TemplateGroupName, TemplateGroupDescription = QH.TemplateGroupDescription, " +
                         "TemplateGroupXML = QH.TemplateGroupXML, FolderID = QH.FolderID, InternalName = QH.InternalName, CreatedDate = QH.CreatedDate, " +
                         "CustomerID = QH.CustomerID, UpdatedBy = QH.UpdatedBy, UpdatedDate = QH.UpdatedDate, DeletedDate = QH.DeletedDate;";
        }

        /// <summary>
        /// Creates a new template group from one history revision under newId and newName, using
        /// the supplied details as the XML. Description, folder and customer are copied from the
        /// revision.
        /// </summary>
        internal static string RestoreTemplateGroupCopyFromHistory(string id, DateTime revisionDate, string details, string newId, string newName, DateTime now, string userName)
        {
            string d = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fffffff}", revisionDate);
            string n = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff}", now);
            // As in the query copy, details goes through RemoveHarmfulSQLCharacters and not
            // EscapeSqlLiteral before being quoted.
            details = RemoveHarmfulSQLCharacters(details);
            // newName is used for both TemplateGroupName and InternalName. Creation and update
            // times are both now at millisecond precision, and DeletedDate is NULL.
            return $"INSERT INTO TemplateGroups (TemplateGroupID, TemplateGroupName, TemplateGroupDescription, TemplateGroupXML, FolderID, InternalName, CreatedDate, CustomerID, UpdatedBy, UpdatedDate, DeletedDate){Environment.NewLine}" +
            $"SELECT '{EscapeSqlLiteral(newId)}', '{EscapeSqlLiteral(newName)}', TemplateGroupDescription, '{details}', FolderID, '{EscapeSqlLiteral(newName)}', '{n}', CustomerID, '{EscapeSqlLiteral(userName)}', '{n}', NULL{Environment.NewLine}" +
            $"FROM TemplateGroupsHistory{Environment.NewLine}" +
            $"WHERE TemplateGroupID = '{EscapeSqlLiteral(id)}' AND RevisionDate = '{d}'";
        }

        /// <summary>
        /// Returns every history row for one template group, unordered.
        /// </summary>
        public static string GetTemplateGroupHistory(string templateGroupId)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start GetTemplateGroupHistory");
            }
            try
            {
                return $"SELECT * FROM TemplateGroupsHistory WHERE TemplateGroupID = '{EscapeSqlLiteral(templateGroupId)}'";
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End GetTemplateGroupHistory");
                }
            }
        }

        /// <summary>
        /// Works like GetCleanupQueryHistoryCandidates for TemplateGroupsHistory: it keeps every
        /// revision newer than days days before the current UTC time plus the earliest revision per
        /// group per calendar day, and returns all others as Id and RevisionDate.
        /// </summary>
        internal static string GetCleanupTemplateGroupHistoryCandidates(int days)
        {
            // The Id column alias gives this result the same shape as the query candidates, so
            // both can be read into string-and-DateTime pairs the same way.
            return $"\r\n" +
            $"            WITH Keepers AS\r\n" +
            $"            (\r\n" +
            $"                -- Keep all from last 'days' days:\r\n" +
            $"\t\t\t\tSELECT TemplateGroupId, RevisionDate\r\n" +
            $"\t\t\t\tFROM TemplateGroupsHistory\r\n" +
            $"\t\t\t\tWHERE RevisionDate > DATEADD(day, -{days}, GETUTCDATE())\r\n" +
            $"\r\n" +
            $"\t\t\t\tUNION \r\n" +
            $"\r\n" +
            $"                -- Plus one from each day (first one): \r\n" +
            $"\t\t\t\tSELECT TemplateGroupId, RevisionDate\r\n" +
            $"\t\t\t\tFROM TemplateGroupsHistory\r\n" +
            $"\t\t\t\tWHERE RevisionDate IN\r\n" +
            $"\t\t\t\t(\r\n" +
            $"\t\t\t\t\tSELECT MIN(RevisionDate)\r\n" +
            $"\t\t\t\t\tFROM TemplateGroupsHistory\r\n" +
            $"\t\t\t\t\tGROUP BY CAST(RevisionDate AS date), TemplateGroupID\r\n" +
            $"\t\t\t\t)\r\n" +
            $"\r\n" +
            $"             )\r\n" +
            $"\r\n" +
            $"             SELECT TemplateGroupId AS Id, RevisionDate FROM TemplateGroupsHistory \r\n" +
            $"             WHERE CONCAT(TemplateGroupId, RevisionDate) NOT IN(SELECT CONCAT(TemplateGroupId, RevisionDate) FROM Keepers)";

        }

        /// <summary>
        /// Builds one DELETE on TemplateGroupsHistory, joining an exact TemplateGroupId and
        /// seven-digit RevisionDate match per candidate with OR; the last pair gets no trailing OR.
        /// </summary>
        internal static string GetCleanupTemplateGroupHistoryDelete(List<Tuple<string, DateTime>> candidates)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("DELETE FROM TemplateGroupsHistory WHERE ");
            int i = 0;
            foreach (Tuple<string, DateTime> d in candidates)
            {
                // i runs from 0, so the final pair is the one where i equals Count - 1.
                if (i == candidates.Count - 1)
                {
                    // last one:
                    sb.Append($"(TemplateGroupId = '{EscapeSqlLiteral(d.Item1)}' AND RevisionDate = '{string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fffffff}", d.Item2)}')");
                }
                else
                {
                    sb.Append($"(TemplateGroupId = '{EscapeSqlLiteral(d.Item1)}' AND RevisionDate = '{string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fffffff}", d.Item2)}') OR ");
                }
                i++;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns a SELECT listing the reports and filters whose QueryID equals the given id. Each
        /// row carries the object's name, in a column called ObjectID, and a literal type label.
        /// </summary>
        public static string QueryInUse(string queryID)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start QueryInUse");
            }
            try
            {
                //kijk of er reports en filters zijn die gebruik maken van deze query
                StringBuilder SQLStatement = new StringBuilder();
                SQLStatement.AppendLine("Select");
                SQLStatement.AppendLine("ReportName AS ObjectID, ");
                SQLStatement.AppendLine("'Report' AS ObjectType ");
                SQLStatement.AppendLine("FROM Reports");
                // The same escaped id is spliced into both halves of the UNION, so reports and
                // filters are matched against the same value.
                SQLStatement.AppendLine("WHERE QueryID = '" + EscapeSqlLiteral(queryID) + "'");
                // UNION rather than UNION ALL drops duplicate rows, so two reports with the same
                // name appear as one row.
                SQLStatement.AppendLine("UNION");
                SQLStatement.AppendLine("SELECT FilterName AS ObjectID, ");
                SQLStatement.AppendLine("'Filter' as ObjectType ");
                SQLStatement.AppendLine("FROM Filters");
                SQLStatement.AppendLine("WHERE QueryID = '" + EscapeSqlLiteral(queryID) + "'");
                // ORDER BY applies to the whole UNION and sorts on the label text, so every
                // 'Filter' row comes before every 'Report' row.
                SQLStatement.AppendLine("ORDER BY ObjectType");
                return SQLStatement.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End QueryInUse");
                }
            }
        }
    }
}
