/*
 * Builds SQL Server UPDATE statements as text for stored objects: reports, tile templates,
 * reporting elements, connections, colors, skins, filter groups, column types, document types and
 * input definitions. Each method puts column assignments in one StringBuilder and the row filter
 * in another, passes text values through RemoveHarmfulSQLCharacters, and places them inside quoted
 * literals. It then joins the parts into "UPDATE table SET ... WHERE ...;". Nothing is executed
 * here; the caller runs the returned batch. Only UpdateReport adds a timestamp guard and rewrites
 * filter links, and the three report and tile-template methods append the shared _raiseError
 * fragment after their UPDATE.
 */
using Microsoft.Extensions.Logging;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using Pellalix.Common;
using Pellalix.Common.Olap;
using Pellalix.Common.Utilities;
using System;
using System.Linq;
using System.Text;


namespace LannoRio.Pellalix.Engine.Providers.Database
{
    public static partial class SQLStatements
    {

        #region Updates


        /// <summary>
        /// Returns one batch that updates the Reports row for report.ID and then replaces its
        /// ReportFilterLinks rows. The nullable arguments override the matching report properties
        /// when they have a value. When ignoreTimeStamp is false, the UPDATE only matches a row
        /// whose stored UpdatedDate equals oldTimeStamp. A row saved by someone else in the
        /// meantime therefore matches nothing.
        /// </summary>
        public static string UpdateReport(Report report, string oldTimeStamp, bool ignoreTimeStamp, string userName, string folderId = null, bool? isSystemElement=null, bool? systemElementNoOverride = null)
        {
            // The IsEnabled check is only a guard around the debug message; the same start/end
            // pattern is repeated in every method below.
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start UpdateReport");
            try
            {

                StringBuilder updateString = new StringBuilder();
                StringBuilder setString = new StringBuilder();
                StringBuilder whereString = new StringBuilder();

                // The whole Report object is serialized and stored in the ReportXML column, next
                // to the few fields that also get their own columns.
                string reportXML = StringFunctions.Serialize(report);

                // Every text value goes through RemoveHarmfulSQLCharacters before being placed
                // between single quotes. Each SET line ends with a comma except the last one,
                // UpdatedDate.
                setString.AppendLine(string.Format("ReportName = '{0}',", RemoveHarmfulSQLCharacters(report.Caption)));
                setString.AppendLine(string.Format("InternalName = '{0}',", RemoveHarmfulSQLCharacters(report.Name)));
                // CachePolicy is written unquoted as the enum's integer value, and Hidden as the
                // integer from Utilities.BoolToInt.
                setString.AppendLine(string.Format("CachePolicy = {0},", (int)report.CachePolicy));
                setString.AppendLine(string.Format("Hidden = {0},", Utilities.BoolToInt(report.Hidden)));
                setString.AppendLine(string.Format("ReportXML = '{0}',", RemoveHarmfulSQLCharacters(reportXML)));

                // The isSystemElement argument wins over report.IsSystemElement when it has a
                // value. The bool is formatted as the text True or False inside quotes.
                if (isSystemElement.HasValue)
                {
                    setString.AppendLine(string.Format("IsSystemElement = '{0}',", isSystemElement));
                }
                else
                {
                    setString.AppendLine(string.Format("IsSystemElement = '{0}',", report.IsSystemElement));
                }

                // The argument takes precedence, then report.SystemElementNoOverride. If both are
                // null, no assignment is written and the stored column keeps its current value.
                // This differs from IsSystemElement, which is always written.
                if (systemElementNoOverride.HasValue)
                {
                    setString.AppendLine(string.Format("SystemElementNoOverride = '{0}',", systemElementNoOverride));
                }
                else if (report.SystemElementNoOverride.HasValue)
                {
                    setString.AppendLine(string.Format("SystemElementNoOverride = '{0}',", report.SystemElementNoOverride));
                }


                // FolderID precedence is the folderId argument, then report.Folder, then NULL. A
                // whitespace-only argument is skipped because of IsNullOrWhiteSpace. A
                // whitespace-only report.Folder is still written, because that branch only tests
                // IsNullOrEmpty.
                if (!string.IsNullOrWhiteSpace(folderId))
                {
                    setString.AppendLine(string.Format("FolderID = '{0}',", RemoveHarmfulSQLCharacters(folderId)));
                }
                else if (!String.IsNullOrEmpty(report.Folder))
                {
                    setString.AppendLine(string.Format("FolderID = '{0}',", RemoveHarmfulSQLCharacters(report.Folder)));
                }
                else
                {
                    setString.AppendLine(string.Format("FolderID = NULL,"));
                }

                // An empty or null description is stored as SQL NULL rather than an empty string.
                if (!string.IsNullOrEmpty(report.Description))
                {
                    setString.AppendLine(string.Format("ReportDescription = '{0}',", RemoveHarmfulSQLCharacters(report.Description)));
                }
                else
                {
                    setString.AppendLine(string.Format("ReportDescription = NULL,"));
                }

                // Without a Query the link is cleared to NULL; otherwise the query's ID is stored.
                if(report.Query!=null)
                    setString.AppendLine(string.Format("QueryID = '{0}',", RemoveHarmfulSQLCharacters(report.Query.ID)));
                else
                    setString.AppendLine(string.Format("QueryID = NULL,"));
                // A null userName is written as an empty quoted string, so UpdatedBy is never NULL
                // from this statement.
                setString.AppendLine(string.Format("UpdatedBy = '{0}', ", RemoveHarmfulSQLCharacters(userName ?? string.Empty)));
                // The new UpdatedDate comes from report.LastSaved, not the server clock. It is
                // parsed with style 121 (yyyy-mm-dd hh:mi:ss.mmm), so LastSaved must be in that
                // form. This is the value a later call's oldTimeStamp is compared against.
                setString.AppendLine(string.Format("UpdatedDate = Convert(DateTime,'{0}',121)", RemoveHarmfulSQLCharacters(report.LastSaved)));

                // The row is located by report.ID; no SET clause changes ReportID.
                whereString.AppendLine(string.Format("ReportID = '{0}'", RemoveHarmfulSQLCharacters(report.ID)));

                // Concurrency check. With ignoreTimeStamp true, the update applies regardless of
                // who saved last.
                if (!ignoreTimeStamp)
                {

                    // oldTimeStamp is compared as a literal against the stored UpdatedDate
                    // converted with style 121. A mismatch leaves the WHERE matching zero rows.
                    if (!String.IsNullOrEmpty(oldTimeStamp))
                    {
                        whereString.AppendLine(string.Format("AND Convert(DateTime,UpdatedDate,121) = '{0}'", RemoveHarmfulSQLCharacters(oldTimeStamp)));
                    }
                    else
                    {
                        // An empty or null oldTimeStamp means the caller expects a row that has
                        // never been stamped. Only rows whose UpdatedDate is NULL match.
                        whereString.AppendLine(string.Format("AND UpdatedDate is null"));
                    }
                }

                updateString.AppendLine(string.Format("UPDATE Reports"));
                // The SET list is emitted as built. Its final clause has no comma, so the
                // assignments form a valid comma-separated list.
                updateString.AppendLine(string.Format("SET {0}", setString.ToString().TrimEnd(',')));
                updateString.AppendLine(string.Format("WHERE {0};", whereString.ToString().TrimEnd(',')));

                // The _raiseError fragment follows the UPDATE directly, so it runs after the
                // update and before the filter-link rewrite in the same batch.
                updateString.AppendLine(_raiseError);


                // All existing filter links for the report are deleted first. The loop below then
                // re-inserts the current set, so links removed from the report disappear from the
                // table.
                updateString.AppendLine("DELETE FROM ReportFilterLinks WHERE ReportID = '" + RemoveHarmfulSQLCharacters(report.ID) + "'");
                // Only associations with IsFromFilterCategory false get a link row. Ones that come
                // from a filter category are not inserted, although the DELETE above still removes
                // any existing rows for them. An empty FilterAssociations list leaves the report
                // with no links.
                foreach (FilterAssociation fassoc in report.FilterAssociations.Where(x => x.IsFromFilterCategory == false))
                {
                    // Each link row uses the statement text that InsertReportFilter builds for
                    // this report and association, appended to the same batch.
                    updateString.AppendLine(InsertReportFilter(report, fassoc));
                }

                return updateString.ToString();
            }
            catch (Exception)
            {

                // The exception is rethrown unchanged with its stack; the finally block still logs
                // the end message on failure.
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End UpdateReport");
            }
        }

