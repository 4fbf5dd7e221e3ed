/*
 * Reads, saves, deletes and restores template groups, template customizations, filter groups and
 * document types in the framework database, as part of the FrameworkDbProvider class. Each method
 * asks SQLStatements for a SQL string, treats an empty one as nothing to do, and runs it through
 * sqlQuery on QueryConnection. The public read methods turn each DataRow into an object, either by
 * deserializing a stored XML column or by copying columns into properties, and then mark it not
 * dirty. On failure they log, record SQLErrorMessage and rethrow. Most write, delete and restore
 * methods instead record SQLErrorMessage and return false or an empty string, while
 * SaveTemplateCustomization rethrows.
 */
using Microsoft.Extensions.Logging;
using Pellalix.Common;
using Pellalix.Common.Utilities;
using LannoRio.Pellalix.Engine;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Pellalix.Engine.Providers.Database;

namespace LannoRio.Pellalix.Engine.Providers.Database
{
    public partial class FrameworkDbProvider : BaseSqlProvider, global::LannoRio.Pellalix.Engine.Schemas.Database.IDbProvider, IPellalixFrameworkProvider
    {
        #region Template/Concept Group methods

        /// <summary>
        /// Returns the template group stored under templateGroupID. It returns null when no SQL is
        /// produced, when the query yields no table, or when the table has no rows. Only the first
        /// row is used, because the loop returns on its first pass. Any exception while building
        /// the object is logged and rethrown, and the outer catch stores its message in
        /// SQLErrorMessage before rethrowing again.
        /// </summary>
        public global::LannoRio.Pellalix.Engine.ReportDefinition.TemplateGroup.TemplateGroup GetTemplateGroup(string templateGroupID)
        {
            log.LogDebug("Start GetTemplateGroup");
            string sqlstatement = "";
            try
            {
                sqlstatement = SQLStatements.GetTemplateGroup(templateGroupID);
                if (string.IsNullOrEmpty(sqlstatement)) return null;

                var d = sqlQuery.ExecuteReadSQL(sqlstatement, QueryConnection, null);
                if (d == null) return null;

                foreach (DataRow dr in d.Rows)
                {
                    try
                    {
                        // UpdatedDate, IsSystemElement, SystemElementNoOverride and FolderID come
                        // from table columns. They are assigned after deserializing, so they
                        // overwrite whatever the XML held for those properties.
                        var tg = GetDataRowField<string>(dr, "TemplateGroupXML");
                        var lastSaved = GetDateTimeDataRowField(dr, "UpdatedDate");
                        bool isSys = GetDataRowField<bool>(dr, "IsSystemElement");
                        bool? isOver = GetDataRowField<bool?>(dr, "SystemElementNoOverride");
                        // An empty XML column is treated as bad data rather than skipped, so it
                        // aborts the read with an exception.
                        if (string.IsNullOrEmpty(tg))
                            throw new Exception("Cannot get a Template Group when the TemplateGroupXML is null");

                        var t = global::Pellalix.Common.Utilities.StringFunctions.Deserialize<global::LannoRio.Pellalix.Engine.ReportDefinition.TemplateGroup.TemplateGroup>(tg);
                        t.LastSaved = lastSaved;
                        t.IsSystemElement = isSys;
                        t.SystemElementNoOverride = isOver;
                        var folder = GetDataRowField<string>(dr, "FolderID");
                        t.Folder = folder;
                        // IsDirty is cleared last, so the returned object reads as unchanged
                        // whatever the property assignments and Validate did to it.
                        t.Validate();
                        t.IsDirty = false;
                        log.LogDebug("Read TemplateGroup " + templateGroupID + " from the database.");
                        return t;
                    }
                    catch (Exception exception)
                    {
                        log.LogError(exception, string.Empty);
                        throw;
                    }
                }
                // Reached only when the query returned a table with zero rows.
                return null;
            }
            catch (Exception exception)
            {

                // This catch also receives the rethrow from the row loop, so a row failure is both
                // logged and recorded in SQLErrorMessage before it reaches the caller.
                SQLErrorMessage = global::Pellalix.Common.Functions.GetExceptionMessage(exception);
                throw;
            }
            finally
            {
                log.LogDebug("End GetTemplateGroup");

            }
        }

