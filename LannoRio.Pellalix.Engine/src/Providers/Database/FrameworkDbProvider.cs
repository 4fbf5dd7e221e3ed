/*
 * Reads schema listings, a build number, cache categories and saved query definitions from the
 * framework database, and deletes framework objects by dispatching on their entity type. All
 * database work goes through the inherited sqlQuery helper against QueryConnection. Schema
 * listings turn ADO.NET schema rows into Table, View, StoredProcedure and Column elements that
 * point back to this provider. The other read methods run statements built by SQLStatements and
 * map result rows with GetDataRowField. On failure the message is stored in SQLErrorMessage, and
 * the error is then either rethrown or reported by returning false.
 */
using GalaSoft.MvvmLight;
using Microsoft.Extensions.Logging;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.Query;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.ReportDefinition.Containers;
using LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.Image;
using LannoRio.Pellalix.Engine.ReportDefinition.Menu;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.TemplateGroup;
using LannoRio.Pellalix.Engine.Schemas;
using LannoRio.Pellalix.Engine.Schemas.Database;
using LannoRio.Pellalix.Engine.Schemas.Database.Entitites;
using Pellalix.Cache;
using Pellalix.Common;
using Pellalix.Common.Database;
using Pellalix.Common.Logging;
using Pellalix.Common.Olap;
using Pellalix.Common.Utilities;
using Pellalix.Engine.Providers.Database;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using Query = LannoRio.Pellalix.Engine.Query;

namespace LannoRio.Pellalix.Engine.Providers.Database
{
    public partial class FrameworkDbProvider : BaseSqlProvider, IDbProvider, IPellalixFrameworkProvider
    {
        public string UserName { get; set; }
        protected ILogger log;
        private const int DaysToCleanup = 14;
        private string _tmpLastSaved;
        private string _tmpLastSavedBy = string.Empty;
        private string _tmpLastSavedInVersion = string.Empty;
        private bool _tmpIsDirty = false;

        public enum FrameworkMode { General, Push };

        /// <summary>
        /// Backing field for GlobalVariables; null means the collection has not been loaded yet.
        /// </summary>
        private ObservableCollection<GlobalVariable> _globalVariables = null;
        /// <summary>
        /// Loaded on first read through GetGlobalVariables and then cached. Assigning null through
        /// the setter makes the next read load the collection again.
        /// </summary>
        public ObservableCollection<GlobalVariable> GlobalVariables
        {
            get
            {
                if (_globalVariables == null)
                {
                    _globalVariables = GetGlobalVariables();
                }
                return _globalVariables;
            }
            set { _globalVariables = value; }
        }
        /// <summary>
        /// Controls how GetQuery treats stored query XML. In General mode the XML goes through
        /// TranslateGlobalVariables before it is deserialized. In Push mode the stored XML is
        /// deserialized as it is.
        /// </summary>
        public FrameworkMode Mode = FrameworkMode.General;

        /// <summary>
        /// Leaves the logger and UserName unset and uses the base parameterless constructor. The
        /// methods below call log directly, so they depend on log having been assigned.
        /// </summary>
        public FrameworkDbProvider()
        {
        }

        /// <summary>
        /// Use when we want to work on Framework Providers only. 
        /// Use this contructor to for query the framework connection.  
        /// </summary>
        /// <param name="connection"></param>
        public FrameworkDbProvider(FrameworkQueryConnection connection, ISqlQuery sqlQuery, string userName)
            : base(connection, sqlQuery)
        {
            // The logger is created here so that every method below can check IsEnabled and write
            // debug and error entries through the same instance.
            log = Logging.LoggerFactory.CreateLogger<FrameworkDbProvider>();
            UserName = userName;
        }

        #region IDbProvider Members