        /// <summary>
        /// Updates selected Reports columns from loose values instead of a Report object, without a
        /// timestamp guard or filter-link changes. IsSystemElement, FolderID, QueryID, CachePolicy
        /// and Hidden are not touched.
        /// </summary>
        public static string UpdateReportByColumns(string reportId, string reportName, string reportXml, string reportDescription, string internalName, string updatedDate, string userName)
        {

            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start UpdateReportByColumns");
            try
            {

                StringBuilder updateString = new StringBuilder();
                StringBuilder setString = new StringBuilder();
                StringBuilder whereString = new StringBuilder();

                setString.AppendLine(string.Format("ReportName = '{0}',", RemoveHarmfulSQLCharacters(reportName)));
                setString.AppendLine(string.Format("InternalName = '{0}',", RemoveHarmfulSQLCharacters(internalName)));
                setString.AppendLine(string.Format("ReportXML = '{0}',", RemoveHarmfulSQLCharacters(reportXml)));
                // The caller supplies the new UpdatedDate as text, parsed with style 121. Unlike
                // UpdateReport, this clause carries a trailing comma because more clauses follow.
                setString.AppendLine(string.Format("UpdatedDate = Convert(DateTime,'{0}',121),", RemoveHarmfulSQLCharacters(updatedDate)));


                // As in UpdateReport, an empty or null description becomes NULL.
                if (!string.IsNullOrEmpty(reportDescription))
                {
                    setString.AppendLine(string.Format("ReportDescription = '{0}',", RemoveHarmfulSQLCharacters(reportDescription)));
                }
                else
                {
                    setString.AppendLine(string.Format("ReportDescription = NULL,"));
                }

                // UpdatedBy is the last clause, so it has no comma; a null userName becomes an
                // empty string.
                setString.AppendLine(string.Format("UpdatedBy = '{0}' ", RemoveHarmfulSQLCharacters(userName ?? string.Empty)));

                whereString.AppendLine(string.Format("ReportID = '{0}'", RemoveHarmfulSQLCharacters(reportId)));

                updateString.AppendLine(string.Format("UPDATE Reports"));
                updateString.AppendLine(string.Format("SET {0}", setString.ToString().TrimEnd(',')));
                updateString.AppendLine(string.Format("WHERE {0};", whereString.ToString().TrimEnd(',')));

                // The same _raiseError fragment as in UpdateReport follows the UPDATE.
                updateString.AppendLine(_raiseError);

                return updateString.ToString();
            }
            catch (Exception)
            {

                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End UpdateReportByColumns");
            }
        }


