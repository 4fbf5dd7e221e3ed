using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Text;
using System.Text.Json.Nodes;
using System.Xml.Linq;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Pellalix.Common;
using Pellalix.Common.Utilities;
using LannoRio.Pellalix.Engine.ReportDefinition.Image;
using LannoRio.Pellalix.Engine.Schemas.Database;

namespace LannoRio.Pellalix.Engine.Providers.Database
{
    /// <summary>
    /// This is an internal implementation of IDbProvider, an interface to data access providers. 
    /// Data access providers are how Pellalix works with different data sources like MS SQL, MS Excel, xDatabases, and XMLA.
    /// 
    /// This class offers advanced functionality like the ability to write to the Pellalix database.
    /// </summary>
    public partial class FrameworkDbProvider : BaseSqlProvider, IDbProvider, global::Pellalix.Engine.Providers.Database.IPellalixFrameworkProvider
    {
        /// <summary>
        /// SAVES an image to the Pellalix database.
        /// </summary>
        /// <param name="Image">The image to be saved.</param>
        /// <param name="ignoreTimestamp">an indictor of whether the timestamp should be used.</param>
        /// <returns>An indicator of whether the image was saved successfully.</returns>
        public bool SaveImage(LannoRio.Pellalix.Engine.ReportDefinition.Image.Image Image, bool ignoreTimestamp)
        {
            // Each log call is guarded so the message string is not built when debug logging is
            // off.
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start SaveImage");

            var sql = "";
            try
            {
                // Check to see if the user is updating the default image because the default image
                // should always be updated.
                var defaultSave = IsLastSavedDefault(Image);

                // Validation is decided by the caller's flag alone, before the flag is widened by
                // defaultSave below. A default save with ignoreTimestamp false is therefore still
                // validated against the database.
                if (!ignoreTimestamp)
                {
                    // Validate the timestamp of the last saved element. We check the element in memory against the database.
                    // The IsLastSavedDefault function is used to indicate if the timestamp is blank or the init value.
                    ValidateVersionElement(Image);
                }

                // If we are dealing with a default save, we are going to ignore the timestamp because we do not want to 
                // deal with the default values for the LastSaved property.
                ignoreTimestamp = ignoreTimestamp || defaultSave;

                // New images get an insert. Existing ones get an update built from _tmpLastSaved
                // and the widened flag, so a timestamp check can only apply to updates.
                if (Image.IsNew)
                    sql = SQLStatements.InsertImage(Image);
                else
                    sql = SQLStatements.UpdateImage(Image, _tmpLastSaved, ignoreTimestamp);

                // An empty statement counts as nothing to save and returns false without touching
                // the database.
                if (string.IsNullOrEmpty(sql)) return false;

                // Save the version element, the image itself, the updated element pointer, and then an optional version element to the database.  
                return SaveVersionElement(Image, sql);
            }
            catch (Exception ex)
            {
                // The message is kept on the provider for callers that inspect SQLErrorMessage,
                // and the exception is still rethrown.
                this.SQLErrorMessage = Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End SaveImage");

            }
        }


        /// <summary>
        /// Read a given image from the database.
        /// </summary>
        /// <param name="ImageID">The ID of the image to get.</param>
        /// <returns>An image from the database.</returns>
        public LannoRio.Pellalix.Engine.ReportDefinition.Image.Image GetImage(string ImageID)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start GetImage");

