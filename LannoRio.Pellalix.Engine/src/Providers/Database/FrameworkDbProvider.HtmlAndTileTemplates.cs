/*
 * Reads, saves and deletes framework records for this provider: reporting elements, HTML templates
 * and tile templates, plus a framework-compare folder listing, a compare log write and in-use
 * lookups. Each data method asks SQLStatements for the SQL text and runs it through sqlQuery
 * against QueryConnection. Read results are mapped from DataTable rows into model objects with
 * GetDataRowField and GetDateTimeDataRowField. Saves call ValidateVersionElement before building
 * an insert or update, unless the caller opts out for HTML or tile templates, and then return
 * whatever SaveVersionElement returns for that SQL. In the methods with their own try blocks, a
 * failure stores the exception text in SQLErrorMessage; reads and saves then rethrow, while the
 * compare log and the deletes return false.
 */
using System;
using System.ComponentModel.Design;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Text.Json;
using LannoRio.Pellalix.Engine;
using LannoRio.Pellalix.Engine.Query;
using LannoRio.Pellalix.Engine.General;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using System.Linq;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using Pellalix.Common;
using LannoRio.Pellalix.Engine.Schemas.Database;


using LannoRio.Pellalix.Engine.ReportDefinition;
using Utilities = Pellalix.Common.Utilities.Utilities;
using StringFunctions = Pellalix.Common.Utilities.StringFunctions;
using MongoDB.Bson;
using static System.Net.Mime.MediaTypeNames;
using Pellalix.Engine.Providers.Database;

namespace LannoRio.Pellalix.Engine.Providers.Database
{
    /// <summary>
    /// implements IPellalixFrameworkProvider, interface for talking to framework of pellalix
    /// </summary>
    public partial class FrameworkDbProvider : BaseSqlProvider, IDbProvider, IPellalixFrameworkProvider
    {
        #region ISysAdminProvider implementation

        /// <summary>
        /// Returns the compare-folders result as the raw DataTable with no row mapping, or null
        /// when SQLStatements yields no statement.
        /// </summary>
        public DataTable GetCompareFrameworksFolders()
        {
            if(log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start GetCompareFrameworksFolders");
            string sql = "";
            try
            {

                // The connection is checked before any SQL is built, so a missing connection
                // becomes an exception that the catch below records in SQLErrorMessage and
                // rethrows.
                if( QueryConnection == null)
                    throw new Exception("Cannot execute SQL without a valid query connection. The query connection is null.");

                //Get our SQL statement
                sql = SQLStatements.GetCompareFrameworksFolders();
                if (string.IsNullOrEmpty(sql)) return null;

                DataTable retTbl = sqlQuery.ExecuteReadSQL(sql, QueryConnection);
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("Read " + retTbl.Rows.Count.ToString() + " rows from the database.");
                return retTbl;
            }
            catch (Exception ex)
            {
                // The message is stored before rethrowing, so a caller that catches the exception
                // can still read SQLErrorMessage from this provider afterwards.
                this.SQLErrorMessage = Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                // Runs on every exit path, including the early null return and a rethrown
                // exception, so Start and End debug lines always pair up.
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End GetCompareFrameworksFolders");
            }
        }

        #endregion
        #region ISysAdminProvider implementation

        /// <summary>
        /// Writes one compare-log statement built from the update list, the start time, this
        /// provider's UserName as the user, the target and the system-object and translation flags
        /// with their messages. Unlike the read methods, it does not check QueryConnection first.
        /// </summary>
        public bool LogCompareFrameworks(List<global::Pellalix.Common.IPellalixBaseElement> updateLog, DateTime compareStartedDateUtc, string target, bool includeSystemObjects, bool includeTranslations, string systemObjectsMessage, string translationsMessage)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start LogCompareFrameworks");
            string sql = "";
            try
            {
                sql = SQLStatements.LogCompareFrameworks(updateLog, compareStartedDateUtc, UserName, target, includeSystemObjects, includeTranslations, systemObjectsMessage, translationsMessage);
                // The affected row count is not inspected; true only means the write ran without
                // an exception, and any exception leads to false with the text in SQLErrorMessage.
                int recordsAffected = sqlQuery.ExecuteWriteSQL(sql, QueryConnection);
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
                    log.LogDebug("End LogCompareFrameworks");
            }
        }

