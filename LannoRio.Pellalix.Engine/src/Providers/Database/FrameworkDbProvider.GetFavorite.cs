/*
 * Loads one saved favorite by id and rebuilds it as an object graph: the favorite, its report
 * states with their drill-down and un-drill-down members, and its filterset with its filter items
 * and custom filter items. The database returns one flat table in which every child table's
 * columns sit side by side, with repeated column names suffixed 1 to 4. The method reads the
 * favorite's own fields from the first row. It then groups the rows by each child's id to remove
 * the duplicates that the row combinations produce. Errors are recorded in the provider's
 * SQLErrorMessage before being rethrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using System.Data.SqlClient;
using Microsoft.Extensions.Logging;

using LannoRio.Pellalix.Engine.MyPellalix.Favorites;
using LannoRio.Pellalix.Engine.Schemas.Database;

using LannoRio.Pellalix.Engine.MyPellalix.Filtersets;


namespace LannoRio.Pellalix.Engine.Providers.Database
{
  using global::Pellalix.Engine.Providers.Database;
  using global::Pellalix.Common;
  
  public partial class FrameworkDbProvider : BaseSqlProvider, IDbProvider, IPellalixFrameworkProvider
  {   
    #region Favorite
    /// <summary>
    /// Returns null when no statement is produced, the reader returns no table, or no row matches.
    /// Otherwise it returns a Favorite that has at most one Filterset and any number of
    /// ReportStates.
    /// </summary>
    public async Task<Favorite> GetFavoriteAsync(
      System.Guid favoriteId)
    {
      // The matching "End" message is written in the finally block, so it also appears after early
      // null returns and after exceptions.
      log.LogDebug("Start GetFavorite");

      string SQL = "";
      try
      {
        // The statement text comes from SQLStatements; an empty result is treated as "nothing to
        // read", not as an error.
        SQL = SQLStatements.GetFavorite(favoriteId);

        if (string.IsNullOrEmpty(SQL))
          return null;

        // Runs on QueryConnection, the provider's read connection; a null table is handled the
        // same as an empty one.
        DataTable dt = await sqlQuery.ExecuteReadSQLAsync(SQL, QueryConnection);
        if (dt == null)
          return null;

        // A missing favorite is reported as null, not as an exception.
        if (dt.Rows.Count <= 0)
          return null;

        // Maps each flat row to an anonymous record. The query is deferred, so every First() and
        // GroupBy below enumerates the DataTable rows again instead of working from a stored list.
        var query = from fav in dt.AsEnumerable()
                                                                select new
                                                                {
                                                                  // Columns with the plain name belong to the
                                                                  // favorite. The numbered copies belong to joined
                                                                  // tables: 1 is mostly the report state (SortBy etc.)
                                                                  // or the filterset's IsPublic/StatusNo, 2 the
                                                                  // filterset, 3 the filter item, 4 the custom filter
                                                                  // item. Non-nullable reads such as
                                                                  // Field<int>("FavoriteType") or
                                                                  // Field<bool>("IsPublic") throw if the cell is
                                                                  // DBNull, and that exception reaches the catch
                                                                  // block.
                                                                  FavoriteId = fav.Field<Guid?>("FavoriteId"),
                                                                  FavoriteType = fav.Field<int>("FavoriteType"),
                                                                  FavoriteName = fav.Field<string>("FavoriteName"),
                                                                  FavoriteDescription = fav.Field<string>("FavoriteDescription"),
                                                                  OwnerStore = fav.Field<string>("OwnerStore"),
                                                                  ReportContainerId = fav.Field<string>("ReportContainerId"),
                                                                  ReportContainerName = fav.Field<string>("ReportContainerName"),
                                                                  ReportId = fav.Field<string>("ReportId"),
                                                                  MenuId = fav.Field<string>("MenuId"),
                                                                  MenuName = fav.Field<string>("MenuName"),
                                                                  IsPublic = fav.Field<bool>("IsPublic"),
                                                                  IsDefault = fav.Field<bool?>("IsDefault"),
                                                                  IncludePeriode = fav.Field<bool>("IncludePeriode"),
                                                                  IncludeFilters = fav.Field<bool>("IncludeFilters"),
                                                                  IncludeSorting = fav.Field<bool>("IncludeSorting"),
                                                                  IncludeAxes = fav.Field<bool>("IncludeAxes"),
                                                                  IncludeDrill = fav.Field<bool>("IncludeDrill"),
                                                                  UseAsStartPage = fav.Field<bool>("UseAsStartPage"),
                                                                  StatusNo = fav.Field<int>("StatusNo"),
                                                                  OrderNo = fav.Field<int?>("OrderNo"),
                                                                  CreatedDate = fav.Field<DateTime?>("CreatedDate"),
                                                                  UserId = fav.Field<string>("UserId"),
                                                                  ProviderId = fav.Field<string>("ProviderId"),
                                                                  Availability = fav.Field<int?>("Availability"),
                                                                  Roles = fav.Field<string>("Roles"),

                                                                  ReportStateId = fav.Field<Guid?>("ReportStateId"),
                                                                  ReportStateReportId = fav.Field<string>("ReportId1"),
                                                                  SortBy = fav.Field<string>("SortBy"),
                                                                  SortType = fav.Field<string>("SortType"),
                                                                  AlternativeAxisX = fav.Field<Guid?>("AlternativeAxisX"),
                                                                  AlternativeAxisY = fav.Field<Guid?>("AlternativeAxisY"),
                                                                  ReportStateCreatedDate = fav.Field<DateTime?>("CreatedDate1"),
                                                                  ReportStateUserId = fav.Field<string>("UserId1"),
                                                                  ReportStateProviderId = fav.Field<string>("ProviderId1"),
                                                                  JsonDefinition = fav.Field<string>("JsonDefinition"),

                                                                  StateMemberId = fav.Field<Guid?>("StateMemberId"),
                                                                  Type = fav.Field<string>("Type"),
                                                                  Caption = fav.Field<string>("Caption"),
                                                                  UniqueName = fav.Field<string>("UniqueName"),
                                                                  Dimension = fav.Field<string>("Dimension"),
                                                                  Hierarchy = fav.Field<string>("Hierarchy"),
                                                                  ParentUniqueName = fav.Field<string>("ParentUniqueName"),

                                                                  FiltersetId = fav.Field<Guid?>("FiltersetId"),
                                                                  FiltersetName = fav.Field<string>("FiltersetName"),
                                                                  FiltersetDescription = fav.Field<string>("FiltersetDescription"),
                                                                  FiltersetGroupId = fav.Field<Guid?>("FiltersetGroupId"),
                                                                  FiltersetOwnerStore = fav.Field<string>("FiltersetOwnerStore"),
                                                                  FiltersetIsPublic = fav.Field<bool?>("IsPublic1"),
                                                                  FiltersetStatusNo = fav.Field<int?>("StatusNo1"),
                                                                  FiltersetCreatedDate = fav.Field<DateTime?>("CreatedDate2"),
                                                                  FiltersetUserId = fav.Field<string>("UserId2"),
                                                                  FiltersetProviderId = fav.Field<string>("ProviderId2"),

                                                                  FilterItemId = fav.Field<Guid?>("FilterItemId"),
                                                                  FilterId = fav.Field<string>("FilterItemFilterId"),
                                                                  FilterCaption = fav.Field<string>("FilterCaption"),
                                                                  FilterItemUniqueName = fav.Field<string>("UniqueName1"),
                                                                  FilterItemCaption = fav.Field<string>("Caption1"),
                                                                  FilterItemHierarchy = fav.Field<string>("Hierarchy1"),
                                                                  FilterItemDimension = fav.Field<string>("Dimension1"),
                                                                  FilterItemLevel = fav.Field<string>("Level"),
                                                                  FilterItemCube = fav.Field<string>("Cube"),
                                                                  FilterItemCreatedDate = fav.Field<DateTime?>("CreatedDate3"),
                                                                  FilterItemUserId = fav.Field<string>("UserId3"),
                                                                  FilterItemProviderId = fav.Field<string>("ProviderId3"),

                                                                  FilterCustomItemId = fav.Field<Guid?>("FilterItemId1"),
                                                                  FilterCustomId = fav.Field<string>("FilterCustomItemFilterId"),
                                                                  FilterCustomCaption = fav.Field<string>("FilterCaption1"),
                                                                  FilterCustomItemCaption = fav.Field<string>("ItemCaption"),
                                                                  FilterCustomValue01 = fav.Field<string>("Value01"),
                                                                  FilterCustomValue02 = fav.Field<string>("Value02"),
                                                                  FilterCustomItemCreatedDate = fav.Field<DateTime?>("CreatedDate4"),
                                                                  FilterCustomItemUserId = fav.Field<string>("UserId4"),
                                                                  FilterCustomItemProviderId = fav.Field<string>("ProviderId4")
                                                                };

        // Favorite-level values are the same on every row of the join, so the first row supplies
        // them. Defaults apply for nulls: IsDefault becomes false, OrderNo becomes 0 and
        // Availability becomes 10. Roles is split on commas with no trimming, so "Admin, Sales"
        // gives "Admin" and " Sales", and an empty or null value gives an empty list.
        Favorite f = new Favorite
        {
          FavoriteId = query.First().FavoriteId,
          FavoriteType = query.First().FavoriteType,
          FavoriteName = query.First().FavoriteName,
          FavoriteDescription = query.First().FavoriteDescription,
          OwnerStore = query.First().OwnerStore,
          ReportContainerId = query.First().ReportContainerId,
          ReportContainerName = query.First().ReportContainerName,
          ReportId = query.First().ReportId,
          MenuId = query.First().MenuId,
          MenuName = query.First().MenuName,
          IsPublic = query.First().IsPublic,
          IsDefault = query.First().IsDefault ?? false,
          IncludePeriode = query.First().IncludePeriode,
          IncludeFilters = query.First().IncludeFilters,
          IncludeSorting = query.First().IncludeSorting,
          IncludeAxes = query.First().IncludeAxes,
          IncludeDrill = query.First().IncludeDrill,
          UseAsStartPage = query.First().UseAsStartPage,
          StatusNo = query.First().StatusNo,
          OrderNo = query.First().OrderNo ?? 0,
          CreatedDate = query.First().CreatedDate,
          UserId = query.First().UserId,
          ProviderId = query.First().ProviderId,
          Availability = query.First().Availability ?? 10,
          Roles = !String.IsNullOrEmpty(query.First().Roles) ? query.First().Roles.Split(',').ToList() : new List<string>()
        };

         //ReportState
        foreach (var x in query.GroupBy(x => x.ReportStateId).ToList())
        {
          // A null key means the row's joined report-state columns were empty, meaning the
          // favorite has no report state on that row; such groups are skipped.
          if (x.Key.HasValue)
          {
            // The first row of the group supplies the state's fields. Because AlternativeAxisX/Y
            // are nullable Guids, ToString yields an empty string when the column is null, not
            // "null".
            ReportState rs = new ReportState
            {
              DrillDowns = new List<StateMember>(),
              UnDrillDowns = new List<StateMember>(),
              ReportStateId = x.Key,
              ReportId = x.First().ReportStateReportId,
              SortBy = x.First().SortBy,
              SortType = x.First().SortType,
              AlternativeAxisX = x.First().AlternativeAxisX.ToString(),
              AlternativeAxisY = x.First().AlternativeAxisY.ToString(),
              CreatedDate = x.First().ReportStateCreatedDate,
              UserId = x.First().ReportStateUserId,
              ProviderId = x.First().ReportStateProviderId,
              JsonDefinition = x.First().JsonDefinition,
            };

            // Report states are added in the order their ids first appear in the rows, which
            // GroupBy preserves.
            f.ReportStates.Add(rs);


            // Inside this lambda x is a row, not the enclosing group. The whole row set is
            // filtered again by this state's id and then grouped by member id, so a member
            // repeated across filter rows is built once.
            foreach (var s in query.Where(x => x.ReportStateId == rs.ReportStateId).GroupBy(y => y.StateMemberId))
            {
              // Rows with no state member still appear in the group with a null key and are
              // ignored here.
              if (s.Key.HasValue)
              {
                StateMember sm = new StateMember
                {
                  StateMemberId = s.Key,
                  Caption = s.First().Caption,
                  UniqueName = s.First().UniqueName,
                  Dimension = s.First().Dimension,
                  Hierarchy = s.First().Hierarchy,
                  ParentUniqueName = s.First().ParentUniqueName
                };

                // The Type match is exact and case-sensitive. A member whose Type is neither
                // "DrillDown" nor "UnDrillDown" is built but added to neither list.
                if (s.First().Type == "DrillDown")
                  rs.DrillDowns.Add(sm);

                if (s.First().Type == "UnDrillDown")
                  rs.UnDrillDowns.Add(sm);
              }
            }
          }
        }

        //Filterset
        foreach (var x in query.GroupBy(x => x.FiltersetId).ToList())
        {
          // Same null-key rule as for report states: rows without a filterset id contribute
          // nothing here.
          if (x.Key.HasValue)
          {
            // FiltersetIsPublic and FiltersetStatusNo come from nullable columns but are unwrapped
            // with .Value, which throws InvalidOperationException when the filterset row has a
            // null there; that exception goes to the catch block.
            Filterset fs = new Filterset
            {
              FiltersetId = x.Key,
              FiltersetName = x.First().FiltersetName,
              FiltersetDescription = x.First().FiltersetDescription,
              FiltersetGroupId = x.First().FiltersetGroupId,
              FiltersetOwnerStore = x.First().FiltersetOwnerStore,
              IsPublic = x.First().FiltersetIsPublic.Value,
              StatusNo = x.First().FiltersetStatusNo.Value,
              CreatedDate = x.First().FiltersetCreatedDate,
              UserId = x.First().FiltersetUserId,
              ProviderId = x.First().FiltersetProviderId,
              FilterItems = new List<FilterItem>(),
              CustomFilterItems = new List<FilterCustomItem>()
            };

            // The favorite holds a single filterset, so if the rows carry several filterset ids,
            // each assignment replaces the previous one and the last group in row order remains.
            f.Filterset = fs;

            // Here f is the lambda's row, not the Favorite being built. Rows for this filterset
            // are grouped by FilterItemId so each filter item is created once, however many
            // report-state or custom-item rows repeat it.
            foreach (var y in query.Where(f => f.FiltersetId == fs.FiltersetId).GroupBy(f => f.FilterItemId))
            {
              // A null FilterItemId means the row came from a custom item or state member only,
              // with no regular filter item.
              if (y.Key.HasValue)
              {
                // The suffixed columns (UniqueName1, Caption1, Hierarchy1, Dimension1,
                // CreatedDate3 and so on) carry the filter item's values, distinct from the state
                // member's unsuffixed ones.
                FilterItem fi = new FilterItem
                {
                  FilterItemId = y.Key.Value,
                  FilterId = y.First().FilterId,
                  Caption = y.First().FilterItemCaption,
                  UniqueName = y.First().FilterItemUniqueName,
                  FilterCaption = y.First().FilterCaption,
                  Hierarchy = y.First().FilterItemHierarchy,
                  Dimension = y.First().FilterItemDimension,
                  Level = y.First().FilterItemLevel,
                  Cube = y.First().FilterItemCube,
                  CreatedDate = y.First().FilterItemCreatedDate,
                  UserId = y.First().FilterItemUserId,
                  ProviderId = y.First().FilterItemProviderId
                };
              
                fs.FilterItems.Add(fi);
              }
            }

            // Custom items are collected the same way, keyed by the FilterItemId1 column, so
            // regular and custom items never mix even though both tables use a column named
            // FilterItemId.
            foreach (var y in query.Where(f => f.FiltersetId == fs.FiltersetId).GroupBy(f => f.FilterCustomItemId))
            {
              // Groups with a null custom-item id are the rows that only carried regular filter
              // items or other children.
              if (y.Key.HasValue)
              {
                // Value01 and Value02 are copied as the raw strings stored for the custom filter.
                FilterCustomItem fci = new FilterCustomItem
                {
                  FilterItemId = y.Key.Value,
                  FilterId = y.First().FilterCustomId,
                  FilterCaption = y.First().FilterCustomCaption,
                  ItemCaption = y.First().FilterCustomItemCaption,
                  Value01 = y.First().FilterCustomValue01,
                  Value02 = y.First().FilterCustomValue02,
                  CreatedDate = y.First().FilterCustomItemCreatedDate,
                  UserId = y.First().FilterCustomItemUserId,
                  ProviderId = y.First().FilterCustomItemProviderId
                };

                  // Custom items keep the order in which their ids first appear in the rows.
                  fs.CustomFilterItems.Add(fci);
              }
            }
          }
        }

        // Checking the level first avoids building the interpolated message when debug logging is
        // off.
        if (log.IsEnabled(LogLevel.Debug))
        {
          log.LogDebug($"Read favorite {favoriteId} from the database.");
        }

        // The graph is complete here; children whose ids were all null leave their lists empty
        // rather than null.
        return f;
      }
      catch (Exception ex)
      {
        // Stores the readable message on the provider so callers can inspect SQLErrorMessage after
        // catching. Each failure overwrites the previous value.
        SQLErrorMessage = Functions.GetExceptionMessage(ex);
        // A bare rethrow keeps the original stack trace for the caller.
        throw;
      }
      finally
      {
        // Runs on every exit path, pairing with the "Start" message above.
        log.LogDebug("End GetFavorite");
      }
    }
    #endregion
  }
}
