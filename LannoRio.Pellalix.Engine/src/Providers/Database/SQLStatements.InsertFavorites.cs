/*
 * Builds SQL Server statement text for saving filter items, filterset links, favorites, report
 * states, state members and query definitions; the methods only build strings and do not execute
 * them. Every method follows one pattern: a column list and a value list are filled in matching
 * order in separate StringBuilders, each text value is passed through RemoveHarmfulSQLCharacters
 * and wrapped in single quotes, and the pieces are joined into an INSERT or UPDATE. Numeric and
 * bit values are written without quotes. Each method logs start and end at debug level through the
 * class's shared log, and the end entry is written in a finally block so it appears whether or not
 * building throws. InsertFavorite can add a second UPDATE after its INSERT, and both query updates
 * add _raiseError after their UPDATE.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Pellalix.Common.Utilities;
using LannoRio.Pellalix.Engine.MyPellalix.Filtersets;
using LannoRio.Pellalix.Engine.MyPellalix.Favorites;
using LannoRio.Pellalix.Engine.Query.Definition;
using System;
using System.Text;

namespace LannoRio.Pellalix.Engine.Providers.Database
{
    public static partial class SQLStatements
    {
        #region InsertFilterItem

        /// <summary>
        /// Create the SQL statement to insert a new filter item.
        /// </summary>
        /// <returns>A string containing the SQL statement.</returns>
        public static string InsertFilterItem(FilterItem filterItem, Filterset filterset)
        {
            // Builds one INSERT into [FilterItems] whose twelve columns line up by position with
            // the twelve values below; the row is tied to its filterset through
            // filterset.FiltersetId rather than through a property of the item.
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start InsertFilterItem");

            try
            {
                // sqlString holds the finished statement, while sqlColumns and sqlValues are
                // filled separately and only joined at the end, so adding a column means adding a
                // value at the same position in both lists.
                StringBuilder sqlString = new StringBuilder();
                StringBuilder sqlColumns = new StringBuilder();
                StringBuilder sqlValues = new StringBuilder();

                sqlColumns.Append("[FilterItemId], ");
                sqlColumns.Append("[FilterId], ");
                sqlColumns.Append("[FilterCaption], ");
                sqlColumns.Append("[UniqueName], ");
                sqlColumns.Append("[Caption], ");
                sqlColumns.Append("[Hierarchy], ");
                sqlColumns.Append("[Dimension], ");
                sqlColumns.Append("[Level], ");
                sqlColumns.Append("[Cube], ");
                sqlColumns.Append("[UserId], ");
                sqlColumns.Append("[ProviderId], ");
                // The last column ends with a space instead of a comma, so the later TrimEnd(',')
                // leaves the column list unchanged; a new final column must keep this form.
                sqlColumns.Append("[FiltersetId] ");

                // Every value, including the last, ends with a comma, and TrimEnd(',') strips only
                // that final one during assembly: a builder holding 'a','b', becomes ('a','b').
                sqlValues.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(filterItem.FilterItemId.ToString())));
                sqlValues.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(filterItem.FilterId)));
                sqlValues.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(filterItem.FilterCaption)));
                sqlValues.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(filterItem.UniqueName)));
                sqlValues.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(filterItem.Caption)));
                sqlValues.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(filterItem.Hierarchy)));
                sqlValues.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(filterItem.Dimension)));
                sqlValues.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(filterItem.Level)));
                sqlValues.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(filterItem.Cube)));
                sqlValues.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(filterItem.UserId)));
                sqlValues.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(filterItem.ProviderId)));
                // FiltersetId comes from the filterset argument, not from filterItem, so the item
                // is written against whichever filterset the caller passes.
                sqlValues.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(filterset.FiltersetId.ToString())));

                // The statement spans five lines: the target table, the column list, VALUES, the
                // value list, and a closing semicolon on its own line.
                sqlString.AppendLine(String.Format("INSERT INTO {0}", "[FilterItems]"));
                sqlString.AppendLine(String.Format("({0})", sqlColumns.ToString().TrimEnd(',')));
                sqlString.AppendLine("VALUES");
                sqlString.AppendLine(String.Format("({0})", sqlValues.ToString().TrimEnd(',')));
                sqlString.AppendLine(";");

                return sqlString.ToString();
            }
            catch (Exception)
            {
                // A bare throw rethrows with the original stack trace; the finally block still
                // writes the end log entry.
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End InsertFilterItem");
            }
        }

        #endregion

        #region InsertFilterCustomItem

        /// <summary>
        /// Create the SQL statement to insert a new filter custom item.
        /// </summary>
        /// <returns>A string containing the SQL statement.</returns>
        public static string InsertFilterCustomItem(FilterCustomItem filterCustomItem, Filterset filterset)
        {
            // Same shape as InsertFilterItem but for [FilterCustomItems], which stores Value01,
            // Value02 and ItemCaption in place of the member, hierarchy, dimension, level and cube
            // fields; nine columns pair with nine values.
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start InsertFilterCustomItem");

            try
            {
                StringBuilder sqlString = new StringBuilder();
                StringBuilder sqlColumns = new StringBuilder();
                StringBuilder sqlValues = new StringBuilder();

                sqlColumns.Append("[FilterItemId], ");
                sqlColumns.Append("[FilterId], ");
                sqlColumns.Append("[FilterCaption], ");
                sqlColumns.Append("[Value01], ");
                sqlColumns.Append("[Value02], ");
                sqlColumns.Append("[ItemCaption], ");
                sqlColumns.Append("[UserId], ");
                sqlColumns.Append("[ProviderId], ");
                // As in InsertFilterItem, the final column has no comma, and the final value's
                // comma is removed later by TrimEnd(',').
                sqlColumns.Append("[FiltersetId] ");

                sqlValues.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(filterCustomItem.FilterItemId.ToString())));
                sqlValues.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(filterCustomItem.FilterId)));
                sqlValues.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(filterCustomItem.FilterCaption)));
                sqlValues.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(filterCustomItem.Value01)));
                sqlValues.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(filterCustomItem.Value02)));
                sqlValues.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(filterCustomItem.ItemCaption)));
                sqlValues.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(filterCustomItem.UserId)));
                sqlValues.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(filterCustomItem.ProviderId)));
                // The filterset argument again supplies FiltersetId, linking the custom item to
                // that filterset.
                sqlValues.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(filterset.FiltersetId.ToString())));

                // Assembled exactly as in InsertFilterItem, so only the value list loses a
                // trailing comma.
                sqlString.AppendLine(String.Format("INSERT INTO {0}", "[FilterCustomItems]"));
                sqlString.AppendLine(String.Format("({0})", sqlColumns.ToString().TrimEnd(',')));
                sqlString.AppendLine("VALUES");
                sqlString.AppendLine(String.Format("({0})", sqlValues.ToString().TrimEnd(',')));
                sqlString.AppendLine(";");

                return sqlString.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End InsertFilterCustomItem");
            }
        }

        #endregion

        #region InsertFiltersetCustomFilterItem

        /// <summary>
        /// Create the SQL statement to insert a new filterset custom filter item.
        /// </summary>
        /// <returns>A string containing the SQL statement.</returns>
        public static string InsertFiltersetCustomFilterItem(String filtersetId, String filterItemId)
        {
            // Builds a two-column link row in [FiltersetCustomFilterItems]; the parameters come as
            // filtersetId then filterItemId, but the columns and values are written item first,
            // filterset second.
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start InsertFiltersetCustomFilterItems");

            try
            {
                StringBuilder sqlString = new StringBuilder();
                StringBuilder sqlColumns = new StringBuilder();
                StringBuilder sqlValues = new StringBuilder();

                sqlColumns.Append("[FilterItemId], ");
                sqlColumns.Append("[FiltersetId] ");

                // Values are appended in column order, FilterItemId then FiltersetId, regardless
                // of parameter order; swapping these two appends would store each id in the
                // other's column.
                sqlValues.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(filterItemId)));
                sqlValues.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(filtersetId)));

                // For ids i1 and s1 that RemoveHarmfulSQLCharacters leaves unchanged, the output
                // reads INSERT INTO [FiltersetCustomFilterItems], then the two columns, VALUES,
                // ('i1','s1') and a semicolon.
                sqlString.AppendLine(String.Format("INSERT INTO {0}", "[FiltersetCustomFilterItems]"));
                sqlString.AppendLine(String.Format("({0})", sqlColumns.ToString().TrimEnd(',')));
                sqlString.AppendLine("VALUES");
                sqlString.AppendLine(String.Format("({0})", sqlValues.ToString().TrimEnd(',')));
                sqlString.AppendLine(";");

                return sqlString.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End InsertFiltersetCustomFilterItems");
            }
        }

        #endregion

        #region InsertFiltersetFilterItem

        /// <summary>
        /// Create the SQL statement to insert a new filterset filter item.
        /// </summary>
        /// <returns>A string containing the SQL statement.</returns>
        public static string InsertFiltersetFilterItem(String filtersetId, String filterItemId)
        {
            // Same shape as InsertFiltersetCustomFilterItem, but the row goes into
            // [FiltersetFilterItems]; the two methods differ only in the table name.
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start InsertFiltersetFilterItems");

            try
            {
                StringBuilder sqlString = new StringBuilder();
                StringBuilder sqlColumns = new StringBuilder();
                StringBuilder sqlValues = new StringBuilder();

                sqlColumns.Append("[FilterItemId], ");
                sqlColumns.Append("[FiltersetId] ");

                // The same positional pairing applies: filterItemId first and filtersetId second,
                // matching the column list above.
                sqlValues.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(filterItemId)));
                sqlValues.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(filtersetId)));

                sqlString.AppendLine(String.Format("INSERT INTO {0}", "[FiltersetFilterItems]"));
                sqlString.AppendLine(String.Format("({0})", sqlColumns.ToString().TrimEnd(',')));
                sqlString.AppendLine("VALUES");
                sqlString.AppendLine(String.Format("({0})", sqlValues.ToString().TrimEnd(',')));
                sqlString.AppendLine(";");

                return sqlString.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End InsertFiltersetFilterItems");
            }
        }

        #endregion

        #region InsertFavorite

        /// <summary>
        /// Create the SQL statement to insert a new favorite.
        /// </summary>
        public static string InsertFavorite(Favorite favorite)
        {
            // Builds an INSERT into [Favorites] with twenty-two columns and, when the favorite is
            // marked as start page, a following UPDATE that clears that flag on the user's other
            // favorites of the same type and provider.
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start InsertFavorite");

            try
            {
                StringBuilder sqlString = new StringBuilder();
                StringBuilder sqlColumns = new StringBuilder();
                // Here the value list is named sqlStatement; it plays the role that sqlValues
                // plays in the other methods.
                StringBuilder sqlStatement = new StringBuilder();

                sqlColumns.Append("[FavoriteId], ");
                sqlColumns.Append("[FavoriteType], ");
                sqlColumns.Append("[FavoriteName], ");
                sqlColumns.Append("[FavoriteDescription], ");
                sqlColumns.Append("[ReportContainerId], ");
                sqlColumns.Append("[ReportId], ");
                sqlColumns.Append("[MenuId], ");
                sqlColumns.Append("[OwnerStore], ");
                sqlColumns.Append("[IncludePeriode], ");
                sqlColumns.Append("[IncludeFilters], ");
                sqlColumns.Append("[IncludeSorting], ");
                sqlColumns.Append("[IncludeAxes], ");
                sqlColumns.Append("[IncludeDrill], ");
                sqlColumns.Append("[UseAsStartPage], ");
                sqlColumns.Append("[IsDefault], ");
                sqlColumns.Append("[IsPublic], ");
                sqlColumns.Append("[StatusNo], ");
                sqlColumns.Append("[OrderNo], ");
                sqlColumns.Append("[UserId], ");
                sqlColumns.Append("[ProviderId], ");
                sqlColumns.Append("[Availability], ");
                // Roles is the last column and has no comma, matching the Roles value, which is
                // also appended without a trailing comma.
                sqlColumns.Append("[Roles] ");

                sqlStatement.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(favorite.FavoriteId.ToString())));
                // FavoriteType is formatted without quotes, so it goes in as a numeric literal;
                // StatusNo, OrderNo and Availability below are written the same way.
                sqlStatement.Append(String.Format("{0},",
                        favorite.FavoriteType));
                sqlStatement.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(favorite.FavoriteName)));
                sqlStatement.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(favorite.FavoriteDescription)));
                sqlStatement.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(favorite.ReportContainerId)));
                sqlStatement.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(favorite.ReportId)));
                sqlStatement.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(favorite.MenuId)));
                sqlStatement.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(favorite.OwnerStore)));
                // Each flag is compared with == true, so null and false both give 0 and only true
                // gives 1; for IncludePeriode = null the value written is 0.
                sqlStatement.Append($"{(favorite.IncludePeriode == true ? 1 : 0)}, ");
                sqlStatement.Append($"{(favorite.IncludeFilters == true ? 1 : 0)}, ");
                sqlStatement.Append($"{(favorite.IncludeSorting == true ? 1 : 0)}, ");
                sqlStatement.Append($"{(favorite.IncludeAxes == true ? 1 : 0)}, ");
                sqlStatement.Append($"{(favorite.IncludeDrill == true ? 1 : 0)}, ");
                sqlStatement.Append($"{(favorite.UseAsStartPage == true ? 1 : 0)}, ");
                sqlStatement.Append($"{(favorite.IsDefault == true ? 1 : 0)}, ");
                sqlStatement.Append($"{(favorite.IsPublic == true ? 1 : 0)}, ");
                sqlStatement.Append(String.Format("{0},",
                        favorite.StatusNo));
                sqlStatement.Append(String.Format("{0},",
                        favorite.OrderNo));
                sqlStatement.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(favorite.UserId)));
                sqlStatement.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(favorite.ProviderId)));
                sqlStatement.Append(String.Format("{0},",
                        favorite.Availability));

                // Roles are joined with commas into one quoted value, so two roles A and B are
                // joined as A,B before passing through RemoveHarmfulSQLCharacters; a null or empty
                // list gives ''. This entry has no trailing comma, so TrimEnd(',') on the value
                // list removes nothing.
                if (favorite.Roles != null && favorite.Roles.Count > 0)
                {
                    sqlStatement.Append(String.Format("'{0}'",
                        RemoveHarmfulSQLCharacters(String.Join(',', favorite.Roles))));
                }
                else
                {
                    sqlStatement.Append("''");
                }

                // The INSERT is assembled first and ends with its own semicolon line, which
                // separates it from the optional UPDATE appended after it.
                sqlString.AppendLine(String.Format("INSERT INTO {0}", "[Favorites]"));
                sqlString.AppendLine(String.Format("({0})", sqlColumns.ToString().TrimEnd(',')));
                sqlString.AppendLine("VALUES");
                sqlString.AppendLine(String.Format("({0})", sqlStatement.ToString().TrimEnd(',')));
                sqlString.AppendLine(";");

                // The start-page UPDATE comes after the INSERT, so it runs second; it sets
                // UseAsStartPage = 0 on every favorite with the same FavoriteType, UserId and
                // ProviderId whose id differs from the new FavoriteId.
                if (favorite.UseAsStartPage == true)
                {
                    // FavoriteType is again compared unquoted, and the id is read through
                    // GetValueOrDefault so that formatting it cannot throw when FavoriteId has no
                    // value.
                    string statement1 = $"UPDATE Favorites SET UseAsStartPage = 0 WHERE FavoriteId <> '{favorite.FavoriteId.GetValueOrDefault().ToString()}' AND FavoriteType = {favorite.FavoriteType} AND UserId = '{RemoveHarmfulSQLCharacters(favorite.UserId)}' AND ProviderId = '{RemoveHarmfulSQLCharacters(favorite.ProviderId)}';";
                    sqlString.AppendLine(statement1);
                }

                return sqlString.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End InsertFavorite");
            }
        }

        #endregion

        #region InsertReportState

        /// <summary>
        /// Create the SQL statement to insert a new report state.
        /// </summary>
        /// <returns>A string containing the SQL statement.</returns>
        public static string InsertReportState(ReportState reportState, Favorite favorite)
        {
            // Builds an INSERT into [ReportStates] whose column list varies: SortBy and SortType
            // are included only when not null, and the two alternative axis columns only when not
            // null or empty, so omitted columns get the table's default for them. The row's
            // FavoriteId comes from the favorite argument.
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start InsertReportState");

            try
            {
                StringBuilder sqlString = new StringBuilder();
                StringBuilder sqlColumns = new StringBuilder();
                StringBuilder sqlValues = new StringBuilder();

                sqlColumns.Append("[ReportStateId], ");
                sqlColumns.Append("[ReportId], ");
                // Each conditional column here needs a matching conditional value below with the
                // same test in the same order; if a column test and its value test differed, every
                // later value would land in the wrong column.
                if (reportState.SortBy != null) sqlColumns.Append("[SortBy], ");
                if (reportState.SortType != null) sqlColumns.Append("[SortType], ");
                if (!String.IsNullOrEmpty(reportState.AlternativeAxisX))
                    sqlColumns.Append("[AlternativeAxisX], ");
                if (!String.IsNullOrEmpty(reportState.AlternativeAxisY))
                    sqlColumns.Append("[AlternativeAxisY], ");
                sqlColumns.Append("[UserId], ");
                sqlColumns.Append("[ProviderId], ");
                sqlColumns.Append("[JsonDefinition], ");
                sqlColumns.Append("[FavoriteId] ");

                sqlValues.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(reportState.ReportStateId.ToString())));
                sqlValues.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(reportState.ReportId)));
                // These checks mirror the column checks above; SortBy uses a null check only, so
                // an empty SortBy is still written as '', while an empty axis is left out
                // entirely.
                if (reportState.SortBy != null)
                    sqlValues.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(reportState.SortBy)));
                if (reportState.SortType != null)
                    sqlValues.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(reportState.SortType)));
                if (!String.IsNullOrEmpty(reportState.AlternativeAxisX))
                    sqlValues.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(reportState.AlternativeAxisX)));
                if (!String.IsNullOrEmpty(reportState.AlternativeAxisY))
                    sqlValues.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(reportState.AlternativeAxisY)));
                sqlValues.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(reportState.UserId)));
                sqlValues.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(reportState.ProviderId)));
                // JsonDefinition is always written and quoted like the other text values.
                sqlValues.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(reportState.JsonDefinition)));
                // The favorite's id becomes this row's FavoriteId; the reportState itself supplies
                // no favorite link here.
                sqlValues.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(favorite.FavoriteId.ToString())));

                // Because up to four columns are optional, the statement has between six and ten
                // columns; with only SortBy set it has seven.
                sqlString.AppendLine(String.Format("INSERT INTO {0}", "[ReportStates]"));
                sqlString.AppendLine(String.Format("({0})", sqlColumns.ToString().TrimEnd(',')));
                sqlString.AppendLine("VALUES");
                sqlString.AppendLine(String.Format("({0})", sqlValues.ToString().TrimEnd(',')));
                sqlString.AppendLine(";");

                return sqlString.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End InsertReportState");
            }
        }

        #endregion

        #region UpdateReportState

        /// <summary>
        /// Create the SQL statement to update a report state.
        /// </summary>
        /// <returns>A string containing the SQL statement.</returns>
        public static string UpdateReportState(ReportState reportState, Favorite favorite)
        {
            // Builds a single UPDATE of ReportStates matched by ReportStateId alone; ReportId,
            // UserId, ProviderId and FavoriteId are not in the SET list and keep their stored
            // values.
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start UpdateReportState");

            try
            {
                StringBuilder sqlString = new StringBuilder();
                StringBuilder sqlSet = new StringBuilder();
                StringBuilder sqlWhere = new StringBuilder();

                // Unlike InsertReportState, SortBy and SortType are always part of the SET list,
                // whatever their value.
                sqlSet.AppendLine(String.Format("SortBy = '{0}',",
                        RemoveHarmfulSQLCharacters(reportState.SortBy)));
                sqlSet.AppendLine(String.Format("SortType = '{0}',",
                        RemoveHarmfulSQLCharacters(reportState.SortType)));
                // A null or empty axis writes SQL null and clears any earlier value, whereas
                // InsertReportState leaves the column out in that case.
                if (String.IsNullOrEmpty(reportState.AlternativeAxisX))
                {
                    sqlSet.AppendLine("AlternativeAxisX = null,");
                }
                else
                {
                    sqlSet.AppendLine(String.Format("AlternativeAxisX = '{0}',",
                        RemoveHarmfulSQLCharacters(reportState.AlternativeAxisX)));
                }
                if (String.IsNullOrEmpty(reportState.AlternativeAxisY))
                {
                    sqlSet.AppendLine("AlternativeAxisY = null,");
                }
                else
                {
                    sqlSet.AppendLine(String.Format("AlternativeAxisY = '{0}',",
                        RemoveHarmfulSQLCharacters(reportState.AlternativeAxisY)));
                }
                // JsonDefinition is the last SET entry and has no comma. Because AppendLine ends
                // every entry with a line break, TrimEnd(',') cannot remove a trailing comma here,
                // so any entry added after this one requires this line to gain a comma.
                sqlSet.AppendLine(String.Format("JsonDefinition = '{0}'",
                        RemoveHarmfulSQLCharacters(reportState.JsonDefinition)));

                sqlWhere.AppendLine(String.Format("ReportStateId = '{0}'",
                        RemoveHarmfulSQLCharacters(reportState.ReportStateId.ToString())));

                sqlString.AppendLine("UPDATE ReportStates");
                // The SET and WHERE texts keep their line breaks, so the statement spans several
                // lines; TrimEnd(',') changes neither because both end with a newline.
                sqlString.AppendLine(String.Format("SET {0}", sqlSet.ToString().TrimEnd(',')));
                sqlString.AppendLine(String.Format("WHERE {0};", sqlWhere.ToString().TrimEnd(',')));

                return sqlString.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End UpdateReportState");
            }
        }

        #endregion

        #region InsertStateMember

        /// <summary>
        /// Create the SQL statement to insert a new state member.
        /// </summary>
        /// <returns>A string containing the SQL statement.</returns>
        public static string InsertStateMember(StateMember stateMember, ReportState reportState, string drillDownType)
        {
            // Builds an INSERT into [StateMembers]; ReportStateId comes from the reportState
            // argument, and the Type column receives the drillDownType string passed by the
            // caller.
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start InsertStateMember");

            try
            {
                StringBuilder sqlString = new StringBuilder();
                StringBuilder sqlColumns = new StringBuilder();
                StringBuilder sqlStatement = new StringBuilder();

                sqlColumns.Append("[StateMemberId], ");
                sqlColumns.Append("[Caption], ");
                sqlColumns.Append("[UniqueName], ");
                sqlColumns.Append("[Dimension], ");
                sqlColumns.Append("[Hierarchy], ");
                sqlColumns.Append("[ParentUniqueName], ");
                sqlColumns.Append("[ReportStateId], ");
                sqlColumns.Append("[Type] ");

                sqlStatement.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(stateMember.StateMemberId.ToString())));
                // Each member field is converted with ToString() before
                // RemoveHarmfulSQLCharacters, and the result is quoted like every other value.
                sqlStatement.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(stateMember.Caption.ToString())));
                sqlStatement.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(stateMember.UniqueName.ToString())));
                sqlStatement.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(stateMember.Dimension.ToString())));
                sqlStatement.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(stateMember.Hierarchy.ToString())));
                sqlStatement.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(stateMember.ParentUniqueName.ToString())));
                sqlStatement.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(reportState.ReportStateId.ToString())));
                // drillDownType fills the last column, Type, and its trailing comma is the one
                // TrimEnd(',') removes.
                sqlStatement.Append(String.Format("'{0}',",
                        RemoveHarmfulSQLCharacters(drillDownType)));

                sqlString.AppendLine(String.Format("INSERT INTO {0}", "[StateMembers]"));
                sqlString.AppendLine(String.Format("({0})", sqlColumns.ToString().TrimEnd(',')));
                sqlString.AppendLine("VALUES");
                sqlString.AppendLine(String.Format("({0})", sqlStatement.ToString().TrimEnd(',')));
                sqlString.AppendLine(";");

                return sqlString.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End InsertStateMember");
            }
        }
        #endregion

        #region UpdateQuery
        /// <summary>
        /// Builds an UPDATE of Queries from a query definition. The optional arguments, when given,
        /// override the matching values taken from the query. The timestamp check in the WHERE
        /// clause makes the update match nothing if the row changed since oldTimeStamp was read.
        /// </summary>
        public static string UpdateQuery(CommonQueryDefinition query, string oldTimeStamp, bool ignoreTimeStamp, string userName, string folderId = null, bool? isSystemElement = null, bool? systemElementNoOverride = null)
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start UpdateQuery");

            try
            {
                StringBuilder sqlString = new StringBuilder();
                StringBuilder sqlSet = new StringBuilder();
                StringBuilder sqlWhere = new StringBuilder();
                // queryXMLdata starts empty and is replaced by the serialized definition; if none
                // of the four branches below matches, the method throws before any SQL is built.
                String queryXMLdata = String.Empty;

                // The type tests run in this order and the first match wins; each branch casts to
                // its concrete type so that StringFunctions.Serialize is called with that type,
                // and any other type reaches the else and raises ApplicationException.
                if (query is QueryDefinition)
                {
                    queryXMLdata = StringFunctions.Serialize(query as QueryDefinition);
                }
                else if (query is DatabaseQueryDefinition)
                {
                    queryXMLdata = StringFunctions.Serialize(query as DatabaseQueryDefinition);
                }
                else if (query is AppInsightsQueryDefinition)
                {
                    queryXMLdata = StringFunctions.Serialize(query as AppInsightsQueryDefinition);
                }
                else if (query is DaxQueryDefinition)
                {
                    queryXMLdata = StringFunctions.Serialize(query as DaxQueryDefinition);
                }
                else
                {
                    throw new ApplicationException("Unknown query type on insert.");
                }

                // QueryName takes query.Caption, InternalName takes query.Name, and the serialized
                // definition goes into QueryXML.
                sqlSet.AppendLine(String.Format("QueryName = '{0}',", RemoveHarmfulSQLCharacters(query.Caption)));
                sqlSet.AppendLine(String.Format("InternalName = '{0}',", RemoveHarmfulSQLCharacters(query.Name)));
                sqlSet.AppendLine(String.Format("QueryXML = '{0}',", RemoveHarmfulSQLCharacters(queryXMLdata)));
                // A supplied isSystemElement overrides query.IsSystemElement; a bool? with a value
                // is formatted inside quotes as 'True' or 'False'.
                if (isSystemElement.HasValue)
                {
                    sqlSet.AppendLine(String.Format("IsSystemElement = '{0}',", isSystemElement));
                }
                else
                {
                    sqlSet.AppendLine(String.Format("IsSystemElement = '{0}',", query.IsSystemElement));
                }

                // SystemElementNoOverride follows the same precedence, but when neither the
                // argument nor the query has a value, the column is left out of the SET list and
                // keeps its stored value.
                if (systemElementNoOverride.HasValue)
                {
                    sqlSet.AppendLine(String.Format("SystemElementNoOverride = '{0}',", systemElementNoOverride));
                }
                else if (query.SystemElementNoOverride.HasValue)
                {
                    sqlSet.AppendLine(String.Format("SystemElementNoOverride = '{0}',", query.SystemElementNoOverride));
                }

                sqlSet.AppendLine(String.Format("Hidden = {0},", Utilities.BoolToInt(query.Hidden)));
                // UpdatedDate is written from query.LastSaved using CONVERT style 121 (yyyy-mm-dd
                // hh:mi:ss.mmm), the same style the WHERE clause uses to compare against
                // oldTimeStamp.
                sqlSet.AppendLine(String.Format("UpdatedDate = Convert(DateTime,'{0}',121),", RemoveHarmfulSQLCharacters(query.LastSaved)));
                // A null or empty description sets the column to NULL rather than storing an empty
                // string.
                if (!String.IsNullOrEmpty(query.Description)) sqlSet.AppendLine(String.Format("QueryDescription = '{0}',", RemoveHarmfulSQLCharacters(query.Description)));
                else sqlSet.AppendLine(String.Format("QueryDescription = NULL,"));
                sqlSet.AppendLine(String.Format("UpdatedBy = '{0}', ", RemoveHarmfulSQLCharacters(userName)));
                // FolderID precedence is a non-blank folderId argument, then a non-empty
                // query.Folder, otherwise NULL; a whitespace-only folderId falls through to
                // query.Folder because this test uses IsNullOrWhiteSpace. FolderID is the last
                // entry and so has no comma.
                if (!String.IsNullOrWhiteSpace(folderId)) sqlSet.AppendLine(String.Format("FolderID = '{0}'", RemoveHarmfulSQLCharacters(folderId)));
                else if (!String.IsNullOrEmpty(query.Folder)) sqlSet.AppendLine(String.Format("FolderID = '{0}'", RemoveHarmfulSQLCharacters(query.Folder)));
                else sqlSet.AppendLine(String.Format("FolderID = NULL"));

                // With ignoreTimeStamp false, the row matches only while its UpdatedDate still
                // equals oldTimeStamp, or is null when no timestamp is given; if another save
                // changed UpdatedDate in between, the UPDATE affects zero rows. With
                // ignoreTimeStamp true, only QueryID is checked.
                sqlWhere.AppendLine(String.Format("QueryID = '{0}'", RemoveHarmfulSQLCharacters(query.ID)));
                if (!ignoreTimeStamp)
                {
                    if (!String.IsNullOrEmpty(oldTimeStamp)) sqlWhere.AppendLine(String.Format("AND Convert(DateTime,UpdatedDate,121) = '{0}'", RemoveHarmfulSQLCharacters(oldTimeStamp)));
                    else sqlWhere.AppendLine(String.Format("AND UpdatedDate is null"));
                }

                sqlString.AppendLine(String.Format("UPDATE Queries"));
                sqlString.AppendLine(String.Format("SET {0}", sqlSet.ToString().TrimEnd(',')));
                sqlString.AppendLine(String.Format("WHERE {0};", sqlWhere.ToString().TrimEnd(',')));
                // _raiseError is appended right after the UPDATE, so it is part of the same
                // returned text and runs after the UPDATE when that text is executed.
                sqlString.AppendLine(_raiseError);

                return sqlString.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End UpdateQuery");
            }
        }
        #endregion

        #region UpdateQueryByColumns

        /// <summary>
        /// Updates a Queries row from raw column values instead of a definition object; it matches
        /// on QueryID alone, with no timestamp condition, and leaves the system flags, Hidden and
        /// FolderID as stored.
        /// </summary>
        public static string UpdateQueryByColumns(String queryId, String queryName, String queryXml, String queryDescription, String internalName, String updatedDate, String userName)
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start UpdateQueryByColumns");

            try
            {
                StringBuilder sqlString = new StringBuilder();
                StringBuilder sqlSet = new StringBuilder();
                StringBuilder sqlWhere = new StringBuilder();

                sqlSet.AppendLine(String.Format("QueryName = '{0}',", RemoveHarmfulSQLCharacters(queryName)));
                sqlSet.AppendLine(String.Format("InternalName = '{0}',", RemoveHarmfulSQLCharacters(internalName)));
                sqlSet.AppendLine(String.Format("QueryXML = '{0}',", RemoveHarmfulSQLCharacters(queryXml)));
                // updatedDate must be text that CONVERT can parse with style 121, or the statement
                // fails when it is executed.
                sqlSet.AppendLine(String.Format("UpdatedDate = Convert(DateTime,'{0}',121),", RemoveHarmfulSQLCharacters(updatedDate)));
                if (!String.IsNullOrEmpty(queryDescription)) sqlSet.AppendLine(String.Format("QueryDescription = '{0}',", RemoveHarmfulSQLCharacters(queryDescription)));
                else sqlSet.AppendLine(String.Format("QueryDescription = NULL,"));
                // UpdatedBy is the final SET entry and has no comma, so nothing needs trimming.
                sqlSet.AppendLine(String.Format("UpdatedBy = '{0}' ", RemoveHarmfulSQLCharacters(userName)));

                sqlWhere.AppendLine(String.Format("QueryID = '{0}'", RemoveHarmfulSQLCharacters(queryId)));

                sqlString.AppendLine(String.Format("UPDATE Queries"));
                sqlString.AppendLine(String.Format("SET {0}", sqlSet.ToString().TrimEnd(',')));
                sqlString.AppendLine(String.Format("WHERE {0};", sqlWhere.ToString().TrimEnd(',')));
                // As in UpdateQuery, _raiseError follows the UPDATE in the returned text.
                sqlString.AppendLine(_raiseError);

                return sqlString.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End UpdateQueryByColumns");
            }
        }

        #endregion UpdateQueryByColumns
    }
}
