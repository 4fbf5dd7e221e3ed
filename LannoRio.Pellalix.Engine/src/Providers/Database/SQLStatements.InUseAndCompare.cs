/*
 * Builds T-SQL text as plain strings; none of these methods opens a connection or runs anything.
 * It covers lookups of what references a given filter or report, the map preset list, fetching an
 * entity's stored XML by type and id, an attribute-model merge script, and batches of inserts into
 * the compare-frameworks log. Strings from callers are passed through RemoveHarmfulSQLCharacters,
 * which doubles single quotes, before being placed inside single-quoted literals. The in-use and
 * preset builders write start and end debug entries through the shared static logger.
 */
using Microsoft.Extensions.Logging;
using Pellalix.Common;
using LannoRio.Pellalix.Engine.Providers.Database.ReportStatistics.Models;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;

namespace LannoRio.Pellalix.Engine.Providers.Database
{
    public static partial class SQLStatements
    {
        /// <summary>
        /// Created once when the class is first used; each logging call is guarded by
        /// IsEnabled(LogLevel.Debug).
        /// </summary>
        static ILogger log = global::Pellalix.Common.Logging.Logging.LoggerFactory.CreateLogger("SQLStatements");

        #region "Filter Queries"

        /// <summary>
        /// Returns one UNION query that lists, as ObjectID and ObjectType pairs, everything
        /// referring to the filter: reports through ReportFilterLinks, report containers through
        /// ReportContainerFilterLinks, input definitions whose InputXML lists the filter, and
        /// report containers whose filter associations name it as DependentFilterID. UNION drops
        /// duplicate rows, so an object linked twice of the same type is listed once.
        /// </summary>
        public static string FilterInUse(string filterID)
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start FilterInUse");
            try
            {
                // The id is inserted into four WHERE clauses, so it is escaped once here, before
                // any of them is built.
                filterID = RemoveHarmfulSQLCharacters(filterID);
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Select");
                sb.AppendLine("ReportName AS ObjectID, ");
                sb.AppendLine("'Report' AS ObjectType ");
                sb.AppendLine("FROM ReportFilterLinks rfl");
                sb.AppendLine("INNER JOIN Reports rep");
                sb.AppendLine("ON rfl.ReportID = rep.ReportID");
                sb.AppendLine("WHERE FilterID = '" + filterID + "'");
                sb.AppendLine("UNION");
                sb.AppendLine("SELECT ReportContainerName AS ObjectID, ");
                sb.AppendLine("'Report Container' as ObjectType ");
                sb.AppendLine("FROM ReportContainerFilterLinks rcfl");
                sb.AppendLine("INNER JOIN ReportContainers repCont");
                sb.AppendLine("ON rcfl.ReportContainerID = repCont.ReportContainerID");
                sb.AppendLine("WHERE FilterID = '" + filterID + "'");
                sb.AppendLine("UNION");
                sb.AppendLine("SELECT");
                sb.AppendLine("InputId AS ObjectID,");
                sb.AppendLine("'Input Definition' AS ObjectType");
                sb.AppendLine("FROM (");
                sb.AppendLine("SELECT");
                sb.AppendLine("InputDefinitions.InputGuid,");
                sb.AppendLine("InputDefinitions.InputId,");
                // CROSS APPLY nodes() yields one row per InputDefinitionFilter element, and
                // value() takes the first FilterId child of each; an input definition with three
                // filters gives three rows, which the outer WHERE then narrows.
                sb.AppendLine("xmlData.value('(FilterId)[1]', 'VARCHAR(8000)') as FilterId");
                sb.AppendLine("FROM InputDefinitions");
                sb.AppendLine("CROSS APPLY InputXML.nodes('/InputDefinition/InputFilters/InputDefinitionFilter') as InputDefinitionRows(xmlData)");
                sb.AppendLine(") temp");
                sb.AppendLine("WHERE FilterID = '" + filterID + "'");
                sb.AppendLine("UNION");
                sb.AppendLine("SELECT");
                sb.AppendLine("ParentFilterName AS ObjectID,");
                sb.AppendLine("'Filter (dependent)' AS ObjectType");
                sb.AppendLine("FROM(");
                sb.AppendLine("SELECT");
                sb.AppendLine("ReportContainerID,");
                // Reads the Name and DependentFilterID attributes of each FilterAssociation; a
                // missing attribute yields NULL, and that row then fails the WHERE below.
                sb.AppendLine("xmlData.value('(@Name)[1]', 'VARCHAR(8000)') as ParentFilterName,");
                sb.AppendLine("xmlData.value('(@DependentFilterID)[1]', 'VARCHAR(8000)') as DependentFilterID");
                sb.AppendLine("FROM ReportContainers");
                sb.AppendLine("CROSS APPLY ReportContainerXml.nodes('/ReportContainer/FilterAssociations/FilterAssociation') as ReportContainerRows(xmlData)");
                sb.AppendLine(") temp");
                sb.AppendLine($"WHERE DependentFilterID = '{filterID}'");
                // ORDER BY applies to the whole UNION result, sorting rows alphabetically by their
                // type label.
                sb.AppendLine("ORDER BY ObjectType");
                return sb.ToString();
            }
            catch (Exception)
            {
                // A bare throw rethrows the exception with its stack trace unchanged; the finally
                // block logs the end on both the success and the failure path.
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End FilterInUse");
            }
        }

