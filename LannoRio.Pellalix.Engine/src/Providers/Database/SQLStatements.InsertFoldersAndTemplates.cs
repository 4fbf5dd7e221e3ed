/*
 * Builds the text of SQL INSERT statements for folders, images, HTML templates, tile templates,
 * menus and menu groups; nothing here runs the SQL, each method returns it as a string. Every
 * method fills one StringBuilder with column names and a second with literal values in the same
 * order, then wraps both in an "INSERT INTO table (columns) VALUES (values)" block. Optional
 * arguments such as a folder id or the system-element flags take precedence over the matching
 * property of the passed object. InsertMenuGroup reuses InsertMenu, appending one menu INSERT
 * after the group's own statement for every menu it holds.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Text;
using LannoRio.Pellalix.Engine.ReportDefinition.Image;
using LannoRio.Pellalix.Engine.ReportDefinition.Menu;
using LannoRio.Pellalix.Engine.ReportDefinition;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.Providers.Database;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging.Abstractions;
using Pellalix.Common;
using Pellalix.Common.Utilities;

namespace LannoRio.Pellalix.Engine.Providers.Database
{
    public static partial class SQLStatements
    {
        /// <summary>
        /// Returns one INSERT into Folders for the given folder. The parent folder, the
        /// IsSystemElement flag and the SystemElementNoOverride flag can be forced by the caller;
        /// when an argument is null the value comes from the folder object instead. The result is
        /// plain text with embedded literals, so the caller must run it as a complete statement.
        /// </summary>
        public static string InsertFolder(PellalixFolder folder,
                                                string? parentFolderId = null,
                                                bool? isSystemElement = null,
                                                bool? systemElementNoOverride = null)
        {
            // IsEnabled is checked before each debug message so that the call to LogDebug is
            // skipped entirely when Debug logging is off.
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start InsertFolder");
            }

            // The catch only rethrows the exception unchanged, so the real effect of this try is
            // the finally block, which logs "End InsertFolder" whether the statement was built or
            // an exception escaped.
            try
            {

                // ReturnValue holds the finished statement, while InsertColumns and InsertValues
                // are built in parallel; the nth column name must line up with the nth value, so
                // any column added or removed here needs the matching change in the values section
                // below.
                StringBuilder ReturnValue = new StringBuilder();
                StringBuilder InsertColumns = new StringBuilder();
                StringBuilder InsertValues = new StringBuilder();

                InsertColumns.Append("FolderID,");
                InsertColumns.Append("FolderCaption,");
                InsertColumns.Append("FolderDescription,");
                InsertColumns.Append("InternalName,");
                InsertColumns.Append("ParentFolder,");
                InsertColumns.Append("FolderSortOrder,");
                InsertColumns.Append("DefaultFolder,");
                // Some column names end in a comma plus a space. Only the last entry matters for
                // TrimEnd(','), which removes commas solely from the very end, so the final column
                // here ("CreatedDate,") must end in a bare comma.
                InsertColumns.Append("IsSystemElement, ");
                // The column is written only when the caller passed a value or the folder carries
                // one, and the values section repeats exactly the same test; if neither is set,
                // the column is left out and the table decides what the row gets.
                if (systemElementNoOverride.HasValue)
                {
                    InsertColumns.Append("SystemElementNoOverride, ");
                }
                else if (folder.SystemElementNoOverride != null)
                {
                    InsertColumns.Append("SystemElementNoOverride, ");
                }
                InsertColumns.Append("Hidden, ");
                InsertColumns.Append("CreatedDate,");

                // Values are appended in the same order as the columns above: ID, Caption,
                // Description, Name, parent folder, sort order, default folder, system flags,
                // Hidden and CreatedDate. Each text value passes through
                // RemoveHarmfulSQLCharacters and is wrapped in single quotes.
                InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(folder.ID)));
                InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(folder.Caption)));
                InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(folder.Description)));
                InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(folder.Name)));
                // The parent folder follows three steps: a non-blank parentFolderId argument wins,
                // otherwise a non-empty folder.Folder is used, otherwise an unquoted NULL is
                // written. The tests differ, so an argument of "  " is ignored while a Folder of "
                // " would still be written.
                if (!string.IsNullOrWhiteSpace(parentFolderId))
                {
                    InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(parentFolderId)));
                }
                else if (!String.IsNullOrEmpty(folder.Folder))
                {
                    InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(folder.Folder)));
                }
                else
                {
                    InsertValues.Append(String.Format("NULL,"));
                }
                // A sort order of null or 0 is both stored as NULL; any other value is written
                // unquoted, so SortOrder 5 becomes "5," in the value list.
                if (folder.SortOrder == null || folder.SortOrder == 0)
                {
                    InsertValues.Append("NULL,");
                }
                else
                {
                    InsertValues.Append($"{folder.SortOrder.ToString()},");
                }
                // Enum.GetName turns DefaultFolder into the name of its PellalixEntityType member,
                // so the column stores the member name, not its number; GetName yields null for a
                // value with no named member.
                InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(Enum.GetName(typeof(PellalixEntityType), folder.DefaultFolder))));
                // A non-null isSystemElement argument replaces folder.IsSystemElement. Either way
                // the bool is written in quotes as its .NET text, True or False.
                if (isSystemElement.HasValue)
                {
                    InsertValues.Append(String.Format("'{0}',", isSystemElement));
                }
                else
                {
                    InsertValues.Append(String.Format("'{0}',", folder.IsSystemElement));
                }
                if (systemElementNoOverride.HasValue)
                {
                    InsertValues.Append(String.Format("'{0}',", systemElementNoOverride.Value));
                }
                else if (folder.SystemElementNoOverride != null)
                {
                    InsertValues.Append(String.Format("'{0}',", folder.SystemElementNoOverride.Value));
                }
                // AppendLine puts a line break after the Hidden value, which only affects the
                // layout of the generated SQL, not its meaning.
                InsertValues.AppendLine(String.Format("'{0}',", folder.Hidden.BoolToInt()));
                // CreatedDate is filled from the folder's LastSaved value in the form produced by
                // CreateDBDateStringValue, not from the database clock.
                InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(folder.LastSaved.CreateDBDateStringValue())));

                ReturnValue.AppendLine(String.Format("INSERT INTO {0}", "Folders"));
                // TrimEnd(',') removes the trailing comma left by the last Append in each list, so
                // "a,b," becomes "a,b" inside the parentheses.
                ReturnValue.AppendLine(String.Format("({0})", InsertColumns.ToString().TrimEnd(',')));
                ReturnValue.AppendLine("VALUES");
                ReturnValue.AppendLine(String.Format("({0})", InsertValues.ToString().TrimEnd(',')));

                return ReturnValue.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End InsertFolder");
                }
            }
        }

        /// <summary>
        /// Returns one INSERT into Images that carries the image bytes, its metadata and its
        /// folder. The optional arguments work as in InsertFolder: a non-null or non-blank argument
        /// replaces the image's own folder and system-element values.
        /// </summary>
        public static string InsertImage(Engine.ReportDefinition.Image.Image image,
                                        string? folderId = null,
                                        bool? isSystemElement = null,
                                        bool? systemElementNoOverride = null)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start InsertImage");
            }

            try
            {
                StringBuilder ReturnValue = new StringBuilder();
                StringBuilder InsertColumns = new StringBuilder();
                StringBuilder InsertValues = new StringBuilder();

                InsertColumns.Append("ImageID, ");
                InsertColumns.Append("ImageName, ");
                InsertColumns.Append("InternalName,");
                InsertColumns.Append("ImageDescription, ");
                InsertColumns.Append("Image, ");
                InsertColumns.Append("IsSystemElement, ");
                if (systemElementNoOverride.HasValue)
                {
                    InsertColumns.Append("SystemElementNoOverride, ");
                }
                else if (image.SystemElementNoOverride != null)
                {
                    InsertColumns.Append("SystemElementNoOverride, ");
                }
                InsertColumns.Append("Hidden, ");
                InsertColumns.Append("CreatedDate, ");
                InsertColumns.Append("UpdatedDate, ");
                InsertColumns.Append("FolderID, ");
                InsertColumns.Append("MimeType, ");
                InsertColumns.Append("UpdatedBy,");
                // IncludeInApp is the last column and is appended without a comma, so TrimEnd has
                // nothing to remove from the column list; its trailing space is harmless inside
                // the parentheses.
                InsertColumns.Append("IncludeInApp ");

                // Hex literal of the image bytes
                string imgString = "0x" + Utilities.ByteArrayToString(image.Img);

                InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(image.ID)));
                InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(image.Caption)));
                InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(image.Name)));
                InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(image.Description)));
                // The hex text built above is placed inside quotes and wrapped in a CAST to
                // VARBINARY(MAX) for the Image column.
                InsertValues.Append(String.Format("CAST('{0}' AS VARBINARY(MAX)),", imgString));
                if (isSystemElement.HasValue)
                {
                    InsertValues.Append(String.Format("'{0}',", isSystemElement));
                }
                else
                {
                    InsertValues.Append(String.Format("'{0}',", image.IsSystemElement));
                }
                if (systemElementNoOverride.HasValue)
                {
                    InsertValues.Append(String.Format("'{0}',", systemElementNoOverride.Value));
                }
                else if (image.SystemElementNoOverride != null)
                {
                    InsertValues.Append(String.Format("'{0}',", image.SystemElementNoOverride.Value));
                }
                InsertValues.AppendLine(String.Format("'{0}',", image.Hidden.BoolToInt()));
                // CreatedDate and UpdatedDate both receive image.LastSaved, so a newly inserted
                // image starts with equal created and updated values.
                InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(image.LastSaved)));
                InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(image.LastSaved)));
                // Folder precedence matches InsertFolder: a non-blank folderId argument, then a
                // non-empty image.Folder, then an unquoted NULL.
                if (!string.IsNullOrWhiteSpace(folderId))
                {
                    InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(folderId)));
                }
                else if (!String.IsNullOrEmpty(image.Folder))
                {
                    InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(image.Folder)));
                }
                else
                {
                    InsertValues.Append(String.Format("NULL,"));
                }
                InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(image.MimeType)));
                InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(image.LastSavedBy)));
                // IncludeInApp is written without quotes, unlike Hidden above; the comma after it
                // is the one removed by TrimEnd when the statement is assembled.
                InsertValues.Append($"{image.IncludeInApp.BoolToInt()},");

                ReturnValue.AppendLine(String.Format("INSERT INTO {0}", "Images"));
                ReturnValue.AppendLine(String.Format("({0})", InsertColumns.ToString().TrimEnd(',')));
                ReturnValue.AppendLine("VALUES");
                ReturnValue.AppendLine(String.Format("({0})", InsertValues.ToString().TrimEnd(',')));

                return ReturnValue.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End InsertImage");
                }
            }
        }

        /// <summary>
        /// Returns one INSERT into HtmlTemplates. Unlike the folder and image methods it takes no
        /// folder argument and writes no folder column, and the caller supplies the user name
        /// recorded as LastUpdatedBy.
        /// </summary>
        public static string InsertHtmlTemplate(HtmlTemplate htmlTemplate,
                                                string userName,
                                                bool? isSystemElement = null,
                                                bool? systemElementNoOverride = null)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start InsertHtmlTemplate");
            }

            try
            {
                StringBuilder ReturnValue = new StringBuilder();
                StringBuilder InsertColumns = new StringBuilder();
                StringBuilder InsertValues = new StringBuilder();

                InsertColumns.Append("HtmlTemplateId, ");
                InsertColumns.Append("HtmlTemplateName, ");
                InsertColumns.Append("HtmlTemplateDescription, ");
                InsertColumns.Append("HtmlTemplate, ");
                InsertColumns.Append("HtmlTemplateType, ");
                InsertColumns.Append("IsSystemElement, ");
                if (systemElementNoOverride.HasValue)
                {
                    InsertColumns.Append("SystemElementNoOverride, ");
                }
                else if (htmlTemplate.SystemElementNoOverride != null)
                {
                    InsertColumns.Append("SystemElementNoOverride, ");
                }
                InsertColumns.Append("Hidden, ");
                InsertColumns.Append("CreatedDate, ");
                InsertColumns.Append("UpdatedDate, ");
                InsertColumns.Append("LastUpdatedBy,");
                InsertColumns.Append("PreviewImage");

                // The raw HTML is passed through RemoveHarmfulSQLCharacters once here, and the
                // result is then quoted as the HtmlTemplate value.
                string html = RemoveHarmfulSQLCharacters(htmlTemplate.RawHtmlTemplate);

                InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(htmlTemplate.ID)));
                InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(htmlTemplate.Caption)));
                InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(htmlTemplate.Description)));
                InsertValues.Append(String.Format("'{0}',", html));
                // The template type is stored as its underlying integer and left unquoted; a type
                // whose numeric value is 2 is written as "2,".
                InsertValues.Append(String.Format("{0},", (int)htmlTemplate.HtmlTemplateType));
                if (isSystemElement.HasValue)
                {
                    InsertValues.Append(String.Format("'{0}',", isSystemElement));
                }
                else
                {
                    InsertValues.Append(String.Format("'{0}',", htmlTemplate.IsSystemElement));
                }
                if (systemElementNoOverride.HasValue)
                {
                    InsertValues.Append(String.Format("'{0}',", systemElementNoOverride.Value));
                }
                else if (htmlTemplate.SystemElementNoOverride != null)
                {
                    InsertValues.Append(String.Format("'{0}',", htmlTemplate.SystemElementNoOverride.Value));
                }
                InsertValues.AppendLine(String.Format("'{0}',", htmlTemplate.Hidden.BoolToInt()));
                // Convert.ToString turns LastSaved into text, and that same text is used for both
                // CreatedDate and UpdatedDate.
                InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(Convert.ToString(htmlTemplate.LastSaved))));
                InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(Convert.ToString(htmlTemplate.LastSaved))));
                // LastUpdatedBy comes from the userName argument, not from the template object.
                InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(userName)));
                // With preview bytes present, the value becomes a quoted hex string cast to
                // VARBINARY(MAX); without them, Null is written, and the trailing comma of either
                // branch is stripped by TrimEnd.
                if(htmlTemplate.PreviewImg != null)
                {
                    string previewImage = string.Empty;
                    previewImage = string.Format("'{0}'", "0x" + Utilities.ByteArrayToString(htmlTemplate.PreviewImg));
                    InsertValues.Append($"CAST({previewImage} AS VARBINARY(MAX)),");
                }
                else
                {
                    InsertValues.Append($"Null,");
                }

                ReturnValue.AppendLine(String.Format("INSERT INTO {0}", "HtmlTemplates"));
                ReturnValue.AppendLine(String.Format("({0})", InsertColumns.ToString().TrimEnd(',')));
                ReturnValue.AppendLine("VALUES");
                ReturnValue.AppendLine(String.Format("({0})", InsertValues.ToString().TrimEnd(',')));

                return ReturnValue.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End InsertHtmlTemplate");
                }
            }
        }

        /// <summary>
        /// Returns one INSERT into TileTemplates. The whole tile template is also stored as XML,
        /// next to separate columns for its ID, caption, name and description. The folder and
        /// system-element arguments override the object's values as in the other methods, and
        /// userName fills UpdatedBy.
        /// </summary>
        public static string InsertTileTemplate(TileTemplate tileTemplate,
                                                string userName,
                                                string? folderId = null,
                                                bool? isSystemElement = null,
                                                bool? systemElementNoOverride = null)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start InsertTileTemplate");
            }

            try
            {
                StringBuilder ReturnValue = new StringBuilder();
                StringBuilder InsertColumns = new StringBuilder();
                StringBuilder InsertValues = new StringBuilder();

                InsertColumns.Append("TileTemplateId, ");
                InsertColumns.Append("TileTemplateName, ");
                InsertColumns.Append("InternalName,");
                InsertColumns.Append("TileTemplateDescription, ");
                InsertColumns.Append("TileTemplateXml, ");
                InsertColumns.Append("FolderID, ");
                InsertColumns.Append("IsSystemElement, ");
                if (systemElementNoOverride.HasValue)
                {
                    InsertColumns.Append("SystemElementNoOverride, ");
                }
                else if (tileTemplate.SystemElementNoOverride != null)
                {
                    InsertColumns.Append("SystemElementNoOverride, ");
                }
                InsertColumns.Append("Hidden, ");
                InsertColumns.Append("CreatedDate, ");
                InsertColumns.Append("UpdatedDate, ");
                InsertColumns.Append("UpdatedBy,");

                // The entire TileTemplate object is serialized with StringFunctions.Serialize, so
                // the XML includes every serialized property, including the ones also written to
                // their own columns.
                string tileTemplateXml = RemoveHarmfulSQLCharacters(StringFunctions.Serialize<TileTemplate>(tileTemplate));

                InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(tileTemplate.ID)));
                InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(tileTemplate.Caption)));
                InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(tileTemplate.Name)));
                InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(tileTemplate.Description)));
                InsertValues.Append(String.Format("'{0}',", tileTemplateXml));
                // FolderID is resolved as elsewhere: a non-blank folderId argument, then a
                // non-empty tileTemplate.Folder, then NULL. Here it sits before the system-element
                // values to match the column order above.
                if (!string.IsNullOrWhiteSpace(folderId))
                {
                    InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(folderId)));
                }
                else if (!String.IsNullOrEmpty(tileTemplate.Folder))
                {
                    InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(tileTemplate.Folder)));
                }
                else
                {
                    InsertValues.Append(String.Format("NULL,"));
                }
                if (isSystemElement.HasValue)
                {
                    InsertValues.Append(String.Format("'{0}',", isSystemElement));
                }
                else
                {
                    InsertValues.Append(String.Format("'{0}',", tileTemplate.IsSystemElement));
                }
                if (systemElementNoOverride.HasValue)
                {
                    InsertValues.Append(String.Format("'{0}',", systemElementNoOverride.Value));
                }
                else if (tileTemplate.SystemElementNoOverride != null)
                {
                    InsertValues.Append(String.Format("'{0}',", tileTemplate.SystemElementNoOverride.Value));
                }
                InsertValues.AppendLine(String.Format("'{0}',", tileTemplate.Hidden.BoolToInt()));
                // CreatedDate and UpdatedDate both get the Convert.ToString text of LastSaved, as
                // in InsertHtmlTemplate.
                InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(Convert.ToString(tileTemplate.LastSaved))));
                InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(Convert.ToString(tileTemplate.LastSaved))));
                // userName is the final value; its trailing comma pairs with the trailing comma
                // after "UpdatedBy," and both are removed by TrimEnd.
                InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(userName)));

                ReturnValue.AppendLine(String.Format("INSERT INTO {0}", "TileTemplates"));
                ReturnValue.AppendLine(String.Format("({0})", InsertColumns.ToString().TrimEnd(',')));
                ReturnValue.AppendLine("VALUES");
                ReturnValue.AppendLine(String.Format("({0})", InsertValues.ToString().TrimEnd(',')));

                return ReturnValue.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End InsertTileTemplate");
                }
            }
        }


        /// <summary>
        /// Returns one INSERT into Menus for a single menu that belongs to the group groupID.
        /// InsertMenuGroup calls it once for each of its menus, passing its own ID. The menu is
        /// also stored as XML, and CreatedDate is taken from the database server at run time.
        /// </summary>
        public static string InsertMenu(string groupID, Engine.ReportDefinition.Menu.Menu menu)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start InsertMenu");
            }

            try
            {

                StringBuilder ReturnValue = new StringBuilder();
                StringBuilder InsertColumns = new StringBuilder();
                StringBuilder InsertValues = new StringBuilder();

                InsertColumns.Append("MenuID, ");
                InsertColumns.Append("MenuName, ");
                InsertColumns.Append("MenuDescription, ");
                InsertColumns.Append("MenuSortOrder, ");
                InsertColumns.Append("MenuEnabled, ");
                InsertColumns.Append("MenuDefault, ");
                InsertColumns.Append("MenuVisibility, ");
                InsertColumns.Append("MenuGroupID, ");
                InsertColumns.Append("MenuTypeID, ");
                InsertColumns.Append("ReportContainerID, ");
                InsertColumns.Append("MenuURL, ");
                InsertColumns.Append("AssemblyURI, ");
                InsertColumns.Append("AssemblyStartupClass, ");
                InsertColumns.Append("MenuXML, ");
                InsertColumns.Append("CreatedDate ");

                InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(menu.ID)));
                InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(menu.Caption)));
                InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(menu.Description)));
                // SortOrder is written unquoted as its ToString text, so a sort order of 3 becomes
                // "3,".
                InsertValues.Append(String.Format("{0},", RemoveHarmfulSQLCharacters(menu.SortOrder.ToString())));
                InsertValues.Append(String.Format("{0},", menu.Enabled.BoolToInt()));
                InsertValues.Append(String.Format("{0},", menu.IsDefault.BoolToInt()));
                // MenuVisibility and MenuType, below, are stored as their ToString text in quotes.
                InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(menu.MenuVisibility.ToString())));
                // The group ID comes from the caller and not from the menu object, which ties the
                // row to the group being inserted.
                InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(groupID)));
                InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(menu.MenuType.ToString())));
                // An empty or null ReportContainerID is stored as NULL; the extra space after that
                // comma only changes the layout of the SQL.
                if (String.IsNullOrEmpty(menu.ReportContainerID))
                {
                    InsertValues.Append(String.Format("NULL, "));
                }
                else
                {
                    InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(menu.ReportContainerID)));
                }
                InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(menu.Url)));
                InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(menu.AssemblyUri)));
                InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(menu.AssemblyStartupClass)));
                // The whole menu is serialized to XML and passed through
                // RemoveHarmfulSQLCharacters before being quoted as MenuXML.
                string menuXml = StringFunctions.Serialize<Engine.ReportDefinition.Menu.Menu>(menu);
                InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(menuXml)));
                // GetDate() is emitted unquoted so the database fills CreatedDate with its own
                // current time. It has no trailing comma, so TrimEnd leaves the value list
                // unchanged.
                InsertValues.Append("GetDate()");

                ReturnValue.AppendLine(String.Format("INSERT INTO {0}", "Menus"));
                ReturnValue.AppendLine(String.Format("({0})", InsertColumns.ToString().TrimEnd(',')));
                ReturnValue.AppendLine("VALUES");
                ReturnValue.AppendLine(String.Format("({0})", InsertValues.ToString().TrimEnd(',')));

                return ReturnValue.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End InsertMenu");
                }
            }
        }

        /// <summary>
        /// Builds the INSERT for a menu group, then appends one InsertMenu statement for each menu
        /// in the group, so the returned text can hold several statements with the group row first.
        /// The folder and system-element arguments take precedence over the group's own values, as
        /// in the other methods.
        /// </summary>
        public static string InsertMenuGroup(MenuGroup menuGroup,
                                            string? folderId = null,
                                            bool? isSystemElement = null,
                                            bool? systemElementNoOverride = null)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start InsertMenuGroup");
            }

            try
            {

                StringBuilder ReturnValue = new StringBuilder();
                StringBuilder InsertColumns = new StringBuilder();
                StringBuilder InsertValues = new StringBuilder();

                InsertColumns.Append("MenuGroupID, ");
                InsertColumns.Append("MenuGroupName, ");
                InsertColumns.Append("InternalName,");
                InsertColumns.Append("MenuGroupDescription, ");
                InsertColumns.Append("MenuGroupSortOrder, ");
                InsertColumns.Append("MenuGroupEnabled, ");
                InsertColumns.Append("MenuGroupTypeID, ");
                InsertColumns.Append("ExposeInHeader, ");
                InsertColumns.Append("AutomaticRotation, ");
                InsertColumns.Append("AutomaticRotationDuration, ");
                InsertColumns.Append("AutomaticRefreshEachEntry, ");
                InsertColumns.Append("ManualNavigationEnabled, ");
                InsertColumns.Append("RefreshReportInterval, ");
                InsertColumns.Append("IsSystemElement, ");
                if (systemElementNoOverride.HasValue)
                {
                    InsertColumns.Append("SystemElementNoOverride, ");
                }
                else if (menuGroup.SystemElementNoOverride != null)
                {
                    InsertColumns.Append("SystemElementNoOverride, ");
                }
                InsertColumns.Append("Hidden, ");
                InsertColumns.Append("CreatedDate, ");
                InsertColumns.Append("UpdatedDate, ");
                InsertColumns.Append("FolderID ");

                InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(menuGroup.ID)));
                InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(menuGroup.Caption)));
                InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(menuGroup.Name)));
                InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(menuGroup.Description)));
                // SortOrder is unquoted and Enabled is written through BoolToInt without quotes,
                // while the type and the rotation and navigation settings that follow are quoted
                // as their ToString text.
                InsertValues.Append(String.Format("{0},", RemoveHarmfulSQLCharacters(menuGroup.SortOrder.ToString())));
                InsertValues.Append(String.Format("{0},", menuGroup.Enabled.BoolToInt()));
                InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(menuGroup.MenuGroupType.ToString())));
                InsertValues.Append(String.Format("'{0}',", menuGroup.ExposeInHeader));
                InsertValues.Append(String.Format("'{0}',", menuGroup.AutomaticRotation));
                InsertValues.Append(String.Format("'{0}',", menuGroup.AutomaticRotationDuration));
                InsertValues.Append(String.Format("'{0}',", menuGroup.AutomaticRefreshEachEntry));
                InsertValues.Append(String.Format("'{0}',", menuGroup.ManualNavigationEnabled));
                InsertValues.Append(String.Format("'{0}',", menuGroup.RefreshReportInterval));
                if (isSystemElement.HasValue)
                {
                    InsertValues.Append(String.Format("'{0}',", isSystemElement));
                }
                else
                {
                    InsertValues.Append(String.Format("'{0}',", menuGroup.IsSystemElement));
                }
                if (systemElementNoOverride.HasValue)
                {
                    InsertValues.Append(String.Format("'{0}',", systemElementNoOverride.Value));
                }
                else if (menuGroup.SystemElementNoOverride != null)
                {
                    InsertValues.Append(String.Format("'{0}',", menuGroup.SystemElementNoOverride.Value));
                }
                InsertValues.AppendLine(String.Format("'{0}',", menuGroup.Hidden.BoolToInt()));
                // CreatedDate and UpdatedDate are both set from menuGroup.LastSaved.
                InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(menuGroup.LastSaved)));
                InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(menuGroup.LastSaved)));
                // FolderID is the last value and follows the usual order: a non-blank folderId
                // argument, then a non-empty menuGroup.Folder, then NULL. Its trailing comma is
                // the one removed by TrimEnd.
                if (!string.IsNullOrWhiteSpace(folderId))
                {
                    InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(folderId)));
                }
                else if (!String.IsNullOrEmpty(menuGroup.Folder))
                {
                    InsertValues.Append(String.Format("'{0}',", RemoveHarmfulSQLCharacters(menuGroup.Folder)));
                }
                else
                {
                    InsertValues.Append(String.Format("NULL,"));
                }

                ReturnValue.AppendLine(String.Format("INSERT INTO {0}", "MenuGroups"));
                ReturnValue.AppendLine(String.Format("({0})", InsertColumns.ToString().TrimEnd(',')));
                ReturnValue.AppendLine("VALUES");
                ReturnValue.AppendLine(String.Format("({0})", InsertValues.ToString().TrimEnd(',')));

                // Each menu becomes its own INSERT on a following line, using menuGroup.ID as the
                // group key. An empty Menus list yields only the group statement, and a null list
                // makes the foreach throw NullReferenceException, which the catch rethrows.
                foreach (Menu menu in menuGroup.Menus)
                {
                    ReturnValue.AppendLine(InsertMenu(menuGroup.ID, menu));
                }

                return ReturnValue.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End InsertMenuGroup");
                }
            }
        }
    }
}
