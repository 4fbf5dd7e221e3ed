/*
 * Loads, saves and deletes three kinds of stored definitions (global variables, input definitions
 * and map presenter layers) for the framework database provider, and finds the reports that use a
 * given map layer. Each operation gets its SQL text from SQLStatements, runs it through sqlQuery,
 * and builds model objects from DataTable rows with GetDataRowField. An empty SQL string stops an
 * operation early, with null, false or an empty result depending on the method. Save methods send
 * items marked ReadyToBeDeleted to the matching delete method and otherwise pick insert or update
 * from IsNew. Failures write their text to the shared SQLErrorMessage; the read methods and the
 * global variable saves rethrow, while the deletes and the input and layer saves return false.
 */
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.Schemas.Database;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Extensions.Logging;
using Pellalix.Common;
using Pellalix.Common.Olap;
using Pellalix.Common.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json;
using LannoRio.Pellalix.Engine.Providers.Database;
using Pellalix.Engine.Providers.Database;
namespace LannoRio.Pellalix.Engine.Providers.Database
{
    public partial class FrameworkDbProvider : BaseSqlProvider, IDbProvider, IPellalixFrameworkProvider
    {
        /// <summary>
        /// Reads every global variable through the connection passed in, which arrives under the
        /// parameter name GlobalVariable. Rows become GlobalVariable objects keyed by VariableID.
        /// The result is null when no SQL is produced, an empty list when the query yields no
        /// table, and otherwise one entry per distinct ID, all marked clean.
        /// </summary>
        public ObservableCollection<GlobalVariable> GetGlobalVariables(QueryConnection GlobalVariable)
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start GetGlobalVariables");

            string sqlQ = "";
            try
            {
                // An empty ID asks the statement builder for the unfiltered list;
                // GetGlobalVariable calls the same builder with one specific ID.
                sqlQ = SQLStatements.GetGlobalVariables(string.Empty);

                // Callers must handle null here as well as the empty collection returned further
                // down when the table is null.
                if (String.IsNullOrEmpty(sqlQ)) return null;

                ObservableCollection<GlobalVariable> listOfGlobalVariable = new ObservableCollection<GlobalVariable>();

                // Runs against the connection given by the caller, not the provider's
                // QueryConnection property that the other methods in this file use.
                DataTable dt = sqlQuery.ExecuteReadSQL(sqlQ, GlobalVariable, null, 0);

                if (dt == null) return listOfGlobalVariable;

                foreach (DataRow dr in dt.Rows)
                {
                    try
                    {
                        string VariableID = GetDataRowField<string>(dr, "VariableID");
                        string VariableDescription = GetDataRowField<string>(dr, "VariableDescription");
                        string VariableValue = GetDataRowField<string>(dr, "VariableValue");
                        string Variabletype = GetDataRowField<string>(dr, "Variabletype");

                        DateTime CreatedDate = GetDataRowField<DateTime>(dr, "CreatedDate");
                        string CreatedBy = GetDataRowField<string>(dr, "CreatedBy");
                        DateTime UpdatedDate = GetDataRowField<DateTime>(dr, "UpdatedDate");
                        string UpdatedBy = GetDataRowField<string>(dr, "UpdatedBy");

                        // Rows are merged by VariableID and the first row wins, so later
                        // duplicates are skipped entirely. For example, rows A (value 1), A (value
                        // 2) and B give two variables, with A holding value 1.
                        GlobalVariable vg = listOfGlobalVariable.Where(p => p.ID == VariableID).FirstOrDefault();
                        if (vg == null)
                        {
                            vg = new GlobalVariable(VariableID);

                            vg.VariableDescription = VariableDescription;
                            vg.VariableValue = VariableValue;
                            try
                            {
                                // A type string that does not parse is only logged, so the
                                // variable keeps the VariableType it got from its constructor and
                                // is still added to the list.
                                vg.VariableType = Variabletype.StringToEnum<GlobalVariableType>();
                            }
                            catch (Exception eType)
                            {
                                log.LogError(eType, string.Empty);
                            }

                            listOfGlobalVariable.Add(vg);
                        }
                    }
                    catch (Exception E)
                    {
                        // Any other failure on a row stops the whole load; the outer catch records
                        // the message and rethrows it to the caller.
                        log.LogError(E, string.Empty);
                        throw;
                    }
                }

                foreach (GlobalVariable vg in listOfGlobalVariable)
                {
                    // Cleared only after every row is mapped, so variables fresh from the database
                    // start in the unmodified state.
                    vg.IsDirty = false;
                }

                // The IsEnabled guard keeps the count string from being built when debug logging
                // is off.
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Read " + listOfGlobalVariable.Count + " globalVariables from the database.");


                return listOfGlobalVariable;
            }
            catch (Exception eGlobalVariable)
            {
                // SQLErrorMessage is provider-wide state that the next failing call overwrites, so
                // read it right after the failure.
                SQLErrorMessage = eGlobalVariable.GetExceptionMessage();
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End GetGlobalVariables");
            }
        }

