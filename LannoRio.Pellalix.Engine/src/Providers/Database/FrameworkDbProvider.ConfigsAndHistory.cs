/*
 * Reads and writes configuration rows, stored query results, email templates, map presets, folder
 * assignments, revision history and filtersets through the provider's SQL layer. Most public
 * methods follow one pattern: get a statement from SQLStatements, stop early with null, false or
 * an empty list when the statement is empty, run it through sqlQuery, then copy each DataRow field
 * by field into an engine object. When something fails, the exception text is stored in the shared
 * SQLErrorMessage property. Most methods then rethrow, while DeleteConfig, DeleteQueryResult and
 * UpdateFolderID return false instead. History cleanup runs in two steps: DoGetCleanupCandidates
 * selects (Id, RevisionDate) pairs using DaysToCleanup, and CleanupHistoryForElement turns that
 * list into one delete statement.
 */
using MongoDB.Bson;
using MongoDB.Bson.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using LannoRio.Pellalix.Engine.Result;
using LannoRio.Pellalix.Engine.Schemas.Database;
using Pellalix.Engine.Providers.Database;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Diagnostics;
using Microsoft.Extensions.Logging;
using LannoRio.Pellalix.Engine.MyPellalix.Filtersets;
using Pellalix.Common.Utilities;

namespace LannoRio.Pellalix.Engine.Providers.Database
{
    public partial class FrameworkDbProvider : BaseSqlProvider, IDbProvider, global::Pellalix.Engine.Providers.Database.IPellalixFrameworkProvider
    {
        /// <summary>
        /// Reads all Config rows on the connection the caller passes in, not on the QueryConnection
        /// property that the write methods use. The three results mean different things: null when
        /// no statement is produced, an empty list when the read returns no table, and otherwise
        /// one Config per row in table order.
        /// </summary>
        public List<General.Config> GetConfigs(global::Pellalix.Common.Olap.QueryConnection queryConnection)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start GetConfigs");
            }

            string sql = "";