        #endregion
        #region ISysAdminProvider implementation

        /// <summary>
        /// Loads all reporting elements by passing string.Empty to the same statement builder that
        /// GetReportingElement gives an ID. It returns null when no statement is built, an empty
        /// list when the DataTable is null, and otherwise one element per row.
        /// </summary>
        public List<ReportingElement> GetReportingElements()
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start GetReportingElements");
            string sql = "";
            try
            {

                if (QueryConnection == null)
                    throw new Exception("Cannot execute SQL without a valid query connection. The query connection is null.");

                //Get our SQL statement
                sql = SQLStatements.GetReportingElements(string.Empty);
                if (string.IsNullOrEmpty(sql)) return null;

                List<ReportingElement> retList = new List<ReportingElement>();

                DataTable dt = sqlQuery.ExecuteReadSQL(sql, QueryConnection);
                if (dt == null)
                    return retList;

                // Rows are not grouped by ID, so if the statement returned the same
                // ReportingElementID twice, the list would hold two entries for it.
                foreach (DataRow row in dt.Rows)
                {
                    try
                    {
                        string reportingElementID = GetDataRowField<string>(row, "ReportingElementID");
                        string reportingElementName = GetDataRowField<string>(row, "ReportingElementName");
                        string reportingElementDescription = GetDataRowField<string>(row, "ReportingElementDescription");
                        string reportingElementPellalixDocument = GetDataRowField<string>(row, "ReportingElementXML");
                        string reportingElementType = GetDataRowField<string>(row, "ReportingElementType");

                        string updatedDate = GetDateTimeDataRowField(row, "UpdatedDate");

                        ReportingElement el = new ReportingElement() { ID = reportingElementID, Caption = reportingElementName, Description = reportingElementDescription };
                        // The stored type text is parsed into the ReportingElementType enum, so a
                        // value that StringToEnum cannot match fails inside this row's try block.
                        el.ElementType = Utilities.StringToEnum<ReportingElementType>(reportingElementType);

                        // The ReportingElementXML column text is handed to SetElement. LastSaved
                        // then gets the UpdatedDate string as produced by GetDateTimeDataRowField.
                        el.SetElement(reportingElementPellalixDocument);
                        el.LastSaved = updatedDate;

                        retList.Add(el);

                    }
                    catch (Exception ex1)
                    {
                        // A failing row is logged and rethrown rather than skipped, so one bad row
                        // stops the whole load and the outer catch sets SQLErrorMessage.
                        log.LogError(ex1, string.Empty);
                        throw;
                    }
                }
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("Read " + retList.Count.ToString() + " reportingElements from the database.");
                return retList;
            }
            catch (Exception ex)
            {
                this.SQLErrorMessage = Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End GetReportingElements");
            }
        }

        #endregion
        #region ISysAdminProvider implementation

