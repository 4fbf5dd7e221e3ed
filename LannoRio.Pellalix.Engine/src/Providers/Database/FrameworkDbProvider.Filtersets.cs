/*
 * Reads and writes favorites, filtersets, filterset groups and their standard and custom filter
 * items against the framework database, as one part of the provider class. Most methods ask
 * SQLStatements for a SQL string and return early when that string is null or empty. They then run
 * it through sqlQuery on a connection and map the returned DataTable rows into model objects with
 * GetDataRowField. Failures are recorded in the shared SQLErrorMessage field and rethrown, and
 * start and end markers are logged at debug level. Saving a filterset writes its own row first,
 * then the content delete, then batched inserts for standard items and then custom items, all on
 * QueryConnection in that order.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Pellalix.Common;
using Pellalix.Common.Olap;
using Pellalix.Engine.Providers.Database;
using LannoRio.Pellalix.Engine.MyPellalix.Filtersets;
using LannoRio.Pellalix.Engine.MyPellalix.Favorites;
using LannoRio.Pellalix.Engine.MyPellalix;
using LannoRio.Pellalix.Engine.Providers.Database;

namespace LannoRio.Pellalix.Engine.Providers.Database
{
    public partial class FrameworkDbProvider : BaseSqlProvider, LannoRio.Pellalix.Engine.Schemas.Database.IDbProvider, IPellalixFrameworkProvider
    {

        /// <summary>
        /// Loads favorites for a user and provider, optionally narrowed by type and report, into
        /// Favorite objects. The optional arguments go to SQLStatements.GetFavorites unchanged, so
        /// that builder decides how null values or getAllForMigration change the query. Returns
        /// null when no statement is built, an empty list when the read returns no table, and
        /// otherwise one Favorite per row in row order.
        /// </summary>
        public async Task<List<Favorite>> GetFavoritesAsync(
            string userIdToGet,
            string providerIdToGet,
            string favoriteTypes = null,
            string reportId = null,
            bool getAllForMigration = false)
        {
            // The IsEnabled check keeps the message from being built when debug logging is off;
            // the same guard wraps every debug log in this file.
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug($"Start GetFavorites");
            }

            String sql = "";
            try
            {
                sql = SQLStatements.GetFavorites(
                userIdToGet, providerIdToGet, favoriteTypes, reportId, getAllForMigration);

                // A null or empty statement means the builder produced no query for these
                // arguments. Callers get null here, which differs from the empty list returned
                // further down, so they must handle both results.
                if (String.IsNullOrEmpty(sql))
                {
                    return null;
                }

                List<Favorite> favorites = new List<Favorite>();

                // The read runs on the provider's own QueryConnection, unlike the filter-item
                // readers below, which take the connection as an argument.
                DataTable theDataTable =
                    await sqlQuery.ExecuteReadSQLAsync(
                    sql, QueryConnection);

                // A missing table is treated as having no rows, so an empty list is returned
                // instead of null.
                if (theDataTable == null)
                {
                    return favorites;
                }

                foreach (DataRow theDataRow in theDataTable.Rows)
                {
                    try
                    {
                        // Columns are read by name with GetDataRowField. IsDefault and
                        // Availability are read as nullable types so that a null value can be
                        // replaced with a default when the Favorite is built.
                        Guid favoriteId = GetDataRowField<Guid>(theDataRow, "FavoriteId");
                        int favoriteType = GetDataRowField<int>(theDataRow, "FavoriteType");
                        string favoriteDescription = GetDataRowField<string>(theDataRow, "FavoriteDescription");
                        string favoriteName = GetDataRowField<string>(theDataRow, "FavoriteName");
                        string reportContainerName = GetDataRowField<string>(theDataRow, "ReportContainerName");
                        bool isPublic = GetDataRowField<bool>(theDataRow, "IsPublic");
                        bool? isDefault = GetDataRowField<bool?>(theDataRow, "IsDefault");
                        string reportContainerId = GetDataRowField<string>(theDataRow, "ReportContainerId");
                        string menuId = GetDataRowField<string>(theDataRow, "MenuId");
                        string menuName = GetDataRowField<string>(theDataRow, "MenuName");
                        string ownerStore = GetDataRowField<string>(theDataRow, "OwnerStore");
                        bool includeAxes = GetDataRowField<bool>(theDataRow, "IncludeAxes");
                        bool includeFilters = GetDataRowField<bool>(theDataRow, "IncludeFilters");
                        bool includeDrill = GetDataRowField<bool>(theDataRow, "IncludeDrill");
                        bool includePeriode = GetDataRowField<bool>(theDataRow, "IncludePeriode");
                        bool includeSorting = GetDataRowField<bool>(theDataRow, "IncludeSorting");
                        bool useAsStartPage = GetDataRowField<bool>(theDataRow, "UseAsStartPage");
                        int statusNo = GetDataRowField<int>(theDataRow, "StatusNo");
                        int orderNo = GetDataRowField<int>(theDataRow, "OrderNo");
                        string userId = GetDataRowField<string>(theDataRow, "UserId");
                        string providerId = GetDataRowField<string>(theDataRow, "ProviderId");
                        string favoriteReportId = GetDataRowField<string>(theDataRow, "ReportId");
                        // CreatedDate is read as a non-nullable DateTime and then widened to
                        // DateTime?, so the property gets a DateTime value rather than null
                        // whenever this read returns.
                        DateTime? createdDate = GetDataRowField<DateTime>(theDataRow, "CreatedDate");
                        int? availability = GetDataRowField<int?>(theDataRow, "Availability");
                        string roles = GetDataRowField<string>(theDataRow, "Roles");

                        // Defaults are applied here: a null IsDefault becomes false and a null
                        // Availability becomes 10. Roles is split on commas without trimming, so
                        // "a,b" gives ["a", "b"], "a, b" gives ["a", " b"], and a null or empty
                        // value gives an empty list.
                        Favorite favorite = new Favorite
                        {
                            FavoriteId = favoriteId,
                            FavoriteType = favoriteType,
                            FavoriteName = favoriteName,
                            FavoriteDescription = favoriteDescription,
                            ReportContainerId = reportContainerId,
                            ReportContainerName = reportContainerName,
                            ReportId = favoriteReportId,
                            MenuId = menuId,
                            MenuName = menuName,
                            OwnerStore = ownerStore,
                            IsPublic = isPublic,
                            IsDefault = isDefault.GetValueOrDefault(),
                            IncludeAxes = includeAxes,
                            IncludeFilters = includeFilters,
                            IncludeDrill = includeDrill,
                            IncludePeriode = includePeriode,
                            IncludeSorting = includeSorting,
                            UseAsStartPage = useAsStartPage,
                            StatusNo = statusNo,
                            OrderNo = orderNo,
                            UserId = userId,
                            ProviderId = providerId,
                            CreatedDate = createdDate,
                            Availability = availability ?? 10,
                            Roles = !String.IsNullOrEmpty(roles) ? roles.Split(',').ToList()
                            : new List<string>()
                        };

                        favorites.Add(favorite);

                    }
                    catch (Exception ex)
                    {
                        // A row that fails to map is logged with its exception and rethrown, so
                        // one bad row ends the whole read instead of being skipped; the outer
                        // catch then records the message.
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }

                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug($"Read " + favorites.Count + " favorites from the database.");
                }
                return favorites;
            }
            catch (Exception ex)
            {
                // SQLErrorMessage is state shared across the provider. Each failure caught here
                // overwrites it with the latest message before rethrowing, so it should be read
                // right after a failed call and before any other call.
                SQLErrorMessage = Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                // The finally block logs the end marker on every exit path, including the early
                // null return and rethrown exceptions.
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug($"End GetFavorites");
                }
            }

        }


        /// <summary>
        /// Reads the Guid ids of the filtersets linked to one favorite. It follows the same
        /// contract as GetFavoritesAsync: null when no statement is built, and an empty list when
        /// no table comes back.
        /// </summary>
        public async Task<List<Guid>> GetFiltersetIdsForFavoriteAsync(
            Guid favoriteId)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug($"Start GetFiltersetIdsForFavorite");
            }

            String sql = "";
            try
            {
                sql = SQLStatements.GetFiltersetIdsForFavorite(
                    favoriteId);

                if (String.IsNullOrEmpty(sql))
                {
                    return null;
                }

                List<Guid> filtersetIds = new List<Guid>();

                DataTable theDataTable =
                    await sqlQuery.ExecuteReadSQLAsync(
                    sql, QueryConnection);

                if (theDataTable == null)
                {
                    return filtersetIds;
                }

                foreach (DataRow theDataRow in theDataTable.Rows)
                {
                    try
                    {
                        // Only the FiltersetId column is used; a row whose value cannot be read as
                        // a Guid stops the whole read through the rethrow below.
                        Guid filtersetId = GetDataRowField<Guid>(theDataRow, "FiltersetId");

                        filtersetIds.Add(filtersetId);

                    }
                    catch (Exception ex)
                    {
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }

                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug($"Read " + filtersetIds.Count + " filtersetIds from the database.");
                }
                return filtersetIds;
            }
            catch (Exception ex)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug($"End GetFiltersetIdsForFavorite");
                }
            }

        }


        /// <summary>
        /// Persists a filterset and writes its standard and custom filter items. IsNew chooses
        /// between the insert and update statements, and the optional favorite is passed to both
        /// builders unchanged. Returns false only when no statement is built for the filterset
        /// itself; otherwise it returns true once every write has run, and failures are recorded in
        /// SQLErrorMessage and rethrown.
        /// </summary>
        public async Task<bool> SaveFiltersetAsync(
            Filterset filterset, Favorite favorite = null)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug($"Start SaveFilterset");
            }

            string sql = string.Empty;
            try
            {
                if (filterset.IsNew)
                {
                    sql = SQLStatements.InsertFilterset(filterset, favorite);
                }
                else
                {
                    sql = SQLStatements.UpdateFilterset(filterset, favorite);
                }

                // Only this first statement is checked for emptiness; the item statements below
                // are appended and executed without such a check.
                if (String.IsNullOrEmpty(sql))
                {
                    return false;
                }

                // The filterset's own row is written first. Every content statement below is keyed
                // on filterset.FiltersetId, so that id must be set before this method is called.
                await sqlQuery.ExecuteWriteSQLNoRowsAffectedRequiredAsync(sql,
                    QueryConnection, true);

                // The content delete for this id must stay ahead of the item inserts, which use
                // the same id; placed after them, it would act on the rows just written.
                sql = SQLStatements.DeleteFiltersetContent(filterset.FiltersetId.ToString());

                await sqlQuery.ExecuteWriteSQLNoRowsAffectedRequiredAsync(sql,
                    QueryConnection, true);


                if (!(filterset.IsNew))
                {
                    string sql1 = SQLStatements.DeleteFiltersetContent(filterset.FiltersetId.ToString());
                    await sqlQuery.ExecuteWriteSQLNoRowsAffectedRequiredAsync(sql1, QueryConnection, true);
                }

                StringBuilder sqlFiltersetContent = new StringBuilder();

                // A null FilterItems list skips standard items entirely. An empty list builds no
                // text and, through the length check, runs no statement.
                if (filterset.FilterItems != null)
                {
                    foreach (FilterItem filterItem in filterset.FilterItems)
                    {
                        // Each item gets a fresh Guid on every save, and that id is written back
                        // onto the caller's object. After the call, the in-memory items carry the
                        // ids used in the inserts, and ids from an earlier save are not reused.
                        Guid newFilterItemId = Guid.NewGuid();
                        filterItem.FilterItemId = newFilterItemId;
                        // Insert statements are joined with line breaks and sent as one batch per
                        // list. With three items, for example, three insert lines go out in a
                        // single execution.
                        sqlFiltersetContent.AppendLine(
                            SQLStatements.InsertFilterItem(
                                filterItem, filterset));
                    }

                    // The length check avoids sending an empty batch when the list holds no items.
                    if (sqlFiltersetContent.Length > 0)
                    {
                        string sqlContent = sqlFiltersetContent.ToString();
                        await sqlQuery.ExecuteWriteSQLNoRowsAffectedRequiredAsync(sqlContent,
                                QueryConnection, true);
                    }
                }

                // Custom items follow the same pattern with their own builder and batch, and they
                // run after the standard items; a null list is skipped.
                if (filterset.CustomFilterItems != null)
                {
                    StringBuilder sqlCustomFiltersetContent = new StringBuilder();

                    foreach (FilterCustomItem filterCustomItem in filterset.CustomFilterItems)
                    {
                        Guid newFilterItemId = Guid.NewGuid();
                        filterCustomItem.FilterItemId = newFilterItemId;
                        sqlCustomFiltersetContent.AppendLine(
                            SQLStatements.InsertFilterCustomItem(
                                filterCustomItem, filterset));
                    }

                    if (sqlCustomFiltersetContent.Length > 0)
                    {
                        string sqlContent = sqlCustomFiltersetContent.ToString();
                        await sqlQuery.ExecuteWriteSQLNoRowsAffectedRequiredAsync(sqlContent,
                                QueryConnection, true);
                    }
                }

                // True means every built statement executed without throwing; it does not report
                // how many rows changed.
                return true;
            }
            catch (Exception ex)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug($"End SaveFilterset");
                }
            }

        }


        /// <summary>
        /// Removes one filterset by its id string with a single statement. Returns false only when
        /// no statement is built and true after it executes; failures are rethrown after
        /// SQLErrorMessage is set. Which rows the statement covers is decided by
        /// SQLStatements.DeleteFilterset.
        /// </summary>
        public async Task<bool> DeleteFiltersetAsync(string filtersetId)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug($"Start DeleteFilterset");
            }

            string sql = string.Empty;
            try
            {
                sql = SQLStatements.DeleteFilterset(filtersetId);

                if (String.IsNullOrEmpty(sql))
                {
                    return false;
                }

                await sqlQuery.ExecuteWriteSQLNoRowsAffectedRequiredAsync(sql,
                    QueryConnection, true);

                return true;
            }
            catch (Exception ex)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug($"End DeleteFilterset");
                }
            }

        }

        /// <summary>
        /// Overload that runs the group query on the provider's QueryConnection, forwarding all
        /// optional filters in the same order; each defaults to null.
        /// </summary>
        public async Task<List<FiltersetGroup>> GetFiltersetGroupsAsync(
            bool? isPublic = null,
            string userId = null,
            string groupOwnerStore = null,
            string providerId = null)
        {
            return await GetFiltersetGroupsAsync(QueryConnection,
                isPublic, userId, groupOwnerStore, providerId);
        }
        
        /// <summary>
        /// Reads filterset groups on the given connection, filtered by the optional public flag,
        /// user, owner store and provider as SQLStatements.GetFiltersetGroups applies them. It uses
        /// the same null-versus-empty return contract as the other readers.
        /// </summary>
        public async Task<List<FiltersetGroup>> GetFiltersetGroupsAsync(
            QueryConnection queryConnection,
            bool? isPublic = null,
            string userId = null,
            string groupOwnerStore = null,
            string providerId = null)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug($"Start GetFiltersetGroups");
            }

            String sql = "";
            try
            {
                sql = SQLStatements.GetFiltersetGroups(
                    isPublic, userId, groupOwnerStore, providerId);

                if (String.IsNullOrEmpty(sql))
                {
                    return null;
                }

                List<FiltersetGroup> FiltersetGroups = new List<FiltersetGroup>();

                DataTable theDataTable =
                    await sqlQuery.ExecuteReadSQLAsync(
                    sql, queryConnection);

                if (theDataTable == null)
                {
                    return FiltersetGroups;
                }

                foreach (DataRow theDataRow in theDataTable.Rows)
                {
                    try
                    {
                        Guid filtersetGroupId = GetDataRowField<Guid>(theDataRow, "FiltersetGroupId");
                        string filtersetGroupName = GetDataRowField<string>(theDataRow, "FiltersetGroupName");
                        string filtersetGroupDescription = GetDataRowField<string>(theDataRow, "FiltersetGroupDescription");

                        // The parent group id is read as Guid? so that a null value can stay null
                        // instead of becoming Guid.Empty.
                        Guid? filtersetParentGroupId =
                            GetDataRowField<Guid?>(theDataRow, "FiltersetParentGroupId");

                        bool filtersetIsPublic = GetDataRowField<bool>(theDataRow, "IsPublic");
                        string filtersetUserId = GetDataRowField<string>(theDataRow, "UserId");
                        string filtersetGroupOwnerStore =
                            GetDataRowField<string>(theDataRow, "FiltersetGroupOwnerStore");
                        // For groups, CreatedDate is read and stored as a plain DateTime, unlike
                        // the nullable CreatedDate set on Favorite.
                        DateTime createdDate = GetDataRowField<DateTime>(theDataRow, "CreatedDate");
                        string filtersetProviderId = GetDataRowField<string>(theDataRow, "ProviderId");

                        FiltersetGroup FiltersetGroup = new FiltersetGroup
                        {
                            FiltersetGroupId = filtersetGroupId,
                            FiltersetGroupName = filtersetGroupName,
                            FiltersetGroupDescription = filtersetGroupDescription,
                            IsPublic = filtersetIsPublic,
                            FiltersetParentGroupId = filtersetParentGroupId,
                            UserId = filtersetUserId,
                            FiltersetGroupOwnerStore = filtersetGroupOwnerStore,
                            CreatedDate = createdDate,
                            ProviderId = filtersetProviderId
                        };

                        FiltersetGroups.Add(FiltersetGroup);

                    }
                    catch (Exception ex)
                    {
                        // As in the other readers, a group row that cannot be mapped ends the read
                        // by rethrowing after logging.
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }

                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug($"Read " + FiltersetGroups.Count + " filterset groups from the database.");
                }
                return FiltersetGroups;
            }
            catch (Exception ex)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug($"End GetFiltersetGroups");
                }
            }

        }


        /// <summary>
        /// Inserts or updates one group with a single statement, chosen by IsNew. Returns false
        /// when no statement is built and true after it runs; failures are rethrown after
        /// SQLErrorMessage is set.
        /// </summary>
        public async Task<bool> SaveFiltersetGroupAsync(
            FiltersetGroup group)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug($"Start SaveFiltersetGroup");
            }

            string sql = string.Empty;
            try
            {
                if (group.IsNew)
                {
                    sql = SQLStatements.InsertFiltersetGroup(group);
                }
                else
                {
                    sql = SQLStatements.UpdateFiltersetGroup(group);
                }

                if (String.IsNullOrEmpty(sql))
                {
                    return false;
                }

                await sqlQuery.ExecuteWriteSQLNoRowsAffectedRequiredAsync(sql,
                    QueryConnection, true);

                return true;
            }
            catch (Exception ex)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug($"End SaveFiltersetGroup");
                }
            }

        }

        /// <summary>
        /// Reads the standard filter items of one filterset on the caller's connection and maps
        /// each row to a FilterItem carrying its member, hierarchy, dimension, level and cube
        /// fields. It uses the same null-versus-empty return contract as the other readers.
        /// </summary>
        public async Task<List<FilterItem>> GetFiltersetFilterItemsAsync(
            QueryConnection queryConnection, string filtersetId)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug($"Start GetFiltersetFilterItems");
            }

            String sql = "";
            try
            {
                sql = SQLStatements.GetFiltersetFilterItems(filtersetId);

                if (String.IsNullOrEmpty(sql))
                {
                    return null;
                }

                List<FilterItem> FilterItems = new List<FilterItem>();

                DataTable theDataTable =
                    await sqlQuery.ExecuteReadSQLAsync(
                    sql, queryConnection);

                if (theDataTable == null)
                {
                    return FilterItems;
                }

                foreach (DataRow theDataRow in theDataTable.Rows)
                {
                    try
                    {
                        Guid fFiltersetId = GetDataRowField<Guid>(theDataRow, "FiltersetId");
                        Guid filterItemId = GetDataRowField<Guid>(theDataRow, "FilterItemId");
                        string filterId = GetDataRowField<string>(theDataRow, "FilterId");
                        string filterCaption = GetDataRowField<string>(theDataRow, "FilterCaption");
                        string uniqueName = GetDataRowField<string>(theDataRow, "UniqueName");
                        string caption = GetDataRowField<string>(theDataRow, "Caption");
                        string hierarchy = GetDataRowField<string>(theDataRow, "Hierarchy");
                        string dimension = GetDataRowField<string>(theDataRow, "Dimension");
                        string level = GetDataRowField<string>(theDataRow, "Level");
                        string cube = GetDataRowField<string>(theDataRow, "Cube");
                        DateTime createdDate = GetDataRowField<DateTime>(theDataRow, "CreatedDate");
                        string userId = GetDataRowField<string>(theDataRow, "UserId");
                        string providerId = GetDataRowField<string>(theDataRow, "ProviderId");

                        // Each row becomes one FilterItem in row order. FilterItemId comes from
                        // the stored row, and SaveFiltersetAsync sets that id on each item before
                        // building its insert.
                        FilterItem filterItem = new FilterItem
                        {
                            FilterId = filterId,
                            FilterItemId = filterItemId,
                            FilterCaption = filterCaption,
                            Caption = caption,
                            UniqueName = uniqueName,
                            Hierarchy = hierarchy,
                            Dimension = dimension,
                            Level = level,
                            Cube = cube,
                            UserId = userId,
                            ProviderId = providerId,
                            CreatedDate = createdDate
                        };

                        FilterItems.Add(filterItem);

                    }
                    catch (Exception ex)
                    {
                        // A row that cannot be mapped is logged and rethrown, ending the read; the
                        // outer catch records the message in SQLErrorMessage.
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }

                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug($"Read " + FilterItems.Count + " filtersetsFilterItems from the database.");
                }
                return FilterItems;
            }
            catch (Exception ex)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug($"End GetFiltersetsFilterItems");
                }
            }

        }

        /// <summary>
        /// Reads the custom filter items of one filterset on the caller's connection. Each row's
        /// two value columns and item caption become a FilterCustomItem, with the same
        /// null-versus-empty return contract as the other readers.
        /// </summary>
        public async Task<List<FilterCustomItem>> GetFiltersetCustomFilterItemsAsync(
            QueryConnection queryConnection, string filtersetId)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug($"Start GetFiltersetCustomFilterItems");
            }

            String sql = "";
            try
            {
                sql = SQLStatements.GetFiltersetCustomFilterItems(filtersetId);

                if (String.IsNullOrEmpty(sql))
                {
                    return null;
                }

                List<FilterCustomItem> CustomFilterItems = new List<FilterCustomItem>();

                DataTable theDataTable =
                    await sqlQuery.ExecuteReadSQLAsync(
                    sql, queryConnection);

                if (theDataTable == null)
                {
                    return CustomFilterItems;
                }

                foreach (DataRow theDataRow in theDataTable.Rows)
                {
                    try
                    {
                        Guid fFiltersetId = GetDataRowField<Guid>(theDataRow, "FiltersetId");
                        Guid filterItemId = GetDataRowField<Guid>(theDataRow, "FilterItemId");
                        string filterId = GetDataRowField<string>(theDataRow, "FilterId");
                        string filterCaption = GetDataRowField<string>(theDataRow, "FilterCaption");
                        // Value01 and Value02 are kept as strings with no conversion, so any
                        // parsing is left to the code that uses the item.
                        string value01 = GetDataRowField<string>(theDataRow, "Value01");
                        string value02 = GetDataRowField<string>(theDataRow, "Value02");
                        string itemCaption = GetDataRowField<string>(theDataRow, "ItemCaption");
                        DateTime createdDate = GetDataRowField<DateTime>(theDataRow, "CreatedDate");
                        string userId = GetDataRowField<string>(theDataRow, "UserId");
                        string providerId = GetDataRowField<string>(theDataRow, "ProviderId");

                        FilterCustomItem customFilterItem = new FilterCustomItem
                        {
                            FilterId = filterId,
                            FilterItemId = filterItemId,
                            FilterCaption = filterCaption,
                            ItemCaption = itemCaption,
                            Value01 = value01,
                            Value02 = value02,
                            UserId = userId,
                            ProviderId = providerId,
                            CreatedDate = createdDate
                        };

                        CustomFilterItems.Add(customFilterItem);

                    }
                    catch (Exception ex)
                    {
                        // A custom item row that fails to map ends the read here; no partial list
                        // is returned.
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }

                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug($"Read " + CustomFilterItems.Count + " filtersetsCustomFilterItems from the database.");
                }
                return CustomFilterItems;
            }
            catch (Exception ex)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug($"End GetFiltersetCustomFilterItems");
                }
            }

        }

    }
}