            string sql = "";
            try
            {
                // This method fails fast without a connection rather than handing a null
                // connection to the query helper.
                if (this.QueryConnection == null)
                    throw new Exception("Cannot execute SQL without a valid query connection. The query connection is null.");

                sql = SQLStatements.GetImage(ImageID);
                // An empty statement yields null, the same result as a missing image.
                if (string.IsNullOrEmpty(sql)) return null;

                var dt = sqlQuery.ExecuteReadSQL(sql, this.QueryConnection);
                // A null table and a table with no rows both lead to a null result.
                if (dt == null) return null;

                // Only the first row is used; the method returns from inside the loop, so any
                // further rows are ignored.
                foreach (DataRow dr in dt.Rows)
                {
                    try
                    {
                        var img = GetDataRowField<byte[]>(dr, "Image");
                        // This comes back if it was stored as VarBinary.
                        var val = Encoding.ASCII.GetString(img);

                        var folderID = GetDataRowField<string>(dr, "FolderID");
                        var mimeType = GetDataRowField<string>(dr, "MimeType");
                        var imageName = GetDataRowField<string>(dr, "ImageName");
                        var internalName = GetDataRowField<string>(dr, "InternalName");
                        var imageDescription = GetDataRowField<string>(dr, "ImageDescription");
                        var updatedDate = GetDateTimeDataRowField(dr, "UpdatedDate");
                        // IncludeInApp is stored as a short and converted with IntToBool. Reading
                        // it as a bool would fail on the cast.
                        var includeInApp = GetDataRowField<short>(dr, "IncludeInApp").IntToBool();
                        var isSystemElement = GetDataRowField<bool>(dr, "IsSystemElement");
                        // SystemElementNoOverride is read as a nullable bool, so a database NULL
                        // stays null instead of becoming false.
                        var systemElementNoOverride = GetDataRowField<bool?>(dr, "SystemElementNoOverride");
                        var updatedBy = GetDataRowField<string>(dr, "UpdatedBy");

                        var result = new LannoRio.Pellalix.Engine.ReportDefinition.Image.Image()
                        {
                            ID = ImageID,
                            Caption = imageName,
                            Name = internalName,
                            Description = imageDescription,
                            Folder = folderID,
                            MimeType = mimeType,
                            LastSaved = updatedDate,
                            LastSavedBy = updatedBy,
                            IncludeInApp = includeInApp,
                            IsSystemElement = isSystemElement,
                            SystemElementNoOverride = systemElementNoOverride,
                            Img = Utilities.HexStringToByteArray(val.Remove(0, 2)),
                        };

                        if (log.IsEnabled(LogLevel.Debug))
                            log.LogDebug("Read Image " + ImageID + " from the database.");

                        return result;
                    }
                    catch (Exception ex)
                    {
                        // A failure while building the row is logged here and rethrown. The outer
                        // handler then also stores the message.
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }

                // This is reached only when the query returns no rows.
                return null;
            }
            catch (Exception ex)
            {
                this.SQLErrorMessage = Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End GetImage");

            }
        }


        /// <summary>
        /// Deletes a given image from the database.
        /// </summary>
        /// <param name="Image">The image to delete.</param>
        /// <returns>An indicator of whether the image was successfully deleted.</returns>
        public bool DeleteImage(LannoRio.Pellalix.Engine.ReportDefinition.Image.Image Image)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start DeleteImage");

            var sql = "";
            try
            {
                sql = SQLStatements.DeleteImage(Image);
                if (string.IsNullOrEmpty(sql)) return false;

                // The write runs on the query connection and the statement's result is not
                // inspected. Any call that does not throw reports success.
                sqlQuery.ExecuteWriteSQL(sql, this.QueryConnection, true);

                return true;
            }
            catch (Exception ex)
            {
                // Unlike the read and save methods, delete failures are not rethrown. Callers only
                // see false, with the reason in SQLErrorMessage.
                this.SQLErrorMessage = Functions.GetExceptionMessage(ex);
                return false;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End DeleteImage");

            }
        }


        /// <summary>
        /// Gets a list of MenuGroups from the database. 
        /// </summary>
        /// <returns></returns>
        public List<LannoRio.Pellalix.Engine.ReportDefinition.Menu.MenuGroup> GetMenuGroups()
        {
            // The parameterless overload always asks for the menus of each group, even though the
            // overload's own default for includeMenus is false.
            return GetMenuGroups(true);
        }