        /// <summary>
        /// Validates the element's version on every call, since there is no ignore option here. It
        /// then builds an insert when IsNew is set, or otherwise an update that carries
        /// _tmpLastSaved and UserName, and returns false only when no statement comes back.
        /// </summary>
        public bool SaveReportingElement(ReportingElement reportingElement)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start SaveReportingElement");
            string sql = "";
            try
            {
                // This runs before any SQL is built, so if validation throws, no statement is
                // generated and the catch records the message and rethrows.
                ValidateVersionElement(reportingElement);

                //Get our SQL statement
                if (reportingElement.IsNew) //Insert
                    sql = SQLStatements.InsertReportingElement(reportingElement, this.UserName);
                else //Update
                    sql = SQLStatements.UpdateReportingElement(reportingElement, _tmpLastSaved, UserName);

                if (string.IsNullOrEmpty(sql)) return false;
                return this.SaveVersionElement(reportingElement, sql);
            }
            catch (Exception ex)
            {
                this.SQLErrorMessage = Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End SaveReportingElement");
            }
        }

        #endregion
        #region ISysAdminProvider implementation

        /// <summary>
        /// Uses the same column mapping as GetReportingElements, but for one ID. It returns null
        /// when no statement is built, when the DataTable is null, or when there are no rows.
        /// </summary>
        public ReportingElement GetReportingElement(string reportingElementID)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start GetReportingElement");
            string sql = "";
            try
            {
                if (QueryConnection == null)
                    throw new Exception("Cannot execute SQL without a valid query connection. The query connection is null.");

                //Get our SQL statement
                sql = SQLStatements.GetReportingElements(reportingElementID);
                if (string.IsNullOrEmpty(sql)) return null;

                DataTable dt = sqlQuery.ExecuteReadSQL(sql, QueryConnection);
                if (dt == null)
                    return null;

                // The return inside the loop means only the first row is ever mapped; any further
                // rows are ignored.
                foreach (DataRow row in dt.Rows)
                {
                    try
                    {
                        string reportingElementIDRead = GetDataRowField<string>(row, "ReportingElementID");
                        string reportingElementName = GetDataRowField<string>(row, "ReportingElementName");
                        string reportingElementDescription = GetDataRowField<string>(row, "ReportingElementDescription");
                        string reportingElementPellalixDocument = GetDataRowField<string>(row, "ReportingElementXML");
                        string reportingElementType = GetDataRowField<string>(row, "ReportingElementType");

                        string updatedDate = GetDateTimeDataRowField(row, "UpdatedDate");

                        ReportingElement readElement = new ReportingElement() { ID = reportingElementIDRead, Caption = reportingElementName, Description = reportingElementDescription, ElementType = Utilities.StringToEnum<ReportingElementType>(reportingElementType) };
                        readElement.SetElement(reportingElementPellalixDocument);
                        readElement.LastSaved = updatedDate;
                        // The log text uses the requested reportingElementID, not the ID read from
                        // the row.
                        if (log.IsEnabled(LogLevel.Debug))
                            log.LogDebug("Read ReportingElement " + reportingElementID + " from the database.");

                        return readElement;
                    }
                    catch (Exception ex)
                    {
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }
                // Reached only when the table has zero rows.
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
                    log.LogDebug("End GetReportingElement");
            }
        }

        #endregion
        #region ISysAdminProvider implementation

        /// <summary>
        /// Deletes through the statement SQLStatements builds for this element. It returns false
        /// when no statement is built or when anything throws, with the text in SQLErrorMessage.
        /// </summary>
        public bool DeleteReportingElement(ReportingElement reportingElement)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start DeleteReportingElement");
            string sql = "";
            try
            {

                //Get our SQL statement
                sql = SQLStatements.DeleteReportingElement(reportingElement);
                if (string.IsNullOrEmpty(sql)) return false;

                // The affected count is not checked, so true means the delete statement ran, not
                // that a row was removed.
                int recordsAffected = sqlQuery.ExecuteWriteSQL(sql, QueryConnection);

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
                    log.LogDebug("End DeleteReportingElement");
            }
        }

        #endregion
        #region ISysAdminProvider implementation

        /// <summary>
        /// Maps an entity type to its in-use statement and returns ObjectID → ObjectType for each
        /// referencing object. Only Query, Report and Filter have statements; any other type leaves
        /// sql empty and yields an empty dictionary, the same as having no references.
        /// </summary>
        public Dictionary<string, string> IsObjectInUse(PellalixEntityType objectType, string ID)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start IsObjectInUse");
            string sql = "";
            Dictionary<string, string> objects = new Dictionary<string, string>();
            try
            {
                switch (objectType)
                {
                    case PellalixEntityType.Query:
                        sql = SQLStatements.QueryInUse(ID);
                        break;
                    case PellalixEntityType.Report:
                        sql = SQLStatements.ReportInUse(ID);
                        break;
                    case PellalixEntityType.Filter:
                        sql = SQLStatements.FilterInUse(ID);
                        break;
                }
                if (string.IsNullOrEmpty(sql))
                    return objects;

                // A null table and a table with no rows both give the empty dictionary created
                // above.
                DataTable dt = sqlQuery.ExecuteReadSQL(sql, QueryConnection);
                if (dt == null)
                    return objects;

                foreach (DataRow row in dt.Rows)
                {

                    string ObjectID = GetDataRowField<string>(row, "ObjectID");
                    string ObjectType = GetDataRowField<string>(row, "ObjectType");
                    // The first ObjectType seen for an ID wins. For example, rows (A, Report), (A,
                    // Query), (B, Filter) give {A: Report, B: Filter}.
                    if (!objects.ContainsKey(ObjectID))
                        objects.Add(ObjectID, ObjectType);
                }

                return objects;
            }
            catch (Exception ex)
            {
                this.SQLErrorMessage = Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End IsObjectInUse");
            }
        }

        #endregion
        #region IReportProvider implementation

        /// <summary>
        /// methods returns a list of all html templates
        /// </summary>
        /// <returns></returns>
        public List<HtmlTemplate> GetHtmlTemplates(string Id = null)
        {

            // Id may be null; it goes straight to the statement builder, and GetTileTemplates uses
            // the same pattern.
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start GetHtmlTemplates");
            string sql = "";
            try
            {
                //Get our SQL statement
                sql = SQLStatements.GetHtmlTemplates(Id);
                // No statement gives null, while a null DataTable gives an empty list, so callers
                // must handle both.
                if (string.IsNullOrEmpty(sql)) return null;

                List<HtmlTemplate> retList = new List<HtmlTemplate>();

                DataTable dt = sqlQuery.ExecuteReadSQL(sql, QueryConnection);
                if (dt == null)
                    return retList;

                // Rows can repeat a template once per report that uses it; the loop folds them
                // into one HtmlTemplate per ID and collects the reports in UsedIn.
                foreach (DataRow row in dt.Rows)
                {
                    try
                    {
                        string htmlTemplateID = GetDataRowField<string>(row, "HtmlTemplateId");
                        string htmlTemplateName = GetDataRowField<string>(row, "HtmlTemplateName");
                        string htmlTemplateDescription = GetDataRowField<string>(row, "HtmlTemplateDescription");
                        string htmlTemplate = GetDataRowField<string>(row, "HtmlTemplate");
                        int htmlTemplateTemplateType = GetDataRowField<int>(row, "HtmlTemplateType");
                        bool isSystemElement = GetDataRowField<bool>(row, "IsSystemElement");
                        bool? systemElementNoOverride = GetDataRowField<bool?>(row, "SystemElementNoOverride");
                        string updatedDate = GetDateTimeDataRowField(row, "UpdatedDate");
                        string updatedBy = GetDataRowField<string>(row, "UpdatedBy");
                        string createdDate = GetDateTimeDataRowField(row, "CreatedDate");
                        string reportId = GetDataRowField<string>(row, "ReportId");
                        string reportName = GetDataRowField<string>(row, "InternalName");
                        byte[] previewImg = null;

                        // The PreviewImage bytes are read as ASCII text, the first two characters
                        // are removed, and the rest is parsed by HexStringToByteArray; a null
                        // column leaves PreviewImg null.
                        byte[] previewByte = GetDataRowField<byte[]>(row, "PreviewImage");
                        if (previewByte != null)
                            previewImg = Utilities.HexStringToByteArray(Encoding.ASCII.GetString(previewByte).Remove(0, 2));

                        // Stored integers that the HtmlTemplateType enum does not define come back
                        // as Local rather than throwing.
                        HtmlTemplateType templateType = GetHtmlTemplateTypeFromInt(htmlTemplateTemplateType);

                        // Looks for an already built template with the same ID by scanning the
                        // list, so the work grows with the number of rows times the number of
                        // templates.
                        var existingTemplate = retList.SingleOrDefault(x => x.ID == htmlTemplateID);


                        // Example: rows (T1, R1, "Sales") and (T1, R2, "Stock") build T1 from the
                        // first row, then add R2 → "Stock" to its UsedIn. A repeated R1 on T1 is
                        // skipped by the ContainsKey check.
                        if (existingTemplate != null && !string.IsNullOrWhiteSpace(reportId))
                        {
                            if (!existingTemplate.UsedIn.ContainsKey(reportId))
                                existingTemplate.UsedIn.Add(reportId, reportName);
                        }
                        else
                        {
                            // Only the first row of a template supplies its name, HTML, type,
                            // preview, system flags and dates; later rows for that ID add only
                            // report usage.
                            HtmlTemplate retTmplt = new HtmlTemplate
                            {
                                ID = htmlTemplateID,
                                Caption = htmlTemplateName,
                                Description = htmlTemplateDescription,
                                RawHtmlTemplate = htmlTemplate,
                                HtmlTemplateType = templateType,
                                PreviewImg = previewImg,
                                IsSystemElement = isSystemElement,
                                SystemElementNoOverride = systemElementNoOverride,
                                Created = createdDate,
                                LastSaved = updatedDate,
                                LastSavedBy = updatedBy
                            };

                            // UsedIn is assigned here only when this first row carries a ReportId.
                            if (!string.IsNullOrWhiteSpace(reportId))
                            {
                                retTmplt.UsedIn = new Dictionary<string, string>
                                {
                                    { reportId, reportName }
                                };
                            }

                            retList.Add(retTmplt);
                        }
                    }
                    catch (Exception ex1)
                    {
                        // A failing row is logged and rethrown, so one bad row aborts the whole
                        // list and the outer catch sets SQLErrorMessage.
                        log.LogError(ex1, string.Empty);
                        throw;
                    }
                }

                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("Read " + retList.Count.ToString() + " HtmlTemplates from the database.");
                return retList;
            }
            catch (Exception ex)
            {
                this.SQLErrorMessage = Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End GetHtmlTemplates");
            }
        }

        /// <summary>
        /// Translate the value given from the database to HTMLTemplateType that the program understands
        /// </summary>
        /// <param name="htmlTemplateTemplateType"></param>
        /// <returns></returns>
        private static HtmlTemplateType GetHtmlTemplateTypeFromInt(int htmlTemplateTemplateType)
        {
            // Local is the starting value and is also what the method returns when the integer is
            // not defined in the enum.
            HtmlTemplateType templateType = HtmlTemplateType.Local;
            if (!Enum.IsDefined(typeof(HtmlTemplateType), htmlTemplateTemplateType))
            {
                //Hvis det ikke kan lytes til er det fordi den ikke er en defineret type, og dermed falder vi tilbage til local.
                templateType = HtmlTemplateType.Local;
            }
            else
            {
                // The cast happens only after Enum.IsDefined confirms the value, so every result
                // is a named HtmlTemplateType member.
                templateType = (HtmlTemplateType)htmlTemplateTemplateType;
            }

            return templateType;
        }

        /// <summary>
        /// Single-argument overload that keeps timestamp checking on, so ValidateVersionElement
        /// always runs on this path.
        /// </summary>
        public bool SaveHtmlTemplate(HtmlTemplate htmlTemplate)
        {
            return SaveHtmlTemplate(htmlTemplate, false);
        }

        /// <summary>
        /// saves html document in database
        /// </summary>
        /// <param name="htmlTemplate">html template document</param>
        public bool SaveHtmlTemplate(HtmlTemplate htmlTemplate, bool ignoreTimestamp)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start SaveHtmlTemplate");
            string sql = "";
            try
            {
                /* fix for cloning seebrots - no existing id and userid in audit db - forces overwrite */
                var issueNoId = false;
                // DateTime.MinValue.ToString() uses the current culture's format, so this match
                // works only when LastSaved was written as text in that same format.
                if (htmlTemplate.LastSaved != null && htmlTemplate.LastSaved.Equals(DateTime.MinValue.ToString()))
                {
                    issueNoId = true;
                }

                // This is needed for the versioning feature to work. It checks if the timestamp for the html we are trying to save, is equal to what is already in the database.
                if (!ignoreTimestamp)
                    ValidateVersionElement(htmlTemplate);

                // The caller's flag alone decides whether ValidateVersionElement runs above. A
                // template stamped with the MinValue text is still validated when the caller
                // passed false; the merged flag only changes how the update statement is built.
                ignoreTimestamp = ignoreTimestamp || issueNoId;
                //Get our SQL statement
                if (htmlTemplate.IsNew) //Insert
                    sql = SQLStatements.InsertHtmlTemplate(htmlTemplate, UserName, null, null);
                else //Update
                    sql = SQLStatements.UpdateHtmlTemplate(htmlTemplate, _tmpLastSaved, ignoreTimestamp, null, null);

                // No statement means nothing is saved, and false is returned without calling
                // SaveVersionElement.
                if (string.IsNullOrEmpty(sql)) return false;

                // The true/false result comes from SaveVersionElement for the built insert or
                // update.
                return SaveVersionElement(htmlTemplate, sql);
            }
            catch (Exception ex)
            {
                this.SQLErrorMessage = Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End SaveHtmlTemplate");
            }
        }

        /// <summary>
        /// deletes html template from database
        /// </summary>
        /// <param name="htmlDoc">html template to delete</param>
        public bool DeleteHtmlTemplate(HtmlTemplate htmlDoc)
        {
            // Deletes the HTML template through the statement from SQLStatements, with the same
            // contract as DeleteReportingElement: false on no statement or any exception.
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start DeleteHtmlTemplate");
            string sql = "";
            try
            {
                //Get our SQL statement
                sql = SQLStatements.DeleteHtmlTemplate(htmlDoc);
                if (string.IsNullOrEmpty(sql)) return false;

                // The affected row count is not checked, so true means the statement ran.
                int recordsAffected = sqlQuery.ExecuteWriteSQL(sql, QueryConnection);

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
                    log.LogDebug("End DeleteHtmlTemplate");
            }
        }
        #endregion

        #region ITileCatalogProvider implementation

        /// <summary>
        /// Returns the first template that GetTileTemplates returns for this ID, or null when that
        /// list is empty. Its debug lines carry the GetTileTemplates names.
        /// </summary>
        public TileTemplate GetTileTemplate(string id)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start GetTileTemplates");
            var tileTemplate = GetTileTemplates(id).FirstOrDefault();
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("End GetTileTemplates");
            return tileTemplate;
        }

        /// <summary>
        /// Methods returns a list of detail definitions.
        /// </summary>
        /// <param name="id">the ID of definition if null then all returns</param>
        /// <returns></returns>
        public List<TileTemplate> GetTileTemplates(string id = null)
        {
            // Loads tile templates for one ID, or for all when id is null. Rows repeat once per
            // referencing report and are folded into one template per ID.
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start GetTileTemplates");
            string sql = "";
            try
            {
                //Get our SQL statement
                sql = SQLStatements.GetTileTemplates(id);
                // No statement gives null, while a null DataTable gives an empty list.
                if (string.IsNullOrEmpty(sql)) return null;

                List<TileTemplate> retList = new List<TileTemplate>();

                DataTable dt = sqlQuery.ExecuteReadSQL(sql, QueryConnection);
                if (dt == null)
                    return retList;

                foreach (DataRow row in dt.Rows)
                {
                    try
                    {
                        string tileTemplateID = GetDataRowField<string>(row, "TileTemplateId");
                        string tileTemplateName = GetDataRowField<string>(row, "TileTemplateName");
                        string tileTemplateDescription = GetDataRowField<string>(row, "TileTemplateDescription");
                        bool isSystemElement = GetDataRowField<bool>(row, "IsSystemElement");
                        bool? systemElementNoOverride = GetDataRowField<bool?>(row, "SystemElementNoOverride");
                        string updatedDate = GetDateTimeDataRowField(row, "UpdatedDate");
                        string updatedBy = GetDataRowField<string>(row, "UpdatedBy");
                        string createdDate = GetDateTimeDataRowField(row, "CreatedDate");
                        string reportId = GetDataRowField<string>(row, "ReportId");
                        string reportName = GetDataRowField<string>(row, "InternalName");
                        string folderID = GetDataRowField<string>(row, "FolderID");
                        string TileTemplateXML = GetDataRowField<string>(row, "TileTemplateXML");
                        // Finds an already built template with this ID by scanning the list built
                        // so far, as GetHtmlTemplates does.
                        TileTemplate existingTemplate = retList.SingleOrDefault(x => x.ID == tileTemplateID);

                        // A later row for a known ID with a ReportId only adds that report to
                        // UsedIn, skipping a report ID that is already present.
                        if (existingTemplate != null && !string.IsNullOrWhiteSpace(reportId))
                        {
                            if (!existingTemplate.UsedIn.ContainsKey(reportId))
                                existingTemplate.UsedIn.Add(reportId, reportName);
                        }
                        else
                        {
                            // The model comes from the TileTemplateXML column text. Folder,
                            // LastSaved, the two system-element flags and UsedIn are then set from
                            // the row's own columns.
                            TileTemplate readModel = StringFunctions.Deserialize<TileTemplate>(TileTemplateXML, null);
                            readModel.Folder = folderID;
                            readModel.LastSaved = updatedDate;
                            readModel.IsSystemElement = isSystemElement;
                            readModel.SystemElementNoOverride = systemElementNoOverride;
                            // UsedIn is assigned only when the first row for this template carries
                            // a ReportId.
                            if (!string.IsNullOrWhiteSpace(reportId))
                            {
                                readModel.UsedIn = new Dictionary<string, string>
                                {
                                    { reportId, reportName }
                                };
                            }
                            retList.Add(readModel);
                        }
                    }
                    catch (Exception ex1)
                    {
                        // A failing row, including one whose XML does not deserialize, is logged
                        // and rethrown, so the whole load fails and the outer catch sets
                        // SQLErrorMessage.
                        log.LogError(ex1, string.Empty);
                        throw;
                    }
                }

                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("Read " + retList.Count.ToString() + " TileTemplates from the database.");
                return retList;
            }
            catch (Exception ex)
            {
                this.SQLErrorMessage = Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End GetTileTemplates");
            }
        }

        /// <summary>
        /// Single-argument overload that keeps timestamp checking on, so ValidateVersionElement
        /// runs.
        /// </summary>
        public bool SaveTileTemplate(TileTemplate tileTemplate)
        {
            return SaveTileTemplate(tileTemplate, false);
        }

        /// <summary>
        /// Saves tile template in database
        /// </summary>
        /// <param name="tileTemplate">tile template</param>
        public bool SaveTileTemplate(TileTemplate tileTemplate, bool ignoreTimestamp)
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start SaveTileTemplate");
            string sql = "";
            try
            {
                /* fix for cloning seebrots - no existing id and userid in audit db - forces overwrite */
                var issueNoId = false;
                // The match against DateTime.MinValue.ToString() depends on the current culture's
                // date format, as in SaveHtmlTemplate.
                if (tileTemplate.LastSaved != null && tileTemplate.LastSaved.Equals(DateTime.MinValue.ToString()))
                {
                    issueNoId = true;
                }
                if(!ignoreTimestamp)
                    ValidateVersionElement(tileTemplate);

                // Merged after validation, so the caller's flag alone decides whether
                // ValidateVersionElement runs. The merged value reaches only the update statement.
                ignoreTimestamp = ignoreTimestamp || issueNoId;

                //Get our SQL statement
                if (tileTemplate.IsNew)
                    sql = SQLStatements.InsertTileTemplate(tileTemplate, this.UserName, null,null, null);
                else
                {
                    // This update receives UserName, whereas the HTML template update above is
                    // given no user name argument.
                    sql = SQLStatements.UpdateTileTemplate(tileTemplate, _tmpLastSaved, ignoreTimestamp, this.UserName, null, null, null);
                }

                if (string.IsNullOrEmpty(sql)) return false;

                // The save result is whatever SaveVersionElement returns for the built statement;
                // a missing statement returns false above instead.
                return SaveVersionElement(tileTemplate, sql);

            }
            catch (Exception ex)
            {
                this.SQLErrorMessage = Functions.GetExceptionMessage(ex);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("End SaveTileTemplate");
            }
        }

        /// <summary>
        /// Delete tile template in database
        /// </summary>
        /// <param name="TileDoc">tile template</param>
        public bool DeleteTileTemplate(TileTemplate TileDoc)
        {
            // Deletes a tile template with the same contract as the other deletes: false on no
            // statement or any exception, with the message in SQLErrorMessage.
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("Start DeleteTileTemplate");
            string sql = "";
            try
            {
                //Get our SQL statement
                sql = SQLStatements.DeleteTileTemplate(TileDoc);
                if (string.IsNullOrEmpty(sql)) return false;

                // The affected row count is ignored, so true only means the statement executed.
                int recordsAffected = sqlQuery.ExecuteWriteSQL(sql, QueryConnection);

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
                    log.LogDebug("End DeleteTileTemplate");
            }
        }


        #endregion
        /// <summary>
        /// Returns all the configs in the database matching the current context
        /// </summary>
        /// <returns></returns>
        public List<Config> GetConfigs()
        {
            // Delegates to the overload that takes a connection, using this provider's current
            // QueryConnection.
            return GetConfigs(QueryConnection);
        }

    }
}
