/*
 * Builds, without running them, the SQL UPDATE statements that save folders, images, HTML
 * templates, tile templates and report containers. Each method collects SET entries in a keys
 * builder and the row condition in a where builder, then joins them into "UPDATE table SET ...
 * WHERE ...;". The full-object methods read most values from the entity, let optional arguments
 * override folder and system flags, and can add a timestamp condition. The ByColumns variants set
 * only a few named columns. Every method except UpdateFolder appends _raiseError after the UPDATE,
 * and UpdateReportContainer also deletes and re-inserts the container's child rows through
 * InsertReportContainerContent and InsertReportContainerFilter.
 */
using System;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Xml.Serialization;
using System.Drawing;
using System.Drawing.Imaging;
using Microsoft.Extensions.Logging;

namespace LannoRio.Pellalix.Engine.Providers.Database
{
    public static partial class SQLStatements
    {
        #region Fodler Commands
        /// <summary>
        /// Returns the required SQL code to update a Folder in the XPellalix dbase.
        /// This method checks on the field validity and protects against SQL injection
        /// </summary>
        public static string UpdateFolder(global::Pellalix.Common.PellalixFolder folder, string oldTimeStamp, string updatedDate, string parentFolderId = null, bool? isSystemElement = null, bool? systemElementNoOverride = null)
        {
            // The IsEnabled guard skips the LogDebug call when Debug logging is off. The matching
            // "End" message sits in the finally block, so it is written whether the method returns
            // or throws.
            if (log.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Debug))
            {
                log.LogDebug("Start UpdateFolder");
            }
            try
            {
                // The keys builder collects the SET entries and the where builder collects the row
                // filter. Query joins them at the end. Every piece is added with AppendLine, so
                // the returned statement spans several lines.
                StringBuilder query = new StringBuilder();
                StringBuilder keys = new StringBuilder();
                StringBuilder where = new StringBuilder();

                //Generate Keys to update
                keys.AppendLine(string.Format("FolderCaption = '{0}',", RemoveHarmfulSQLCharacters(folder.Caption)));
                // Text values pass through RemoveHarmfulSQLCharacters before being placed between
                // single quotes. Column names differ from property names here: Caption goes to
                // FolderCaption and Name goes to InternalName.
                keys.AppendLine(string.Format("FolderDescription = '{0}',", RemoveHarmfulSQLCharacters(folder.Description)));
                keys.AppendLine(string.Format("InternalName = '{0}',", RemoveHarmfulSQLCharacters(folder.Name)));
                // A given isSystemElement argument overrides the folder's own flag. The value is
                // written in its .NET text form inside quotes, so true becomes 'True'.
                if (isSystemElement.HasValue)
                {
                    keys.AppendLine(string.Format("IsSystemElement = '{0}',", isSystemElement));
                }
                else
                {
                    keys.AppendLine(string.Format("IsSystemElement = '{0}',", folder.IsSystemElement));
                }
                // When neither the argument nor folder.SystemElementNoOverride has a value, no
                // SystemElementNoOverride entry is added at all, and the UPDATE leaves that column
                // as it already is in the row.
                if (systemElementNoOverride.HasValue)
                {
                    keys.AppendLine(string.Format("SystemElementNoOverride = '{0}',", systemElementNoOverride));
                }
                else if (folder.SystemElementNoOverride != null)
                {
                    keys.AppendLine(string.Format("SystemElementNoOverride = '{0}',", folder.SystemElementNoOverride));
                }
                // Hidden is written unquoted, as the number that BoolToInt returns for the flag.
                keys.AppendLine(string.Format("Hidden = {0},", global::Pellalix.Common.Utilities.Utilities.BoolToInt(folder.Hidden)));
                // Parent precedence is a non-blank parentFolderId argument first, then
                // folder.Folder, else NULL. The argument is tested with IsNullOrWhiteSpace but the
                // property with IsNullOrEmpty, so an argument of "  " falls back to folder.Folder,
                // while a property of "  " is still written as the parent.
                if (!string.IsNullOrWhiteSpace(parentFolderId))
                {
                    keys.AppendLine(string.Format("ParentFolder = '{0}',", RemoveHarmfulSQLCharacters(parentFolderId)));
                }
                else if (!string.IsNullOrEmpty(folder.Folder))
                {
                    keys.AppendLine(string.Format("ParentFolder = '{0}',", RemoveHarmfulSQLCharacters(folder.Folder)));
                }
                else
                {
                    keys.AppendLine(string.Format("ParentFolder = NULL,"));
                }
                // Enum.GetName stores the name of the PellalixEntityType member held in
                // DefaultFolder rather than its numeric value.
                keys.AppendLine(string.Format("DefaultFolder = '{0}',", RemoveHarmfulSQLCharacters(Enum.GetName(typeof(global::Pellalix.Common.PellalixEntityType), folder.DefaultFolder))));

                // Null and zero sort orders are both stored as NULL. For example, SortOrder 3
                // gives "FolderSortOrder = 3" and SortOrder 0 gives "FolderSortOrder = NULL".
                // Neither branch ends in a comma because this can be the last SET entry.
                if (folder.SortOrder == null || folder.SortOrder == 0)
                {
                    keys.AppendLine(string.Format("FolderSortOrder = NULL"));
                }
                else
                {
                    keys.AppendLine(string.Format("FolderSortOrder = {0}", folder.SortOrder.ToString()));
                }
              

                // The optional UpdatedDate entry carries its own leading comma, since the
                // FolderSortOrder entry before it ends without one. The date is written here as a
                // plain quoted string, with no Convert style.
                if (!string.IsNullOrEmpty(updatedDate))
                {
                    keys.AppendLine(string.Format(", UpdatedDate = '{0}'", RemoveHarmfulSQLCharacters(updatedDate)));
                }

                // Add unique ID during WHERE Clause
                where.AppendLine(string.Format("FolderID = '{0}'", RemoveHarmfulSQLCharacters(folder.ID)));

                //Build Query
                query.AppendLine(string.Format("UPDATE Folders"));
                // TrimEnd(',') runs on text that ends in a line break, so it removes nothing. The
                // SET list is kept valid by never giving the last appended entry a trailing comma,
                // and every method below follows the same rule.
                query.AppendLine(string.Format("SET {0}", keys.ToString().TrimEnd(',')));
                // Only FolderID is matched, and no timestamp condition is added. The statement
                // ends after this WHERE clause.
                query.AppendLine(string.Format("WHERE {0};", where.ToString().TrimEnd(',')));

                return query.ToString();
            }
            catch (Exception)
            {
                // A bare throw rethrows the exception with its original stack trace, so callers
                // see the failure unchanged.
                throw;
            }
            finally
            {
                if (log.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Debug))
                {
                    log.LogDebug("End UpdateFolder");
                }
            }
        }

        /// <summary>
        /// Sets only caption, internal name, update date and description for one folder ID. Parent,
        /// flags and sort order keep their stored values, and no timestamp condition is applied.
        /// </summary>
        public static string UpdateFolderByColumns(string folderId, string folderCaption, string folderDescription, string internalName, string updatedDate)
        {
            // Same guarded start and end logging as in UpdateFolder, with this method's name.
            if (log.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Debug))
            {
                log.LogDebug("Start UpdateFolderByColumns");
            }
            try
            {
                StringBuilder query = new StringBuilder();
                StringBuilder keys = new StringBuilder();
                StringBuilder where = new StringBuilder();

                //Generate Keys to update
                keys.AppendLine(string.Format("FolderCaption = '{0}',", RemoveHarmfulSQLCharacters(folderCaption)));
                keys.AppendLine(string.Format("InternalName = '{0}',", RemoveHarmfulSQLCharacters(internalName)));
                // Convert style 121 reads the text as the ODBC canonical layout yyyy-mm-dd
                // hh:mi:ss.mmm, so updatedDate is expected in that form when the SQL runs.
                keys.AppendLine(string.Format("UpdatedDate = Convert(DateTime,'{0}',121),", RemoveHarmfulSQLCharacters(updatedDate)));  
                // A null or empty description is stored as NULL rather than as an empty quoted
                // string. This final SET entry carries no comma in either branch.
                if (!string.IsNullOrEmpty(folderDescription))
                {
                    keys.AppendLine(string.Format("FolderDescription = '{0}'", RemoveHarmfulSQLCharacters(folderDescription)));
                }
                else
                {
                    keys.AppendLine(string.Format("FolderDescription = NULL"));
                }

                // Add unique ID during WHERE Clause
                where.AppendLine(string.Format("FolderID = '{0}'", RemoveHarmfulSQLCharacters(folderId)));

                //Build Query
                query.AppendLine(string.Format("UPDATE Folders"));
                query.AppendLine(string.Format("SET {0}", keys.ToString().TrimEnd(',')));
                query.AppendLine(string.Format("WHERE {0};", where.ToString().TrimEnd(',')));
                // _raiseError is appended directly after the UPDATE, so it is part of the same
                // batch text the caller executes.
                query.AppendLine(_raiseError);


                return query.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Debug))
                {
                    log.LogDebug("End UpdateFolderByColumns");
                }
            }
        }
        #endregion

        #region Image Commands
        /// <summary>
        /// Returns the required SQL code to update a Image in the XPellalix dbase.
        /// This method checks on the field validity and protects against SQL injection
        /// </summary>
        public static string UpdateImage(ReportDefinition.Image.Image image, string oldTimeStamp, bool ignoreTimeStamp, string folderId = null, bool? isSystemElement = null, bool? systemElementNoOverride = null)
        {
            // Start and end are logged at Debug level around the whole build, as in the other
            // methods.
            if (log.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Debug))
            {
                log.LogDebug("Start UpdateImage");
            }
            try
            {
                StringBuilder query = new StringBuilder();
                StringBuilder keys = new StringBuilder();
                StringBuilder where = new StringBuilder();

                //Generate SQL to use to populate image into dbase
                string sql_img = string.Empty;
                // When Img is null, sql_img stays empty and the CAST below receives an empty
                // literal. Otherwise the text from ByteArrayToString gets a 0x prefix.
                if (image.Img != null)
                    sql_img = "0x" + global::Pellalix.Common.Utilities.Utilities.ByteArrayToString(image.Img);

                //Generate Keys to update
                keys.AppendLine(string.Format("ImageName = '{0}',", RemoveHarmfulSQLCharacters(image.Caption)));
                keys.AppendLine(string.Format("InternalName = '{0}',", RemoveHarmfulSQLCharacters(image.Name)));
                keys.AppendLine(string.Format("ImageDescription = '{0}',", RemoveHarmfulSQLCharacters(image.Description)));
                // The prefixed image text is wrapped in a quoted literal and cast to
                // VARBINARY(MAX) inside the SET list.
                keys.AppendLine(string.Format("Image = CAST('{0}' AS VARBINARY(MAX)),", sql_img));
                if (isSystemElement.HasValue)
                {
                    // Same override rule as for folders: a given argument replaces the image's own
                    // IsSystemElement value.
                    keys.AppendLine(string.Format("IsSystemElement = '{0}',", isSystemElement));
                }
                else
                {
                    keys.AppendLine(string.Format("IsSystemElement = '{0}',", image.IsSystemElement));
                }
                // If neither the argument nor the image property has a value, the
                // SystemElementNoOverride column is left out of the UPDATE.
                if (systemElementNoOverride.HasValue)
                {
                    keys.AppendLine(string.Format("SystemElementNoOverride = '{0}',", systemElementNoOverride));
                }
                else if (image.SystemElementNoOverride != null)
                {
                    keys.AppendLine(string.Format("SystemElementNoOverride = '{0}',", image.SystemElementNoOverride));
                }
                keys.AppendLine(string.Format("Hidden = {0},", global::Pellalix.Common.Utilities.Utilities.BoolToInt(image.Hidden)));
                // UpdatedBy comes from the image's LastSavedBy. UpdateTileTemplate and
                // UpdateReportContainer take a userName argument for this column instead.
                keys.AppendLine(string.Format("UpdatedBy = '{0}',", RemoveHarmfulSQLCharacters(image.LastSavedBy)));
                // IncludeInApp is stored unquoted as the BoolToInt number, the same way as Hidden.
                keys.AppendLine(string.Format("IncludeInApp = {0},", global::Pellalix.Common.Utilities.Utilities.BoolToInt(image.IncludeInApp)));
                // A null or empty LastSaved writes NULL into UpdatedDate. Any other text is
                // converted with style 121.
                if (string.IsNullOrEmpty(image.LastSaved))
                {
                    keys.AppendLine("UpdatedDate = NULL, ");
                }
                else
                {
                    keys.AppendLine(string.Format("UpdatedDate = Convert(DateTime,'{0}',121),", RemoveHarmfulSQLCharacters(image.LastSaved)));
                }
                // Folder precedence matches the parent rule in UpdateFolder: a non-whitespace
                // folderId argument first, then a non-empty image.Folder, then NULL.
                if (!string.IsNullOrWhiteSpace(folderId))
                {
                    keys.AppendLine(string.Format("FolderID = '{0}', ", RemoveHarmfulSQLCharacters(folderId)));
                }
                else if (!string.IsNullOrEmpty(image.Folder))
                {
                    keys.AppendLine(string.Format("FolderID = '{0}', ", RemoveHarmfulSQLCharacters(image.Folder)));
                }
                else
                {
                    keys.AppendLine(string.Format("FolderID = NULL, "));
                }
                // MimeType is the last SET entry and the only one appended without a trailing
                // comma.
                keys.AppendLine(string.Format("MimeType = '{0}'", RemoveHarmfulSQLCharacters(image.MimeType)));


                // Add unique ID during WHERE Clause
                where.AppendLine(string.Format("ImageID = '{0}'", RemoveHarmfulSQLCharacters(image.ID)));

                //Check to see if the update needs to check on timestamps
                if (ignoreTimeStamp == false)
                {
                    // Unless ignoreTimeStamp is true, the row must still carry the UpdatedDate the
                    // caller read. With oldTimeStamp set, the stored date converted with style 121
                    // must equal it. With oldTimeStamp empty, the stored UpdatedDate must be NULL.
                    // If another save changed the date in between, the WHERE matches no row and
                    // nothing is updated.
                    if (!string.IsNullOrEmpty(oldTimeStamp))
                    {
                        where.AppendLine(string.Format("AND Convert(DateTime,UpdatedDate,121) = '{0}'", RemoveHarmfulSQLCharacters(oldTimeStamp)));
                    }
                    else
                    {
                        where.AppendLine(string.Format("AND UpdatedDate is null"));
                    }
                }

                //Build Query
                query.AppendLine(string.Format("UPDATE Images"));
                query.AppendLine(string.Format("SET {0}", keys.ToString().TrimEnd(',')));
                query.AppendLine(string.Format("WHERE {0};", (where.ToString().TrimEnd(','))));
                query.AppendLine(_raiseError);

                return query.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Debug))
                {
                    log.LogDebug("End UpdateImage");
                }
            }
        }

        /// <summary>
        /// Sets name, internal name, update date, description and UpdatedBy for one image ID. Image
        /// bytes, folder, mime type and flags are untouched, and no timestamp condition is applied.
        /// </summary>
        public static string UpdateImageByColumns(string imageId, string imageName, string imageDescription, string internalName, string updatedDate, string userName)
        {
            if (log.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Debug))
            {
                log.LogDebug("Start UpdateImageByColumns");
            }
            try
            {
                StringBuilder query = new StringBuilder();
                StringBuilder keys = new StringBuilder();
                StringBuilder where = new StringBuilder();

                //Generate Keys to update
                keys.AppendLine(string.Format("ImageName = '{0}',", RemoveHarmfulSQLCharacters(imageName)));
                keys.AppendLine(string.Format("InternalName = '{0}',", RemoveHarmfulSQLCharacters(internalName)));
                keys.AppendLine(string.Format("UpdatedDate = Convert(DateTime,'{0}',121),", RemoveHarmfulSQLCharacters(updatedDate))); 
                // An empty or null description becomes NULL, as in UpdateFolderByColumns.
                if (!string.IsNullOrEmpty(imageDescription))
                {
                    keys.AppendLine(string.Format("ImageDescription = '{0}',", RemoveHarmfulSQLCharacters(imageDescription)));
                }
                else
                {
                    keys.AppendLine(string.Format("ImageDescription = NULL,"));
                }
                
                // UpdatedBy is the last SET entry, so it ends with a space instead of a comma.
                keys.AppendLine(string.Format("UpdatedBy = '{0}' ", RemoveHarmfulSQLCharacters(userName)));
                
                // Add unique ID during WHERE Clause
                where.AppendLine(string.Format("ImageID = '{0}'", RemoveHarmfulSQLCharacters(imageId)));

                //Build Query
                query.AppendLine(string.Format("UPDATE Images"));
                query.AppendLine(string.Format("SET {0}", keys.ToString().TrimEnd(',')));
                // The WHERE clause matches ImageID alone, so the row is updated whatever
                // UpdatedDate it currently holds.
                query.AppendLine(string.Format("WHERE {0};", (where.ToString().TrimEnd(','))));
                query.AppendLine(_raiseError);

                return query.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Debug))
                {
                    log.LogDebug("End UpdateImageByColumns");
                }
            }
        }
        #endregion


        #region HtmlTemplate Commands
        /// <summary>
        /// Returns the required SQL code to update a HtmlTemplate in the XPellalix dbase.
        /// This method checks on the field validity and protects against SQL injection
        /// </summary>
        public static string UpdateHtmlTemplate(LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities.HtmlTemplate htmlTemplate, string oldTimeStamp, bool ignoreTimeStamp, bool? isSystemElement = null, bool? systemElementNoOverride = null)
        {
            if (log.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Debug))
            {
                log.LogDebug("Start UpdateHtmlTemplate");
            }
            try
            {

                StringBuilder query = new StringBuilder();
                StringBuilder keys = new StringBuilder();
                StringBuilder where = new StringBuilder();


                // The result of UpdateTemplate() is stored back on the passed htmlTemplate before
                // anything is written. The caller's object is therefore changed, and its
                // RawHtmlTemplate then holds the same text that goes into the HtmlTemplate column.
                htmlTemplate.RawHtmlTemplate = htmlTemplate.UpdateTemplate();

                // The markup passes through RemoveHarmfulSQLCharacters once here, and the
                // HtmlTemplate SET entry uses this value directly.
                string htmlTemplateDefinition = RemoveHarmfulSQLCharacters(htmlTemplate.RawHtmlTemplate);

                //Generate Keys to update
                keys.AppendLine(string.Format("HtmlTemplateName = '{0}',", RemoveHarmfulSQLCharacters(htmlTemplate.Caption)));
                keys.AppendLine(string.Format("HtmlTemplateDescription = '{0}',", RemoveHarmfulSQLCharacters(htmlTemplate.Description)));
                keys.AppendLine(string.Format("HtmlTemplate = '{0}',", htmlTemplateDefinition));
                // HtmlTemplateType is stored unquoted as the enum's integer value.
                keys.AppendLine(string.Format("HtmlTemplateType = {0},", (int)htmlTemplate.HtmlTemplateType));
                // In this table the audit column is LastUpdatedBy, filled from the template's
                // LastSavedBy.
                keys.AppendLine(string.Format("LastUpdatedBy = '{0}',", RemoveHarmfulSQLCharacters(htmlTemplate.LastSavedBy)));
                if (isSystemElement.HasValue)
                {
                    // A given isSystemElement overrides the template's flag. Otherwise the
                    // template's own value is written, in quoted text form.
                    keys.AppendLine(string.Format("IsSystemElement = '{0}',", isSystemElement));
                }
                else
                {
                    keys.AppendLine(string.Format("IsSystemElement = '{0}',", htmlTemplate.IsSystemElement));
                }
                if(systemElementNoOverride.HasValue)
                {
                    keys.AppendLine(string.Format("SystemElementNoOverride = '{0}',", systemElementNoOverride));
                }
                else if (htmlTemplate.SystemElementNoOverride != null)
                {
                    keys.AppendLine(string.Format("SystemElementNoOverride = '{0}',", htmlTemplate.SystemElementNoOverride));
                }
                keys.AppendLine(string.Format("Hidden = {0},", global::Pellalix.Common.Utilities.Utilities.BoolToInt(htmlTemplate.Hidden)));
                //Generate SQL to use to populate image into dbase
                if (htmlTemplate.PreviewImg != null)
                {
                    // A null PreviewImg writes NULL into PreviewImage. Only a non-null array goes
                    // through ByteArrayToString and the 0x prefix.
                    string sql_previewImg = string.Empty;
                    sql_previewImg = "0x" + global::Pellalix.Common.Utilities.Utilities.ByteArrayToString(htmlTemplate.PreviewImg);
                    keys.AppendLine(string.Format("PreviewImage = CAST('{0}' AS VARBINARY(MAX)),", sql_previewImg));
                }
                else
                {
                    keys.AppendLine(string.Format("PreviewImage = NULL,"));
                }
                // UpdatedDate is the last SET entry for this table, so neither branch appends a
                // comma.
                if (string.IsNullOrEmpty(htmlTemplate.LastSaved))
                {
                    keys.AppendLine("UpdatedDate = NULL");
                }
                else
                {
                    keys.AppendLine(string.Format("UpdatedDate = Convert(DateTime,'{0}',121)", RemoveHarmfulSQLCharacters(htmlTemplate.LastSaved)));
                }


                // Add unique ID during WHERE Clause
                where.AppendLine(string.Format("HtmlTemplateId = '{0}'", RemoveHarmfulSQLCharacters(htmlTemplate.ID)));

                //Check to see if the update needs to check on timestamps
                if (ignoreTimeStamp == false)
                {
                    // This is the same timestamp condition as in UpdateImage, applied to
                    // HtmlTemplates.UpdatedDate and skipped when ignoreTimeStamp is true.
                    if (!string.IsNullOrEmpty(oldTimeStamp))
                    {
                        where.AppendLine(string.Format("AND Convert(DateTime,UpdatedDate,121) = '{0}'", RemoveHarmfulSQLCharacters(oldTimeStamp)));
                    }
                    else
                    {
                        where.AppendLine(string.Format("AND UpdatedDate is null"));
                    }
                }


                //Build Query
                query.AppendLine(string.Format("UPDATE HtmlTemplates"));
                query.AppendLine(string.Format("SET {0}", keys.ToString().TrimEnd(',')));
                query.AppendLine(string.Format("WHERE {0};", (where.ToString().TrimEnd(','))));
                // The _raiseError text follows the UPDATE statement in the returned batch.
                query.AppendLine(_raiseError);


                return query.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Debug))
                {
                    log.LogDebug("End UpdateHtmlTemplate");
                }
            }
        }
        #endregion

        #region TileTemplate Commands
        /// <summary>
        /// Returns the required SQL code to update a TileTemplate in the XPellalix dbase.
        /// This method checks on the field validity and protects against SQL injection
        /// </summary>
        public static string UpdateTileTemplate(ReportDefinition.ReportEntities.TileTemplate tileTemplate, string oldTimeStamp, bool ignoreTimeStamp, string userName, string folderId = null, bool? isSystemElement = null, bool? systemElementNoOverride = null)
        {
            if (log.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Debug))
            {
                log.LogDebug("Start UpdateTileTemplate");
            }
            try
            {
                StringBuilder query = new StringBuilder();
                StringBuilder keys = new StringBuilder();
                StringBuilder where = new StringBuilder();

                // The whole tileTemplate object is serialized with StringFunctions.Serialize, and
                // the result passes through RemoveHarmfulSQLCharacters before it is stored in
                // TileTemplateXml. Caption, name and description also get their own columns.
                string tileTemplateXml = RemoveHarmfulSQLCharacters(global::Pellalix.Common.Utilities.StringFunctions.Serialize(tileTemplate, null));
                //Generate Keys to update
                keys.AppendLine(string.Format("TileTemplateName = '{0}',", RemoveHarmfulSQLCharacters(tileTemplate.Caption)));
                keys.AppendLine(string.Format("InternalName = '{0}',", RemoveHarmfulSQLCharacters(tileTemplate.Name)));
                keys.AppendLine(string.Format("TileTemplateDescription = '{0}',", RemoveHarmfulSQLCharacters(tileTemplate.Description)));
                keys.AppendLine(string.Format("TileTemplateXml = '{0}',", tileTemplateXml));
                // UpdatedBy comes from the userName argument, not from the tile template.
                keys.AppendLine(string.Format("UpdatedBy = '{0}', ", RemoveHarmfulSQLCharacters(userName)));
                if (isSystemElement.HasValue)
                {
                    keys.AppendLine(string.Format("IsSystemElement = '{0}',", isSystemElement));
                }
                else
                {
                    keys.AppendLine(string.Format("IsSystemElement = '{0}',", tileTemplate.IsSystemElement));
                }
                if (systemElementNoOverride.HasValue)
                {
                    keys.AppendLine(string.Format("SystemElementNoOverride = '{0}',", systemElementNoOverride));
                }
                else if (tileTemplate.SystemElementNoOverride != null)
                {
                    keys.AppendLine(string.Format("SystemElementNoOverride = '{0}',", tileTemplate.SystemElementNoOverride));
                }
                keys.AppendLine(string.Format("Hidden = {0},", global::Pellalix.Common.Utilities.Utilities.BoolToInt(tileTemplate.Hidden)));

                // A null or empty LastSaved stores NULL. Both branches end with a comma because
                // the FolderID entry follows.
                if (string.IsNullOrEmpty(tileTemplate.LastSaved))
                {
                    keys.AppendLine("UpdatedDate = NULL, ");
                }
                else
                {
                    keys.AppendLine(string.Format("UpdatedDate = Convert(DateTime,'{0}',121),", RemoveHarmfulSQLCharacters(tileTemplate.LastSaved)));
                }

                // Folder precedence is the folderId argument, then tileTemplate.Folder, then NULL.
                // FolderID is the last SET entry here, so it has no comma.
                if (!string.IsNullOrWhiteSpace(folderId))
                {
                    keys.AppendLine(string.Format("FolderID = '{0}'", RemoveHarmfulSQLCharacters(folderId)));
                }
                else if (!string.IsNullOrEmpty(tileTemplate.Folder))
                {
                    keys.AppendLine(string.Format("FolderID = '{0}'", RemoveHarmfulSQLCharacters(tileTemplate.Folder)));
                }
                else
                {
                    keys.AppendLine(string.Format("FolderID = NULL"));
                }

                // Add unique ID during WHERE Clause
                where.AppendLine(string.Format("TileTemplateId = '{0}'", RemoveHarmfulSQLCharacters(tileTemplate.ID)));

                //Check to see if the update needs to check on timestamps
                if (ignoreTimeStamp == false)
                {
                    // The optimistic timestamp condition is appended only when ignoreTimeStamp is
                    // false. An empty oldTimeStamp requires UpdatedDate to be NULL.
                    if (!string.IsNullOrEmpty(oldTimeStamp))
                    {
                        where.AppendLine(string.Format("AND Convert(DateTime,UpdatedDate,121) = '{0}'", RemoveHarmfulSQLCharacters(oldTimeStamp)));
                    }
                    else
                    {
                        where.AppendLine(string.Format("AND UpdatedDate is null"));
                    }
                }


                //Build Query
                query.AppendLine(string.Format("UPDATE TileTemplates"));
                query.AppendLine(string.Format("SET {0}", keys.ToString().TrimEnd(',')));
                query.AppendLine(string.Format("WHERE {0};", (where.ToString().TrimEnd(','))));
                // _raiseError follows the UPDATE in the same returned text.
                query.AppendLine(_raiseError);

                return query.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Debug))
                {
                    log.LogDebug("End UpdateTileTemplate");
                }
            }
        }
        #endregion


        #region ReportContainer Commands
        /// <summary>
        /// Returns the required SQL code to update a ReportContainer in the XPellalix dbase.
        /// This method checks on the field validity and protects against SQL injection
        /// </summary>
        public static string UpdateReportContainer(LannoRio.Pellalix.Engine.ReportDefinition.Containers.ReportContainer reportContainer, string oldTimeStamp, bool ignoreTimeStamp, string userName, string folderId = null, bool? isSystemElement = null, bool? systemElementNoOverride = null)
        {
            if (log.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Debug))
            {
                log.LogDebug("Start UpdateReportContainer");
            }
            try
            {
                StringBuilder query = new StringBuilder();
                StringBuilder keys = new StringBuilder();
                StringBuilder where = new StringBuilder();

                // The container is serialized to XML here. The text passes through
                // RemoveHarmfulSQLCharacters only when placed in the ReportContainerXML entry.
                string containerXml = global::Pellalix.Common.Utilities.StringFunctions.Serialize(reportContainer, null);


                //Generate Keys to update
                keys.AppendLine(string.Format("ReportContainerName = '{0}',", RemoveHarmfulSQLCharacters(reportContainer.Caption)));
                keys.AppendLine(string.Format("InternalName = '{0}',", RemoveHarmfulSQLCharacters(reportContainer.Name)));
                keys.AppendLine(string.Format("ReportContainerDescription = '{0}',", RemoveHarmfulSQLCharacters(reportContainer.Description)));
                keys.AppendLine(string.Format("ReportContainerXML = '{0}',", RemoveHarmfulSQLCharacters(containerXml)));
                if (isSystemElement.HasValue)
                {
                    keys.AppendLine(string.Format("IsSystemElement = '{0}',", isSystemElement));
                }
                else
                {
                    keys.AppendLine(string.Format("IsSystemElement = '{0}',", reportContainer.IsSystemElement));
                }
                if (systemElementNoOverride.HasValue)
                {
                    keys.AppendLine(string.Format("SystemElementNoOverride = '{0}',", systemElementNoOverride));
                }
                else if (reportContainer.SystemElementNoOverride != null)
                {
                    keys.AppendLine(string.Format("SystemElementNoOverride = '{0}',", reportContainer.SystemElementNoOverride));
                }
                keys.AppendLine(string.Format("Hidden = {0},", global::Pellalix.Common.Utilities.Utilities.BoolToInt(reportContainer.Hidden)));
                // This table has no NULL branch: LastSaved is always passed to Convert with style
                // 121, so it is expected to hold a date in that layout.
                keys.AppendLine(string.Format("UpdatedDate = Convert(DateTime,'{0}',121),", RemoveHarmfulSQLCharacters(reportContainer.LastSaved)));
                // UpdatedBy comes from the userName argument.
                keys.AppendLine(string.Format("UpdatedBy = '{0}', ", RemoveHarmfulSQLCharacters(userName)));
                // Folder precedence is the folderId argument, then reportContainer.Folder, then
                // NULL. FolderID is the last SET entry and carries no comma.
                if (!string.IsNullOrWhiteSpace(folderId))
                {
                    keys.AppendLine(string.Format("FolderID = '{0}'", RemoveHarmfulSQLCharacters(folderId)));
                }
                else if (!string.IsNullOrEmpty(reportContainer.Folder))
                {
                    keys.AppendLine(string.Format("FolderID = '{0}'", RemoveHarmfulSQLCharacters(reportContainer.Folder)));
                }
                else
                {
                    keys.AppendLine(string.Format("FolderID = NULL"));
                }


                // Add unique ID during WHERE Clause
                where.AppendLine(string.Format("ReportContainerID = '{0}'", RemoveHarmfulSQLCharacters(reportContainer.ID)));

                //Check to see if the update needs to check on timestamps
                if (ignoreTimeStamp == false)
                {
                    // The container row is updated only if its UpdatedDate still matches
                    // oldTimeStamp, or is NULL when oldTimeStamp is empty, unless ignoreTimeStamp
                    // is true.
                    if (!string.IsNullOrEmpty(oldTimeStamp))
                    {
                        where.AppendLine(string.Format("AND Convert(DateTime,UpdatedDate,121) = '{0}'", RemoveHarmfulSQLCharacters(oldTimeStamp)));
                    }
                    else
                    {
                        where.AppendLine(string.Format("AND UpdatedDate is null"));
                    }
                }

                //Build Query
                query.AppendLine(string.Format("UPDATE ReportContainers"));
                query.AppendLine(string.Format("SET {0}", keys.ToString().TrimEnd(',')));
                query.AppendLine(string.Format("WHERE {0};", (where.ToString().TrimEnd(','))));
                // After the UPDATE and _raiseError, the batch rebuilds the container's child rows
                // instead of changing them one by one.
                query.AppendLine(_raiseError);
                //Update Report Container Contents
                query.AppendLine(@"DELETE FROM ReportContainerContents WHERE ReportContainerID = '" + RemoveHarmfulSQLCharacters(reportContainer.ID) + @"'");
                // Both child tables are cleared for this container ID before the inserts below.
                // The rows left afterwards then match exactly the current links and filter
                // associations. Without these deletes, the inserts would add rows next to the old
                // ones.
                query.AppendLine(@"DELETE FROM ReportContainerFilterLinks WHERE ReportContainerID = '" + RemoveHarmfulSQLCharacters(reportContainer.ID) + @"'");

                //Update from ReportLinks
                foreach (ReportDefinition.Containers.ReportLink link in reportContainer.AllReportLinks)
                {
                    // InsertReportContainerContent builds one insert per entry of AllReportLinks.
                    // An empty collection leaves the container with no content rows.
                    query.AppendLine(InsertReportContainerContent(reportContainer, link));
                }

                // Associations with IsFromFilterCategory set are skipped, so only the others get a
                // ReportContainerFilterLinks row. For example, three associations of which one
                // comes from a filter category yield two inserts.
                foreach (var item in reportContainer.FilterAssociations.Where(x => x.IsFromFilterCategory == false))
                {
                    query.AppendLine(InsertReportContainerFilter(reportContainer, item));
                }

                // The update, _raiseError, deletes and inserts are returned together as one string
                // for the caller to execute.
                return query.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Debug))
                {
                    log.LogDebug("End UpdateReportContainer");
                }
            }
        }


        /// <summary>
        /// Generates SQL Statement to update the name, XML, description, internal name and audit columns in the ReportContainer table for the specified report container ID
        /// </summary>
        public static string UpdateReportContainerByColumns(string reportContainerId, string reportContainerName, string reportContainerXml, string reportContainerDescription, string internalName, string updatedDate, string userName)
        {
            if (log.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Debug))
            {
                log.LogDebug("Start UpdateReportContainerByColumns");
            }
            try
            {
                StringBuilder query = new StringBuilder();
                StringBuilder keys = new StringBuilder();
                StringBuilder where = new StringBuilder();

                //Generate Keys to update
                keys.AppendLine(string.Format("ReportContainerName = '{0}',", RemoveHarmfulSQLCharacters(reportContainerName)));
                keys.AppendLine(string.Format("InternalName = '{0}',", RemoveHarmfulSQLCharacters(internalName)));
                // The XML argument is stored as given after RemoveHarmfulSQLCharacters. Unlike
                // UpdateReportContainer, this method leaves ReportContainerContents and
                // ReportContainerFilterLinks untouched.
                keys.AppendLine(string.Format("ReportContainerXML = '{0}',", RemoveHarmfulSQLCharacters(reportContainerXml)));
                keys.AppendLine(string.Format("UpdatedDate = Convert(DateTime,'{0}',121),", RemoveHarmfulSQLCharacters(updatedDate)));  
                // An empty or null description is stored as NULL. Both branches end with a comma
                // because UpdatedBy follows.
                if (!string.IsNullOrEmpty(reportContainerDescription))
                {
                    keys.AppendLine(string.Format("ReportContainerDescription = '{0}',", RemoveHarmfulSQLCharacters(reportContainerDescription)));
                }
                else
                {
                    keys.AppendLine(string.Format("ReportContainerDescription = NULL,"));
                }

                // UpdatedBy is the final SET entry, so it ends with a space rather than a comma.
                keys.AppendLine(string.Format("UpdatedBy = '{0}' ", RemoveHarmfulSQLCharacters(userName)));

                // Add unique ID during WHERE Clause
                where.AppendLine(string.Format("ReportContainerID = '{0}'", RemoveHarmfulSQLCharacters(reportContainerId)));

                //Build Query
                query.AppendLine(string.Format("UPDATE ReportContainers"));
                // Only ReportContainerID is matched, so this update applies whatever UpdatedDate
                // the row currently holds.
                query.AppendLine(string.Format("SET {0}", keys.ToString().TrimEnd(',')));
                query.AppendLine(string.Format("WHERE {0};", (where.ToString().TrimEnd(','))));
                query.AppendLine(_raiseError);

                return query.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Debug))
                {
                    // The end message is logged in finally, so it also appears when building the
                    // statement throws.
                    log.LogDebug("End UpdateReportContainerByColumns");
                }
            }
        }
        #endregion
    }
}