        /// <summary>
        /// Returns a list of MenuGroups from the database.
        /// </summary>
        /// <param name="includeMenus">An indicator of whether the menus belonging to each menu group should be included.</param>
        /// <returns></returns>
        public List<LannoRio.Pellalix.Engine.ReportDefinition.Menu.MenuGroup> GetMenuGroups(bool includeMenus = false)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start GetMenuGroups");

            string sql = "";
            try
            {
                if (this.QueryConnection == null)
                    throw new Exception("Cannot execute SQL without a valid query connection. The query connection is null.");

                sql = SQLStatements.GetMenuGroups();
                // An empty statement returns null here, while an empty result set returns an empty
                // list. Callers must handle both.
                if (string.IsNullOrEmpty(sql)) return null;

                List<LannoRio.Pellalix.Engine.ReportDefinition.Menu.MenuGroup> l = new List<LannoRio.Pellalix.Engine.ReportDefinition.Menu.MenuGroup>();

                var dt = sqlQuery.ExecuteReadSQL(sql, this.QueryConnection);
                // A null table gives an empty list, not null.
                if (dt == null) return l;

                foreach (DataRow dr in dt.Rows)
                {
                    try
                    {
                        var folderID = GetDataRowField<string>(dr, "FolderID");
                        var menugroupID = GetDataRowField<string>(dr, "MenuGroupID");
                        var menugroupName = GetDataRowField<string>(dr, "MenuGroupName");
                        var internalName = GetDataRowField<string>(dr, "InternalName");
                        var menugroupDescription = GetDataRowField<string>(dr, "MenuGroupDescription");
                        var isSystemElement = GetDataRowField<bool>(dr, "IsSystemElement");
                        var systemElementNoOverride = GetDataRowField<bool?>(dr, "SystemElementNoOverride");

                        var result = new LannoRio.Pellalix.Engine.ReportDefinition.Menu.MenuGroup()
                        {
                            ID = menugroupID,
                            Caption = menugroupName,
                            Name = internalName,
                            Description = menugroupDescription,
                            Folder = folderID,
                            IsSystemElement = isSystemElement,
                            SystemElementNoOverride = systemElementNoOverride
                        };

                        // MenuGroupEnabled is stored as a short and goes through IntToBool. The
                        // other flags on this row are read directly as bool.
                        result.Enabled = GetDataRowField<short>(dr, "MenuGroupEnabled").IntToBool();
                        result.SortOrder = GetDataRowField<int>(dr, "MenuGroupSortOrder");
                        result.ExposeInHeader = GetDataRowField<bool>(dr, "ExposeInHeader");
                        result.AutomaticRotation = GetDataRowField<bool>(dr, "AutomaticRotation");
                        result.AutomaticRotationDuration = GetDataRowField<int>(dr, "AutomaticRotationDuration");
                        result.AutomaticRefreshEachEntry = GetDataRowField<bool>(dr, "AutomaticRefreshEachEntry");
                        result.ManualNavigationEnabled = GetDataRowField<bool>(dr, "ManualNavigationEnabled");
                        result.RefreshReportInterval = GetDataRowField<int>(dr, "RefreshReportInterval");

                        // Loading menus runs one extra query per group through GetMenus, so a list
                        // of N groups costs N + 1 queries.
                        if (includeMenus)
                        {
                            // Get the menus for this group.
                            foreach (LannoRio.Pellalix.Engine.ReportDefinition.Menu.Menu m in this.GetMenus(menugroupID))
                            {
                                result.Menus.Add(m);
                            }
                        }

                        l.Add(result);
                    }
                    catch (Exception ex)
                    {
                        // Any bad row aborts the whole list. Rows already read are discarded when
                        // the exception propagates.
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }

                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("Read " + l.Count.ToString() + " MenuGroups from the database.");

                return l;
            }
            catch (Exception ex)
            {
                this.SQLErrorMessage = Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End GetMenuGroups");

            }
        }


