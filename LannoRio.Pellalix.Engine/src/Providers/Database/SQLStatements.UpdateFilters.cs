/*
 * Builds SQL Server statement text that updates stored report-definition items: map presenter
 * layers, text styles, palettes and their colors, global variables, filters and context filters.
 * Each public method reads a model object, passes its text values through
 * RemoveHarmfulSQLCharacters, and puts them in single-quoted literals. It gathers SET assignments
 * and WHERE conditions in separate StringBuilders and joins them into one returned batch. Nothing
 * here runs the SQL, and no builder outlives a call. Filter updates can add an UpdatedDate check
 * for concurrent saves and, for plain filters, link-table statements from
 * HandleAddedAndRemovedFilters, and they end with the _raiseError text.
 */
using System;
using System.Reflection;
using System.Text;
using Microsoft.Extensions.Logging;
using Pellalix.Common.Utilities;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;

namespace LannoRio.Pellalix.Engine.Providers.Database
{
    public static partial class SQLStatements
    {
        /// <summary>
        /// Builds one UPDATE for the MapPresenterLayers row whose MapPresenterLayerId equals the
        /// layer's ID. All eight descriptive columns are written on every call, so whatever
        /// RemoveHarmfulSQLCharacters returns for an empty property replaces the stored value.
        /// UpdatedDate comes from the server clock and no timestamp is compared.
        /// </summary>
        public static string UpdateMapPresenterLayer(MapPresenterLayer mapPresenterLayer, string userName)
        {
            // The IsEnabled guard means the reflection lookup of the method name and the message
            // text are only built when debug logging is on; the matching End entry is written in
            // finally whether the method returns or throws.
            if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug($"Start {MethodBase.GetCurrentMethod().Name}"); };
            try
            {
                // sbValues gathers the SET assignments, sbWhere the key condition and sbSet the
                // finished statement; the last assignment, UpdatedDate, is appended without a
                // trailing comma so the SET list is complete as written.
                StringBuilder sbSet = new StringBuilder();
                StringBuilder sbValues = new StringBuilder();
                StringBuilder sbWhere = new StringBuilder();

                string source = StringFunctions.Serialize(mapPresenterLayer);
                // Values are embedded as quoted literals, not parameters, so each string goes
                // through RemoveHarmfulSQLCharacters before it is placed between the quotes.
                sbValues.AppendLine($"Caption = '{RemoveHarmfulSQLCharacters(mapPresenterLayer.Caption)}',");
                sbValues.AppendLine($"Description = '{RemoveHarmfulSQLCharacters(mapPresenterLayer.Description)}',");
                sbValues.AppendLine($"GeoJson = '{RemoveHarmfulSQLCharacters(mapPresenterLayer.GeoJson)}',");
                sbValues.AppendLine($"MappingId = '{RemoveHarmfulSQLCharacters(mapPresenterLayer.MappingId)}',");
                sbValues.AppendLine($"MappingName = '{RemoveHarmfulSQLCharacters(mapPresenterLayer.MappingName)}',");
                sbValues.AppendLine($"Dimension = '{RemoveHarmfulSQLCharacters(mapPresenterLayer.Dimension)}',");
                sbValues.AppendLine($"Hierarchy = '{RemoveHarmfulSQLCharacters(mapPresenterLayer.Hierarchy)}',");
                sbValues.AppendLine($"UniqueNameTemplate = '{RemoveHarmfulSQLCharacters(mapPresenterLayer.UniqueNameTemplate)}',");
                sbValues.AppendLine($"UpdatedBy = '" + RemoveHarmfulSQLCharacters(userName) + "', ");
                // GetDate() is emitted unquoted, so the database server's clock sets UpdatedDate
                // rather than any value from the caller.
                sbValues.AppendLine($"UpdatedDate = Convert(DateTime,GetDate(),121)");

                // The ID is turned into text first so it can go through the same helper; the
                // statement matches on this key alone.
                sbWhere.AppendLine($"MapPresenterLayerId = '{RemoveHarmfulSQLCharacters(mapPresenterLayer.ID.ToString())}'");

                sbSet.AppendLine($"UPDATE MapPresenterLayers");
                sbSet.AppendLine($"SET {sbValues.ToString().TrimEnd(',')}");
                sbSet.AppendLine($"WHERE {sbWhere.ToString().TrimEnd(',')};");

                return sbSet.ToString();
            }
            catch (Exception ex)
            {
                // A bare throw rethrows with the original stack trace, and the finally block still
                // logs the End entry.
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug($"End {MethodBase.GetCurrentMethod().Name}"); };
            }
        }

        /// <summary>
        /// Updates a TextStyles row found by ID, setting only Description, the two system-element
        /// flags and the audit columns. The optional arguments let a caller force the flags
        /// regardless of what the model holds.
        /// </summary>
        public static string UpdateTextStyle(TextStyle textStyle, string userName, bool? isSystemElement = null, bool? systemElementNoOverride = null)
        {
            if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug($"Start {MethodBase.GetCurrentMethod().Name}"); };
            try
            {
                StringBuilder sbSet = new StringBuilder();
                StringBuilder sbValues = new StringBuilder();
                StringBuilder sbWhere = new StringBuilder();

                sbValues.AppendLine($"Description = '{RemoveHarmfulSQLCharacters(textStyle.Description)}',");

                // A bool interpolates as True or False, so for example isSystemElement = true
                // writes IsSystemElement = 'True' even when textStyle.IsSystemElement is false. A
                // null argument falls back to the model value, so this column is written on both
                // paths.
                if (isSystemElement != null)
                {
                    sbValues.AppendLine($"IsSystemElement = '{isSystemElement}',");
                }
                else
                {
                    sbValues.AppendLine($"IsSystemElement = '{textStyle.IsSystemElement}',");
                }

                // Unlike IsSystemElement, this column can be left out. When both the argument and
                // the model value are null, no assignment is emitted and the stored value stays
                // unchanged.
                if (systemElementNoOverride != null)
                {
                    sbValues.AppendLine($"SystemElementNoOverride = '{systemElementNoOverride}',");
                }
                else if (textStyle.SystemElementNoOverride != null)
                {
                    sbValues.AppendLine($"SystemElementNoOverride = '{textStyle.SystemElementNoOverride}',");
                }

                sbValues.AppendLine($"UpdatedBy = '" + RemoveHarmfulSQLCharacters(userName) + "', ");
                sbValues.AppendLine($"UpdatedDate = Convert(DateTime,GetDate(),121)");

                // Only the ID column is matched; no concurrency check on UpdatedDate is made for
                // text styles.
                sbWhere.AppendLine($"ID = '{RemoveHarmfulSQLCharacters(textStyle.ID.ToString())}'");


                sbSet.AppendLine($"UPDATE TextStyles");
                sbSet.AppendLine($"SET {sbValues.ToString().TrimEnd(',')}");
                sbSet.AppendLine($"WHERE {sbWhere.ToString().TrimEnd(',')};");

                return sbSet.ToString();
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug($"End {MethodBase.GetCurrentMethod().Name}"); };
            }
        }

        /// <summary>
        /// Emits a multi-statement batch: an UPDATE of the Palettes row, a DELETE of every
        /// PaletteColors row for that PaletteID, then one INSERT per entry in palette.Colors. The
        /// color set in the database therefore ends up exactly as listed on the model.
        /// </summary>
        public static string UpdatePalette(Palette palette, string oldTimeStamp, string userName)
        {
            if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug($"Start {MethodBase.GetCurrentMethod().Name}"); };
            try
            {
                StringBuilder sbSQL = new StringBuilder();
                StringBuilder sbSet = new StringBuilder();
                StringBuilder sbWhere = new StringBuilder();

                // PaletteID appears in SET and WHERE with the same value, so the key itself is not
                // changed by the statement.
                sbSet.AppendLine($"PaletteID = '{RemoveHarmfulSQLCharacters(palette.PaletteID)}',");
                sbSet.AppendLine($"PaletteDescription = '{RemoveHarmfulSQLCharacters(palette.PaletteDescription)}',");          
                // IsStandardPalette is written as the quoted text True or False.
                sbSet.AppendLine($"IsStandardPalette = '{palette.IsStandardPalette}',");
                sbSet.AppendLine($"UpdatedBy = '" + RemoveHarmfulSQLCharacters(userName) + "', ");
                sbSet.AppendLine($"UpdatedDate = Convert(DateTime,GetDate(),121)");

                sbWhere.AppendLine($"PaletteID = '{RemoveHarmfulSQLCharacters(palette.PaletteID)}'");

                sbSQL.AppendLine($"UPDATE Palettes");
                sbSQL.AppendLine($"SET {sbSet.ToString().TrimEnd(',')}");
                sbSQL.AppendLine($"WHERE {sbWhere.ToString().TrimEnd(',')};");
                sbSQL.AppendLine($";");

                //Delete all PaletteColors and then reinsert the ones that currently has been saved (a way to update colors)

                sbSQL.AppendLine($"DELETE FROM {"[dbo].[PaletteColors]"} WHERE PaletteID = '{RemoveHarmfulSQLCharacters(palette.PaletteID)}';");
                // palette.Colors must not be null, as foreach over null throws a
                // NullReferenceException. An empty list leaves the palette with no color rows
                // after the DELETE. For example, three colors give one UPDATE, one DELETE and
                // three INSERT statements.
                foreach (SystemColor systemColor in palette.Colors)
                {
                    // Fresh builders per color keep one INSERT's column and value lists from
                    // running into the next.
                    StringBuilder sbColumnNames = new StringBuilder();
                    StringBuilder sbColumnValues = new StringBuilder();

                    sbColumnNames.Append($"[PaletteID], ");
                    sbColumnNames.Append($"[ColorID], ");
                    sbColumnNames.Append("CreatedDate, ");
                    sbColumnNames.Append("CreatedBy, ");
                    sbColumnNames.Append("UpdatedDate, ");
                    // The column list names six columns in the same order as the six values
                    // appended below; UpdatedBy carries no comma.
                    sbColumnNames.Append("UpdatedBy ");

                    sbColumnValues.Append($"'{RemoveHarmfulSQLCharacters(palette.PaletteID)}',");
                    sbColumnValues.Append($"'{RemoveHarmfulSQLCharacters(systemColor.ColorID.ToString())}',");

                    // getDate() is written unquoted so the server evaluates it; CreatedDate and
                    // UpdatedDate both get a call, while CreatedBy and UpdatedBy both take
                    // userName.
                    sbColumnValues.Append($"{"getDate()"},");
                    sbColumnValues.Append($"'{RemoveHarmfulSQLCharacters(userName)}',");
                    sbColumnValues.Append($"{"getDate()"},");
                    // Every value is followed by a comma and Append adds no line break, so
                    // TrimEnd(',') in the INSERT below strips only the last one. For example,
                    // "...,'alice'," becomes "...,'alice'".
                    sbColumnValues.Append($"'{RemoveHarmfulSQLCharacters(userName)}',");

                    sbSQL.AppendLine($"INSERT INTO {"PaletteColors"}");
                    sbSQL.AppendLine($"({sbColumnNames.ToString().TrimEnd(',')})");
                    sbSQL.AppendLine($"VALUES");
                    sbSQL.AppendLine($"({sbColumnValues.ToString().TrimEnd(',')})");
                    sbSQL.AppendLine($";");
                }
                return sbSQL.ToString();
            }

            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug($"End {MethodBase.GetCurrentMethod().Name}"); };
            }
        }

        /// <summary>
        /// Produces the same UPDATE of the Palettes row as UpdatePalette but emits no DELETE or
        /// INSERT, so existing PaletteColors rows remain as they are.
        /// </summary>
        public static string UpdatePaletteSimple(Palette palette, string oldTimeStamp, string userName)
        {
            if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug($"Start {MethodBase.GetCurrentMethod().Name}"); };
            try
            {
                StringBuilder sbSQL = new StringBuilder();
                StringBuilder sbSet = new StringBuilder();
                StringBuilder sbWhere = new StringBuilder();

                sbSet.AppendLine($"PaletteID = '{RemoveHarmfulSQLCharacters(palette.PaletteID)}',");
                sbSet.AppendLine($"PaletteDescription = '{RemoveHarmfulSQLCharacters(palette.PaletteDescription)}',");
                sbSet.AppendLine($"IsStandardPalette = '{palette.IsStandardPalette}',");
                sbSet.AppendLine($"UpdatedBy = '" + RemoveHarmfulSQLCharacters(userName) + "', ");
                sbSet.AppendLine($"UpdatedDate = Convert(DateTime,GetDate(),121)");

                sbWhere.AppendLine($"PaletteID = '{RemoveHarmfulSQLCharacters(palette.PaletteID)}'");

                sbSQL.AppendLine($"UPDATE Palettes");
                sbSQL.AppendLine($"SET {sbSet.ToString().TrimEnd(',')}");
                sbSQL.AppendLine($"WHERE {sbWhere.ToString().TrimEnd(',')};");
                sbSQL.AppendLine($";");
                return sbSQL.ToString();
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug($"End {MethodBase.GetCurrentMethod().Name}"); };
            }
        }

        /// <summary>
        /// Despite the name, emits a single INSERT into PaletteColors rather than an UPDATE. Unlike
        /// the inserts in UpdatePalette, it supplies PaletteColorID from the model, and it deletes
        /// nothing first.
        /// </summary>
        public static string UpdatePaletteColor(PaletteColor paletteColor, string oldTimeStamp, string userName)
        {
            if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug($"Start {MethodBase.GetCurrentMethod().Name}"); };
            try
            {
                StringBuilder sbSQL = new StringBuilder();
                StringBuilder sbColumnNames = new StringBuilder();
                StringBuilder sbColumnValues = new StringBuilder();

                // Column order must stay aligned with the value order below: PaletteColorID,
                // PaletteID, ColorID, then the four audit columns.
                sbColumnNames.Append($"[PaletteColorID], ");
                sbColumnNames.Append($"[PaletteID], ");
                sbColumnNames.Append($"[ColorID], ");
                sbColumnNames.Append("CreatedDate, ");
                sbColumnNames.Append("CreatedBy, ");
                sbColumnNames.Append("UpdatedDate, ");
                sbColumnNames.Append("UpdatedBy ");

                // As in UpdatePalette, each value ends with a comma, and the trailing one after
                // the last userName is removed by TrimEnd(',') when the VALUES list is written.
                sbColumnValues.Append($"'{RemoveHarmfulSQLCharacters(paletteColor.PaletteColorId)}',");
                sbColumnValues.Append($"'{RemoveHarmfulSQLCharacters(paletteColor.PaletteId)}',");
                sbColumnValues.Append($"'{RemoveHarmfulSQLCharacters(paletteColor.ColorId.ToString())}',");

                sbColumnValues.Append($"{"getDate()"},");
                sbColumnValues.Append($"'{RemoveHarmfulSQLCharacters(userName)}',");
                sbColumnValues.Append($"{"getDate()"},");
                sbColumnValues.Append($"'{RemoveHarmfulSQLCharacters(userName)}',");

                sbSQL.AppendLine($"INSERT INTO {"PaletteColors"}");
                sbSQL.AppendLine($"({sbColumnNames.ToString().TrimEnd(',')})");
                sbSQL.AppendLine($"VALUES");
                sbSQL.AppendLine($"({sbColumnValues.ToString().TrimEnd(',')})");
                sbSQL.AppendLine($";");
 
                return sbSQL.ToString();
            }

            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug($"End {MethodBase.GetCurrentMethod().Name}"); };
            }
        }

        /// <summary>
        /// Updates description, value and type of the GlobalVariables row whose VariableID equals
        /// globalVariable.ID. The audit columns take userName and the server clock, and no
        /// timestamp check is made.
        /// </summary>
        public static string UpdateGlobalVariable(GlobalVariable globalVariable, string oldTimeStamp, string userName)
        {
            if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug($"Start {MethodBase.GetCurrentMethod().Name}"); };
            try
            {
                StringBuilder sbSQL = new StringBuilder();
                StringBuilder sbSet = new StringBuilder();
                StringBuilder sbWhere = new StringBuilder();

                sbSet.AppendLine($"VariableDescription = '{RemoveHarmfulSQLCharacters(globalVariable.VariableDescription)}',");
                sbSet.AppendLine($"VariableValue = '{RemoveHarmfulSQLCharacters(globalVariable.VariableValue)}',");
                // VariableType is stored as whatever text its ToString returns.
                sbSet.AppendLine($"VariableType = '{RemoveHarmfulSQLCharacters(globalVariable.VariableType.ToString())}',");
                sbSet.AppendLine($"UpdatedBy = '" + RemoveHarmfulSQLCharacters(userName) + "', ");
                sbSet.AppendLine($"UpdatedDate = Convert(DateTime,GetDate(),121)");

                sbWhere.AppendLine($"VariableID = '{RemoveHarmfulSQLCharacters(globalVariable.ID)}'");

                sbSQL.AppendLine($"UPDATE GlobalVariables");
                sbSQL.AppendLine($"SET {sbSet.ToString().TrimEnd(',')}");
                sbSQL.AppendLine($"WHERE {sbWhere.ToString().TrimEnd(',')};");

                return sbSQL.ToString();
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug($"End {MethodBase.GetCurrentMethod().Name}"); };
            }
        }

        /// <summary>
        /// Writes a Filters row both as separate columns and as the full serialized filter in
        /// FilterXML. It can add an optimistic concurrency check, then appends report-link
        /// statements and the _raiseError text. The optional folderId and system-element arguments
        /// override the matching model values when supplied.
        /// </summary>
        public static string UpdateFilter(Filter filter, string oldTimeStamp, bool ignoreTimeStamp, string folderId = null, bool? isSystemElement = null, bool? systemElementNoOverride = null)
        {
            if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug($"Start {MethodBase.GetCurrentMethod().Name}"); };
            try
            {
                StringBuilder sbSQL = new StringBuilder();
                StringBuilder sbSet = new StringBuilder();
                StringBuilder sbWhere = new StringBuilder();
                
                // prepare xml for storage
                string source = StringFunctions.Serialize(filter);

                // FilterName is taken from Caption and InternalName from Name, so the stored
                // column names differ from the model property names.
                sbSet.AppendLine($"FilterName = '{RemoveHarmfulSQLCharacters(filter.Caption)}',");
                sbSet.AppendLine($"InternalName = '{RemoveHarmfulSQLCharacters(filter.Name)}',");
                sbSet.AppendLine($"FilterDescription = '{RemoveHarmfulSQLCharacters(filter.Description)}',");
                sbSet.AppendLine($"FilterXML = '{RemoveHarmfulSQLCharacters(source)}',");

                if (isSystemElement != null)
                {
                    sbSet.AppendLine($"IsSystemElement = '{isSystemElement}',");
                }
                else
                {
                    sbSet.AppendLine($"IsSystemElement = '{filter.IsSystemElement}',");
                }

                if (systemElementNoOverride != null)
                {
                    sbSet.AppendLine($"SystemElementNoOverride = '{systemElementNoOverride}',");
                }
                else if (filter.SystemElementNoOverride != null)
                {
                    sbSet.AppendLine($"SystemElementNoOverride = '{filter.SystemElementNoOverride}',");
                }

                // UpdatedBy and UpdatedDate come from the filter's LastSavedBy and LastSaved
                // rather than the server clock, so the stored timestamp is the one the caller set.
                // LastSaved must be text that Convert with style 121 (yyyy-mm-dd hh:mi:ss.mmm) can
                // read, or the statement fails when run.
                sbSet.AppendLine($"UpdatedBy = '{RemoveHarmfulSQLCharacters(filter.LastSavedBy)}',");
                sbSet.AppendLine($"UpdatedDate = Convert(DateTime,'{RemoveHarmfulSQLCharacters(filter.LastSaved)}',121),");

                // A missing Query or FilterGroup writes NULL to the link column instead of keeping
                // the previous value.
                if (filter.Query != null)
                {
                    sbSet.AppendLine($"QueryID = '{RemoveHarmfulSQLCharacters(filter.Query.ID)}',");
                }
                else
                {
                    sbSet.AppendLine($"QueryID = NULL,");
                }

                if (filter.FilterGroup != null)
                {
                    sbSet.AppendLine($"FilterGroupID = '{RemoveHarmfulSQLCharacters(filter.FilterGroup.ID)}',");
                }
                else
                {
                    sbSet.AppendLine($"FilterGroupID = NULL,");
                }

                // Active and Hidden go through Utilities.BoolToInt and, like the sort order and
                // the integer value of CachePolicy, are written unquoted, unlike the quoted
                // True/False used for the system-element flags.
                sbSet.AppendLine($"Active = {Utilities.BoolToInt(filter.Active)},");
                sbSet.AppendLine($"FilterSortOrder = {filter.SortOrder.ToString()},");
                sbSet.AppendLine($"CachePolicy = {(int)filter.CachePolicy},");
                sbSet.AppendLine($"Hidden = {Utilities.BoolToInt(filter.Hidden)},");

                // A folderId argument wins unless it is null, empty or whitespace. Otherwise a
                // non-empty filter.Folder is used, and failing both FolderID becomes NULL. For
                // example, folderId "  " with Folder "F1" stores 'F1'. This is the last SET line
                // and carries no comma.
                if (!string.IsNullOrWhiteSpace(folderId))
                {
                    sbSet.AppendLine($"FolderID = '{RemoveHarmfulSQLCharacters(folderId)}'");
                }
                else if (!string.IsNullOrEmpty(filter.Folder))
                {
                    sbSet.AppendLine($"FolderID = '{RemoveHarmfulSQLCharacters(filter.Folder)}'");
                }
                else
                {
                    sbSet.AppendLine($"FolderID = NULL");
                }

                // Where-statement. 
                sbWhere.AppendLine($"FilterID = '{RemoveHarmfulSQLCharacters(filter.ID)}'");

                // Unless ignoreTimeStamp is true, the UPDATE only matches when the stored
                // UpdatedDate equals oldTimeStamp. A null or empty oldTimeStamp instead requires
                // UpdatedDate to be NULL. If another save changed UpdatedDate since the caller
                // read the row, the UPDATE affects no rows.
                if (!ignoreTimeStamp)
                {
                    if (!string.IsNullOrEmpty(oldTimeStamp))
                    {
                        sbWhere.AppendLine($"AND Convert(DateTime,UpdatedDate,121) = '{RemoveHarmfulSQLCharacters(oldTimeStamp)}'");
                    }
                    else
                    {
                        sbWhere.AppendLine($"AND UpdatedDate is null");
                    }
                }

                // The UPDATE of the filter comes first in the batch; the report-link statements
                // are added to the same sbSQL after it.
                sbSQL.AppendLine($"UPDATE Filters");
                sbSQL.AppendLine($"SET {sbSet.ToString().TrimEnd(',')}");
                sbSQL.AppendLine($"WHERE {sbWhere.ToString().TrimEnd(',')};");
                sbSQL.AppendLine($";");

                // Handle Report links
                HandleAddedAndRemovedFilters(filter, sbSQL);

                // The _raiseError text closes the batch, after the filter update and any link
                // statements.
                sbSQL.AppendLine(_raiseError);
                return sbSQL.ToString();
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug($"End {MethodBase.GetCurrentMethod().Name}"); };
            }
        }

        /// <summary>
        /// Used internally! Update Filter Query by columns instead of by XML
        /// </summary>
        /// <param name="filterId"></param>
        /// <param name="filterName"></param>
        /// <param name="filterXml"></param>
        /// <param name="filterDescription"></param>
        /// <param name="internalName"></param>
        /// <param name="updatedDate"></param>
        /// <param name="userName"></param>
        /// <returns></returns>
        public static string UpdateFilterByColumns(string filterId, string filterName, string filterXml, string filterDescription, string internalName, string updatedDate, string userName)
        {
            // Rewrites only the name, internal name, XML, description and audit columns of a
            // Filters row, matching on FilterID alone with no timestamp check. Folder, flags,
            // query, group and report links stay as stored, and the batch ends with _raiseError
            // like UpdateFilter.
            if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug($"Start {MethodBase.GetCurrentMethod().Name}"); };
            try
            {
                StringBuilder sbSQL = new StringBuilder();
                StringBuilder sbSet = new StringBuilder();
                StringBuilder sbWhere = new StringBuilder();

                sbSet.AppendLine($"FilterName = '{RemoveHarmfulSQLCharacters(filterName)}',");
                sbSet.AppendLine($"InternalName = '{RemoveHarmfulSQLCharacters(internalName)}',");
                sbSet.AppendLine($"FilterXML = '{RemoveHarmfulSQLCharacters(filterXml)}',");
                // updatedDate is a caller-supplied string that must be readable by Convert with
                // style 121.
                sbSet.AppendLine($"UpdatedDate = Convert(DateTime,'{RemoveHarmfulSQLCharacters(updatedDate)}',121),");

                // IsNullOrEmpty sends both null and "" to the NULL branch, while a whitespace-only
                // description such as " " is stored as given.
                if (!string.IsNullOrEmpty(filterDescription))
                {
                    sbSet.AppendLine($"FilterDescription = '{RemoveHarmfulSQLCharacters(filterDescription)}',");
                }
                else // Ingen description kan finnas till Queryn, men ändå finnas kvar i databasen och en update kommer att göras. Därför vill vi att den sätter tillbaks null i databasen.
                {
                    sbSet.AppendLine($"FilterDescription = NULL,");
                }
            
                // UpdatedBy is the last assignment and is written without a comma.
                sbSet.AppendLine($"UpdatedBy = '{RemoveHarmfulSQLCharacters(userName)}' ");

                sbWhere.AppendLine($"FilterID = '{RemoveHarmfulSQLCharacters(filterId)}'");

                sbSQL.AppendLine($"UPDATE Filters");
                sbSQL.AppendLine($"SET {sbSet.ToString().TrimEnd(',')}");
                sbSQL.AppendLine($"WHERE {sbWhere.ToString().TrimEnd(',')};");

                sbSQL.AppendLine(_raiseError);
                return sbSQL.ToString();
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug($"End {MethodBase.GetCurrentMethod().Name}"); };
            }
        }
        /// <summary>
        /// Sees to it that all the connection between Reports and Filters (N:N) are saved/updated
        /// </summary>
        /// <param name="Filter"></param>
        /// <param name="sbSQL"></param>
        private static void HandleAddedAndRemovedFilters(Filter Filter, StringBuilder sbSQL)
        {
            //Put added reports in ReportFilterLinks
            foreach (Report addedReport in Filter.AddedReports)
            {
                // Each added report gets a ReportFilterLinks row with a server CreatedDate and a
                // NULL DeletedDate. An UPDATE then sets that report's UpdatedDate to the current
                // time, so the new link also moves the report's own timestamp.
                sbSQL.AppendLine($"INSERT INTO [dbo].[ReportFilterLinks]");
                sbSQL.AppendLine($"([CreatedDate], [DeletedDate],[FilterID],[ReportID])");
                sbSQL.AppendLine($"VALUES( GetDate() ");
                sbSQL.AppendLine($", null");
                sbSQL.AppendLine($", '{RemoveHarmfulSQLCharacters(Filter.ID)}'");
                // The report ID is interpolated into a string first, so the helper receives text
                // whatever type ID has.
                sbSQL.AppendLine($", '{RemoveHarmfulSQLCharacters($"{addedReport.ID}")}' )");
                sbSQL.AppendLine($";");

                // For example, two added reports and one removed report give two INSERT/UPDATE
                // pairs followed by one DELETE/UPDATE pair, all appended to the caller's builder
                // after the filter UPDATE.
                sbSQL.AppendLine($"UPDATE [dbo].[Reports]");
                sbSQL.AppendLine($"SET UpdatedDate = getdate()");
                sbSQL.AppendLine($"WHERE [ReportID] = '{RemoveHarmfulSQLCharacters($"{addedReport.ID}")}'");
            }

            //Remove removed reports
            foreach (Report removedReport in Filter.RemovedReports)
            {
                //Delete from the database - we never update the database with logical deletes the only reason to keep dataflowlinks in the database is because of schedules!!!
                sbSQL.AppendLine($"DELETE FROM [dbo].[ReportFilterLinks]");
                // Matching on both FilterID and ReportID removes only this one link. Added reports
                // are handled first, so a report listed in both collections ends with its link
                // deleted.
                sbSQL.AppendLine($"WHERE [FilterID] = '{RemoveHarmfulSQLCharacters(Filter.ID)}'");
                sbSQL.AppendLine($"AND [ReportID] = '{RemoveHarmfulSQLCharacters($"{removedReport.ID}")}'");
                sbSQL.AppendLine($";");

                sbSQL.AppendLine($"UPDATE [dbo].[Reports]");
                sbSQL.AppendLine($"SET UpdatedDate = getdate()");
                sbSQL.AppendLine($"WHERE [ReportID] = '{RemoveHarmfulSQLCharacters($"{removedReport.ID}")}'");
                sbSQL.AppendLine($";");
            }
        }

        /// <summary>
        /// Update the ContextFilters
        /// </summary>
        /// <param name="contextFilter"></param>
        /// <param name="oldTimeStamp"></param>
        /// <param name="ignoreTimeStamp"></param>
        /// <param name="folderId"></param>
        /// <returns></returns>
        public static string UpdateContextFilter(ContextFilter contextFilter, string oldTimeStamp, bool ignoreTimeStamp, string folderId = null, bool? isSystemElement = null, bool? systemElementNoOverride = null)
        {
            // Uses the same Filters table and the same FilterXML, system-flag, folder and
            // timestamp rules as UpdateFilter. It sets only Hidden among the flags, writes no
            // QueryID, FilterGroupID, Active, sort order or cache policy, and appends no
            // report-link statements.
            if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug($"Start {MethodBase.GetCurrentMethod().Name}"); };
            try
            {
                StringBuilder sbSQL = new StringBuilder();
                StringBuilder sbSet = new StringBuilder();
                StringBuilder sbWhere = new StringBuilder();

                // prepare xml for storage
                string source = StringFunctions.Serialize(contextFilter);

                // As in UpdateFilter, Caption goes to FilterName and Name to InternalName, with
                // the serialized context filter stored in FilterXML.
                sbSet.AppendLine($"FilterName = '{RemoveHarmfulSQLCharacters(contextFilter.Caption)}',");
                sbSet.AppendLine($"InternalName = '{RemoveHarmfulSQLCharacters(contextFilter.Name)}',");
                sbSet.AppendLine($"FilterDescription = '{RemoveHarmfulSQLCharacters(contextFilter.Description)}',");
                sbSet.AppendLine($"FilterXML = '{RemoveHarmfulSQLCharacters(source)}',");

                if (isSystemElement != null)
                {
                    sbSet.AppendLine($"IsSystemElement = '{isSystemElement}',");
                }
                else
                {
                    sbSet.AppendLine($"IsSystemElement = '{contextFilter.IsSystemElement}',");
                }

                // The column is omitted when both the argument and
                // contextFilter.SystemElementNoOverride are null, leaving the stored value
                // unchanged.
                if (systemElementNoOverride != null)
                {
                    sbSet.AppendLine($"SystemElementNoOverride = '{systemElementNoOverride}',");
                }
                else if (contextFilter.SystemElementNoOverride != null)
                {
                    sbSet.AppendLine($"SystemElementNoOverride = '{contextFilter.SystemElementNoOverride}',");
                }

                // Hidden is written unquoted through Utilities.BoolToInt; the audit values come
                // from LastSavedBy and LastSaved, which must be readable with style 121.
                sbSet.AppendLine($"Hidden = {Utilities.BoolToInt(contextFilter.Hidden)},");
                sbSet.AppendLine($"UpdatedBy = '{RemoveHarmfulSQLCharacters(contextFilter.LastSavedBy)}',");
                sbSet.AppendLine($"UpdatedDate = Convert(DateTime,'{RemoveHarmfulSQLCharacters(contextFilter.LastSaved)}',121),");

                // Same folder precedence as UpdateFilter: a non-blank folderId, then a non-empty
                // Folder, then NULL; this line ends the SET list without a comma.
                if (!string.IsNullOrWhiteSpace(folderId))
                {
                    sbSet.AppendLine($"FolderID = '{RemoveHarmfulSQLCharacters(folderId)}'");
                }
                else if (!string.IsNullOrEmpty(contextFilter.Folder))
                {
                    sbSet.AppendLine($"FolderID = '{RemoveHarmfulSQLCharacters(contextFilter.Folder)}'");
                }
                else
                {
                    sbSet.AppendLine($"FolderID = NULL");
                }

                // Where-statement. 
                sbWhere.AppendLine($"FilterID = '{RemoveHarmfulSQLCharacters(contextFilter.ID)}'");

                // With ignoreTimeStamp false, a concurrent save that changed UpdatedDate makes the
                // UPDATE match no rows, and an empty oldTimeStamp only matches a row whose
                // UpdatedDate is NULL.
                if (!ignoreTimeStamp)
                {
                    if (!string.IsNullOrEmpty(oldTimeStamp))
                    {
                        sbWhere.AppendLine($"AND Convert(DateTime,UpdatedDate,121) = '{RemoveHarmfulSQLCharacters(oldTimeStamp)}'");
                    }
                    else
                    {
                        sbWhere.AppendLine($"AND UpdatedDate is null");
                    }
                }

                sbSQL.AppendLine($"UPDATE Filters");
                sbSQL.AppendLine($"SET {sbSet.ToString().TrimEnd(',')}");
                sbSQL.AppendLine($"WHERE {sbWhere.ToString().TrimEnd(',')};");

                // _raiseError follows the UPDATE directly, as context filters have no link
                // statements.
                sbSQL.AppendLine(_raiseError);
                return sbSQL.ToString();
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug($"End {MethodBase.GetCurrentMethod().Name}"); };
            }
        }
    }
}
