/*
 * Builds lists of framework elements from database rows. One part returns the reports that use an
 * input definition, with each report kept once and the list sorted by internal name. The other
 * part compares this provider's folder table with a target provider's table. Both tables get
 * status and per-side columns, rows found on both sides are marked by which side has the later
 * LastDate, and rows found only in the target are imported. The merged table is sorted by level
 * and turned into typed elements, each folder linked to a parent built earlier, and each folder is
 * then given its child folders and other child elements.
 */
using Microsoft.Extensions.Logging;
using Pellalix.Common;
using Pellalix.Common.Collections;
using Pellalix.Common.Utilities;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.ReportDefinition.Containers;
using LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.Image;
using LannoRio.Pellalix.Engine.ReportDefinition.Menu;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.TemplateGroup;
using LannoRio.Pellalix.Engine.Schemas.Database;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;

namespace LannoRio.Pellalix.Engine.Providers.Database
{
    public partial class FrameworkDbProvider: BaseSqlProvider, IDbProvider, global::Pellalix.Engine.Providers.Database.IPellalixFrameworkProvider
    {
        #region ReportsUsingInputDefinition
        /// <summary>
        /// Returns an empty collection, not null, when no statement is built or the query returns
        /// no table; any error is logged and rethrown.
        /// </summary>
        public ObservableCollection<Report> GetReportsUsingInputDefinition(string inputDefinitionId)
        {
            if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("Start GetReportsUsingInputDefinition"); }