        /// <summary>
        /// Same shape as UpdateReportByColumns, but against TileTemplates with
        /// TileTemplate-prefixed column names. The row is located by TileTemplateID.
        /// </summary>
        public static string UpdateTileTemplateByColumns(string tileTemplateId, string tileTemplateName, string tileTemplateXml, string tileTemplateDescription, string internalName, string updatedDate, string userName)
        {

            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start UpdateTileTemplateByColumns");
            try
            {

                StringBuilder updateString = new StringBuilder();
                StringBuilder setString = new StringBuilder();
                StringBuilder whereString = new StringBuilder();

                setString.AppendLine(string.Format("TileTemplateName = '{0}',", RemoveHarmfulSQLCharacters(tileTemplateName)));
                setString.AppendLine(string.Format("InternalName = '{0}',", RemoveHarmfulSQLCharacters(internalName)));
                setString.AppendLine(string.Format("TileTemplateXML = '{0}',", RemoveHarmfulSQLCharacters(tileTemplateXml)));
                // The updated date is caller text parsed with style 121, not the server clock.
                setString.AppendLine(string.Format("UpdatedDate = Convert(DateTime,'{0}',121),", RemoveHarmfulSQLCharacters(updatedDate)));


                // An empty or null description is stored as NULL.
                if (!string.IsNullOrEmpty(tileTemplateDescription))
                {
                    setString.AppendLine(string.Format("TileTemplateDescription = '{0}',", RemoveHarmfulSQLCharacters(tileTemplateDescription)));
                }
                else
                {
                    setString.AppendLine(string.Format("TileTemplateDescription = NULL,"));
                }

                setString.AppendLine(string.Format("UpdatedBy = '{0}' ", RemoveHarmfulSQLCharacters(userName ?? string.Empty)));

                whereString.AppendLine(string.Format("TileTemplateID = '{0}'", RemoveHarmfulSQLCharacters(tileTemplateId)));

                updateString.AppendLine(string.Format("UPDATE TileTemplates"));
                updateString.AppendLine(string.Format("SET {0}", setString.ToString().TrimEnd(',')));
                updateString.AppendLine(string.Format("WHERE {0};", whereString.ToString().TrimEnd(',')));

                // As with the report methods, the _raiseError fragment is appended after the
                // UPDATE.
                updateString.AppendLine(_raiseError);

                return updateString.ToString();
            }
            catch (Exception)
            {

                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End UpdateTileTemplateByColumns");
            }
        }