        /// <summary>
        /// Loads every row the GetTemplateGroups statement returns, building each one the same way
        /// as GetTemplateGroup. It returns null when no SQL is produced or no table comes back, and
        /// an empty list when there are no rows. A single bad row aborts the whole call with an
        /// exception, so callers never receive a partial list.
        /// </summary>
        public IEnumerable<global::LannoRio.Pellalix.Engine.ReportDefinition.TemplateGroup.TemplateGroup> GetTemplateGroups(bool ignoreContent = false)
        {
            log.LogDebug("Start GetTemplateGroups");
            List<global::LannoRio.Pellalix.Engine.ReportDefinition.TemplateGroup.TemplateGroup> templateGroups = new List<global::LannoRio.Pellalix.Engine.ReportDefinition.TemplateGroup.TemplateGroup>();
            string sqlstatement = "";
            try
            {
                sqlstatement = SQLStatements.GetTemplateGroups();
                if (string.IsNullOrEmpty(sqlstatement)) return null;

                var d = sqlQuery.ExecuteReadSQL(sqlstatement, QueryConnection, null);
                if (d == null) return null;

                foreach (DataRow dr in d.Rows)
                {
                    try
                    {
                        var tg = GetDataRowField<string>(dr, "TemplateGroupXML");
                        var lastSaved = GetDateTimeDataRowField(dr, "UpdatedDate");
                        bool isSys = GetDataRowField<bool>(dr, "IsSystemElement");
                        bool? isOver = GetDataRowField<bool?>(dr, "SystemElementNoOverride");
                        if (string.IsNullOrEmpty(tg))
                            throw new Exception("Cannot get a Template Group when the TemplateGroupXML is null");

                        var t = global::Pellalix.Common.Utilities.StringFunctions.Deserialize<global::LannoRio.Pellalix.Engine.ReportDefinition.TemplateGroup.TemplateGroup>(tg);
                        t.LastSaved = lastSaved;
                        t.IsSystemElement = isSys;
                        t.SystemElementNoOverride = isOver;
                        var folder = GetDataRowField<string>(dr, "FolderID");
                        t.Folder = folder;
                        t.Validate();
                        t.IsDirty = false;

                        // Root is dropped only after Validate has seen the full content, so the
                        // summary mode does not change validation.
                        if (ignoreContent)
                        {
                            //  saving memory for summary lists
                            t.Root = null;
                        }

                        log.LogDebug("Read TemplateGroups from the database.");
                        templateGroups.Add(t);
                    }
                    catch (Exception exception)
                    {
                        log.LogError(exception, string.Empty);
                        throw;
                    }
                }
                return templateGroups;
            }
            catch (Exception exception)
            {

                SQLErrorMessage = global::Pellalix.Common.Functions.GetExceptionMessage(exception);
                throw;
            }
            finally
            {
                log.LogDebug("End GetTemplateGroups");

            }
        }
        /// <summary>
        /// Appends one History entry for a history-table row. In General mode,
        /// TranslateGlobalVariables can rewrite the XML through its ref parameter before it is
        /// deserialized. Details then holds the rewritten text, not the raw column. The entry's Id
        /// comes from the deserialized group's ID rather than from a row column, so XML that cannot
        /// be deserialized throws here.
        /// </summary>
        private void GetTemplateGroupHistory(List<global::LannoRio.Pellalix.Engine.General.History> historyEntries, DataRow dr)
        {
            var revisionDate = GetDataRowField<DateTime>(dr, "RevisionDate");
            var revisionBy = GetDataRowField<string>(dr, "RevisionBy");
            var isPublishRevision = GetDataRowField<bool>(dr, "IsPublishRevision");
            var tg = GetDataRowField<string>(dr, "TemplateGroupXML");
            var folder = GetDataRowField<string>(dr, "FolderID");
            if (Mode == FrameworkMode.General)
            {
                TranslateGlobalVariables(ref tg);
            }
            var templateGroup = global::Pellalix.Common.Utilities.StringFunctions.Deserialize<global::LannoRio.Pellalix.Engine.ReportDefinition.TemplateGroup.TemplateGroup>(tg);
            templateGroup.Folder = folder;
            historyEntries.Add(new global::LannoRio.Pellalix.Engine.General.History
            {
                RevisionDate = revisionDate,
                RevisionBy = revisionBy,
                IsPublishRevision = isPublishRevision,
                Id = templateGroup.ID,
                Details = tg
            });

        }

