/*
 * Builds SQL Server statement text for updating template groups, template customizations, configs,
 * filtersets, filterset groups and favorites, and for scripts that recreate folders, colors and
 * palettes. Each public method returns the SQL as a string rather than running it, so the caller
 * decides when and how it executes. Values are passed through RemoveHarmfulSQLCharacters in most
 * places and then placed inside single quotes. Most methods log start and end at Debug level
 * through the shared log field. GetSaveScript picks a save helper by entity type, and
 * GetScriptForAdmin writes colors, then palettes, then palette-color links into one StringBuilder.
 */
using Pellalix.Common;
using LannoRio.Pellalix.Engine.General;
using Pellalix.Common.Utilities;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.Query;
using LannoRio.Pellalix.Engine.ReportDefinition.Containers;
using LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.Image;
using LannoRio.Pellalix.Engine.ReportDefinition;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.TemplateGroup;
using Type = Pellalix.Common.PellalixEntityType;
using Microsoft.Extensions.Logging;
using LannoRio.Pellalix.Engine.MyPellalix.Filtersets;
using LannoRio.Pellalix.Engine.MyPellalix.Favorites;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Text;
using LannoRio.Pellalix.Engine.ReportDefinition.Menu;

namespace LannoRio.Pellalix.Engine.Providers.Database;