        /// <summary>
        /// Updates a ReportingElements row matched by element.ID. oldTimeStamp is accepted but
        /// never used in the statement, so no concurrency check is made.
        /// </summary>
        public static string UpdateReportingElement(ReportingElement element, string oldTimeStamp, string userName)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start UpdateReportingElement");
            try
            {

                StringBuilder updateString = new StringBuilder();
                StringBuilder setString = new StringBuilder();
                StringBuilder whereString = new StringBuilder();

                // The XML is taken as-is from element.ElementXML rather than serialized here,
                // unlike reports and connections.
                string elementXML = element.ElementXML;

                // ReportingElementID is set to the same ID used in the WHERE clause, so its value
                // does not change.
                setString.AppendLine(string.Format("ReportingElementID = '{0}',", RemoveHarmfulSQLCharacters(element.ID)));
                setString.AppendLine(string.Format("ReportingElementName = '{0}',", RemoveHarmfulSQLCharacters(element.Caption)));
                setString.AppendLine(string.Format("ReportingElementDescription = '{0}',", RemoveHarmfulSQLCharacters(element.Description)));
                setString.AppendLine(string.Format("ReportingElementXML = '{0}',", RemoveHarmfulSQLCharacters(elementXML)));
                // The element type is stored as its enum name text, not its number.
                setString.AppendLine(string.Format("ReportingElementType = '{0}',", RemoveHarmfulSQLCharacters(element.ElementType.ToString())));
                setString.AppendLine(string.Format("UpdatedBy = '{0}', ", RemoveHarmfulSQLCharacters(userName ?? string.Empty)));
                // The stamp comes from the database server's GetDate(), not from the caller.
                setString.AppendLine(string.Format("UpdatedDate = Convert(DateTime,GetDate(),121)"));

                whereString.AppendLine(string.Format("ReportingElementID = '{0}'", RemoveHarmfulSQLCharacters(element.ID)));

                updateString.AppendLine(string.Format("UPDATE ReportingElements"));
                updateString.AppendLine(string.Format("SET {0}", setString.ToString().TrimEnd(',')));
                updateString.AppendLine(string.Format("WHERE {0};", whereString.ToString().TrimEnd(',')));

                return updateString.ToString();
            }
            catch (Exception)
            {

                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End UpdateReportingElement");
            }
        }

