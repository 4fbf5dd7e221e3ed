/*
 * Reads and writes three kinds of framework metadata against the provider's query connection:
 * document types, column types and text styles. Global variables are also read. Each method gets
 * its SQL text from SQLStatements, runs it through sqlQuery on this.QueryConnection, and maps the
 * rows of the returned DataTable into model objects with GetDataRowField. Write methods never let
 * an exception escape: they return false and leave the exception text in SQLErrorMessage. Read
 * methods log the error and rethrow it, and the two list readers also set SQLErrorMessage first.
 * The save methods check the element's version, then its own validation, and only then pick
 * delete, insert or update.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using Microsoft.Extensions.Logging;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.Schemas.Database;
using Pellalix.Common;
using Pellalix.Engine.Providers.Database;

namespace LannoRio.Pellalix.Engine.Providers.Database
{
    public partial class FrameworkDbProvider : BaseSqlProvider, IDbProvider, IPellalixFrameworkProvider
    {
        #region DocTypes

        /// <summary>
        /// Returns true only when the delete statement ran without throwing. A null docType, an
        /// empty statement or any exception gives false, and only the exception case puts a message
        /// into SQLErrorMessage.
        /// </summary>
        public bool DeleteDocType(DocType docType)
        {
            // The End entry is written in the finally block, so each Start entry gets a matching
            // End on every exit path, including the early returns and the catch.
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start DeleteDocType");
            string qry = "";
            try
            {
                // This check sits inside the try so that the finally block still logs End when it
                // returns false early.
                if (docType == null)
                {
                    return false;
                }

                // The statement text comes entirely from SQLStatements. A null or empty result
                // means there is nothing to run, and it is reported as false without touching the
                // database.
                qry = SQLStatements.DeleteDocType(docType);

                if (String.IsNullOrEmpty(qry))
                {
                    return false;
                }

                // Any exception from the write is caught below and turned into a false return, so
                // the caller never sees it thrown.
                sqlQuery.ExecuteWriteSQL(qry, this.QueryConnection, true);

                return true;

            }
            catch (Exception ex)
            {
                // SQLErrorMessage is provider-wide state that is assigned only on failure. Read it
                // right after a false return, because a later successful call does not clear it.
                SQLErrorMessage = Functions.GetExceptionMessage(ex);
                return false;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End DeleteDocType");
            }
        }

        /// <summary>
        /// Follows the same true/false contract as DeleteDocType. There is no argument to check, so
        /// only an empty statement or an exception can make it return false.
        /// </summary>
        public bool DeleteDocTypes()
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start DeleteDocTypes");
            string qry = "";
            try
            {
                qry = SQLStatements.DeleteDocTypes();

                if (String.IsNullOrEmpty(qry))
                {
                    return false;
                }

                sqlQuery.ExecuteWriteSQL(qry, this.QueryConnection, true);

                return true;
            }
            catch (Exception ex)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(ex);
                return false;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End DeleteDocTypes");
            }
        }

        /// <summary>
        /// Never returns null: an empty statement or a null table yields the empty collection. Each
        /// row becomes one query definition, rows whose QueryId was already seen are dropped, and
        /// the result is ordered by internal name. A failing row aborts the whole read.
        /// </summary>
        public ObservableCollection<CommonQueryDefinition> GetQueriesUsingDocType(string docType)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start GetQueriesUsingDocType");

            // The empty collection created here is the one returned on both early exits.
            ObservableCollection<CommonQueryDefinition> allQueries = new ObservableCollection<CommonQueryDefinition>();

            try
            {
                string qry = SQLStatements.GetQueriesUsingDocType(docType);

                if (String.IsNullOrEmpty(qry))
                {
                    return allQueries;
                }

                DataTable dt = sqlQuery.ExecuteReadSQL(qry, this.QueryConnection);
                if (dt == null)
                {
                    return allQueries;
                }

                foreach (DataRow dr in dt.Rows)
                {
                    try
                    {
                        string queryId = GetDataRowField<string>(dr, "QueryId");
                        string tempInternalName = GetDataRowField<string>(dr, "InternalName");
                        string tempQueryName = GetDataRowField<string>(dr, "QueryName");
                        // Trimmed so that padding around the stored type still compares equal. For
                        // example, "MDX  " becomes "MDX" and sets IsMDXQuery.
                        string tempQueryType = GetDataRowField<string>(dr, "QueryTypeID").Trim();
                        // The first row for a QueryId wins. If rows ("A", "x1"), ("A", "x2") and
                        // ("B", "y") arrive, the result holds A with name x1, plus B. Any scans
                        // the list for every row, so the cost grows with the square of the row
                        // count.
                        if (!allQueries.Any(x => x.ID == queryId))
                        {
                            // IsMDXQuery is true only for an exact, case-sensitive match. A type
                            // of "mdx" or "MDX2" gives false.
                            allQueries.Add(new CommonQueryDefinition()
                            {
                                ID = queryId,
                                Name = tempInternalName,
                                Caption = tempQueryName,
                                IsMDXQuery = tempQueryType == "MDX" ? true : false
                            });

                        }
                    }
                    catch (Exception ex)
                    {
                        // The inner catch logs and rethrows, and the outer catch logs the same
                        // exception again. A failure on one row therefore appears twice in the log
                        // and no partial list is returned.
                        log.LogError(ex, String.Empty);
                        throw;
                    }
                }

                // OrderBy builds a new collection, so the instance filled above is not the one
                // returned. Entries with equal names keep their row order because the sort is
                // stable.
                return allQueries.OrderBy(x => x.Name).ToObservableCollection();
            }
            catch (Exception ex)
            {
                log.LogError(ex, String.Empty);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End GetQueriesUsingDocType");
            }
        }

        /// <summary>
        /// Returns tuples in the order (UniqueName, Caption, DocTypeId, DocTypeName,
        /// DocTypeDescription), and consumers depend on that position. Rows are kept in table
        /// order, with no de-duplication and no sorting. Rows whose DocTypeId is not a parsable
        /// Guid are skipped without any error.
        /// </summary>
        public List<Tuple<string, string, string, string, string>> GetMembersWithDocTypesForQuery(string queryid)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start GetMembersWithDocTypesForQuery");

            List<Tuple<string, string, string, string, string>> members = new List<Tuple<string, string, string, string, string>>();

            try
            {
                string qry = SQLStatements.GetMembersWithDocTypesForQuery(queryid);

                if (String.IsNullOrEmpty(qry))
                {
                    return members;
                }

                DataTable dt = sqlQuery.ExecuteReadSQL(qry, this.QueryConnection);
                if (dt == null)
                {
                    return members;
                }

                foreach (DataRow dr in dt.Rows)
                {
                    try
                    {
                        string tempUniqueName = GetDataRowField<string>(dr, "UniqueName");
                        string tempCaption = GetDataRowField<string>(dr, "Caption");
                        string tempId = GetDataRowField<string>(dr, "DocTypeId");
                        string tempName = GetDataRowField<string>(dr, "DocTypeName");
                        string tempDescription = GetDataRowField<string>(dr, "DocTypeDescription");
                        // The parsed Guid is never used afterwards. Only the parse result decides
                        // whether the row is kept.
                        Guid docTypeId = default(Guid);
                        // Guid.TryParse returns false for null and for text such as "n/a", so
                        // those rows are dropped. A row with braces, such as "{...}", is kept, and
                        // its DocTypeId string is stored exactly as read rather than normalised.
                        if (Guid.TryParse(tempId, out docTypeId))
                        {
                            members.Add(new Tuple<string, string, string, string, string>(tempUniqueName, tempCaption, tempId, tempName, tempDescription)); ;
                        }
                    }
                    catch (Exception ex)
                    {
                        log.LogError(ex, String.Empty);
                        throw;
                    }
                }

                return members;
            }
            catch (Exception ex)
            {
                log.LogError(ex, String.Empty);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End GetMembersWithDocTypesForQuery");
            }
        }

        /// <summary>
        /// Uses the same Guid filter as GetMembersWithDocTypesForQuery, but builds DocTypeUsage
        /// objects that carry QueryId instead of the description. There is no de-duplication, so a
        /// doc type appears once per matching row.
        /// </summary>
        public List<DocTypeUsage> GetDocTypeUsagesForMemberUniqueName(string memberUniqueName)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start GetDocTypeUsagesForMemberUniqueName");

            List<DocTypeUsage> memberDocTypeUsage = new List<DocTypeUsage>();

            try
            {
                string qry = SQLStatements.GetDocTypeUsagesForMemberUniqueName(memberUniqueName);

                if (String.IsNullOrEmpty(qry))
                {
                    return memberDocTypeUsage;
                }

                DataTable dt = sqlQuery.ExecuteReadSQL(qry, this.QueryConnection);
                if (dt == null)
                {
                    return memberDocTypeUsage;
                }

                foreach (DataRow dr in dt.Rows)
                {
                    try
                    {
                        string tempUniqueName = GetDataRowField<string>(dr, "UniqueName");
                        string tempCaption = GetDataRowField<string>(dr, "Caption");
                        string tempId = GetDataRowField<string>(dr, "DocTypeId");
                        string tempName = GetDataRowField<string>(dr, "DocTypeName");
                        string queryId = GetDataRowField<string>(dr, "QueryId");
                        Guid docTypeId = default(Guid);
                        // Rows with a DocTypeId that does not parse are skipped, while rows with a
                        // null QueryId are still added.
                        if (Guid.TryParse(tempId, out docTypeId))
                        {
                            memberDocTypeUsage.Add(new DocTypeUsage()
                            {
                                UniqueName = tempUniqueName,
                                Caption = tempCaption,
                                DocTypeId = tempId,
                                DocTypeName = tempName,
                                QueryId = queryId
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        log.LogError(ex, String.Empty);
                        throw;
                    }
                }
                return memberDocTypeUsage;
            }
            catch (Exception ex)
            {
                log.LogError(ex, String.Empty);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End GetDocTypeUsagesForMemberUniqueName");
            }
        }

        #endregion

        #region ColumnType

        /// <summary>
        /// The steps run in this order: version check, mandatory validation, delete routing, then
        /// insert or update. Any exception along the way, including one from the version check,
        /// ends in a false return with its text in SQLErrorMessage.
        /// </summary>
        public bool SaveColumnType(ColumnType columnType)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start SaveColumnType");
            string qry = "";
            try
            {
                //check to see if the versions match with the database
                ValidateVersionElement(columnType);

                //run any mandatory validation
                if (!columnType.Validate())
                {
                    // A validation failure is reported through the same SQLErrorMessage as a
                    // database error. The caller reads one message either way.
                    SQLErrorMessage = columnType.ValidationMessage;
                    return false;
                }

                // Delete routing comes after validation, so an element that fails Validate cannot
                // be deleted through Save. The delete's result is returned as-is, and IsDirty is
                // not cleared on this path.
                if (columnType.Status == PellalixBaseElementStatus.Deleted)
                {
                    return DeleteColumnType(columnType);
                }

                // IsNew alone picks insert or update. Both statements receive UserName, the
                // provider's current user.
                if (columnType.IsNew)
                {
                    qry = SQLStatements.InsertColumnType(columnType, UserName);
                }
                else
                {
                    qry = SQLStatements.UpdateColumnType(columnType, UserName);
                }

                if (String.IsNullOrEmpty(qry))
                {
                    return false;
                }

                sqlQuery.ExecuteWriteSQL(qry, this.QueryConnection, true);
                // IsDirty is cleared only once the write has returned. After an empty statement or
                // an exception the element stays dirty and can be saved again. IsNew is not
                // changed here.
                columnType.IsDirty = false;
                return true;

            }
            catch (Exception ex)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(ex);
                return false;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End SaveColumnType");
            }
        }

        /// <summary>
        /// Unlike the usage lookups, this returns null when there is no statement or no table, and
        /// an empty collection when the table has no rows, so callers must handle both. Rows keep
        /// table order, with no sorting or de-duplication.
        /// </summary>
        public ObservableCollection<ColumnType> GetColumnTypes()
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start GetColumnTypes");
            ObservableCollection<ColumnType> allColumnTypes = new ObservableCollection<ColumnType>();
            string qry = "";
            try
            {
                qry = SQLStatements.GetColumnTypes();

                if (String.IsNullOrEmpty(qry))
                {
                    return null;
                }

                DataTable dt = sqlQuery.ExecuteReadSQL(qry, this.QueryConnection);
                if (dt == null)
                {
                    return null;
                }
                foreach (DataRow dr in dt.Rows)
                {
                    try
                    {
                        string tempId = GetDataRowField<string>(dr, "Id");
                        string tempCaption = GetDataRowField<string>(dr, "Caption");
                        string tempDescription = GetDataRowField<string>(dr, "Description");
                        string tempCategory = GetDataRowField<string>(dr, "Category");
                        // GetDateTimeDataRowField returns a string, so LastSaved holds formatted
                        // text rather than a DateTime.
                        string lastSaved = GetDateTimeDataRowField(dr, "UpdatedDate");
                        string lastSavedBy = GetDataRowField<string>(dr, "UpdatedBy");

                        ColumnType ct = new ColumnType()
                        {
                            ID = tempId,
                            Caption = tempCaption,
                            Description = tempDescription,
                            Category = tempCategory,
                            LastSaved = lastSaved,
                            LastSavedBy = lastSavedBy
                        };
                        ct.IsDirty = false;// do this here as some set operations set to dirty
                        allColumnTypes.Add(ct);

                        // This message is logged once per row read, not once per call.
                        if (log.IsEnabled(LogLevel.Debug))
                            log.LogDebug("Read ColumnTypes from the database.");
                    }
                    catch (Exception ex)
                    {
                        log.LogError(ex, String.Empty);
                        throw;
                    }
                }

                return allColumnTypes;
            }
            catch (Exception ex)
            {
                // Unlike the write methods, this sets SQLErrorMessage and still rethrows. Callers
                // must catch the exception rather than test for a false or null return.
                SQLErrorMessage = Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End GetColumnTypes");
            }
        }

        /// <summary>
        /// Same contract as DeleteDocType. SaveColumnType also calls it for elements marked
        /// Deleted, so its false return and error message flow back through Save.
        /// </summary>
        public bool DeleteColumnType(ColumnType columnType)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start DeleteColumnType");
            string qry = "";
            try
            {
                if (columnType == null)
                {
                    return false;
                }

                qry = SQLStatements.DeleteColumnType(columnType);

                if (String.IsNullOrEmpty(qry))
                {
                    return false;
                }

                sqlQuery.ExecuteWriteSQL(qry, this.QueryConnection, true);

                return true;

            }
            catch (Exception ex)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(ex);
                return false;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End DeleteColumnType");
            }
        }

        /// <summary>
        /// Same true/false contract as DeleteDocTypes, applied to the column type statement.
        /// </summary>
        public bool DeleteColumnTypes()
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start DeleteColumnTypes");
            string qry = "";
            try
            {
                qry = SQLStatements.DeleteColumnTypes();

                if (String.IsNullOrEmpty(qry))
                {
                    return false;
                }

                sqlQuery.ExecuteWriteSQL(qry, this.QueryConnection, true);

                return true;
            }
            catch (Exception ex)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(ex);
                return false;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End DeleteColumnTypes");
            }
        }

        /// <summary>
        /// Maps rows exactly as GetQueriesUsingDocType does; only the statement differs. The two
        /// mappings must stay in step for callers to see consistent query definitions.
        /// </summary>
        public ObservableCollection<CommonQueryDefinition> GetQueriesUsingColumnType(string columnType)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start GetQueriesUsingColumnType");

            ObservableCollection<CommonQueryDefinition> allQueries = new ObservableCollection<CommonQueryDefinition>();

            try
            {
                string qry = SQLStatements.GetQueriesUsingColumnType(columnType);

                if (String.IsNullOrEmpty(qry))
                {
                    return allQueries;
                }

                DataTable dt = sqlQuery.ExecuteReadSQL(qry, this.QueryConnection);
                if (dt == null)
                {
                    return allQueries;
                }

                foreach (DataRow dr in dt.Rows)
                {
                    try
                    {
                        string queryId = GetDataRowField<string>(dr, "QueryId");
                        string tempInternalName = GetDataRowField<string>(dr, "InternalName");
                        string tempQueryName = GetDataRowField<string>(dr, "QueryName");
                        // Trimmed before the case-sensitive "MDX" comparison below, so padded
                        // values still match.
                        string tempQueryType = GetDataRowField<string>(dr, "QueryTypeID").Trim();
                        // A QueryId seen in an earlier row is skipped, and the first row's names
                        // are the ones kept.
                        if (!allQueries.Any(x => x.ID == queryId))
                        {
                            allQueries.Add(new CommonQueryDefinition()
                            {
                                ID = queryId,
                                Name = tempInternalName,
                                Caption = tempQueryName,
                                IsMDXQuery = tempQueryType == "MDX" ? true : false
                            });

                        }
                    }
                    catch (Exception ex)
                    {
                        log.LogError(ex, String.Empty);
                        throw;
                    }
                }

                // Returns a new collection sorted by internal name. Names that tie stay in row
                // order.
                return allQueries.OrderBy(x => x.Name).ToObservableCollection();
            }
            catch (Exception ex)
            {
                log.LogError(ex, String.Empty);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End GetQueriesUsingColumnType");
            }
        }

        #endregion

        #region TextStyle

        /// <summary>
        /// Uses the same step order as SaveColumnType: version check, validation, delete routing,
        /// then insert or update. Any exception is turned into a false return.
        /// </summary>
        public bool SaveTextStyle(TextStyle textStyle)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start SaveTextStyle");
            string qry = "";
            try
            {
                //check to see if the versions match with the database
                ValidateVersionElement(textStyle);

                //run any mandatory validation
                if (!textStyle.Validate())
                {
                    SQLErrorMessage = textStyle.ValidationMessage;
                    return false;
                }

                // A Deleted text style is passed to DeleteTextStyle only after it has passed
                // validation. The element's IsDirty flag is left as it was.
                if (textStyle.Status == PellalixBaseElementStatus.Deleted)
                {
                    return DeleteTextStyle(textStyle);
                }

                if (textStyle.IsNew)
                {
                    qry = SQLStatements.InsertTextStyle(textStyle, UserName);
                }
                else
                {
                    qry = SQLStatements.UpdateTextStyle(textStyle, UserName);
                }

                if (String.IsNullOrEmpty(qry))
                {
                    return false;
                }

                sqlQuery.ExecuteWriteSQL(qry, this.QueryConnection, true);
                // Clearing happens only after a successful write. On failure the text style stays
                // dirty for a later retry.
                textStyle.IsDirty = false;
                return true;

            }
            catch (Exception ex)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(ex);
                return false;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End SaveTextStyle");
            }
        }

        /// <summary>
        /// Returns null for an empty statement or a null table, and an empty collection for a table
        /// with no rows. Exceptions set SQLErrorMessage and are rethrown.
        /// </summary>
        public ObservableCollection<TextStyle> GetTextStyles()
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start GetTextStyles");
            ObservableCollection<TextStyle> allTextStyles = new ObservableCollection<TextStyle>();
            string qry = "";
            try
            {
                qry = SQLStatements.GetTextStyles();

                if (String.IsNullOrEmpty(qry))
                {
                    return null;
                }

                DataTable dt = sqlQuery.ExecuteReadSQL(qry, this.QueryConnection);
                if (dt == null)
                {
                    return null;
                }
                foreach (DataRow dr in dt.Rows)
                {
                    try
                    {
                        string tempId = GetDataRowField<string>(dr, "Id");
                        string tempDescription = GetDataRowField<string>(dr, "Description");
                        // IsSystemElement is read as a plain bool.
                        bool tempIsSystemElement = GetDataRowField<bool>(dr, "IsSystemElement");
                        // Read as nullable, so "no setting" can stay distinct from an explicit
                        // false.
                        bool? tempSystemElementNoOverride = GetDataRowField<bool?>(dr, "SystemElementNoOverride");
                        string lastSaved = GetDateTimeDataRowField(dr, "UpdatedDate");
                        string lastSavedBy = GetDataRowField<string>(dr, "UpdatedBy");

                        TextStyle ts = new TextStyle()
                        {
                            ID = tempId,
                            Description = tempDescription,
                            IsSystemElement = tempIsSystemElement,
                            SystemElementNoOverride = tempSystemElementNoOverride,
                            LastSaved = lastSaved,
                            LastSavedBy = lastSavedBy
                        };
                        ts.IsDirty = false;// do this here as some set operations set to dirty
                        allTextStyles.Add(ts);

                        if (log.IsEnabled(LogLevel.Debug))
                            log.LogDebug("Read TextStyles from the database.");
                    }
                    catch (Exception ex)
                    {
                        log.LogError(ex, String.Empty);
                        throw;
                    }
                }

                return allTextStyles;
            }
            catch (Exception ex)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End GetTextStyles");
            }
        }

        /// <summary>
        /// Same contract as DeleteDocType. It is also the delete path that SaveTextStyle uses for
        /// elements marked Deleted.
        /// </summary>
        public bool DeleteTextStyle(TextStyle textStyle)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start DeleteTextStyle");
            string qry = "";
            try
            {
                if (textStyle == null)
                {
                    return false;
                }

                qry = SQLStatements.DeleteTextStyle(textStyle);

                if (String.IsNullOrEmpty(qry))
                {
                    return false;
                }

                sqlQuery.ExecuteWriteSQL(qry, this.QueryConnection, true);

                return true;

            }
            catch (Exception ex)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(ex);
                return false;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End DeleteTextStyle");
            }
        }

        /// <summary>
        /// Follows the usage-lookup pattern for reports. It never returns null, keeps the first row
        /// per ReportId, sorts by internal name, and carries no query type flag.
        /// </summary>
        public ObservableCollection<Report> GetReportsUsingTextStyle(string textStyle)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start GetReportsUsingTextStyle");

            ObservableCollection<Report> allReports = new ObservableCollection<Report>();

            try
            {
                string qry = SQLStatements.GetReportsUsingTextStyle(textStyle);

                if (String.IsNullOrEmpty(qry))
                {
                    return allReports;
                }

                DataTable dt = sqlQuery.ExecuteReadSQL(qry, this.QueryConnection);
                if (dt == null)
                {
                    return allReports;
                }

                foreach (DataRow dr in dt.Rows)
                {
                    try
                    {
                        string reportId = GetDataRowField<string>(dr, "ReportId");
                        string tempInternalName = GetDataRowField<string>(dr, "InternalName");
                        string tempReportName = GetDataRowField<string>(dr, "ReportName");
                        // The first row for each ReportId is kept. Later rows with the same id do
                        // not change its names.
                        if (!allReports.Any(x => x.ID == reportId))
                        {
                            allReports.Add(new Report()
                            {
                                ID = reportId,
                                Name = tempInternalName,
                                Caption = tempReportName
                            });

                        }
                    }
                    catch (Exception ex)
                    {
                        log.LogError(ex, String.Empty);
                        throw;
                    }
                }

                // OrderBy yields a fresh collection, so the list built above is not the one
                // returned.
                return allReports.OrderBy(x => x.Name).ToObservableCollection();
            }
            catch (Exception ex)
            {
                log.LogError(ex, String.Empty);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End GetReportsUsingTextStyle");
            }
        }

        #endregion

        #region GlobalVariables

        /// <summary>
        /// This overload supplies this provider's QueryConnection to the overload that takes a
        /// connection, and returns that overload's result unchanged.
        /// </summary>
        public ObservableCollection<GlobalVariable> GetGlobalVariables()
        {
           return GetGlobalVariables(this.QueryConnection);
        }       

        #endregion

    }
}