        /// <summary>
        /// Returns false without touching the database when the group is null or the statement is
        /// empty. It also returns false when the write throws; the exception text is kept in
        /// SQLErrorMessage rather than rethrown. True means only that the statement ran without
        /// throwing.
        /// </summary>
        public bool DeleteTemplateGroup(global::LannoRio.Pellalix.Engine.ReportDefinition.TemplateGroup.TemplateGroup TemplateGroup)
        {
            log.LogDebug("Start DeleteTemplateGroup");
            string sqlstatement = "";
            try
            {
                if (TemplateGroup == null)
                    return false;

                sqlstatement = SQLStatements.DeleteTemplateGroup(TemplateGroup);
                if (string.IsNullOrEmpty(sqlstatement)) return false;

                sqlQuery.ExecuteWriteSQL(sqlstatement, QueryConnection);
                return true;
            }
            catch (Exception exception)
            {
                SQLErrorMessage = global::Pellalix.Common.Functions.GetExceptionMessage(exception);
                return false;
            }
            finally
            {
                log.LogDebug("End DeleteTemplateGroup");

            }
        }

        /// <summary>
        /// Replaces the current template group with the revision saved at revisionDate. The current
        /// state is first copied to history, passing false and UserName.
        /// </summary>
        public bool RestoreTemplateGroupFromHistory(string id, DateTime revisionDate)
        {
            log.LogDebug("Start RestoreTemplateGroupFromHistory");

            // save the current version to history, so that it can be restored if needed
            var sql = SQLStatements.CopyTemplateGroupToHistory(id, false, UserName);
            // The copy runs before the try block, so an exception from building or executing it
            // reaches the caller instead of becoming a false return with SQLErrorMessage set. An
            // empty copy statement is skipped and the restore still goes ahead.
            if (!string.IsNullOrWhiteSpace(sql))
            {
                sqlQuery.ExecuteWriteSQL(sql, QueryConnection);
            }

            // now perform the restore
            string sqlstatement = "";
            try
            {
                // If this statement is empty, the method returns false even though the history
                // copy above has already been written.
                sqlstatement = SQLStatements.RestoreTemplateGroupFromHistory(id, revisionDate);
                if (string.IsNullOrEmpty(sqlstatement)) return false;

                sqlQuery.ExecuteWriteSQL(sqlstatement, QueryConnection);
                return true;
            }
            catch (Exception exception)
            {
                SQLErrorMessage = global::Pellalix.Common.Functions.GetExceptionMessage(exception);
                return false;
            }
            finally
            {
                log.LogDebug("End RestoreTemplateGroupFromHistory");

            }
        }