        /// <summary>
        /// Gets all the tables in the Database
        /// </summary>
        /// <returns></returns>
        public List<SchemaBaseElement> GetTables()
        {
            // The array follows the ADO.NET "Tables" restriction order of catalog, schema, table
            // name and table type. Only the type slot is filled, so base tables from every schema
            // of the connected catalog are returned.
            string[] restrictionValues = new string[4];
            restrictionValues[3] = "BASE TABLE";
            List<SchemaBaseElement> schemaObjects = new List<SchemaBaseElement>();
            DataTable dataTable = sqlQuery.GetSchemaElements(QueryConnection, "Tables", restrictionValues);
            if (dataTable != null)
            {
                foreach (DataRow tableRow in dataTable.Rows)
                {
                    string name = tableRow["table_name"].ToString();
                    // Qualifying the name with its schema gives tables in different schemas
                    // distinct captions and unique names. For example, table Orders in schema
                    // sales becomes "sales.Orders".
                    var fullName = tableRow["table_schema"].ToString() + "." + name;
                    Table schemaTable = new Table();
                    schemaTable.Name = name;
                    schemaTable.Caption = fullName;
                    schemaTable.DatabaseName = QueryConnection.InitialCatalog;
                    schemaTable.DbProvider = this;
                    schemaTable.Description = fullName;
                    schemaTable.ImageKey = "Table";
                    schemaTable.UniqueName = fullName;
                    
                    schemaObjects.Add(schemaTable);
                }
            }
            // Sorting is by Caption, which is the schema-qualified name. Tables therefore come out
            // grouped by schema and then alphabetical within each schema. The Select is an
            // identity projection before ToList.
            return schemaObjects.OrderBy(x => x.Caption).Select(x => x).ToList();
        }

