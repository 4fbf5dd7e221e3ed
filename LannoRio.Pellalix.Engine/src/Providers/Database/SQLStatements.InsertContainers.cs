/*
 * Builds SQL INSERT statement text for report containers and their content and filter links,
 * report filter links, template groups, template customizations, config entries, query results,
 * filtersets and filterset groups. Each method follows the same pattern. It collects a column list
 * and a matching value list in two StringBuilders, escapes text values with
 * RemoveHarmfulSQLCharacters, wraps them in single quotes, strips the trailing comma, and
 * assembles INSERT INTO ... VALUES ... text. That text is returned, not executed.
 * InsertReportContainer is the only composite builder: it appends deletes of the container's
 * existing content and filter link rows, then calls InsertReportContainerContent and
 * InsertReportContainerFilter once per child, so its result holds several statements. Debug
 * logging of start and end wraps every method through the shared log field.
 */
using System;
using System.Linq;
using System.Text;
using LannoRio.Pellalix.Engine.ReportDefinition.Containers;
using LannoRio.Pellalix.Engine.ReportDefinition.TemplateGroup;
using System.Text.RegularExpressions;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using System.Globalization;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.Result;
using LannoRio.Pellalix.Engine.MyPellalix.Favorites;
using LannoRio.Pellalix.Engine.MyPellalix.Filtersets;
using Microsoft.Extensions.Logging;

namespace LannoRio.Pellalix.Engine.Providers.Database
{
    public static partial class SQLStatements
    {
        #region Report Containers
        /// <summary>
        /// Returns text that inserts the container row, deletes the container's existing content
        /// and filter link rows, then inserts one content row per report link and one filter link
        /// row per non-category filter association. The optional arguments override the container's
        /// own values. folderId wins over reportContainer.Folder when it is not blank.
        /// isSystemElement and systemElementNoOverride win over the matching properties when they
        /// are not null.
        /// </summary>
        public static string InsertReportContainer(ReportContainer reportContainer, string folderId = null, bool? isSystemElement = null, bool? systemElementNoOverride = null)
        {
            // The IsEnabled check skips building the log call when Debug is off; the finally block
            // still logs the end when building throws.
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start InsertReportContainer");
            }