        /// <summary>
        /// Creates a new template group from a historical revision instead of overwriting the
        /// original. It returns the new ID on success, null when no history entry matches id and
        /// revisionDate exactly, and an empty string when no SQL is produced or anything throws.
        /// Callers must therefore tell null apart from empty.
        /// </summary>
        public string RestoreTemplateGroupCopyFromHistory(string id, DateTime revisionDate)
        {
            log.LogDebug("Start RestoreTemplateGroupCopyFromHistory");
            string sqlstatement = "";
            try
            {
                // SingleOrDefault throws if more than one entry matches both id and revisionDate,
                // and the catch below turns that into an empty-string return. The DateTime
                // comparison is exact, ticks included. The log line below prints seven fractional
                // digits so it shows the full value that was compared.
                var tgHistory = GetHistory(id, PellalixEntityType.TemplateGroup).SingleOrDefault(x => x.Id == id && x.RevisionDate == revisionDate);
                if (tgHistory == null)
                {
                    log.LogDebug("RestoreTemplateGroupCopyFromHistory: could not find TemplateGroupHistory match for " + id + " and " + revisionDate.ToString("yyyy-MM-dd HH:mm:ss.fffffff"));
                    return null;
                }

                // One UTC timestamp is captured and reused for both the name suffix and the
                // statement, so the two agree.
                var dt = DateTime.UtcNow;
                var tg = global::Pellalix.Common.Utilities.StringFunctions.Deserialize<global::LannoRio.Pellalix.Engine.ReportDefinition.TemplateGroup.TemplateGroup>(tgHistory.Details);
                // A fresh GUID gives the copy its own identity. The XML is serialized again after
                // the ID and name change, so Details matches the new ID and Name passed alongside
                // it.
                tg.ID = Guid.NewGuid().ToString();
                // The suffix uses the DateTime's default string form in the current culture. For
                // example, a group named Sales becomes Sales_Copy_ followed by that culture's date
                // and time text for dt.
                tg.Name = tg.Name + $"_Copy_{dt}";
                var details = global::Pellalix.Common.Utilities.StringFunctions.Serialize(tg);
                sqlstatement = SQLStatements.RestoreTemplateGroupCopyFromHistory(id, revisionDate, details, tg.ID, tg.Name, dt, UserName);
                log.LogDebug("RestoreTemplateGroupCopyFromHistory: sqlStatement is " + sqlstatement);
                // An empty statement yields an empty string, not null, which matches the exception
                // path.
                if (string.IsNullOrEmpty(sqlstatement)) return string.Empty;

                sqlQuery.ExecuteWriteSQL(sqlstatement, QueryConnection);
                return tg.ID;   // note returns the ID of the new entity
            }
            catch (Exception exception)
            {
                SQLErrorMessage = global::Pellalix.Common.Functions.GetExceptionMessage(exception);
                log.LogDebug("RestoreTemplateGroupCopyFromHistory: exception caught: " + SQLErrorMessage);
                return string.Empty;
            }
            finally
            {
                log.LogDebug("End RestoreTemplateGroupCopyFromHistory");
            }
        }
        #endregion

        #region Template Customization methods

        /// <summary>
        /// Saves with timestamp checking on; the overload below shows how the flag is combined.
        /// </summary>
        public bool SaveTemplateCustomization(global::LannoRio.Pellalix.Engine.ReportDefinition.TemplateGroup.TemplateCustomization templateCustomization)
        {
            return SaveTemplateCustomization(templateCustomization, false);
        }

        /// <summary>
        /// Inserts or updates a template customization and returns SaveVersionElement's result for
        /// the generated statement. Unlike the filter-group and doc-type saves, failures are
        /// recorded in SQLErrorMessage and then rethrown rather than turned into false.
        /// </summary>
        public bool SaveTemplateCustomization(global::LannoRio.Pellalix.Engine.ReportDefinition.TemplateGroup.TemplateCustomization templateCustomization, bool ignoreTimestamp)
        {
            log.LogDebug("Start SaveTemplateCustomization");
            string sqlstatement = "";
            try
            {
                // IsLastSavedDefault is evaluated before any validation, using the element as
                // passed in.
                var defaultTimestamp = IsLastSavedDefault(templateCustomization);

                // ValidateVersionElement sees only the caller's flag, because the OR comes
                // afterwards. For example, with the caller passing false and defaultTimestamp
                // true, the check still runs, and then the update is built with ignoreTimestamp
                // true.
                if (!ignoreTimestamp) ValidateVersionElement(templateCustomization);
                ignoreTimestamp |= defaultTimestamp;

                // New elements use the insert statement, which takes neither the timestamp flag
                // nor UserName. Only updates use _tmpLastSaved, ignoreTimestamp and UserName.
                if (templateCustomization.IsNew)
                {
                    sqlstatement = SQLStatements.InsertTemplateCustomization(templateCustomization);
                }
                else
                {
                    sqlstatement = SQLStatements.UpdateTemplateCustomization(templateCustomization, _tmpLastSaved, ignoreTimestamp, UserName);
                }
                // An empty statement returns false before SaveVersionElement is called.
                if (string.IsNullOrEmpty(sqlstatement)) return false;

                return SaveVersionElement(templateCustomization, sqlstatement);
            }
            catch (Exception exception)
            {
                SQLErrorMessage = global::Pellalix.Common.Functions.GetExceptionMessage(exception);
                throw;
            }
            finally
            {
                log.LogDebug("End SaveTemplateCustomization");
            }
        }



