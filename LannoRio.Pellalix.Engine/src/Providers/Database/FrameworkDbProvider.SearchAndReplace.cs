/*
 * Serializes stored elements of many kinds to XML, searches XML text and attribute values for a
 * substring, and rewrites stored queries, reports, tile templates and report containers by
 * replacing text in them. The id-based rewrite methods need QueryConnection to be set. Each reads
 * one row with an SQLStatements query, replaces text in the XML column and in the name,
 * description and folder columns, then writes the row back with a fresh updated date and UserName.
 * The overloads that take an element log start and end, copy any exception message into
 * SQLErrorMessage and rethrow. The sweeping Replace(from, to) uses GetXml plus SearchInXml as a
 * filter, so only elements that actually contain the text get rewritten.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Extensions.Logging;
using Pellalix.Common;
using Pellalix.Common.Utilities;
using LannoRio.Pellalix.Engine.Schemas.Database;
using LannoRio.Pellalix.Engine.Query.Definition;

namespace LannoRio.Pellalix.Engine.Providers.Database
{
	public partial class FrameworkDbProvider : BaseSqlProvider, LannoRio.Pellalix.Engine.Schemas.Database.IDbProvider, global::Pellalix.Engine.Providers.Database.IPellalixFrameworkProvider
	{
		#region Xml compare, Search in Xml, Replace

		/// <summary>
		/// Picks a getter by entity type and returns that object's Serialize() output. A missing
		/// element and a type with no case here both fall through to string.Empty, so an empty
		/// result does not tell a caller which of the two happened.
		/// </summary>
		public string GetXmlFromElement(string id, PellalixEntityType type)
		{
			switch (type)
			{
				case PellalixEntityType.Query:
					// The `as` cast yields null when the stored object under this id is not of the
					// requested definition class, and that case is handled like a missing query.
					QueryDefinition queryDef = GetQuery(id) as QueryDefinition;
					if (queryDef != null)
					{
						return queryDef.Serialize();
					}
					else
					{
						break;
					}

				case PellalixEntityType.DatabaseQuery:
					DatabaseQueryDefinition databaseQueryDef = GetQuery(id) as DatabaseQueryDefinition;
					if (databaseQueryDef != null)
					{
						return databaseQueryDef.Serialize();
					}
					else
					{
						break;
					}

				case PellalixEntityType.AppInsightsQuery:
					AppInsightsQueryDefinition appInsightsQueryDef = GetQuery(id) as AppInsightsQueryDefinition;
					if (appInsightsQueryDef != null)
					{
						return appInsightsQueryDef.Serialize();
					}
					else
					{
						break;
					}

				case PellalixEntityType.DaxQuery:
					DaxQueryDefinition daxQueryDef = GetQuery(id) as DaxQueryDefinition;
					if (daxQueryDef != null)
					{
						return daxQueryDef.Serialize();
					}
					else
					{
						break;
					}

				case PellalixEntityType.Report:
					ReportDefinition.ReportEntities.Report report = GetReport(id);
					if (report != null)
					{
						return report.Serialize();
					}
					else
					{
						break;
					}

				case PellalixEntityType.ReportContainer:
					ReportDefinition.Containers.ReportContainer reportContainer = GetReportContainer(id);
					if (reportContainer != null)
					{
						return reportContainer.Serialize();
					}
					else
					{
						break;
					}

				// MdxFilter and QueryFilter share one lookup through GetFilter(id, false, true).
				// ContextFilter has its own getter below.
				case PellalixEntityType.MdxFilter:
				case PellalixEntityType.QueryFilter:
					ReportDefinition.FilterEntities.Filter filter = GetFilter(id, false, true);
					if (filter != null)
					{
						return filter.Serialize();
					}
					else
					{
						break;
					}
				case PellalixEntityType.ContextFilter:
					ReportDefinition.FilterEntities.ContextFilter contextFilter = GetContextFilter(id);
					if (contextFilter != null)
					{
						return contextFilter.Serialize();
					}
					else
					{
						break;
					}

				case PellalixEntityType.TileTemplate:
					ReportDefinition.ReportEntities.TileTemplate tileTemplate = GetTileTemplate(id);
					if (tileTemplate != null)
					{
						return tileTemplate.Serialize();
					}
					else
					{
						break;
					}

				case PellalixEntityType.Image:
					ReportDefinition.Image.Image image = GetImage(id);
					if (image != null)
					{
						return image.Serialize();
					}
					else
					{
						break;
					}

				case PellalixEntityType.TemplateGroup:
					ReportDefinition.TemplateGroup.TemplateGroup templateGroup = GetTemplateGroup(id);
					if (templateGroup != null)
					{
						return templateGroup.Serialize();
					}
					else
					{
						break;
					}

				case PellalixEntityType.GlobalVariable:
					General.GlobalVariable globalVariable = GetGlobalVariable(id);
					if (globalVariable != null)
					{
						return globalVariable.Serialize();
					}
					else
					{
						break;
					}

				case PellalixEntityType.SystemColor:
					short systemColorId;
					// SystemColor ids are numeric. An id such as "abc", or "40000" (too large for
					// a short), fails TryParse and returns empty without a lookup.
					if (short.TryParse(id, out systemColorId))
					{
						General.SystemColor systemColor = GetSystemColor(systemColorId);
						if (systemColor != null)
						{
							return systemColor.Serialize();
						}
					}
					break;

				case PellalixEntityType.HtmlTemplate:
					List<ReportDefinition.ReportEntities.HtmlTemplate> htmlTemplates = GetHtmlTemplates(id);
					// The lookup returns a list, and only a single match is serialized. Zero
					// matches or several matches both give an empty result.
					if (htmlTemplates != null && htmlTemplates.Count == 1)
					{
						return htmlTemplates[0].Serialize();
					}
					else
					{
						break;
					}

				case PellalixEntityType.Palette:
					General.Palette palette = GetPalette(id);
					if (palette != null)
					{
						return palette.Serialize();
					}
					else
					{
						break;
					}

				case PellalixEntityType.Translation:
					// Translations come from the ElementDependencies helper with the "CUSTOM"
					// argument, not from a getter on this provider.
					General.Translation translation = ElementDependencies.ElementDependencies.GetTranslation(this, id, "CUSTOM");
					if (translation != null)
					{
						return translation.Serialize();
					}
					else
					{
						break;
					}
			}
			// Reached when the element was not found or the type has no case above.
			return string.Empty;
		}

		/// <summary>
		/// Parses the whole string first, so malformed XML throws from XDocument.Parse. Matching is
		/// case-insensitive under the current culture and looks at text node values first, then at
		/// attribute values. Element and attribute names are never matched. An empty searchFor
		/// matches at index 0, so it returns true as soon as any text node or attribute exists.
		/// </summary>
		public bool SearchInXml(string xml, string searchFor)
		{
			XDocument doc = System.Xml.Linq.XDocument.Parse(xml);

			foreach (XNode node in doc.DescendantNodes())
			{
				// Only nodes whose type is Text are checked. CDATA sections report a CDATA node
				// type and comments are separate nodes, so text inside either is not searched.
				if (node.NodeType == System.Xml.XmlNodeType.Text)
				{
					if ((node as XText).Value.IndexOf(searchFor, System.StringComparison.CurrentCultureIgnoreCase) >= 0)
					{
						return true;
					}
				}
			}

			// On an XDocument, Descendants() includes the root element, so attributes on the root
			// are searched too.
			foreach (XElement element in doc.Descendants())
			{
				// Compare attribute values
				if (element.Attributes().Any(x => x.Value.IndexOf(searchFor, System.StringComparison.CurrentCultureIgnoreCase) >= 0))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Dispatches a single-element replace by type. The outputs are preset to empty, so the
		/// branches that only return a caption (folder, menu group, image) leave both XML outputs
		/// empty. Types with no case return true and nothing changes.
		/// </summary>
		public bool Replace(string id, PellalixEntityType entityType, string from, string to, out string originalXml, out string resultingXml, out string caption)
		{
			originalXml = resultingXml = caption = string.Empty;
			switch (entityType)
			{
				// All four query kinds are rewritten the same way, through SQLStatements.GetQuery
				// and UpdateQueryByColumns.
				case PellalixEntityType.Query:
				case PellalixEntityType.DatabaseQuery:
				case PellalixEntityType.AppInsightsQuery:
				case PellalixEntityType.DaxQuery:
					return this.ReplaceInQuery(id, from, to, out originalXml, out resultingXml, out caption);

				case PellalixEntityType.Report:
					return this.ReplaceInReport(id, from, to, out originalXml, out resultingXml, out caption);

				case PellalixEntityType.TileTemplate:
					return this.ReplaceInTileTemplate(id, from, to, out originalXml, out resultingXml, out caption);

				case PellalixEntityType.ReportContainer:
					return this.ReplaceInReportContainer(id, from, to, out originalXml, out resultingXml, out caption);

				case PellalixEntityType.Folder:
					return ReplaceInFolder(id, from, to, out caption);

				case PellalixEntityType.MenuGroup:
					return ReplaceInMenuGroup(id, from, to, out caption);

				case PellalixEntityType.MdxFilter:
				case PellalixEntityType.ContextFilter:
				case PellalixEntityType.QueryFilter:
					return ReplaceInFilter(id, from, to, out originalXml, out resultingXml, out caption);

				case PellalixEntityType.Image:
					return ReplaceInImage(id, from, to, out caption);

				case PellalixEntityType.TemplateGroup:
					return ReplaceInTemplateGroup(id, from, to, out originalXml, out resultingXml, out caption);

				default:
					return true;
			}

		}

		/// <summary>
		/// Sweeps MDX queries, then reports, report containers and menus, and rewrites each one
		/// whose stored XML contains `from`. Per-element results are discarded and the method
		/// returns true. An exception rethrown by an element overload stops the sweep, and the
		/// elements already processed stay written.
		/// </summary>
		public bool Replace(string from, string to)
		{
			foreach (CommonQueryDefinition query in GetQueries(QueryType.MDX))
			{
				// The pre-check matters because the rewrite methods save the row unconditionally
				// once it is read. Without this check, every element would get a new updated date
				// even when nothing matched.
				string originalXml = GetXml(query.ID, PellalixEntityType.Query);
				if (!string.IsNullOrWhiteSpace(originalXml) && SearchInXml(originalXml, from))
				{
					string originalXml1, resultingXml, caption;
					ReplaceInQuery(query, from, to, out originalXml1, out resultingXml, out caption);
				}
			}

			foreach (LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities.Report report in GetReports())
			{
				string xmlReport = GetXml(report.ID, PellalixEntityType.Report);
				if (!string.IsNullOrWhiteSpace(xmlReport) && SearchInXml(xmlReport, from))
				{
					string originalXml1, resultingXml, caption;
					ReplaceInReport(report, from, to, out originalXml1, out resultingXml, out caption);
				}
			}

			foreach (LannoRio.Pellalix.Engine.ReportDefinition.Containers.ReportContainer reportContainer in GetReportContainers())
			{
				string originalXml = GetXml(reportContainer.ID, PellalixEntityType.ReportContainer);
				if (!string.IsNullOrWhiteSpace(originalXml) && SearchInXml(originalXml, from))
				{
					string originalXml1, resultingXml, caption;
					ReplaceInReportContainer(reportContainer, from, to, out originalXml1, out resultingXml, out caption);
				}
			}

			// Menus are fetched by the Menu type and rewritten through ReplaceInMenu.
			foreach (LannoRio.Pellalix.Engine.ReportDefinition.Menu.Menu menu in GetMenus())
			{
				string originalXml = GetXml(menu.ID, PellalixEntityType.Menu);
				if (!string.IsNullOrWhiteSpace(originalXml) && SearchInXml(originalXml, from))
				{
					string xmlBefore, xmlNow, caption;
					ReplaceInMenu(menu, from, to, out xmlBefore, out xmlNow, out caption);
				}
			}

			return true;
		}

		/// <summary>
		/// Wrapper that makes the failure text available in SQLErrorMessage before rethrowing.
		/// `throw;` keeps the original stack trace. Errors that the id-based overload catches
		/// itself come back as false and never reach this catch.
		/// </summary>
		private bool ReplaceInQuery(IPellalixBaseElement elem, string from, string to, out string originalXml, out string resultingXml, out string caption)
		{
			if (log.IsEnabled(LogLevel.Debug))
				log.LogDebug("Start ReplaceInQuery");

			try
			{
				return this.ReplaceInQuery(elem.ID, from, to, out originalXml, out resultingXml, out caption);
			}
			catch (Exception ex)
			{
				this.SQLErrorMessage = ex.GetExceptionMessage();
				throw;
			}
			finally
			{
				if (log.IsEnabled(LogLevel.Debug))
					log.LogDebug("End ReplaceInQuery");
			}
		}

		/// <summary>
		/// Reads the query row by id, replaces `from` with `to` in the stored XML and in the name,
		/// description and folder columns, and writes the row back. For example, QueryName "Sales
		/// EU" with from "eu" and to "EMEA" is saved as "Sales EMEA", assuming
		/// ReplaceCaseInsensitive matches regardless of case as its name suggests.
		/// </summary>
		private bool ReplaceInQuery(string queryId, string from, string to, out string originalXml, out string resultingXml, out string caption)
		{
			originalXml = resultingXml = caption = string.Empty;

			// A missing connection is thrown as an exception, unlike the other failures below,
			// which are logged and reported as false.
			if (QueryConnection == null)
			{
				throw new Exception("Cannot execute SQL without a valid query connection. The query connection is null.");
			}

			string sql = SQLStatements.GetQuery(queryId);



			if (string.IsNullOrEmpty(sql))
			{
				log.LogError("SQLStatements returned null or empty SQL statement");
				return false;
			}

			DataTable dataTable = sqlQuery.ExecuteReadSQL(sql, QueryConnection);

			if (dataTable == null)
			{
				log.LogError("ExecuteReadSQL returned null table");
				return false;
			}
			// Several rows for one id abort the method before anything is written. Zero rows skip
			// the loop and reach the final return true with empty outputs, so an unknown id looks
			// like success.
			if (dataTable.Rows.Count > 1)
			{
				log.LogError(string.Format("Found more than one match for id {0}", queryId));
				return false;
			}

			foreach (DataRow dataRow in dataTable.Rows)
			{
				try
				{
					// Folder text comes from the InternalName column. All four values are read
					// before any replacement so that the update statement can receive every column
					// at once.
					string queryXml = GetDataRowField<string>(dataRow, "QueryXML");
					string queryName = GetDataRowField<string>(dataRow, "QueryName");
					string description = GetDataRowField<string>(dataRow, "QueryDescription");
					string folder = GetDataRowField<string>(dataRow, "InternalName");

					string updatedDate = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff}", GetDateTimeDataRowField(dataRow, "UpdatedDate"));

					// Captured before replacement so the caller receives a before and after pair
					// of the XML.
					originalXml = queryXml;
					if (log.IsEnabled(LogLevel.Debug))
						log.LogDebug("Read query " + queryId + " from the database.");

					// XML content goes through ReplaceNodeValueAndAttributes. The plain text
					// columns use ReplaceCaseInsensitive, and null columns stay null instead of
					// becoming empty strings.
					queryXml = ReplaceNodeValueAndAttributes(queryXml, from, to);

					queryName = queryName != null ? ReplaceCaseInsensitive(queryName, from, to) : null;
					description = description != null ? ReplaceCaseInsensitive(description, from, to) : null;
					folder = folder != null ? ReplaceCaseInsensitive(folder, from, to) : null;
					// The current local time is passed through SqlDateTime, which rounds it to SQL
					// datetime precision (steps of about 3 ms) and limits it to that type's range
					// before it is formatted for the statement.
					updatedDate = global::Pellalix.Common.Utilities.Utilities.CreateDBDateStringValue(new SqlDateTime(DateTime.Now).Value);

					sql = SQLStatements.UpdateQueryByColumns(queryId, queryName, queryXml, description, folder,
						updatedDate, UserName);

					sqlQuery.ExecuteWriteSQL(sql, QueryConnection, true);
					// The outputs are set only after the write returns. If the write throws, the
					// catch returns false with originalXml already filled in and resultingXml
					// still empty.
					resultingXml = queryXml;
					caption = queryName;
					if (log.IsEnabled(LogLevel.Debug))
						log.LogDebug("Saved changed query " + queryId + " to the database.");

					return true;
				}
				catch (Exception e)
				{
					// Any failure while reading fields, replacing text or writing is logged and
					// turned into false instead of being rethrown.
					log.LogError(e, string.Empty);
					return false;
				}
			}
			// Only reached when the read returned no rows.
			return true;
		}

		//for Report
		private bool ReplaceInReport(IPellalixBaseElement elem, string from, string to, out string originalXml, out string resultingXml, out string caption)
		{
			// Same wrapper pattern as the query overload: debug logging around the call, and the
			// exception message copied to SQLErrorMessage before rethrowing.
			if (log.IsEnabled(LogLevel.Debug))
				log.LogDebug("Start ReplaceInReport");

			try
			{
				return this.ReplaceInReport(elem.ID, from, to, out originalXml, out resultingXml, out caption);
			}
			catch (Exception ex)
			{
				this.SQLErrorMessage = ex.GetExceptionMessage();
				throw;
			}
			finally
			{
				if (log.IsEnabled(LogLevel.Debug))
					log.LogDebug("End ReplaceInReport");
			}
		}

		/// <summary>
		/// Same read, replace and write sequence as the id-based query overload, but against the
		/// ReportXML, ReportName and ReportDescription columns, saved with UpdateReportByColumns.
		/// </summary>
		private bool ReplaceInReport(string reportId, string from, string to, out string originalXml, out string resultingXml, out string caption)
		{
			originalXml = resultingXml = caption = string.Empty;


			string sql = "";

			if (QueryConnection == null)
			{
				throw new Exception("Cannot execute SQL without a valid query connection. The query connection is null.");
			}

			sql = SQLStatements.GetReport(reportId);


			if (string.IsNullOrEmpty(sql))
			{
				log.LogError("SQLStatements returned null or empty SQL statement");
				return false;
			}

			DataTable dataTable = sqlQuery.ExecuteReadSQL(sql, QueryConnection);

			if (dataTable == null)
			{
				log.LogError("ExecuteReadSQL returned null table");
				return false;
			}
			// Duplicate rows abort without writing. No rows fall through to return true with empty
			// outputs.
			if (dataTable.Rows.Count > 1)
			{
				log.LogError(string.Format("Found more than one match for id {0}", reportId));
				return false;
			}

			foreach (DataRow dataRow in dataTable.Rows)
			{
				try
				{
					string reportXml = GetDataRowField<string>(dataRow, "ReportXML");
					string reportName = GetDataRowField<string>(dataRow, "ReportName");
					string description = GetDataRowField<string>(dataRow, "ReportDescription");
					string folder = GetDataRowField<string>(dataRow, "InternalName");

					string updatedDate = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff}", GetDateTimeDataRowField(dataRow, "UpdatedDate"));

					originalXml = reportXml;
					if (log.IsEnabled(LogLevel.Debug))
						log.LogDebug("Read report " + reportId + " from the database.");

					reportXml = ReplaceNodeValueAndAttributes(reportXml, from, to);

					reportName = reportName != null ? ReplaceCaseInsensitive(reportName, from, to) : null;
					description = description != null ? ReplaceCaseInsensitive(description, from, to) : null;
					folder = folder != null ? ReplaceCaseInsensitive(folder, from, to) : null;
					// A new timestamp replaces the one read from the row, so the saved date always
					// reflects this rewrite.
					updatedDate = global::Pellalix.Common.Utilities.Utilities.CreateDBDateStringValue(new SqlDateTime(DateTime.Now).Value);

					sql = SQLStatements.UpdateReportByColumns(reportId, reportName, reportXml, description, folder, updatedDate, UserName);

					sqlQuery.ExecuteWriteSQL(sql, QueryConnection, true);
					// The caption is the report name after replacement, not the name that was
					// stored before.
					caption = reportName;
					resultingXml = reportXml;
					if (log.IsEnabled(LogLevel.Debug))
						log.LogDebug("Saved changed report " + reportId + " to the database.");

					return true;
				}
				catch (Exception e)
				{
					log.LogError(e, string.Empty);
					return false;
				}
			}
			return true;
		}

		//for Tile Template
		private bool ReplaceInTileTemplate(IPellalixBaseElement elem, string from, string to, out string originalXml, out string resultingXml, out string caption)
		{
			// Wrapper around the id-based tile template overload with the same logging and
			// SQLErrorMessage handling.
			if (log.IsEnabled(LogLevel.Debug))
				log.LogDebug("Start ReplaceInTileTemplate");

			try
			{
				return this.ReplaceInTileTemplate(elem.ID, from, to, out originalXml, out resultingXml, out caption);
			}
			catch (Exception ex)
			{
				this.SQLErrorMessage = ex.GetExceptionMessage();
				throw;
			}
			finally
			{
				if (log.IsEnabled(LogLevel.Debug))
					log.LogDebug("End ReplaceInTileTemplate");
			}
		}

		/// <summary>
		/// Tile template variant of the same sequence, using the TileTemplateXML, TileTemplateName
		/// and TileTemplateDescription columns and UpdateTileTemplateByColumns.
		/// </summary>
		private bool ReplaceInTileTemplate(string tileTemplateId, string from, string to, out string originalXml, out string resultingXml, out string caption)
		{
			originalXml = resultingXml = caption = string.Empty;


			string sql = "";

			if (QueryConnection == null)
			{
				throw new Exception("Cannot execute SQL without a valid query connection. The query connection is null.");
			}

			sql = SQLStatements.GetTileTemplates(tileTemplateId);


			if (string.IsNullOrEmpty(sql))
			{
				log.LogError("SQLStatements returned null or empty SQL statement");
				return false;
			}

			DataTable dataTable = sqlQuery.ExecuteReadSQL(sql, QueryConnection);

			if (dataTable == null)
			{
				log.LogError("ExecuteReadSQL returned null table");
				return false;
			}
			// Duplicate rows abort without writing. No rows fall through to return true with empty
			// outputs.
			if (dataTable.Rows.Count > 1)
			{
				log.LogError(string.Format("Found more than one match for id {0}", tileTemplateId));
				return false;
			}

			foreach (DataRow dataRow in dataTable.Rows)
			{
				try
				{
					string tileTemplateXml = GetDataRowField<string>(dataRow, "TileTemplateXML");
					string tileTemplateName = GetDataRowField<string>(dataRow, "TileTemplateName");
					string description = GetDataRowField<string>(dataRow, "TileTemplateDescription");
					string folder = GetDataRowField<string>(dataRow, "InternalName");

					string updatedDate = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff}", GetDateTimeDataRowField(dataRow, "UpdatedDate"));

					originalXml = tileTemplateXml;
					if (log.IsEnabled(LogLevel.Debug))
						log.LogDebug("Read Tile Template " + tileTemplateId + " from the database.");

					tileTemplateXml = ReplaceNodeValueAndAttributes(tileTemplateXml, from, to);

					tileTemplateName = tileTemplateName != null ? ReplaceCaseInsensitive(tileTemplateName, from, to) : null;
					description = description != null ? ReplaceCaseInsensitive(description, from, to) : null;
					folder = folder != null ? ReplaceCaseInsensitive(folder, from, to) : null;
					updatedDate = global::Pellalix.Common.Utilities.Utilities.CreateDBDateStringValue(new SqlDateTime(DateTime.Now).Value);

					sql = SQLStatements.UpdateTileTemplateByColumns(tileTemplateId, tileTemplateName, tileTemplateXml, description, folder, updatedDate, UserName);

					// The write runs before the outputs are set, so resultingXml stays empty if
					// the save throws into the catch below.
					sqlQuery.ExecuteWriteSQL(sql, QueryConnection, true);
					caption = tileTemplateName;
					resultingXml = tileTemplateXml;
					if (log.IsEnabled(LogLevel.Debug))
						log.LogDebug("Saved changed Tile Template " + tileTemplateId + " to the database.");

					return true;
				}
				catch (Exception e)
				{
					log.LogError(e, string.Empty);
					return false;
				}
			}
			return true;
		}

		//for Report Container
		private bool ReplaceInReportContainer(IPellalixBaseElement elem, string from, string to, out string originalXml, out string resultingXml, out string caption)
		{
			// Wrapper around the id-based report container overload, adding debug logging and
			// recording the exception message before rethrowing.
			if (log.IsEnabled(LogLevel.Debug))
				log.LogDebug("Start ReplaceInReportContainer");

			try
			{
				return this.ReplaceInReportContainer(elem.ID, from, to, out originalXml, out resultingXml, out caption);
			}
			catch (Exception ex)
			{
				this.SQLErrorMessage = ex.GetExceptionMessage();
				throw;
			}
			finally
			{
				if (log.IsEnabled(LogLevel.Debug))
					log.LogDebug("End ReplaceInReportContainer");
			}
		}

		/// <summary>
		/// Report container variant of the same sequence, using the ReportContainerXML,
		/// ReportContainerName and ReportContainerDescription columns and
		/// UpdateReportContainerByColumns.
		/// </summary>
		private bool ReplaceInReportContainer(string reportContainerId, string from, string to, out string originalXml, out string resultingXml, out string caption)
		{
			originalXml = resultingXml = caption = string.Empty;

			// Setup var.
			string sql = "";

			if (QueryConnection == null)
			{
				throw new Exception("Cannot execute SQL without a valid query connection. The query connection is null.");
			}

			sql = SQLStatements.GetReportContainer(reportContainerId);


			if (string.IsNullOrEmpty(sql))
			{
				log.LogError("SQLStatements returned null or empty SQL statement");
				return false;
			}

			DataTable dataTable = sqlQuery.ExecuteReadSQL(sql, QueryConnection);

			if (dataTable == null)
			{
				log.LogError("ExecuteReadSQL returned null table");
				return false;
			}
			// Duplicate rows abort without writing. No rows fall through to return true with empty
			// outputs.
			if (dataTable.Rows.Count > 1)
			{
				log.LogError(string.Format("Found more than one match for id {0}", reportContainerId));
				return false;
			}

			foreach (DataRow dataRow in dataTable.Rows)
			{
				try
				{
					string reportContainerXml = GetDataRowField<string>(dataRow, "ReportContainerXML");
					string reportContainerName = GetDataRowField<string>(dataRow, "ReportContainerName");
					string description = GetDataRowField<string>(dataRow, "ReportContainerDescription");
					string folder = GetDataRowField<string>(dataRow, "InternalName");

					string updatedDate = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff}", GetDateTimeDataRowField(dataRow, "UpdatedDate"));

					originalXml = reportContainerXml;
					if (log.IsEnabled(LogLevel.Debug))
						log.LogDebug("Read reportcontainer " + reportContainerId + " from the database.");

					reportContainerXml = ReplaceNodeValueAndAttributes(reportContainerXml, from, to);

					reportContainerName = reportContainerName != null ? ReplaceCaseInsensitive(reportContainerName, from, to) : null;
					description = description != null ? ReplaceCaseInsensitive(description, from, to) : null;
					folder = folder != null ? ReplaceCaseInsensitive(folder, from, to) : null;
					// The new updated date comes from the local clock at the time of the rewrite,
					// rounded through SqlDateTime.
					updatedDate = global::Pellalix.Common.Utilities.Utilities.CreateDBDateStringValue(new SqlDateTime(DateTime.Now).Value);

					sql = SQLStatements.UpdateReportContainerByColumns(reportContainerId, reportContainerName, reportContainerXml, description, folder, updatedDate, UserName);

					sqlQuery.ExecuteWriteSQL(sql, QueryConnection, true);
					resultingXml = reportContainerXml;
					caption = reportContainerName;
					if (log.IsEnabled(LogLevel.Debug))
						log.LogDebug("Saved changed reportcontainer " + reportContainerId + " to the database.");

					return true;
				}
				catch (Exception e)
				{
					// Errors here are logged and reported as false, so the wrapper above never
					// sees them and SQLErrorMessage keeps its previous value.
					log.LogError(e, string.Empty);
					return false;
				}
			}
			return true;
		}

		//for Folder
		private bool ReplaceInFolder(IPellalixBaseElement elem, string from, string to, out string caption)
		{
			// Folder wrapper with the same logging and SQLErrorMessage handling. This overload
			// returns only a caption, with no XML pair.
			if (log.IsEnabled(LogLevel.Debug))
				log.LogDebug("Start ReplaceInFolder");

			try
			{
				return this.ReplaceInFolder(elem.ID, from, to, out caption);
			}
			catch (Exception ex)
			{
				this.SQLErrorMessage = ex.GetExceptionMessage();
				throw;
			}
			finally
			{
				if (log.IsEnabled(LogLevel.Debug))
					log.LogDebug("End ReplaceInFolder");
			}
		}

		#endregion
	}
}