            ObservableCollection<Report> returnValue = new ObservableCollection<Report>();
            try
            {
                string statement = SQLStatements.GetReportsUsingInputDefinition(inputDefinitionId);
                if (string.IsNullOrEmpty(statement))
                {
                    return returnValue;
                }

                // The parameter list is null, so the input definition ID reaches the database only
                // through the statement built above.
                DataTable dt = sqlQuery.ExecuteReadSQL(statement, QueryConnection, null);
                if (dt == null)
                {
                    return returnValue;
                }

                foreach (DataRow dr in dt.Rows)
                {
                    try
                    {
                        string reportId = GetDataRowField<String>(dr, "ReportId");
                        string internalName = GetDataRowField<String>(dr, "InternalName");
                        string displayName = GetDataRowField<String>(dr, "ReportName");

                        // A report that appears in several rows is kept once, with the values from
                        // its first row; for example rows with ReportId R1, R1, R2 give two
                        // reports.
                        if (!returnValue.Any(x => x.ID == reportId))
                        {
                            returnValue.Add(new Report()
                            {
                                ID = reportId,
                                Name = internalName,
                                Caption = displayName
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }

                // Sorting is by internal name (Name), not by the display caption, and it yields a
                // new collection rather than the one filled above.
                return returnValue.OrderBy(x => x.Name).ToObservableCollection();
            }
            catch (Exception ex)
            {
                log.LogError(ex, string.Empty);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("End GetReportsUsingInputDefinition"); }
            }
        }
        #endregion

        #region Compare
        #region Main
        /// <summary>
        /// Builds the compare tree of this provider against targetProvider; on failure the
        /// exception message is stored in SQLErrorMessage and the exception is rethrown.
        /// </summary>
        public List<IPellalixBaseElement> GetCompareFrameworksElements(FrameworkDbProvider targetProvider)
        {
            if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("Start GetCompareFrameworkElements"); }

            try
            {
                // The table comes back with lower Level values first. The parent lookup below
                // searches only elements that are already built, so a parent has to come before
                // its children in this order.
                DataTable dt = GetComparedFrameworks(targetProvider);

                List<IPellalixBaseElement> elements = new List<IPellalixBaseElement>();

                foreach (DataRow dr in dt.Rows)
                {
                    try
                    {
                        string entityType = GetDataRowField<String>(dr, "EntityType");

                        // Rows with a null or empty EntityType produce no element, and neither do
                        // rows whose type matches no case below, because the switch has no
                        // default.
                        if (String.IsNullOrEmpty(entityType))
                        {
                            continue;
                        }

                        string parentFolderID = string.Empty;

                        switch (entityType)
                        {
                            case "Folder":
                                {
                                    // Folders are filled field by field here, while every other
                                    // entity type goes through PopulateFolderProperties with
                                    // compare info.
                                    PellalixFolder item = new PellalixFolder();
                                    item.ID = GetDataRowField<String>(dr, "FolderID");
                                    item.Caption = GetDataRowField<String>(dr, "FolderCaption");

                                    // Item.Name is never set before this point for a new
                                    // PellalixFolder, so in practice the name comes from the
                                    // caption.
                                    if (string.IsNullOrEmpty(item.Name))
                                    {
                                        item.Name = item.Caption;
                                    }

                                    // The sort order is read as a nullable short, so a missing
                                    // value stays null.
                                    item.SortOrder = GetDataRowField<Nullable<short>>(dr, "FolderSortOrder");

                                    try
                                    {
                                        // A DefaultFolder value that isn't a PellalixEntityType
                                        // name is logged and falls back to None rather than
                                        // failing the whole compare.
                                        item.DefaultFolder = StringFunctions.StringToEnum<PellalixEntityType>(GetDataRowField<String>(dr, "DefaultFolder"));
                                    }
                                    catch (Exception ex)
                                    {
                                        log.LogError(ex, string.Empty);
                                        // When the stored value can't be converted, the folder
                                        // gets PellalixEntityType.Unknown.
                                        item.DefaultFolder = PellalixEntityType.Unknown;
                                    }

                                    parentFolderID = GetDataRowField<String>(dr, "ParentFolder");
                                    if (string.IsNullOrEmpty(parentFolderID) == true)
                                    {
                                        item.Folder = null;
                                    }
                                    else
                                    {
                                        // The match ignores case, so a ParentFolder of "abc" finds
                                        // a built element with ID "ABC". A parent that isn't built
                                        // yet leaves the folder at root level, with Folder set to
                                        // null.
                                        var parent = elements.Where(m => m.ID.ToLower() == parentFolderID.ToLower()).FirstOrDefault();
                                        if (parent != null)
                                        {
                                            item.Folder = parent.ID;
                                            // The match can be any element type; if it isn't a
                                            // PellalixFolder, ParentFolder becomes null while
                                            // Folder still holds the parent's ID.
                                            item.ParentFolder = parent as PellalixFolder;
                                        }
                                        else
                                        {
                                            item.Folder = null;
                                        }
                                    }

                                    // These per-side columns come from AddColumns; for rows found
                                    // in both databases, Compare copies the DB2 values in from the
                                    // target row.
                                    item.DB1LastDate = GetDateTimeDataRowField(dr, "DB1LastDate");
                                    item.DB2LastDate = GetDateTimeDataRowField(dr, "DB2LastDate");

                                    item.DB1UpdatedBy = GetDataRowField<String>(dr, "DB1UpdatedBy");
                                    item.DB2UpdatedBy = GetDataRowField<String>(dr, "DB2UpdatedBy");

                                    item.ShowCheckbox = true;

                                    item.IsSystemElement = GetDataRowField<Boolean>(dr, "IsSystemElement");
                                    item.SystemElementNoOverride = GetDataRowField<Boolean>(dr, "SystemElementNoOverride");

                                    string tempStatusCode = GetDataRowField<String>(dr, "StatusCode");

                                    // StatusCode holds one of the codes set by AddColumns or
                                    // Compare ("++", "--", "<-", "->", "=="), and TranslateStatus
                                    // maps it to the element's status.
                                    item.Status = TranslateStatus(tempStatusCode);

                                    elements.Add(item);
                                }
                                break;
                            case "Filter":
                                {
                                    Filter item = new Filter();
                                    // Like every non-folder case below, this reads the shared
                                    // fields through PopulateFolderProperties, passing the
                                    // elements built so far, and falls back to the caption when no
                                    // name was set.
                                    PopulateFolderProperties(item, dr, elements, includeCompareInfo: true);
                                    if (string.IsNullOrEmpty(item.Name))
                                    {
                                        item.Name = item.Caption;
                                    }

                                    elements.Add(item);
                                }
                                break;
                            case "ContextFilter":
                                {
                                    ContextFilter item = new ContextFilter();
                                    PopulateFolderProperties(item, dr, elements, includeCompareInfo: true);
                                    if (string.IsNullOrEmpty(item.Name))
                                    {
                                        item.Name = item.Caption;
                                    }

                                    elements.Add(item);
                                }
                                break;
                            case "DatabaseQuery":
                                {
                                    DatabaseQueryDefinition item = new DatabaseQueryDefinition();
                                    PopulateFolderProperties(item, dr, elements, includeCompareInfo: true);
                                    if (string.IsNullOrEmpty(item.Name))
                                    {
                                        item.Name = item.Caption;
                                    }

                                    elements.Add(item);
                                }
                                break;
                            case "Query":
                                {
                                    QueryDefinition item = new QueryDefinition();
                                    PopulateFolderProperties(item, dr, elements, includeCompareInfo: true);
                                    if (string.IsNullOrEmpty(item.Name))
                                    {
                                        item.Name = item.Caption;
                                    }

                                    elements.Add(item);
                                }
                                break;
                            case "Image":
                                {
                                    Image item = new Image();
                                    PopulateFolderProperties(item, dr, elements, includeCompareInfo: true);
                                    if (string.IsNullOrEmpty(item.Name))
                                    {
                                        item.Name = item.Caption;
                                    }

                                    elements.Add(item);
                                }
                                break;
                            case "Report":
                                {
                                    Report item = new Report();
                                    PopulateFolderProperties(item, dr, elements, includeCompareInfo: true);
                                    if (string.IsNullOrEmpty(item.Name))
                                    {
                                        item.Name = item.Caption;
                                    }

                                    elements.Add(item);
                                }
                                break;
                            case "AppInsightsQuery":
                                {
                                    AppInsightsQueryDefinition item = new AppInsightsQueryDefinition();
                                    PopulateFolderProperties(item, dr, elements, includeCompareInfo: true);
                                    if (string.IsNullOrEmpty(item.Name))
                                    {
                                        item.Name = item.Caption;
                                    }

                                    elements.Add(item);
                                }
                                break;
                            case "DaxQuery":
                                {
                                    DaxQueryDefinition item = new DaxQueryDefinition();
                                    PopulateFolderProperties(item, dr, elements, includeCompareInfo: true);
                                    if (string.IsNullOrEmpty(item.Name))
                                    {
                                        item.Name = item.Caption;
                                    }

                                    elements.Add(item);
                                }
                                break;
                            case "TileTemplate":
                                {
                                    TileTemplate item = new TileTemplate();
                                    PopulateFolderProperties(item, dr, elements, includeCompareInfo: true);
                                    if (string.IsNullOrEmpty(item.Name))
                                    {
                                        item.Name = item.Caption;
                                    }

                                    elements.Add(item);
                                }
                                break;
                            case "MenuGroup":
                                {
                                    MenuGroup item = new MenuGroup();
                                    PopulateFolderProperties(item, dr, elements, includeCompareInfo: true);
                                    if (string.IsNullOrEmpty(item.Name))
                                    {
                                        item.Name = item.Caption;
                                    }

                                    // Subdata holds this side's comma-separated menu IDs and
                                    // SubdataInTarget holds the target's list, as Compare arranged
                                    // them.
                                    string subData = GetDataRowField<string>(dr, "Subdata");
                                    string subDataInTarget = GetDataRowField<string>(dr, "SubdataInTarget");

                                    // When the target lists no menus, DeletedMenus is not assigned
                                    // at all.
                                    if (!string.IsNullOrWhiteSpace(subDataInTarget))
                                    {
                                        // Entries are trimmed and blank ones dropped, so "A, ,B,"
                                        // gives A and B.
                                        string[] subDataInTargetArray = subDataInTarget.Split(',').Select(x => x.Trim()).Where(x => !string.IsNullOrWhiteSpace(x)).ToArray();
                                        item.DeletedMenus = new List<Menu>();
                                        // Subdata is empty, for example, when Compare cleared it
                                        // for a MenuGroup found only in the target; then every
                                        // target menu is listed for deletion.
                                        if (string.IsNullOrWhiteSpace(subData))
                                        {
                                            // Add all target menus to be deleted
                                            foreach (var id in subDataInTargetArray)
                                            {
                                                item.DeletedMenus.Add(new Menu { ID = id });
                                            }
                                        }
                                        else
                                        {
                                            string[] subDataArray = subData.Split(',').Select(x => x.Trim()).Where(x => !string.IsNullOrWhiteSpace(x)).ToArray();
                                            // Only target menus missing from this side are listed.
                                            // For example, Subdata "A,B" and SubdataInTarget "A,C"
                                            // give one deleted menu, C. The comparison is exact
                                            // and case-sensitive.
                                            foreach (var id in subDataInTargetArray.Where(x => !subDataArray.Contains(x)))
                                            {
                                                item.DeletedMenus.Add(new Menu { ID = id });
                                            }
                                        }
                                    }
                                    elements.Add(item);
                                }
                                break;
                            case "ReportContainer":
                                {
                                    ReportContainer item = new ReportContainer();
                                    PopulateFolderProperties(item, dr, elements, includeCompareInfo: true);
                                    if (string.IsNullOrEmpty(item.Name))
                                    {
                                        item.Name = item.Caption;
                                    }

                                    elements.Add(item);
                                }
                                break;
                            case "TemplateGroup":
                                {
                                    TemplateGroup item = new TemplateGroup();
                                    PopulateFolderProperties(item, dr, elements, includeCompareInfo: true);
                                    if (string.IsNullOrEmpty(item.Name))
                                    {
                                        item.Name = item.Caption;
                                    }

                                    elements.Add(item);
                                }
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }

                // In this second pass all elements exist, so each folder gets its direct children:
                // elements whose Folder matches the folder's ID, ignoring case, other than the
                // folder itself.
                foreach (var element in elements)
                {
                    PellalixFolder fold = element as PellalixFolder;
                    if (fold != null)
                    {
                        var children = elements.Where(m => m.Folder != null && m.Folder.ToLower() == fold.ID.ToLower() && m.ID != fold.ID);
                        // The query is lazy and runs twice, once for Count and once for the loop.
                        // A folder with no children keeps whatever Folders and Children it already
                        // had, because neither is assigned.
                        if (children != null && children.Count() > 0)
                        {
                            ObservableCollectionEx<PellalixFolder> folds = new ObservableCollectionEx<PellalixFolder>();
                            ObservableCollectionEx<IPellalixBaseElement> subelements = new ObservableCollectionEx<IPellalixBaseElement>();
                            foreach (object child in children)
                            {
                                // This is an exact type test, so a type derived from
                                // PellalixFolder would land in Children rather than Folders.
                                if (child.GetType() == typeof(PellalixFolder))
                                {
                                    folds.Add(child as PellalixFolder);
                                }
                                else if (child is IPellalixBaseElement)
                                {
                                    subelements.Add(child as IPellalixBaseElement);
                                }
                                else
                                {
                                    // Shouldn't happened
                                    log.LogError("Unknown folder type read from the database.");
                                }
                            }
                            // Both collections are replaced whole, so they hold only children
                            // whose Folder was set during the first pass.
                            fold.Folders = folds;
                            fold.Children = subelements;
                        }
                    }
                }

                // The count covers every element built, not only folders.
                if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug($"Read {elements.Count.ToString()} folders from the database."); }

                return elements;
            }
            catch (Exception ex)
            {
                // The message is kept in SQLErrorMessage, and the exception still propagates to
                // the caller.
                SQLErrorMessage = Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("End GetCompareFrameworkElements"); }
            }
        }
        #endregion

        #region SubMain
        /// <summary>
        /// Loads the folder tables of both sides, merges the target table into this side's table,
        /// and returns a new table sorted for building the tree.
        /// </summary>
        private DataTable GetComparedFrameworks(FrameworkDbProvider targetFrameworkDbProvider)
        {
            DataTable mainDT = this.GetCompareFrameworksFolders();
            // FolderID becomes the key that Compare uses with Rows.Find; setting the key fails if
            // a FolderID is repeated or null.
            mainDT.PrimaryKey = new DataColumn[] { mainDT.Columns["FolderID"] };

            // The target table comes from calling the same method on the target provider.
            DataTable targetDT = targetFrameworkDbProvider.GetCompareFrameworksFolders();
            targetDT.PrimaryKey = new DataColumn[] { targetDT.Columns["FolderID"] };

            // Compare changes mainDT and returns it; the view sorts that table, and ToTable copies
            // its rows out in the sorted order.
            DataView dataView = this.Compare(mainDT, targetDT).DefaultView;
            // StatusOrder is a string column, so it sorts as text: "0" for rows found in both,
            // then "1" for rows only on this side, then "2" for rows only in the target.
            dataView.Sort = "Level ASC, FolderSortOrder, ParentFolder, FolderCaption, StatusOrder";

            return dataView.ToTable();
        }
        #endregion

        #region Utilities
        /// <summary>
        /// Copy items in table2 that are not present in table1 to table1.
        /// </summary>
        private DataTable Compare(DataTable table1, DataTable table2)
        {
            // This side's rows get "++" by default, so any row not matched below reads as present
            // only here; its DB1 columns mirror its own values.
            AddColumns(table1, "++", "Missing DB2", 1, true);
            // Target rows default to "--" with order 2, and their DB2 columns mirror their own
            // values; rows imported below carry these values along.
            AddColumns(table2, "--", "Missing DB1", 2, false);

            foreach (DataRow dr in table2.Rows)
            {
                // The lookup uses table1's primary key on FolderID.
                var table1Dr = table1.Rows.Find(dr["FolderID"]);
                if (table1Dr != null)
                {
                    DateTime table1LastDate = DateTime.MinValue;
                    DateTime table2LastDate = DateTime.MinValue;
                    try
                    {
                        // A LastDate that is DBNull or not a DateTime fails the cast and leaves
                        // MinValue, so a missing date counts as older than any real one. For
                        // example, DB1 null and DB2 set gives "->"; both null gives "==".
                        table1LastDate = (DateTime)table1Dr["LastDate"];
                    }
                    catch (Exception)
                    {

                    }
                    try
                    {
                        table2LastDate = (DateTime)dr["LastDate"];
                    }
                    catch(Exception)
                    {

                    }

                    // The element exists in both databases
                    if (table1LastDate > table2LastDate)
                    {
                        table1Dr["StatusCode"] = "<-";
                        table1Dr["StatusText"] = "Newest DB1";
                    }
                    else if (table1LastDate < table2LastDate)
                    {
                        table1Dr["StatusCode"] = "->";
                        table1Dr["StatusText"] = "Newest DB2";
                    }
                    else
                    {
                        table1Dr["StatusCode"] = "==";
                        table1Dr["StatusText"] = "Equal";
                    }
                    // Rows found in both get order 0, stored as "0" in the string column, which
                    // sorts them before rows found on one side only.
                    table1Dr["StatusOrder"] = 0;

                    // DB1_ContentName is filled only for rows found in both databases; every other
                    // row leaves it empty.
                    table1Dr["DB1_ContentName"] = table1Dr["ContentName"];

                    // table1's DB2 columns are plain columns, not expressions, so they can take
                    // the target's values here.
                    table1Dr["DB2LastDate"] = dr["LastDate"];
                    table1Dr["DB2CreatedDate"] = dr["CreatedDate"];
                    table1Dr["DB2UpdatedDate"] = dr["UpdatedDate"];
                    table1Dr["DB2UpdatedBy"] = dr["UpdatedBy"];

                    // The target's menu list is kept next to this side's list so that the element
                    // builder can work out which menus to delete.
                    if((string)table1Dr["EntityType"]== "MenuGroup")
                    {
                        table1Dr["SubdataInTarget"]= dr["Subdata"];
                    }    
                }
                else
                {
                    if ((string)dr["EntityType"] == "MenuGroup")
                    {
                        // For a MenuGroup found only in the target, its menus move to
                        // SubdataInTarget and Subdata is cleared, so each of them is later listed
                        // as deleted. This changes the target table's row before it is imported.
                        dr["SubdataInTarget"] = dr["Subdata"];
                        dr["Subdata"] = string.Empty;
                    }
                    // ImportRow copies the target row into table1, including its "--" status and
                    // order 2.
                    table1.ImportRow(dr); // Missing in table1
                }
            }
            return table1;
        }

        /// <summary>
        /// Adds thirteen compare columns to the table. Adding a name that already exists makes
        /// Columns.Add throw, so each table can go through this only once.
        /// </summary>
        private static void AddColumns(DataTable table, string statusCode, string statusText, int statusOrder, bool useDB1AsDefault)
        {
            DataColumn c_statusCode = new DataColumn("StatusCode", typeof(String));
            // The default fills this column for rows already in the table and for rows added
            // later.
            c_statusCode.DefaultValue = statusCode;

            DataColumn c_statusText = new DataColumn("StatusText", typeof(String));
            c_statusText.DefaultValue = statusText;

            // StatusOrder is stored as text even though it is passed in as an int.
            DataColumn c_statusOrder = new DataColumn("StatusOrder", typeof(String));
            c_statusOrder.DefaultValue = statusOrder.ToString();

            DataColumn c_db1ContentName = new DataColumn("DB1_ContentName", typeof(String));

            DataColumn c_db1LastDate;
            DataColumn c_db2LastDate;

            DataColumn c_db1CreatedDate;
            DataColumn c_db2CreatedDate;

            DataColumn c_db1UpdatedDate;
            DataColumn c_db2UpdatedDate;

            DataColumn c_db1UpdatedBy;
            DataColumn c_db2UpdatedBy;

            // On the chosen side, the four columns are read-only expressions that read the table's
            // own LastDate, CreatedDate, UpdatedDate and UpdatedBy, so those columns have to
            // exist. The other side's four columns are plain columns that Compare fills.
            if (useDB1AsDefault)
            {
                c_db1LastDate = new DataColumn("DB1LastDate", typeof(DateTime), "LastDate");
                c_db2LastDate = new DataColumn("DB2LastDate", typeof(DateTime));

                c_db1CreatedDate = new DataColumn("DB1CreatedDate", typeof(DateTime), "CreatedDate");
                c_db2CreatedDate = new DataColumn("DB2CreatedDate", typeof(DateTime));

                c_db1UpdatedDate = new DataColumn("DB1UpdatedDate", typeof(DateTime), "UpdatedDate");
                c_db2UpdatedDate = new DataColumn("DB2UpdatedDate", typeof(DateTime));

                c_db1UpdatedBy = new DataColumn("DB1UpdatedBy", typeof(String), "UpdatedBy");
                c_db2UpdatedBy = new DataColumn("DB2UpdatedBy", typeof(String));
            }
            else
            {
                c_db1LastDate = new DataColumn("DB1LastDate", typeof(DateTime));
                c_db2LastDate = new DataColumn("DB2LastDate", typeof(DateTime), "LastDate");

                c_db1CreatedDate = new DataColumn("DB1CreatedDate", typeof(DateTime));
                c_db2CreatedDate = new DataColumn("DB2CreatedDate", typeof(DateTime), "CreatedDate");

                c_db1UpdatedDate = new DataColumn("DB1UpdatedDate", typeof(DateTime));
                c_db2UpdatedDate = new DataColumn("DB2UpdatedDate", typeof(DateTime), "UpdatedDate");

                c_db1UpdatedBy = new DataColumn("DB1UpdatedBy", typeof(String));
                c_db2UpdatedBy = new DataColumn("DB2UpdatedBy", typeof(String), "UpdatedBy");
            }
            // Compare fills this column only for MenuGroup rows.
            DataColumn c_subdataInTarget = new DataColumn("SubdataInTarget", typeof(String));
            table.Columns.Add(c_statusCode);
            table.Columns.Add(c_statusText);
            table.Columns.Add(c_statusOrder);
            table.Columns.Add(c_db1ContentName);
            table.Columns.Add(c_db1LastDate);
            table.Columns.Add(c_db2LastDate);
            table.Columns.Add(c_db1CreatedDate);
            table.Columns.Add(c_db2CreatedDate);
            table.Columns.Add(c_db1UpdatedDate);
            table.Columns.Add(c_db2UpdatedDate);
            table.Columns.Add(c_db1UpdatedBy);
            table.Columns.Add(c_db2UpdatedBy);
            table.Columns.Add(c_subdataInTarget);
        }
        #endregion
        #endregion
    }
}
