/*
 * Builds SQL Server INSERT statements as plain text for several kinds of report-definition
 * objects, and returns the text without executing it. Every method follows the same pattern. It
 * fills a column-name builder and a value builder in the same order, passes text values through
 * RemoveHarmfulSQLCharacters and wraps them in single quotes, and then assembles "INSERT INTO
 * table (columns) VALUES (values)" with TrimEnd(',') removing the value list's trailing comma.
 * Where an optional column such as SystemElementNoOverride is used, the same condition decides
 * both the column and its value, so the two lists keep equal length. Both filter methods write to
 * the Filters table and are told apart only by the FilterTypeID text; InsertFilter also hands its
 * builder to HandleAddedAndRemovedFilters so more text can follow the INSERT.
 */
using Microsoft.Extensions.Logging;
using Pellalix.Common;
using Pellalix.Common.Utilities;
using LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.Providers;
using LannoRio.Pellalix.Engine.ReportDefinition;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Text;

namespace LannoRio.Pellalix.Engine.Providers.Database
{
    public static partial class SQLStatements
    {
        /// <summary>
        /// Returns one INSERT for the FilterGroups table. For example, ID "g1", Name "Main",
        /// Description "d", SortOrder 3, OpenByDefault true and user "u1" give "(Id, Name,
        /// Description, SortOrder, OpenByDefault, CreatedDate, UpdatedDate, UpdatedBy )" then
        /// "('g1','Main','d',3, 'True',getDate(),getDate(),'u1')", provided sanitising leaves those
        /// strings unchanged.
        /// </summary>
        public static string InsertFilterGroup(FilterGroup filterGroup, string userName)            
        {
            // The IsEnabled check skips building the log call when debug logging is off; the
            // matching "End" message is written in the finally block.
            if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("Start InsertFilterGroup"); }
            try
            {
                var sqlStatement = new StringBuilder();
                var fromTableColumns = new StringBuilder();
                var fromTableValues = new StringBuilder();

                // Columns are matched to values only by position, so any column added here needs a
                // value appended at the same position in the value list below.
                fromTableColumns.Append("Id, ");
                fromTableColumns.Append("Name, ");
                fromTableColumns.Append("Description, ");
                fromTableColumns.Append("SortOrder, ");
                fromTableColumns.Append("OpenByDefault, ");
                fromTableColumns.Append("CreatedDate, ");
                fromTableColumns.Append("UpdatedDate, ");
                // The last column ends with a space rather than a comma, so the TrimEnd(',')
                // applied to the column list finds nothing to strip.
                fromTableColumns.Append("UpdatedBy ");

                // Every value ends with a comma, including the last one, which relies on the
                // TrimEnd(',') when the statement is assembled to remove it.
                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(filterGroup.ID)));
                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(filterGroup.Name)));
                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(filterGroup.Description)));
                // SortOrder is written unquoted, as a numeric literal.
                fromTableValues.Append(string.Format("{0}, ", filterGroup.SortOrder.ToString()));
                // The bool is formatted by .NET as True or False inside quotes, without
                // sanitising; SQL Server converts those strings when storing them in a bit column.
                fromTableValues.Append(string.Format("'{0}',", filterGroup.OpenByDefault));
                // getDate() is inserted as literal SQL text, so CreatedDate and UpdatedDate take
                // the database server's clock when the statement runs, not the time the text was
                // built.
                fromTableValues.Append(string.Format("{0},", "getDate()"));
                fromTableValues.Append(string.Format("{0},", "getDate()"));
                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(userName)));

                sqlStatement.AppendLine(string.Format("INSERT INTO {0}", "FilterGroups"));
                sqlStatement.AppendLine(string.Format("({0})", fromTableColumns.ToString().TrimEnd(',')));
                sqlStatement.AppendLine("VALUES");
                // TrimEnd(',') strips only trailing commas. "...,'u1'," becomes "...,'u1'", which
                // closes the VALUES list correctly.
                sqlStatement.AppendLine(string.Format("({0})", fromTableValues.ToString().TrimEnd(',')));
                // The semicolon goes on its own line, ending this statement inside any text it is
                // later joined to.
                sqlStatement.AppendLine(";");

                return sqlStatement.ToString();
            }
            catch (Exception)
            {
                // The bare throw rethrows the original exception with its stack trace intact.
                // Nothing is handled here.
                throw;
            }
            finally
            {
                // The finally block runs on success and on failure, so "End" is logged even when
                // building the statement throws.
                if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("End InsertFilterGroup"); }
            }
        }

        /// <summary>
        /// Same pattern as InsertFilterGroup, for the ColumnTypes table. It has seven columns and
        /// seven values, and all four descriptive fields are quoted text.
        /// </summary>
        public static string InsertColumnType(ColumnType columnType, string userName)            
        {
            if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("Start InsertColumnType"); }
            try
            {
                var sqlStatement = new StringBuilder();
                var fromTableColumns = new StringBuilder();
                var fromTableValues = new StringBuilder();

                fromTableColumns.Append("Id, ");
                fromTableColumns.Append("Caption, ");
                fromTableColumns.Append("Description, ");
                fromTableColumns.Append("Category, ");
                fromTableColumns.Append("CreatedDate, ");
                fromTableColumns.Append("UpdatedDate, ");
                fromTableColumns.Append("UpdatedBy ");

                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(columnType.ID)));
                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(columnType.Caption)));
                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(columnType.Description)));
                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(columnType.Category)));
                fromTableValues.Append(string.Format("{0},", "getDate()"));
                fromTableValues.Append(string.Format("{0},", "getDate()"));
                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(userName)));

                sqlStatement.AppendLine(string.Format("INSERT INTO {0}", "ColumnTypes"));
                sqlStatement.AppendLine(string.Format("({0})", fromTableColumns.ToString().TrimEnd(',')));
                sqlStatement.AppendLine("VALUES");
                sqlStatement.AppendLine(string.Format("({0})", fromTableValues.ToString().TrimEnd(',')));
                sqlStatement.AppendLine(";");

                return sqlStatement.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("End InsertColumnType"); }
            }
        }
        
        /// <summary>
        /// Same pattern, for the DocTypes table. The object's ID is written to a column named
        /// DocTypeId rather than Id.
        /// </summary>
        public static string InsertDocType(DocType docType, string userName)            
        {
            if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("Start InsertDocType"); }
            try
            {
                var sqlStatement = new StringBuilder();
                var fromTableColumns = new StringBuilder();
                var fromTableValues = new StringBuilder();

                fromTableColumns.Append("DocTypeId, ");
                fromTableColumns.Append("Name, ");
                fromTableColumns.Append("Description, ");
                fromTableColumns.Append("Category, ");
                fromTableColumns.Append("CreatedDate, ");
                fromTableColumns.Append("UpdatedDate, ");
                fromTableColumns.Append("UpdatedBy ");

                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(docType.ID)));
                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(docType.Name)));
                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(docType.Description)));
                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(docType.Category)));
                fromTableValues.Append(string.Format("{0},", "getDate()"));
                fromTableValues.Append(string.Format("{0},", "getDate()"));
                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(userName)));

                sqlStatement.AppendLine(string.Format("INSERT INTO {0}", "DocTypes"));
                sqlStatement.AppendLine(string.Format("({0})", fromTableColumns.ToString().TrimEnd(',')));
                sqlStatement.AppendLine("VALUES");
                sqlStatement.AppendLine(string.Format("({0})", fromTableValues.ToString().TrimEnd(',')));
                sqlStatement.AppendLine(";");

                return sqlStatement.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("End InsertDocType"); }
            }
        }

        /// <summary>
        /// Writes an InputDefinitions row. It stores the ID, InputID and Description as separate
        /// columns and also stores the whole object, serialized, in InputXML.
        /// </summary>
        public static string InsertInputDefinition(InputDefinition inputDefinition, string userName)
        {
            if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("Start InsertInputDefinition"); }
            try
            {
                var sqlStatement = new StringBuilder();
                var fromTableColumns = new StringBuilder();
                var fromTableValues = new StringBuilder();

                fromTableColumns.Append("InputGuid, ");
                fromTableColumns.Append("InputId, ");
                fromTableColumns.Append("InputDescription, ");
                fromTableColumns.Append("InputXML, ");
                fromTableColumns.Append("CreatedDate, ");
                fromTableColumns.Append("UpdatedDate, ");
                fromTableColumns.Append("UpdatedBy ");

                // The serialized text receives the same sanitising and quoting as the plain
                // fields. Whatever RemoveHarmfulSQLCharacters changes in it is also changed in the
                // stored InputXML.
                var serializeInputItem = inputDefinition.Serialize<InputDefinition>(null);

                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(inputDefinition.ID)));
                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(inputDefinition.InputID)));
                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(inputDefinition.Description)));
                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(serializeInputItem)));
                fromTableValues.Append(string.Format("{0},", "getDate()"));
                fromTableValues.Append(string.Format("{0},", "getDate()"));
                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(userName)));

                sqlStatement.AppendLine(string.Format("INSERT INTO {0}", "InputDefinitions"));
                sqlStatement.AppendLine(string.Format("({0})", fromTableColumns.ToString().TrimEnd(',')));
                sqlStatement.AppendLine("VALUES");
                sqlStatement.AppendLine(string.Format("({0})", fromTableValues.ToString().TrimEnd(',')));
                sqlStatement.AppendLine(";");

                return sqlStatement.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("End InsertInputDefinition"); }
            }
        }

        /// <summary>
        /// Writes a MapPresenterLayers row with nine quoted text fields, including GeoJson as text,
        /// followed by the two getDate() timestamps and the user name: twelve columns in all.
        /// </summary>
        public static string InsertMapPresenterLayer(MapPresenterLayer mapPresenterLayer, string userName)
        {
            if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("Start InsertMapPresenterLayer"); }
            try
            {
                var sqlStatement = new StringBuilder();
                var fromTableColumns = new StringBuilder();
                var fromTableValues = new StringBuilder();

                fromTableColumns.Append("MapPresenterLayerId, ");
                fromTableColumns.Append("Caption, ");
                fromTableColumns.Append("Description, ");
                fromTableColumns.Append("GeoJson, ");
                fromTableColumns.Append("MappingId, ");
                fromTableColumns.Append("MappingName, ");
                fromTableColumns.Append("Dimension, ");
                fromTableColumns.Append("Hierarchy, ");
                fromTableColumns.Append("UniqueNameTemplate, ");
                fromTableColumns.Append("CreatedDate, ");
                fromTableColumns.Append("UpdatedDate, ");
                fromTableColumns.Append("UpdatedBy ");

                mapPresenterLayer.Serialize<MapPresenterLayer>(null);

                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(mapPresenterLayer.ID)));
                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(mapPresenterLayer.Caption)));
                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(mapPresenterLayer.Description)));
                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(mapPresenterLayer.GeoJson)));
                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(mapPresenterLayer.MappingId)));
                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(mapPresenterLayer.MappingName)));
                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(mapPresenterLayer.Dimension)));
                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(mapPresenterLayer.Hierarchy)));
                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(mapPresenterLayer.UniqueNameTemplate)));
                fromTableValues.Append(string.Format("{0},", "getDate()"));
                fromTableValues.Append(string.Format("{0},", "getDate()"));
                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(userName)));

                sqlStatement.AppendLine(string.Format("INSERT INTO {0}", "MapPresenterLayers"));
                sqlStatement.AppendLine(string.Format("({0})", fromTableColumns.ToString().TrimEnd(',')));
                sqlStatement.AppendLine("VALUES");
                sqlStatement.AppendLine(string.Format("({0})", fromTableValues.ToString().TrimEnd(',')));
                sqlStatement.AppendLine(";");

                return sqlStatement.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("End InsertMapPresenterLayer"); }
            }
        }

        /// <summary>
        /// Writes a TextStyles row. Non-null isSystemElement and systemElementNoOverride arguments
        /// take precedence over the textStyle's own properties, so a caller can force these flags
        /// without changing the object.
        /// </summary>
        public static string InsertTextStyle(TextStyle textStyle, string userName, bool? isSystemElement = null, bool? systemElementNoOverride = null)
        {
            if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("Start InsertTextStyle"); }
            try
            {
                var sqlStatement = new StringBuilder();
                var fromTableColumns = new StringBuilder();
                var fromTableValues = new StringBuilder();

                fromTableColumns.Append("Id, ");
                fromTableColumns.Append("Description, ");
                fromTableColumns.Append("IsSystemElement, ");

                // This condition must stay identical to the one guarding the value below. If both
                // the argument and textStyle.SystemElementNoOverride are null, the column and
                // value are both left out (six of each); otherwise both are included (seven of
                // each).
                if (systemElementNoOverride.HasValue)
                {
                    fromTableColumns.Append("SystemElementNoOverride, ");
                }
                else if (textStyle.SystemElementNoOverride.HasValue)
                {
                    fromTableColumns.Append("SystemElementNoOverride, ");
                }

                fromTableColumns.Append("CreatedDate, ");
                fromTableColumns.Append("UpdatedDate, ");
                fromTableColumns.Append("UpdatedBy ");

                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(textStyle.ID)));
                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(textStyle.Description)));

                // IsSystemElement is always written. For example, isSystemElement = false with
                // textStyle.IsSystemElement = true writes 'False'; a null argument falls back to
                // the property.
                if (isSystemElement.HasValue)
                {
                    // Formatting a bool? that has a value produces the same True or False text as
                    // the plain bool.
                    fromTableValues.Append(string.Format("'{0}',", isSystemElement));
                }
                else
                {
                    fromTableValues.Append(string.Format("'{0}',", textStyle.IsSystemElement));
                }

                if (systemElementNoOverride.HasValue)
                {
                    fromTableValues.Append(string.Format("'{0}',", systemElementNoOverride.Value));
                }
                else if (textStyle.SystemElementNoOverride.HasValue)
                {
                    fromTableValues.Append(string.Format("'{0}',", textStyle.SystemElementNoOverride.Value));
                }

                fromTableValues.Append(string.Format("{0},", "getDate()"));
                fromTableValues.Append(string.Format("{0},", "getDate()"));
                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(userName)));

                sqlStatement.AppendLine(string.Format("INSERT INTO {0}", "TextStyles"));
                sqlStatement.AppendLine(string.Format("({0})", fromTableColumns.ToString().TrimEnd(',')));
                sqlStatement.AppendLine("VALUES");
                sqlStatement.AppendLine(string.Format("({0})", fromTableValues.ToString().TrimEnd(',')));
                sqlStatement.AppendLine(";");

                return sqlStatement.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("End InsertTextStyle"); }
            }
        }

        /// <summary>
        /// Writes a GlobalVariables row. Unlike the other methods, it also fills CreatedBy, so
        /// userName is written twice: as creator and as last updater.
        /// </summary>
        public static string InsertGlobalVariable(GlobalVariable globalVariable, string userName)
        {
            if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("Start InsertGlobalVariable"); }
            try
            {
                var sqlStatement = new StringBuilder();
                var fromTableColumns = new StringBuilder();
                var fromTableValues = new StringBuilder();

                fromTableColumns.Append("[VariableID], ");
                fromTableColumns.Append("[VariableDescription], ");
                fromTableColumns.Append("[VariableValue], ");
                fromTableColumns.Append("[VariableType], ");
                fromTableColumns.Append("CreatedDate, ");
                fromTableColumns.Append("CreatedBy, ");
                fromTableColumns.Append("UpdatedDate, ");
                fromTableColumns.Append("UpdatedBy ");

                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(globalVariable.VariableID)));
                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(globalVariable.VariableDescription)));
                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(globalVariable.VariableValue)));
                // VariableType is stored as its ToString text, sanitised and quoted like the other
                // strings.
                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(globalVariable.VariableType.ToString())));
                fromTableValues.Append(string.Format("{0},", "getDate()"));
                // The value order CreatedDate, CreatedBy, UpdatedDate, UpdatedBy follows the
                // column order declared above.
                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(userName)));
                fromTableValues.Append(string.Format("{0},", "getDate()"));
                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(userName)));

                sqlStatement.AppendLine(string.Format("INSERT INTO {0}", "GlobalVariables"));
                sqlStatement.AppendLine(string.Format("({0})", fromTableColumns.ToString().TrimEnd(',')));
                sqlStatement.AppendLine("VALUES");
                sqlStatement.AppendLine(string.Format("({0})", fromTableValues.ToString().TrimEnd(',')));
                sqlStatement.AppendLine(";");
                // AppendLine(string.Empty) adds one more line break after the semicolon.
                sqlStatement.AppendLine(string.Empty);

                return sqlStatement.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("End InsertGlobalVariable"); }
            }
        }

        /// <summary>
        /// Writes a Filters row tagged STANDARD. A non-blank folderId overrides filter.Folder, and
        /// the two bool? arguments override the filter's own flags. No semicolon is added here; the
        /// builder goes to HandleAddedAndRemovedFilters, which may append further text.
        /// </summary>
        public static string InsertFilter(Filter filter,
                                          string folderId = null,
                                          bool? isSystemElement = null,
                                          bool? systemElementNoOverride = null)
        {
            if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("Start InsertFilter"); }
            try
            {
                StringBuilder sqlStatement = new StringBuilder();
                StringBuilder fromTableColumns = new StringBuilder();
                StringBuilder fromTableValues = new StringBuilder();

                // The object's Caption goes to FilterName and its Name goes to InternalName, as
                // the value lines below show.
                fromTableColumns.Append("FilterID, ");
                fromTableColumns.Append("FilterName, ");
                fromTableColumns.Append("InternalName,");
                fromTableColumns.Append("FilterDescription, ");
                fromTableColumns.Append("CachePolicy, ");
                fromTableColumns.Append("FilterXML, ");
                fromTableColumns.Append("IsSystemElement, ");

                // This condition mirrors the value condition below, so the column count (17 or 18)
                // always equals the value count.
                if (systemElementNoOverride.HasValue)
                {
                    fromTableColumns.Append("SystemElementNoOverride, ");
                }
                else if (filter.SystemElementNoOverride.HasValue)
                {
                    fromTableColumns.Append("SystemElementNoOverride, ");
                }

                // The values for the remaining columns, in order, are: Hidden, LastSaved, folder,
                // Query ID, FilterGroup ID, Active, LastSaved, LastSavedBy, SortOrder and the type
                // text.
                fromTableColumns.Append("Hidden, ");
                fromTableColumns.Append("CreatedDate, ");
                fromTableColumns.Append("FolderID, ");
                fromTableColumns.Append("QueryID, ");
                fromTableColumns.Append("FilterGroupID, ");
                fromTableColumns.Append("Active, ");
                fromTableColumns.Append("UpdatedDate, ");
                fromTableColumns.Append("UpdatedBy, ");
                fromTableColumns.Append("FilterSortOrder, ");
                fromTableColumns.Append("FilterTypeID ");

                // The complete filter is serialized into FilterXML, next to the individual
                // columns.
                var serializeFilter = filter.Serialize<Filter>(null);

                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(filter.ID)));
                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(filter.Caption)));
                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(filter.Name)));
                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(filter.Description)));
                // The enum's numeric value is stored unquoted. Renumbering CachePolicy members
                // would change what existing rows mean.
                fromTableValues.Append(string.Format("{0}, ", (int) filter.CachePolicy));
                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(serializeFilter)));

                if (isSystemElement.HasValue)
                {
                    fromTableValues.Append(string.Format("'{0}',", isSystemElement));
                }
                else
                {
                    fromTableValues.Append(string.Format("'{0}',", filter.IsSystemElement));
                }

                if (systemElementNoOverride.HasValue)
                {
                    fromTableValues.Append(string.Format("'{0}',", systemElementNoOverride.Value));
                }
                else if (filter.SystemElementNoOverride.HasValue)
                {
                    fromTableValues.Append(string.Format("'{0}',", filter.SystemElementNoOverride.Value));
                }

                // AppendLine puts a line break inside the VALUES list after this value, which SQL
                // treats as whitespace. Hidden is the result of Utilities.BoolToInt, wrapped in
                // quotes.
                fromTableValues.AppendLine(string.Format("'{0}',", Utilities.BoolToInt(filter.Hidden)));
                // CreatedDate comes from filter.LastSaved, and UpdatedDate comes from it again
                // further down. Filters therefore store the object's own timestamp rather than
                // getDate().
                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(filter.LastSaved)));

                // Folder precedence: folderId if it is not null, empty or whitespace, else
                // filter.Folder if it is not null or empty, else an unquoted NULL. A
                // whitespace-only filter.Folder is still written, because the fallback uses
                // IsNullOrEmpty.
                if (!string.IsNullOrWhiteSpace(folderId))
                {
                    fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(folderId)));
                }
                else if (!string.IsNullOrEmpty(filter.Folder))
                {
                    fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(filter.Folder)));
                }
                else
                {
                    fromTableValues.Append(string.Format("NULL,"));
                }

                // A missing Query or FilterGroup becomes SQL NULL; otherwise its ID is written as
                // quoted text.
                if (filter.Query != null)
                {
                    fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(filter.Query.ID)));
                }
                else
                {
                    fromTableValues.Append(string.Format("NULL,"));
                }

                if (filter.FilterGroup != null)
                {
                    fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(filter.FilterGroup.ID)));
                }
                else
                {
                    fromTableValues.Append(string.Format("NULL,"));
                }

                // Active is the BoolToInt result written unquoted, unlike Hidden.
                fromTableValues.Append(string.Format("{0},", Utilities.BoolToInt(filter.Active)));
                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(filter.LastSaved)));
                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(filter.LastSavedBy)));
                fromTableValues.Append(string.Format("{0}, ", filter.SortOrder.ToString()));
                // FilterType.Standard.ToString().ToUpper() yields "STANDARD". This last value ends
                // with a space, not a comma, so the TrimEnd(',') below strips nothing.
                fromTableValues.Append(string.Format("'{0}' ", FilterType.Standard.ToString().ToUpper()));

                // No semicolon follows this INSERT; the statement text ends at the closing
                // parenthesis unless HandleAddedAndRemovedFilters appends more.
                sqlStatement.AppendLine(string.Format("INSERT INTO {0}", "Filters"));
                sqlStatement.AppendLine(string.Format("({0})", fromTableColumns.ToString().TrimEnd(',')));
                sqlStatement.AppendLine("VALUES");
                sqlStatement.AppendLine(string.Format("({0})", fromTableValues.ToString().TrimEnd(',')));

                // The same builder is passed along, so anything HandleAddedAndRemovedFilters
                // appends comes after the completed INSERT in the returned string.
                HandleAddedAndRemovedFilters(filter, sqlStatement);

                return sqlStatement.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("End InsertFilter"); }
            }
        }

        /// <summary>
        /// Writes a Filters row tagged CONTEXT. Compared with InsertFilter, it has no CachePolicy,
        /// FilterGroupID, Active or FilterSortOrder columns. QueryID is always NULL, and nothing is
        /// appended after the INSERT, not even a semicolon.
        /// </summary>
        public static string InsertContextFilter(ContextFilter contextFilter,
                                                 string folderId = null,
                                                 bool? isSystemElement = null,
                                                 bool? systemElementNoOverride = null)
        {
            if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("Start InsertFilter"); }
            try
            {
                StringBuilder sqlStatement = new StringBuilder();
                StringBuilder fromTableColumns = new StringBuilder();
                StringBuilder fromTableValues = new StringBuilder();

                fromTableColumns.Append("FilterID, ");
                fromTableColumns.Append("FilterName, ");
                fromTableColumns.Append("InternalName,");
                fromTableColumns.Append("FilterDescription, ");
                fromTableColumns.Append("FilterXML, ");
                fromTableColumns.Append("IsSystemElement, ");

                // This mirrors the value condition below, giving 13 or 14 columns to match the
                // same number of values.
                if (systemElementNoOverride.HasValue)
                {
                    fromTableColumns.Append("SystemElementNoOverride, ");
                }
                else if (contextFilter.SystemElementNoOverride.HasValue)
                {
                    fromTableColumns.Append("SystemElementNoOverride, ");
                }

                // This column order (Hidden, CreatedDate, UpdatedDate, FolderID, QueryID,
                // UpdatedBy, FilterTypeID) differs from InsertFilter's, and the values below
                // follow it position by position.
                fromTableColumns.Append("Hidden, ");
                fromTableColumns.Append("CreatedDate, ");
                fromTableColumns.Append("UpdatedDate, ");
                fromTableColumns.Append("FolderID, ");
                fromTableColumns.Append("QueryID, ");
                fromTableColumns.Append("UpdatedBy, ");
                fromTableColumns.Append("FilterTypeID ");

                // As in InsertFilter, the whole object is serialized into FilterXML.
                var serializeFilter = contextFilter.Serialize<ContextFilter>(null);

                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(contextFilter.ID)));
                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(contextFilter.Caption)));
                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(contextFilter.Name)));
                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(contextFilter.Description)));
                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(serializeFilter)));

                if (isSystemElement.HasValue)
                {
                    fromTableValues.Append(string.Format("'{0}',", isSystemElement));
                }
                else
                {
                    fromTableValues.Append(string.Format("'{0}',", contextFilter.IsSystemElement));
                }

                if (systemElementNoOverride.HasValue)
                {
                    fromTableValues.Append(string.Format("'{0}',", systemElementNoOverride.Value));
                }
                else if (contextFilter.SystemElementNoOverride.HasValue)
                {
                    fromTableValues.Append(string.Format("'{0}',", contextFilter.SystemElementNoOverride.Value));
                }

                // AppendLine again places a line break inside the VALUES list after the quoted
                // Hidden value.
                fromTableValues.AppendLine(string.Format("'{0}',", Utilities.BoolToInt(contextFilter.Hidden)));
                // LastSaved fills both CreatedDate and UpdatedDate, which are adjacent columns
                // here.
                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(contextFilter.LastSaved)));
                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(contextFilter.LastSaved)));

                // Same folder precedence as in InsertFilter: folderId, then contextFilter.Folder,
                // then NULL.
                if (!string.IsNullOrWhiteSpace(folderId))
                {
                    fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(folderId)));
                }
                else if (!string.IsNullOrEmpty(contextFilter.Folder))
                {
                    fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(contextFilter.Folder)));
                }
                else
                {
                    fromTableValues.Append(string.Format("NULL,"));
                }

                // QueryID is written as NULL for every context filter.
                fromTableValues.Append(string.Format("NULL,"));
                // UpdatedBy comes from the object's LastSavedBy; this method takes no userName
                // parameter.
                fromTableValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(contextFilter.LastSavedBy)));
                // "CONTEXT" is the upper-cased enum name and ends with a space, so the
                // TrimEnd(',') below strips nothing.
                fromTableValues.Append(string.Format("'{0}' ", FilterType.Context.ToString().ToUpper()));

                sqlStatement.AppendLine(string.Format("INSERT INTO {0}", "Filters"));
                sqlStatement.AppendLine(string.Format("({0})", fromTableColumns.ToString().TrimEnd(',')));
                sqlStatement.AppendLine("VALUES");
                sqlStatement.AppendLine(string.Format("({0})", fromTableValues.ToString().TrimEnd(',')));

                return sqlStatement.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("End InsertFilter"); }
            }
        }
    }
}