        /// <summary>
        /// Loads every stored template customization by deserializing TemplateCustomizationXML and
        /// taking LastSaved from UpdatedDate. Null means no SQL or no table, an empty list means no
        /// rows, and one bad row throws for the whole call.
        /// </summary>
        public IEnumerable<global::LannoRio.Pellalix.Engine.ReportDefinition.TemplateGroup.TemplateCustomization> GetTemplateCustomizations()
        {
            log.LogDebug("Start GetTemplateCustomizations");
            List<global::LannoRio.Pellalix.Engine.ReportDefinition.TemplateGroup.TemplateCustomization> templateCustomizations = new List<global::LannoRio.Pellalix.Engine.ReportDefinition.TemplateGroup.TemplateCustomization>();
            string sqlstatement = "";
            try
            {
                sqlstatement = SQLStatements.GetTemplateCustomizations();
                if (string.IsNullOrEmpty(sqlstatement)) return null;

                var d = sqlQuery.ExecuteReadSQL(sqlstatement, QueryConnection, null);
                if (d == null) return null;

                foreach (DataRow dr in d.Rows)
                {
                    try
                    {
                        var tcxml = GetDataRowField<string>(dr, "TemplateCustomizationXML");
                        var lastSaved = GetDateTimeDataRowField(dr, "UpdatedDate");
                        if (string.IsNullOrEmpty(tcxml))
                            throw new Exception("Cannot get a Template Customization when the TemplateCustomizationXML is null");

                        var t = global::Pellalix.Common.Utilities.StringFunctions.Deserialize<global::LannoRio.Pellalix.Engine.ReportDefinition.TemplateGroup.TemplateCustomization>(tcxml);
                        t.LastSaved = lastSaved;
                        t.Validate();
                        t.IsDirty = false;

                        log.LogDebug("Read TemplateCustomizations from the database.");
                        templateCustomizations.Add(t);
                    }
                    catch (Exception exception)
                    {
                        log.LogError(exception, string.Empty);
                        throw;
                    }
                }
                return templateCustomizations;
            }
            catch (Exception exception)
            {

                SQLErrorMessage = global::Pellalix.Common.Functions.GetExceptionMessage(exception);
                throw;
            }
            finally
            {
                log.LogDebug("End GetTemplateCustomizations");

            }
        }