        /// <summary>
        /// Gets all the views in the Database
        /// </summary>
        /// <returns></returns>
        public List<SchemaBaseElement> GetViews()
        {
            // Uses the same "Tables" restriction layout as GetTables, but filters the type slot on
            // views.
            string[] restrictionValues = new string[4];
            restrictionValues[3] = "VIEW";
            List<SchemaBaseElement> schemaObjects = new List<SchemaBaseElement>();
            DataTable dataTable = sqlQuery.GetSchemaElements(QueryConnection, "Tables", restrictionValues);
            if (dataTable != null)
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    // Unlike tables, views keep the bare table_name for Name, Caption, Description
                    // and UniqueName, with no schema prefix. The sort at the end is therefore
                    // purely by view name.
                    string name = row["table_name"].ToString();
                    var view = new View();
                    view.Name = name;
                    view.Caption = name;
                    view.DatabaseName = QueryConnection.InitialCatalog;
                    view.DbProvider = this;
                    view.Description = name;
                    view.ImageKey = "View";
                    view.UniqueName = name;
                    schemaObjects.Add(view);
                }
            }
            return schemaObjects.OrderBy(x => x.Caption).Select(x => x).ToList();
        }

        /// <summary>
        /// Gets all the stored procedures in the Database
        /// </summary>
        /// <returns></returns>
        public List<SchemaBaseElement> GetStoredProcedures()
        {
            // All four restrictions are left null, so the "Procedures" schema collection is read
            // without any catalog, schema or name filter.
            string[] restrictionValues = new string[4];
            List<SchemaBaseElement> schemaObjects = new List<SchemaBaseElement>();
            DataTable dataTable = sqlQuery.GetSchemaElements(QueryConnection, "Procedures", restrictionValues);
            if (dataTable != null)
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    // Procedures are identified by the specific_name column of the schema row.
                    // That value also serves as the caption, description and unique name.
                    string name = row["specific_name"].ToString();
                    var storedProcedure = new StoredProcedure();
                    storedProcedure.Name = name;
                    storedProcedure.Caption = name;
                    storedProcedure.DatabaseName = QueryConnection.InitialCatalog;
                    storedProcedure.DbProvider = this;
                    storedProcedure.Description = name;
                    storedProcedure.ImageKey = "StoredProcedure";
                    storedProcedure.UniqueName = name;
                    schemaObjects.Add(storedProcedure);
                }
            }
            return schemaObjects.OrderBy(x => x.Caption).Select(x => x).ToList();
        }

        /// <summary>
        /// Lists the columns of one table or view. Each column gets a caption that includes its
        /// data type and, when present, its length. The result keeps the order in which the schema
        /// query returns the rows and is not sorted.
        /// </summary>
        public List<SchemaBaseElement> GetColumns(string tableView)
        {
            // Restricts the search to the current catalog and the given table name while leaving
            // schema and column name open. If the same table name exists in several schemas, the
            // columns of all of them are returned.
            string[] restrictionValues = { QueryConnection.InitialCatalog, null, tableView, null };
            DataTable dataTable = sqlQuery.GetSchemaElements(QueryConnection, "Columns", restrictionValues);
            List<SchemaBaseElement> listSchemaBaseElements = new List<SchemaBaseElement>();
            if (dataTable != null)
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    string columnName = row["column_name"].ToString();
                    string dataType = row["data_type"].ToString();
                    string characterMaximumLength = row["character_maximum_length"].ToString();
                    string description = columnName;
                    // The length is shown only when both the type and the length are present and
                    // the length is not -1. For example, Name with nvarchar and 50 becomes "Name
                    // (nvarchar 50)". An int column with an empty length becomes "Id (int)". A
                    // column with length -1 shows only its type.
                    if (!String.IsNullOrEmpty(dataType) && !String.IsNullOrEmpty(characterMaximumLength) && characterMaximumLength != "-1")
                        description = description + " (" + dataType + " " + characterMaximumLength + ")";
                    else if (!String.IsNullOrEmpty(dataType))
                        description = description + " (" + dataType + ")";
                    var column = new Column();
                    column.Name = columnName;
                    column.Caption = description;
                    column.DatabaseName = QueryConnection.InitialCatalog;
                    column.DbProvider = this;
                    column.Description = description;
                    column.ImageKey = "Column";
                    column.UniqueName = columnName;
                    listSchemaBaseElements.Add(column);
                }
            }
            return listSchemaBaseElements;
        }

        /// <summary>
        /// Reads a single BuildNumber value from the framework database. It returns null when there
        /// is no statement, no result table, or a row count other than exactly one. It returns an
        /// empty string when the build-number view does not exist, and rethrows all other failures
        /// after setting SQLErrorMessage.
        /// </summary>
        public string GetBuildNumber()
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start GetBuildNumber");
            try
            {
                string sqlStatement = SQLStatements.GetBuildNumber();
                // This check runs after the statement is built but before anything is executed.
                // The exception it throws is caught by the generic handler below, which records it
                // in SQLErrorMessage and rethrows it.
                if (QueryConnection == null)
                {
                    throw new Exception("Cannot execute SQL without a valid query connection. The query connection is null.");
                }

                if (String.IsNullOrEmpty(sqlStatement))
                {
                    return null;
                }

                DataTable dt = sqlQuery.ExecuteReadSQL(sqlStatement, QueryConnection, null, 0);
                if (dt == null)
                    return null;

                // Zero rows or several rows are both treated as "no build number" rather than as
                // an error.
                if (dt.Rows.Count != 1)
                    return null;

                DataRow row = dt.Rows[0];
                try
                {
                    string buildNumber = GetDataRowField<string>(row, "BuildNumber");
                    if (log.IsEnabled(LogLevel.Debug))
                        log.LogDebug("Read BuildNumber " + buildNumber.ToString() + " from the database.");
                    return buildNumber;
                }
                catch (Exception ex)
                {
                    log.LogError(ex, string.Empty);
                    throw;
                }
            }
            catch (SqlException sex)
            {
                // A database without the build-number view is treated as having an empty build
                // number. This lets callers tell a missing view (empty string) apart from no
                // usable row (null).
                if (sex.Message.Contains("Invalid object name 'dbo.vBuildNumber'"))
                {
                    return string.Empty;
                }
                // Any other SQL error is recorded in SQLErrorMessage before being rethrown, so
                // callers can read the message after catching.
                SQLErrorMessage = sex.Message;
                throw sex;
            }
            catch (Exception ex)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End GetBuildNumber");
            }
        }

        /// <summary>
        /// Deletes an object from the database. 
        /// The type of the object passed to the method will determine its action.
        /// </summary>
        /// <param name="provider">The provider used to delete the object</param>
        /// <param name="objectToUpdate">An Object implements ITraceabilityObject</param>
        /// <returns>A boolean to indicate if the action was successful or not</returns>
        public bool DeleteObjectFromTarget(FrameworkDbProvider provider, IPellalixBaseElement objectToUpdate)
        {
            try
            {
                switch (objectToUpdate.EntityType)
                {
                    case PellalixEntityType.Query:
                        // For the generic Query entity type, the concrete class is compared
                        // exactly with GetType(). A subclass of one of these four definition types
                        // therefore matches none of the branches.
                        if (objectToUpdate.GetType() == typeof(QueryDefinition))
                        {
                            if (!provider.DeleteQuery(objectToUpdate as QueryDefinition))
                            {
                                SQLErrorMessage = "Could not delete Query";
                                return false;
                            }
                        }
                        else if (objectToUpdate.GetType() == typeof(DatabaseQueryDefinition))
                        {
                            if (!provider.DeleteQuery(objectToUpdate as DatabaseQueryDefinition))
                            {
                                SQLErrorMessage = "Could not delete DatabaseQuery";
                                return false;
                            }
                        }
                        else if (objectToUpdate.GetType() == typeof(AppInsightsQueryDefinition))
                        {
                            if (!provider.DeleteQuery(objectToUpdate as AppInsightsQueryDefinition))
                            {
                                SQLErrorMessage = "Could not delete AppInsightsQuery";
                                return false;
                            }
                        }
                        else if (objectToUpdate.GetType() == typeof(DaxQueryDefinition))
                        {
                            if (!provider.DeleteQuery(objectToUpdate as DaxQueryDefinition))
                            {
                                SQLErrorMessage = "Could not delete DaxQuery";
                                return false;
                            }
                        }
                        // The success message is written after the type checks for every Query
                        // entity, whichever branch ran.
                        objectToUpdate.Message = objectToUpdate.Caption + " DELETED!";
                        break;
                    // The dedicated query entity types cast with "as". An object whose class does
                    // not match reaches the delete call as null.
                    case PellalixEntityType.DatabaseQuery:
                        if (!provider.DeleteQuery(objectToUpdate as DatabaseQueryDefinition))
                        {
                            SQLErrorMessage = "Could not delete DatabaseQuery";
                            return false;
                        }
                        objectToUpdate.Message = objectToUpdate.Caption + " DELETED!";
                        break;
                    case PellalixEntityType.AppInsightsQuery:
                        if (!provider.DeleteQuery(objectToUpdate as AppInsightsQueryDefinition))
                        {
                            SQLErrorMessage = "Could not delete AppInsightsQuery";
                            return false;
                        }
                        objectToUpdate.Message = objectToUpdate.Caption + " DELETED!";
                        break;
                    case PellalixEntityType.DaxQuery:
                        if (!provider.DeleteQuery(objectToUpdate as DaxQueryDefinition))
                        {
                            SQLErrorMessage = "Could not delete DaxQuery";
                            return false;
                        }
                        objectToUpdate.Message = objectToUpdate.Caption + " DELETED!";
                        break;
                    case PellalixEntityType.Report:
                        if (!provider.DeleteReport(objectToUpdate as Report))
                        {
                            SQLErrorMessage = "Could not delete Report";
                            return false;
                        }
                        objectToUpdate.Message = objectToUpdate.Caption + " DELETED!";
                        break;
                    case PellalixEntityType.ReportContainer:
                        if (!provider.DeleteReportContainer(objectToUpdate as ReportContainer))
                        {
                            SQLErrorMessage = "Could not delete ReportContainer";
                            return false;
                        }
                        objectToUpdate.Message = objectToUpdate.Caption + " DELETED!";
                        break;
                    case PellalixEntityType.MenuGroup:
                        if (!provider.DeleteMenuGroup(objectToUpdate as MenuGroup))
                        {
                            SQLErrorMessage = "Could not delete MenuGroup";
                            return false;
                        }
                        objectToUpdate.Message = objectToUpdate.Caption + " DELETED!";
                        break;
                    case PellalixEntityType.Menu:
                        if (!provider.DeleteMenu(objectToUpdate as Menu))
                        {
                            SQLErrorMessage = "Could not delete Menu";
                            return false;
                        }
                        objectToUpdate.Message = objectToUpdate.Caption + " DELETED!";
                        break;
                    case PellalixEntityType.Filter:
                        if (!provider.DeleteFilter(objectToUpdate as Filter))
                        {
                            SQLErrorMessage = "Could not delete Filter";
                            return false;
                        }
                        objectToUpdate.Message = objectToUpdate.Caption + " DELETED!";
                        break;
                    case PellalixEntityType.ContextFilter:
                        if (!provider.DeleteContextFilter(objectToUpdate as ContextFilter))
                        {
                            SQLErrorMessage = "Could not delete ContextFilter";
                            return false;
                        }
                        objectToUpdate.Message = objectToUpdate.Caption + " DELETED!";
                        break;
                    case PellalixEntityType.TileTemplate:
                        if (!provider.DeleteTileTemplate(objectToUpdate as TileTemplate))
                        {
                            SQLErrorMessage = "Could not delete TileTemplate";
                            return false;
                        }
                        objectToUpdate.Message = objectToUpdate.Caption + " DELETED!";
                        break;
                    case PellalixEntityType.Image:
                        if (!provider.DeleteImage(objectToUpdate as Image))
                        {
                            SQLErrorMessage = "Could not delete Image";
                            return false;
                        }
                        objectToUpdate.Message = objectToUpdate.Caption + " DELETED!";
                        break;
                    case PellalixEntityType.TemplateGroup:
                        if (!provider.DeleteTemplateGroup(objectToUpdate as TemplateGroup))
                        {
                            SQLErrorMessage = "Could not delete TemplateGroup";
                            return false;
                        }
                        objectToUpdate.Message = objectToUpdate.Caption + " DELETED!";
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception from a delete call is turned into a boolean failure. Its text goes
                // into SQLErrorMessage and the full exception goes to the log.
                SQLErrorMessage = Functions.GetExceptionMessage(ex);
                log.LogError(ex, string.Empty);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gets the Cache Categories for all the given connections, without duplicate keys.
        /// </summary>
        /// <param name="connections"></param>
        /// <returns></returns>
        public ObservableCollection<CacheCategory> GetCacheCategories(ObservableCollection<QueryConnection> connections)
        {
            // Merges the categories of all connections into one collection. When two connections
            // produce the same Key, the category from the earlier connection in the sequence is
            // kept.
            ObservableCollection<CacheCategory> categories = new ObservableCollection<CacheCategory>();

            foreach (var connection in connections)
            {
                ObservableCollection<CacheCategory> categoriesForConnection = GetCacheCategoriesForConnection(connection);

                // The per-connection call returns null when no statement is built for a
                // connection. Such connections add nothing and do not stop the loop.
                if (categoriesForConnection != null)
                {
                    foreach (var item in categoriesForConnection)
                    {
                        // The duplicate check scans the collection built so far, so its cost grows
                        // with the number of categories already added.
                        if (!categories.Any(x => x.Key == item.Key))
                        {
                            categories.Add(item);
                        }
                    }
                }
            }

            return categories;
        }

        /// <summary>
        /// Gets the Cache Categories for a connection definition.
        /// </summary>
        /// <param name="connection"></param>
        /// <returns></returns>
        public ObservableCollection<CacheCategory> GetCacheCategoriesForConnection(QueryConnection connection)
        {
            // Builds one cache category per row returned by the framework database for the given
            // connection. Each category has a Key made from the connection ID and cube name, and
            // an eviction Url on the server of this provider's QueryConnection. Note that the SQL
            // runs on this provider's QueryConnection, not on the connection passed in.
            ObservableCollection<CacheCategory> results = new ObservableCollection<CacheCategory>();
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start GetCacheCategoriesForConnection");
            try
            {
                // The statement is built from the ID and ServerType of the connection that was
                // passed in. It is then executed on this provider's own QueryConnection, which is
                // checked for null only after the statement is built.
                string sqlStatement = SQLStatements.GetCacheCategories(connection.ID, connection.ServerType);
                if (QueryConnection == null)
                {
                    throw new Exception("Cannot execute SQL without a valid query connection. The query connection is null.");
                }

                if (String.IsNullOrEmpty(sqlStatement))
                {
                    // Returns null rather than an empty collection when no statement is available.
                    // GetCacheCategories relies on that null to skip the connection.
                    return null;
                }

                DataTable dt = sqlQuery.ExecuteReadSQL(sqlStatement, QueryConnection, null, 0);
                // A null result table yields an empty collection, unlike the empty-statement case
                // above.
                if (dt == null)
                    return results;

                foreach (DataRow row in dt.Rows)
                {
                    try
                    {
                        string cubeName = GetDataRowField<string>(row, "CubeName");

                        try
                        {
                            // A blank cube name gives a key that is just the connection ID.
                            // Otherwise the key is the ID and the cube name joined by an
                            // underscore; for example, ID Sales with cube Orders gives
                            // "Sales_Orders".
                            string key = string.IsNullOrWhiteSpace(cubeName) ? connection.ID : connection.ID + "_" + cubeName;
                            // Trailing slashes are removed from DataSource so that the appended
                            // eviction path does not begin with a doubled slash. The key is
                            // appended to the query string as it is.
                            string url = DataSource.TrimEnd('/') + "/rp/pellalix/api/data/cache/evictdatacache?category=" + key;
                            CacheCategory category = new CacheCategory() { Key = key, Url = url, DisableCacheEvictionBasedOnDataLastUpdate = connection.DisableCacheEvictionBasedOnDataLastUpdate };
                            results.Add(category);
                        }
                        catch(Exception ex)
                        {
                            // A failure while building one category is logged with the connection
                            // ID and skips only that row. The remaining rows are still processed.
                            log.LogError(ex, "GetCacheCategoriesForConnection failed to create result for {ConnectionId}", connection.ID);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures while reading the CubeName field are logged and rethrown. The
                        // outer handlers then record the message in SQLErrorMessage.
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }
                return results;
            }
            catch (SqlException sex)
            {
                SQLErrorMessage = sex.Message;
                throw sex;
            }
            catch (Exception ex)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End GetCacheCategoriesForConnection");
            }
        }


        #endregion

        /// <summary>
        /// Gets the value for the DataSource from the selected server.
        /// </summary>
        public string DataSource
        {
            // Yields the server of the current QueryConnection, or an empty string when none is
            // set. GetCacheCategoriesForConnection uses it as the base of its eviction URLs.
            get
            {
                if (QueryConnection == null)
                {
                    return string.Empty;
                }
                return QueryConnection.Server;
            }
        }

        /// <summary>
        /// Gets an Query Definition based on the Query ID.
        /// This method will assign a connection to the definition.
        /// </summary>
        /// <param name="queryID"></param>
        /// <returns>An Query Definition</returns>
        public CommonQueryDefinition GetQuery(string queryID)
        {
            // Passing null connections means the loaded definition is returned without a
            // Connection assigned.
            return GetQuery(queryID, null);
        }

        /// <summary>
        /// Gets an Query Definition based on the Query ID.
        /// This method will also connect it to the connection in the connections collection with the same id.
        /// </summary>
        /// <param name="queryID"></param>
        /// <param name="connections"></param>
        /// <returns>An Query Definition</returns>
        public CommonQueryDefinition GetQuery(string queryID, IEnumerable<QueryConnection> connections)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start GetQuery");
            try
            {
                // Unlike GetBuildNumber, this null check happens before the statement is built.
                // The exception is still recorded by the outer catch before it is rethrown.
                if (QueryConnection == null)
                {
                    throw new Exception("Cannot execute SQL without a valid query connection. The query connection is null.");
                }

                string sqlStatement = SQLStatements.GetQuery(queryID);
                if (String.IsNullOrEmpty(sqlStatement))
                {
                    return null;
                }

                DataTable dt = sqlQuery.ExecuteReadSQL(sqlStatement, QueryConnection, null, 0);
                if (dt == null)
                    return null;


                // Only the first row is used, because its body returns or throws. Any further rows
                // for the same ID are ignored.
                foreach (DataRow row in dt.Rows)
                {
                    try
                    {
                        string queryXml = GetDataRowField<string>(row, "QueryXML");

                        string folderId = GetDataRowField<string>(row, "FolderID");
                        string queryType = GetDataRowField<string>(row, "QueryTypeID");
                        // The update time is formatted as a string with 24-hour time and
                        // millisecond precision before being stored in LastSaved.
                        string lastSaved = String.Format("{0:yyyy-MM-dd HH:mm:ss.fff}", GetDateTimeDataRowField(row, "UpdatedDate"));
                        bool isSystemElement = GetDataRowField<bool>(row, "IsSystemElement");
                        // SystemElementNoOverride is read as a nullable bool, while
                        // IsSystemElement and Hidden are read as plain bools.
                        bool? systemElementNoOverride = GetDataRowField<bool?>(row, "SystemElementNoOverride");
                        bool hidden = GetDataRowField<bool>(row, "Hidden");

                        CommonQueryDefinition definition = null;

                        // The stored QueryTypeID string is parsed into the QueryType enum, and
                        // that enum chooses which definition class the XML is deserialized into.
                        QueryType iQueryType = Utilities.StringToEnum<QueryType>(queryType);

                        // The XML is translated before deserialization, so the deserialized
                        // definition already reflects the global variable translation in General
                        // mode.
                        if (Mode == FrameworkMode.General)
                        {
                            TranslateGlobalVariables(ref queryXml);
                        }

                        if (iQueryType == QueryType.MDX)
                        {
                            QueryDefinition queryDefinition = StringFunctions.Deserialize<QueryDefinition>(queryXml);
                            queryDefinition.Folder = folderId;
                            queryDefinition.LastSaved = lastSaved;
                            queryDefinition.IsSystemElement = isSystemElement;
                            queryDefinition.SystemElementNoOverride = systemElementNoOverride;
                            definition = queryDefinition;
                        }
                        else if (iQueryType == QueryType.SQL)
                        {
                            DatabaseQueryDefinition queryDefinition = StringFunctions.Deserialize<DatabaseQueryDefinition>(queryXml);
                            queryDefinition.Folder = folderId;
                            queryDefinition.LastSaved = lastSaved;
                            queryDefinition.IsSystemElement = isSystemElement;
                            queryDefinition.SystemElementNoOverride = systemElementNoOverride;
                            definition = queryDefinition;
                        }
                        else if (iQueryType == QueryType.API)
                        {
                            DatabaseQueryDefinition queryDefinition = StringFunctions.Deserialize<DatabaseQueryDefinition>(queryXml);
                            queryDefinition.Folder = folderId;
                            queryDefinition.LastSaved = lastSaved;
                            queryDefinition.IsSystemElement = isSystemElement;
                            queryDefinition.SystemElementNoOverride = systemElementNoOverride;
                            definition = queryDefinition;
                        }
                        else if (iQueryType == QueryType.AppInsight)
                        {
                            AppInsightsQueryDefinition queryDefinition = StringFunctions.Deserialize<AppInsightsQueryDefinition>(queryXml);
                            queryDefinition.Folder = folderId;
                            queryDefinition.LastSaved = lastSaved;
                            queryDefinition.IsSystemElement = isSystemElement;
                            queryDefinition.SystemElementNoOverride = systemElementNoOverride;
                            definition = queryDefinition;
                        }
                        else if (iQueryType == QueryType.DAX)
                        {
                            DaxQueryDefinition queryDefinition = StringFunctions.Deserialize<DaxQueryDefinition>(queryXml);
                            queryDefinition.Folder = folderId;
                            queryDefinition.LastSaved = lastSaved;
                            queryDefinition.IsSystemElement = isSystemElement;
                            queryDefinition.SystemElementNoOverride = systemElementNoOverride;
                            definition = queryDefinition;
                        }

                        #region Hidden Field
                        // Hidden is applied after the type branches so that it is set the same way
                        // for every definition class.
                        definition.Hidden = hidden;
                        #endregion

                        if (connections != null)
                        {
                            // SingleOrDefault leaves Connection null when no connection has the
                            // definition's ConnectionID. It throws if several connections share
                            // that ID, and the throw is logged and rethrown through both catch
                            // blocks.
                            var connection = connections.SingleOrDefault(x => x.ID == definition.ConnectionID);
                            definition.Connection = connection;
                        }

                        // Link Query object (Measures, MembersCollections, Set) with its definition.
                        if (definition.IsMDXQuery)
                            LinkQueryObjects(definition as QueryDefinition);

                        // The report entries are built from tuples and carry only ID, Caption,
                        // Name and Hidden. They are not full reports loaded from the database.
                        var reportsWithQuery = GetReportsWithQueryKvp(definition.ID);
                        foreach (var reportWithQuery in reportsWithQuery)
                        {
                            var report = new Report()
                            {
                                ID = reportWithQuery.Item1,
                                Caption = reportWithQuery.Item2,
                                Name = reportWithQuery.Item3,
                                Hidden = reportWithQuery.Item6,
                            };

                            definition.Reports.Add(report);
                        }
                        if (log.IsEnabled(LogLevel.Debug))
                            log.LogDebug("Read query " + queryID + " from the database.");
                        return definition;
                    }
                    catch (Exception ex)
                    {
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }
                // Reached only when the result table has no rows, meaning no stored query has the
                // given ID.
                return null;
            }
            catch (Exception ex)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End GetQuery");
            }
        }

        private void LinkQueryObjects(QueryDefinition definition)
        {
        }
    }
}