            // The try/catch/finally adds only end-of-method logging; throw; rethrows the same
            // exception with its original stack trace, so failures reach the caller unchanged.
            try
            {

                // ssql collects the finished statements; sColumns and sValues hold the column list
                // and the value list, which must stay in the same order and have the same count.
                StringBuilder ssql = new StringBuilder();
                StringBuilder sColumns = new StringBuilder();
                StringBuilder sValues = new StringBuilder();

                //Container Information
                sColumns.Append("ReportContainerID, ");
                sColumns.Append("ReportContainerName, ");
                sColumns.Append("InternalName,");
                sColumns.Append("ReportContainerDescription, ");
                sColumns.Append("ReportContainerXML, ");
                sColumns.Append("IsSystemElement, ");
                // SystemElementNoOverride is an optional column, listed only when the argument or
                // the container property has a value. The value block below tests the same two
                // conditions in the same order, so column and value counts match. With both null
                // the column is left out of the insert entirely.
                if (systemElementNoOverride != null)
                {
                    sColumns.Append("SystemElementNoOverride, ");
                }
                else if (reportContainer.SystemElementNoOverride != null)
                {
                    sColumns.Append("SystemElementNoOverride, ");
                }
                sColumns.Append("Hidden, ");
                sColumns.Append("CreatedDate, ");
                sColumns.Append("UpdatedDate, ");
                sColumns.Append("FolderID ");

                string sContainerXML = string.Empty;

                // The whole container object is serialized and stored next to its individual
                // fields in ReportContainerXML; the serialized text goes through
                // RemoveHarmfulSQLCharacters like every other quoted string.
                sContainerXML = global::Pellalix.Common.Utilities.StringFunctions.Serialize(reportContainer);
                ;

                // Each text value passes through RemoveHarmfulSQLCharacters before being wrapped
                // in single quotes, so any quote characters inside a value depend on that helper
                // for the statement to parse.
                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(reportContainer.ID))); //ReportContainerID
                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(reportContainer.Caption))); //ReportContainerName
                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(reportContainer.Name))); //InternalName
                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(reportContainer.Description))); //ReportContainerDescription
                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(sContainerXML))); //ReportContainerXML

                // isSystemElement, when given, replaces the container's own flag. A nullable bool
                // formatted by string.Format gives its .NET text, so the quoted literal reads
                // 'True' or 'False' rather than a number.
                if (isSystemElement != null)
                {
                    sValues.Append(string.Format("'{0}',", isSystemElement)); //IsSystemElement
                }
                else
                {
                    sValues.Append(string.Format("'{0}',", reportContainer.IsSystemElement)); //IsSystemElement
                }

                if (systemElementNoOverride != null)
                {
                    // .Value cannot throw here because this branch runs only when the argument is
                    // not null.
                    sValues.Append(string.Format("'{0}',", systemElementNoOverride.Value)); //SystemElementNoOverride
                }
                else if (reportContainer.SystemElementNoOverride != null)
                {
                    sValues.Append(string.Format("'{0}',", reportContainer.SystemElementNoOverride.Value)); //Do not override report container from source to destination
                }

                // Hidden is converted with BoolToInt and then quoted. AppendLine puts a line break
                // inside the value list, which the SQL ignores as whitespace.
                sValues.AppendLine(string.Format("'{0}',", global::Pellalix.Common.Utilities.Utilities.BoolToInt(reportContainer.Hidden))); //Hidden
                // CreatedDate and UpdatedDate both take the LastSaved text, so a newly inserted
                // row starts with equal created and updated values, and LastSaved's string form
                // must be one the database accepts as a date.
                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(reportContainer.LastSaved))); //CreatedDate
                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(reportContainer.LastSaved))); //UpdatedDate
                // FolderID comes from the folderId argument if it has non-whitespace text, else
                // from reportContainer.Folder if that is not null or empty, else an unquoted SQL
                // NULL. The two checks differ: a whitespace-only argument falls through to the
                // property, but a whitespace-only Folder property is written as is.
                if (!string.IsNullOrWhiteSpace(folderId))
                {
                    sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(folderId))); //FolderID
                }
                else if (!string.IsNullOrEmpty(reportContainer.Folder))
                {
                    sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(reportContainer.Folder))); //FolderID
                }
                else
                {
                    sValues.Append(string.Format("NULL,")); //FolderID
                }

                // The table name is a fixed literal, not caller data.
                ssql.AppendLine(string.Format("INSERT INTO {0}", "ReportContainers"));
                // TrimEnd removes only comma characters at the very end. The column list ends in
                // "FolderID " with a space, so nothing is trimmed. The value list ends in "'," and
                // loses that comma, so 'a','b', becomes 'a','b'.
                ssql.AppendLine(string.Format("({0})", sColumns.ToString().TrimEnd(new char[] { ',' })));
                ssql.AppendLine("VALUES");
                ssql.AppendLine(string.Format("({0})", sValues.ToString().TrimEnd(new char[] { ',' })));

                //Container Content
                ssql.AppendLine("DELETE FROM ReportContainerContents WHERE ReportContainerID = '" + RemoveHarmfulSQLCharacters(reportContainer.ID) + "'");

                //Filter Establishment
                ssql.AppendLine("DELETE FROM ReportContainerFilterLinks WHERE ReportContainerID = '" + RemoveHarmfulSQLCharacters(reportContainer.ID) + "'");

                // The two DELETE statements above come before these inserts in the same text,
                // removing content and filter link rows already stored under this container ID so
                // the new rows replace them. Each report link becomes its own INSERT from
                // InsertReportContainerContent, appended on a new line.
                foreach (ReportLink reportContainerReport in reportContainer.AllReportLinks)
                {
                    ssql.AppendLine(InsertReportContainerContent(reportContainer, reportContainerReport));
                }

                // Filter associations flagged IsFromFilterCategory are skipped and get no link
                // row; only the others are written through InsertReportContainerFilter.
                foreach (FilterAssociation reportContainerFilter in reportContainer.FilterAssociations.Where(x => !x.IsFromFilterCategory))
                {
                    ssql.AppendLine(InsertReportContainerFilter(reportContainer, reportContainerFilter));
                }

                // The result is one string holding several statements separated only by line
                // breaks.
                return ssql.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End InsertReportContainer");
                }
            }
        }

        /// <summary>
        /// Builds one INSERT into ReportContainerContents for a single report link placed in the
        /// container's grid. InsertReportContainer calls it once per link, after its delete of the
        /// container's earlier content rows. The link object is also serialized whole into
        /// ContentXML.
        /// </summary>
        public static string InsertReportContainerContent(ReportContainer reportContainer, ReportLink report)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start InsertReportContainerReport");
            }

            try
            {
                StringBuilder ssql = new StringBuilder();
                StringBuilder sColumns = new StringBuilder();
                StringBuilder sValues = new StringBuilder();

                //Container Information
                sColumns.Append("ReportContainerID, ");
                sColumns.Append("ContentRow, ");
                sColumns.Append("ContentColumn, ");
                sColumns.Append("ContentRowSpan, ");
                sColumns.Append("ContentColumnSpan, ");
                sColumns.Append("CreatedDate, ");
                sColumns.Append("ReportID, ");
                sColumns.Append("ContentHorizontalAlignment, ");
                sColumns.Append("ContentVerticalAlignment, ");
                sColumns.Append("ContentMargin, ");
                sColumns.Append("ContentPrintInclude, ");
                sColumns.Append("ContentPrintPageAfterBreak, ");
                sColumns.Append("ContentXML ");

                string sContainerReportXML = global::Pellalix.Common.Utilities.StringFunctions.Serialize(report);

                // ReportContainerID ties the content row to the container row that
                // InsertReportContainer inserts first.
                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(reportContainer.ID))); //ReportContainerID
                // Row, Column, RowSpan and ColumnSpan are written unquoted as numbers, although
                // their ToString text still passes through RemoveHarmfulSQLCharacters. A link at
                // row 2, column 1, spanning 1 row by 3 columns yields 2,1,1,3, in the value list.
                sValues.Append(string.Format("{0},", RemoveHarmfulSQLCharacters(report.Row.ToString()))); //ContentRow
                sValues.Append(string.Format("{0},", RemoveHarmfulSQLCharacters(report.Column.ToString()))); //ContentColumn
                sValues.Append(string.Format("{0},", RemoveHarmfulSQLCharacters(report.RowSpan.ToString()))); //ContentRowSpan
                sValues.Append(string.Format("{0},", RemoveHarmfulSQLCharacters(report.ColumnSpan.ToString()))); //ContentColumnSpan
                // CreatedDate is set by the database's getDate() when the statement runs, unlike
                // the container row, which takes LastSaved from the object.
                sValues.Append(string.Format("{0},", "getDate()")); //CreatedDate
                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(report.ReportID))); //ReportID
                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(report.HorizontalAlignment))); //ContentHorizontalAlignment
                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(report.VerticalAlignment))); //ContentVerticalAlignment
                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(report.Margin))); //ContentMargin
                // Both print flags are converted with BoolToInt and written without quotes, unlike
                // the quoted Hidden value of the container row.
                sValues.Append(string.Format("{0},", global::Pellalix.Common.Utilities.Utilities.BoolToInt(report.PrintInclude))); //ContentPrintInclude
                sValues.Append(string.Format("{0},", global::Pellalix.Common.Utilities.Utilities.BoolToInt(report.PrintPageBreakAfter))); //ContentPrintPageAfterBreak
                // ContentXML is the last value; its trailing comma is the one TrimEnd on the value
                // list removes.
                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(sContainerReportXML))); //ContentXML

                ssql.AppendLine(string.Format("INSERT INTO {0}", "ReportContainerContents"));
                ssql.AppendLine(string.Format("({0})", sColumns.ToString().TrimEnd(new char[] { ',' })));
                ssql.AppendLine("VALUES");
                ssql.AppendLine(string.Format("({0})", sValues.ToString().TrimEnd(new char[] { ',' })));

                return ssql.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End InsertReportContainerReport");
                }
            }
        }

        /// <summary>
        /// Builds one INSERT into ReportContainerFilterLinks, linking a container to a filter along
        /// with the filter's AllowMultiple and AutoApply flags. InsertReportContainer calls it for
        /// each association that does not come from a filter category.
        /// </summary>
        public static string InsertReportContainerFilter(ReportContainer reportContainer, FilterAssociation filter)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start InsertReportContainerFilter");
            }

            try
            {
                StringBuilder ssql = new StringBuilder();
                StringBuilder sColumns = new StringBuilder();
                StringBuilder sValues = new StringBuilder();

                //Container Information
                sColumns.Append("ReportContainerID, ");
                sColumns.Append("CreatedDate, ");
                sColumns.Append("FilterID, ");
                sColumns.Append("FilterAllowMultiple, ");
                sColumns.Append("FilterAutoApply ");

                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(reportContainer.ID))); //ReportContainerID
                sValues.Append(string.Format("{0},", "getDate()")); //CreatedDate
                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(filter.FilterID))); //FilterID
                // The last two values end in a space rather than a comma, so TrimEnd below finds
                // no comma to strip and the list ends with the AutoApply value.
                sValues.Append(string.Format("{0}, ", global::Pellalix.Common.Utilities.Utilities.BoolToInt(filter.AllowMultiple))); //FilterAllowMultiple
                sValues.Append(string.Format("{0} ", global::Pellalix.Common.Utilities.Utilities.BoolToInt(filter.AutoApply))); //FilterAutoApply

                ssql.AppendLine(string.Format("INSERT INTO {0}", "ReportContainerFilterLinks"));
                ssql.AppendLine(string.Format("({0})", sColumns.ToString().TrimEnd(new char[] { ',' })));
                ssql.AppendLine("VALUES");
                ssql.AppendLine(string.Format("({0})", sValues.ToString().TrimEnd(new char[] { ',' })));

                return ssql.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End InsertReportContainerFilter");
                }
            }
        }

        /// <summary>
        /// Builds one INSERT into ReportFilterLinks, linking a report by report.ID to
        /// filter.FilterID with CreatedDate from getDate(). Only the filter's ID is stored, not its
        /// flags.
        /// </summary>
        public static string InsertReportFilter(Report report, FilterAssociation filter)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start InsertReportFilter");
            }

            try
            {
                StringBuilder ssql = new StringBuilder();
                StringBuilder sColumns = new StringBuilder();
                StringBuilder sValues = new StringBuilder();

                sColumns.Append("ReportID, ");
                sColumns.Append("CreatedDate, ");
                sColumns.Append("FilterID ");

                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(report.ID))); //ReportID
                sValues.Append(string.Format("{0},", "getDate()")); //CreatedDate
                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(filter.FilterID))); //FilterID

                ssql.AppendLine(string.Format("INSERT INTO {0}", "ReportFilterLinks"));
                ssql.AppendLine(string.Format("({0})", sColumns.ToString().TrimEnd(new char[] { ',' })));
                ssql.AppendLine("VALUES");
                ssql.AppendLine(string.Format("({0})", sValues.ToString().TrimEnd(new char[] { ',' })));

                return ssql.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End InsertReportFilter");
                }
            }
        }

        #endregion

        #region Template Groups
        /// <summary>
        /// Builds the INSERT for a TemplateGroups row, following the same layout as
        /// InsertReportContainer. It takes no override arguments: folder, system flags and dates
        /// all come from the object, and no child rows are written.
        /// </summary>
        public static string InsertTemplateGroup(TemplateGroup templateGroup)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start InsertTemplateGroup");
            }

            try
            {

                StringBuilder ssql = new StringBuilder();
                StringBuilder sColumns = new StringBuilder();
                StringBuilder sValues = new StringBuilder();

                //TemplateGroup Information
                sColumns.Append("TemplateGroupID, ");
                sColumns.Append("TemplateGroupName, ");
                sColumns.Append("InternalName,");
                sColumns.Append("TemplateGroupDescription, ");
                sColumns.Append("TemplateGroupXML, ");
                sColumns.Append("IsSystemElement, ");
                // SystemElementNoOverride is listed only when set, and the value block tests the
                // same condition, keeping column and value counts equal.
                if (templateGroup.SystemElementNoOverride != null)
                {
                    sColumns.Append("SystemElementNoOverride, ");
                }
                sColumns.Append("Hidden, ");
                sColumns.Append("CreatedDate, ");
                sColumns.Append("UpdatedDate, ");
                sColumns.Append("FolderID ");

                string sTemplateGroupXML = string.Empty;

                // The whole template group is serialized into the TemplateGroupXML column.
                sTemplateGroupXML = global::Pellalix.Common.Utilities.StringFunctions.Serialize(templateGroup);
                ;

                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(templateGroup.ID))); //TemplateGroupID
                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(templateGroup.Caption))); //TemplateGroupName
                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(templateGroup.Name))); //InternalName
                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(templateGroup.Description))); //TemplateGroupDescription
                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(sTemplateGroupXML))); //TemplateGroupXML
                // IsSystemElement is formatted directly inside quotes, so its .NET text form is
                // what gets stored.
                sValues.Append(string.Format("'{0}',", templateGroup.IsSystemElement)); //IsSystemElement
                if (templateGroup.SystemElementNoOverride != null)
                {
                    // The nullable itself is formatted here rather than .Value; for a non-null
                    // nullable, string.Format produces the same text as for its underlying value.
                    sValues.Append(string.Format("'{0}',", templateGroup.SystemElementNoOverride)); //SystemElementNoOverride
                }
                sValues.Append(string.Format("'{0}',", global::Pellalix.Common.Utilities.Utilities.BoolToInt(templateGroup.Hidden))); //Hidden
                // CreatedDate and UpdatedDate both take LastSaved, so the two start out equal.
                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(templateGroup.LastSaved))); //CreatedDate
                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(templateGroup.LastSaved))); //UpdatedDate

                // Folder is written as quoted text when it is not null or empty, otherwise as
                // unquoted NULL; a whitespace-only Folder is written as is.
                if (!string.IsNullOrEmpty(templateGroup.Folder))
                {
                    sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(templateGroup.Folder))); //FolderID
                }
                else
                {
                    sValues.Append(string.Format("NULL,")); //FolderID
                }

                ssql.AppendLine(string.Format("INSERT INTO {0}", "TemplateGroups"));
                ssql.AppendLine(string.Format("({0})", sColumns.ToString().TrimEnd(new char[] { ',' })));
                ssql.AppendLine("VALUES");
                ssql.AppendLine(string.Format("({0})", sValues.ToString().TrimEnd(new char[] { ',' })));

                return ssql.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End InsertTemplateGroup");
                }
            }
        }

        /// <summary>
        /// Builds one INSERT into TemplateCustomizations. It stores the customization's ID, the
        /// template ID and version it applies to, and the serialized object, with both dates taken
        /// from LastSaved.
        /// </summary>
        public static string InsertTemplateCustomization(TemplateCustomization templateCustomization)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start InsertTemplateCustomization");
            }

            try
            {
                StringBuilder ssql = new StringBuilder();
                StringBuilder sColumns = new StringBuilder();
                StringBuilder sValues = new StringBuilder();

                sColumns.Append("TemplateCustomizationID, ");
                sColumns.Append("TemplateID, ");
                sColumns.Append("TemplateVersion, ");
                sColumns.Append("TemplateCustomizationXML, ");
                sColumns.Append("CreatedDate, ");
                sColumns.Append("UpdatedDate ");

                string templateXML = global::Pellalix.Common.Utilities.StringFunctions.Serialize(templateCustomization);

                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(templateCustomization.ID))); //TemplateCustomizationID
                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(templateCustomization.TemplateId))); //TemplateID
                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(templateCustomization.TemplateVersion))); //TemplateVersion
                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(templateXML))); //TemplateCustomizationXML
                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(templateCustomization.LastSaved))); //CreatedDate
                // The last value carries no trailing comma, so TrimEnd leaves the value list
                // unchanged.
                sValues.Append(string.Format("'{0}'", RemoveHarmfulSQLCharacters(templateCustomization.LastSaved))); //UpdatedDate

                ssql.AppendLine(string.Format("INSERT INTO {0}", "TemplateCustomizations"));
                ssql.AppendLine(string.Format("({0})", sColumns.ToString().TrimEnd(new char[] { ',' })));
                ssql.AppendLine("VALUES");
                ssql.AppendLine(string.Format("({0})", sValues.ToString().TrimEnd(new char[] { ',' })));

                return ssql.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End InsertTemplateCustomization");
                }
            }
        }
        #endregion

        #region Config
        /// <summary>
        /// Builds one INSERT into Configs for a single setting. Type and ObjectType are stored as
        /// the quoted text of their ToString.
        /// </summary>
        public static string InsertConfig(Config config)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start InsertConfig");
            }

            try
            {
                StringBuilder ssql = new StringBuilder();
                StringBuilder sColumns = new StringBuilder();
                StringBuilder sValues = new StringBuilder();

                sColumns.Append("ConfigId, ");
                sColumns.Append("Type, ");
                sColumns.Append("ObjectType, ");
                sColumns.Append("EvalTag, ");
                sColumns.Append("SettingsKey, ");
                sColumns.Append("SettingsValue, ");
                sColumns.Append("EditType ");

                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(config.ConfigId)));  //ConfigId
                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(config.Type.ToString())));  //Type
                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(config.ObjectType.ToString())));  //ObjectType
                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(config.EvalTag)));  //EvalTag
                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(config.SettingsKey)));  //SettingsKey
                // A null SettingsValue becomes SQL NULL, while an empty string becomes '', so the
                // two stay distinct in the table.
                if (config.SettingsValue == null)
                {
                    sValues.Append(string.Format("NULL,"));  //SettingsValue
                }
                else
                {
                    sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(config.SettingsValue)));  //SettingsValue
                }
                // EditType is the final value and has no comma after it.
                sValues.Append(string.Format("'{0}'", RemoveHarmfulSQLCharacters(config.EditType)));  //EditType

                ssql.AppendLine(string.Format("INSERT INTO {0}", "Configs"));
                ssql.AppendLine(string.Format("({0})", sColumns.ToString().TrimEnd(new char[] { ',' })));
                ssql.AppendLine("VALUES");
                ssql.AppendLine(string.Format("({0})", sValues.ToString().TrimEnd(new char[] { ',' })));

                return ssql.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End InsertConfig");
                }
            }
        }
        #endregion

        #region Query Result
        /// <summary>
        /// Builds one INSERT into QueryResults, storing the whole QueryResult serialized to text.
        /// The query ID, creator and run time are supplied by the caller rather than read from the
        /// result.
        /// </summary>
        public static string InsertQueryResult(QueryResult queryResult, string queryId, string createdBy, DateTime runDateTime)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start InsertQueryResult");
            }
            try
            {
                StringBuilder ssql = new StringBuilder();
                StringBuilder sColumns = new StringBuilder();
                StringBuilder sValues = new StringBuilder();

                sColumns.Append("QueryId, ");
                sColumns.Append("QueryResult, ");
                sColumns.Append("CreatedBy, ");
                sColumns.Append("CreatedDate");

                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(queryId)));  //QueryId
                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(global::Pellalix.Common.Utilities.StringFunctions.Serialize(queryResult))));  //QueryResult
                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(createdBy)));  //CreatedBy
                // The run time is formatted with the invariant culture as year-month-day with
                // 24-hour time and milliseconds, so the text does not change with regional
                // settings. No time zone conversion happens here; the value keeps runDateTime's
                // own clock.
                sValues.Append(string.Format("'{0}'", RemoveHarmfulSQLCharacters(runDateTime.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture))));  //CreatedDate

                ssql.AppendLine(string.Format("INSERT INTO {0}", "QueryResults"));
                ssql.AppendLine(string.Format("({0})", sColumns.ToString().TrimEnd(new char[] { ',' })));
                ssql.AppendLine("VALUES");
                ssql.AppendLine(string.Format("({0})", sValues.ToString().TrimEnd(new char[] { ',' })));

                return ssql.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End InsertQueryResult");
                }
            }
        }
        #endregion

        #region FilterSet
        /// <summary>
        /// Builds the INSERT for a Filtersets row. favorite is optional, and when it is null the
        /// FavoriteId column is left out of both lists.
        /// </summary>
        public static string InsertFilterset(Filterset filterset, Favorite favorite)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start InsertFilterset");
            }

            try
            {
                StringBuilder ssql = new StringBuilder();
                StringBuilder sColumns = new StringBuilder();
                StringBuilder sValues = new StringBuilder();

                // The FavoriteId column and its value are guarded by the same null check, so the
                // two lists stay aligned.
                if (favorite != null)
                {
                    sColumns.Append("[FavoriteId], ");
                }
                sColumns.Append("[FiltersetId], ");
                sColumns.Append("[FiltersetName], ");
                sColumns.Append("[FiltersetDescription], ");
                // FiltersetGroupId is included only when it is neither null nor Guid.Empty, and
                // the value block repeats the exact test. The null comparison only matters if the
                // property is a nullable Guid.
                if (filterset.FiltersetGroupId != null && filterset.FiltersetGroupId != Guid.Empty)
                {
                    sColumns.Append("[FiltersetGroupId], ");
                }
                sColumns.Append("[FiltersetOwnerStore], ");
                sColumns.Append("[IsPublic], ");
                sColumns.Append("[StatusNo], ");
                sColumns.Append("[OrderNo], ");
                sColumns.Append("[FiltersetType], ");
                sColumns.Append("[UserId], ");
                sColumns.Append("[ProviderId], ");
                sColumns.Append("[FilterId], ");
                sColumns.Append("[Availability], ");
                sColumns.Append("[Roles] ");

                if (favorite != null)
                {
                    sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(favorite.FavoriteId.ToString())));  //FavoriteId
                }
                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(filterset.FiltersetId.ToString())));  //FiltersetId
                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(filterset.FiltersetName)));  //FiltersetName
                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(filterset.FiltersetDescription)));  //FiltersetDescription
                if (filterset.FiltersetGroupId != null && filterset.FiltersetGroupId != Guid.Empty)
                {
                    sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(filterset.FiltersetGroupId.ToString())));  //FiltersetGroupId
                }
                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(filterset.FiltersetOwnerStore)));  //FiltersetOwnerStore
                // IsPublic becomes an unquoted 1 for any value other than false, including null if
                // the property is nullable, and 0 only for false.
                sValues.Append($"{(filterset.IsPublic != false ? 1 : 0)}, ");
                // StatusNo, OrderNo and FiltersetType are formatted unquoted and unescaped, so
                // their text form must already be a valid SQL number.
                sValues.Append(string.Format("{0},", filterset.StatusNo));  //StatusNo
                sValues.Append(string.Format("{0},", filterset.OrderNo));  //OrderNo
                sValues.Append(string.Format("{0},", filterset.FiltersetType));  //FiltersetType
                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(filterset.UserId)));  //UserId
                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(filterset.ProviderId)));  //ProviderId
                // A null or empty FilterId becomes an unquoted SQL null rather than ''.
                if (!String.IsNullOrEmpty(filterset.FilterId))
                {
                    sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(filterset.FilterId))); //FilterID
                }
                else
                {
                    sValues.Append(string.Format("{0},", "null")); //FilterID
                }
                // Availability is also written unquoted and unescaped.
                sValues.Append(string.Format("{0},", filterset.Availability));  //Availability
                // Roles are joined with commas into one quoted string, so Admin and Viewer give
                // 'Admin,Viewer'. A null or empty list gives '' rather than NULL. Because Roles is
                // the last value, neither branch adds a trailing comma.
                if (filterset.Roles != null && filterset.Roles.Count > 0)
                {
                    sValues.Append(string.Format("'{0}'", RemoveHarmfulSQLCharacters(string.Join(",", filterset.Roles))));  //Roles
                }
                else
                {
                    sValues.Append("''");  //Roles
                }

                ssql.AppendLine(string.Format("INSERT INTO {0}", "[Filtersets]"));
                ssql.AppendLine(string.Format("({0})", sColumns.ToString().TrimEnd(new char[] { ',' })));
                ssql.AppendLine("VALUES");
                ssql.AppendLine(string.Format("({0})", sValues.ToString().TrimEnd(new char[] { ',' })));
                // A line with a semicolon ends the statement; only the filterset and filterset
                // group builders add one.
                ssql.AppendLine(";");

                return ssql.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End InsertFiltersetGroup");
                }
            }
        }
        #endregion

        #region FilterSet Group
        /// <summary>
        /// Builds the INSERT for a FiltersetGroups row, with the same optional-column and IsPublic
        /// handling as InsertFilterset. FiltersetParentGroupId is left out when it is null or
        /// Guid.Empty, so such a group is inserted with no parent value.
        /// </summary>
        public static string InsertFiltersetGroup(FiltersetGroup group)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start InsertFiltersetGroup");
            }

            try
            {
                StringBuilder ssql = new StringBuilder();
                StringBuilder sColumns = new StringBuilder();
                StringBuilder sValues = new StringBuilder();

                sColumns.Append("[FiltersetGroupId], ");
                sColumns.Append("[FiltersetGroupName], ");
                sColumns.Append("[FiltersetGroupDescription], ");
                // The parent column and its value share the same test, so both lists gain or skip
                // an entry together.
                if (group.FiltersetParentGroupId != null && group.FiltersetParentGroupId != Guid.Empty)
                {
                    sColumns.Append("[FiltersetParentGroupId], ");
                }
                sColumns.Append("[FiltersetGroupOwnerStore], ");
                sColumns.Append("[IsPublic], ");
                sColumns.Append("[UserId], ");
                sColumns.Append("[ProviderId] ");

                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(group.FiltersetGroupId.ToString())));  //FiltersetGroupId
                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(group.FiltersetGroupName)));  //FiltersetGroupName
                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(group.FiltersetGroupDescription)));  //FiltersetGroupDescription
                if (group.FiltersetParentGroupId != null && group.FiltersetParentGroupId != Guid.Empty)
                {
                    sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(group.FiltersetParentGroupId.ToString())));  //FiltersetParentGroupId
                }
                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(group.FiltersetGroupOwnerStore)));  //FiltersetGroupOwnerStore
                // IsPublic maps to an unquoted 1 unless it is false, in which case it maps to 0.
                sValues.Append($"{(group.IsPublic != false ? 1 : 0)},");
                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(group.UserId)));  //UserId
                // ProviderId closes the value list with a comma that TrimEnd removes.
                sValues.Append(string.Format("'{0}',", RemoveHarmfulSQLCharacters(group.ProviderId)));  //ProviderId

                ssql.AppendLine(string.Format("INSERT INTO {0}", "[FiltersetGroups]"));
                ssql.AppendLine(string.Format("({0})", sColumns.ToString().TrimEnd(new char[] { ',' })));
                ssql.AppendLine("VALUES");
                ssql.AppendLine(string.Format("({0})", sValues.ToString().TrimEnd(new char[] { ',' })));
                ssql.AppendLine(";");

                return ssql.ToString();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End InsertFiltersetGroup");
                }
            }
        }
        #endregion
    }
}