        /// <summary>
        /// Single-item form of GetTemplateCustomizations. It returns the first row's customization
        /// and null if there are no rows. A bad row is logged, recorded in SQLErrorMessage and
        /// rethrown.
        /// </summary>
        public global::LannoRio.Pellalix.Engine.ReportDefinition.TemplateGroup.TemplateCustomization GetTemplateCustomization(string templateCustomizationID)
        {
            log.LogDebug("Start GetTemplateCustomization");
            string sqlstatement = "";
            try
            {
                sqlstatement = SQLStatements.GetTemplateCustomization(templateCustomizationID);
                if (string.IsNullOrEmpty(sqlstatement)) return null;

                var d = sqlQuery.ExecuteReadSQL(sqlstatement, QueryConnection, null);
                if (d == null) return null;

                foreach (DataRow dr in d.Rows)
                {
                    try
                    {
                        var tcxml = GetDataRowField<string>(dr, "TemplateCustomizationXML");
                        var lastSaved = GetDateTimeDataRowField(dr, "UpdatedDate");
                        if (string.IsNullOrEmpty(tcxml))
                            throw new Exception("Cannot get a Template Customization when the TemplateCustomizationXML is null");

                        var t = global::Pellalix.Common.Utilities.StringFunctions.Deserialize<global::LannoRio.Pellalix.Engine.ReportDefinition.TemplateGroup.TemplateCustomization>(tcxml);
                        t.LastSaved = lastSaved;
                        t.Validate();
                        t.IsDirty = false;
                        log.LogDebug("Read TemplateCustomization " + templateCustomizationID + " from the database.");
                        return t;
                    }
                    catch (Exception exception)
                    {
                        log.LogError(exception, string.Empty);
                        throw;
                    }
                }
                return null;
            }
            catch (Exception exception)
            {

                SQLErrorMessage = global::Pellalix.Common.Functions.GetExceptionMessage(exception);
                throw;
            }
            finally
            {
                log.LogDebug("End GetTemplateCustomization");
            }
        }

        /// <summary>
        /// Same contract as DeleteTemplateGroup: false for null input, an empty statement or a
        /// caught exception, and true once the statement runs.
        /// </summary>
        public bool DeleteTemplateCustomization(global::LannoRio.Pellalix.Engine.ReportDefinition.TemplateGroup.TemplateCustomization TemplateCustomization)
        {
            log.LogDebug("Start DeleteTemplateCustomization");
            string sqlstatement = "";
            try
            {
                if (TemplateCustomization == null)
                    return false;

                sqlstatement = SQLStatements.DeleteTemplateCustomization(TemplateCustomization);
                if (string.IsNullOrEmpty(sqlstatement)) return false;

                sqlQuery.ExecuteWriteSQL(sqlstatement, QueryConnection);
                return true;
            }
            catch (Exception exception)
            {
                SQLErrorMessage = global::Pellalix.Common.Functions.GetExceptionMessage(exception);
                return false;
            }
            finally
            {
                log.LogDebug("End DeleteTemplateCustomization");
            }
        }

        #endregion


        #region Filter Group methods
        /// <summary>
        /// Validates a filter group, then inserts, updates or deletes it according to its state.
        /// ValidateVersionElement runs first, so its exceptions are caught below and become a false
        /// return. A failed Validate puts ValidationMessage in SQLErrorMessage and returns false
        /// without running any SQL.
        /// </summary>
        public bool SaveFilterGroup(global::LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities.FilterGroup filterGroup)
        {
            log.LogDebug("Start SaveFilterGroup");
            string sqlstatement = "";
            try
            {
                ValidateVersionElement(filterGroup);

                if (!filterGroup.Validate())
                {
                    SQLErrorMessage = filterGroup.ValidationMessage;
                    return false;
                }

                // A group marked PendingDeletion is deleted instead of saved, but only after it
                // has passed both checks above. The delete result is returned directly, and
                // IsDirty is left as it was.
                if (filterGroup.Status == PellalixBaseElementStatus.PendingDeletion)
                {
                    return DeleteFilterGroup(filterGroup);
                }

                if (filterGroup.IsNew)
                {
                    sqlstatement = SQLStatements.InsertFilterGroup(filterGroup, UserName);
                }
                else
                {
                    sqlstatement = SQLStatements.UpdateFilterGroup(filterGroup, UserName);
                }
                if (string.IsNullOrEmpty(sqlstatement)) return false;

                sqlQuery.ExecuteWriteSQL(sqlstatement, QueryConnection);

                // IsDirty is cleared only after the write returns without throwing, so a failed
                // save leaves the group still marked dirty.
                filterGroup.IsDirty = false;

                return true;
            }
            catch (Exception exception)
            {
                SQLErrorMessage = global::Pellalix.Common.Functions.GetExceptionMessage(exception);
                return false;
            }
            finally
            {
                log.LogDebug("End SaveFilterGroup");
            }
        }