        /// <summary>
        /// Gets a list of menus from the database.
        /// </summary>
        /// <returns></returns>
        public List<LannoRio.Pellalix.Engine.ReportDefinition.Menu.Menu> GetMenus()
        {
            // An empty group ID is passed to the statement builder. What rows that selects is
            // decided by SQLStatements.GetMenus.
            return GetMenus(String.Empty);
        }


        /// <summary>
        /// Gets a menu from the database.
        /// </summary>
        /// <param name="menuGroupID">The menu group to get the menus from.</param>
        /// <returns></returns>
        public List<LannoRio.Pellalix.Engine.ReportDefinition.Menu.Menu> GetMenus(string menuGroupID)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start GetMenus");

            string sql = "";
            try
            {
                if (this.QueryConnection == null)
                    throw new Exception("Cannot execute SQL without a valid query connection. The query connection is null.");

                sql = SQLStatements.GetMenus(menuGroupID);
                // An empty statement returns null rather than an empty list.
                if (string.IsNullOrEmpty(sql)) return null;


                List<LannoRio.Pellalix.Engine.ReportDefinition.Menu.Menu> l = new List<LannoRio.Pellalix.Engine.ReportDefinition.Menu.Menu>();

                var dt = sqlQuery.ExecuteReadSQL(sql, this.QueryConnection);
                if (dt == null) return l;

                foreach (DataRow dr in dt.Rows)
                {
                    try
                    {
                        var folderID = GetDataRowField<string>(dr, "FolderID");
                        var menuID = GetDataRowField<string>(dr, "MenuID");
                        var menuName = GetDataRowField<string>(dr, "MenuName");
                        var menuDescription = GetDataRowField<string>(dr, "MenuDescription");
                        // This comes back if it was stored as Text, NText, or Nvarchar(max).
                        var val = GetDataRowField<string>(dr, "MenuXML");

                        // Note that we must try to deserialize the Menu because it will contain all of the parameters.
                        var o = val.Deserialize<LannoRio.Pellalix.Engine.ReportDefinition.Menu.Menu>();

                        // When deserialization yields null, a bare menu is built from the row
                        // columns only. Any parameters that were in the XML are lost in that case.
                        if (o == null)
                        {
                            o = new LannoRio.Pellalix.Engine.ReportDefinition.Menu.Menu()
                            {
                                ID = menuID,
                                Caption = menuName,
                                Description = menuDescription
                            };
                        }
                        else
                        {
                            // The row's name and description win over the values inside the XML.
                            // The ID in the XML is left untouched in this branch.
                            o.Caption = menuName;
                            o.Description = menuDescription;
                        }

                        // The group ID always comes from the row, whichever branch built the
                        // object.
                        o.GroupID = GetDataRowField<string>(dr, "MenuGroupID");

                        // Failures converting the flags and enum strings are logged and swallowed.
                        // The menu keeps whatever values it had, and loading continues with the
                        // remaining fields.
                        try
                        {
                            o.Enabled = GetDataRowField<short>(dr, "MenuEnabled").IntToBool();
                            o.IsDefault = GetDataRowField<short>(dr, "MenuDefault").IntToBool();

                            // StringToEnum maps the stored type ID text onto MenuType. An unknown
                            // value ends up in the swallowed catch below.
                            o.MenuType = GetDataRowField<string>(dr, "MenuTypeID").StringToEnum<LannoRio.Pellalix.Engine.ReportDefinition.Menu.MenuType>();
                            o.MenuVisibility = GetDataRowField<string>(dr, "MenuVisibility").StringToEnum<LannoRio.Pellalix.Engine.ReportDefinition.Menu.MenuVisibility>();
                        }
                        catch (Exception ex)
                        {
                            log.LogError(ex, string.Empty);
                        }

                        o.ReportContainerID = GetDataRowField<string>(dr, "ReportContainerID");
                        // MenuSortOrder is stored as a short. Reading it as int would fail on the
                        // cast.
                        o.SortOrder = GetDataRowField<short>(dr, "MenuSortOrder");
                        o.Url = GetDataRowField<string>(dr, "MenuURL");

                        // Add assembly info.
                        o.AssemblyUri = GetDataRowField<string>(dr, "AssemblyUri");
                        o.AssemblyStartupClass = GetDataRowField<string>(dr, "AssemblyStartupClass");

                        // The row's ReportContainerName fills the caption, and the joined
                        // InternalName fills the container name. The naming is crossed on purpose
                        // to match the Caption/Name convention used elsewhere.
                        o.ReportContainerCaption = GetDataRowField<string>(dr, "ReportContainerName");
                        o.ReportContainerName = GetDataRowField<string>(dr, "InternalName");

                        l.Add(o);
                    }
                    catch (Exception ex)
                    {
                        // A row failure records the message here and again in the outer handler,
                        // which overwrites it with the same text before rethrowing.
                        this.SQLErrorMessage = Functions.GetExceptionMessage(ex);
                        throw;
                    }
                }

                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("Read " + l.Count.ToString() + " Menus from the database.");

                return l;
            }
            catch (Exception ex)
            {
                this.SQLErrorMessage = Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End GetMenus");

            }
        }


        /// <summary>
        /// Saves a given menu to the database.
        /// </summary>
        /// <param name="Menu">The menu to be saved.</param>
        /// <param name="ignoreTimestamp">An indicator of whether the timestamp should be ignored.</param>
        /// <returns>An indicator of whether the menu was successfully saved.</returns>
        public bool SaveMenu(LannoRio.Pellalix.Engine.ReportDefinition.Menu.Menu Menu, bool ignoreTimestamp)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start SaveMenu");
            var sql = "";
            try
            {
                // The check only runs when the caller does not ask to ignore it. Unlike SaveImage,
                // there is no default-save widening here.
                if (!ignoreTimestamp)
                {
                    // Validate the timestamp of the last saved element. We check the element in memory against the database.
                    ValidateVersionElement(Menu);
                }

                // The insert uses the menu's GroupID, so that value must be set before a new menu
                // is saved.
                if (Menu.IsNew)
                    sql = SQLStatements.InsertMenu(Menu.GroupID, Menu);
                else
                    sql = SQLStatements.UpdateMenu(Menu, _tmpLastSaved, ignoreTimestamp);

                if (string.IsNullOrEmpty(sql)) return false;

                // Save the version element, the menu itself, the updated element pointer, and then an optional version element to the database.  
                return SaveVersionElement(Menu, sql);
            }
            catch (Exception ex)
            {
                this.SQLErrorMessage = Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End SaveMenu");

            }
        }


        /// <summary>
        /// Save a menu group to the database.
        /// </summary>
        /// <param name="Menu">The menu group to save.</param>
        /// <returns>An indicator of whether the save was successful.</returns>
        public bool SaveMenuGroup(LannoRio.Pellalix.Engine.ReportDefinition.Menu.MenuGroup Menu)
        {
            // This overload always validates the timestamp.
            return SaveMenuGroup(Menu, false);
        }


        /// <summary>
        /// Saves a menu group to the database.
        /// </summary>
        /// <param name="Menu">The menugroup to save.</param>
        /// <param name="ignoreTimestamp">An indicator of whether the timestamp should be ignored.</param>
        /// <returns>An indicator of the success of the save.</returns>
        public bool SaveMenuGroup(LannoRio.Pellalix.Engine.ReportDefinition.Menu.MenuGroup Menu, bool ignoreTimestamp)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start SaveMenuGroup");

            string sql = "";
            try
            {
                if (!ignoreTimestamp)
                {
                    // Validate the timestamp of the last saved element. We check the element in memory against the database.
                    ValidateVersionElement(Menu);
                }

                if (Menu.IsNew)
                    sql = SQLStatements.InsertMenuGroup(Menu);
                else
                    sql = SQLStatements.UpdateMenuGroup(Menu, _tmpLastSaved, ignoreTimestamp);


                if (string.IsNullOrEmpty(sql)) return false;

                // The full statement text is written to the debug log, including whatever values
                // were built into it.
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug(sql);

                // Save the version element, the menu group itself, the updated element pointer, and then an optional version element to the database.  
                return SaveVersionElement(Menu, sql);
            }
            catch (Exception ex)
            {
                this.SQLErrorMessage = Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End SaveMenuGroup");

            }
        }


        /// <summary>
        /// Gets a menu from the database by its ID.
        /// </summary>
        /// <param name="MenuID">The ID to of the menu to get from the database.</param>
        /// <returns>A menu.</returns>
        public LannoRio.Pellalix.Engine.ReportDefinition.Menu.Menu GetMenu(string MenuID)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start GetMenu");

            string sql = "";
            try
            {
                // This method does not check QueryConnection first, so a missing connection
                // surfaces from the query helper instead.
                sql = SQLStatements.GetMenu(MenuID);
                if (string.IsNullOrEmpty(sql)) return null;

                var dt = sqlQuery.ExecuteReadSQL(sql, this.QueryConnection);
                if (dt == null) return null;

                foreach (DataRow dr in dt.Rows)
                {
                    try
                    {
                        var folderID = GetDataRowField<string>(dr, "FolderID");
                        var menuName = GetDataRowField<string>(dr, "MenuName");
                        var menuDescription = GetDataRowField<string>(dr, "MenuDescription");
                        // The ID set here from the argument is replaced below by the row's MenuID.
                        // Only the columns listed here are filled; MenuXML is not read.
                        var result = new LannoRio.Pellalix.Engine.ReportDefinition.Menu.Menu()
                        {
                            ID = MenuID,
                            Caption = menuName,
                            Description = menuDescription
                        };

                        result.ID = GetDataRowField<string>(dr, "MenuID");
                        result.GroupID = GetDataRowField<string>(dr, "MenuGroupID");
                        result.Enabled = GetDataRowField<short>(dr, "MenuEnabled").IntToBool();
                        result.ReportContainerID = GetDataRowField<string>(dr, "ReportContainerID");
                        result.SortOrder = GetDataRowField<short>(dr, "MenuSortOrder");
                        result.Url = GetDataRowField<string>(dr, "MenuURL");

                        if (log.IsEnabled(LogLevel.Debug))
                            log.LogDebug("Read Menu " + MenuID + " from the database.");

                        return result;
                    }
                    catch (Exception ex)
                    {
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                // This stores ex.Message directly, unlike the other methods, which go through
                // Functions.GetExceptionMessage.
                this.SQLErrorMessage = ex.Message;
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End GetMenu");

            }
        }


        /// <summary>
        /// Gets a menu group from the database by its ID.
        /// </summary>
        /// <param name="MenuGroupID">The id of the menu group to get.</param>
        /// <returns>A menu group.</returns>
        public LannoRio.Pellalix.Engine.ReportDefinition.Menu.MenuGroup GetMenuGroup(string MenuGroupID)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start GetMenuGroup");

            string sql = "";
            try
            {
                sql = SQLStatements.GetMenuGroup(MenuGroupID);
                if (string.IsNullOrEmpty(sql)) return null;

                var dt = sqlQuery.ExecuteReadSQL(sql, this.QueryConnection);
                if (dt == null) return null;

                foreach (DataRow dr in dt.Rows)
                {
                    try
                    {
                        var folderID = GetDataRowField<string>(dr, "FolderID");
                        var menugroupName = GetDataRowField<string>(dr, "MenuGroupName");
                        var internalName = GetDataRowField<string>(dr, "InternalName");
                        var menugroupDescription = GetDataRowField<string>(dr, "MenuGroupDescription");
                        var updatedDate = GetDateTimeDataRowField(dr, "UpdatedDate");
                        var updatedBy = GetDataRowField<string>(dr, "UpdatedBy");
                        var sortOrder = GetDataRowField<int>(dr, "MenuGroupSortOrder");
                        var isSystemElement = GetDataRowField<bool>(dr, "IsSystemElement");
                        var systemElementNoOverride = GetDataRowField<bool?>(dr, "SystemElementNoOverride");
                        // Hidden is read here but not in GetMenuGroups, so only single-group reads
                        // carry it.
                        var hidden = GetDataRowField<bool>(dr, "Hidden");

                        var result = new LannoRio.Pellalix.Engine.ReportDefinition.Menu.MenuGroup()
                        {
                            ID = MenuGroupID,
                            Caption = menugroupName,
                            Name = internalName,
                            Description = menugroupDescription,
                            Hidden = hidden,
                            Folder = folderID,
                            LastSaved = updatedDate,
                            LastSavedBy = updatedBy,
                            SortOrder = sortOrder,
                            IsSystemElement = isSystemElement,
                            SystemElementNoOverride = systemElementNoOverride
                        };

                        result.Enabled = GetDataRowField<short>(dr, "MenuGroupEnabled").IntToBool();
                        result.ExposeInHeader = GetDataRowField<bool>(dr, "ExposeInHeader");
                        result.AutomaticRotation = GetDataRowField<bool>(dr, "AutomaticRotation");
                        result.AutomaticRotationDuration = GetDataRowField<int>(dr, "AutomaticRotationDuration");
                        result.AutomaticRefreshEachEntry = GetDataRowField<bool>(dr, "AutomaticRefreshEachEntry");
                        result.ManualNavigationEnabled = GetDataRowField<bool>(dr, "ManualNavigationEnabled");
                        result.RefreshReportInterval = GetDataRowField<int>(dr, "RefreshReportInterval");

                        if (log.IsEnabled(LogLevel.Debug))
                            log.LogDebug("Read MenuGroup " + MenuGroupID + " from the database.");

                        // Get the menus for this group.
                        foreach (LannoRio.Pellalix.Engine.ReportDefinition.Menu.Menu m in this.GetMenus(MenuGroupID))
                        {
                            result.Menus.Add(m);
                        }

                        return result;
                    }
                    catch (Exception ex)
                    {
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                this.SQLErrorMessage = Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End GetMenuGroup");

            }
        }


        /// <summary>
        /// Deletes the specified menu from the database.
        /// </summary>
        /// <param name="Menu">The menu to delete.</param>
        /// <returns>An indicator of whether the deletion succeeded.</returns>
        public bool DeleteMenu(LannoRio.Pellalix.Engine.ReportDefinition.Menu.Menu Menu)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start DeleteMenu");

            string sql = "";
            try
            {
                // A null argument is treated as nothing to delete and returns false without
                // touching SQLErrorMessage.
                if (Menu == null)
                    return false;

                sql = SQLStatements.DeleteMenu(Menu);
                if (string.IsNullOrEmpty(sql)) return false;

                sqlQuery.ExecuteWriteSQL(sql, this.QueryConnection, true);

                return true;
            }
            catch (Exception ex)
            {
                this.SQLErrorMessage = Functions.GetExceptionMessage(ex);
                return false;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End DeleteMenu");

            }
        }


        /// <summary>
        /// Deletes the specified menu group from the database.
        /// </summary>
        /// <param name="MenuGroup">The menu group to delete.</param>
        /// <returns>An indicator of whether the deletion succeeded.</returns>
        public bool DeleteMenuGroup(LannoRio.Pellalix.Engine.ReportDefinition.Menu.MenuGroup MenuGroup)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start DeleteMenuGroup");

            string sql = "";
            try
            {
                // A null argument returns false without a query, the same way DeleteMenu does.
                if (MenuGroup == null)
                    return false;

                sql = SQLStatements.DeleteMenuGroup(MenuGroup);
                if (string.IsNullOrEmpty(sql)) return false;

                // The statement comes from SQLStatements.DeleteMenuGroup. Whether member menus are
                // removed too depends on that statement, not on this method.
                sqlQuery.ExecuteWriteSQL(sql, this.QueryConnection, true);

                return true;
            }
            catch (Exception ex)
            {
                this.SQLErrorMessage = Functions.GetExceptionMessage(ex);
                return false;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End DeleteMenuGroup");

            }
        }


        /// <summary>
        /// Gets a list of report containers from the database.
        /// </summary>
        /// <param name="useXml">an indicator of whether the XML document should be used to rebuild the report container.</param>
        /// <returns>A list of report containers from the database.</returns>
        public List<LannoRio.Pellalix.Engine.ReportDefinition.Containers.ReportContainer> GetReportContainers(bool useXml = false)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start GetReportContainers");

            string sql = "";
            try
            {
                // The flag is passed to the statement builder as well, so the selected columns
                // must include ReportContainerXML and UpdatedDate when it is true.
                sql = SQLStatements.GetReportContainers(useXml);
                if (string.IsNullOrEmpty(sql)) return null;

                List<LannoRio.Pellalix.Engine.ReportDefinition.Containers.ReportContainer> l = new List<LannoRio.Pellalix.Engine.ReportDefinition.Containers.ReportContainer>();

                var dt = sqlQuery.ExecuteReadSQL(sql, this.QueryConnection);
                if (dt == null) return l;

                foreach (DataRow dr in dt.Rows)
                {
                    try
                    {
                        LannoRio.Pellalix.Engine.ReportDefinition.Containers.ReportContainer result = null;
                        var folderID = GetDataRowField<string>(dr, "FolderID");
                        var containerID = GetDataRowField<string>(dr, "ReportContainerID");
                        var containerName = GetDataRowField<string>(dr, "ReportContainerName");
                        var internalName = GetDataRowField<string>(dr, "InternalName");
                        var containerDescription = GetDataRowField<string>(dr, "ReportContainerDescription");
                        var isSystemElement = GetDataRowField<bool>(dr, "IsSystemElement");
                        var systemElementNoOverride = GetDataRowField<bool?>(dr, "SystemElementNoOverride");
                        var hidden = GetDataRowField<bool>(dr, "Hidden");

                        if (useXml)
                        {
                            // This comes back if it was stored as Text, NText, or Nvarchar(max).
                            var val = GetDataRowField<string>(dr, "ReportContainerXML");
                            var updatedDate = GetDateTimeDataRowField(dr, "UpdatedDate");

                            // With XML requested, a row without XML stops the whole read instead
                            // of falling back to the plain columns.
                            if (string.IsNullOrEmpty(val))
                                    throw new Exception("Cannot get a report container when the ReportContainerXML is null");

                            // In the XML path the ID, caption, name and description come from the
                            // deserialized document. Only the fields set below are taken from the
                            // row.
                            result = val.Deserialize<LannoRio.Pellalix.Engine.ReportDefinition.Containers.ReportContainer>();
                            result.LastSaved = updatedDate;
                            result.IsSystemElement = isSystemElement;
                            result.SystemElementNoOverride = systemElementNoOverride;
                            result.Hidden = hidden;
                            result.Folder = folderID;
                        }
                        else
                        {
                            // Without XML only the summary columns are filled. LastSaved is left
                            // unset in this path.
                            result = new LannoRio.Pellalix.Engine.ReportDefinition.Containers.ReportContainer()
                            {
                                ID = containerID,
                                Caption = containerName,
                                Name = internalName,
                                Description = containerDescription,
                                Folder = folderID,
                                IsSystemElement = isSystemElement,
                                SystemElementNoOverride = systemElementNoOverride,
                                Hidden = hidden
                            };
                        }

                        l.Add(result);
                    }
                    catch (Exception ex)
                    {
                        // One bad row fails the entire list.
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }

                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("Read " + l.Count.ToString() + " ReportContainers from the database.");

                return l;
            }
            catch (Exception ex)
            {
                this.SQLErrorMessage = Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End GetReportContainers");

            }
        }
    }
}