            try
            {
                // The empty-statement check returns null before the list is created, so callers
                // must handle null as well as an empty list.
                sql = SQLStatements.GetConfigs();
                if (string.IsNullOrEmpty(sql)) { return null; }

                var configs = new List<Config>();

                var table = this.sqlQuery.ExecuteReadSQL(sql, queryConnection);
                if (table == null)
                    return configs;

                foreach (DataRow row in table.Rows)
                {
                    try
                    {
                        // ConfigId is read as a Guid and stored as text through Guid.ToString(),
                        // which uses the default "D" form: 32 lowercase hex digits in hyphenated
                        // groups of 8-4-4-4-12.
                        var configId = GetDataRowField<Guid>(row, "ConfigId");
                        var type = GetDataRowField<string>(row, "Type");
                        var objectType = GetDataRowField<string>(row, "ObjectType");
                        var evalTag = GetDataRowField<string>(row, "EvalTag");
                        var settingsKey = GetDataRowField<string>(row, "SettingsKey");
                        var settingsValue = GetDataRowField<string>(row, "SettingsValue");
                        var editType = GetDataRowField<string>(row, "EditType");

                        // Type and ObjectType come back as text and are turned into enum values by
                        // StringToEnum. All other columns are copied unchanged.
                        var config = new Config
                        {
                            ConfigId = configId.ToString(),
                            Type = global::Pellalix.Common.Utilities.Utilities.StringToEnum<ConfigType>(type),
                            ObjectType = global::Pellalix.Common.Utilities.Utilities.StringToEnum<ObjectType>(objectType),
                            EvalTag = evalTag,
                            SettingsKey = settingsKey,
                            SettingsValue = settingsValue,
                            EditType = editType
                        };

                        configs.Add(config);
                    }
                    catch (Exception ex)
                    {
                        // A failure on any single row is logged and rethrown, so one bad row
                        // aborts the whole read and no partial list is returned.
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }

                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug($"Read {configs.Count.ToString()} Config from the database.");
                }

                return configs;
            }
            catch (Exception ex)
            {
                // The outer catch records a readable message in SQLErrorMessage before rethrowing.
                // Callers therefore get the exception, and the text also stays on the provider for
                // later display.
                SQLErrorMessage = global::Pellalix.Common.Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End GetConfigs");
                }
            }
        }

        /// <summary>
        /// isNew chooses between the insert and update statements. The method returns false only
        /// when no statement is built. Write errors are recorded in SQLErrorMessage and then
        /// propagate to the caller.
        /// </summary>
        public bool SaveConfig(Config config, bool isNew)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug($"Start SaveConfig, isNew = {isNew}");
            }

            string sql = "";

            try
            {
                if (isNew)
                {
                    sql = SQLStatements.InsertConfig(config);
                }
                else
                {
                    sql = SQLStatements.UpdateConfig(config);
                }
                if (string.IsNullOrEmpty(sql)) { return false; }

                // Writes go through the QueryConnection property, so that connection must be set
                // before any save.
                sqlQuery.ExecuteWriteSQL(sql, QueryConnection, true);

                return true;
            }
            catch (Exception ex)
            {
                SQLErrorMessage = global::Pellalix.Common.Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End SaveConfig");
                }
            }
        }

        /// <summary>
        /// Unlike SaveConfig, a failed delete is not rethrown. The catch stores the message and
        /// returns false, so false covers both an empty statement and a failed write, and only the
        /// failure path sets SQLErrorMessage.
        /// </summary>
        public bool DeleteConfig(Config config)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start DeleteConfig");
            }

            string sql = "";

            try
            {
                sql = SQLStatements.DeleteConfig(config);
                if (string.IsNullOrEmpty(sql)) { return false; }

                sqlQuery.ExecuteWriteSQL(sql, QueryConnection, true);

                return true;
            }
            catch (Exception ex)
            {
                SQLErrorMessage = global::Pellalix.Common.Functions.GetExceptionMessage(ex);
                return false;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End DeleteConfig");
                }
            }
        }

        /// <summary>
        /// Loads one stored QueryResult together with its creator and creation time. Both out
        /// values are set to null before anything else, so they hold a defined value on every early
        /// return.
        /// </summary>
        public QueryResult GetQueryResult(string queryId, out string createdBy, out DateTime? createdDate)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start GetQueryResult");
            }

            createdBy = null;
            createdDate = null;
            string sql = "";

            try
            {
                sql = SQLStatements.GetQueryResult(queryId);
                if (string.IsNullOrEmpty(sql)) { return null; }

                QueryResult queryResult = null;

                var table = this.sqlQuery.ExecuteReadSQL(sql, QueryConnection);
                if (table == null)
                    return queryResult;

                // Exactly one row is required. Zero rows, or for example two rows for the same id,
                // produce null and a debug message rather than a choice between rows.
                if (table.Rows.Count != 1)
                {
                    if (log.IsEnabled(LogLevel.Debug))
                    {
                        log.LogDebug("GetQueryResult did not get exactly one QueryResult for id " + queryId);
                    }
                    return queryResult;
                }

                var row = table.Rows[0];
                try
                {
                    createdBy = GetDataRowField<string>(row, "CreatedBy");
                    // CreatedDate is read as a non-nullable DateTime and widened into the nullable
                    // out parameter.
                    createdDate = GetDataRowField<DateTime>(row, "CreatedDate");
                    // The QueryResult column holds serialized text, which
                    // StringFunctions.Deserialize turns back into a QueryResult object.
                    queryResult = global::Pellalix.Common.Utilities.StringFunctions.Deserialize<QueryResult>(GetDataRowField<string>(row, "QueryResult"));
                }
                catch (Exception ex)
                {
                    log.LogError(ex, string.Empty);
                    throw;
                }

                return queryResult;
            }
            catch (Exception ex)
            {
                SQLErrorMessage = global::Pellalix.Common.Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End GetQueryResult");
                }
            }
        }

        public bool InsertQueryResult(QueryResult queryResult, string queryId, DateTime runDateTime)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start InsertQueryResult");
            }

            string sql = "";

            try
            {
                // The statement gets the provider's UserName along with the caller's runDateTime,
                // so the current user is recorded without being passed in.
                sql = SQLStatements.InsertQueryResult(queryResult, queryId, UserName, runDateTime);
                if (string.IsNullOrEmpty(sql)) { return false; }

                // Any write failure is stored in SQLErrorMessage and rethrown, so a true result
                // means the write ran without an exception.
                sqlQuery.ExecuteWriteSQL(sql, QueryConnection, true);

                return true;
            }
            catch (Exception ex)
            {
                SQLErrorMessage = global::Pellalix.Common.Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End InsertQueryResult");
                }
            }
        }

        /// <summary>
        /// Follows the DeleteConfig pattern: exceptions are swallowed, SQLErrorMessage is set, and
        /// false is returned.
        /// </summary>
        public bool DeleteQueryResult(string queryId)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start DeleteQueryResult");
            }

            string sql = "";

            try
            {
                sql = SQLStatements.DeleteQueryResult(queryId);
                if (string.IsNullOrEmpty(sql)) { return false; }

                sqlQuery.ExecuteWriteSQL(sql, QueryConnection, true);

                return true;
            }
            catch (Exception ex)
            {
                SQLErrorMessage = global::Pellalix.Common.Functions.GetExceptionMessage(ex);
                return false;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End DeleteQueryResult");
                }
            }
        }

        /// <summary>
        /// Convenience overload that reads on the provider's own QueryConnection.
        /// </summary>
        public List<EmailTemplate> GetEmailTemplates()
        {
            return GetEmailTemplates(QueryConnection);
        }

        /// <summary>
        /// Loads every email template on the given connection. The null and empty-list results have
        /// the same meaning as in GetConfigs.
        /// </summary>
        public List<EmailTemplate> GetEmailTemplates(global::Pellalix.Common.Olap.QueryConnection queryConnection)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start GetEmailTemplates");
            }

            string sql = "";

            try
            {
                sql = SQLStatements.GetEmailTemplates();
                if (string.IsNullOrEmpty(sql)) { return null; }

                var emailTemplates = new List<EmailTemplate>();

                var table = this.sqlQuery.ExecuteReadSQL(sql, queryConnection);
                if (table == null)
                    return emailTemplates;

                foreach (DataRow row in table.Rows)
                {
                    try
                    {
                        var id = GetDataRowField<string>(row, "Id");
                        var name = GetDataRowField<string>(row, "Name");
                        var description = GetDataRowField<string>(row, "Description");
                        // Sortorder is read as a short, which matches the type of the SortOrder
                        // property it is assigned to.
                        var sortorder = GetDataRowField<short>(row, "Sortorder");
                        var metadata = GetDataRowField<string>(row, "MetaData");
                        var html = GetDataRowField<string>(row, "HTML");
                        var createdBy = GetDataRowField<string>(row, "CreatedBy");
                        var createdDate = GetDataRowField<DateTime>(row, "CreatedDate");
                        var updatedBy = GetDataRowField<string>(row, "UpdatedBy");
                        var updatedDate = GetDataRowField<DateTime>(row, "UpdatedDate");

                        // A template whose UpdatedDate equals DateTime.MinValue is treated as
                        // never updated, so its CreatedDate is shown instead. The chosen date is
                        // formatted as "yyyy-MM-dd HH:mm:ss.fff", which keeps millisecond
                        // precision.
                        var lastSaved = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff}", updatedDate == DateTime.MinValue ? createdDate : updatedDate);

                        // LastSavedBy uses the same fallback as LastSaved: when UpdatedBy is null
                        // or empty, the creator's name is shown.
                        var emailTemplate = new EmailTemplate
                        {
                            ID = id.ToString(),
                            Name = name,
                            Description = description,
                            SortOrder = sortorder,
                            MetaData = metadata,
                            Html = html,
                            LastSavedBy = string.IsNullOrEmpty(updatedBy) ? createdBy : updatedBy,
                            LastSaved = lastSaved
                        };

                        emailTemplates.Add(emailTemplate);
                    }
                    catch (Exception ex)
                    {
                        // As in the other readers, one failing row stops the whole load and the
                        // exception is rethrown after logging.
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }

                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug($"Read {emailTemplates.Count.ToString()} EmailTemplate from the database.");
                }

                return emailTemplates;
            }
            catch (Exception ex)
            {
                SQLErrorMessage = global::Pellalix.Common.Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End GetEmailTemplates");
                }
            }
        }

        /// <summary>
        /// Builds the map start presets as an ObservableCollection. Unlike the other readers, a
        /// null table returns null instead of an empty collection, even though ret is created
        /// before the try.
        /// </summary>
        public ObservableCollection<MapPresenterInitialPreset> GetMapPresenterInitialPresets()
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start GetMapPresenterInitialPresets");
            }

            var ret = new ObservableCollection<MapPresenterInitialPreset>();
            string sql = "";

            try
            {
                sql = SQLStatements.GetMapPresenterInitialPresets();
                if (string.IsNullOrEmpty(sql)) { return null; }

                // Reads on the QueryConnection property; this method has no overload that takes an
                // explicit connection.
                var table = this.sqlQuery.ExecuteReadSQL(sql, QueryConnection);

                if (table == null)
                    return null;

                foreach (DataRow row in table.Rows)
                {
                    try
                    {
                        var initialPresetId = GetDataRowField<string>(row, "InitialPresetId");
                        var caption = GetDataRowField<string>(row, "Caption");
                        var mapProvider = GetDataRowField<string>(row, "MapProvider");
                        var initialLng = GetDataRowField<double>(row, "InitialLng");
                        var initialLat = GetDataRowField<double>(row, "InitialLat");
                        var initialZoom = GetDataRowField<int>(row, "InitialZoom");

                        // Enum.Parse matches names case-sensitively and also accepts numeric text.
                        // A null or unknown provider name throws, and the per-row catch logs it
                        // and aborts the whole load.
                        var mapProviderEnum = (MapPresenterMapProviders)Enum.Parse(typeof(MapPresenterMapProviders), mapProvider);

                        // The separate InitialLng and InitialLat columns are combined into one
                        // MapPresenterPoint for the preset's starting center.
                        var mapPresenterInitialPreset = new MapPresenterInitialPreset
                        {
                            ID = initialPresetId,
                            Caption = caption,
                            Provider = mapProviderEnum,
                            InitialCenter = new MapPresenterPoint
                            {
                                Lng = initialLng,
                                Lat = initialLat
                            },
                            InitialZoom = initialZoom
                        };

                        ret.Add(mapPresenterInitialPreset);
                    }
                    catch (Exception ex)
                    {
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }

                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug($"Read {ret.Count} MapPresenterInitialPresets from the database.");
                }

                return ret;
            }
            catch (Exception ex)
            {
                SQLErrorMessage = global::Pellalix.Common.Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End GetMapPresenterInitialPresets");
                }
            }
        }

        /// <summary>
        /// Passes the element to SQLStatements.UpdateFolderID and runs the resulting write. It
        /// returns false both when no statement is produced and when the write fails; only the
        /// failure also sets SQLErrorMessage.
        /// </summary>
        public bool UpdateFolderID(global::Pellalix.Common.IPellalixBaseElement element)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start UpdateFolderID");
            }

            string sql = "";

            try
            {
                sql = SQLStatements.UpdateFolderID(element);
                if (string.IsNullOrEmpty(sql)) { return false; }

                sqlQuery.ExecuteWriteSQL(sql, QueryConnection, true);

                return true;
            }
            catch (Exception ex)
            {
                SQLErrorMessage = global::Pellalix.Common.Functions.GetExceptionMessage(ex);
                return false;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End UpdateFolderID");
                }
            }
        }

        /// <summary>
        /// Returns the revision list for one Query or TemplateGroup. Any other element type leaves
        /// sql null and returns null, so history is supported for exactly those two types.
        /// </summary>
        public List<History> GetHistory(string id, global::Pellalix.Common.PellalixEntityType elementType)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start GetHistory");
            }

            string sql = "";

            try
            {
                // This check throws inside the try, so even this configuration error goes through
                // the catch and is copied into SQLErrorMessage.
                if (QueryConnection == null)
                {
                    throw new Exception("Cannot execute SQL without a valid query connection. The query connection is null.");
                }

                // Resetting sql to null makes an unsupported element type fall through to the
                // empty-statement return below.
                sql = null;
                if (elementType == global::Pellalix.Common.PellalixEntityType.Query)
                {
                    sql = SQLStatements.GetQueryHistory(id);
                }
                else if (elementType == global::Pellalix.Common.PellalixEntityType.TemplateGroup)
                {
                    sql = SQLStatements.GetTemplateGroupHistory(id);
                }
                if (string.IsNullOrEmpty(sql)) { return null; }

                var ret = new List<History>();

                var table = this.sqlQuery.ExecuteReadSQL(sql, QueryConnection);
                if (table == null)
                    return ret;

                foreach (DataRow row in table.Rows)
                {
                    try
                    {
                        // The list and the current row are handed to the helper for the element
                        // type. Because sql is only non-empty for Query or TemplateGroup, one of
                        // the two branches always runs.
                        if (elementType == global::Pellalix.Common.PellalixEntityType.Query)
                        {
                            GetQueryHistory(ret, row);
                        } else if (elementType == global::Pellalix.Common.PellalixEntityType.TemplateGroup)
                        {
                            GetTemplateGroupHistory(ret, row);
                        }
                    }
                    catch (Exception ex)
                    {
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }

                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug($"Read {ret.Count.ToString()} History entries from the database.");
                }

                // Each entry is logged with seven fractional digits, the full DateTime tick
                // precision, so revisions saved within the same millisecond can still be told
                // apart in the log.
                foreach(var history in ret)
                {
                    if (log.IsEnabled(LogLevel.Debug))
                    {
                        log.LogDebug("HistoryEntry: " + history.Id + ", " + string.Format("{0:yyyy-MM-dd HH:mm:ss.fffffff}", history.RevisionDate));
                    }
                }

                return ret;
            }
            catch (Exception ex)
            {
                SQLErrorMessage = global::Pellalix.Common.Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End GetHistory");
                }
            }
        }

        /// <summary>
        /// Cleans Query history first, then TemplateGroup history. There is no catch here, so an
        /// exception from the first call skips the second.
        /// </summary>
        public void CleanupHistory()
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start CleanupHistory");
            }

            CleanupHistoryForElement(global::Pellalix.Common.PellalixEntityType.Query);
            CleanupHistoryForElement(global::Pellalix.Common.PellalixEntityType.TemplateGroup);

            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("End CleanupHistory");
            }
        }

        /// <summary>
        /// Public wrapper that always uses the configured DaysToCleanup and adds the
        /// SQLErrorMessage capture and logging that the private method does not have.
        /// </summary>
        public List<Tuple<string, DateTime>> GetCleanupCandidates(global::Pellalix.Common.PellalixEntityType elementType)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start GetCleanupCandidates");
            }

            try
            {
                return DoGetCleanupCandidates(elementType, DaysToCleanup);
            }
            catch (Exception ex)
            {
                SQLErrorMessage = global::Pellalix.Common.Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End GetCleanupCandidates");
                }
            }
        }

        /// <summary>
        /// Has no logging or catch of its own; error capture is left to its callers. Apart from the
        /// connection check, every early path returns an empty list rather than null: an
        /// unsupported type, an empty statement, a null table, a table without columns, or no rows.
        /// </summary>
        private List<Tuple<string, DateTime>> DoGetCleanupCandidates(global::Pellalix.Common.PellalixEntityType elementType, int days)
        {
            var ret = new List<Tuple<string, DateTime>>();

            // A missing connection is the one case that throws here. Both callers record the
            // message before rethrowing.
            if (QueryConnection == null)
            {
                throw new Exception("Cannot execute SQL without a valid query connection. The query connection is null.");
            }

            // Only Query and TemplateGroup map to a candidate statement; every other type keeps
            // sql null.
            string sql = null;
            if (elementType == global::Pellalix.Common.PellalixEntityType.Query)
            {
                sql = SQLStatements.GetCleanupQueryHistoryCandidates(days);
            } else if (elementType == global::Pellalix.Common.PellalixEntityType.TemplateGroup)
            {
                sql = SQLStatements.GetCleanupTemplateGroupHistoryCandidates(days);
            }
            if (string.IsNullOrEmpty(sql)) { return ret; }

            var table = this.sqlQuery.ExecuteReadSQL(sql, QueryConnection);
            // A table with no columns is treated like no result, so the field reads below never
            // run against a table that lacks the Id or RevisionDate columns.
            if (table == null || table.Columns.Count <= 0)
                return ret;

            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug($"DoGetCleanupCandidates found {table.Rows.Count} rows to delete.");
            }

            if (table.Rows.Count <= 0)
            {
                return ret;
            }

            foreach (DataRow row in table.Rows)
            {
                try
                {
                    // Each candidate keeps the id together with its RevisionDate, so the delete
                    // built later can target single revisions rather than every revision of an id.
                    var id = GetDataRowField<string>(row, "Id");
                    var revisionDate = GetDataRowField<DateTime>(row, "RevisionDate");
                    ret.Add(new Tuple<string, DateTime>(id, revisionDate));
                }
                catch (Exception ex)
                {
                    log.LogError(ex, string.Empty);
                    throw;
                }
            }

            return ret;
        }

        /// <summary>
        /// Calls DoGetCleanupCandidates directly rather than through GetCleanupCandidates. With no
        /// candidates it returns before any delete statement is built. For an unsupported type the
        /// candidate list is always empty, so control only reaches the delete for Query or
        /// TemplateGroup.
        /// </summary>
        public void CleanupHistoryForElement(global::Pellalix.Common.PellalixEntityType elementType)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start CleanupQueryHistoryForElement");
            }

            try
            {
                var candidates = DoGetCleanupCandidates(elementType, DaysToCleanup);
                if (candidates == null || candidates.Count <= 0)
                {
                    return;
                }

                string sql = null;
                if (elementType == global::Pellalix.Common.PellalixEntityType.Query)
                {
                    // The whole candidate list is turned into a single delete statement, so all
                    // chosen revisions are removed by one write.
                    sql = SQLStatements.GetCleanupQueryHistoryDelete(candidates);
                } else if (elementType == global::Pellalix.Common.PellalixEntityType.TemplateGroup)
                {
                    sql = SQLStatements.GetCleanupTemplateGroupHistoryDelete(candidates);
                }

                if (log.IsEnabled(LogLevel.Debug))
                {
                    // The complete delete text is logged at Debug level before it runs, which
                    // shows exactly which revisions are about to be removed.
                    log.LogDebug($"CleanupQueryHistoryForElement about to execute this delete statement:{Environment.NewLine}{sql}.");
                }

                this.sqlQuery.ExecuteWriteSQL(sql, QueryConnection, true);
            }
            catch (Exception ex)
            {
                // Failures from either the candidate read or the delete are stored in
                // SQLErrorMessage and rethrown to CleanupHistory or to the outside caller.
                SQLErrorMessage = global::Pellalix.Common.Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End CleanupQueryHistoryForElement");
                }
            }
        }

        /// <summary>
        /// Overload that forwards every criterion unchanged and reads on the provider's
        /// QueryConnection.
        /// </summary>
        public async Task<List<Engine.MyPellalix.Filtersets.Filterset>> GetFiltersetsAsync(bool? isPublic = null, string filtersetId = null, string userId = null, string ownerStore = null,
            string providerId = null, string filtersetTypes = null, string filterId = null, bool getAllForMigration = false)
        {
            return await GetFiltersetsAsync(QueryConnection, isPublic, filtersetId, userId, ownerStore, providerId, filtersetTypes, filterId, getAllForMigration);
        }

        /// <summary>
        /// All optional criteria go unchanged into SQLStatements.GetFiltersets, which builds the
        /// select. The read is awaited through ExecuteReadSQLAsync. The null and empty-list results
        /// have the same meaning as in the other readers.
        /// </summary>
        public async Task<List<Engine.MyPellalix.Filtersets.Filterset>> GetFiltersetsAsync(global::Pellalix.Common.Olap.QueryConnection queryConnection, bool? isPublic = null, string filtersetId = null, string userId = null, string ownerStore = null,
            string providerId = null, string filtersetTypes = null, string filterId = null, bool getAllForMigration = false)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start Filtersets");
            }

            string sql = "";

            try
            {
                sql = SQLStatements.GetFiltersets(isPublic, filtersetId, userId, ownerStore, providerId, filtersetTypes, filterId, getAllForMigration);
                if (string.IsNullOrEmpty(sql)) { return null; }

                var Filtersets = new List<Filterset>();

                var table = await this.sqlQuery.ExecuteReadSQLAsync(sql, queryConnection);
                if (table == null)
                    return Filtersets;

                foreach (DataRow row in table.Rows)
                {
                    try
                    {
                        var rFiltersetId = GetDataRowField<Guid>(row, "FiltersetId");
                        var rDescription = GetDataRowField<string>(row, "FiltersetDescription");
                        var rName = GetDataRowField<string>(row, "FiltersetName");
                        var rIsPublic = GetDataRowField<bool>(row, "IsPublic");
                        // FiltersetGroupId, OrderNo and Availability are read as nullable types so
                        // that missing values can be told apart from real ones before the defaults
                        // below are applied.
                        var rFiltersetGroupId = GetDataRowField<Guid?>(row, "FiltersetGroupId");
                        var rUserId = GetDataRowField<string>(row, "UserId");
                        var rOwnerStore = GetDataRowField<string>(row, "FiltersetOwnerStore");
                        var rStatusNo = GetDataRowField<int>(row, "StatusNo");
                        var rOrderNo = GetDataRowField<int?>(row, "OrderNo");
                        var rFiltersetType = GetDataRowField<int>(row, "FiltersetType");
                        var rCreatedDate = GetDataRowField<DateTime>(row, "CreatedDate");
                        var rProviderId = GetDataRowField<string>(row, "ProviderId");
                        var rFilterId = GetDataRowField<string>(row, "FilterId");
                        var rAvailability = GetDataRowField<int?>(row, "Availability");
                        var rRoles = GetDataRowField<string>(row, "Roles");

                        // A missing OrderNo becomes 0 and a missing Availability becomes 10. Roles
                        // is split on commas without trimming, so "Admin,Viewer" gives two roles,
                        // "Admin, Viewer" gives "Admin" and " Viewer", and null or empty text
                        // gives an empty collection.
                        var filterset = new Filterset
                        {
                            FiltersetId = rFiltersetId,
                            FiltersetName = rName,
                            FiltersetDescription = rDescription,
                            IsPublic = rIsPublic,
                            FiltersetGroupId = rFiltersetGroupId,
                            UserId = rUserId,
                            ProviderId = rProviderId,
                            FiltersetOwnerStore = rOwnerStore,
                            StatusNo = rStatusNo,
                            OrderNo = rOrderNo ?? 0,
                            FiltersetType = rFiltersetType,
                            CreatedDate = rCreatedDate,
                            FilterId = rFilterId,
                            Availability = rAvailability.GetValueOrDefault(10),
                            Roles = string.IsNullOrEmpty(rRoles) ? [] : [.. rRoles.Split(',')]
                        };

                        // Filter items are loaded only when the caller asked for a specific
                        // filterset. The lookups use the filtersetId argument rather than the
                        // row's own id, and they are awaited one after the other inside the row
                        // loop.
                        if (!string.IsNullOrEmpty(filtersetId))
                        {
                            filterset.FilterItems = await GetFiltersetFilterItemsAsync(queryConnection, filtersetId);
                            filterset.CustomFilterItems = await GetFiltersetCustomFilterItemsAsync(queryConnection, filtersetId);
                        }

                        Filtersets.Add(filterset);
                    }
                    catch (Exception ex)
                    {
                        // Any failure while mapping a row or loading its items is logged and
                        // rethrown, which ends the whole read with no partial list.
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }

                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug($"Read {Filtersets.Count.ToString()} filtersets from the database.");
                }

                return Filtersets;
            }
            catch (Exception ex)
            {
                SQLErrorMessage = global::Pellalix.Common.Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End GetFiltersets");
                }
            }
        }
    }
}