        /// <summary>
        /// Builds filter groups straight from columns rather than from stored XML, and does not
        /// call Validate on them. The null, empty-list and throw rules match the other loaders.
        /// </summary>
        public List<global::LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities.FilterGroup> GetFilterGroups()
        {
            log.LogDebug("Start GetFilterGroups");
            List<global::LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities.FilterGroup> templateCustomizations = new List<global::LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities.FilterGroup>();
            string sqlstatement = "";
            try
            {
                sqlstatement = SQLStatements.GetFilterGroups();
                if (string.IsNullOrEmpty(sqlstatement)) return null;

                var d = sqlQuery.ExecuteReadSQL(sqlstatement, QueryConnection, null);
                if (d == null) return null;

                foreach (DataRow dr in d.Rows)
                {
                    try
                    {
                        var id = GetDataRowField<string>(dr, "Id");
                        var name = GetDataRowField<string>(dr, "Name");
                        var description = GetDataRowField<string>(dr, "Description");
                        var sortOrder = GetDataRowField<short>(dr, "SortOrder");
                        var OpenByDefault = GetDataRowField<bool>(dr, "OpenByDefault");
                        var lastSaved = GetDateTimeDataRowField(dr, "UpdatedDate");
                        var lastSavedBy = GetDataRowField<string>(dr, "UpdatedBy");

                        var t = new global::LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities.FilterGroup
                        {
                            ID = id,
                            Name = name,
                            Description = description,
                            SortOrder = sortOrder,
                            OpenByDefault = OpenByDefault,
                            LastSaved = lastSaved,
                            LastSavedBy = lastSavedBy
                        };
                        // Cleared after the initializer, so the object starts clean whatever the
                        // property setters did.
                        t.IsDirty = false;

                        templateCustomizations.Add(t);
                        log.LogDebug("Read FilterGroups from the database.");
                    }
                    catch (Exception exception)
                    {
                        log.LogError(exception, string.Empty);
                        throw;
                    }
                }
                return templateCustomizations;
            }
            catch (Exception exception)
            {

                SQLErrorMessage = global::Pellalix.Common.Functions.GetExceptionMessage(exception);
                throw;
            }
            finally
            {
                log.LogDebug("End GetFilterGroups");

            }
        }

        /// <summary>
        /// Called directly or from SaveFilterGroup for a group pending deletion. It returns false
        /// for null input, an empty statement or a caught exception.
        /// </summary>
        public bool DeleteFilterGroup(global::LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities.FilterGroup filterGroup)
        {
            log.LogDebug("Start DeleteFilterGroup");
            string sqlstatement = "";
            try
            {
                if (filterGroup == null)
                    return false;

                sqlstatement = SQLStatements.DeleteFilterGroup(filterGroup);
                if (string.IsNullOrEmpty(sqlstatement)) return false;

                sqlQuery.ExecuteWriteSQL(sqlstatement, QueryConnection);
                return true;
            }
            catch (Exception exception)
            {
                SQLErrorMessage = global::Pellalix.Common.Functions.GetExceptionMessage(exception);
                return false;
            }
            finally
            {
                log.LogDebug("End DeleteFilterGroup");
            }
        }