        /// <summary>
        /// Updates a Connections row. It is located by connection.SavedID, and ConnectionID is set
        /// to connection.ID. If the two differ, the stored row's ID is changed to the new one.
        /// </summary>
        public static string UpdateConnection(QueryConnection connection, string oldTimeStamp, string userName)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start UpdateConnection");
            try
            {

                StringBuilder updateString = new StringBuilder();
                StringBuilder setString = new StringBuilder();
                StringBuilder whereString = new StringBuilder();

                // The full QueryConnection is serialized into ConnectionXML alongside the
                // individual columns.
                string connectionXML = StringFunctions.Serialize(connection);


                setString.AppendLine(string.Format("ConnectionID = '{0}',", RemoveHarmfulSQLCharacters(connection.ID)));
                setString.AppendLine(string.Format("ConnectionName = '{0}',", RemoveHarmfulSQLCharacters(connection.Caption)));
                setString.AppendLine(string.Format("ConnectionDescription = '{0}',", RemoveHarmfulSQLCharacters(connection.Description)));
                // Maps the server type to a query-type name stored in ConnectionTypeID. For
                // example, ODBC and SQLite both store the SQL name, and AnalysisServices stores
                // MDX.
                switch (connection.ServerType)
                {
                    case ServerTypes.AnalysisServices:
                        setString.AppendLine(string.Format("ConnectionTypeID = '{0}',", RemoveHarmfulSQLCharacters(Engine.Schemas.Database.QueryType.MDX.ToString())));
                        break;
                    case ServerTypes.DatabaseEngine:
                    case ServerTypes.ODBC:
                    case ServerTypes.SQLite:
                    case ServerTypes.OleDB:
                        setString.AppendLine(string.Format("ConnectionTypeID = '{0}',", RemoveHarmfulSQLCharacters(Engine.Schemas.Database.QueryType.SQL.ToString())));
                        break;

                    case ServerTypes.WebApi:
                        setString.AppendLine(string.Format("ConnectionTypeID = '{0}',", RemoveHarmfulSQLCharacters(Engine.Schemas.Database.QueryType.API.ToString())));
                        break;

                    case ServerTypes.AppInsights:
                        setString.AppendLine(string.Format("ConnectionTypeID = '{0}',", RemoveHarmfulSQLCharacters(Engine.Schemas.Database.QueryType.AppInsight.ToString())));
                        break;

                    // Server types not listed write no ConnectionTypeID clause, so the stored
                    // value stays as it was.
                    default:
                        break;
                }
                setString.AppendLine(string.Format("ConnectionXML = '{0}',", RemoveHarmfulSQLCharacters(connectionXML)));
                setString.AppendLine(string.Format("DataSource = '{0}',", RemoveHarmfulSQLCharacters(connection.Server)));

                setString.AppendLine(string.Format("InitialCatalog = '{0}',", RemoveHarmfulSQLCharacters(connection.InitialCatalog)));
                // ConnectionDefault is written unquoted as the integer from Utilities.BoolToInt.
                setString.AppendLine(string.Format("ConnectionDefault = {0}, ", Utilities.BoolToInt(connection.IsDefault)));
                setString.AppendLine(string.Format("UpdatedBy = '{0}', ", RemoveHarmfulSQLCharacters(userName ?? string.Empty)));
                setString.AppendLine(string.Format("UpdatedDate = Convert(DateTime,GetDate(),121)"));

                // The WHERE uses SavedID, the previously stored identifier, rather than the ID
                // assigned above.
                whereString.AppendLine(string.Format("ConnectionID = '{0}'", RemoveHarmfulSQLCharacters(connection.SavedID)));

                updateString.AppendLine(string.Format("UPDATE Connections"));
                updateString.AppendLine(string.Format("SET {0}", setString.ToString().TrimEnd(',')));
                updateString.AppendLine(string.Format("WHERE {0};", whereString.ToString().TrimEnd(',')));
                return updateString.ToString();
            }
            catch (Exception)
            {

                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End UpdateConnection");
            }
        }

        /// <summary>
        /// Updates a Colors row matched by ColorID. oldTimeStamp is accepted but not used in the
        /// statement.
        /// </summary>
        public static string UpdateSystemColor(SystemColor systemColor, string oldTimeStamp, string userName)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start UpdateSystemColor");
            try
            {
                StringBuilder updateString = new StringBuilder();
                StringBuilder setString = new StringBuilder();
                StringBuilder whereString = new StringBuilder();


                // ColorID is written unquoted here but quoted in the WHERE clause below. Both come
                // from the same ColorID.ToString().
                setString.AppendLine(string.Format("ColorID = {0},", RemoveHarmfulSQLCharacters(systemColor.ColorID.ToString())));
                setString.AppendLine(string.Format("ColorDescription = '{0}',", RemoveHarmfulSQLCharacters(systemColor.ColorDescription)));
                // Start and End are bracketed because END is a reserved word in T-SQL and the pair
                // is kept consistent.
                setString.AppendLine(string.Format("[Start] = '{0}',", RemoveHarmfulSQLCharacters(systemColor.StartColor)));
                setString.AppendLine(string.Format("[End] = '{0}',", RemoveHarmfulSQLCharacters(systemColor.EndColor)));
                setString.AppendLine(string.Format("UpdatedBy = '{0}', ", RemoveHarmfulSQLCharacters(userName ?? string.Empty)));
                setString.AppendLine(string.Format("UpdatedDate = Convert(DateTime,GetDate(),121)"));

                whereString.AppendLine(string.Format("ColorID = '{0}'", RemoveHarmfulSQLCharacters(systemColor.ColorID.ToString())));

                updateString.AppendLine(string.Format("UPDATE Colors"));
                updateString.AppendLine(string.Format("SET {0}", setString.ToString().TrimEnd(',')));
                updateString.AppendLine(string.Format("WHERE {0};", whereString.ToString().TrimEnd(',')));
                return updateString.ToString();
            }
            catch (Exception)
            {

                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End UpdateSystemColor");
            }
        }

        /// <summary>
        /// Updates a Skins row matched by SkinID, using the same override rules for the
        /// system-element flags as UpdateReport.
        /// </summary>
        public static string UpdateSkin(Skin skin, string userName, bool? isSystemElement = null, bool? systemElementNoOverride = null)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start UpdateSkin");
            try
            {
                StringBuilder updateString = new StringBuilder();
                StringBuilder setString = new StringBuilder();
                StringBuilder whereString = new StringBuilder();


                setString.AppendLine(string.Format("SkinName = '{0}',", RemoveHarmfulSQLCharacters(skin.SkinName)));
                setString.AppendLine(string.Format("SkinDescription = '{0}',", RemoveHarmfulSQLCharacters(skin.SkinDescription)));
                setString.AppendLine(string.Format("SkinCss = '{0}',", RemoveHarmfulSQLCharacters(skin.SkinCss)));
                // A supplied isSystemElement replaces skin.IsSystemElement. Either way the bool is
                // written as quoted True or False text.
                if (isSystemElement.HasValue)
                {
                    setString.AppendLine(string.Format("IsSystemElement = '{0}',", isSystemElement));
                }
                else
                {
                   setString.AppendLine(string.Format("IsSystemElement = '{0}',", skin.IsSystemElement));
                }

                // If neither the argument nor skin.SystemElementNoOverride has a value, the column
                // is left out and keeps its stored value.
                if (systemElementNoOverride.HasValue)
                {
                    setString.AppendLine(string.Format("SystemElementNoOverride = '{0}',", systemElementNoOverride));
                }
                else if (skin.SystemElementNoOverride.HasValue)
                {
                    setString.AppendLine(string.Format("SystemElementNoOverride = '{0}',", skin.SystemElementNoOverride));
                }
                setString.AppendLine(string.Format("UpdatedBy = '{0}', ", RemoveHarmfulSQLCharacters(userName ?? string.Empty)));
                // The stamp comes from the server clock via GetDate().
                setString.AppendLine(string.Format("UpdatedDate = Convert(DateTime,GetDate(),121)"));

                whereString.AppendLine(string.Format("SkinID = '{0}'", RemoveHarmfulSQLCharacters(skin.SkinID.ToString())));

                updateString.AppendLine(string.Format("UPDATE Skins"));
                updateString.AppendLine(string.Format("SET {0}", setString.ToString().TrimEnd(',')));
                updateString.AppendLine(string.Format("WHERE {0};", whereString.ToString().TrimEnd(',')));
                return updateString.ToString();
            }
            catch (Exception)
            {

                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End UpdateSkin");
            }
        }

        /// <summary>
        /// Updates a FilterGroups row matched by its ID, stamped with the server time.
        /// </summary>
        public static string UpdateFilterGroup(FilterGroup filterGroup, string userName)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start UpdateFilterGroup");
            try
            {

                StringBuilder updateString = new StringBuilder();
                StringBuilder setString = new StringBuilder();
                StringBuilder whereString = new StringBuilder();

                setString.AppendLine(string.Format("Name = '{0}',", RemoveHarmfulSQLCharacters(filterGroup.Name)));
                setString.AppendLine(string.Format("Description = '{0}',", RemoveHarmfulSQLCharacters(filterGroup.Description)));
                // SortOrder and OpenByDefault are formatted directly, without
                // RemoveHarmfulSQLCharacters, each inside quotes. OpenByDefault appears as the
                // text True or False.
                setString.AppendLine(string.Format("SortOrder = '{0}',", filterGroup.SortOrder));
                setString.AppendLine(string.Format("OpenByDefault = '{0}',", filterGroup.OpenByDefault));
                setString.AppendLine(string.Format("UpdatedBy = '{0}', ", RemoveHarmfulSQLCharacters(userName ?? string.Empty)));
                setString.AppendLine(string.Format("UpdatedDate = Convert(DateTime,GetDate(),121)"));

                whereString.AppendLine(string.Format("ID = '{0}'", RemoveHarmfulSQLCharacters(filterGroup.ID.ToString())));

                updateString.AppendLine(string.Format("UPDATE FilterGroups"));
                updateString.AppendLine(string.Format("SET {0}", setString.ToString().TrimEnd(',')));
                updateString.AppendLine(string.Format("WHERE {0};", whereString.ToString().TrimEnd(',')));
                return updateString.ToString();
            }
            catch (Exception)
            {

                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End UpdateFilterGroup");
            }
        }

        /// <summary>
        /// Updates a ColumnTypes row matched by ID. Only caption, description and category change,
        /// plus the audit columns.
        /// </summary>
        public static string UpdateColumnType(ColumnType columnType, string userName)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start UpdateColumnType");
            try
            {

                StringBuilder updateString = new StringBuilder();
                StringBuilder setString = new StringBuilder();
                StringBuilder whereString = new StringBuilder();

                setString.AppendLine(string.Format("Caption = '{0}',", RemoveHarmfulSQLCharacters(columnType.Caption)));
                setString.AppendLine(string.Format("Description = '{0}',", RemoveHarmfulSQLCharacters(columnType.Description)));
                setString.AppendLine(string.Format("Category = '{0}',", RemoveHarmfulSQLCharacters(columnType.Category)));
                setString.AppendLine(string.Format("UpdatedBy = '{0}', ", RemoveHarmfulSQLCharacters(userName ?? string.Empty)));
                setString.AppendLine(string.Format("UpdatedDate = Convert(DateTime,GetDate(),121)"));

                whereString.AppendLine(string.Format("ID = '{0}'", RemoveHarmfulSQLCharacters(columnType.ID.ToString())));

                updateString.AppendLine(string.Format("UPDATE ColumnTypes"));
                updateString.AppendLine(string.Format("SET {0}", setString.ToString().TrimEnd(',')));
                updateString.AppendLine(string.Format("WHERE {0};", whereString.ToString().TrimEnd(',')));
                return updateString.ToString();
            }
            catch (Exception)
            {

                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End UpdateColumnType");
            }
        }


        /// <summary>
        /// Updates a DocTypes row matched by DocTypeId. Name, description and category change, plus
        /// the audit columns stamped with server time.
        /// </summary>
        public static string UpdateDocType(DocType docType, string userName)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start UpdateDocType");
            try
            {

                StringBuilder updateString = new StringBuilder();
                StringBuilder setString = new StringBuilder();
                StringBuilder whereString = new StringBuilder();

                setString.AppendLine(string.Format("Name = '{0}',", RemoveHarmfulSQLCharacters(docType.Name)));
                setString.AppendLine(string.Format("Description = '{0}',", RemoveHarmfulSQLCharacters(docType.Description)));
                setString.AppendLine(string.Format("Category = '{0}',", RemoveHarmfulSQLCharacters(docType.Category)));
                setString.AppendLine(string.Format("UpdatedBy = '{0}', ", RemoveHarmfulSQLCharacters(userName ?? string.Empty)));
                setString.AppendLine(string.Format("UpdatedDate = Convert(DateTime,GetDate(),121)"));

                whereString.AppendLine(string.Format("DocTypeId = '{0}'", RemoveHarmfulSQLCharacters(docType.ID.ToString())));

                updateString.AppendLine(string.Format("UPDATE DocTypes"));
                updateString.AppendLine(string.Format("SET {0}", setString.ToString().TrimEnd(',')));
                updateString.AppendLine(string.Format("WHERE {0};", whereString.ToString().TrimEnd(',')));
                return updateString.ToString();
            }
            catch (Exception)
            {

                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End UpdateDocType");
            }
        }


        /// <summary>
        /// Updates an InputDefinitions row. It is located by InputGuid, taken from
        /// inputDefinition.ID, while the separate InputId column is set from InputID. The text
        /// identifier can therefore change while the GUID stays fixed.
        /// </summary>
        public static string UpdateInputDefinition(InputDefinition inputDefinition, string userName)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start UpdateInputDefinition");
            try
            {
                StringBuilder updateString = new StringBuilder();
                StringBuilder setString = new StringBuilder();
                StringBuilder whereString = new StringBuilder();

                // The whole InputDefinition is serialized into InputXML, next to its description
                // and text ID columns.
                string inputXML = StringFunctions.Serialize(inputDefinition);

                setString.AppendLine(string.Format("InputId = '{0}',", RemoveHarmfulSQLCharacters(inputDefinition.InputID)));
                setString.AppendLine(string.Format("InputDescription = '{0}',", RemoveHarmfulSQLCharacters(inputDefinition.Description)));
                setString.AppendLine(string.Format("InputXML = '{0}',", RemoveHarmfulSQLCharacters(inputXML)));
                setString.AppendLine(string.Format("UpdatedBy = '{0}', ", RemoveHarmfulSQLCharacters(userName ?? string.Empty)));
                setString.AppendLine(string.Format("UpdatedDate = Convert(DateTime,GetDate(),121)"));

                // The GUID is formatted with ToString() and compared as a quoted literal.
                whereString.AppendLine(string.Format("InputGuid = '{0}'", RemoveHarmfulSQLCharacters(inputDefinition.ID.ToString())));

                updateString.AppendLine(string.Format("UPDATE InputDefinitions"));
                updateString.AppendLine(string.Format("SET {0}", setString.ToString().TrimEnd(',')));
                updateString.AppendLine(string.Format("WHERE {0};", whereString.ToString().TrimEnd(',')));
                return updateString.ToString();
            }
            catch (Exception)
            {

                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End UpdateInputDefinition");
            }
        }
        #endregion


    }
}