        #endregion "Filter Queries"

        #region "Report Queries"

        /// <summary>
        /// Returns a query listing the report containers whose contents include the report. The
        /// inner joins drop any ReportContainerContents row whose report or container row is
        /// missing.
        /// </summary>
        public static string ReportInUse(string reportID)
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start ReportInUse");
            try
            {
                reportID = RemoveHarmfulSQLCharacters(reportID);
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Select");
                sb.AppendLine("ReportContainerName AS ObjectID, ");
                sb.AppendLine("'Report Container' AS ObjectType ");
                sb.AppendLine("FROM ReportContainerContents rcc");
                sb.AppendLine("INNER JOIN Reports rep");
                sb.AppendLine("ON rcc.ReportID = rep.ReportID");
                sb.AppendLine("INNER JOIN ReportContainers repCont");
                sb.AppendLine("ON rcc.ReportContainerID = repCont.ReportContainerID");
                sb.AppendLine("WHERE rcc.ReportID = '" + reportID + "'");
                sb.AppendLine("ORDER BY ObjectType");
                return sb.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End ReportInUse");
            }
        }

        #endregion "Report Queries"

        #region "MapPresenter Queries"

        /// <summary>
        /// Takes no input, so nothing needs escaping; returns the preset columns sorted by
        /// SortOrder.
        /// </summary>
        public static string GetMapPresenterInitialPresets()
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start GetMapPresenterInitialPresets");
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("SELECT");
                // Append, not AppendLine, keeps the column names on one line; the trailing space
                // after each name, and after SortOrder, keeps the words apart once FROM follows.
                sb.Append("InitialPresetId, ");
                sb.Append("Caption, ");
                sb.Append("MapProvider, ");
                sb.Append("InitialLng, ");
                sb.Append("InitialLat, ");
                sb.Append("InitialZoom, ");
                sb.Append("SortOrder ");
                sb.AppendLine("FROM [MapPresenterInitialPresets]");
                sb.AppendLine("ORDER BY SortOrder");
                return sb.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End GetMapPresenterInitialPresets");
            }
        }

        #endregion "MapPresenter Queries"


        /// <summary>
        /// Doubles every single quote so the value stays inside a quoted T-SQL literal: a'b becomes
        /// a''b. No other character is changed. A null or empty input is returned as is; when a
        /// null result is concatenated or appended it adds nothing, so it ends up as ''.
        /// </summary>
        public static string RemoveHarmfulSQLCharacters(string StringValue)
        {
            if (string.IsNullOrEmpty(StringValue))
                return StringValue;
            return StringValue.Replace("'", "''");
        }

        /// <summary>
        /// Returns numbered scripts as Int16 key and SQL text pairs; the list holds one entry,
        /// keyed 1.
        /// </summary>
        public static List<KeyValuePair<Int16, string>> GetEntityUpdateStatements()
        {
            List<KeyValuePair<Int16, string>> qList = new List<KeyValuePair<short, string>>();

            // List of updates
            {
                // ENTITIES
                {
                    StringBuilder sb = new StringBuilder();
                    // The merge copies attribute models numbered below 1000 from PellalixEntity2
                    // into this database. identity_insert must be on to write explicit
                    // AttributeModelNo values, and it is turned off again at the end.
                    sb.AppendLine("exec (set identity_insert [dbo].[AttributeModels] on ;");
                    sb.AppendLine("merge [dbo].[AttributeModels] AS TARGET");
                    sb.AppendLine("Using ( ");
                    sb.AppendLine("SELECT [AttributeModelNo]");
                    sb.AppendLine(",[AttributeModelName]");
                    sb.AppendLine(",[AttributeModelDescription]");
                    sb.AppendLine(",[DataType]");
                    sb.AppendLine(",[DataSize]");
                    sb.AppendLine(",[RefEntityModelNo]");
                    sb.AppendLine(",[DefaultValue]");
                    sb.AppendLine(",[MDMFieldName_Code]");
                    sb.AppendLine(",[MDMFieldName_Name]");
                    sb.AppendLine(",[DataPrecision]");
                    sb.AppendLine(",[CreatedDate]");
                    sb.AppendLine(",[UpdatedDate]");
                    sb.AppendLine(",[UpdatedBy]");
                    sb.AppendLine(",[VisualLength]");
                    sb.AppendLine(",[AttributeModelCaption]");
                    sb.AppendLine(",[VisualBoxLines]");
                    sb.AppendLine(",[DeletedDate]");
                    sb.AppendLine(",[AttributeIconSmall]");
                    sb.AppendLine(",[AttributeIconMedium]");
                    sb.AppendLine(",[AttributeIconLarge]");
                    sb.AppendLine(",[DataPresentationOverride]");
                    sb.AppendLine("From [PellalixEntity2].[dbo].[AttributeModels]");
                    // Only source rows numbered below 1000 take part; rows are paired with target
                    // rows by AttributeModelNo.
                    sb.AppendLine("WHERE [AttributeModelNo] < 1000) AS SOURCE");
                    sb.AppendLine("ON (target.[AttributeModelNo] = source.[AttributeModelNo])");
                    sb.AppendLine("WHEN NOT MATCHED THEN");
                    sb.AppendLine("INSERT ( [AttributeModelNo]");
                    sb.AppendLine(",[AttributeModelName]");
                    sb.AppendLine(",[AttributeModelDescription]");
                    sb.AppendLine(",[DataType]");
                    sb.AppendLine(",[DataSize]");
                    sb.AppendLine(",[RefEntityModelNo]");
                    sb.AppendLine(",[DefaultValue]");
                    sb.AppendLine(",[MDMFieldName_Code]");
                    sb.AppendLine(",[MDMFieldName_Name]");
                    sb.AppendLine(",[DataPrecision]");
                    sb.AppendLine(",[CreatedDate]");
                    sb.AppendLine(",[UpdatedDate]");
                    sb.AppendLine(",[UpdatedBy]");
                    sb.AppendLine(",[VisualLength]");
                    sb.AppendLine(",[AttributeModelCaption]");
                    sb.AppendLine(",[VisualBoxLines]");
                    sb.AppendLine(",[DeletedDate]");
                    sb.AppendLine(",[AttributeIconSmall]");
                    sb.AppendLine(",[AttributeIconMedium]");
                    sb.AppendLine(",[AttributeIconLarge]");
                    sb.AppendLine(",[DataPresentationOverride] )");
                    sb.AppendLine("values ( source.[AttributeModelNo]");
                    sb.AppendLine(",source.[AttributeModelName]");
                    sb.AppendLine(",source.[AttributeModelDescription]");
                    sb.AppendLine(",source.[DataType]");
                    sb.AppendLine(",source.[DataSize]");
                    sb.AppendLine(",source.[RefEntityModelNo]");
                    sb.AppendLine(",source.[DefaultValue]");
                    sb.AppendLine(",source.[MDMFieldName_Code]");
                    sb.AppendLine(",source.[MDMFieldName_Name]");
                    sb.AppendLine(",source.[DataPrecision]");
                    sb.AppendLine(",source.[CreatedDate]");
                    sb.AppendLine(",source.[UpdatedDate]");
                    sb.AppendLine(",source.[UpdatedBy]");
                    sb.AppendLine(",source.[VisualLength]");
                    sb.AppendLine(",source.[AttributeModelCaption]");
                    sb.AppendLine(",source.[VisualBoxLines]");
                    sb.AppendLine(",source.[DeletedDate]");
                    sb.AppendLine(",source.[AttributeIconSmall]");
                    sb.AppendLine(",source.[AttributeIconMedium]");
                    sb.AppendLine(",source.[AttributeIconLarge]");
                    sb.AppendLine(",source.[DataPresentationOverride] ) ");
                    // A matched row takes every column from the source, except UpdatedDate, which
                    // is set to the server's current time.
                    sb.AppendLine("WHEN MATCHED THEN");
                    sb.AppendLine("UPDATE SET");
                    sb.AppendLine("[AttributeModelName] = source.[AttributeModelName]");
                    sb.AppendLine(",[AttributeModelDescription] = source.[AttributeModelDescription]");
                    sb.AppendLine(",[DataType] = source.[DataType]");
                    sb.AppendLine(",[DataSize] = source.[DataSize]");
                    sb.AppendLine(",[RefEntityModelNo] = source.[RefEntityModelNo]");
                    sb.AppendLine(",[DefaultValue] = source.[DefaultValue]");
                    sb.AppendLine(",[MDMFieldName_Code] = source.[MDMFieldName_Code]");
                    sb.AppendLine(",[MDMFieldName_Name] = source.[MDMFieldName_Name]");
                    sb.AppendLine(",[DataPrecision] = source.[DataPrecision]");
                    sb.AppendLine(",[CreatedDate] = source.[CreatedDate]");
                    sb.AppendLine(",[UpdatedDate] = GetDate()");
                    sb.AppendLine(",[UpdatedBy] = source.[UpdatedBy]");
                    sb.AppendLine(",[VisualLength] = source.[VisualLength]");
                    sb.AppendLine(",[AttributeModelCaption] = source.[AttributeModelCaption]");
                    sb.AppendLine(",[VisualBoxLines] = source.[VisualBoxLines]");
                    sb.AppendLine(",[DeletedDate] = source.[DeletedDate]");
                    sb.AppendLine(",[AttributeIconSmall] = source.[AttributeIconSmall]");
                    sb.AppendLine(",[AttributeIconMedium] = source.[AttributeIconMedium]");
                    sb.AppendLine(",[AttributeIconLarge] = source.[AttributeIconLarge]");
                    sb.AppendLine(",[DataPresentationOverride] = source.[DataPresentationOverride]");
                    // Target rows with no source row get DeletedDate stamped rather than being
                    // removed. Because the source is limited to numbers below 1000, this includes
                    // every target row numbered 1000 or more.
                    sb.AppendLine("WHEN NOT MATCHED BY SOURCE THEN");
                    // T-SQL requires a MERGE statement to end with a semicolon.
                    sb.AppendLine("UPDATE SET DeletedDate = GetDate()  ;");
                    sb.AppendLine("set identity_insert [dbo].[AttributeModels] off ;");
                    qList.Add(new KeyValuePair<Int16, string>(1, sb.ToString()));
                }
            }

            return qList;
        }

        /// <summary>
        /// Maps an entity type to a one-column query for that entity's stored XML, selected by id.
        /// The query kinds share the Queries table and differ only in QueryTypeID; the filter kinds
        /// share Filters and differ by FilterTypeID. Any type not listed returns an empty string.
        /// </summary>
        internal static string GetXml(string id, PellalixEntityType entityType)
        {
            id = RemoveHarmfulSQLCharacters(id);
            switch (entityType)
            {
                case PellalixEntityType.Query:
                    return string.Format("SELECT QueryXML FROM Queries AS xml WHERE QueryTypeID='MDX' AND QueryID = '{0}'", id);

                case PellalixEntityType.DatabaseQuery:
                    return string.Format("SELECT QueryXML FROM Queries AS xml WHERE QueryTypeID='SQL' AND QueryID = '{0}'", id);

                case PellalixEntityType.AppInsightsQuery:
                    return string.Format("SELECT QueryXML FROM Queries AS xml WHERE QueryTypeID='AppInsight' AND QueryID = '{0}'", id);

                case PellalixEntityType.DaxQuery:
                    return string.Format("SELECT QueryXML FROM Queries AS xml WHERE QueryTypeID='DAX' AND QueryID = '{0}'", id);

                case PellalixEntityType.Report:
                    return string.Format("SELECT ReportXML FROM Reports AS xml WHERE ReportID = '{0}'", id);

                case PellalixEntityType.TileTemplate:
                    return string.Format("SELECT TileTemplateXML FROM TileTemplates AS xml WHERE TileTemplateID = '{0}'", id);

                case PellalixEntityType.ReportContainer:
                    return string.Format("SELECT ReportContainerXML FROM ReportContainers AS xml WHERE ReportContainerID = '{0}'", id);

                case PellalixEntityType.StandardFilter:
                    return string.Format("SELECT FilterXML FROM Filters AS xml WHERE FilterTypeID = 'STANDARD' AND FilterID = '{0}'", id);

                case PellalixEntityType.ContextFilter:
                    return string.Format("SELECT FilterXML FROM Filters AS xml WHERE FilterTypeID = 'CONTEXT' AND FilterID = '{0}'", id);

                case PellalixEntityType.CustomFilterDefinition:
                    // Matches only STANDARD filters whose root Filter element has
                    // FilterType="Custom"; such a filter's id also matches the StandardFilter
                    // case.
                    return string.Format("SELECT FilterXML FROM Filters AS xml WHERE FilterTypeID = 'STANDARD' AND FilterXML.value('(Filter/@FilterType)[1]', 'VARCHAR(8000)') = 'Custom' AND FilterID = '{0}'", id);

                case PellalixEntityType.Menu:
                    return string.Format("SELECT MenuXML FROM Menus AS xml WHERE MenuID = '{0}'", id);

                case PellalixEntityType.TemplateGroup:
                    return string.Format("SELECT TemplateGroupXML FROM TemplateGroups AS xml WHERE TemplateGroupID = '{0}'", id);

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Builds a batch of INSERTs into CompareFrameworksLog: one per updateLog item, then one
        /// SystemObjects row and one Translations row when their flags are set. With an empty log
        /// and both flags false, it returns an empty string.
        /// </summary>
        internal static string LogCompareFrameworks(List<IPellalixBaseElement> updateLog, DateTime compareStartedDateUtc, string userName, string target, bool includeSystemObjects, bool includeTranslations, string systemObjectsMessage, string translationsMessage)
        {
            var sb = new StringBuilder();
            // Both dates are written once, in the ISO 8601 form that SQL Server reads the same way
            // under every language and date format.
            string compareStarted = compareStartedDateUtc.ToString("yyyy-MM-dd'T'HH:mm:ss.fff", CultureInfo.InvariantCulture);
            // Taken before any row is built, so every row in the batch carries the same
            // LogDateUtc.
            string logDate = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fff", CultureInfo.InvariantCulture);

            // Log elements
            foreach (var item in updateLog)
            {
                // Item rows fill all nine columns; ID, Name, Caption and Message are converted to
                // strings with Convert.ToString before their quotes are doubled.
                sb.Append(@"INSERT [CompareFrameworksLog] ([CompareStartedDateUtc], [LogDateUtc], [UserName], [Target], [ElementId], [ElementType], [ElementName], [ElementCaption], [Message]) VALUES (");
                sb.Append("'").Append(compareStarted).Append("', ");
                sb.Append("'").Append(logDate).Append("', ");
                sb.Append("'").Append(RemoveHarmfulSQLCharacters(userName)).Append("', ");
                sb.Append("'").Append(RemoveHarmfulSQLCharacters(target)).Append("', ");
                sb.Append("'").Append(RemoveHarmfulSQLCharacters(Convert.ToString(item.ID))).Append("', ");
                sb.Append("'").Append(item.EntityType).Append("', ");
                sb.Append("'").Append(RemoveHarmfulSQLCharacters(Convert.ToString(item.Name))).Append("', ");
                sb.Append("'").Append(RemoveHarmfulSQLCharacters(Convert.ToString(item.Caption))).Append("', ");
                sb.Append("'").Append(RemoveHarmfulSQLCharacters(Convert.ToString(item.Message))).Append("'");
                // Statements are separated only by newlines, without semicolons, so the result
                // runs as one multi-statement batch.
                sb.AppendLine(")");
            }

            // Log systemObjects
            if (includeSystemObjects)
            {
                // Summary rows leave out ElementId, ElementName and ElementCaption and put the
                // fixed label SystemObjects in ElementType; the AppendLine only adds a newline
                // inside the statement.
                sb.AppendLine(@"INSERT [CompareFrameworksLog] ([CompareStartedDateUtc], [LogDateUtc], [UserName], [Target], [ElementType], [Message]) VALUES (");
                sb.Append("'").Append(compareStarted).Append("', ");
                sb.Append("'").Append(logDate).Append("', ");
                sb.Append("'").Append(RemoveHarmfulSQLCharacters(userName)).Append("', ");
                sb.Append("'").Append(RemoveHarmfulSQLCharacters(target)).Append("', ");
                sb.Append("'").Append("SystemObjects").Append("', ");
                sb.Append("'").Append(RemoveHarmfulSQLCharacters(systemObjectsMessage)).Append("'");
                sb.AppendLine(")");
            }

            // Log translations
            if (includeTranslations)
            {
                // Built the same way as the SystemObjects row, with the label Translations and
                // translationsMessage as its message.
                sb.AppendLine(@"INSERT [CompareFrameworksLog] ([CompareStartedDateUtc], [LogDateUtc], [UserName], [Target], [ElementType], [Message]) VALUES (");
                sb.Append("'").Append(compareStarted).Append("', ");
                sb.Append("'").Append(logDate).Append("', ");
                sb.Append("'").Append(RemoveHarmfulSQLCharacters(userName)).Append("', ");
                sb.Append("'").Append(RemoveHarmfulSQLCharacters(target)).Append("', ");
                sb.Append("'").Append("Translations").Append("', ");
                sb.Append("'").Append(RemoveHarmfulSQLCharacters(translationsMessage)).Append("'");
                sb.AppendLine(")");
            }

            return sb.ToString();
        }
    }
}
