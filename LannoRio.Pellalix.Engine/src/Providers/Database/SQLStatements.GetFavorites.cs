/*
 * Builds SQL Server statements as plain strings for reading filtersets, filterset groups, their
 * filter items, favorites, report states and state members, and for deleting connections,
 * palettes, colors, skins and other setup rows. Each method assembles its statement in a
 * StringBuilder or one concatenated expression. Caller values go straight into the text after
 * passing through RemoveHarmfulSQLCharacters, after having single quotes doubled, or as a
 * formatted Guid. Nothing here runs the SQL: the caller executes the returned string. Most methods
 * write Start and End debug entries to the shared log of the partial class; no other state is
 * shared, so the methods can be called in any order.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Text;

namespace LannoRio.Pellalix.Engine.Providers.Database
{
    public static partial class SQLStatements
    {
        /// <summary>
        /// Returns a SELECT over Filtersets in which each non-null or non-empty argument adds one
        /// AND condition. getAllForMigration drops the userId, providerId and ownerStore conditions
        /// and the default empty-FilterId condition, but keeps isPublic, filtersetId,
        /// filtersetTypes and filterId. Example: isPublic true and userId u1 add AND IsPublic = 1
        /// and AND (UserId = 'u1' OR IsNull(Availability,10) &gt; 10).
        /// </summary>
        public static string GetFiltersets(bool? isPublic = null, string filtersetId = null, string userId = null, string ownerStore = null, string providerId = null, string filtersetTypes = null, string filterId = null, bool getAllForMigration = false)
        {
            // IsEnabled skips the LogDebug call when debug logging is off; the matching End entry
            // sits in finally, so it is written whether the method returns or throws.
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start GetFiltersets");
            try
            {
                StringBuilder sbSql = new StringBuilder();

                sbSql.AppendLine("SELECT");
                // OrderByKey is 0 when Availability exceeds 10 and 1 otherwise, including a NULL
                // Availability, because the comparison is then not true. The ORDER BY sorts on it
                // first, so a row with Availability 20 lists before one with 10 or NULL, whatever
                // their names.
                sbSql.Append("IIF(Availability > 10, 0, 1) as 'OrderByKey', ");
                sbSql.Append("FiltersetId, ");
                sbSql.Append("FiltersetName, ");
                sbSql.Append("FiltersetDescription, ");
                sbSql.Append("FiltersetGroupId, ");
                sbSql.Append("FiltersetOwnerStore, ");
                sbSql.Append("IsPublic, ");
                sbSql.Append("StatusNo, ");
                sbSql.Append("OrderNo, ");
                sbSql.Append("UserId, ");
                sbSql.Append("FiltersetType, ");
                sbSql.Append("ProviderId, ");
                sbSql.Append("CreatedDate, ");
                sbSql.Append("FilterId, ");
                sbSql.Append("Availability, ");
                sbSql.Append("Roles ");
                sbSql.AppendLine("FROM Filtersets");
                // WHERE 1=1 is always true and lets every optional condition below begin with AND,
                // without tracking which one comes first.
                sbSql.AppendLine("WHERE 1=1");
                // Rows with StatusNo 95 are excluded in every case, migration included.
                sbSql.AppendLine("AND StatusNo <> 95");
                if (isPublic != null)
                {
                    // isPublic is a nullable bool: null adds no condition, true writes 1 and false
                    // writes 0.
                    sbSql.AppendLine($"AND IsPublic = {(isPublic == true ? 1 : 0)}");
                }
                if (!string.IsNullOrEmpty(filtersetId))
                {
                    sbSql.AppendLine($"AND FiltersetId = '{RemoveHarmfulSQLCharacters(filtersetId)}'");
                }
                // Outside migration a row passes when it belongs to the user or its Availability
                // is over 10. IsNull reads a NULL Availability as 10, so such rows count as not
                // over 10 and must match the user. The parentheses keep the OR from escaping the
                // surrounding ANDs.
                if (!string.IsNullOrEmpty(userId) && !getAllForMigration)
                {
                    sbSql.AppendLine($"AND (UserId = '{RemoveHarmfulSQLCharacters(userId)}' OR IsNull(Availability,10) > 10)");
                }
                if (!string.IsNullOrEmpty(providerId) && !getAllForMigration)
                {
                    sbSql.AppendLine($"AND ProviderId = '{RemoveHarmfulSQLCharacters(providerId)}'");
                }
                if (!string.IsNullOrEmpty(ownerStore) && !getAllForMigration)
                {
                    // Same shape as the user condition, and both apply together. With userId and
                    // ownerStore set, a row with Availability 5 must match the user and the store,
                    // while a row with Availability 20 passes both.
                    sbSql.AppendLine($"AND (FiltersetOwnerStore = '{RemoveHarmfulSQLCharacters(ownerStore)}' OR IsNull(Availability,10) > 10)");
                }
                if (!string.IsNullOrEmpty(filtersetTypes))
                {
                    // The value is placed inside IN (...) without added quotes, so the caller
                    // supplies a ready list: 10,20 becomes FiltersetType IN (10,20).
                    sbSql.AppendLine($"AND FiltersetType IN ({RemoveHarmfulSQLCharacters(filtersetTypes)})");
                }
                // With a filterId, only filtersets bound to that filter return. Without one,
                // outside migration, only filtersets whose FilterId is NULL or empty return. In
                // migration with no filterId neither condition is added, so both kinds come back.
                if (!string.IsNullOrEmpty(filterId))
                {
                        sbSql.AppendLine($"AND FilterId = '{RemoveHarmfulSQLCharacters(filterId)}'");
                }
                else if(!getAllForMigration)
                {
                    sbSql.AppendLine("AND (FilterId is null OR FilterId = '')");
                }
                // OrderByKey is the alias computed in the select list; SQL Server accepts a select
                // alias in ORDER BY.
                sbSql.AppendLine("ORDER BY OrderByKey ASC, FiltersetName ASC");
                return sbSql.ToString();
            }
            catch (Exception)
            {
                // A bare throw rethrows with the original stack trace, and the finally block still
                // logs End first.
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End GetFiltersets");
            }
        }

        /// <summary>
        /// Returns a SELECT over FiltersetGroups with one optional AND condition per non-empty
        /// argument. Unlike GetFiltersets, userId and groupOwnerStore are plain equality with no
        /// Availability exception, and there is no StatusNo condition.
        /// </summary>
        public static string GetFiltersetGroups(bool? isPublic = null, string userId = null, string groupOwnerStore = null, string providerId = null)
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start GetFiltersetGroups");
            try
            {
                StringBuilder sbSql = new StringBuilder();

                sbSql.AppendLine("SELECT");
                sbSql.Append("FiltersetGroupId, ");
                sbSql.Append("FiltersetGroupName, ");
                sbSql.Append("FiltersetGroupDescription, ");
                sbSql.Append("FiltersetParentGroupId, ");
                sbSql.Append("IsPublic,");
                sbSql.Append("FiltersetGroupOwnerStore, ");
                sbSql.Append("UserId, ");
                sbSql.Append("ProviderId, ");
                sbSql.Append("CreatedDate ");
                sbSql.AppendLine("FROM FiltersetGroups");
                sbSql.AppendLine("WHERE 1=1");

                if (isPublic != null)
                {
                    sbSql.AppendLine($"AND IsPublic = {(isPublic == true ? 1 : 0)}");
                }
                if (!string.IsNullOrEmpty(userId))
                {
                    sbSql.AppendLine($"AND UserId = '{RemoveHarmfulSQLCharacters(userId)}'");
                }
                if (!string.IsNullOrEmpty(providerId))
                {
                    sbSql.AppendLine($"AND ProviderId = '{RemoveHarmfulSQLCharacters(providerId)}'");
                }
                if (!string.IsNullOrEmpty(groupOwnerStore))
                {
                    sbSql.AppendLine($"AND FiltersetGroupOwnerStore = '{RemoveHarmfulSQLCharacters(groupOwnerStore)}'");
                }
                // IsPublic ascending puts 0 before 1, so non-public groups list first, each part
                // sorted by name.
                sbSql.AppendLine("ORDER BY IsPublic, FiltersetGroupName ASC");

                return sbSql.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End GetFiltersetGroups");
            }
        }

        /// <summary>
        /// Returns the FilterItems rows of one filterset, sorted by filter, then filter caption,
        /// then item caption. Single quotes in filtersetId are doubled, so O'x is written as
        /// 'O''x'. A null filtersetId interpolates as nothing, and the comparison is then against
        /// an empty literal.
        /// </summary>
        public static string GetFiltersetFilterItems(string filtersetId)
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start GetFiltersetFilterItems");
            try
            {
                StringBuilder sbSql = new StringBuilder();
                sbSql.AppendLine("SELECT");
                sbSql.Append("fi.FiltersetId, ");
                sbSql.Append("fi.FilterItemId, ");
                sbSql.Append("fi.FilterId, ");
                sbSql.Append("fi.FilterCaption, ");
                sbSql.Append("fi.UniqueName, ");
                sbSql.Append("fi.Caption, ");
                sbSql.Append("fi.Hierarchy, ");
                sbSql.Append("fi.Dimension, ");
                sbSql.Append("fi.Level, ");
                sbSql.Append("fi.Cube, ");
                sbSql.Append("fi.UserId, ");
                sbSql.Append("fi.ProviderId, ");
                sbSql.Append("fi.CreatedDate ");
                sbSql.AppendLine("FROM FilterItems fi");
                sbSql.AppendLine($"WHERE fi.FiltersetId = '{filtersetId?.Replace("'", "''")}'");
                sbSql.AppendLine("ORDER BY fi.FilterId, fi.FilterCaption ASC, fi.Caption ASC");
                return sbSql.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End GetFiltersetFilterItems");
            }
        }

        /// <summary>
        /// Follows the GetFiltersetFilterItems pattern for FilterCustomItems, whose rows carry
        /// Value01, Value02 and an item caption instead of member names. The sort ends with Value01
        /// and then Value02, so rows with equal captions are ordered by their values.
        /// </summary>
        public static string GetFiltersetCustomFilterItems(string filtersetId)
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start GetFiltersetCustomFilterItems");
            try
            {
                StringBuilder sbSql = new StringBuilder();
                sbSql.AppendLine("SELECT");
                sbSql.Append("fci.FiltersetId, ");
                sbSql.Append("fci.FilterItemId, ");
                sbSql.Append("fci.FilterId, ");
                sbSql.Append("fci.FilterCaption, ");
                sbSql.Append("fci.Value01, ");
                sbSql.Append("fci.Value02, ");
                sbSql.Append("fci.ItemCaption, ");
                sbSql.Append("fci.UserId, ");
                sbSql.Append("fci.ProviderId, ");
                sbSql.Append("fci.CreatedDate ");
                sbSql.AppendLine("FROM FilterCustomItems fci");
                sbSql.AppendLine($"WHERE fci.FiltersetId = '{filtersetId?.Replace("'", "''")}'");
                sbSql.AppendLine("ORDER BY fci.FilterId, fci.FilterCaption ASC, fci.ItemCaption ASC, fci.Value01 ASC, fci.Value02 ASC");
                return sbSql.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End GetFiltersetCustomFilterItems");
            }
        }

        /// <summary>
        /// Reads the FiltersetId values linked to one favorite through FavoriteFiltersets. A Guid
        /// interpolates in its default hyphenated 36-character form without braces, so it needs no
        /// quote doubling.
        /// </summary>
        public static string GetFiltersetIdsForFavorite(Guid favoriteId)
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start GetFiltersetIdsForFavorite");
            try
            {
                StringBuilder sbSql = new StringBuilder();
                sbSql.AppendLine("SELECT");
                sbSql.Append("FiltersetId ");
                sbSql.AppendLine($"FROM FavoriteFiltersets WHERE FavoriteId = '{favoriteId}'");
                return sbSql.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End GetFiltersetIdsForFavorite");
            }
        }

        /// <summary>
        /// Returns a SELECT over Favorites with the report container name and the menu name joined
        /// in. Outside migration, only the caller's own type-10 favorites and every favorite of a
        /// higher type qualify. The result is then narrowed by StatusNo, favoriteTypes and
        /// reportId.
        /// </summary>
        public static string GetFavorites(string userId, string providerId, string favoriteTypes = null, string reportId = null, bool getAllForMigration = false)
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start GetFavorites");
            try
            {
                StringBuilder sbSql = new StringBuilder();

                sbSql.AppendLine("SELECT");
                sbSql.Append("fav.FavoriteId, ");
                sbSql.Append("fav.FavoriteType, ");
                sbSql.Append("fav.FavoriteName, ");
                sbSql.Append("fav.FavoriteDescription, ");
                sbSql.Append("rc.ReportContainerName, ");
                sbSql.Append("fav.ReportContainerId, ");
                sbSql.Append("fav.ReportId, ");
                sbSql.Append("fav.MenuId, ");
                sbSql.Append("m.MenuName, ");
                sbSql.Append("fav.OwnerStore, ");
                sbSql.Append("fav.IsPublic, ");
                sbSql.Append("fav.IsDefault, ");
                sbSql.Append("fav.IncludeAxes, ");
                sbSql.Append("fav.IncludeFilters, ");
                sbSql.Append("fav.IncludeDrill, ");
                sbSql.Append("fav.IncludePeriode, ");
                sbSql.Append("fav.IncludeSorting, ");
                sbSql.Append("fav.UseAsStartPage, ");
                sbSql.Append("fav.StatusNo, ");
                sbSql.Append("fav.OrderNo, ");
                sbSql.Append("fav.UserId, ");
                sbSql.Append("fav.ProviderId, ");
                sbSql.Append("fav.CreatedDate, ");
                sbSql.Append("fav.Availability, ");
                sbSql.Append("fav.Roles ");
                sbSql.AppendLine("FROM Favorites fav");

                #region Left outer joins
                // LEFT OUTER JOIN keeps favorites whose container or menu id has no match;
                // ReportContainerName or MenuName is then NULL.
                sbSql.AppendLine("LEFT OUTER JOIN ReportContainers rc ON (rc.ReportContainerId = fav.ReportContainerId)");
                sbSql.AppendLine("LEFT OUTER JOIN Menus m ON (m.MenuId = fav.MenuId)");
                #endregion

                // In migration mode the user, provider and type restriction is replaced by an
                // always-true WHERE. Every favorite not removed by the AND conditions below then
                // returns, for every user.
                if(getAllForMigration)
                {
                    sbSql.AppendLine("WHERE 1 = 1");
                } 
                else //normal sql, getAllForMigration == false
                {
                    // A favorite returns when it is type 10 and belongs to this user and provider,
                    // or when its type is above 10, whoever owns it. Example: user A's type-10
                    // favorite is hidden from user B, while a type-20 favorite of A returns to
                    // both. Quotes are doubled; a null userId or providerId becomes an empty
                    // literal.
                    sbSql.AppendLine($"WHERE ((fav.UserId = '{userId?.Replace("'", "''")}' AND fav.ProviderId = '{providerId?.Replace("'", "''")}' AND fav.FavoriteType = 10) OR (fav.FavoriteType > 10))");
                }
                // This AND applies in both modes, so favorites with StatusNo 95 never return from
                // this query.
                sbSql.AppendLine("AND fav.StatusNo <> 95");
                if (!string.IsNullOrEmpty(favoriteTypes))
                {
                    // favoriteTypes is placed unquoted inside in (...), so it must be a
                    // comma-separated list such as 10,20.
                    sbSql.AppendLine($"AND fav.FavoriteType in ({RemoveHarmfulSQLCharacters(favoriteTypes)})");
                }
                if (!string.IsNullOrEmpty(reportId))
                {
                    // Single quotes in reportId are doubled before it is quoted into the
                    // comparison.
                    sbSql.AppendLine($"AND fav.ReportId = '{reportId.Replace("'", "''")}'");
                }
                // The same reportId test chooses the sort. For one report, favorites follow their
                // OrderNo; otherwise the newest CreatedDate comes first. FavoriteName breaks ties
                // in both cases.
                if (!string.IsNullOrEmpty(reportId))
                {
                    sbSql.AppendLine("ORDER BY fav.OrderNo ASC, fav.FavoriteName ASC");
                }
                else
                {
                    sbSql.AppendLine("ORDER BY fav.CreatedDate DESC, fav.FavoriteName ASC");
                }
                return sbSql.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End GetFavorites");
            }
        }

        /// <summary>
        /// Returns one query that flattens a favorite with its report states, state members,
        /// filtersets, filter items, custom items, report container and menu. The joins are FULL
        /// OUTER, but the WHERE on fav.FavoriteId drops rows that have no favorite. Rows multiply:
        /// a filterset with 2 filter items and 3 custom items yields 6 rows, repeated for each
        /// state member row. Both FilterId columns get aliases because * returns them under one
        /// name. The Guid is wrapped in braces inside the quoted literal.
        /// </summary>
        public static string GetFavorite(Guid favoriteId)
        {
            return "SELECT fi.FilterId as FilterItemFilterId, fci.FilterId as FilterCustomItemFilterId, * " +
                        "FROM Favorites fav " +
                        "FULL OUTER JOIN ReportStates rs ON fav.FavoriteId = rs.FavoriteId " +
                        "FULL OUTER JOIN StateMembers sm ON rs.ReportStateId = sm.ReportStateId " +
                        "FULL OUTER JOIN Filtersets f ON fav.FavoriteId = f.FavoriteId " +
                        "FULL OUTER JOIN FilterItems fi ON f.FiltersetId = fi.FiltersetId " +
                        "FULL OUTER JOIN FilterCustomItems fci ON f.FiltersetId = fci.FiltersetId " +
                        "FULL OUTER JOIN ReportContainers rc ON (rc.ReportContainerId = fav.ReportContainerId) " +

                        "FULL OUTER JOIN Menus m ON (m.MenuId = fav.MenuId) " + 

                        "WHERE fav.FavoriteId = '{" + favoriteId.ToString() +"}'";
        }

        /// <summary>
        /// Selects the newest favorite of the given type that this user and provider marked as
        /// start page. When several are marked, TOP 1 with CreatedDate DESC keeps only the latest;
        /// when none is, no row returns. favoriteType is an int and is written directly.
        /// </summary>
        public static string GetStartupFavoriteId(string userId, string providerId, int favoriteType)
        {
            return $"SELECT TOP 1 FavoriteId FROM Favorites WHERE UserId = '{RemoveHarmfulSQLCharacters(userId)}' AND ProviderId = '{RemoveHarmfulSQLCharacters(providerId)}' AND UseAsStartPage = 1 AND FavoriteType = {favoriteType} ORDER BY CreatedDate DESC";
        }

        /// <summary>
        /// Reads the report states linked to a favorite through FavoriteReportStates. The IN
        /// subquery returns each state once, even when it is linked to the favorite more than once.
        /// </summary>
        public static string GetReportStates(Guid favoriteId)
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start GetReportStates");
            try
            {
                StringBuilder sbSql = new StringBuilder();
                sbSql.AppendLine("SELECT");
                sbSql.Append("ReportStateId, ");
                sbSql.Append("ReportId, ");
                sbSql.Append("SortBy, ");
                sbSql.Append("SortType, ");
                sbSql.Append("AlternativeAxisX, ");
                sbSql.Append("AlternativeAxisY, ");
                sbSql.Append("UserId, ");
                sbSql.Append("ProviderId, ");
                sbSql.Append("JsonDefinition, ");
                sbSql.Append("CreatedDate ");
                sbSql.AppendLine($"FROM ReportStates WHERE ReportStateId IN (SELECT ReportStateId FROM FavoriteReportStates WHERE FavoriteId = '{favoriteId}' )");
                return sbSql.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End GetReportStates");
            }
        }

        /// <summary>
        /// Reads the state members linked to one report state through the table named by
        /// linkTableName, which is written verbatim into the subquery. The same builder therefore
        /// serves any link table that has StateMemberId and ReportStateId columns.
        /// </summary>
        public static string GetStateMembers(Guid reportStateId, string linkTableName)
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start GetStateMembers");
            try
            {
                StringBuilder sbSql = new StringBuilder();
                sbSql.AppendLine("SELECT");
                sbSql.Append("StateMemberId, ");
                sbSql.Append("Caption, ");
                sbSql.Append("UniqueName, ");
                sbSql.Append("Dimension, ");
                sbSql.Append("Hierarchy, ");
                sbSql.Append("ParentUniqueName ");
                sbSql.AppendLine($"FROM StateMembers WHERE StateMemberId IN (SELECT StateMemberId FROM {linkTableName} WHERE ReportStateId = '{reportStateId}' )");
                return sbSql.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End GetStateMembers");
            }
        }




        /// <summary>
        /// Returns a DELETE for the connection whose ConnectionID equals the cleaned conn.ID. A
        /// null conn throws NullReferenceException when ID is read; the exception is rethrown after
        /// finally logs End.
        /// </summary>
        public static string DeleteConnection(global::Pellalix.Common.Olap.QueryConnection conn) {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start DeleteConnection");
            try {
                StringBuilder sbSql = new StringBuilder();
                sbSql.AppendLine("Delete From Connections");
                sbSql.AppendLine(String.Format("Where ConnectionID = '{0}'", RemoveHarmfulSQLCharacters(conn.ID)));
                return sbSql.ToString();
            }
            catch (Exception) {
                throw;
            }
            finally {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End DeleteConnection");
            }
        }

        /// <summary>
        /// Deletes one palette by its cleaned PaletteID; the square brackets quote the column name
        /// for SQL Server.
        /// </summary>
        public static string DeletePalette(LannoRio.Pellalix.Engine.General.Palette pal) {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start DeletePalette");
            try {
                StringBuilder sbSql = new StringBuilder();
                sbSql.AppendLine("Delete From Palettes");
                sbSql.AppendLine(String.Format("Where [PaletteID] = '{0}'", RemoveHarmfulSQLCharacters(pal.PaletteID)));
                return sbSql.ToString();
            }
            catch (Exception) {
                throw;
            }
            finally {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End DeletePalette");
            }
        }

        /// <summary>
        /// There is no WHERE clause, so the statement removes every row of Palettes.
        /// </summary>
        public static string DeletePalettes() {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start DeletePalettes");
            try {
                StringBuilder sbSql = new StringBuilder();
                sbSql.AppendLine("Delete From Palettes");
                return sbSql.ToString();
            }
            catch (Exception) {
                throw;
            }
            finally {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End DeletePalettes");
            }
        }
        /// <summary>
        /// Deletes one row of PaletteColors, matched on PaletteColorID by the cleaned
        /// PaletteColorId.
        /// </summary>
        public static string DeletePaletteColor(LannoRio.Pellalix.Engine.General.PaletteColor paletteColor) {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start DeletePaletteColor");
            try {
                StringBuilder sbSql = new StringBuilder();
                sbSql.AppendLine("Delete From PaletteColors");
                sbSql.AppendLine(String.Format("Where [PaletteColorID] = '{0}'", RemoveHarmfulSQLCharacters(paletteColor.PaletteColorId)));
                return sbSql.ToString();
            }
            catch (Exception) {
                throw;
            }
            finally {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End DeletePaletteColor");
            }
        }

        /// <summary>
        /// There is no WHERE clause, so the statement removes every row of PaletteColors.
        /// </summary>
        public static string DeletePaletteColors() {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start DeletePaletteColors");
            try {
                StringBuilder sbSql = new StringBuilder();
                sbSql.AppendLine("Delete From PaletteColors");
                return sbSql.ToString();
            }
            catch (Exception) {
                throw;
            }
            finally {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End DeletePaletteColors");
            }
        }

        /// <summary>
        /// ColorID is turned into text with ToString before cleaning, so the id is always written
        /// as a quoted literal.
        /// </summary>
        public static string DeleteSystemColor(LannoRio.Pellalix.Engine.General.SystemColor col) {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start DeleteSystemColor");
            try {
                StringBuilder sbSql = new StringBuilder();
                sbSql.AppendLine("Delete From Colors");
                sbSql.AppendLine(String.Format("Where [ColorID] = '{0}'", RemoveHarmfulSQLCharacters(col.ColorID.ToString())));
                return sbSql.ToString();
            }
            catch (Exception) {
                throw;
            }
            finally {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End DeleteSystemColor");
            }
        }

        /// <summary>
        /// Deletes one skin; SkinID is turned into text, cleaned and quoted.
        /// </summary>
        public static string DeleteSkin(LannoRio.Pellalix.Engine.General.Skin skin) {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start DeleteSkin");
            try {
                StringBuilder sbSql = new StringBuilder();
                sbSql.AppendLine("DELETE FROM Skins");
                sbSql.AppendLine(String.Format("Where [SkinID] = '{0}'", RemoveHarmfulSQLCharacters(skin.SkinID.ToString())));
                return sbSql.ToString();
            }
            catch (Exception) {
                throw;
            }
            finally {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End DeleteSkin");
            }
        }

        /// <summary>
        /// Deletes one comparable periode deviation, matched on its bracketed ID column.
        /// </summary>
        public static string DeleteComparablePeriodeDeviation(LannoRio.Pellalix.Engine.General.ComparablePeriodeDeviation cpd) {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start ComparablePeriodeDeviation");
            try {
                StringBuilder sbSql = new StringBuilder();
                sbSql.AppendLine("DELETE FROM ComparablePeriodeDeviations");
                sbSql.AppendLine(String.Format("WHERE [ComparablePeriodeDeviationID] = '{0}'", RemoveHarmfulSQLCharacters(cpd.ComparablePeriodeDeviationID)));
                return sbSql.ToString();
            }
            catch (Exception) {
                throw;
            }
            finally {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End ComparablePeriodeDeviation");
            }
        }

        /// <summary>
        /// Deletes one filter group, matched on the text form of its ID.
        /// </summary>
        public static string DeleteFilterGroup(LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities.FilterGroup filterGroup) {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start DeleteFilterGroup");
            try {
                StringBuilder sbSql = new StringBuilder();
                sbSql.AppendLine("Delete From FilterGroups");
                sbSql.AppendLine(String.Format("Where ID = '{0}'", RemoveHarmfulSQLCharacters(filterGroup.ID.ToString())));
                return sbSql.ToString();
            }
            catch (Exception) {
                throw;
            }
            finally {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End DeleteFilterGroup");
            }
        }

        /// <summary>
        /// There is no WHERE clause, so the statement removes every row of FilterGroups.
        /// </summary>
        public static string DeleteFilterGroups() {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start DeleteFilterGroups");
            try {
                StringBuilder sbSql = new StringBuilder();
                sbSql.AppendLine("Delete From FilterGroups");
                return sbSql.ToString();
            }
            catch (Exception) {
                throw;
            }
            finally {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End DeleteFilterGroups");
            }
        }

        /// <summary>
        /// Deletes one column type, matched on the text form of its ID.
        /// </summary>
        public static string DeleteColumnType(LannoRio.Pellalix.Engine.General.ColumnType columnType) {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start DeleteColumnType");
            try {
                StringBuilder sbSql = new StringBuilder();
                sbSql.AppendLine("Delete From ColumnTypes");
                sbSql.AppendLine(String.Format("Where ID = '{0}'", RemoveHarmfulSQLCharacters(columnType.ID.ToString())));
                return sbSql.ToString();
            }
            catch (Exception) {
                throw;
            }
            finally {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End DeleteColumnType");
            }
        }

        /// <summary>
        /// There is no WHERE clause, so the statement removes every row of ColumnTypes.
        /// </summary>
        public static string DeleteColumnTypes() {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start DeleteColumnTypes");
            try {
                StringBuilder sbSql = new StringBuilder();
                sbSql.AppendLine("Delete From ColumnTypes");
                return sbSql.ToString();
            }
            catch (Exception) {
                throw;
            }
            finally {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End DeleteColumnTypes");
            }
        }

        /// <summary>
        /// The DocTypes key column is DocTypeId, while the value comes from docType.ID.
        /// </summary>
        public static string DeleteDocType(LannoRio.Pellalix.Engine.General.DocType docType) {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start DeleteDocType");
            try {
                StringBuilder sbSql = new StringBuilder();
                sbSql.AppendLine("DELETE FROM DocTypes");
                sbSql.AppendLine(String.Format("Where DocTypeId = '{0}'", RemoveHarmfulSQLCharacters(docType.ID.ToString())));
                return sbSql.ToString();
            }
            catch (Exception) {
                throw;
            }
            finally {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End DeleteDocType");
            }
        }

        /// <summary>
        /// There is no WHERE clause, so the statement removes every row of DocTypes.
        /// </summary>
        public static string DeleteDocTypes() {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start DeleteDocTypes");
            try {
                StringBuilder sbSql = new StringBuilder();
                sbSql.AppendLine("DELETE FROM DocTypes");
                return sbSql.ToString();
            }
            catch (Exception) {
                throw;
            }
            finally {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End DeleteDocTypes");
            }
        }

        /// <summary>
        /// The InputDefinitions key column is InputGuid, while the value comes from the text form
        /// of inputDefinition.ID.
        /// </summary>
        public static string DeleteInputDefinition(LannoRio.Pellalix.Engine.General.InputDefinition inputDefinition) {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start DeleteInputDefinition");
            try {
                StringBuilder sbSql = new StringBuilder();
                sbSql.AppendLine("Delete From InputDefinitions");
                sbSql.AppendLine(String.Format("Where InputGuid = '{0}'", RemoveHarmfulSQLCharacters(inputDefinition.ID.ToString())));
                return sbSql.ToString();
            }
            catch (Exception) {
                throw;
            }
            finally {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End DeleteInputDefinition");
            }
        }

        /// <summary>
        /// There is no WHERE clause, so the statement removes every row of InputDefinitions.
        /// </summary>
        public static string DeleteInputDefinitions() {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start DeleteInputDefinitions");
            try {
                StringBuilder sbSql = new StringBuilder();
                sbSql.AppendLine("Delete From InputDefinitions");
                return sbSql.ToString();
            }
            catch (Exception) {
                throw;
            }
            finally {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End DeleteInputDefinitions");
            }
        }

        /// <summary>
        /// Deletes one map presenter layer, matching MapPresenterLayerId against the text form of
        /// the layer's ID.
        /// </summary>
        public static string DeleteMapPresenterLayer(LannoRio.Pellalix.Engine.ReportDefinition.Presenters.MapPresenterLayer MapPresenterLayer) {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start DeleteMapPresenterLayer");
            try {
                StringBuilder sbSql = new StringBuilder();
                sbSql.AppendLine("Delete From MapPresenterLayers");
                sbSql.AppendLine(String.Format("Where MapPresenterLayerId = '{0}'", RemoveHarmfulSQLCharacters(MapPresenterLayer.ID.ToString())));
                return sbSql.ToString();
            }
            catch (Exception) {
                throw;
            }
            finally {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End DeleteMapPresenterLayer");
            }
        }
    }
}