public static partial class SQLStatements
{
    /// <summary>
    /// Returns a single UPDATE on TemplateGroups keyed by TemplateGroupID, followed by the shared
    /// _raiseError text. The caller supplies every column value as a string, including the date.
    /// </summary>
    public static string UpdateTemplateGroupByColumns(
        string templateGroupId,
        string templateGroupName,
        string templateGroupXml,
        string templateGroupDescription,
        string internalName,
        string updatedDate,
        string userName)
    {
        // Each method here uses the same try/catch/finally shape: the finally block writes the End
        // debug line whether or not building the text throws.
        try
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start UpdateTemplateGroupByColumns");

            StringBuilder sb = new StringBuilder();
            StringBuilder setValues = new StringBuilder();
            StringBuilder whereValues = new StringBuilder();
            // Each SET line ends with a comma except the last (UpdatedBy), so the assignments join
            // into a valid comma-separated list in the order they are appended.
            setValues.AppendLine(string.Format("TemplateGroupName = '{0}',", RemoveHarmfulSQLCharacters(templateGroupName)));
            setValues.AppendLine(string.Format("InternalName = '{0}',", RemoveHarmfulSQLCharacters(internalName)));
            setValues.AppendLine(string.Format("TemplateGroupXML = '{0}',", RemoveHarmfulSQLCharacters(templateGroupXml)));
            // Style 121 tells SQL Server to read the text as yyyy-mm-dd hh:mi:ss.mmm, so
            // updatedDate must be in that shape, e.g. "2020-01-31 13:45:00.000".
            setValues.AppendLine(string.Format("UpdatedDate = Convert(DateTime,'{0}',121),", RemoveHarmfulSQLCharacters(updatedDate)));
            // A null or empty description is written as SQL NULL rather than as an empty quoted
            // string.
            if (!string.IsNullOrEmpty(templateGroupDescription))
            {
                setValues.AppendLine(string.Format("TemplateGroupDescription = '{0}',", RemoveHarmfulSQLCharacters(templateGroupDescription)));
            }
            else
            {
                setValues.AppendLine(string.Format("TemplateGroupDescription = NULL,"));
            }
            setValues.AppendLine(string.Format("UpdatedBy = '{0}' ", RemoveHarmfulSQLCharacters(userName)));
            whereValues.AppendLine(string.Format("TemplateGroupID = '{0}'", RemoveHarmfulSQLCharacters(templateGroupId)));
            sb.AppendLine(string.Format("UPDATE TemplateGroups"));
            sb.AppendLine(string.Format("SET {0}", setValues.ToString().TrimEnd(',')));
            sb.AppendLine(string.Format("WHERE {0};", whereValues.ToString().TrimEnd(',')));
            // _raiseError is appended after the UPDATE so it runs in the same batch.
            sb.AppendLine(_raiseError);
            return sb.ToString();
        }
        catch (Exception ex)
        {
            // A bare throw rethrows the original exception with its stack trace intact.
            throw;
        }
        finally
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End UpdateTemplateGroupByColumns");
        }
    }


    /// <summary>
    /// Returns an UPDATE on TemplateCustomizations that stores the customization serialized to XML.
    /// Unless ignoreTimeStamp is true, the WHERE clause also matches the stored UpdatedDate, so the
    /// row changes only if nobody saved it since oldTimeStamp was read.
    /// </summary>
    public static string UpdateTemplateCustomization(
        TemplateCustomization templateCustomization,
        string oldTimeStamp,
        bool ignoreTimeStamp,
        string userName)
    {
        try
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start UpdateTemplateCustomization");

            StringBuilder sb = new StringBuilder();
            StringBuilder setValues = new StringBuilder();
            StringBuilder whereValues = new StringBuilder();
            // The whole object is serialized and stored in one column; TemplateId, TemplateVersion
            // and LastSaved are also written to their own columns.
            string templateCustomizationXML = StringFunctions.Serialize(templateCustomization);
            setValues.AppendLine(string.Format("TemplateCustomizationXML = '{0}',", RemoveHarmfulSQLCharacters(templateCustomizationXML)));
            setValues.AppendLine(string.Format("TemplateID = '{0}',", RemoveHarmfulSQLCharacters(templateCustomization.TemplateId)));
            setValues.AppendLine(string.Format("TemplateVersion = '{0}',", RemoveHarmfulSQLCharacters(templateCustomization.TemplateVersion)));
            setValues.AppendLine(string.Format("UpdatedDate = Convert(DateTime,'{0}',121),", RemoveHarmfulSQLCharacters(templateCustomization.LastSaved)));
            setValues.AppendLine(string.Format("UpdatedBy = '{0}' ", RemoveHarmfulSQLCharacters(userName)));
            whereValues.AppendLine(string.Format("TemplateCustomizationID = '{0}'", RemoveHarmfulSQLCharacters(templateCustomization.ID)));
            // Concurrency check: with oldTimeStamp "2021-05-04 10:00:00.000" the clause becomes
            // "AND Convert(DateTime,UpdatedDate,121) = '2021-05-04 10:00:00.000'". If another save
            // changed UpdatedDate in the meantime, the UPDATE matches zero rows.
            if (!ignoreTimeStamp)
            {
                if (!string.IsNullOrEmpty(oldTimeStamp))
                {
                    whereValues.AppendLine(string.Format("AND Convert(DateTime,UpdatedDate,121) = '{0}'", RemoveHarmfulSQLCharacters(oldTimeStamp)));
                }
                else
                {
                    // An empty or null oldTimeStamp means the row was read before it was ever
                    // updated, so only a row whose UpdatedDate is still null matches.
                    whereValues.AppendLine(string.Format("AND UpdatedDate is null"));
                }
            }
            sb.AppendLine(string.Format("UPDATE TemplateCustomizations"));
            sb.AppendLine(string.Format("SET {0}", setValues.ToString().TrimEnd(',')));
            sb.AppendLine(string.Format("WHERE {0};", whereValues.ToString().TrimEnd(',')));
            sb.AppendLine(_raiseError);
            return sb.ToString();
        }
        catch (Exception ex)
        {
            throw;
        }
        finally
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End UpdateTemplateCustomization");
        }
    }

    /// <summary>
    /// Returns an UPDATE on Configs that sets only SettingsValue. The row is found by the
    /// combination of Type, ObjectType, EvalTag and SettingsKey. No _raiseError text is appended
    /// here.
    /// </summary>
    public static string UpdateConfig(Config config)
    {
        try
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start UpdateConfig");

            StringBuilder sb = new StringBuilder();
            StringBuilder setValues = new StringBuilder();
            StringBuilder whereValues = new StringBuilder();
            // A null SettingsValue becomes SQL NULL. An empty string is quoted and stored as ''.
            if (config.SettingsValue == null)
            {
                setValues.AppendLine("SettingsValue = NULL");
            }
            else
            {
                setValues.AppendLine(string.Format("SettingsValue = '{0}'", RemoveHarmfulSQLCharacters(config.SettingsValue)));
            }
            // Type and ObjectType are written as their ToString() text, so the stored column
            // values must match those names.
            whereValues.AppendLine(string.Format("Type = '{0}'", RemoveHarmfulSQLCharacters(config.Type.ToString())));
            whereValues.AppendLine(string.Format(" AND ObjectType = '{0}'", RemoveHarmfulSQLCharacters(config.ObjectType.ToString())));
            whereValues.AppendLine(string.Format(" AND EvalTag = '{0}'", RemoveHarmfulSQLCharacters(config.EvalTag)));
            whereValues.AppendLine(string.Format("AND SettingsKey ='{0}'", RemoveHarmfulSQLCharacters(config.SettingsKey)));
            sb.AppendLine(string.Format("UPDATE Configs"));
            sb.AppendLine(string.Format("SET {0}", setValues.ToString().TrimEnd(',')));
            sb.AppendLine(string.Format("WHERE {0};", whereValues.ToString().TrimEnd(',')));
            return sb.ToString();
        }
        catch (Exception ex)
        {
            throw;
        }
        finally
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End UpdateConfig");
        }
    }

    /// <summary>
    /// Returns an UPDATE on Filtersets keyed by FiltersetId. Favorite is optional: when it is null,
    /// the FavoriteId column is left out of the SET list and keeps its stored value.
    /// </summary>
    public static string UpdateFilterset(Filterset filterset, Favorite? favorite)
    {
        try
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start UpdateFilterset");

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            System.Text.StringBuilder setValues = new System.Text.StringBuilder();
            System.Text.StringBuilder whereValues = new System.Text.StringBuilder();
            // Here the commas lead each following line instead of trailing the previous one, so
            // optional lines such as FavoriteId can be skipped without breaking the list.
            setValues.AppendLine($"FiltersetName = '{RemoveHarmfulSQLCharacters(filterset.FiltersetName)}'");
            setValues.AppendLine($",FiltersetDescription = '{RemoveHarmfulSQLCharacters(filterset.FiltersetDescription)}'");
            // Comparing with true maps both false and null to 0.
            setValues.AppendLine($",IsPublic = {(filterset.IsPublic == true ? 1 : 0)}");
            // Both a missing group id and Guid.Empty are stored as null, so a filterset with
            // either value is saved without a group.
            if (filterset.FiltersetGroupId.GetValueOrDefault() != Guid.Empty)
            {
                setValues.AppendLine($",FiltersetGroupId = '{RemoveHarmfulSQLCharacters(filterset.FiltersetGroupId.ToString()!)}'");
            }
            else
            {
                setValues.AppendLine($",FiltersetGroupId = null");
            }
            if (favorite != null)
            {
                setValues.AppendLine($",FavoriteId = '{RemoveHarmfulSQLCharacters(favorite.FavoriteId.ToString()!)}'");
            }
            setValues.AppendLine($",Availability = {filterset.Availability}");
            setValues.AppendLine($",StatusNo = {filterset.StatusNo}");
            setValues.AppendLine($",OrderNo = {filterset.OrderNo}");
            // Roles are joined with commas into one quoted string, e.g. ["Sales","Admin"] gives
            // 'Sales,Admin'. A null or empty list stores an empty string, not NULL.
            if (filterset.Roles != null && filterset.Roles.Count > 0)
            {
                setValues.AppendLine($",Roles = '{RemoveHarmfulSQLCharacters(string.Join(',', filterset.Roles))}'");
            }
            else
            {
                setValues.AppendLine($",Roles = ''");
            }
            whereValues.AppendLine($"FiltersetId = '{RemoveHarmfulSQLCharacters(filterset.FiltersetId.ToString()!)}'");
            sb.AppendLine($"UPDATE Filtersets");
            sb.AppendLine($"SET {setValues.ToString().TrimEnd(',')}");
            sb.AppendLine($"WHERE {whereValues.ToString().TrimEnd(',')};");
            return sb.ToString();
        }
        catch (Exception ex)
        {
            throw;
        }
        finally
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End UpdateFilterset");
        }
    }

    /// <summary>
    /// Returns an UPDATE on FiltersetGroups keyed by FiltersetGroupId that sets name, description,
    /// IsPublic and parent group. The parent id is always written quoted from its ToString() text.
    /// </summary>
    public static string UpdateFiltersetGroup(FiltersetGroup group)
    {
        try
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start UpdateFiltersetGroup");

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            System.Text.StringBuilder setValues = new System.Text.StringBuilder();
            System.Text.StringBuilder whereValues = new System.Text.StringBuilder();
            setValues.AppendLine($"FiltersetGroupName = '{RemoveHarmfulSQLCharacters(group.FiltersetGroupName)}',");
            setValues.AppendLine($"FiltersetGroupDescription = '{RemoveHarmfulSQLCharacters(group.FiltersetGroupDescription)}',");
            setValues.AppendLine($"IsPublic = {(group.IsPublic == true ? 1 : 0)},");
            setValues.AppendLine($"FiltersetParentGroupId = '{RemoveHarmfulSQLCharacters(group.FiltersetParentGroupId.ToString()!)}'");
            whereValues.AppendLine($"FiltersetGroupId = '{RemoveHarmfulSQLCharacters(group.FiltersetGroupId.ToString()!)}'");
            sb.AppendLine($"UPDATE FiltersetGroups");
            sb.AppendLine($"SET {setValues.ToString().TrimEnd(',')}");
            sb.AppendLine($"WHERE {whereValues.ToString().TrimEnd(',')};");
            return sb.ToString();
        }
        catch (Exception ex)
        {
            throw;
        }
        finally
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End UpdateFiltersetGroup");
        }
    }

    /// <summary>
    /// Returns an UPDATE on Favorites keyed by FavoriteId. When the favorite is the start page, a
    /// second statement follows that clears the flag on its siblings.
    /// </summary>
    public static string UpdateFavorite(Favorite favorite)
    {
        try
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start UpdateFavorite");

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            System.Text.StringBuilder setValues = new System.Text.StringBuilder();
            System.Text.StringBuilder whereValues = new System.Text.StringBuilder();
            setValues.AppendLine($"FavoriteName = '{RemoveHarmfulSQLCharacters(favorite.FavoriteName)}',");
            setValues.AppendLine($"FavoriteDescription = '{RemoveHarmfulSQLCharacters(favorite.FavoriteDescription)}',");
            setValues.AppendLine($"UseAsStartPage = {(favorite.UseAsStartPage == true ? 1 : 0)},");
            setValues.AppendLine($"IsDefault = {(favorite.IsDefault == true ? 1 : 0)},");
            // Availability, StatusNo and OrderNo are written unquoted from their ToString() text,
            // so they must format as plain SQL numbers.
            setValues.AppendLine($"Availability = {favorite.Availability},");
            setValues.AppendLine($"StatusNo = {favorite.StatusNo},");
            setValues.AppendLine($"OrderNo = {favorite.OrderNo},");            
            // Same role handling as UpdateFilterset: joined with commas, or '' when there are
            // none.
            if (favorite.Roles != null && favorite.Roles.Count > 0)
            {
                setValues.AppendLine($"Roles = '{RemoveHarmfulSQLCharacters(string.Join(',', favorite.Roles))}'");
            }
            else
            {
                setValues.AppendLine($"Roles = ''");
            }
            whereValues.AppendLine($"FavoriteId = '{RemoveHarmfulSQLCharacters(favorite.FavoriteId.ToString()!)}'");
            sb.AppendLine($"UPDATE Favorites");
            sb.AppendLine($"SET {setValues.ToString().TrimEnd(',')}");
            sb.AppendLine($"WHERE {whereValues.ToString().TrimEnd(',')};");
            // The reset runs after the main UPDATE in the same text, so that among favorites with
            // the same FavoriteType, UserId and ProviderId only this one keeps UseAsStartPage = 1.
            // A null FavoriteId is written as the empty Guid in the <> test.
            if (favorite.UseAsStartPage)
            {
                string startPageStatement = $"UPDATE Favorites SET UseAsStartPage = 0 WHERE FavoriteId <> '{favorite.FavoriteId.GetValueOrDefault().ToString()}' AND FavoriteType = {favorite.FavoriteType} AND UserId = '{RemoveHarmfulSQLCharacters(favorite.UserId)}' AND ProviderId = '{RemoveHarmfulSQLCharacters(favorite.ProviderId)}';";
                sb.AppendLine(startPageStatement);
            }
            return sb.ToString();
        }
        catch (Exception ex)
        {
            throw;
        }
        finally
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End UpdateFavorite");
        }
    }

    /// <summary>
    /// Returns two statements: the first sets the given favorite as start page, and the second
    /// clears the flag on every other favorite sharing its type, user and provider. Running them in
    /// this order leaves exactly the chosen row flagged within that scope.
    /// </summary>
    public static string SetFavoriteAsStartPage(string favoriteId, string favoriteType, string userId, string providerId)
    {
        try
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start SetFavoriteAsStartPage");
            
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            // Set the new start page
            sb.AppendLine($"UPDATE Favorites SET UseAsStartPage = 1 WHERE FavoriteId = '{RemoveHarmfulSQLCharacters(favoriteId)}';");

            // Reset any other favorites of the same type and scope for the same user/provider
            long favoriteTypeNo = long.Parse(favoriteType, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture);
            // favoriteType is parsed above with the invariant culture and written back as a
            // number, so "3" becomes FavoriteType = 3. Non-numeric text throws FormatException,
            // and a value too large for a long throws OverflowException, before any SQL is
            // returned.
            sb.AppendLine($"UPDATE Favorites SET UseAsStartPage = 0 WHERE FavoriteId <> '{RemoveHarmfulSQLCharacters(favoriteId)}' AND FavoriteType = {favoriteTypeNo.ToString(System.Globalization.CultureInfo.InvariantCulture)} AND UserId = '{RemoveHarmfulSQLCharacters(userId)}' AND ProviderId = '{RemoveHarmfulSQLCharacters(providerId)}';");

            return sb.ToString();
        }
        catch (Exception ex)
        {
            throw;
        }
        finally
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End SetFavoriteAsStartPage");
        }
    }

    /// <summary>
    /// Returns an UPDATE that sets StatusNo to 95 for one favorite. UnmigrateFavoritesAndFiltersets
    /// looks for this same value when it resets rows.
    /// </summary>
    public static string SetFavoriteMigrated(string favoriteId)
    {
        try
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start SetFavoriteMigrated");

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendLine($"UPDATE Favorites SET StatusNo = 95 WHERE FavoriteId = '{RemoveHarmfulSQLCharacters(favoriteId)}';");
            return sb.ToString();
        }
        catch (Exception ex)
        {
            throw;
        }
        finally
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End SetFavoriteMigrated");
        }
    }

    /// <summary>
    /// Same as SetFavoriteMigrated but for one row in Filtersets, using the same status value 95.
    /// </summary>
    public static string SetFiltersetMigrated(string filtersetId)
    {
        try
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start SetFiltersetMigrated");

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendLine($"UPDATE Filtersets SET StatusNo = 95 WHERE FiltersetId = '{RemoveHarmfulSQLCharacters(filtersetId)}';");
            return sb.ToString();
        }
        catch (Exception ex)
        {
            throw;
        }
        finally
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End SetFiltersetMigrated");
        }
    }

    /// <summary>
    /// Returns two UPDATEs that set every Favorites and Filtersets row with StatusNo 95 back to 1.
    /// This reverses SetFavoriteMigrated and SetFiltersetMigrated for all rows at once.
    /// </summary>
    public static string UnmigrateFavoritesAndFiltersets()
    {
        try
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start UnmigrateFavoritesAndFiltersets");

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendLine($"UPDATE Favorites SET StatusNo = 1 WHERE StatusNo = 95;");
            sb.AppendLine($"UPDATE Filtersets SET StatusNo = 1 WHERE StatusNo = 95;");
            return sb.ToString();
        }
        catch (Exception ex)
        {
            throw;
        }
        finally
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End UnmigrateFavoritesAndFiltersets");
        }
    }

    /// <summary>
    /// Chooses a save helper by entity type and returns its script. Each call passes a null old
    /// timestamp, ignoreTimeStamp true and isSystemElement true. The element is cast with as, so a
    /// type that does not match yields null for the helper.
    /// </summary>
    public static string GetSaveScript(IPellalixBaseElement element, PellalixEntityType entityType, string folderId, string userName)
    {
        switch (entityType)
        {
            // Query and CustomQuery share one helper, as do CategoryFilter and DimensionFilter.
            case PellalixEntityType.Folder:
                return SaveFolder(element as PellalixFolder, null, true, folderId, true);
            case PellalixEntityType.Query:
            case PellalixEntityType.CustomQuery:
                return SaveQuery(element as CommonQueryDefinition, null, true, folderId, true, userName);
            case PellalixEntityType.Report:
                return SaveReport(element as Report, null, true, folderId, true, userName);
            case PellalixEntityType.TileTemplate:
                return SaveTileTemplate(element as TileTemplate, null, true, folderId, true, userName);
            case PellalixEntityType.ReportContainer:
                return SaveReportContainer(element as ReportContainer, null, true, folderId, true, userName);
            case PellalixEntityType.CategoryFilter:
            case PellalixEntityType.DimensionFilter:
                return SaveFilter(element as Filter, null, true, folderId, true);
            case PellalixEntityType.ContextFilter:
                return SaveContextFilter(element as ContextFilter, null, true, folderId, true);
            case PellalixEntityType.MenuGroup:
                return SaveMenuGroup(element as MenuGroup, null, true, folderId, true);
            case PellalixEntityType.Image:
                return SaveImage(element as Image, null, true, folderId, true);
            case PellalixEntityType.HtmlTemplate:
                return SaveHtmlTemplate(element as HtmlTemplate, null, true, true, userName);
            case PellalixEntityType.Skin:
                return SaveSkin(element as Skin, true, userName);
            // Datasource, like any type not listed, produces no script: the result is an empty
            // string.
            case PellalixEntityType.Datasource:
            default:
                return String.Empty;
        }

    }

    /// <summary>
    /// Returns an IF NOT EXISTS / ELSE script that inserts the System folder or, if it exists,
    /// rewrites the same columns. Running it more than once leaves one row with the same values.
    /// </summary>
    public static string GetScriptForInitialFolder(string systemFolderId)
    {
        // 32767 is the largest value a short can hold. The current UTC time is formatted with the
        // invariant culture as yyyy-MM-dd HH:mm:ss.fff, so the text does not depend on the
        // server's locale. systemFolderId is inserted into the script as given.
        string script =
$@"------------------------ SystemFolder ---------------------------
IF NOT EXISTS (SELECT 1 FROM Folders WHERE FolderID = '{systemFolderId}')
BEGIN
INSERT INTO Folders
(FolderID, FolderCaption, InternalName, ParentFolder, FolderSortOrder, DefaultFolder, CreatedDate, IsSystemElement, SystemElementNoOverride)
VALUES
('{systemFolderId}', 'System', 'System', NULL, {(short)32767}, 'Unknown', '{DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture)}', 1, 0)
END
ELSE
BEGIN
UPDATE Folders SET FolderCaption = 'System', InternalName = 'System', ParentFolder = NULL, FolderSortOrder = {(short)32767}, DefaultFolder = 'Unknown', UpdatedDate = '{DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture)}', IsSystemElement = 1, SystemElementNoOverride = 0 WHERE FolderID = '{systemFolderId}'
END"
;
        return script;
    }

    /// <summary>
    /// Builds one script of upserts for custom colors, palettes and palette-color links. Items
    /// whose ColorID is below GlobalConstants.SystemColorIdOffset are skipped. Colors come first
    /// and palettes second, so the IDs that link rows name are written earlier in the script.
    /// </summary>
    public static string GetScriptForAdmin(List<Engine.General.SystemColor> colors, List<Engine.General.Palette> palettes, List<Engine.General.PaletteColor> paletteColors, string userName)
    {
        if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start GetScriptForAdmin");

        StringBuilder sb = new StringBuilder("------------------------ Admin ---------------------------");
        sb.AppendLine();

        // Only include custom colors
        foreach (Engine.General.SystemColor item in colors.Where(x => x.ColorID >= GlobalConstants.SystemColorIdOffset))
        {
            SaveColor(sb, item, userName);
        }

        // Only include if palette has custom colors
        foreach (Engine.General.Palette item in palettes.Where(x => x.Colors.Count > 0 && x.Colors.All(y => y.ColorID >= GlobalConstants.SystemColorIdOffset)))
        {
            SavePalette(sb, item, userName);
        }

        // Only include custom palette colors
        foreach (Engine.General.PaletteColor item in paletteColors.Where(x => x.ColorId >= GlobalConstants.SystemColorIdOffset))
        {
            SavePaletteColor(sb, item, userName);
        }

        if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End GetScriptForAdmin");
        return sb.ToString();
    }

    /// <summary>
    /// Appends an update-or-insert for one color keyed by ColorID. The update sets
    /// UpdatedDate/UpdatedBy and the insert sets CreatedDate/CreatedBy, both with the current UTC
    /// time.
    /// </summary>
    private static void SaveColor(System.Text.StringBuilder sb, Engine.General.SystemColor item, string userName)
    {
        sb.AppendLine($"IF EXISTS (SELECT 1 FROM Colors WHERE ColorID = '{item.ColorID}')");
        sb.AppendLine("BEGIN");
        sb.AppendLine($"UPDATE Colors SET ColorDescription = '{RemoveHarmfulSQLCharacters(item.ColorDescription)}', [Start] = '{item.StartColor}', [End] = '{item.EndColor}', UpdatedDate = '{DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture)}', UpdatedBy = '{RemoveHarmfulSQLCharacters(userName)}' WHERE ColorID = '{item.ColorID}'");
        sb.AppendLine("END");
        sb.AppendLine("ELSE");
        sb.AppendLine("BEGIN");
        sb.AppendLine($"INSERT INTO Colors (ColorID, ColorDescription, [Start], [End], CreatedDate, CreatedBy) VALUES ('{item.ColorID}', '{RemoveHarmfulSQLCharacters(item.ColorDescription)}', '{item.StartColor}', '{item.EndColor}', '{DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture)}', '{RemoveHarmfulSQLCharacters(userName)}')");
        sb.AppendLine("END");
    }

    /// <summary>
    /// Appends an update-or-insert for one palette keyed by PaletteID, with the same audit columns
    /// as SaveColor.
    /// </summary>
    private static void SavePalette(System.Text.StringBuilder sb, Engine.General.Palette item, string userName)
    {
        sb.AppendLine($"IF EXISTS (SELECT 1 FROM Palettes WHERE PaletteID = '{item.PaletteID}')");
        sb.AppendLine("BEGIN");
        sb.AppendLine($"UPDATE Palettes SET PaletteDescription = '{RemoveHarmfulSQLCharacters(item.PaletteDescription)}', IsStandardPalette = '{item.IsStandardPalette}', UpdatedDate = '{DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture)}', UpdatedBy = '{RemoveHarmfulSQLCharacters(userName)}' WHERE PaletteID = '{item.PaletteID}'");
        sb.AppendLine("END");
        sb.AppendLine("ELSE");
        sb.AppendLine("BEGIN");
        sb.AppendLine($"INSERT INTO Palettes (PaletteID, PaletteDescription, IsStandardPalette, CreatedDate, CreatedBy) VALUES ('{item.PaletteID}', '{RemoveHarmfulSQLCharacters(item.PaletteDescription)}', '{item.IsStandardPalette}', '{DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture)}', '{RemoveHarmfulSQLCharacters(userName)}')");
        sb.AppendLine("END");
    }

    /// <summary>
    /// Appends an insert for a palette-color link only when that (PaletteID, ColorID) pair is
    /// missing. Both key columns are the only data in the row, so an existing row needs no update.
    /// </summary>
    private static void SavePaletteColor(System.Text.StringBuilder sb, Engine.General.PaletteColor item, string userName)
    {
        sb.AppendLine($"IF NOT EXISTS (SELECT 1 FROM PaletteColors WHERE PaletteID = '{item.PaletteId}' AND ColorID = '{item.ColorId}')");
        sb.AppendLine("BEGIN");
        sb.AppendLine($"INSERT INTO PaletteColors (PaletteID, ColorID, CreatedDate, CreatedBy) VALUES ('{item.PaletteId}', '{item.ColorId}', '{DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture)}', '{RemoveHarmfulSQLCharacters(userName)}')");
        sb.AppendLine("END");
    }

    /// <summary>
    /// Returns a script that inserts the folder when its ID is missing. When NoLocalUpdate is
    /// false, it also adds an ELSE branch that updates the folder, but only if the stored row does
    /// not have SystemElementNoOverride = 1. With NoLocalUpdate true, an existing folder is left
    /// untouched.
    /// </summary>
    public static string SaveFolder(PellalixFolder folder, string? oldTimeStamp, bool ignoreTimeStamp, string folderId, bool isSystemElement)
    {
        if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start SaveFolder");

        StringBuilder sb = new StringBuilder("------------------------ Folder ---------------------------");
        sb.AppendLine();
        sb.AppendLine($"IF NOT EXISTS (SELECT 1 FROM Folders WHERE FolderID = '{folder.ID}')");
        sb.AppendLine("BEGIN");
        sb.AppendLine(InsertFolder(folder, folderId, isSystemElement, false));
        sb.AppendLine("END");
        if (!folder.NoLocalUpdate)
        {
            sb.AppendLine($"ELSE IF NOT EXISTS (SELECT 1 FROM Folders WHERE FolderID = '{folder.ID}' AND SystemElementNoOverride = 1)");
            sb.AppendLine("BEGIN");
            // InsertFolder and UpdateFolder return statement text, and that text is placed inside
            // the BEGIN/END blocks so it runs only in the chosen branch.
            sb.AppendLine(UpdateFolder(folder, oldTimeStamp, "", folderId, isSystemElement, false));
            sb.AppendLine("END");
        }
        if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End SaveFolder");
        return sb.ToString();
    }
}
