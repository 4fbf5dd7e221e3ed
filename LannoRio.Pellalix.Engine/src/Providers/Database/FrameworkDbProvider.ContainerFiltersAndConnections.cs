/*
 * Reads and writes report-container filter associations, menu groups, system parameters,
 * connections and skins in the framework database, and returns a fixed list of languages. Most
 * methods follow one pattern: log Start at debug level, ask SQLStatements for the SQL, return
 * early when that SQL is null or empty, run it through sqlQuery against QueryConnection, map each
 * DataRow with GetDataRowField into entity objects, and log End in a finally block. On failure the
 * exception text is stored in SQLErrorMessage; every reader then rethrows, while most writers
 * return false. Saved objects have IsDirty/IsNew cleared only after the write succeeds. The
 * filter-association setters load a report container, edit it in memory and save it back.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using System.Data;
using Pellalix.Engine.Providers.Database;
using Pellalix.Common;
using Pellalix.Common.Utilities;
using System.Linq;
using LannoRio.Pellalix.Engine.Query.Definition;
using Common = Pellalix.Common;

namespace LannoRio.Pellalix.Engine.Providers.Database
{
    public partial class FrameworkDbProvider : BaseSqlProvider, Schemas.Database.IDbProvider, IPellalixFrameworkProvider
    {
        #region ReportContainer Filters
        /// <summary>
        /// Builds one FilterAssociation per returned row for the container. A row with FilterXML
        /// gets its stored Filter, with the group details overwritten from the row's FilterGroup
        /// columns. A row without XML gets a newly built AutoSelect filter. Returns null when
        /// SQLStatements produces no SQL and an empty list when the read yields no table. The
        /// method is private, so only other members of this partial class reach it.
        /// </summary>
        private List<ReportDefinition.ReportEntities.FilterAssociation> GetReportContainerFilters(string reportContainerID)
        {
            string MyName = "GetReportContainerFilters";
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start " + MyName);
            }

            string sql = "";
            try
            {
                sql = SQLStatements.GetReportContainerFilters(reportContainerID);
                if (string.IsNullOrEmpty(sql))
                {
                    return null;
                }

                var list = new List<ReportDefinition.ReportEntities.FilterAssociation>();

                // A null table gives an empty list rather than null, so "no statement was built"
                // (null) and "no data came back" (empty list) stay distinguishable to callers.
                var dt = this.sqlQuery.ExecuteReadSQL(sql, QueryConnection, null);
                if (dt == null)
                {
                    return list; // May be empty
                }

                foreach (DataRow row in dt.Rows)
                {
                    try
                    {
                        var containerID = GetDataRowField<string>(row, "ReportContainerID");
                        var filterID = GetDataRowField<string>(row, "FilterID");
                        var caption = GetDataRowField<string>(row, "FilterName");
                        var groupID = GetDataRowField<string>(row, "FilterGroupId");
                        var groupName = GetDataRowField<string>(row, "FilterGroupName");
                        var groupDescription = GetDataRowField<string>(row, "FilterGroupDescription");
                        var groupOrder = GetDataRowField<short>(row, "FilterGroupSortOrder");
                        var groupIsOpenByDefault = GetDataRowField<bool>(row, "FilterGroupOpenByDefault");
                        // The allow-multiple and auto-apply columns are read as short and turned
                        // into bools through IntToBool, while FilterGroupOpenByDefault is read
                        // directly as bool.
                        var allowMultiple = GetDataRowField<short>(row, "FilterAllowMultiple").IntToBool();
                        var autoApply = GetDataRowField<short>(row, "FilterAutoApply").IntToBool();
                        var filterXML = GetDataRowField<string>(row, "FilterXML");

                        ReportDefinition.FilterEntities.Filter filter = null;
                        if (!string.IsNullOrEmpty(filterXML))
                        {
                            // The stored XML is the source of the filter definition; the row
                            // columns below only adjust its group or, in the else branch, replace
                            // it entirely.
                            filter = StringFunctions.Deserialize<ReportDefinition.FilterEntities.Filter>(filterXML, null);

                            if (string.IsNullOrWhiteSpace(groupID))
                            {
                                //Check the groupID from the DB against a groupID in the
                                //filter structure. If the field is NULL, it is an indication
                                //that we shouldn't have a group at all (user has cleared afterwards).
                                filter.FilterGroup = null;
                            }
                            else
                            {
                                // Set the values from database (overriding what's stored in filter);
                                if (filter.FilterGroup != null)  // Default is that a new filter hasn't got a group
                                {
                                    // Only an existing group is refreshed. If the stored filter
                                    // carries no FilterGroup, a non-blank groupID in the row does
                                    // not create one, and the group columns are ignored.
                                    filter.FilterGroup.Name = groupName;
                                    filter.FilterGroup.Description = groupDescription;
                                    filter.FilterGroup.SortOrder = groupOrder;
                                    filter.FilterGroup.OpenByDefault = groupIsOpenByDefault;
                                }
                            }
                        }
                        else
                        {
                            // Without stored XML a minimal filter is built from the row so that
                            // every row still yields an association. Its AutoSelect type and
                            // SortOrder of 0 then flow into FilterType and GlobalOrderNo below.
                            filter = new ReportDefinition.FilterEntities.Filter();
                            filter.ID = filterID;
                            filter.Caption = caption;
                            filter.FilterType = Common.FilterType.AutoSelect;
                            filter.SortOrder = 0;
                        }

                        // FilterType and GlobalOrderNo are copied from the filter, so for
                        // XML-backed rows they come from the stored definition rather than from
                        // any row column.
                        var filterAssociation = new ReportDefinition.ReportEntities.FilterAssociation
                        {
                            FilterID = filterID,
                            Caption = caption,
                            AllowMultiple = allowMultiple,
                            AutoApply = autoApply,
                            Filter = filter,
                            FilterType = filter.FilterType,
                            GlobalOrderNo = filter.SortOrder
                        };
                        list.Add(filterAssociation);

                    }
                    catch (Exception ex)
                    {
                        // A mapping failure on any row is logged and rethrown, so the outer catch
                        // sets SQLErrorMessage and the whole read fails instead of skipping that
                        // row.
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }

                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("Read " + list.Count.ToString() + " ReportContainerFilters from the database.");
                }

                return list;
            }
            catch (Exception ex)
            {
                // The message is kept on the provider for callers to inspect, and the exception
                // still propagates to them.
                this.SQLErrorMessage = ex.GetExceptionMessage();
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End " + MyName);
                }
            }
        }

        /// <summary>
        /// Returns the filters a container needs, built mainly from row columns rather than from
        /// the stored definition. ID, caption, internal name and sort order come from the row, and
        /// only FilterType is taken from the deserialized FilterXML. Like the other readers, it
        /// returns null when no SQL is built and an empty list when no table comes back.
        /// </summary>
        public List<ReportDefinition.ReportEntities.FilterAssociation> GetReportContainerNeededFilters(string reportContainerID)
        {
            string MyName = "GetReportContainerNeededFilters";
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start " + MyName);
            }

            string sql = "";
            try
            {
                sql = SQLStatements.GetReportContainerNeededFilters(reportContainerID);
                if (string.IsNullOrEmpty(sql))
                {
                    return null;
                }

                var list = new List<ReportDefinition.ReportEntities.FilterAssociation>();

                var dt = this.sqlQuery.ExecuteReadSQL(sql, QueryConnection, null);
                if (dt == null)
                {
                    return list; // May be empty
                }

                foreach (DataRow row in dt.Rows)
                {
                    try
                    {
                        var filterID = GetDataRowField<string>(row, "FilterID");
                        var caption = GetDataRowField<string>(row, "FilterName");
                        var internalName = GetDataRowField<string>(row, "InternalName");
                        var type = GetDataRowField<string>(row, "FilterTypeID");
                        var sortOrder = GetDataRowField<short>(row, "FilterSortOrder");
                        var filterXML = GetDataRowField<string>(row, "FilterXML");

                        // Rows without a FilterID are dropped without error, so the list can be
                        // shorter than the row count that is logged as read.
                        if (filterID == null)
                        {
                            continue;
                        }

                        // The Filter(true) constructor is chosen only when FilterTypeID, after
                        // trimming, equals "SYSTEM" exactly (case-sensitive); every other value
                        // uses the parameterless constructor. Trim is called on the column value,
                        // so a null FilterTypeID throws here and fails the read through the catch
                        // below.
                        ReportDefinition.FilterEntities.Filter filter = null;
                        // System filters are not defined on container, generate instead.
                        if (type.Trim() == "SYSTEM")
                        {
                            filter = new ReportDefinition.FilterEntities.Filter(true);
                        }
                        else
                        {
                            filter = new ReportDefinition.FilterEntities.Filter();
                        }
                        filter.ID = filterID;
                        filter.Caption = caption;
                        filter.Name = internalName;
                        // The same row values are assigned whichever constructor ran. FilterType
                        // is then overwritten with the value from the deserialized FilterXML, and
                        // every other field of that XML object is discarded.
                        filter.SortOrder = sortOrder;

                        //-----------------------
                        //THIS "EXTRA" CALL SEEMS TO BE REQUIRED FOR INJECTED SYSTEM FILTERS
                        var _filter = StringFunctions.Deserialize<ReportDefinition.FilterEntities.Filter>(filterXML, null);
                        //This provides the FilterType information for injected filters.
                        filter.FilterType = _filter.FilterType;
                        //------------------------

                        var filterAssociation = new ReportDefinition.ReportEntities.FilterAssociation(filter);
                        // The association is built from the filter alone. Unlike
                        // GetReportContainerFilters, no AllowMultiple or AutoApply columns are
                        // read from the row here.
                        list.Add(filterAssociation);
                    }
                    catch (Exception ex)
                    {
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }

                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("Read " + list.Count.ToString() + " ReportContainerFilters from the database.");
                }

                return list;
            }
            catch (Exception ex)
            {
                this.SQLErrorMessage = ex.GetExceptionMessage();
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End " + MyName);
                }
            }
        }
        #endregion

        #region Filters
        /// <summary>
        /// Returns one tuple per menu-group row linked to the container, in the order the query
        /// returns the rows. It returns null when no SQL is built and an empty list when no table
        /// comes back.
        /// </summary>
        public List<Tuple<string, string, string, bool>> GetMenusWithReportContainerKvp(string reportContainerID)
        {
            string MyName = "GetMenusWithReportContainerKvp";
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start " + MyName);
            }

            string sql = "";
            try
            {
                sql = SQLStatements.GetMenusWithReportContainerKvp(reportContainerID);
                if (string.IsNullOrEmpty(sql))
                {
                    return null;
                }

                var list = new List<Tuple<string, string, string, bool>>();

                var dt = this.sqlQuery.ExecuteReadSQL(sql, QueryConnection, null);
                if (dt == null)
                {
                    return list; // May be empty
                }

                foreach (DataRow row in dt.Rows)
                {
                    try
                    {
                        var groupID = GetDataRowField<string>(row, "MenuGroupID");
                        var caption = GetDataRowField<string>(row, "MenuGroupName");
                        var internalName = GetDataRowField<string>(row, "InternalName");
                        var hidden = GetDataRowField<bool>(row, "Hidden");
                        // Tuple order is (MenuGroupID, MenuGroupName, InternalName, Hidden), so
                        // callers reading Item1 to Item4 get the values in that order.
                        list.Add(new Tuple<string, string, string, bool>(groupID, caption, internalName, hidden));

                    }
                    catch (Exception ex)
                    {
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }

                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("Read " + list.Count.ToString() + " menus from the database.");
                }

                return list;
            }
            catch (Exception ex)
            {
                this.SQLErrorMessage = ex.GetExceptionMessage();
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End " + MyName);
                }
            }
        }

        /// <summary>
        /// Loads the container, passing false as the second argument to GetReportContainer, and
        /// sets AllowMultiple on the matching associations before saving the container back.
        /// Returns true only if at least one association actually changed. A missing container
        /// returns false and nothing is saved.
        /// </summary>
        public bool SetAllowMultipleInReportContainerFilterAssociations(string id, string filterID, bool allowMultiple)
        {
            bool isDirty = false;

            var reportContainer = GetReportContainer(id, false);
            if (reportContainer == null)
            {
                return isDirty;
            }

            // Every association with this FilterID is updated, not just the first, so duplicates
            // stay consistent with each other.
            foreach (var item in reportContainer.FilterAssociations.Where(x => x.FilterID == filterID))
            {
                if (item.AllowMultiple != allowMultiple)
                {
                    item.AllowMultiple = allowMultiple;
                    isDirty = true;
                }
            }

            // The container is saved even when isDirty is false. The return value only reports
            // whether any AllowMultiple value differed before the save.
            SaveReportContainer(reportContainer);
            return isDirty;
        }

        /// <summary>
        /// Follows the same load, edit and save steps as the AllowMultiple setter, applied to
        /// StartWithoutMe. It returns true only when some association changed, and it saves
        /// regardless once the container is found.
        /// </summary>
        public bool SetStartWithoutMeInReportContainerFilterAssociations(string id, string filterID, bool startWithoutMe)
        {
            bool isDirty = false;

            var reportContainer = GetReportContainer(id, false);
            if (reportContainer == null)
            {
                return isDirty;
            }

            foreach (var item in reportContainer.FilterAssociations.Where(x => x.FilterID == filterID))
            {
                if (item.StartWithoutMe != startWithoutMe)
                {
                    item.StartWithoutMe = startWithoutMe;
                    isDirty = true;
                }
            }

            SaveReportContainer(reportContainer);
            return isDirty;
        }
        #endregion


        #region SystemParameters
        /// <summary>
        /// Writes the whole collection with the single statement built by UpdateSystemParameters.
        /// Null or empty SQL counts as nothing to save and returns true. Any failure sets
        /// SQLErrorMessage and returns false instead of throwing.
        /// </summary>
        public bool SaveSystemParameters(Common.Collections.ObservableCollectionEx<General.SysParam> sysParameters)
        {
            string MyName = "SaveSystemParameters";
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start " + MyName);
            }

            string sql = "";
            try
            {
                sql = SQLStatements.UpdateSystemParameters(sysParameters);
                if (string.IsNullOrEmpty(sql))
                {
                    return true;
                }
                this.sqlQuery.ExecuteWriteSQL(sql, QueryConnection);

                // Flags are reset only after ExecuteWriteSQL has returned, so a failed write
                // leaves every item still marked dirty. Only items that were dirty have IsNew
                // cleared as well.
                foreach (var sysParam in sysParameters)
                {
                    if (sysParam.IsDirty)
                    {
                        // IsNew is cleared together with IsDirty, so a saved parameter is treated
                        // as an existing row from then on.
                        sysParam.IsNew = false;
                        sysParam.IsDirty = false;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                this.SQLErrorMessage = ex.GetExceptionMessage();
                return false;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End " + MyName);
                }
            }
        }

        /// <summary>
        /// Single-parameter form of SaveSystemParameters. It returns true when no SQL is built and
        /// false, with SQLErrorMessage set, when the write throws.
        /// </summary>
        public bool SaveSystemParameter(General.SysParam sysParameter)
        {
            string MyName = "SaveSystemParameter";
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start " + MyName);
            }

            string sql = "";
            try
            {
                sql = SQLStatements.UpdateSystemParameter(sysParameter);
                if (string.IsNullOrEmpty(sql))
                {
                    return true;
                }
                this.sqlQuery.ExecuteWriteSQL(sql, QueryConnection);

                // Only a dirty parameter has its flags reset. A clean one is still written when
                // SQL is produced, but its IsNew is left as it was.
                if (sysParameter.IsDirty)
                {
                    sysParameter.IsNew = false;
                    sysParameter.IsDirty = false;
                }

                return true;
            }
            catch (Exception ex)
            {
                this.SQLErrorMessage = ex.GetExceptionMessage();
                return false;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End " + MyName);
                }
            }
        }

        /// <summary>
        /// Reads the parameters of paramType into an observable collection. paramId is passed as
        /// given to SQLStatements.GetSystemParameters, which builds the SQL. Returns null when no
        /// SQL is built and an empty collection when no table comes back.
        /// </summary>
        public virtual Common.Collections.ObservableCollectionEx<General.SysParam> GetSystemParameters(General.SysParam.SysParamType paramType,
            string paramId = null)
        {
            string MyName = "GetSystemParameters";
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start " + MyName);
            }

            string sql = "";
            try
            {
                sql = SQLStatements.GetSystemParameters(paramType, paramId);
                if (string.IsNullOrEmpty(sql))
                {
                    return null;
                }

                var list = new Common.Collections.ObservableCollectionEx<General.SysParam>();

                var dt = this.sqlQuery.ExecuteReadSQL(sql, QueryConnection, null);
                if (dt == null)
                {
                    return list; // May be empty
                }

                foreach (DataRow row in dt.Rows)
                {
                    try
                    {
                        var id = GetDataRowField<string>(row, "ParameterID");
                        var value = GetDataRowField<string>(row, "ParameterValue");

                        var type = GetDataRowField<string>(row, "ParameterType");
                        var editType = GetDataRowField<string>(row, "ParameterEditType");
                        var tooltip = GetDataRowField<string>(row, "ParameterTooltip");
                        var hiddenInList = GetDataRowField<bool>(row, "HiddenInList");

                        // The stored ParameterType text is parsed into the same SysParamType enum
                        // that is used to select the rows.
                        var enumType = Utilities.StringToEnum < General.SysParam.SysParamType>(type);

                        General.SysParam param = new General.SysParam
                        {
                            ParameterID = id,
                            ParameterValue = value,
                            ParameterType = enumType,
                            EditType = editType,
                            Tooltip = tooltip,
                            HiddenInList = hiddenInList
                        };
                        // IsDirty is cleared after the initializer, so freshly read parameters
                        // start out clean whatever the property setters did.
                        param.IsDirty = false;
                        list.Add(param);
                    }
                    catch (Exception ex)
                    {
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }

                // Unlike the other readers in this class, no row-count debug message is written
                // before returning.
                return list;
            }
            catch (Exception ex)
            {
                this.SQLErrorMessage = ex.GetExceptionMessage();
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End " + MyName);
                }
            }
        }

        /// <summary>
        /// Deletes the parameters of sysParamType. Unlike the save methods, empty SQL returns false
        /// here. A failed write also returns false, with SQLErrorMessage set, rather than throwing.
        /// </summary>
        public bool DeleteSystemParameters(General.SysParam.SysParamType sysParamType)
        {
            string MyName = "DeleteSystemParameters";
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start " + MyName);
            }

            string sql = "";
            try
            {
                sql = SQLStatements.DeleteSystemParameters(sysParamType);
                if (string.IsNullOrEmpty(sql))
                {
                    return false;
                }
                this.sqlQuery.ExecuteWriteSQL(sql, QueryConnection);

                return true;
            }
            catch (Exception ex)
            {
                this.SQLErrorMessage = ex.GetExceptionMessage();
                return false;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End " + MyName);
                }
            }
        }
        #endregion

        #region Connections
        /// <summary>
        /// Lists connections through the provider's own QueryConnection.
        /// </summary>
        public IEnumerable<Common.Olap.QueryConnection> GetConnections(Common.ServerTypes type)
        {
            return GetConnections(type, QueryConnection);
        }

        /// <summary>
        /// Important that connection don't use a backup connection that may be set in ViewContext (in UI).
        /// </summary>
        public virtual IEnumerable<Common.Olap.QueryConnection> GetConnections(Common.ServerTypes type, Common.Olap.QueryConnection connection)
        {
            // The lookup is delegated entirely to sqlQuery, which runs it against the connection
            // passed in.
            return this.sqlQuery.GetConnections(type, connection);
        }

        /// <summary>
        /// Checks the password rule, validates the element, then deletes, inserts or updates
        /// depending on Status and IsNew. Exceptions set SQLErrorMessage and are rethrown, whereas
        /// DeleteConnection returns false on error. Returns false when no SQL is built.
        /// </summary>
        public bool SaveConnection(Common.Olap.QueryConnection Connection)
        {
            string MyName = "SaveConnection";
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start " + MyName);
            }

            string sql = "";
            try
            {
                // Passord log check applicable to savepoints, application insight and Azure derivate sources (Azure SQL DB with pwd, SSAS Tabular).
                // These sources doesn't handle SSPI to be passed through, unlike on-prem SQL server.

                if (Connection.ServerType == Common.ServerTypes.AppInsights ||
                    Connection.Authentication != Common.AuthenticationTypes.WindowsAuthentication)
                {
                    // A connection whose ServerType is AppInsights, or whose Authentication is
                    // anything other than WindowsAuthentication, must have a non-blank password.
                    // For example, a connection with another authentication type and an empty
                    // password stops here: nothing is written, and false is returned with its
                    // caption in the message.
                    if (string.IsNullOrWhiteSpace(Connection.Password))
                    {
                        this.SQLErrorMessage = "You have to enter a password when updating Connection " + Connection.Caption + "!";
                        return false;
                    }
                }

                // ValidateVersionElement runs before the delete branch, so connections marked
                // Deleted pass through it as well.
                ValidateVersionElement(Connection);

                if (Connection.Status == Common.PellalixBaseElementStatus.Deleted)
                {
                    // Deleted status takes precedence over IsNew. The delete result is returned
                    // directly, so SetSavedID and IsNew are not touched on this path.
                    return DeleteConnection(Connection);
                }
                else if (Connection.IsNew)
                {
                    sql = SQLStatements.InsertConnection(Connection, UserName);
                }
                else
                {
                    // Updates also pass the _tmpLastSaved field and UserName to the statement
                    // builder, while inserts pass only UserName.
                    sql = SQLStatements.UpdateConnection(Connection, _tmpLastSaved, UserName);
                }

                if (string.IsNullOrEmpty(sql))
                {
                    return false;
                }

                // SaveVersionElement executes the built SQL. Only when it reports success is the
                // ID recorded as saved and IsNew cleared, so a failed insert leaves IsNew true and
                // the next save builds an insert again.
                var success = SaveVersionElement(Connection, sql);
                
                if (success)
            {
                    Connection.SetSavedID(Connection.ID);
                    Connection.IsNew = false;
                }

                return success;
            }
            catch (Exception ex)
            {
                this.SQLErrorMessage = ex.GetExceptionMessage();
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End " + MyName);
                }
            }
        }

        /// <summary>
        /// Looks up the connection by ID among all connections returned for ServerTypes.Default,
        /// and returns null when no ID matches.
        /// </summary>
        public virtual Common.Olap.QueryConnection GetConnection(string connectionID)
        {
            return GetConnections(Common.ServerTypes.Default, QueryConnection).FirstOrDefault(x => x.ID == connectionID);
        }

        public Common.Olap.QueryConnection GetDefaultConnection(Common.ServerTypes type)
        {
            // Returns the first connection of the requested type that is flagged IsDefault, or
            // null if none is flagged. If several are flagged, the first one in the returned order
            // wins.
            return GetConnections(Common.ServerTypes.Default, QueryConnection).FirstOrDefault(x => x.ServerType == type && x.IsDefault);
        }

        /// <summary>
        /// This will only delete a connection if it's not referenced in any queries, or query detail attributes.
        /// </summary>
        public bool DeleteConnection(Common.Olap.QueryConnection connection)
        {
            string MyName = "DeleteConnection";
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start " + MyName);
            }

            string sql = "";
            try
            {
                sql = SQLStatements.DeleteConnection(connection);
                if (string.IsNullOrEmpty(sql))
                {
                    return false;
                }

                // Returning true means only that the statement ran without an exception; the code
                // does not check how many rows were affected.
                this.sqlQuery.ExecuteWriteSQL(sql, QueryConnection);

                return true;
            }
            catch (Exception ex)
            {
                this.SQLErrorMessage = ex.GetExceptionMessage();
                return false;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End " + MyName);
                }
            }
        }

        /// <summary>
        /// Queries for provided connection ServerType is found and changed. Then SaveQuery.
        /// Hence, commit or rollback must be done outside this method, 
        /// if CommitSubscriberDB is not done inside SaveQuery (Pellalix => true / DataPower => false).
        /// </summary>
        public bool ChangeConnectionOnQueries(Common.Olap.QueryConnection connection, IList<CommonQueryDefinition> queries)
        {
            string MyName = "ChangeConnectionOnQueries";
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start " + MyName);
            }

            try
            {
                // Only AnalysisServices (covering both MDX and DAX queries), DatabaseEngine and
                // AppInsights connections are handled. Any other type returns false and changes nothing.
                List<CommonQueryDefinition> stagingQueries = null;
                // Candidate queries are read from the database by the query type that matches the
                // connection's ServerType. The caller's queries list only supplies the IDs to
                // change.
                if (connection.ServerType == Common.ServerTypes.AnalysisServices)
                {
                    // getting queries from database, not from UI!
                    stagingQueries = GetQueries(LannoRio.Pellalix.Engine.Schemas.Database.QueryType.MDX); // do not filter on isLastVersion!
                    stagingQueries.AddRange(GetQueries(LannoRio.Pellalix.Engine.Schemas.Database.QueryType.DAX));
                }
                else if (connection.ServerType == Common.ServerTypes.DatabaseEngine)
                {
                    stagingQueries = GetQueries(LannoRio.Pellalix.Engine.Schemas.Database.QueryType.SQL); // do not filter on isLastVersion!
                }
                else if (connection.ServerType == Common.ServerTypes.AppInsights)
                {
                    stagingQueries = GetQueries(LannoRio.Pellalix.Engine.Schemas.Database.QueryType.AppInsight); // do not filter on isLastVersion!
                }

                if (stagingQueries == null)
                {
                    return false;
                }

                // Important to only save the staged or latest versions, since only these are saved to SubscriberDB.

                var queryIds = queries.Select(x => x.ID);
                var success = true;
                // For example, if queries holds IDs A and B and the database holds A, B and C of
                // that type, then A and B get connection.ID and are saved, and C is untouched. An
                // ID with no database match is ignored without failing. Every matching query is
                // saved even after an earlier save fails, and success turns false if any save
                // returns false.
                foreach (var query in stagingQueries.Where(x => queryIds.Contains(x.ID)))
                {
                    query.ConnectionID = connection.ID;
                    var saved = SaveQuery(query, false, false, true);
                    success &= saved;
                }

                // Returns true when nothing matched, because success starts true and only a failed
                // save changes it.
                return success;
            }
            catch (Exception ex)
            {
                this.SQLErrorMessage = ex.GetExceptionMessage();
                return false;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End " + MyName);
                }
            }
        }
        #endregion

        #region Languages
        public List<Common.Configuration.PellalixLanguage> GetLanguages()
        {
            // The list is fixed in code with no database access: five languages, all enabled, with
            // EN as the only default. A new list is built on each call, so a caller that changes
            // it does not affect other callers.
            return new List<Common.Configuration.PellalixLanguage>()
                {
                    new Common.Configuration.PellalixLanguage() { LanguageID = "EN", LanguageName = "English", IsDefault = true, IsEnabled=true},
                    new Common.Configuration.PellalixLanguage() { LanguageID = "NO", LanguageName = "Norsk", IsDefault = false, IsEnabled=true},
                    new Common.Configuration.PellalixLanguage() { LanguageID = "SV", LanguageName = "Svenska", IsDefault = false, IsEnabled=true},
                    new Common.Configuration.PellalixLanguage() { LanguageID = "FI", LanguageName = "Suomi", IsDefault = false, IsEnabled=true},
                    new Common.Configuration.PellalixLanguage() { LanguageID = "ES", LanguageName = "Español", IsDefault = false, IsEnabled=true},
                }
            ;
        }
        #endregion

        #region Skins
        public List<General.Skin> GetSkins()
        {
            // Uses the provider's QueryConnection for the read.
            return GetSkins(QueryConnection);
        }

        /// <summary>
        /// Reads all skins through the given connection. It returns null when no SQL is built and
        /// an empty list when no table comes back. Any row that fails to map aborts the whole read.
        /// </summary>
        public List<General.Skin> GetSkins(Common.Olap.QueryConnection queryConnection)
        {
            string MyName = "Skins";
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start " + MyName);
            }

            string sql = "";
            try
            {
                sql = SQLStatements.GetSkins();
                if (string.IsNullOrEmpty(sql))
                {
                    return null;
                }

                var list = new List<General.Skin>();

                // The read runs on the queryConnection argument, not on the provider's
                // QueryConnection field.
                var dt = this.sqlQuery.ExecuteReadSQL(sql, queryConnection, null);
                if (dt == null)
                {
                    return list; // May be empty
                }

                foreach (DataRow row in dt.Rows)
                {
                    try
                    {
                        var id = GetDataRowField<string>(row, "SkinID");
                        var description = GetDataRowField<string>(row, "SkinDescription");
                        var name = GetDataRowField<string>(row, "SkinName");
                        var css = GetDataRowField<string>(row, "SkinCss");
                        var isSystem = GetDataRowField<bool>(row, "IsSystemElement");
                        // Read as bool?, so a null SystemElementNoOverride column stays null on
                        // the skin instead of becoming false.
                        var noOverride = GetDataRowField<bool?>(row, "SystemElementNoOverride");

                        var created = GetDataRowField<DateTime>(row, "CreatedDate");  
                        // UpdatedDate goes through the dedicated GetDateTimeDataRowField helper
                        // rather than the generic reader, and its result becomes LastSaved.
                        var updated = GetDateTimeDataRowField(row, "UpdatedDate");
                        var updatedBy = GetDataRowField<string>(row, "UpdatedBy");

                        General.Skin skin = new General.Skin
                        {
                            SkinID = id,
                            SkinName = name,
                            SkinDescription = description,
                            SkinCss = css,
                            IsSystemElement = isSystem,
                            SystemElementNoOverride = noOverride,                          
                            LastSaved = updated,
                            LastSavedBy = updatedBy,
                        };
                        // Cleared after the initializer so that freshly read skins start out
                        // clean.
                        skin.IsDirty = false;
                        list.Add(skin);
                    }
                    catch (Exception ex)
                    {
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }

                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("Read " + list.Count.ToString() + " Skins from the database.");
                }

                return list;
            }
            catch (Exception ex)
            {
                this.SQLErrorMessage = ex.GetExceptionMessage();
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End GetSkins");
                }
            }
        }
        #endregion

        #region Followers
        /// <summary>
        /// Passes the provider's QueryConnection to the two-argument GetFollowers overload; Actor
        /// defaults to null when omitted.
        /// </summary>
        public List<Followers.Follower> GetFollowers(string Actor = null)
        {
            return GetFollowers(QueryConnection, Actor);
        }
        #endregion
    }
}
