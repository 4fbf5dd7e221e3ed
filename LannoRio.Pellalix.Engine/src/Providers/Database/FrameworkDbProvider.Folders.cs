/*
 * Reads folder-tree entries and reports from the framework database, and writes and deletes
 * folders, by asking SQLStatements for SQL text and running it through sqlQuery on
 * QueryConnection. GetFolders turns each row into a typed element chosen by its EntityType column.
 * It links each folder to a parent that an earlier row of the same result already added. GetFolder
 * reads a single folder row without that linking. SaveFolder picks insert or update from IsNew,
 * and DeleteFolder either deletes one folder or runs a batched script from
 * DeleteFoldersAndContent, whose statement order comes from GetEntityTypesToDelete. On failure the
 * read and save methods store the exception message in SQLErrorMessage and rethrow, whereas
 * DeleteFolder stores it and returns false.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Pellalix.Engine.Providers.Database;
using LannoRio.Pellalix.Engine.Providers.Database;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.ReportDefinition.Containers;
using LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.Image;
using LannoRio.Pellalix.Engine.ReportDefinition.Menu;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.TemplateGroup;
using LannoRio.Pellalix.Engine.Schemas.Database;
using Pellalix.Common;
using Pellalix.Common.Utilities;

namespace LannoRio.Pellalix.Engine.Providers.Database
{
    /// <summary>
    /// Provider for accessing the framework Database backend
    /// </summary>
    public partial class FrameworkDbProvider : BaseSqlProvider, IDbProvider, IPellalixFrameworkProvider
    {
        #region Folders

        /// <summary>
        /// Get all folders from the database
        /// </summary>
        /// <returns>all folders in a list</returns>
        public List<IPellalixBaseElement> GetFolders(string folderId = "", PellalixEntityType entityType = PellalixEntityType.Unknown)
        {
            // Debug messages are wrapped in IsEnabled checks, so the logging calls and any string
            // building for them are skipped when debug logging is off.
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start GetFolders");
            }

            var sql = string.Empty;

            try
            {
                // The connection is checked before any SQL is built. The exception thrown here is
                // caught by the outer handler, which records its message in SQLErrorMessage and
                // rethrows it.
                if (QueryConnection == null)
                {
                    throw new Exception(
                        "Cannot execute SQL without a valid query connection. The query connection is null.");
                }

                // folderId and entityType are passed straight to the statement builder. An empty
                // or null statement makes the method return null rather than an empty list, so
                // callers must handle both a null and an empty result.
                sql = SQLStatements.GetFolders(folderId, entityType);

                if (string.IsNullOrEmpty(sql))
                {
                    return null;
                }

                // result also serves as the lookup table for parent folders: a folder row can only
                // be linked to a parent that an earlier row already added to this list.
                var result = new List<IPellalixBaseElement>();


                // A null table yields an empty list, unlike an empty statement above, which yields
                // null.
                var dt = sqlQuery.ExecuteReadSQL(sql, QueryConnection);
                if (dt == null)
                {
                    return result;
                }

                foreach (DataRow r in dt.Rows)
                {
                    // The update date is read outside the per-row try. A failure here bypasses the
                    // per-row log entry and goes straight to the outer handler.
                    var updatedDate = GetDateTimeDataRowField(r, "UpdatedDate");
                    try
                    {
                        // Rows with a null or empty EntityType are skipped. A value that matches
                        // none of the cases below also falls through the switch, so such rows are
                        // left out of the result without any log entry.
                        var entityTypeAsString = GetDataRowField<string>(r, "EntityType");
                        if (string.IsNullOrEmpty(entityTypeAsString))
                        {
                            continue;
                        }
                        string parentFolderID = string.Empty;

                        // Matching is an exact, case-sensitive comparison against the type name
                        // stored in the row.
                        switch (entityTypeAsString)
                        {
                            case "Folder":
                                {
                                    // Folders are filled from their own Folder-prefixed columns
                                    // here instead of through PopulateFolderProperties, including
                                    // Hidden, the system-element flags and DefaultFolder.
                                    var folder = new PellalixFolder();
                                    folder.ID = GetDataRowField<string>(r, "FolderID");
                                    folder.Caption = GetDataRowField<string>(r, "FolderCaption");
                                    folder.Description = GetDataRowField<string>(r, "FolderDescription");
                                    folder.Name = GetDataRowField<string>(r, "FolderName");
                                    folder.SortOrder = GetDataRowField<short?>(r, "FolderSortOrder");
                                    folder.IsSystemElement = GetDataRowField<bool>(r, "IsSystemElement");
                                    folder.SystemElementNoOverride = GetDataRowField<bool?>(r, "SystemElementNoOverride");
                                    folder.Hidden = GetDataRowField<bool>(r, "Hidden");
                                    folder.LastSaved = updatedDate;
                                    try
                                    {
                                        // An unparsable DefaultFolder value must not abort the
                                        // whole load. It is logged and the folder falls back to
                                        // Unknown.
                                        folder.DefaultFolder = global::Pellalix.Common.Utilities.StringFunctions
                                            .StringToEnum<PellalixEntityType>(
                                                GetDataRowField<string>(r, "DefaultFolder"));
                                    }
                                    catch (Exception e)
                                    {
                                        log.LogError(e, string.Empty);
                                        folder.DefaultFolder = PellalixEntityType.Unknown;
                                    }

                                    // The parent is searched case-insensitively among elements
                                    // already in result. Example: a row with ParentFolder "ABC"
                                    // links to an earlier folder with ID "abc". If that parent row
                                    // comes later in the table, or is absent, Folder stays null
                                    // and no ParentFolder is set, so the rows must list parents
                                    // before their children.
                                    parentFolderID = GetDataRowField<string>(r, "ParentFolder");
                                    {
                                        if (string.IsNullOrEmpty(parentFolderID))
                                        {
                                            folder.Folder = null;
                                        }
                                        else
                                        {
                                            // The search runs over every element already in
                                            // result, not only folders, and the first match is
                                            // taken.
                                            var PFolder = result.Where(m => m.ID.ToLower() == parentFolderID.ToLower())
                                                .FirstOrDefault();
                                            if (PFolder != null)
                                            {
                                                folder.Folder = PFolder.ID;
                                                folder.ParentFolder = (PellalixFolder)PFolder;
                                            }
                                            else
                                            {
                                                folder.Folder = null;
                                            }
                                        }
                                    }
                                    // Marking the folder as neither new nor dirty means a later
                                    // SaveFolder call on it takes the update path, not the insert
                                    // path.
                                    folder.IsNew = false;
                                    folder.IsDirty = false;
                                    result.Add(folder);
                                    break;
                                }

                            case "Filter":
                                {
                                    var filter = new Filter();
                                    // PopulateFolderProperties fills the element's common
                                    // properties from the row and is handed result as well. The
                                    // remaining simple cases differ only in the element type they
                                    // create.
                                    PopulateFolderProperties(filter, r, result);
                                    filter.IsDirty = false;
                                    result.Add(filter);
                                    break;
                                }

                            case "Report":
                                {
                                    var report = new Report();
                                    PopulateFolderProperties(report, r, result);
                                    report.IsDirty = false;
                                    result.Add(report);
                                    break;
                                }

                            case "ContextFilter":
                                {
                                    var cfilter = new ContextFilter();
                                    PopulateFolderProperties(cfilter, r, result);
                                    cfilter.IsDirty = false;
                                    result.Add(cfilter);
                                    break;
                                }

                            case "DatabaseQuery":
                                {
                                    var query = new DatabaseQueryDefinition();
                                    PopulateFolderProperties(query, r, result);
                                    query.IsDirty = false;
                                    result.Add(query);
                                    break;
                                }

                            case "TemplateGroup":
                                {
                                    var templg = new TemplateGroup();
                                    PopulateFolderProperties(templg, r, result);
                                    // The full template group, with its image, is fetched only
                                    // when the caller asked for TemplateGroup elements. That costs
                                    // one extra GetTemplateGroup call per template group row. For
                                    // any other entityType only the row data is used.
                                    if (entityType == PellalixEntityType.TemplateGroup)
                                    {
                                        var templateGroupComplete = GetTemplateGroup(templg.ID);
                                        if (templateGroupComplete != null)
                                        {
                                            if (templateGroupComplete.Image != null)
                                            {
                                                //Dadurch wird das Laden sehr langsam - aber da es nur einmal am Anfang pro Sitzung ist - akzeptabel.
                                                if (templateGroupComplete.Image.EmbeddedImageData != null)
                                                {
                                                    // An embedded image wider than 500 pixels is shrunk
                                                    // in place on the fetched group before its image is
                                                    // copied to the list element below.
                                                    RescaleImage(templateGroupComplete);
                                                }
                                            }
                                            // The image, save information and build number are
                                            // copied from the fully loaded group. If
                                            // GetTemplateGroup returns null, the element keeps
                                            // only what PopulateFolderProperties set.
                                            templg.Image = templateGroupComplete.Image;
                                            templg.LastSaved = templateGroupComplete.LastSaved;
                                            templg.LastSavedBy = templateGroupComplete.LastSavedBy;
                                            templg.FrameworkBuildNumber = templateGroupComplete.FrameworkBuildNumber;
                                        }
                                    }
                                    templg.IsDirty = false;
                                    result.Add(templg);
                                    break;
                                }

                            case "Query":
                                {
                                    var query = new QueryDefinition();
                                    PopulateFolderProperties(query, r, result);
                                    query.IsDirty = false;
                                    result.Add(query);
                                    break;
                                }

                            case "Image":
                                {
                                    var image = new Image();
                                    PopulateFolderProperties(image, r, result);
                                    image.IsDirty = false;
                                    result.Add(image);
                                    break;
                                }
                            case "AppInsightsQuery":
                                {
                                    var appInsightQuery = new AppInsightsQueryDefinition();
                                    PopulateFolderProperties(appInsightQuery, r, result);
                                    appInsightQuery.IsDirty = false;
                                    result.Add(appInsightQuery);
                                    break;
                                }
                            case "DaxQuery":
                                {
                                    var daxQuery = new DaxQueryDefinition();
                                    PopulateFolderProperties(daxQuery, r, result);
                                    daxQuery.IsDirty = false;
                                    result.Add(daxQuery);
                                    break;
                                }
                            case "TileTemplate":
                                {
                                    var tileDef = new TileTemplate();
                                    PopulateFolderProperties(tileDef, r, result);
                                    tileDef.IsDirty = false;
                                    result.Add(tileDef);
                                    break;
                                }
                            case "MenuGroup":
                                {
                                    var menuGrp = new MenuGroup();
                                    PopulateFolderProperties(menuGrp, r, result);
                                    menuGrp.IsDirty = false;
                                    result.Add(menuGrp);
                                    break;
                                }
                            case "ReportContainer":
                                {
                                    var reportContainer = new ReportContainer();
                                    PopulateFolderProperties(reportContainer, r, result);
                                    reportContainer.IsDirty = false;
                                    result.Add(reportContainer);
                                    break;
                                }
                        }
                    }
                    catch (Exception e)
                    {
                        // Any failure while building an element is logged and rethrown, and this
                        // aborts the whole load. The outer handler then records the message in
                        // SQLErrorMessage.
                        log.LogError(e, string.Empty);
                        throw;
                    }
                }
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("Read " + result.Count + " folders from the database.");
                }
                return result;
            }
            catch (Exception e)
            {
                // SQLErrorMessage holds the message of the last failure, so callers can still read
                // it after catching the rethrown exception.
                SQLErrorMessage = e.GetExceptionMessage();
                throw;

            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End GetFolders");
                }
            }
        }

        /// <summary>
        /// Shrinks a template group's embedded image to a width of 500 pixels, keeping the aspect
        /// ratio, and replaces the bytes on the group with a GIF encoding of the result. An image
        /// 500 pixels wide or narrower is left untouched, and so is its original format.
        /// </summary>
        private void RescaleImage(TemplateGroup templateGroupComplete)
        {
            int maxWidth = 500;
            System.Drawing.Image originalImage;
            // The bytes are decoded with System.Drawing. Data that is not a recognisable image
            // makes FromStream throw, and that exception propagates out through GetFolders.
            originalImage = System.Drawing.Image.FromStream(new MemoryStream(templateGroupComplete.Image.EmbeddedImageData));
            if (originalImage.Width > maxWidth)
            {
                //Downscale
                double templateImageFactor = ((double)originalImage.Width) / ((double)originalImage.Height);
                // Example: a 1000 by 400 image gives a factor of 2.5, so the new size is 500 by
                // 200. The int cast truncates the height, so a 1000 by 333 image becomes 500 by
                // 166.
                int newWidth = maxWidth;
                int newHeight = (int)(newWidth / templateImageFactor);
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug($"Rescaling TemplateGroup image to width {newWidth} and height {newHeight}.");
                }
                // The scaled image is always encoded as GIF, whatever format the original bytes
                // used.
                System.Drawing.Image scaledImage = originalImage.GetThumbnailImage(newWidth, newHeight, null, IntPtr.Zero);
                MemoryStream memoryStream = new MemoryStream();
                scaledImage.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Gif);
                // The new bytes overwrite EmbeddedImageData on the fetched group, and GetFolders
                // then assigns that image to the list element.
                templateGroupComplete.Image.EmbeddedImageData = memoryStream.ToArray();
            }
        }

        /// <summary>
        /// Get a specific folder from the DB
        /// </summary>
        /// <returns>null if the folder is not found</returns>
        public PellalixFolder GetFolder(string folderId)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start GetFolder");
            }

            var sql = string.Empty;

            try
            {
                if (QueryConnection == null)
                {
                    throw new Exception(
                        "Cannot execute SQL without a valid query connection. The query connection is null.");
                }
                // An empty statement returns null, the same result as when the folder is not
                // found.
                sql = SQLStatements.GetFolder(folderId);
                if (string.IsNullOrEmpty(sql))
                {
                    return null;
                }

                var dt = sqlQuery.ExecuteReadSQL(sql, QueryConnection);
                if (dt == null)
                {
                    return null;
                }

                // Zero rows and more than one row are both treated as not found and return null,
                // so the loop below runs exactly once.
                if (dt.Rows.Count != 1)
                    return null;
                var folder = new PellalixFolder();
                foreach (DataRow r in dt.Rows)
                {
                    try
                    {
                        folder.ID = GetDataRowField<string>(r, "FolderID");
                        folder.Caption = GetDataRowField<string>(r, "FolderCaption");
                        folder.Description = GetDataRowField<string>(r, "FolderDescription");
                        // Name is read from the InternalName column here, whereas GetFolders reads
                        // FolderName for the same property.
                        folder.Name = GetDataRowField<string>(r, "InternalName");
                        folder.SortOrder = GetDataRowField<short?>(r, "FolderSortOrder");
                        // CustomerID is set only by this single-folder load. The folder case in
                        // GetFolders does not read it.
                        folder.CustomerID = GetDataRowField<string>(r, "CustomerID");
                        folder.LastSaved = GetDateTimeDataRowField(r, "UpdatedDate");
                        folder.IsSystemElement = GetDataRowField<bool>(r, "IsSystemElement");
                        folder.SystemElementNoOverride = GetDataRowField<bool?>(r, "SystemElementNoOverride");
                        // As in GetFolders, an unparsable DefaultFolder value is logged and
                        // replaced with Unknown instead of failing the load.
                        try
                        {
                            folder.DefaultFolder = global::Pellalix.Common.Utilities.StringFunctions
                                .StringToEnum<PellalixEntityType>(GetDataRowField<string>(r, "DefaultFolder"));
                        }
                        catch (Exception e)
                        {
                            log.LogError(e, string.Empty);
                            folder.DefaultFolder = PellalixEntityType.Unknown;
                        }
                        // Only the parent's ID is stored. Unlike GetFolders, no parent object is
                        // looked up, so ParentFolder is not assigned.
                        folder.Folder = GetDataRowField<string>(r, "ParentFolder");
                        folder.IsNew = false;
                        folder.IsDirty = false;

                    }
                    catch (Exception e)
                    {
                        log.LogError(e, string.Empty);
                        throw;
                    }
                }
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("Read folder from the database.");
                }
                return folder;
            }
            catch (Exception e)
            {
                SQLErrorMessage = e.GetExceptionMessage();
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End GetFolder");
                }
            }
        }

        /// <summary>
        /// Save folder options - without optional elements
        /// </summary>
        public bool SaveFolder(PellalixFolder folder)
        {
            // Delegates with an empty updatedDate. Only the update path passes updatedDate on to
            // SQLStatements.
            return SaveFolder(folder, string.Empty);
        }

        /// <summary>
        /// Save folder options - without optional elements
        /// </summary>
        public bool SaveFolder(PellalixFolder folder, string updatedDate)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start SaveFolder");
            }

            var sql = string.Empty;

            try
            {
                // Validation runs before any SQL is built. An exception from it skips both
                // statement builders and is recorded in SQLErrorMessage and rethrown.
                ValidateVersionElement(folder);
                // IsNew selects the statement: elements loaded by GetFolders or GetFolder have
                // IsNew false and are therefore updated. The update also receives the provider
                // field _tmpLastSaved alongside updatedDate.
                if (folder.IsNew)
                {
                    sql = SQLStatements.InsertFolder(folder);
                }
                else
                {
                    sql = SQLStatements.UpdateFolder(folder, _tmpLastSaved, updatedDate);
                }

                // An empty statement returns false without calling SaveVersionElement.
                if (string.IsNullOrEmpty(sql))
                {
                    return false;
                }

                // SaveVersionElement receives both the folder and the statement, and its result is
                // returned unchanged as the save result.
                return SaveVersionElement(folder, sql);
            }
            catch (Exception e)
            {
                SQLErrorMessage = e.GetExceptionMessage();
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End SaveFolder");
                }
            }
        }

        /// <summary>
        /// Gives the order in which DeleteFoldersAndContent emits delete statements. Menu groups,
        /// report containers and reports come first, then images, filters, tile templates and
        /// queries, and folders and template groups come last. A new list is created on each call.
        /// Element types missing from this list never get a statement.
        /// </summary>
        private List<PellalixEntityType> GetEntityTypesToDelete()
        {
            return new List<PellalixEntityType>
                {
                    PellalixEntityType.MenuGroup,
                    PellalixEntityType.ReportContainer,
                    PellalixEntityType.Report,
                    PellalixEntityType.Image,
                    PellalixEntityType.Filter,
                    PellalixEntityType.ContextFilter,
                    PellalixEntityType.TileTemplate,
                    PellalixEntityType.KPIFilter,
                    PellalixEntityType.DatabaseQuery,
                    PellalixEntityType.Query,
                    PellalixEntityType.DaxQuery,
                    PellalixEntityType.AppInsightsQuery,
                    PellalixEntityType.Folder,
                    PellalixEntityType.TemplateGroup
                };
        }

        /// <summary>
        /// Builds one SQL script by walking the types in GetEntityTypesToDelete order and, within
        /// each type, the given elements in their list order. Each statement is followed by a
        /// semicolon and a line break. Example: for folder A, report R and filter F, the script is
        /// DeleteReport(R), then DeleteFilter(F), then DeleteFolder(A, false), because Report and
        /// Filter come before Folder. An empty list returns an empty string.
        /// </summary>
        private string DeleteFoldersAndContent(List<IPellalixBaseElement> elementsToDelete)
        {
            string result = string.Empty;

            foreach (var entityType in GetEntityTypesToDelete())
            {
                // ToList takes a snapshot of the matching elements, and elementsToDelete itself is
                // not modified.
                foreach (var element in elementsToDelete.Where(k => k.EntityType == entityType).ToList())
                {
                    switch (entityType)
                    {
                        // Query, DaxQuery, AppInsightsQuery and DatabaseQuery all use the same
                        // DeleteQuery statement, keyed by ID.
                        case PellalixEntityType.Query:
                            {
                                result += SQLStatements.DeleteQuery(element.ID) + ";" + Environment.NewLine;
                                break;
                            }
                        case PellalixEntityType.DaxQuery:
                            {
                                result += SQLStatements.DeleteQuery(element.ID) + ";" + Environment.NewLine;
                                break;
                            }
                        case PellalixEntityType.AppInsightsQuery:
                            {
                                result += SQLStatements.DeleteQuery(element.ID) + ";" + Environment.NewLine;
                                break;
                            }
                        // Filter and KPIFilter share the DeleteFilter statement, keyed by ID.
                        case PellalixEntityType.Filter:
                            {
                                result += SQLStatements.DeleteFilter(element.ID) + ";" + Environment.NewLine;
                                break;
                            }
                        case PellalixEntityType.Folder:
                            {
                                // Folders in a batch are deleted with false as the second
                                // argument, whereas the single-folder path in DeleteFolder passes
                                // true.
                                result += SQLStatements.DeleteFolder(element as PellalixFolder, false) + ";" + Environment.NewLine;
                                break;
                            }
                        case PellalixEntityType.KPIFilter:
                            {
                                result += SQLStatements.DeleteFilter(element.ID) + ";" + Environment.NewLine;
                                break;
                            }
                        case PellalixEntityType.Image:
                            {
                                // Each as cast yields null when an element's runtime type does not
                                // match its EntityType, and that null is passed on to the
                                // statement builder.
                                result += SQLStatements.DeleteImage(element as Image) + ";" + Environment.NewLine;
                                break;
                            }
                        case PellalixEntityType.MenuGroup:
                            {
                                result += SQLStatements.DeleteMenuGroup(element as MenuGroup) + ";" + Environment.NewLine;
                                break;
                            }
                        case PellalixEntityType.DashboardGauge:
                            {
                                break;
                            }

                        case PellalixEntityType.DatabaseQuery:
                            {
                                result += SQLStatements.DeleteQuery(element.ID) + ";" + Environment.NewLine;
                                break;
                            }
                        case PellalixEntityType.Report:
                            {
                                result += SQLStatements.DeleteReport(element as Report) + ";" + Environment.NewLine;
                                break;
                            }
                        case PellalixEntityType.ReportContainer:
                            {
                                result += SQLStatements.DeleteReportContainer(element as ReportContainer) + ";" + Environment.NewLine;
                                break;
                            }
                        case PellalixEntityType.DocumentPart:
                            {
                                break;
                            }
                        // Context filters appear in the order list but add nothing to the script.
                        case PellalixEntityType.ContextFilter:
                            {
                                break;
                            }
                        case PellalixEntityType.TemplateGroup:
                            {
                                result += SQLStatements.DeleteTemplateGroup(element as TemplateGroup) + ";" + Environment.NewLine;
                                break;
                            }
                        case PellalixEntityType.TileTemplate:
                            {
                                result += SQLStatements.DeleteTileTemplate(element as TileTemplate) + ";" + Environment.NewLine;
                                break;
                            }
                    }
                }
            }
            return (result);
        }

        /// <summary>
        /// Delete the folder, or the given elements together with their folders
        /// </summary>
        public bool DeleteFolder(PellalixFolder folder, List<IPellalixBaseElement> elementsToDelete)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start DeleteFolder");
            }

            var sql = string.Empty;

            try
            {
                // A non-null elementsToDelete takes precedence, and folder is then ignored. An
                // empty list builds an empty script, so the method returns false.
                if (elementsToDelete != null)
                {
                    sql = DeleteFoldersAndContent(elementsToDelete);
                }
                else
                {
                    // Without a list, only the given folder's own delete statement is built, with
                    // true as the second argument.
                    sql = SQLStatements.DeleteFolder(folder, true);
                }

                if (string.IsNullOrEmpty(sql))
                {
                    return false;
                }

                // The whole script goes to a single write call on QueryConnection, so a batch from
                // DeleteFoldersAndContent is sent as one SQL text.
                sqlQuery.ExecuteWriteSQL(sql, QueryConnection, true);

                return true;
            }
            catch (Exception e)
            {
                // Unlike the read and save methods, a failure here is not rethrown. The message is
                // recorded in SQLErrorMessage and false is returned, so callers must read that
                // property to learn the cause.
                SQLErrorMessage = e.GetExceptionMessage();
                return false;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End DeleteFolder");
                }
            }
        }


        /// <summary>
        /// Appends a folder's contents to folders depth-first. For each nested PellalixFolder it
        /// recurses first, then it adds the folder's Children, then the folder itself, so deeper
        /// entries come before the folders that contain them. The list is only appended to and
        /// never cleared, so the caller supplies and seeds it. Example: if A's Folders holds B with
        /// child x, and A's Children holds y, the result is x, B, y, A.
        /// </summary>
        public void GetSubFolders(IPellalixBaseElement folder, ref List<IPellalixBaseElement> folders)
        {
            if (folder is PellalixFolder)
            {
                var f = folder as PellalixFolder;
                foreach (var fo in f.Folders)
                {
                    // Entries in Folders that are not PellalixFolder are skipped, not added.
                    if (fo is PellalixFolder)
                    {
                        GetSubFolders(fo, ref folders);
                    }
                }

                foreach (var item in f.Children)
                {
                    folders.Add(item);
                }
            }
            {
                folders.Add(folder);
            }
        }

        #endregion

        #region Reports

        /// <summary>
        /// Get all reports from the database
        /// </summary>
        /// <returns>all reports as a list</returns>
        public List<Report> GetReports()
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start GetReports");
            }

            var sql = string.Empty;

            try
            {
                // An empty statement gives null and a null table gives an empty list, matching
                // GetFolders.
                sql = SQLStatements.GetReports();

                if (string.IsNullOrEmpty(sql))
                {
                    return null;
                }

                var result = new List<Report>();

                var dt = sqlQuery.ExecuteReadSQL(sql, QueryConnection);
                if (dt == null)
                {
                    return result;
                }

                foreach (DataRow r in dt.Rows)
                {
                    try
                    {
                        #region Loading a Report for Framework
                        // Each row carries the whole report as XML. The ID and name are used only
                        // in the error message when deserialization fails.
                        string reportXml = GetDataRowField<string>(r, "ReportXML");
                        string reportId = GetDataRowField<string>(r, "ReportID");
                        string reportName = GetDataRowField<string>(r, "ReportName");
                        string folderId = GetDataRowField<string>(r, "FolderID");

                        bool isSystemElement = GetDataRowField<bool>(r, "IsSystemElement");
                        bool? systemElementNoOverride = GetDataRowField<bool?>(r, "SystemElementNoOverride");

                        // In General mode, global variables in the XML are translated before
                        // deserialization. The ref parameter lets TranslateGlobalVariables replace
                        // the string that is used below.
                        if (this.Mode == FrameworkMode.General)
                        {
                            TranslateGlobalVariables(ref reportXml);
                        }

                        try
                        {
                            // A report whose XML fails to deserialize is logged with its ID and
                            // name and left out, and loading continues with the next row. Only
                            // failures outside this inner try abort the whole load.
                            var report =
                                reportXml.Deserialize<Report>();
                            // The folder and system-element flags come from the row columns and
                            // take precedence over any values in the deserialized XML.
                            report.Folder = folderId;
                            report.IsSystemElement = isSystemElement;
                            report.SystemElementNoOverride = systemElementNoOverride;
                            result.Add(report);
                        }
                        catch (Exception e)
                        {
                            log.LogError(e, $"GetReports failed to load report '{reportId}' ({reportName})");                            
                        }
                        #endregion
                    }
                    catch (Exception e)
                    {
                        log.LogError(e, string.Empty);
                        throw;
                    }
                }
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("Read " + result.Count + " reports from the database.");
                }
                return result;
            }
            catch (Exception e)
            {
                SQLErrorMessage = e.GetExceptionMessage();
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End GetReports");
                }
            }
        }
        #endregion
    }
}