        /// <summary>
        /// Persists one global variable and returns whether it was written. Deletion, insert and
        /// update all go through here, chosen from Status and IsNew. Exceptions are recorded in
        /// SQLErrorMessage and rethrown rather than turned into false.
        /// </summary>
        public bool SaveGlobalVariable(GlobalVariable GlobalVariable)
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start SaveGlobalVariable");

            string sqlEX = "";
            try
            {
                // Runs before the deletion check, so an item marked for deletion must also pass
                // version validation.
                ValidateVersionElement(GlobalVariable);

                if (GlobalVariable.Status == PellalixBaseElementStatus.ReadyToBeDeleted)
                {
                    // Returns straight away with the delete result; IsNew is left untouched on
                    // this path.
                    return DeleteGlobalVariable(GlobalVariable);
                }

                if (GlobalVariable.IsNew)
                {
                    sqlEX = SQLStatements.InsertGlobalVariable(GlobalVariable, this.UserName);
                }
                else
                {
                    // Updates also pass _tmpLastSaved, which is provider state and not a property
                    // of the variable being saved.
                    sqlEX = SQLStatements.UpdateGlobalVariable(GlobalVariable, this._tmpLastSaved, this.UserName);
                }

                if (String.IsNullOrEmpty(sqlEX)) return false;

                // The write goes through SaveVersionElement instead of a direct ExecuteWriteSQL,
                // unlike the input definition and map layer saves below.
                bool Saved = SaveVersionElement(GlobalVariable, sqlEX);

                if (Saved)
                {
                    // Cleared only after a successful save, so the next save of the same object
                    // builds an update instead of a second insert.
                    GlobalVariable.IsNew = false;
                }

                return Saved;
            }
            catch (Exception eGlobalVariable)
            {
                SQLErrorMessage = eGlobalVariable.GetExceptionMessage();
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End SaveGlobalVariable");
            }
        }

        /// <summary>
        /// Saves each variable in the collection's order through SaveGlobalVariable, so deletions
        /// and inserts are handled per item. The first exception stops the remaining items and is
        /// recorded and rethrown; otherwise the method returns true.
        /// </summary>
        public bool SaveGlobalVariables(System.Collections.ObjectModel.ObservableCollection<GlobalVariable> globalVariables)
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start SaveGlobalVariables");

            try
            {
                foreach (GlobalVariable GlobalVariable in globalVariables)
                {
                    SaveGlobalVariable(GlobalVariable);
                }

                return true;
            }
            catch (Exception eGlobalVariable)
            {
                SQLErrorMessage = eGlobalVariable.GetExceptionMessage();
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End SaveGlobalVariables");
            }
        }

        /// <summary>
        /// Reads one global variable by ID through QueryConnection. Returns null for an empty ID,
        /// for missing SQL, for a null table or for zero rows, without touching the database in the
        /// first case.
        /// </summary>
        public GlobalVariable GetGlobalVariable(string globalVariableID)
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start GetGlobalVariable");

            string sqlQ = "";
            try
            {
                if (string.IsNullOrEmpty(globalVariableID)) return null;

                sqlQ = SQLStatements.GetGlobalVariables(globalVariableID);

                if (String.IsNullOrEmpty(sqlQ)) return null;

                DataTable dtGlobalVariable = this.sqlQuery.ExecuteReadSQL(sqlQ, QueryConnection, null, 0);

                if (dtGlobalVariable == null) return null;
                if (dtGlobalVariable.Rows.Count < 1) return null;

                // The object takes the requested ID, not the VariableID column, so the returned ID
                // always matches the argument.
                GlobalVariable vg = new GlobalVariable(globalVariableID);

                foreach (DataRow dr in dtGlobalVariable.Rows)
                {
                    try
                    {
                        string VariableID = GetDataRowField<string>(dr, "VariableID");
                        string VariableDescription = GetDataRowField<string>(dr, "VariableDescription");
                        string VariableValue = GetDataRowField<string>(dr, "VariableValue");

                        DateTime CreatedDate = GetDataRowField<DateTime>(dr, "CreatedDate");
                        string CreatedBy = GetDataRowField<string>(dr, "CreatedBy");
                        DateTime UpdatedDate = GetDataRowField<DateTime>(dr, "UpdatedDate");
                        string UpdatedBy = GetDataRowField<string>(dr, "UpdatedBy");

                        // Every row overwrites value, description and type, so when several rows
                        // come back the last one wins, the reverse of GetGlobalVariables where the
                        // first row is kept.
                        vg.VariableValue = VariableValue;
                        vg.VariableDescription = VariableDescription;
                        string Variabletype = GetDataRowField<string>(dr, "Variabletype");
                        try
                        {
                            // A type that fails to parse is logged and the previous type stays,
                            // either the constructor default or one set by an earlier row.
                            vg.VariableType = Variabletype.StringToEnum<GlobalVariableType>();
                        }
                        catch (Exception eType)
                        {
                            log.LogError(eType, string.Empty);
                        }
                    }
                    catch (Exception ex)
                    {
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }

                // Set once after all rows, so the returned variable reads as unmodified.
                vg.IsDirty = false;

                return vg;
            }
            catch (Exception eGlobalVariable)
            {
                SQLErrorMessage = eGlobalVariable.GetExceptionMessage();
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End GetGlobalVariable");
            }
        }

        /// <summary>
        /// Deletes one global variable. Errors are not thrown: the message goes to SQLErrorMessage
        /// and the method returns false, the same value as when no SQL is produced.
        /// </summary>
        public bool DeleteGlobalVariable(GlobalVariable GlobalVariable)
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start DeleteGlobalVariable");

            string SQLex = "";
            try
            {
                SQLex = SQLStatements.DeleteGlobalVariable(GlobalVariable);
                if (String.IsNullOrEmpty(SQLex)) return false;

                this.sqlQuery.ExecuteWriteSQL(SQLex, QueryConnection, true);
                return true;
            }
            catch (Exception eGlobalVariable)
            {
                SQLErrorMessage = eGlobalVariable.GetExceptionMessage();
                return false;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End DeleteGlobalVariable");
            }
        }

        /// <summary>
        /// Deletes all global variables with a single statement. It returns false both for missing
        /// SQL and for a failed write, with SQLErrorMessage set only in the second case.
        /// </summary>
        public bool DeleteGlobalVariables()
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start DeleteGlobalVariables");

            string SQLex = "";
            try
            {
                SQLex = SQLStatements.DeleteGlobalVariables();
                if (String.IsNullOrEmpty(SQLex)) return false;

                this.sqlQuery.ExecuteWriteSQL(SQLex, QueryConnection, true);
                return true;
            }
            catch (Exception eGlobalVariable)
            {
                SQLErrorMessage = eGlobalVariable.GetExceptionMessage();
                return false;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End DeleteGlobalVariables");
            }
        }

        /// <summary>
        /// Persists one input definition. It checks version rules, then the definition's own
        /// Validate, then routes to delete, insert or update. Any failure, validation included,
        /// comes back as false with the reason in SQLErrorMessage; exceptions are caught and not
        /// rethrown.
        /// </summary>
        public bool SaveInputDefinition(InputDefinition inputDefinition)
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start SaveInputDefinition");

            string SQLex = "";
            try
            {
                ValidateVersionElement(inputDefinition);

                // Validate runs before the deletion check, so an invalid definition cannot be
                // deleted through this method.
                if (!inputDefinition.Validate())
                {
                    SQLErrorMessage = inputDefinition.ValidationMessage;
                    return false;
                }

                if (inputDefinition.Status == PellalixBaseElementStatus.ReadyToBeDeleted)
                {
                    return DeleteInputDefinition(inputDefinition);
                }

                if (inputDefinition.IsNew)
                {
                    SQLex = SQLStatements.InsertInputDefinition(inputDefinition, this.UserName);
                }
                else
                {
                    SQLex = SQLStatements.UpdateInputDefinition(inputDefinition, this.UserName);
                }

                if (String.IsNullOrEmpty(SQLex)) return false;

                this.sqlQuery.ExecuteWriteSQL(SQLex, QueryConnection, true);

                // Only IsDirty is reset after the write; IsNew stays as it was.
                inputDefinition.IsDirty = false;

                return true;
            }
            catch (Exception eInputDefinition)
            {
                SQLErrorMessage = eInputDefinition.GetExceptionMessage();
                return false;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End SaveInputDefinition");
            }
        }

        /// <summary>
        /// Loads all input definitions. Each definition is deserialized from the stored InputXml
        /// and then overlaid with the separate table columns. With includeFilters set, each filter
        /// reference gets the name, caption and description of the matching Filter. Returns null
        /// when no SQL or no table is produced.
        /// </summary>
        public ObservableCollection<InputDefinition> GetInputDefinitions(bool includeFilters)
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start GetInputDefinitions");

            ObservableCollection<InputDefinition> listOfInputDefinitions = new ObservableCollection<InputDefinition>();

            string sqlQ = "";
            try
            {
                sqlQ = SQLStatements.GetInputDefinitions();

                if (String.IsNullOrEmpty(sqlQ)) return null;

                DataTable dt = sqlQuery.ExecuteReadSQL(sqlQ, QueryConnection, null, 0);

                if (dt == null) return null;

                // Starts as null and is passed by ref, so GetFilters runs at most once per call,
                // and only when some definition actually has filter references.
                List<Filter> filters = null;

                foreach (DataRow dr in dt.Rows)
                {
                    try
                    {
                        string InputGuid = GetDataRowField<string>(dr, "InputGuid");
                        string InputId = GetDataRowField<string>(dr, "InputId");
                        string InputDescription = GetDataRowField<string>(dr, "InputDescription");
                        string InputXml = GetDataRowField<string>(dr, "InputXml");
                        string UpdatedDate = GetDateTimeDataRowField(dr, "UpdatedDate");
                        string UpdatedBy = GetDataRowField<string>(dr, "UpdatedBy");

                        // Column values are assigned after deserializing, so ID, InputID,
                        // Description and the saved info from the table replace whatever the XML
                        // held.
                        InputDefinition inputDefinition = InputXml.Deserialize<InputDefinition>();
                        inputDefinition.ID = InputGuid;
                        inputDefinition.InputID = InputId;
                        inputDefinition.Description = InputDescription;

                        inputDefinition.LastSaved = UpdatedDate;
                        inputDefinition.LastSavedBy = UpdatedBy;

                        // Cleared before the filter captions are filled in, so that filling does
                        // not happen before the object is marked clean.
                        inputDefinition.IsDirty = false;

                        if (includeFilters)
                        {
                            PopulateInputDefinitionFilter(ref filters, inputDefinition);
                        }

                        listOfInputDefinitions.Add(inputDefinition);
                    }
                    catch (Exception E)
                    {
                        log.LogError(E, string.Empty);
                        throw;
                    }
                }

                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug($"Read {listOfInputDefinitions.Count} InputDefinitions from the database.");

                return listOfInputDefinitions;
            }
            catch (Exception eInputDefinition)
            {
                SQLErrorMessage = eInputDefinition.GetExceptionMessage();
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End GetInputDefinitions");
            }
        }

        /// <summary>
        /// Fills display fields on each filter reference of one definition. The shared filters list
        /// is fetched on first need and reused by later calls through the ref parameter. References
        /// are matched by FilterId against Filter.ID.
        /// </summary>
        private void PopulateInputDefinitionFilter(ref List<Filter> filters, InputDefinition inputDefinition)
        {
            if (inputDefinition.InputFilters != null)
            {
                foreach (var item in inputDefinition.InputFilters)
                {
                    if (filters == null)
                    {
                        filters = GetFilters();
                    }
                    // SingleOrDefault throws if two filters share the same ID; that exception
                    // fails the whole GetInputDefinitions call.
                    Filter filter = filters.SingleOrDefault(x => x.ID == item.FilterId);
                    if (filter != null)
                    {
                        item.FilterName = filter.Name;
                        item.FilterCaption = filter.Caption;
                        item.FilterDescription = filter.Description;
                    }
                    else
                    {
                        log.LogError("PopulateInputDefinitionFilter did not find a Filter with id = " + item.FilterId);
                        // A reference to a missing filter is kept, not removed. All three display
                        // fields show the same placeholder text, and the ID is logged.
                        item.FilterName = "<Filter not found>";
                        item.FilterCaption = "<Filter not found>";
                        item.FilterDescription = "<Filter not found>";
                    }
                }
            }
        }

        /// <summary>
        /// Deletes one input definition. A null argument, missing SQL and a failed write all return
        /// false, and only the failed write sets SQLErrorMessage.
        /// </summary>
        public bool DeleteInputDefinition(InputDefinition inputDefinition)
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start DeleteInputDefinition");

            string SQLex = "";
            try
            {
                if (inputDefinition == null) return false;

                SQLex = SQLStatements.DeleteInputDefinition(inputDefinition);
                if (String.IsNullOrEmpty(SQLex)) return false;

                this.sqlQuery.ExecuteWriteSQL(SQLex, QueryConnection, true);
                return true;
            }
            catch (Exception eInputDefinition)
            {
                SQLErrorMessage = eInputDefinition.GetExceptionMessage();
                return false;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End DeleteInputDefinition");
            }
        }

        /// <summary>
        /// Deletes all input definitions with one statement. Failure returns false rather than
        /// throwing.
        /// </summary>
        public bool DeleteInputDefinitions()
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start DeleteInputDefinitions");

            string SQLex = "";
            try
            {
                SQLex = SQLStatements.DeleteInputDefinitions();
                if (String.IsNullOrEmpty(SQLex)) return false;

                this.sqlQuery.ExecuteWriteSQL(SQLex, QueryConnection, true);
                return true;
            }
            catch (Exception eInputDefinition)
            {
                SQLErrorMessage = eInputDefinition.GetExceptionMessage();
                return false;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End DeleteInputDefinitions");
            }
        }

        /// <summary>
        /// Persists one map presenter layer with the same order of steps as SaveInputDefinition:
        /// version check, Validate, delete routing, then insert or update by IsNew. All failures
        /// come back as false, with the reason in SQLErrorMessage.
        /// </summary>
        public bool SaveMapPresenterLayer(MapPresenterLayer mapPresenterLayer)
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start SaveMapPresenterLayer");

            string SQLex = "";

            try
            {
                ValidateVersionElement(mapPresenterLayer);

                if (!mapPresenterLayer.Validate())
                {
                    SQLErrorMessage = mapPresenterLayer.ValidationMessage;
                    return false;
                }

                if (mapPresenterLayer.Status == PellalixBaseElementStatus.ReadyToBeDeleted)
                {
                    return DeleteMapPresenterLayer(mapPresenterLayer);
                }

                if (mapPresenterLayer.IsNew)
                {
                    SQLex = SQLStatements.InsertMapPresenterLayer(mapPresenterLayer, this.UserName);
                }
                else
                {
                    SQLex = SQLStatements.UpdateMapPresenterLayer(mapPresenterLayer, this.UserName);
                }

                if (String.IsNullOrEmpty(SQLex)) return false;

                this.sqlQuery.ExecuteWriteSQL(SQLex, QueryConnection, true);

                // Only IsDirty is reset after the write; IsNew keeps its value.
                mapPresenterLayer.IsDirty = false;

                return true;
            }
            catch (Exception eMapPresenterLayer)
            {
                SQLErrorMessage = eMapPresenterLayer.GetExceptionMessage();
                return false;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End SaveMapPresenterLayer");
            }
        }

        /// <summary>
        /// Loads all map presenter layers. Each row maps column for column onto a new layer,
        /// including the GeoJson text and the dimension, hierarchy and template columns. Returns
        /// null when no SQL or no table is produced, and rethrows row errors after recording them.
        /// </summary>
        public ObservableCollection<MapPresenterLayer> GetMapPresenterLayers()
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start GetMapPresenterLayers");

            ObservableCollection<MapPresenterLayer> listOfMapPresenterLayers = new ObservableCollection<MapPresenterLayer>();

            string sqlQ = "";
            try
            {
                sqlQ = SQLStatements.GetMapPresenterLayers();

                if (String.IsNullOrEmpty(sqlQ)) return null;

                DataTable dt = sqlQuery.ExecuteReadSQL(sqlQ, QueryConnection, null, 0);

                if (dt == null) return null;

                foreach (DataRow dr in dt.Rows)
                {
                    try
                    {
                        string MapPresenterLayerId = GetDataRowField<string>(dr, "MapPresenterLayerId");
                        string Caption = GetDataRowField<string>(dr, "Caption");
                        string Description = GetDataRowField<string>(dr, "Description");
                        string GeoJson = GetDataRowField<string>(dr, "GeoJson");
                        string MappingId = GetDataRowField<string>(dr, "MappingId");
                        string MappingName = GetDataRowField<string>(dr, "MappingName");
                        string Dimension = GetDataRowField<string>(dr, "Dimension");
                        string Hierarchy = GetDataRowField<string>(dr, "Hierarchy");
                        string UniqueNameTemplate = GetDataRowField<string>(dr, "UniqueNameTemplate");
                        // The updated date is read as a string through GetDateTimeDataRowField,
                        // because LastSaved holds text here as it does for input definitions.
                        string UpdatedDate = GetDateTimeDataRowField(dr, "UpdatedDate");
                        string UpdatedBy = GetDataRowField<string>(dr, "UpdatedBy");

                        // IsDirty comes last in the initializer, and initializer assignments run
                        // in the order written, so it is set after all the other properties.
                        var mapPresenterLayer = new MapPresenterLayer
                        {
                            ID = MapPresenterLayerId,
                            Caption = Caption,
                            Description = Description,
                            GeoJson = GeoJson,
                            MappingId = MappingId,
                            MappingName = MappingName,
                            Dimension = Dimension,
                            Hierarchy = Hierarchy,
                            UniqueNameTemplate = UniqueNameTemplate,
                            LastSaved = UpdatedDate,
                            LastSavedBy = UpdatedBy,
                            IsDirty = false
                        };

                        listOfMapPresenterLayers.Add(mapPresenterLayer);
                    }
                    catch (Exception E)
                    {
                        log.LogError(E, string.Empty);
                        throw;
                    }
                }

                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug($"Read {listOfMapPresenterLayers.Count} MapLayers from the database.");

                return listOfMapPresenterLayers;
            }
            catch (Exception eMapPresenterLayer)
            {
                SQLErrorMessage = eMapPresenterLayer.GetExceptionMessage();
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End GetMapPresenterLayers");
            }
        }

        /// <summary>
        /// Deletes one map presenter layer. A null argument returns false without building SQL, and
        /// errors are caught and turned into false with SQLErrorMessage set.
        /// </summary>
        public bool DeleteMapPresenterLayer(MapPresenterLayer mapPresenterLayer)
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start DeleteMapPresenterLayer");

            string SQLex = "";

            try
            {
                if (mapPresenterLayer == null) return false;

                SQLex = SQLStatements.DeleteMapPresenterLayer(mapPresenterLayer);
                if (String.IsNullOrEmpty(SQLex)) return false;

                this.sqlQuery.ExecuteWriteSQL(SQLex, QueryConnection, true);
                return true;
            }
            catch (Exception eMapPresenterLayer)
            {
                SQLErrorMessage = eMapPresenterLayer.GetExceptionMessage();
                return false;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End DeleteMapPresenterLayer");
            }
        }

        /// <summary>
        /// Deletes all map presenter layers with one statement and reports failure as false rather
        /// than throwing.
        /// </summary>
        public bool DeleteMapPresenterLayers()
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start DeleteMapPresenterLayers");

            string SQLex = "";

            try
            {
                SQLex = SQLStatements.DeleteMapPresenterLayers();
                if (String.IsNullOrEmpty(SQLex)) return false;

                sqlQuery.ExecuteWriteSQL(SQLex, QueryConnection, true);
                return true;
            }
            catch (Exception eMapPresenterLayer)
            {
                SQLErrorMessage = eMapPresenterLayer.GetExceptionMessage();
                return false;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End DeleteMapPresenterLayers");
            }
        }

        /// <summary>
        /// Finds the reports linked to a map presenter layer ID and returns each report once,
        /// sorted by internal name. Each report object is partial and holds only ID, Name and
        /// Caption.
        /// </summary>
        public ObservableCollection<Report> GetReportsUsingMapPresenterLayer(string mapPresenterLayerId)
        {
            if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("Start GetReportsUsingMapPresenterLayer");

            var reports = new ObservableCollection<Report>();

            try
            {
                string sqlQ = SQLStatements.GetReportsUsingMapPresenterLayer(mapPresenterLayerId);

                // Returns an empty collection, never null, when no SQL or no table is produced,
                // unlike the other readers in this file.
                if (String.IsNullOrEmpty(sqlQ)) return reports;

                DataTable dt = sqlQuery.ExecuteReadSQL(sqlQ, QueryConnection, null, 0);

                if (dt == null) return reports;

                foreach (DataRow dr in dt.Rows)
                {
                    try
                    {
                        string reportID = GetDataRowField<string>(dr, "ReportId");
                        string reportInternalName = GetDataRowField<string>(dr, "InternalName");
                        string reportCaption = GetDataRowField<string>(dr, "ReportName");

                        // Rows are merged by ReportId and the first row's name and caption are
                        // kept. For example, rows (R1, "b"), (R1, "b2") and (R2, "a") give two
                        // reports, which the sort below orders as R2 then R1.
                        if (!reports.Any(x => x.ID == reportID))
                        {
                            reports.Add(new Report { ID = reportID, Name = reportInternalName, Caption = reportCaption });
                        }
                    }
                    catch (Exception E)
                    {
                        log.LogError(E, string.Empty);
                        throw;
                    }
                }

                // OrderBy is a stable sort on Name, so reports with equal names keep the order in
                // which they were first seen.
                List<Report> data = reports.OrderBy(x => x.Name).ToList();
                return data.ToObservableCollection();
            }
            catch (Exception E)
            {
                // Errors here are logged and rethrown but not written to SQLErrorMessage, so that
                // field may still hold an earlier call's message.
                log.LogError(E, string.Empty);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) log.LogDebug("End GetReportsUsingMapPresenterLayer");
            }
        }
    }
}