        /// <summary>
        /// Takes no group and runs the single statement DeleteFilterGroups builds. It follows the
        /// same false-on-failure contract as the single delete.
        /// </summary>
        public bool DeleteFilterGroups()
        {
            log.LogDebug("Start DeleteFilterGroups");
            string sqlstatement = "";
            try
            {
                sqlstatement = SQLStatements.DeleteFilterGroups();
                if (string.IsNullOrEmpty(sqlstatement)) return false;

                sqlQuery.ExecuteWriteSQL(sqlstatement, QueryConnection);
                return true;
            }
            catch (Exception exception)
            {
                SQLErrorMessage = global::Pellalix.Common.Functions.GetExceptionMessage(exception);
                return false;
            }
            finally
            {
                log.LogDebug("End DeleteFilterGroups");
            }
        }
        #endregion
        #region DocType methods
        /// <summary>
        /// Follows the same sequence as SaveFilterGroup: version check, then Validate, then
        /// PendingDeletion routed to DeleteDocType, then insert or update with UserName. IsDirty is
        /// cleared only after a successful write, and any caught exception gives false.
        /// </summary>
        public bool SaveDocType(global::LannoRio.Pellalix.Engine.General.DocType docType)
        {
            log.LogDebug("Start SaveDocType");
            string sqlstatement = "";
            try
            {
                ValidateVersionElement(docType);

                if (!docType.Validate())
                {
                    SQLErrorMessage = docType.ValidationMessage;
                    return false;
                }

                if (docType.Status == PellalixBaseElementStatus.PendingDeletion)
                {
                    return DeleteDocType(docType);
                }

                if (docType.IsNew)
                {
                    sqlstatement = SQLStatements.InsertDocType(docType, UserName);
                }
                else
                {
                    sqlstatement = SQLStatements.UpdateDocType(docType, UserName);
                }
                if (string.IsNullOrEmpty(sqlstatement)) return false;

                sqlQuery.ExecuteWriteSQL(sqlstatement, QueryConnection);

                docType.IsDirty = false;

                return true;
            }
            catch (Exception exception)
            {
                SQLErrorMessage = global::Pellalix.Common.Functions.GetExceptionMessage(exception);
                return false;
            }
            finally
            {
                log.LogDebug("End SaveDocType");
            }
        }



        /// <summary>
        /// Returns doc types in an ObservableCollection in the order the query yields them, built
        /// from columns rather than XML. Null means no SQL or no table, and zero rows give an empty
        /// collection.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<global::LannoRio.Pellalix.Engine.General.DocType> GetDocTypes()
        {
            log.LogDebug("Start GetDocTypes");
            System.Collections.ObjectModel.ObservableCollection<global::LannoRio.Pellalix.Engine.General.DocType> docTypes = new System.Collections.ObjectModel.ObservableCollection<global::LannoRio.Pellalix.Engine.General.DocType>();
            string sqlstatement = "";
            try
            {
                sqlstatement = SQLStatements.GetDocTypes();
                if (string.IsNullOrEmpty(sqlstatement)) return null;

                var d = sqlQuery.ExecuteReadSQL(sqlstatement, QueryConnection, null);
                if (d == null) return null;

                foreach (DataRow dr in d.Rows)
                {
                    try
                    {
                        var id = GetDataRowField<Guid>(dr, "DocTypeId");
                        var name = GetDataRowField<string>(dr, "Name");
                        var description = GetDataRowField<string>(dr, "Description");
                        var category = GetDataRowField<string>(dr, "Category");
                        var lastSaved = GetDateTimeDataRowField(dr, "UpdatedDate");
                        var lastSavedBy = GetDataRowField<string>(dr, "UpdatedBy");

                        var t = new global::LannoRio.Pellalix.Engine.General.DocType
                        {
                            // DocTypeId is read as a Guid and stored in its default string form:
                            // lowercase hex digits in 8-4-4-4-12 groups separated by hyphens.
                            ID = id.ToString(),
                            Name = name,
                            Description = description,
                            Category = category,
                            LastSaved = lastSaved,
                            LastSavedBy = lastSavedBy
                        };
                        t.IsDirty = false;

                        docTypes.Add(t);
                        log.LogDebug("Read DocTypes from the database.");
                    }
                    catch (Exception exception)
                    {
                        log.LogError(exception, string.Empty);
                        throw;
                    }
                }
                return docTypes;
            }
            catch (Exception exception)
            {

                SQLErrorMessage = global::Pellalix.Common.Functions.GetExceptionMessage(exception);
                throw;
            }
            finally
            {
                log.LogDebug("End GetDocTypes");

            }
        }
        #endregion


    }
}
