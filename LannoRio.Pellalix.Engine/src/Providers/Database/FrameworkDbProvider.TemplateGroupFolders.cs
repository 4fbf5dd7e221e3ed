/*
 * Reads and writes followers, system colors, skins, comparable period deviations, translation
 * usage and template groups, and builds the template-group folder tree shown to a user. Most
 * methods follow one pattern: ask SQLStatements for SQL text, return null or false when that text
 * is empty, run it through sqlQuery on QueryConnection, and map the DataTable rows into model
 * objects. On failure the exception message goes into SQLErrorMessage; the read and save methods
 * then rethrow, while the delete methods and IsTranslationUnused swallow the error and return
 * false or null. Saving a template group copies the stored row to history before updating it.
 * Loading the folder tree first ensures the user's private folder exists, then links folders to
 * their children, picks the default template-group folder and trims the result.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using LannoRio.Pellalix.Engine.Followers;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.ReportDefinition.TemplateGroup;
using LannoRio.Pellalix.Engine.Schemas.Database;
using Pellalix.Common;
using Pellalix.Common.Collections;
using Pellalix.Common.Utilities;
using Pellalix.Engine.Providers.Database;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;

namespace LannoRio.Pellalix.Engine.Providers.Database
{
    public partial class FrameworkDbProvider : BaseSqlProvider, IDbProvider, IPellalixFrameworkProvider
    {
        #region Followers

        /// <summary>
        /// Maps each result row's Actor and Follows columns into a Follower. A null return means no
        /// SQL was produced, while a query that yields no table gives an empty list, so callers can
        /// tell the two cases apart.
        /// </summary>
        public List<Follower> GetStoresFollowingMe(string Actor)
        {
            if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("Start GetStoresFollowingMe"); }

            var sql = "";
            try
            {
                sql = SQLStatements.GetStoresFollowingMe(Actor);

                if (string.IsNullOrEmpty(sql))
                {
                    return null;
                }

                List<Follower> Followers = new List<Follower>();
                DataTable result = sqlQuery.ExecuteReadSQL(sql, QueryConnection);

                if (result == null)
                {
                    return Followers;
                }

                // The per-row catch logs the failing row and rethrows, so one bad row aborts the
                // whole read and the outer catch still records SQLErrorMessage.
                foreach (DataRow row in result.Rows)
                {
                    try
                    {
                        string pActor = GetDataRowField<string>(row, "Actor");
                        string pFollows = GetDataRowField<string>(row, "Follows");

                        Follower baseelement = new Follower
                        {
                            Actor = pActor,
                            Follows = pFollows
                        };

                        Followers.Add(baseelement);
                    }
                    catch (Exception ex)
                    {
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }

                if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("Read " + Followers.Count.ToString() + " followers from the database."); }

                return Followers;
            }
            catch (Exception ex)
            {
                // The message is stored on the provider before rethrowing, so a caller that
                // catches the exception can still read SQLErrorMessage afterwards.
                SQLErrorMessage = Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("End GetStoresFollowingMe"); }
            }
        }

        /// <summary>
        /// Works exactly like GetStoresFollowingMe and reads the same Actor and Follows columns;
        /// only the SQL built by SQLStatements differs, so both lists have the same shape.
        /// </summary>
        public List<Follower> GetStoresIFollow(string Actor)
        {
            if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("Start GetStoresIFollow"); }

            var sql = "";
            try
            {
                sql = SQLStatements.GetStoresIFollow(Actor);

                if (string.IsNullOrEmpty(sql))
                {
                    return null;
                }

                List<Follower> Followers = new List<Follower>();
                DataTable result = sqlQuery.ExecuteReadSQL(sql, QueryConnection);

                if (result == null)
                {
                    return Followers;
                }

                foreach (DataRow row in result.Rows)
                {
                    try
                    {
                        string pActor = GetDataRowField<string>(row, "Actor");
                        string pFollows = GetDataRowField<string>(row, "Follows");

                        Follower baseelement = new Follower
                        {
                            Actor = pActor,
                            Follows = pFollows
                        };

                        Followers.Add(baseelement);
                    }
                    catch (Exception ex)
                    {
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }

                if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("Read " + Followers.Count.ToString() + " followers from the database."); }

                return Followers;
            }
            catch (Exception ex)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("End GetStoresIFollow"); }
            }
        }

        #endregion Followers

        #region System Color

        /// <summary>
        /// Saves the colors one at a time through SaveSystemColor. The loop stops at the first
        /// exception, so later colors are not attempted, and the error is recorded and rethrown. An
        /// empty list saves nothing and returns true.
        /// </summary>
        public bool SaveSystemColors(List<SystemColor> systemColors)
        {
            if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("Start SaveSystemColors"); }

            try
            {
                foreach (SystemColor sc in systemColors)
                {
                    this.SaveSystemColor(sc);
                }

                return true;
            }
            catch (Exception ex)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("End SaveSystemColors"); }
            }
        }

        /// <summary>
        /// Returns null when no SQL is produced, when the query yields no table, or when it yields
        /// zero rows. Each row overwrites systemColor, so if several rows come back, the last row
        /// wins.
        /// </summary>
        public SystemColor GetSystemColor(short SystemColorID)
        {
            if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("Start GetSystemColor"); }

            var sql = "";
            try
            {
                sql = SQLStatements.GetSystemColor(SystemColorID);

                if (string.IsNullOrEmpty(sql))
                {
                    return null;
                }

                DataTable result = sqlQuery.ExecuteReadSQL(sql, QueryConnection);

                if (result == null)
                {
                    return null;
                }

                SystemColor systemColor = null;
                foreach (DataRow row in result.Rows)
                {
                    try
                    {
                        // The short ColorID also becomes the string ID, so ColorID 7 gives ID "7".
                        short colorID = GetDataRowField<short>(row, "ColorID");
                        string description = GetDataRowField<string>(row, "ColorDescription");
                        string start = GetDataRowField<string>(row, "Start");
                        string end = GetDataRowField<string>(row, "End");
                        string updatedDate = GetDateTimeDataRowField(row, "UpdatedDate");
                        string updatedBy = GetDataRowField<string>(row, "UpdatedBy");

                        systemColor = new SystemColor
                        {
                            ID = colorID.ToString(),
                            ColorID = colorID,
                            ColorDescription = description,
                            LastSaved = updatedDate,
                            LastSavedBy = updatedBy,
                            StartColor = start,
                            EndColor = end,
                        };

                        // Cleared last, after every property is assigned, so the object read from
                        // the database starts out unchanged.
                        systemColor.IsDirty = false;
                    }
                    catch (Exception ex)
                    {
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }

                return systemColor;
            }
            catch (Exception ex)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("End GetSystemColor"); }
            }
        }

        /// <summary>
        /// The delete methods never throw. Empty SQL or any exception gives false, and in the
        /// exception case the message is left in SQLErrorMessage.
        /// </summary>
        public bool DeleteSystemColor(SystemColor SystemColor)
        {
            if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("Start DeleteSystemColor"); }

            var sql = "";
            try
            {
                sql = SQLStatements.DeleteSystemColor(SystemColor);

                if (string.IsNullOrEmpty(sql))
                {
                    return false;
                }

                sqlQuery.ExecuteWriteSQL(sql, QueryConnection, true);
                return true;
            }
            catch (Exception ex)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(ex);
                return false;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("End DeleteSystemColor"); }
            }
        }

        #endregion System Color

        #region Skin

        /// <summary>
        /// Same contract as DeleteSystemColor: true only after the write call returns without an
        /// exception.
        /// </summary>
        public bool DeleteSkin(Skin skin)
        {
            if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("Start DeleteSkin"); }

            var sql = "";
            try
            {
                sql = SQLStatements.DeleteSkin(skin);

                if (string.IsNullOrEmpty(sql))
                {
                    return false;
                }

                sqlQuery.ExecuteWriteSQL(sql, QueryConnection, true);
                return true;
            }
            catch (Exception ex)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(ex);
                return false;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("End DeleteSkin"); }
            }
        }

        #endregion Skin

        #region ComparablePeriodeDeviation

        /// <summary>
        /// Returns null when there is no SQL or no table, and otherwise a list that may be empty.
        /// As in the follower reads, a failing row aborts the whole read.
        /// </summary>
        public List<ComparablePeriodeDeviation> GetComparablePeriodeDeviations()
        {
            if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("Start ComparablePeriodeDeviations"); }

            var sql = "";
            try
            {
                sql = SQLStatements.GetComparablePeriodeDeviations();

                if (string.IsNullOrEmpty(sql))
                {
                    return null;
                }

                DataTable result = sqlQuery.ExecuteReadSQL(sql, QueryConnection);

                if (result == null)
                {
                    return null;
                }

                List<ComparablePeriodeDeviation> cpds = new List<ComparablePeriodeDeviation>();
                foreach (DataRow row in result.Rows)
                {
                    try
                    {
                        // The Guid key is kept as its string form on the model. Offset is read as
                        // a byte, so it ranges from 0 to 255.
                        Guid comparablePeriodeDeviationID = GetDataRowField<Guid>(row, "ComparablePeriodeDeviationID");
                        DateTime fromDate = GetDataRowField<DateTime>(row, "FromDate");
                        DateTime toDate = GetDataRowField<DateTime>(row, "ToDate");
                        byte offset = GetDataRowField<byte>(row, "Offset");                       

                        ComparablePeriodeDeviation systemColor = new ComparablePeriodeDeviation
                        {
                            ComparablePeriodeDeviationID = comparablePeriodeDeviationID.ToString(),
                            FromDate = fromDate,
                            ToDate = toDate,
                            Offset = offset
                        };

                        cpds.Add(systemColor);
                    }
                    catch (Exception ex)
                    {
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }

                return cpds;
            }
            catch (Exception ex)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("End GetSystemColor"); }
            }
        }

        /// <summary>
        /// Same false-on-failure contract as the other deletes; callers must check SQLErrorMessage
        /// to learn why it failed.
        /// </summary>
        public bool DeleteComparablePeriodeDeviation(ComparablePeriodeDeviation cpd)
        {
            if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("Start ComparablePeriodeDeviation"); }

            var sql = "";
            try
            {
                sql = SQLStatements.DeleteComparablePeriodeDeviation(cpd);

                if (string.IsNullOrEmpty(sql))
                {
                    return false;
                }

                sqlQuery.ExecuteWriteSQL(sql, QueryConnection, true);
                return true;
            }
            catch (Exception ex)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(ex);
                return false;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("End ComparablePeriodeDeviation"); }
            }
        }

        #endregion ComparablePeriodeDeviation

        #region Translation

        /// <summary>
        /// Tri-state result. It is true when the first row's "unused" column is 1, and false for
        /// any other integer (for example 0 gives false). It is null when no SQL is produced, no
        /// rows come back, or any exception occurs.
        /// </summary>
        public bool? IsTranslationUnused(string translationId)
        {
            if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("Start IsTranslationUnused"); }

            string sql = "";
            try
            {
                sql = SQLStatements.IsTranslationUnused(translationId);

                if (string.IsNullOrEmpty(sql))
                {
                    return null;
                }

                DataTable result = sqlQuery.ExecuteReadSQL(sql, QueryConnection);

                if (result == null || result.Rows.Count < 1)
                {
                    return null;
                }

                // Only the first row is consulted; any further rows are ignored.
                return GetDataRowField<int>(result.Rows[0], "unused") == 1;
            }
            catch (Exception ex)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(ex);
                return null;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("End IsTranslationUnused"); }
            }
        }

        #endregion Translation

        #region TemplateGroup

        /// <summary>
        /// Passes ignoreTimestamp and isUpdateFrameworks as false, so this overload always runs the
        /// version check before saving.
        /// </summary>
        public bool SaveTemplateGroup(TemplateGroup templateGroup, bool retainFrameworkVersionAndBuildNumber, string userName = null)
        {
            return this.SaveTemplateGroup(templateGroup, false, retainFrameworkVersionAndBuildNumber, false, userName);
        }
        /// <summary>
        /// An empty userName falls back to this.UserName for the history and update statements.
        /// Errors are recorded in SQLErrorMessage and rethrown rather than turned into false.
        /// </summary>
        public bool SaveTemplateGroup(TemplateGroup templateGroup, bool ignoreTimestamp, bool retainFrameworkVersionAndBuildNumber, bool isUpdateFrameworks = false, string userName = null)
        {
            if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("Start SaveTemplateGroup"); }

            string sql = "";
            string sqlHistory = "";
            try
            {
                // If the data in the database is empty we assume that it is a newly added installation
                bool templateGroupDataEmpty = IsLastSavedDefault(templateGroup);

                // The check uses the caller's ignoreTimestamp before the empty-data flag is folded
                // in, so a record with default LastSaved is still validated when the caller asked
                // for checking.
                if (!ignoreTimestamp)
                {
                    ValidateVersionElement(templateGroup);
                }
                // From here on, an empty LastSaved also counts as ignoring the timestamp, which
                // only affects the UPDATE statement built below.
                ignoreTimestamp |= templateGroupDataEmpty;

                // Unless the caller retains them, the build number is replaced before any SQL is
                // built, so the insert or update writes the current GetBuildNumber value.
                if (!retainFrameworkVersionAndBuildNumber)
                {
                    templateGroup.FrameworkBuildNumber = GetBuildNumber();
                }

                // A new group without a folder is placed in the folder named "Public" whose parent
                // is the default template-group folder; if that folder is absent, it goes into the
                // default folder itself. If no default folder exists at all, Folder stays blank.
                if (templateGroup.IsNew)
                {
                    if (string.IsNullOrWhiteSpace(templateGroup.Folder))
                    {
                        var defaultFolder = GetDefaultFolderForTemplateGroup();
                        if (defaultFolder != null)
                        {
                            // The variable named privateFolder holds the folder named "Public".
                            // SingleOrDefault throws when more than one such folder matches, and
                            // the outer catch records that error and rethrows it.
                            var privateFolder = GetFolders(string.Empty, PellalixEntityType.Folder)
                                .SingleOrDefault(x => x is PellalixFolder && (x as PellalixFolder).Name.Equals("Public") && x.Folder.Equals(defaultFolder.ID)) as PellalixFolder;
                            if (privateFolder != null)
                            {
                                templateGroup.Folder = privateFolder.ID;
                            }
                            else
                            {
                                templateGroup.Folder = defaultFolder.ID;
                            }
                        }
                    }

                    // New groups have no prior version, so sqlHistory stays empty and no history
                    // copy is made.
                    sql = SQLStatements.InsertTemplateGroup(templateGroup);
                }
                else
                {
                    // Copy the current version to the history before updating
                    sqlHistory = SQLStatements.CopyTemplateGroupToHistory(templateGroup.ID, isUpdateFrameworks, !string.IsNullOrWhiteSpace(userName) ? userName : this.UserName);

                    // prepare statement to update the database
                    sql = SQLStatements.UpdateTemplateGroup(templateGroup, _tmpLastSaved, ignoreTimestamp, !string.IsNullOrWhiteSpace(userName) ? userName : this.UserName);
                }

                // This check runs before the history write, so when no update statement is
                // produced, nothing is copied to history either.
                if (string.IsNullOrEmpty(sql))
                {
                    return false;
                }

                // The history copy runs as its own write before SaveVersionElement applies the
                // update, so history receives the version stored before this save.
                if (!string.IsNullOrWhiteSpace(sqlHistory))
                {
                    sqlQuery.ExecuteWriteSQL(sqlHistory, QueryConnection, true);
                }

                // SaveVersionElement executes the insert or update, and its result is what the
                // caller gets.
                return SaveVersionElement(templateGroup, sql);
            }
            catch (Exception ex)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("End SaveTemplateGroup"); }
            }
        }

        /// <summary>
        /// With a non-blank userName, it first ensures that user's private folder exists and
        /// returns null if that fails. It then loads every template-group element and builds the
        /// tree. With a null userName no folder is created, and trimming keeps only "Public",
        /// because the private name becomes just "'s".
        /// </summary>
        public PellalixFolder GetTemplateGroupFolder(string userName = null)
        {
            var sw = new Stopwatch();
            sw.Start();

            if (!string.IsNullOrWhiteSpace(userName))
            {
                // Ensure we have a private folder for userName and if not create it on the DefaultFolder for TemplateGroups
                if (!this.AssertPrivateFolder(userName))
                {
                    return null;
                }
            }
            List<IPellalixBaseElement> folders = this.GetFolders(string.Empty, PellalixEntityType.TemplateGroup);
            PellalixFolder folder = this.BuildFolderStructure(folders, userName);

            sw.Stop();

            // The stopwatch exists only for this timing message and has no effect on the result.
            if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug($"GetTemplateGroupFolder took {sw.ElapsedMilliseconds} milliseconds."); }

            return folder;
        }

        /// <summary>
        /// The private folder name is userName followed by "'s", so "jdoe" gives "jdoe's". The
        /// search matches that name anywhere among folder elements, not only under the default
        /// folder. A missing folder is created under the default template-group folder. It returns
        /// false when that default folder cannot be found or when SaveFolder fails.
        /// </summary>
        private bool AssertPrivateFolder(string userName)
        {
            string privateFolderName = $"{userName}'s";
            // SingleOrDefault throws if two folders share the name, and nothing in this method
            // catches that.
            var privateFolder = GetFolders(string.Empty, PellalixEntityType.Folder)
                            .SingleOrDefault(x => x is PellalixFolder && (x as PellalixFolder).Name.Equals(privateFolderName)) as PellalixFolder;
            if (privateFolder == null)
            {
                privateFolder = new PellalixFolder
                {
                    Caption = privateFolderName,
                    IsNew = true
                };

                var templateGroupDefaultFolder = GetDefaultFolderForTemplateGroup();
                if (templateGroupDefaultFolder != null)
                {
                    privateFolder.Folder = templateGroupDefaultFolder.ID;
                }
                else
                {
                    log.LogError("Error in AssertPrivateFolder, could not find default TemplateGroup folder.");
                    return false;
                }

                if (!this.SaveFolder(privateFolder))
                {
                    log.LogError($"Error in AssertPrivateFolder, could not save private TemplateGroup folder {privateFolderName}.");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Turns the flat element list into a tree in place. Every folder gets the elements whose
        /// Folder points at its ID as its Folders and Children. The default template-group folder
        /// is then picked, other users' private folders are trimmed, and parent links are cleared.
        /// Version-controlled elements are marked clean because they were just read.
        /// </summary>
        private PellalixFolder BuildFolderStructure(List<IPellalixBaseElement> folders, string userName)
        {
            foreach (var f in folders)
            {
                var fold = f as PellalixFolder;

                // Setting the IsDirty flag for VersionBaseElements.
                var ep = f as VersionControlElement;
                if (ep != null) ep.IsDirty = false;


                if (fold != null)
                {
                    // The parent match is case-insensitive, so a parent "ABC" adopts a child that
                    // refers to "abc". Excluding the folder's own ID stops a self-referencing row
                    // from becoming its own child. The query is lazy and is enumerated twice, once
                    // by Count and once by the foreach.
                    var children = folders.Where(m => m.Folder != null && m.Folder.ToLower() == fold.ID.ToLower() && m.ID != fold.ID);
                    // Check for children of this folder
                    if (children != null && children.Count() > 0)
                    {
                        var folds = new ObservableCollectionEx<PellalixFolder>();
                        var childElements = new ObservableCollectionEx<IPellalixBaseElement>();

                        // Split the children into PellalixFolders and PellalixBaseElements
                        foreach (var child in children)
                        {
                            // Only exact PellalixFolder instances go to Folders; a subclass of
                            // PellalixFolder would end up in Children instead.
                            if (child.GetType() == typeof(PellalixFolder))
                            {

                                ((PellalixFolder)child).IsDirty = false;
                                folds.Add(child as PellalixFolder);
                            }
                            else if (child is IPellalixBaseElement)
                            {
                                childElements.Add(child);
                            }
                            else
                            {
                                log.LogError("Unknown folder type read from the database.");
                            }
                        }

                        // Assigned only when children exist; a folder without children keeps
                        // whatever Folders and Children it already had.
                        fold.Folders = folds;
                        fold.Children = childElements;
                        fold.IsDirty = false;
                    }
                }
            }

            // Every folder is searched along with its subtree, in list order, so the first folder
            // whose subtree holds a folder with DefaultFolder set to TemplateGroup decides the
            // result.
            PellalixFolder folder = GetDefaultFolderForTemplateGroup(GetPellalixFolders(folders));

            // Trimming only touches the direct subfolders of the default folder; private folders
            // deeper in the tree are kept.
            TrimOthersPrivateFolder(folder, userName);

            // Clears ParentFolder throughout the returned tree, so it links only downward from
            // parent to child.
            TrimParentsRecursive(folder);

            return folder;
        }

        /// <summary>
        /// Matches on Name. It keeps "Public" and the current user's private folder and removes
        /// every other direct subfolder. The removals are collected first and applied afterwards,
        /// because removing items from a collection while a foreach is enumerating it throws.
        /// </summary>
        private void TrimOthersPrivateFolder(PellalixFolder defaultFolderForTemplateGroup, string userName)
        {
            // We only need to show the Public folder and the current user's private folder so trim the others
            string privateFolderName = $"{userName}'s";
            List<PellalixFolder> folders = new List<PellalixFolder>();
            foreach (var f in defaultFolderForTemplateGroup.Folders)
            {
                if (!f.Name.Equals("Public") && !f.Name.Equals(privateFolderName))
                {
                    folders.Add(f);
                }
            }
            // clean the others
            foreach (var f in folders)
            {
                defaultFolderForTemplateGroup.Folders.Remove(f);
            }
        }

        /// <summary>
        /// The filter uses "is", so subclasses of PellalixFolder are included here, unlike the
        /// exact-type split in BuildFolderStructure.
        /// </summary>
        private static List<PellalixFolder> GetPellalixFolders(List<IPellalixBaseElement> folders)
        {
            var pellalixFolders = new List<PellalixFolder>();
            foreach (var f in folders.Where(x => x is PellalixFolder))
            {
                pellalixFolders.Add(f as PellalixFolder);
            }
            return pellalixFolders;
        }

        /// <summary>
        /// Loop through all folders and select the one with DefaultFolder == PellalixEntityType.TemplateGroup
        /// </summary>
        /// <param name="folders"></param>
        /// <returns></returns>
        private PellalixFolder GetDefaultFolderForTemplateGroup(IEnumerable<PellalixFolder> folders)
        {
            // Returns the first match in enumeration order, or null for an empty sequence or when
            // no subtree holds a default template-group folder.
            foreach (var fold in folders)
            {
                PellalixFolder defaultFolder = GetDefaultFolderForTemplateGroupRecursive(fold);
                if (defaultFolder != null)
                {
                    return defaultFolder;
                }
            }
            return null;
        }

        /// <summary>
        /// Depth-first and pre-order: the folder itself is checked before its subfolders, and the
        /// first match stops the search.
        /// </summary>
        private PellalixFolder GetDefaultFolderForTemplateGroupRecursive(PellalixFolder folder)
        {
            if (folder != null && folder.DefaultFolder == PellalixEntityType.TemplateGroup)
            {
                return folder;
            }
            foreach (var fold in folder.Folders)
            {
                var tg = GetDefaultFolderForTemplateGroupRecursive(fold);
                if (tg != null)
                {
                    return tg;
                }
            }
            return null;
        }

        /// <summary>
        /// Walks the whole subtree below the given folder; a null folder simply ends the walk.
        /// </summary>
        private void TrimParentsRecursive(PellalixFolder fold)
        {
            if (fold != null)
            {
                fold.ParentFolder = null;
                foreach (var f in fold.Folders)
                {
                    TrimParentsRecursive(f);
                }
            }
        }

        /// <summary>
        /// Loads the one folder row marked as the template-group default. It throws when
        /// QueryConnection is null. It returns null when there is no SQL, no table, or not exactly
        /// one row. The returned folder holds only that row's own fields, without its subfolders.
        /// </summary>
        public PellalixFolder GetDefaultFolderForTemplateGroup()
        {
            if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("Start GetDefaultFolderForTemplateGroup"); }

            string sql = "";
            try
            {
                if (QueryConnection == null)
                {
                    throw new Exception("Cannot execute SQL without a valid query connection. The query connection is null.");
                }

                sql = SQLStatements.GetDefaultFolderForTemplateGroup();

                if (string.IsNullOrEmpty(sql))
                {
                    return null;
                }

                DataTable result = sqlQuery.ExecuteReadSQL(sql, QueryConnection);

                if (result == null)
                {
                    return null;
                }

                // Zero rows and duplicates are treated the same way: two matching rows give null
                // rather than picking one.
                if (result.Rows.Count != 1)
                {
                    return null;
                }

                DataRow row = result.Rows[0];

                PellalixFolder baseelement = new PellalixFolder();
                baseelement.ID = GetDataRowField<string>(row, "FolderID");
                baseelement.Caption = GetDataRowField<string>(row, "FolderCaption");
                baseelement.Description = GetDataRowField<string>(row, "FolderDescription");
                baseelement.Name = GetDataRowField<string>(row, "FolderName");
                // SortOrder is read as a nullable short, so a NULL column stays null instead of
                // becoming 0.
                baseelement.SortOrder = GetDataRowField<short?>(row, "FolderSortOrder");
                baseelement.LastSaved = GetDateTimeDataRowField(row, "UpdatedDate");

                try
                {
                    // A DefaultFolder value that fails to parse is logged and falls back to
                    // Unknown, so one bad value does not fail the whole read.
                    baseelement.DefaultFolder = GetDataRowField<string>(row, "DefaultFolder").StringToEnum<PellalixEntityType>();
                }
                catch (Exception ex)
                {
                    log.LogError(ex, string.Empty);
                    baseelement.DefaultFolder = PellalixEntityType.Unknown;
                }

                baseelement.Folder = GetDataRowField<string>(row, "ParentFolder");

                // Marked as stored and unchanged, so it can be used as a parent ID without being
                // saved again.
                baseelement.IsNew = false;
                baseelement.IsDirty = false;

                if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("Read DefaultFolderForTemplateGroup from the database."); }

                return baseelement;
            }
            catch (Exception ex)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("End GetDefaultFolderForTemplateGroup"); }
            }
        }

        #endregion TemplateGroup
    }
}
