/*
 * Serves an Analysis Services server through ADOMD.NET. It runs MDX and DAX text and reads cube
 * metadata from schema rowsets into the engine's entity types. The two query methods borrow a
 * connection from the injected pool, keyed by the connection string, and time each phase with
 * stopwatches. They turn most failures into a status and message on the returned QueryResult
 * instead of throwing. Metadata methods each open, use and close their own connection. The "Async"
 * methods do all their work synchronously and return completed tasks. DAX model metadata is read
 * through ADOTabular and turned into a node tree by BuildDaxMetaTree and AddColumnNode.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Diagnostics;
using LannoRio.Pellalix.Engine.Query;
using LannoRio.Pellalix.Engine.Schemas;
using LannoRio.Pellalix.Engine.Schemas.OLAP.Entitites;
using LannoRio.Pellalix.Engine.Query.State;
using LannoRio.Pellalix.Engine.Schemas.OLAP;
using Database = LannoRio.Pellalix.Engine.Schemas.OLAP.Entitites.Database;
using Cube = LannoRio.Pellalix.Engine.Schemas.OLAP.Entitites.Cube;
using Dimension = LannoRio.Pellalix.Engine.Schemas.OLAP.Entitites.Dimension;
using Hierarchy = LannoRio.Pellalix.Engine.Schemas.OLAP.Entitites.Hierarchy;
using Level = LannoRio.Pellalix.Engine.Schemas.OLAP.Entitites.Level;
using Measure = LannoRio.Pellalix.Engine.Schemas.OLAP.Entitites.Measure;
using Member = LannoRio.Pellalix.Engine.Schemas.OLAP.Entitites.Member;
using Set = LannoRio.Pellalix.Engine.Schemas.OLAP.Entitites.Set;
using Action = LannoRio.Pellalix.Engine.Schemas.OLAP.Entitites.Action;
using Pellalix.Common.Logging;
using MeasureGroup = LannoRio.Pellalix.Engine.Schemas.OLAP.Entitites.MeasureGroup;
using Microsoft.AnalysisServices.AdomdClient;
using Microsoft.Extensions.Logging;

namespace LannoRio.Pellalix.Engine.Providers.OLAP
{
	/// <summary>
	/// Each instance is bound to one QueryConnection. ExecuteDaxAsync writes the server type onto
	/// that object, and no other method here writes to it.
	/// </summary>
	public class SSASProviderDirect : IProvider
	{
		/// <summary>
		/// Holds the server, catalog and connection string. The properties below read it on every
		/// access instead of caching it, so a change made to this object shows up in the next call.
		/// </summary>
		global::Pellalix.Common.Olap.QueryConnection queryConnection;
		/// <summary>
		/// Created from the static logger factory in the constructor, not injected.
		/// </summary>
		Microsoft.Extensions.Logging.ILogger<SSASProviderDirect> log;
		/// <summary>
		/// Lends open connections to ExecuteMdxAsync and ExecuteDaxAsync, keyed by the full
		/// connection string. Every other method opens a fresh AdomdConnection instead. The
		/// constructor does not check it for null.
		/// </summary>
		private IAdomdConnectionPool pool;
		string ConnectionString => queryConnection.ConnectionString;
		private string _connectionString = string.Empty;

		/// <summary>
		/// Copy of the connection string for trace and error logs. The string is parsed into
		/// key/value pairs, the Password and Pwd keys are removed and the rest is rebuilt;
		/// DbConnectionStringBuilder matches keys without regard to case. If parsing fails, the
		/// logs get an empty string instead of the raw text.
		/// </summary>
		string LoggableConnectionString
		{
			get
			{
				try
				{
					var builder = new System.Data.Common.DbConnectionStringBuilder();
					builder.ConnectionString = ConnectionString;
					builder.Remove("Password");
					builder.Remove("Pwd");
					return builder.ConnectionString;
				}
				catch (Exception)
				{
					return string.Empty;
				}
			}
		}

		/// <summary>
		/// Only queryConnection is checked for null. pool is stored as given and is first touched
		/// when a query runs.
		/// </summary>
		public SSASProviderDirect(global::Pellalix.Common.Olap.QueryConnection queryConnection, IAdomdConnectionPool pool)
		{
			if (queryConnection == null)
			{
				throw new ArgumentNullException(nameof(queryConnection));
			}
			this.log = global::Pellalix.Common.Logging.Logging.LoggerFactory.CreateLogger<SSASProviderDirect>();
			this.pool = pool;
			this.queryConnection = queryConnection;
		}

		/// <summary>
		/// Reads straight through to queryConnection. InitialCatalog is the CATALOG_NAME
		/// restriction most metadata methods filter on.
		/// </summary>
		public string DataSource => queryConnection.Server;
        public string InitialCatalog => queryConnection.InitialCatalog;

		/// <summary>
		/// Runs MDX through a pooled connection, loads the XML response into a CellSet and lets
		/// MdxResultParser fill the result. Four timings are kept: opening covers pool.Get,
		/// execution runs from sending until the CellSet has loaded, connection covers the whole
		/// use, and closing covers the return or the dispose. An exception from pool.Get is not
		/// caught. Because the method is not async, it reaches the caller directly instead of
		/// arriving as a faulted task.
		/// </summary>
		public System.Threading.Tasks.Task<LannoRio.Pellalix.Engine.Result.QueryResult> ExecuteMdxAsync(string Query, int executionTimeout = 0)
		{
			AdomdConnection conn = null;
			CellSet cs = null;

			var queryResult = new LannoRio.Pellalix.Engine.Result.QueryResult { ExecutionStatus = global::Pellalix.Common.Logging.ExecutionStatus.NotExecuted };

			var stpExecution = new Stopwatch();
			var stpConnOpening = new Stopwatch();
			var stpConnection = new Stopwatch();
			var stpConnClosing = new Stopwatch();

			// Decides whether the connection goes back to the pool. It also becomes the result's
			// status unless the parser sets one of its own.
			ExecutionStatus ExecutionStatus = ExecutionStatus.NotExecuted;
			string MDXErrorMessage = string.Empty;
			string ParsingErrorMessage = string.Empty;
			// isTimeout is set by every failure branch below, not only by timeouts, and parsing
			// runs only while it is false. hasError is set only for the single ADOMD error code
			// compared below, and it ends up in QueryResult.Timeout.
			bool isTimeout = false;
			bool hasError = false;

			// queryStarted is set just before the query is sent. queryEnded is set only after a
			// successful load, so a failed query leaves it at tick zero.
			DateTime queryStarted = new DateTime(0);
			DateTime queryEnded = new DateTime(0);

			if (String.IsNullOrEmpty(Query))
			{
				MDXErrorMessage = "The Query argument was empty.A valid MDX query must be provided to the ExecuteMdx function.";
				ExecutionStatus = ExecutionStatus.Exceptionics;
			}
			stpConnOpening.Start();
			// Sits outside the try, so a failure to get a connection propagates and nothing below
			// runs.
			conn = pool.Get(ConnectionString);
			stpConnOpening.Stop();

			try
			{
				stpConnection.Start();

				using (AdomdCommand cmd = conn.CreateCommand())
				{
					cmd.CommandText = Query;
					cmd.CommandTimeout = executionTimeout;

					// Sets the XMLA Content property to Data, so the response carries the data
					// without the schema part.
					cmd.Properties.Add("Content", "Data");

					System.Xml.XmlReader reader = null;
					try
					{
						queryStarted = DateTime.Now;

						stpExecution.Start();

						// Reading the response as XML, not as a cell set, lets the catch below
						// scan the same reader for a server Error element when loading fails.
						reader = cmd.ExecuteXmlReader();

						try
						{
							cs = CellSet.LoadXml(reader);
							stpExecution.Stop();
							queryEnded = DateTime.Now;
							stpConnection.Stop();

						}
						catch (Exception ex)
						{
							stpExecution.Stop();
							isTimeout = true;
							string er = "";

							if (reader != null)
							{
								// Reading resumes wherever LoadXml stopped, and the first matching
								// Error element ends the scan.
								while (reader.Read())
								{
									if (reader.NodeType == XmlNodeType.Element && reader.Name == "Error" && reader.HasAttributes)
									{
										string code = reader.GetAttribute("ErrorCode");
										er = reader.GetAttribute("Description") + " (" + code + ")";
										break;
									}
								}
							}

							if (String.IsNullOrEmpty(er))
							{
								// No Error element was found. The rethrow keeps the stack trace,
								// runs the finally that closes the reader, and lands in the typed
								// catches after this block.
								throw;
							}

							// MdxExceptionics keeps the connection eligible for the pool, since
							// the server answered.
							ExecutionStatus = ExecutionStatus.MdxExceptionics;
							MDXErrorMessage = er;

							log.LogError(ex, er);

						}
						finally
						{
							// Runs on success and after the Error scan. This try is entered only
							// once ExecuteXmlReader has returned.
							reader.Close();
							reader.Dispose();
						}

					}
					catch (AdomdErrorResponseException eErrorResponse)
					{
						isTimeout = true;
						string msg = string.Empty;
						msg = "Adomd Exception(s) was raised during the last query attempt:" + Environment.NewLine;
						// Every server error goes into the message as "code : message" on its own
						// line. Only the one code compared below sets hasError.
						foreach (AdomdError item in eErrorResponse.Errors)
						{
							msg = msg + item.ErrorCode.ToString() + " : " + item.Message + Environment.NewLine;
							if (item.ErrorCode == -1056178127)
							{
								hasError = true;
							}
						}
						ExecutionStatus = ExecutionStatus.MdxExceptionics;
						MDXErrorMessage = msg;

						log.LogError(eErrorResponse, msg);

					}
					catch (AdomdConnectionException eConnectionResponse)
					{
						// ConnectionExceptionics makes the finally close and dispose the
						// connection instead of pooling it.
						isTimeout = true;
						ExecutionStatus = ExecutionStatus.ConnectionExceptionics;

						MDXErrorMessage = eConnectionResponse.Message;

						var errorMessage = String.Format("An AdomdConnectionException was raised while executing MDX. ErrorMessage: {0}", eConnectionResponse.Message);

						log.LogError(eConnectionResponse, errorMessage);
					}
					catch (AdomdException eResponse)
					{
						isTimeout = true;
						ExecutionStatus = ExecutionStatus.MdxExceptionics;
						MDXErrorMessage = eResponse.Message;

						var errorMessage = String.Format("An AdomdException was raised while executing MDX. ErrorMessage: {0}", eResponse.Message);

						log.LogError(eResponse, errorMessage);
					}
					catch (Exception e)
					{
						// A generic failure maps to Exceptionics, which also keeps the connection
						// out of the pool.
						isTimeout = true;
						ExecutionStatus = ExecutionStatus.Exceptionics;
						MDXErrorMessage = e.Message;

						var errorMessage = String.Format("An Exception was raised while executing MDX. ErrorMessage: {0}", e.Message);

						log.LogError(e, errorMessage);

					}
					finally
					{
						// The load-failure path already stops this watch. This covers exceptions
						// thrown by ExecuteXmlReader itself, which leave it running.
						if (stpExecution.IsRunning)
						{
							stpExecution.Stop();
						}
					}

				}

				// Parsing is skipped after any failure above; cs has been loaded whenever this is
				// true.
				if (!isTimeout)
				{
					LannoRio.Pellalix.Engine.Result.MdxResultParser parser = new LannoRio.Pellalix.Engine.Result.MdxResultParser();
					// FillQueryResult may set its own ExecutionStatus. OK is assigned only if
					// it left the status at NotExecuted.
					parser.FillQueryResult(cs, ref queryResult);



					if (queryResult.ExecutionStatus == ExecutionStatus.NotExecuted)
					{
						ExecutionStatus = ExecutionStatus.OK;
					}
				}

			}
			catch (Exception e)
			{
				log.LogError(e, "An error occured while exeucuting a MDX query:" + e.Message);

				MDXErrorMessage = e.Message;
				ExecutionStatus = ExecutionStatus.Fatality;
			}
			finally
			{
				stpConnClosing.Start();
				// Only connections that ended in OK or an MDX error go back to the pool.
				// After any other end the connection is closed here.
				if (ExecutionStatus == ExecutionStatus.OK || ExecutionStatus == ExecutionStatus.MdxExceptionics)
				{
					pool.Return(ConnectionString, conn);
				}
				else
				{
					// This branch also runs after a successful query when FillQueryResult set a
					// status of its own. The local status then stays NotExecuted, so the
					// connection is closed here even though the query ran.
					conn.Close();
					conn.Dispose();
				}
				stpConnClosing.Stop();

				// Still running only if an exception skipped the stop that follows a successful
				// load.
				if (stpConnection.IsRunning)
				{
					stpConnection.Stop();
				}

			}

			queryResult.QueryType = "mdx";
			queryResult.MDX = Query;
			// A status set by the parser wins; otherwise the local one is used. For example, if
			// the parser left NotExecuted and the local status is OK, the result is OK.
			queryResult.ExecutionStatus = queryResult.ExecutionStatus == ExecutionStatus.NotExecuted ? ExecutionStatus : queryResult.ExecutionStatus;
			queryResult.MdxErrorMessage = MDXErrorMessage;
			queryResult.ParsingErrorMessage = ParsingErrorMessage;
			// Timeout reflects hasError, so only that single server error code, not the broader
			// isTimeout flag.
			queryResult.Timeout = hasError;
			queryResult.ExecutionDuration = stpExecution.ElapsedMilliseconds;
			queryResult.ConnectionOpeningDuration = stpConnOpening.ElapsedMilliseconds;
			queryResult.ConnectionDuration = stpConnection.ElapsedMilliseconds;
			queryResult.ConnectionClosingDuration = stpConnClosing.ElapsedMilliseconds;
			queryResult.ConnectionString = this.ConnectionString;
			queryResult.ExecutionStarted = queryStarted;
			queryResult.ExecutionEnded = queryEnded;

			// Everything above ran synchronously, so the task is already completed when it is
			// returned.
			return System.Threading.Tasks.Task.FromResult(queryResult);
		}

		/// <summary>
		/// Synchronous form of ExecuteMdxAsync, which completes synchronously, so this does not block.
		/// </summary>
		public LannoRio.Pellalix.Engine.Result.QueryResult ExecuteMdx(string mdx, int executionTimeout = 0)
		{
			return ExecuteMdxAsync(mdx, executionTimeout).Result;
		}

		/// <summary>
		/// Adds a restriction only for each non-empty argument, so null or empty arguments widen
		/// the MDSCHEMA_ACTIONS query. catalogName must be non-null, because it is lowercased
		/// before its empty check. The connection switches database when the name differs from the
		/// current one, ignoring case.
		/// </summary>
		public List<Action> GetActions(string catalogName, string schemaName, string cubeName, string actionName, string actionType, string coordinate, string coordinateType, string invocation)
		{
			AdomdConnection conn;

			List<Action> actions = new List<Action>();
            if (log.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Trace))
            {
                log.LogTrace("GetActions using connection string: " + this.LoggableConnectionString + ".");
            }
            using (conn = new AdomdConnection(this.ConnectionString))
			{
				conn.ShowHiddenObjects = true;
				conn.Open();

				if (catalogName.ToLower() != conn.Database.ToLower())
				{
					conn.ChangeDatabase(catalogName);
				}
				AdomdRestrictionCollection restr = new AdomdRestrictionCollection();

				if (!string.IsNullOrEmpty(catalogName))
				{
					restr.Add(new AdomdRestriction("CATALOG_NAME", catalogName));
				}
				if (!string.IsNullOrEmpty(schemaName))
				{
					restr.Add(new AdomdRestriction("SCHEMA_NAME", schemaName));
				}
				if (!string.IsNullOrEmpty(cubeName))
				{
					restr.Add(new AdomdRestriction("CUBE_NAME", cubeName));
				}
				if (!string.IsNullOrEmpty(actionName))
				{
					restr.Add(new AdomdRestriction("ACTION_NAME", actionName));
				}
				if (!string.IsNullOrEmpty(actionType))
				{
					restr.Add(new AdomdRestriction("ACTION_TYPE", actionType));
				}
				if (!string.IsNullOrEmpty(coordinate))
				{
					restr.Add(new AdomdRestriction("COORDINATE", coordinate));
				}
				if (!string.IsNullOrEmpty(coordinateType))
				{
					restr.Add(new AdomdRestriction("COORDINATE_TYPE", coordinateType));
				}
				if (!string.IsNullOrEmpty(invocation))
				{
					restr.Add(new AdomdRestriction("INVOCATION", invocation));
				}

				DataTable dtActions = conn.GetSchemaDataSet("MDSCHEMA_ACTIONS", restr).Tables[0];

				// Columns are read by position, not by name: 2 cube, 3 unique name, 4 action type,
				// 5 coordinate, 6 coordinate type, 7 both name and caption, 8 description, 9
				// content, 11 invocation.
				foreach (DataRow row1 in dtActions.Rows) // Iterate through the rows of the DataTable
				{
					bool isThere = false;


					// A row is kept only if column 4, parsed as an integer, equals the value of
					// some ActionType member; for example, "2" is kept only if ActionType defines
					// a member with value 2. Convert.ToInt32 throws on empty or non-numeric text.
					foreach (var item in Enum.GetValues(typeof(global::Pellalix.Common.ActionType)))
					{
						if ((int)(global::Pellalix.Common.ActionType)item == Convert.ToInt32(row1[4].ToString()))
						{
							isThere = true;
							break;
						}
					}
					if (isThere)
					{

						global::Pellalix.Common.ActionType number = global::Pellalix.Common.ActionType.Action;
						// Enum.TryParse accepts numeric text, so number takes the value already
						// known to be defined. The initial Action value remains only if parsing
						// fails.
						Enum.TryParse<global::Pellalix.Common.ActionType>(row1[4].ToString(), out number);

						actions.Add(new Action()
						{
							CubeName = row1[2].ToString(),
							Name = row1[7].ToString(),
							ActionType = number,
							Coordinate = row1[5].ToString(),
							CoordinateType = Convert.ToInt32(row1[6].ToString()),
							Caption = row1[7].ToString(),
							Description = row1[8].ToString(),
							Content = row1[9].ToString(),
							Invocation = Convert.ToInt32(row1[11].ToString()),
							UniqueName = row1[3].ToString()
						});

					}
				}

				// Close(true) ends the server session, and the using block then disposes the
				// connection.
				conn.Close(true);

			}

			return actions;

		}

		/// <summary>
		/// Lists every catalog from the Catalogs schema rowset, with no restrictions. Errors while
		/// reading rows are logged as a warning and the catalogs collected so far are returned;
		/// errors from Open propagate. Name, Caption and UniqueName all carry CATALOG_NAME.
		/// </summary>
		public List<CommonDatabase> GetCatalogs()
		{
			AdomdConnection conn;


			List<CommonDatabase> catalogs = new List<CommonDatabase>();
            if (log.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Trace))
            {
                log.LogTrace("GetCatalogs using connection string: " + this.LoggableConnectionString + ".");
            }
            using (conn = new AdomdConnection(this.ConnectionString))
			{
				conn.ShowHiddenObjects = true;
				conn.Open();
				try
				{
					DataTable dt = conn.GetSchemaDataSet(AdomdSchemaGuid.Catalogs, null).Tables[0];

					foreach (DataRow row in dt.Rows) // Iterate through the rows of the DataTable
					{
						var cat = new LannoRio.Pellalix.Engine.Schemas.OLAP.Entitites.Database()
						{
							Name = row["CATALOG_NAME"].ToString(),
							Description = row["DESCRIPTION"].ToString(),
							Caption = row["CATALOG_NAME"].ToString(),
							Provider = this,
							DataSource = this.DataSource,
							UniqueName = row["CATALOG_NAME"].ToString()
						};

						catalogs.Add(cat);

					}
				}
				catch (Exception e)
				{

					if (log.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Warning))
					{
						log.LogWarning("An error occured while trying to add catalog (database) to server: " + e.Message);
					}
				}


				conn.Close(true);

			}

			return catalogs;

		}

		/// <summary>
		/// Scoped to InitialCatalog. Only rows with an empty BASE_CUBE_NAME become cubes, so rows
		/// that name a base cube are left out. Both update times go through Convert.ToDateTime, so
		/// those columns must hold convertible values.
		/// </summary>
		public List<Cube> GetCubes()
		{
			AdomdConnection conn;

			List<Cube> cubes = new List<Cube>();

            if (log.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Trace))
            {
                log.LogTrace("GetCubes using connection string: " + this.LoggableConnectionString + ".");
            }

            using (conn = new AdomdConnection(this.ConnectionString))
			{
				conn.ShowHiddenObjects = true;
				conn.Open();

				AdomdRestrictionCollection restr = new AdomdRestrictionCollection();
				restr.Add(new AdomdRestriction("CATALOG_NAME", InitialCatalog));

				DataTable dtCubes = conn.GetSchemaDataSet("MDSCHEMA_CUBES", restr).Tables[0];

				foreach (DataRow row in dtCubes.Rows) // Iterate through the rows of the DataTable
				{
					if (String.IsNullOrEmpty(row["BASE_CUBE_NAME"].ToString()))
					{
						cubes.Add(new Cube()
						{
							CatalogName = row["CATALOG_NAME"].ToString(),
							Caption = row["CUBE_CAPTION"].ToString(),
							UniqueName = row["CUBE_NAME"].ToString(),
							Description = row["DESCRIPTION"].ToString(),
							LastSchemaUpdate = Convert.ToDateTime(row["LAST_SCHEMA_UPDATE"]),
							LastDataUpdate = Convert.ToDateTime(row["LAST_DATA_UPDATE"]),
							Provider = this
						});
					}
				}

				conn.Close(true);
			}

			return cubes;

		}

		/// <summary>
		/// Both restrictions are always sent, so cubeName goes to the server as given.
		/// </summary>
		public List<Dimension> GetDimensions(string cubeName)
		{
			AdomdConnection conn;

			List<Dimension> dimensions = new List<Dimension>();

			AdomdRestrictionCollection restr = new AdomdRestrictionCollection();
			restr.Add(new AdomdRestriction("CATALOG_NAME", InitialCatalog));
			restr.Add(new AdomdRestriction("CUBE_NAME", cubeName));

			if (log.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Trace))
            {
                log.LogTrace("GetDimensions using connection string: " + this.LoggableConnectionString + ".");
            }

            using (conn = new AdomdConnection(this.ConnectionString))
			{
				conn.ShowHiddenObjects = true;
				conn.Open();

				DataTable dtDimensions = conn.GetSchemaDataSet("MDSCHEMA_DIMENSIONS", restr).Tables[0];

				foreach (DataRow row in dtDimensions.Rows) // Iterate through the rows of the DataTable
				{
					// The measures dimension is dropped by caption, not by unique name. Any
					// dimension captioned "measures" in any casing is left out.
					if (row["DIMENSION_CAPTION"].ToString().ToUpper() != "MEASURES")
					{

						dimensions.Add(new Dimension()
						{
							CatalogName = row["CATALOG_NAME"].ToString(),
							CubeName = row["CUBE_NAME"].ToString(),
							Caption = row["DIMENSION_CAPTION"].ToString(),
							Description = row["DESCRIPTION"].ToString(),
							UniqueName = row["DIMENSION_UNIQUE_NAME"].ToString(),
							DimensionType = row["DIMENSION_TYPE"].ToString(),
							Provider = this
						});
					}
				}
				conn.Close(true);
			}

			return dimensions;

		}

		/// <summary>
		/// All three restrictions are always added, so each argument reaches the server as given.
		/// GROUPING_BEHAVIOR is cast straight to the GroupingBehavior enum, and HIERARCHY_ORIGIN is
		/// parsed as an integer.
		/// </summary>
		public List<Hierarchy> GetHierarchies(string cubeName, string dimensionUniqueName)
		{

			AdomdConnection conn;

			var restr = new AdomdRestrictionCollection();

			List<Hierarchy> hierarchies = new List<Hierarchy>();

			restr.Add(new AdomdRestriction("CATALOG_NAME", InitialCatalog));
			restr.Add(new AdomdRestriction("CUBE_NAME", cubeName));
			restr.Add(new AdomdRestriction("DIMENSION_UNIQUE_NAME", dimensionUniqueName));

			if (log.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Trace))
            {
                log.LogTrace("GetHierarchies using connection string: " + this.LoggableConnectionString + ".");
            }
            using (conn = new AdomdConnection(this.ConnectionString))
			{
				conn.ShowHiddenObjects = true;
				conn.Open();

				DataTable dt = conn.GetSchemaDataSet("MDSCHEMA_HIERARCHIES", restr).Tables[0];
				foreach (DataRow row in dt.Rows) // Iterate through the rows of the DataTable
				{
					hierarchies.Add(new Hierarchy()
					{
						CatalogName = row["CATALOG_NAME"].ToString(),
						CubeName = row["CUBE_NAME"].ToString(),
						Caption = row["HIERARCHY_CAPTION"].ToString(),
						UniqueName = row["HIERARCHY_UNIQUE_NAME"].ToString(),
						Description = row["DESCRIPTION"].ToString(),
						DefaultMember = row["DEFAULT_MEMBER"].ToString(),
						Dimension = row["DIMENSION_UNIQUE_NAME"].ToString(),
						AllMember = row["ALL_MEMBER"].ToString(),
						DisplayFolderName = row["HIERARCHY_DISPLAY_FOLDER"].ToString(),
						GroupingBehavior = (global::Pellalix.Common.GroupingBehavior)Convert.ToInt32(row["GROUPING_BEHAVIOR"]),
						HierarchyOrigin = Convert.ToInt32(row["HIERARCHY_ORIGIN"].ToString()),
						Provider = this
					});
				}

				conn.Close(true);
			}

			return hierarchies;

		}

		/// <summary>
		/// The server filter stops at the dimension. The hierarchy is matched in memory with an
		/// exact, case-sensitive comparison of HIERARCHY_UNIQUE_NAME, so the levels of every
		/// hierarchy in the dimension are fetched and all but the requested one are discarded.
		/// Ordinal comes from LEVEL_NUMBER.
		/// </summary>
		public List<Level> GetLevels(string cubeName, string dimensionUniqueName, string hierarchyUniqueName)
		{

			AdomdConnection conn;

			List<Level> levels = new List<Level>();

			AdomdRestrictionCollection restr = new AdomdRestrictionCollection();
			restr.Add(new AdomdRestriction("CATALOG_NAME", InitialCatalog));
			restr.Add(new AdomdRestriction("CUBE_NAME", cubeName));
			restr.Add(new AdomdRestriction("DIMENSION_UNIQUE_NAME", dimensionUniqueName));

			if (log.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Trace))
            {
                log.LogTrace("GetLevels using connection string: " + this.LoggableConnectionString + ".");
            }
            using (conn = new AdomdConnection(this.ConnectionString))
			{
				conn.ShowHiddenObjects = true;
				conn.Open();

				DataTable dtLevels = conn.GetSchemaDataSet("MDSCHEMA_LEVELS", restr).Tables[0];

				foreach (DataRow row in dtLevels.Rows) // Iterate through the rows of the DataTable
				{
					if (row["HIERARCHY_UNIQUE_NAME"].ToString() == hierarchyUniqueName)
					{
						levels.Add(new Level()
						{
							CatalogName = row["CATALOG_NAME"].ToString(),
							CubeName = row["CUBE_NAME"].ToString(),
							Caption = row["LEVEL_CAPTION"].ToString(),
							UniqueName = row["LEVEL_UNIQUE_NAME"].ToString(),
							Hierarchy = row["HIERARCHY_UNIQUE_NAME"].ToString(),
							Dimension = row["DIMENSION_UNIQUE_NAME"].ToString(),
							Ordinal = Convert.ToInt32(row["LEVEL_NUMBER"]),
							LevelType = row["LEVEL_TYPE"].ToString(),
							Provider = this
						});
					}
				}

				conn.Close(true);
			}

			return levels;

		}

		/// <summary>
		/// Returns one MeasureGroup per MDSCHEMA_MEASUREGROUPS row of cubeName in InitialCatalog.
		/// MEASUREGROUP_NAME serves as the unique name.
		/// </summary>
		public List<MeasureGroup> GetMeasureGroups(string cubeName)
		{
			AdomdConnection conn;

			var restr = new AdomdRestrictionCollection();

			List<MeasureGroup> measureGroups = new List<MeasureGroup>();

			restr.Add(new AdomdRestriction("CATALOG_NAME", InitialCatalog));
			restr.Add(new AdomdRestriction("CUBE_NAME", cubeName));

			if (log.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Trace))
            {
                log.LogTrace("GetMeasureGroups using connection string: " + this.LoggableConnectionString + ".");
            }

            using (conn = new AdomdConnection(this.ConnectionString))
			{
				conn.ShowHiddenObjects = true;
				conn.Open();

				DataTable dt = conn.GetSchemaDataSet("MDSCHEMA_MEASUREGROUPS", restr).Tables[0];

				foreach (DataRow row in dt.Rows) // Iterate through the rows of the DataTable
				{

					measureGroups.Add(new MeasureGroup()
					{
						CatalogName = row["CATALOG_NAME"].ToString(),
						CubeName = row["CUBE_NAME"].ToString(),
						Caption = row["MEASUREGROUP_CAPTION"].ToString(),
						UniqueName = row["MEASUREGROUP_NAME"].ToString(),
						Description = row["DESCRIPTION"].ToString(),
						Provider = this
					});
				}

				conn.Close(true);

			}

			return measureGroups;

		}

		/// <summary>
		/// Queries the $SYSTEM.MDSCHEMA_MEASURES view for visible measures of cubeName in
		/// InitialCatalog and returns their measure group names, each once, in first-seen order.
		/// Groups without a visible measure are not listed. Single quotes in the names are doubled
		/// to stay inside the string literals; for example, Sales'Q becomes Sales''Q.
		/// </summary>
		public List<string> GetNonEmptyMeasureGroups(string cubeName)
		{

			AdomdConnection conn;

			List<string> measureGroups = new List<string>();

            if (log.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Trace))
            {
                log.LogTrace("GetNonEmptyMeasureGroups using connection string: " + this.LoggableConnectionString + ".");
            }

            using (conn = new AdomdConnection(this.ConnectionString))
			{
				conn.ShowHiddenObjects = true;
				conn.Open();

				DataTable dt = new DataTable();

				var queryText = $"SELECT [MEASUREGROUP_NAME], [MEASURE_NAME] FROM $SYSTEM.MDSCHEMA_MEASURES WHERE [CUBE_NAME] = '{cubeName?.Replace("'", "''")}' AND [CATALOG_NAME] = '{InitialCatalog?.Replace("'", "''")}' AND [MEASURE_IS_VISIBLE]";

				using (AdomdCommand cmd = conn.CreateCommand())
				{
					cmd.CommandText = queryText;
					cmd.Properties.Add("Content", "Data");

					try
					{
						// KeyInfo is passed to the reader, and PellalixDataReader turns it into a
						// DataTable. Its names are then deduplicated with Contains, a linear scan
						// per row.
						AdomdDataReader reader = cmd.ExecuteReader(CommandBehavior.KeyInfo);

						if (reader != null)
						{
							var pellalixReader = new PellalixDataReader(reader, 0);
							dt = pellalixReader.ToDataTable();
						}

						foreach (DataRow row in dt.Rows)
						{
							if (!measureGroups.Contains(row["MEASUREGROUP_NAME"] as string))
							{
								measureGroups.Add(row["MEASUREGROUP_NAME"] as string);
							}
						}

					}
					catch (AdomdErrorResponseException eErrorResponse)
					{
						string msg = string.Empty;
						msg = "Adomd Exception(s) was raised during the last query attempt:" + Environment.NewLine;
						foreach (AdomdError item in eErrorResponse.Errors)
						{
							msg = msg + item.ErrorCode.ToString() + " : " + item.Message + Environment.NewLine;
						}
						return null;

					}
					catch (AdomdConnectionException eConnectionResponse)
					{
						string errorMessage = string.Format("An AdomdConnectionException was raised while executing query. ErrorMessage: {0}", eConnectionResponse.Message);
						return null;
					}
					catch (AdomdException eResponse)
					{
						string errorMessage = string.Format("An AdomdException was raised while executing query. ErrorMessage: {0}", eResponse.Message);
						return null;
					}
					catch (Exception e)
					{
						string errorMessage = string.Format("An Exception was raised while executing query. ErrorMessage: {0}", e.Message);
						return null;
					}

				}

				conn.Close(true);
			}

			return measureGroups;

		}

		//This method gets all measures and calculated members
		public List<Measure> GetMeasures(string cubeName, string measureGroup)
		{
			AdomdConnection conn;

			AdomdRestrictionCollection restr = new AdomdRestrictionCollection();

			List<Measure> measures = new List<Measure>();

			restr.Add(new AdomdRestriction("CATALOG_NAME", InitialCatalog));
			restr.Add(new AdomdRestriction("CUBE_NAME", cubeName));
			restr.Add(new AdomdRestriction("MEASUREGROUP_NAME", measureGroup));

			if (log.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Trace))
            {
                log.LogTrace("GetMeasures using connection string: " + this.LoggableConnectionString + ".");
            }

            using (conn = new AdomdConnection(this.ConnectionString))
			{
				conn.ShowHiddenObjects = true;
				conn.Open();

				DataTable dtMeasures = conn.GetSchemaDataSet("MDSCHEMA_MEASURES", restr).Tables[0];

				bool isCalculated = false;

				var ordinal = 0;

				foreach (DataRow row1 in dtMeasures.Rows) // Iterate through the rows of the DataTable
				{
					int measureAggregator = Convert.ToInt32(row1["MEASURE_AGGREGATOR"].ToString());

					if (measureAggregator > 99 || measureAggregator < 1)
					{
						isCalculated = true;

					}
					else
					{
						isCalculated = false;
					}

					measures.Add(new Measure()
					{
						CatalogName = row1["CATALOG_NAME"].ToString(),
						CubeName = row1["CUBE_NAME"].ToString(),
						Caption = row1["MEASURE_CAPTION"].ToString(),
						Name = row1["MEASURE_NAME"].ToString(),
						UniqueName = row1["MEASURE_UNIQUE_NAME"].ToString(),
						IsCalculated = isCalculated,
						Expression = row1["EXPRESSION"].ToString(),
						IsVisible = Convert.ToBoolean(row1["MEASURE_IS_VISIBLE"]),
						Dimension = "[Measures]",
						Hierarchy = "[Measures]",
						MeasureDisplayFolder = row1["MEASURE_DISPLAY_FOLDER"].ToString(),
						MeasureGroupName = row1["MEASUREGROUP_NAME"].ToString(),
						Ordinal = ordinal,
						Provider = this
					});
					ordinal++;

				}

				conn.Close(true);


			}

			return measures;

		}

		/// <summary>
		/// Unlike GetMeasures, every restriction is optional, ShowHiddenObjects is not set, and
		/// only aggregators 1 to 99 are kept. Ordinal counts kept rows only: aggregators 1, 0 and 5
		/// give ordinals 0 and 1 here, but 0, 1 and 2 in GetMeasures. catalogName must be non-null
		/// for the ToLower comparison.
		/// </summary>
		public List<Measure> GetBasicMeasures(string catalogName, string schemaName, string cubeName, string measureName, string measureUniqueName)
		{
			AdomdConnection conn;

			var restr = new AdomdRestrictionCollection();

			List<Measure> measures = new List<Measure>();

            if (log.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Trace))
            {
                log.LogTrace("GetBasicMeasures using connection string: " + this.LoggableConnectionString + ".");
            }
            using (conn = new AdomdConnection(this.ConnectionString))
			{
				conn.Open();

				if (catalogName.ToLower() != conn.Database.ToLower())
				{
					conn.ChangeDatabase(catalogName);
				}
				if (!string.IsNullOrEmpty(catalogName))
				{
					restr.Add(new AdomdRestriction("CATALOG_NAME", catalogName));
				}
				if (!string.IsNullOrEmpty(schemaName))
				{
					restr.Add(new AdomdRestriction("SCHEMA_NAME", schemaName));
				}
				if (!string.IsNullOrEmpty(cubeName))
				{
					restr.Add(new AdomdRestriction("CUBE_NAME", cubeName));
				}
				if (!string.IsNullOrEmpty(measureName))
				{
					restr.Add(new AdomdRestriction("MEASURE_NAME", measureName));
				}
				if (!string.IsNullOrEmpty(measureUniqueName))
				{
					restr.Add(new AdomdRestriction("MEASURE_UNIQUE_NAME", measureUniqueName));
				}

				DataTable dtMeasures = conn.GetSchemaDataSet("MDSCHEMA_MEASURES", restr).Tables[0];

				var ordinal = 0;

				foreach (DataRow row in dtMeasures.Rows) // Iterate through the rows of the DataTable
				{
					int measureAggregator = Convert.ToInt32(row["MEASURE_AGGREGATOR"].ToString());

					if (measureAggregator <= 99 && measureAggregator >= 1)
					{

						measures.Add(new Measure()
						{
							Caption = row["MEASURE_CAPTION"].ToString(),
							Name = row["MEASURE_NAME"].ToString(),
							UniqueName = row["MEASURE_UNIQUE_NAME"].ToString(),
							IsCalculated = false,
							Expression = row["EXPRESSION"].ToString(),
							IsVisible = Convert.ToBoolean(row["MEASURE_IS_VISIBLE"]),
							CatalogName = row["CATALOG_NAME"].ToString(),
							CubeName = row["CUBE_NAME"].ToString(),
							Dimension = "[Measures]",
							Hierarchy = "[Measures]",
							MeasureDisplayFolder = row["MEASURE_DISPLAY_FOLDER"].ToString(),
							MeasureGroupName = row["MEASUREGROUP_NAME"].ToString(),
							Ordinal = ordinal,
							Provider = this
						});
						ordinal++;
					}


				}
				conn.Close(true);
			}

			return measures;

		}

		/// <summary>
		/// Walks the client-side metadata: the cube by Name, then the dimension, hierarchy and
		/// level by UniqueName, all with exact ordinal comparison. It takes up to maxNumbers
		/// members from index 0 of the first matching level. The checks after each loop unwind the
		/// nesting once a collection is found. No match gives an empty list.
		/// </summary>
		public List<Member> GetMembers(string cubeName, string dimensionUniqueName, string hierarchyUniqueName, string levelUniqueName, string levelNumber, int maxNumbers)
		{

			AdomdConnection conn;

			var members = new List<Member>();

			MemberCollection memberCollection = null;
            if (log.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Trace))
            {
                log.LogTrace("GetMembers using connection string: " + this.LoggableConnectionString + ".");
            }
            using (conn = new AdomdConnection(this.ConnectionString))
			{
				conn.ShowHiddenObjects = true;
				conn.Open();

				foreach (CubeDef cube in conn.Cubes)
				{

					if (cube.Name == cubeName)
					{
						foreach (Microsoft.AnalysisServices.AdomdClient.Dimension dim in cube.Dimensions)
						{
							if (dim.UniqueName == dimensionUniqueName)
							{
								foreach (Microsoft.AnalysisServices.AdomdClient.Hierarchy h in dim.Hierarchies)
								{
									if (h.UniqueName == hierarchyUniqueName)
									{
										foreach (Microsoft.AnalysisServices.AdomdClient.Level l in h.Levels)
										{
											if (l.UniqueName == levelUniqueName)
											{
                                                memberCollection = l.GetMembers(0, maxNumbers);
												break;
											}
										}
									}

									if (memberCollection != null)
									{
										break;
									}
								}

							}

							if (memberCollection != null)
							{
								break;
							}
						}
					}

					if (memberCollection != null)
					{
						break;
					}
				}

				if (memberCollection != null)
				{
					foreach (Microsoft.AnalysisServices.AdomdClient.Member m in memberCollection)
					{


						// Catalog, cube, dimension, hierarchy and level come from the arguments,
						// not from the member. LevelNumber is Convert.ToInt32 of the levelNumber
						// string: null gives 0 and non-numeric text throws. ParentUniqueName is
						// empty for members without a parent.
						members.Add(new Member()
						{
							CatalogName = InitialCatalog,
							CubeName = cubeName,
							Caption = m.Caption,
							UniqueName = m.UniqueName,
							ChildCount = Convert.ToInt32(m.ChildCount),
							Dimension = dimensionUniqueName,
							Hierarchy = hierarchyUniqueName,
							ParentUniqueName = m.Parent == null ? string.Empty : m.Parent.UniqueName,
							LevelName = levelUniqueName,
							LevelNumber = Convert.ToInt32(levelNumber),
							MemberType = Convert.ToInt32(m.Type),
							Provider = this
						});
					}
				}
				conn.Close(true);
			}

			return members;

		}

		/// <summary>
		/// Makes the same walk as GetMembers, but inside the matched level it looks for
		/// memberUniqueName among only the first maxNumbers members and returns that member's
		/// children. A member beyond that window is not found, and the list comes back empty. Level
		/// name and depth come from each child, not from the arguments.
		/// </summary>
		public List<Member> GetMemberMembers(string cubeName, string dimensionUniqueName, string hierarchyUniqueName, string levelUniqueName, string levelNumber, string memberUniqueName, int maxNumbers)
		{
			AdomdConnection conn;

			List<Member> members = new List<Member>();

			if (log.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Trace))
            {
                log.LogTrace("GetMemberMembers using connection string: " + this.LoggableConnectionString + ".");
            }

            using (conn = new AdomdConnection(this.ConnectionString))
			{
				conn.ShowHiddenObjects = true;
				conn.Open();

				MemberCollection memberCollection = null;

				foreach (CubeDef cube in conn.Cubes)
				{
					if (cube.Name == cubeName)
					{
						foreach (Microsoft.AnalysisServices.AdomdClient.Dimension dim in cube.Dimensions)
						{
							if (dim.UniqueName == dimensionUniqueName)
							{
								foreach (Microsoft.AnalysisServices.AdomdClient.Hierarchy h in dim.Hierarchies)
								{
									if (h.UniqueName == hierarchyUniqueName)
									{
										foreach (Microsoft.AnalysisServices.AdomdClient.Level l in h.Levels)
										{
											if (l.UniqueName == levelUniqueName)
											{
                                                foreach (Microsoft.AnalysisServices.AdomdClient.Member m in l.GetMembers(0, maxNumbers))
												{
													if (m.UniqueName == memberUniqueName)
													{
														memberCollection = m.GetChildren();
														break;
													}
												}
											}

											// The break on a member match leaves only the member
											// loop. This check then leaves the level loop, and the
											// checks further out leave the hierarchy and cube
											// loops.
											if (memberCollection != null)
											{
												break;
											}
										}
									}

									if (memberCollection != null)
									{
										break;
									}
								}

							}
						}
						if (memberCollection != null)
						{
							break;
						}
					}
				}

				if (memberCollection != null)
				{
					foreach (Microsoft.AnalysisServices.AdomdClient.Member m in memberCollection)
					{


						members.Add(new Member()
						{
							CatalogName = InitialCatalog,
							CubeName = cubeName,
							Caption = m.Caption,
							UniqueName = m.UniqueName,
							ChildCount = Convert.ToInt32(m.ChildCount),
							Dimension = dimensionUniqueName,
							Hierarchy = hierarchyUniqueName,
							ParentUniqueName = m.Parent == null ? string.Empty : m.Parent.UniqueName,
							LevelName = m.LevelName,
							LevelNumber = m.LevelDepth,
							MemberType = Convert.ToInt32(m.Type),
							Provider = this
						});
					}
				}
				conn.Close();
			}

			return members;

		}

		/// <summary>
		/// Returns one Set per MDSCHEMA_SETS row of cubeName. SET_NAME serves as the unique name,
		/// and DIMENSIONS is kept as the raw text the server sends.
		/// </summary>
		public List<Set> GetSets(string cubeName)
		{
			AdomdConnection conn;

			var restr = new AdomdRestrictionCollection();

			List<Set> sets = new List<Set>();

			restr.Add(new AdomdRestriction("CATALOG_NAME", InitialCatalog));
			restr.Add(new AdomdRestriction("CUBE_NAME", cubeName));

			if (log.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Trace))
            {
                log.LogTrace("GetSets using connection string: " + this.LoggableConnectionString + ".");
            }

            using (conn = new AdomdConnection(this.ConnectionString))
			{
				conn.ShowHiddenObjects = true;
				conn.Open();

				DataTable dtMeasures = conn.GetSchemaDataSet("MDSCHEMA_SETS", restr).Tables[0];

				foreach (DataRow row in dtMeasures.Rows) // Iterate through the rows of the DataTable
				{

					sets.Add(new Set()
					{
						CatalogName = row["CATALOG_NAME"].ToString(),
						CubeName = row["CUBE_NAME"].ToString(),
						Caption = row["SET_CAPTION"].ToString(),
						UniqueName = row["SET_NAME"].ToString(),
						Expression = row["Expression"].ToString(),
						DisplayFolderName = row["SET_DISPLAY_FOLDER"].ToString(),
						Dimensions = row["DIMENSIONS"].ToString(),
						Provider = this
					});
				}

				conn.Close(true);
			}

			return sets;

		}

		/// <summary>
		/// Returns one KPI per MDSCHEMA_KPIS row of cubeName. Value, goal, status and trend are
		/// kept as the text of their rowset columns, and the graphics as plain names.
		/// </summary>
		public List<KPI> GetKpis(string cubeName)
		{
			AdomdConnection conn;

			var restr = new AdomdRestrictionCollection();

			List<KPI> kpis = new List<KPI>();

			restr.Add(new AdomdRestriction("CATALOG_NAME", InitialCatalog));
			restr.Add(new AdomdRestriction("CUBE_NAME", cubeName));

			if (log.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Trace))
            {
                log.LogTrace("GetKpis using connection string: " + this.LoggableConnectionString + ".");
            }

            using (conn = new AdomdConnection(this.ConnectionString))
			{
				conn.ShowHiddenObjects = true;
				conn.Open();

				DataTable dtMeasures = conn.GetSchemaDataSet("MDSCHEMA_KPIS", restr).Tables[0];

				foreach (DataRow row in dtMeasures.Rows) // Iterate through the rows of the DataTable
				{
					var name = row["MEASUREGROUP_NAME"].ToString();
					kpis.Add(new KPI()
					{
						CatalogName = row["CATALOG_NAME"].ToString(),
						CubeName = row["CUBE_NAME"].ToString(),
						Caption = row["KPI_CAPTION"].ToString(),
						UniqueName = row["KPI_NAME"].ToString(),
						Description = row["KPI_DESCRIPTION"].ToString(),
						DisplayFolderName = row["KPI_DISPLAY_FOLDER"].ToString(),
						Goal = row["KPI_GOAL"].ToString(),
						Status = row["KPI_STATUS"].ToString(),
						Trend = row["KPI_TREND"].ToString(),
						Value = row["KPI_VALUE"].ToString(),
						StatusGraphic = row["KPI_STATUS_GRAPHIC"].ToString(),
						TrendGraphic = row["KPI_TREND_GRAPHIC"].ToString(),
						Provider = this
					});
				}

				conn.Close(true);
			}

			return kpis;

		}

		/// <summary>
		/// Groups MDSCHEMA_FUNCTIONS rows by INTERFACE_NAME, compared without case, keeping the
		/// casing of the first row seen for each group. Each row searches the list linearly, so the
		/// cost grows with rows times interfaces. Groups are then sorted by name with
		/// string.CompareTo, which is culture-sensitive, while functions inside a group keep rowset
		/// order.
		/// </summary>
		public List<Interface> GetFunctions()
		{
			AdomdConnection conn;

			var restr = new AdomdRestrictionCollection();

			List<Interface> functions = new List<Interface>();

			if (log.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Trace))
            {
                log.LogTrace("GetFunctions using connection string: " + this.LoggableConnectionString + ".");
            }

            using (conn = new AdomdConnection(this.ConnectionString))
			{
				conn.ShowHiddenObjects = true;
				conn.Open();

				foreach (DataRow row in conn.GetSchemaDataSet("MDSCHEMA_FUNCTIONS", restr).Tables[0].Rows)
				{
					string interfaceName = row["INTERFACE_NAME"].ToString();

					var fInterface = functions.Where(m => m.InterfaceName.ToLower() == interfaceName.ToLower()).FirstOrDefault();

					if (fInterface == null)
					{
						fInterface = new Interface() { InterfaceName = interfaceName };
						functions.Add(fInterface);
					}


					fInterface.Members.Add(new MdxFunction()
					{
						FunctionName = row["FUNCTION_NAME"].ToString(),
						FunctionCaption = row["CAPTION"].ToString(),
						Description = row["DESCRIPTION"].ToString(),
						ReturnType = row["RETURN_TYPE"].ToString(),
						HelpContext = row["HELP_CONTEXT"].ToString(),
						Object = row["OBJECT"].ToString(),
						ParameterList = row["PARAMETER_LIST"].ToString(),
						InterfaceName = row["INTERFACE_NAME"].ToString()
					});
				}

				functions.Sort((f1, f2) => f1.InterfaceName.CompareTo(f2.InterfaceName));

				conn.Close(true);
			}

			return functions;
		}

		/// <summary>
		/// Builds DAX from daxState, fills a DataSet through a pooled connection and lets
		/// DaxResultParser turn it into the result. Build failures and empty text return at once,
		/// before any connection is taken, with no timings or query text on the result. Unlike
		/// ExecuteMdxAsync, pool.Get sits inside the try, so its failures become a status instead
		/// of an exception.
		/// </summary>
		public System.Threading.Tasks.Task<LannoRio.Pellalix.Engine.Result.QueryResult> ExecuteDaxAsync(LannoRio.Pellalix.Engine.Query.State.Dax.DaxState daxState, int executionTimeout = 0, LannoRio.Pellalix.Engine.Query.State.Dax.DaxDefinitionDrilledRow drilledRow = null)
		{
			AdomdConnection conn = null;
			string query = string.Empty;
			LannoRio.Pellalix.Engine.Result.QueryResult queryResult = null;

			var stpExecution = new Stopwatch();
			var stpParsing = new Stopwatch();
			ExecutionStatus ExecutionStatus = ExecutionStatus.NotExecuted;
			var stpConnOpening = new Stopwatch();
			var stpConnection = new Stopwatch();

			try
			{
				// A drilled row switches to the drill-down statement; otherwise the plain
				// statement is built with ToDax(false).
				if (drilledRow != null)
				{
                    query = daxState.DrillDown(drilledRow);
				}
				else
				{
					query = daxState.ToDax(false);
				}
				
			}
			catch (Exception e)
			{
				// The build error goes into MdxErrorMessage, the message field MDX and DAX results
				// share.
				var daxCreationError = "An error occured while creating the DAX statement: " + e.Message;

				queryResult = new LannoRio.Pellalix.Engine.Result.QueryResult();
				queryResult.ExecutionStatus = ExecutionStatus.Fatality;
				queryResult.MdxErrorMessage = daxCreationError;

				log.LogError(e, daxCreationError);

				return System.Threading.Tasks.Task.FromResult(queryResult);

			}

			// Filled by the adapter with every table the statement returns, then handed to the
			// parser.
			DataSet ds = new DataSet("PellalixDAXResult");

			bool hasException = false;
			bool isTimeout = false;

			string MDXErrorMessage = string.Empty;
			string ParsingErrorMessage = string.Empty;


			// Checked after building, so an empty string from ToDax or DrillDown is reported like
			// an empty query.
			if (String.IsNullOrEmpty(query))
			{
				var mdxError = "The Query argument was empty. A valid DAX query must be provided to the ExecuteDax function.";
				queryResult = new LannoRio.Pellalix.Engine.Result.QueryResult();
				queryResult.ExecutionStatus = ExecutionStatus.Exceptionics;
				queryResult.MdxErrorMessage = mdxError;

				log.LogError(mdxError);

				return System.Threading.Tasks.Task.FromResult(queryResult);

			}
			// Written onto the shared queryConnection before the connection string is read, and
			// not restored afterwards, so later calls on this provider see SSAS_TABULAR too.
			queryConnection.ServerType = global::Pellalix.Common.ServerTypes.SSAS_TABULAR;
			// Read once, so Get and Return use the same pool key even if queryConnection changes
			// in between.
			var _connectionString = this.ConnectionString;
			try
			{
				stpConnOpening.Start();
				conn = pool.Get(_connectionString);
				stpConnOpening.Stop();
				stpConnection.Start();
				using (AdomdCommand cmd = conn.CreateCommand())
				{
					cmd.CommandText = query;
					cmd.CommandTimeout = executionTimeout;

					cmd.Properties.Add("Content", "Data");


					try
					{


						using (var da = new AdomdDataAdapter(cmd))
						{
							stpExecution.Start();
							// Fill runs the command and loads every returned table into ds, with
							// the execution timer around only this call.
							da.Fill(ds);
							stpExecution.Stop();

						}


					}
					catch (AdomdErrorResponseException eErrorResponse)
					{
						// As in ExecuteMdxAsync, only that one error code sets hasException, which
						// becomes Timeout. isTimeout just marks any failure and skips parsing.
						var msg = string.Empty;
						msg = "Adomd Exception(s) was raised during the last query attempt:" + Environment.NewLine;
						foreach (AdomdError item in eErrorResponse.Errors)
						{
							msg = msg + item.ErrorCode.ToString() + " : " + item.Message + Environment.NewLine;
							if (item.ErrorCode == -1056178127)
							{
								hasException = true;
							}
						}
						ExecutionStatus = ExecutionStatus.MdxExceptionics;
						MDXErrorMessage = msg;
						isTimeout = true;

						log.LogError(eErrorResponse, msg);


					}
					catch (AdomdConnectionException eConnectionResponse)
					{
						ExecutionStatus = ExecutionStatus.ConnectionExceptionics;
						MDXErrorMessage = eConnectionResponse.Message;

						string errorMessage = string.Format("An AdomdConnectionException was raised while executing DAX. ErrorMessage: {0}", eConnectionResponse.Message);
						isTimeout = true;

						log.LogError(eConnectionResponse, errorMessage);
					}
					catch (AdomdException eResponse)
					{
						ExecutionStatus = ExecutionStatus.MdxExceptionics;
						MDXErrorMessage = eResponse.Message;

						string errorMessage = string.Format("An AdomdException was raised while executing DAX. ErrorMessage: {0}", eResponse.Message);
						isTimeout = true;

						log.LogError(eResponse, errorMessage);

					}
					catch (Exception e)
					{
						ExecutionStatus = ExecutionStatus.Exceptionics;
						MDXErrorMessage = e.Message;

						string errorMessage = string.Format("An Exception was raised while executing DAX. ErrorMessage: {0}", e.Message);
						isTimeout = true;

						log.LogError(e, errorMessage);

					}

				}

				// Parsing is timed separately. A parser exception becomes ParsingError with its
				// text in ParsingErrorMessage, while queryResult stays null and is replaced by an
				// empty one below.
				if (!isTimeout)
				{
					try
					{
						stpParsing.Start();

						LannoRio.Pellalix.Engine.Result.DaxResultParser parser = new LannoRio.Pellalix.Engine.Result.DaxResultParser(daxState);

						queryResult = parser.GetQueryResult(ds);

						ExecutionStatus = ExecutionStatus.OK;
					}
					catch (Exception e)
					{
						ParsingErrorMessage = "Parsing error: " + e.Message;
						ExecutionStatus = ExecutionStatus.ParsingError;
					}
					finally
					{
						stpParsing.Stop();
					}

				}

			}
			catch (Exception e)
			{

				// Anything thrown outside the inner catches, including pool.Get and CreateCommand,
				// is reported as a connection failure.
				ExecutionStatus = ExecutionStatus.ConnectionExceptionics;
				MDXErrorMessage = e.Message;
				isTimeout = true;

			}
			finally
			{
				// The connection goes back to the pool on every path, whatever the status;
				// ExecuteMdxAsync instead closes connections after most failures.
				pool.Return(_connectionString, conn);

				stpConnection.Stop();


			}


			// Created empty when parsing failed or never ran, so the fields below always have an
			// object to go on.
			if (queryResult == null)
			{
				queryResult = new LannoRio.Pellalix.Engine.Result.QueryResult();
			}

			queryResult.DAX = query;
			queryResult.ExecutionDuration = stpExecution.ElapsedMilliseconds;
			queryResult.ParsingDuration = stpParsing.ElapsedMilliseconds;
			queryResult.ConnectionOpeningDuration = stpConnOpening.ElapsedMilliseconds;
			queryResult.ConnectionDuration = stpConnection.ElapsedMilliseconds;
			queryResult.QueryType = "dax";
			queryResult.Query = query;
			queryResult.DAX = query;
			// The local status always overwrites whatever the parser set, the reverse of
			// ExecuteMdxAsync, where a parser status wins.
			queryResult.ExecutionStatus = ExecutionStatus;
			queryResult.Timeout = hasException;
			queryResult.MdxErrorMessage = MDXErrorMessage;
			queryResult.ParsingErrorMessage = ParsingErrorMessage;

			return System.Threading.Tasks.Task.FromResult(queryResult);
		}

		/// <summary>
		/// Synchronous form of ExecuteDaxAsync without a drilled row; the async method completes
		/// synchronously, so this does not block.
		/// </summary>
		public LannoRio.Pellalix.Engine.Result.QueryResult ExecuteDax(LannoRio.Pellalix.Engine.Query.State.Dax.DaxState daxState, int executionTimeout = 0)
		{
			return ExecuteDaxAsync(daxState, executionTimeout).Result;
		}

		/// <summary>
		/// Opens an ADOTabular connection with DISCOVER metadata discovery, visits the models of
		/// its database and converts them with BuildDaxMetaTree. Any failure is logged with the
		/// connection's ID, and the empty list is returned. Close in the finally runs before the
		/// using block disposes.
		/// </summary>
		public List<LannoRio.Pellalix.Engine.Query.State.Dax.DaxDefinitionModel> GetDaxMetaStructure()
		{

            var model = new List<LannoRio.Pellalix.Engine.Query.State.Dax.DaxDefinitionModel>();


			using (ADOTabular.ADOTabularConnection cnn = new ADOTabular.ADOTabularConnection(ConnectionString, ADOTabular.Enums.AdomdType.AnalysisServices, ADOTabular.ADOTabularMetadataDiscovery.DISCOVER))
			{
				try
				{
					cnn.Open();
					ADOTabular.ADOTabularDatabase db = cnn.Database;
					var mr = cnn.Visitor.Visit(db.Models);

					model = BuildDaxMetaTree(mr);

				}
				catch (Exception ex)
				{

					log.LogError(ex, "An error occured while trying to get the MetaTree for DaxConnection " + queryConnection.ID + ".");
				}
				finally
				{
					cnn.Close();
				}
			}


			return model;

		}

		/// <summary>
		/// Opens an ADO.Net data connection to an Analyses Server, executes a prepared Mdx statements, and
		/// returns a filled dataTable. The statement can be any Mdx supported statement.
		/// </summary>
		/// <param name="Query">String containing the Mdx query to execute.</param>
		/// <param name="executionTimeout">Integer value representing the number of seconds to wait before timing out.</param>
		/// <returns>
		/// Filled DataTable with results from <paramref name="Query" />.
		/// </returns>
		public System.Threading.Tasks.Task<System.Data.DataTable> ExecuteMdxReturnDataTableAsync(string Query, int executionTimeout = 30)
		{
			AdomdConnection conn;
			AdomdDataReader dr;



			// Returned empty when Query is empty and on every failure, so an empty table does not
			// by itself mean the query matched nothing.
			var XmlFromMde = new DataTable();

			if (String.IsNullOrEmpty(Query))
			{
				return System.Threading.Tasks.Task.FromResult(XmlFromMde);
			}

			string _connectionString = this.ConnectionString;
			try
			{
				using (conn = new AdomdConnection(_connectionString))
				{
					conn.ShowHiddenObjects = true;
					conn.Open();

					using (AdomdCommand cmd = conn.CreateCommand())
					{
						cmd.CommandText = Query;
						cmd.CommandTimeout = executionTimeout;

						cmd.Properties.Add("Content", "Data");


						try
						{
							// KeyInfo asks for key column information. PellalixDataReader copies
							// the reader into the DataTable that is returned.
							dr = cmd.ExecuteReader(CommandBehavior.KeyInfo);

							if (dr != null)
							{
								var pellalixReader = new PellalixDataReader(dr, 0);
								XmlFromMde = pellalixReader.ToDataTable();
							}

							Console.WriteLine(cmd.ExecuteXmlReader().ReadOuterXml());


						}
						catch (AdomdErrorResponseException eErrorResponse)
						{
							string msg = string.Empty;
							msg = "Adomd Exception(s) was raised during the last query attempt:" + Environment.NewLine;
							foreach (AdomdError item in eErrorResponse.Errors)
							{
								msg = msg + item.ErrorCode.ToString() + " : " + item.Message + Environment.NewLine;
							}
							log.LogError(eErrorResponse, msg);
							return System.Threading.Tasks.Task.FromResult(XmlFromMde);

						}
						catch (AdomdConnectionException eConnectionResponse)
						{
							string errorMessage = string.Format("An AdomdConnectionException was raised while executing query. ErrorMessage: {0}", eConnectionResponse.Message);
							log.LogError(eConnectionResponse, errorMessage);
							return System.Threading.Tasks.Task.FromResult(XmlFromMde);
						}
						catch (AdomdException eResponse)
						{
							string errorMessage = string.Format("An AdomdException was raised while executing query. ErrorMessage: {0}", eResponse.Message);
							log.LogError(eResponse, errorMessage);
							return System.Threading.Tasks.Task.FromResult(XmlFromMde);
						}
						catch (Exception e)
						{
							string errorMessage = string.Format("An Exception was raised while executing query. ErrorMessage: {0}", e.Message);
							log.LogError(e, errorMessage);
							return System.Threading.Tasks.Task.FromResult(XmlFromMde);
						}


					}
					conn.Close(true);

				}
				return System.Threading.Tasks.Task.FromResult(XmlFromMde);
			}
			catch (Exception e)
			{

				// Failures outside the command, such as Open, are logged with the loggable form of
				// the connection string.
				log.LogError(e, "An error occured while executing a query:" + e.Message);
				log.LogError(e, "ConnectionString = " + this.LoggableConnectionString);
				return System.Threading.Tasks.Task.FromResult(XmlFromMde);
			}

		}

		/// <summary>
		/// Executes the query and returns a reader over the whole XML it gave, which needs no open
		/// connection. Failures return null.
		/// </summary>
		public System.Threading.Tasks.Task<XmlReader> ExecuteMdxReturnXmlAsync(string Query, int executionTimeout = 30)
		{
			AdomdConnection conn;
			System.Xml.XmlReader xmlReader = null;

			if (String.IsNullOrEmpty(Query))
			{
				return System.Threading.Tasks.Task.FromResult(xmlReader);
			}

			string _connectionString = this.ConnectionString;
			try
			{
				using (conn = new AdomdConnection(_connectionString))
				{
					conn.ShowHiddenObjects = true;
					conn.Open();
					using (AdomdCommand cmd = conn.CreateCommand())
					{
						cmd.CommandText = Query;
						cmd.CommandTimeout = executionTimeout;


						try
						{
							// The server's reader is read into text, so the reader handed back holds
							// the whole XML and outlives the connection.
							System.Xml.XmlReader serverReader = cmd.ExecuteXmlReader();
							// MoveToContent skips leading non-content nodes, so ReadOuterXml
							// returns the root element with everything inside it.
							serverReader.MoveToContent();
							var result = serverReader.ReadOuterXml();
							// Loading the text as a cell set and discarding the result makes XML
							// that does not load as a cell set throw here. Such responses end in a
							// catch and return null.
							Microsoft.AnalysisServices.AdomdClient.CellSet.LoadXml(XmlReader.Create(new System.IO.StringReader(result)));

							Console.WriteLine("XML: " + result);
							xmlReader = XmlReader.Create(new System.IO.StringReader(result));



						}
						catch (AdomdErrorResponseException eErrorResponse)
						{
							string msg = string.Empty;
							msg = "Adomd Exception(s) was raised during the last query attempt:" + Environment.NewLine;
							foreach (AdomdError item in eErrorResponse.Errors)
							{
								msg = msg + item.ErrorCode.ToString() + " : " + item.Message + Environment.NewLine;
							}
							log.LogError(eErrorResponse, msg);
							return System.Threading.Tasks.Task.FromResult(xmlReader);

						}
						catch (AdomdConnectionException eConnectionResponse)
						{
							string errorMessage = string.Format("An AdomdConnectionException was raised while executing query. ErrorMessage: {0}", eConnectionResponse.Message);
							log.LogError(eConnectionResponse, errorMessage);
							return System.Threading.Tasks.Task.FromResult(xmlReader);
						}
						catch (AdomdException eResponse)
						{
							string errorMessage = string.Format("An AdomdException was raised while executing query. ErrorMessage: {0}", eResponse.Message);
							log.LogError(eResponse, errorMessage);
							return System.Threading.Tasks.Task.FromResult(xmlReader);
						}
						catch (Exception e)
						{
							string errorMessage = string.Format("An Exception was raised while executing query. ErrorMessage: {0}", e.Message);
							log.LogError(e, errorMessage);
							return System.Threading.Tasks.Task.FromResult(xmlReader);
						}


					}


					conn.Close(true);

				}
				return System.Threading.Tasks.Task.FromResult(xmlReader);
			}
			catch (Exception e)
			{

				// Open failures and anything else outside the inner catches also return null after
				// logging.
				log.LogError(e, "An error occured while executing a query:" + e.Message);
				log.LogError(e, "ConnectionString = " + this.LoggableConnectionString);

				return System.Threading.Tasks.Task.FromResult(xmlReader);
			}

		}

		/// <summary>
		/// Converts each model, in the SortedDictionary's key order, into a DaxDefinitionModel with
		/// one table node per table. Hidden tables are added but get no children. For a visible
		/// table, each display folder in FolderItems becomes a folder node holding its columns,
		/// matched to table.Columns by InternalReference; items with no matching column are
		/// skipped. Every column not flagged IsInDisplayFolder is then added straight under the
		/// table.
		/// </summary>
		private List<LannoRio.Pellalix.Engine.Query.State.Dax.DaxDefinitionModel> BuildDaxMetaTree(SortedDictionary<string, ADOTabular.ADOTabularModel> models)
		{
            List<ADOTabular.ADOTabularDisplayFolder> folderConsumedColumns = new List<ADOTabular.ADOTabularDisplayFolder>();

            List<LannoRio.Pellalix.Engine.Query.State.Dax.DaxDefinitionModel> daxModels = new List<LannoRio.Pellalix.Engine.Query.State.Dax.DaxDefinitionModel>();

            foreach (var mdl in models)
            {
                LannoRio.Pellalix.Engine.Query.State.Dax.DaxDefinitionModel daxModel = new LannoRio.Pellalix.Engine.Query.State.Dax.DaxDefinitionModel();

                daxModel.Name = mdl.Value.Name;
                daxModel.Caption = mdl.Value.Caption;
                daxModel.Description = mdl.Value.Description;

                daxModels.Add(daxModel);

                foreach (var table in mdl.Value.Tables)
                {
                    var daxTable = new LannoRio.Pellalix.Engine.Query.State.Dax.DaxDefinitionTable();
                    daxTable.IsVisible = table.IsVisible;
                    // The table node's Name is the InternalReference, and AddColumnNode copies it
                    // as TableName into every node below.
                    daxTable.Name = table.InternalReference;
                    daxTable.ModelName = daxModel.Name;
                    daxTable.DaxName = table.DaxName;
                    daxTable.Caption = table.Caption;
                    daxTable.Description = table.Description;
                    daxTable.IsVisible = table.IsVisible;
                    daxModel.Tables.Add(daxTable);

                    if (table.IsVisible)
                    {
                        if (table.FolderItems.Count > 0)
                        {
                            foreach (ADOTabular.Interfaces.IADOTabularObjectReference folderItem in table.FolderItems)
                            {
                                if (folderItem is ADOTabular.ADOTabularDisplayFolder folder)
                                {
                                    var daxFolder = new LannoRio.Pellalix.Engine.Query.State.Dax.DaxDefinitionFolder();
                                    daxFolder.Caption = folder.Name;
                                    daxFolder.ModelName = daxFolder.Name;
                                    daxFolder.IsVisible = folder.IsVisible;
                                    daxTable.Children.Add(daxFolder);
                                    folderConsumedColumns.Add(folder);

                                    foreach (ADOTabular.Interfaces.IADOTabularObjectReference item in folder.FolderItems)
                                    {
                                        var col = table.Columns.Where(p => p.InternalReference == item.InternalReference)
                                            .FirstOrDefault();

                                        if (col != null)
                                        {
                                            var node = AddColumnNode(col, daxTable, daxModel.Name);
                                            daxFolder.Children.Add(node);
                                        }
                                    }
                                }

                            }
                        }

                        foreach (var item in table.Columns)
                        {
                            if (!item.IsInDisplayFolder)
                            {
                                // Writes onto the ADOTabular column object itself, not onto the
                                // node being built.
                                item.RealTableName = table.InternalReference;

                                var col = item.IsVisible;


                                var node = AddColumnNode(item, daxTable, daxModel.Name);

                                daxTable.Children.Add(node);
                            }
                        }
                    }
                }
            }

			return daxModels;

		}

		/// <summary>
		/// Picks the node type from ObjectType. A hierarchy becomes a hierarchy node with one level
		/// node per level, each wrapping a column node built from that level's column. A measure
		/// becomes a measure node, and anything else a plain column node. Table, hierarchy and
		/// level names are copied down, so each column node names its own place.
		/// </summary>
		private LannoRio.Pellalix.Engine.Query.State.Dax.DaxDefinitionBaseElement AddColumnNode(ADOTabular.ADOTabularColumn col, LannoRio.Pellalix.Engine.Query.State.Dax.DaxDefinitionTable daxTable, string modelName)
		{

            if (col.ObjectType == ADOTabular.ADOTabularObjectType.Hierarchy)
            {
                // Found a hierarchy
                var hierarchy = col as ADOTabular.ADOTabularHierarchy;

                var daxHierarchy = new LannoRio.Pellalix.Engine.Query.State.Dax.DaxDefinitionHierarchy();
                daxHierarchy.Caption = hierarchy.Caption;
                daxHierarchy.Name = hierarchy.Name;
                daxHierarchy.ModelName = modelName;
                daxHierarchy.DaxName = hierarchy.DaxName;
                daxHierarchy.IsVisible = hierarchy.IsVisible;
                daxHierarchy.TableName = daxTable.Name;

                // Level nodes are added in the order hierarchy.Levels yields them.
                foreach (var level in hierarchy.Levels)
                {
                    var daxLevel = new LannoRio.Pellalix.Engine.Query.State.Dax.DaxDefinitionLevel();
                    daxLevel.Name = level.Name;
                    daxLevel.ModelName = modelName;
                    daxLevel.DaxName = level.DaxName;
                    daxLevel.Caption = level.Caption;
                    daxLevel.IsVisible = level.IsVisible;
                    daxLevel.TableName = daxTable.Name;
                    daxLevel.HierarchyName = daxHierarchy.Name;

                    var daxColumn = new LannoRio.Pellalix.Engine.Query.State.Dax.DaxDefinitionColumn();

                    daxColumn.Caption = level.Column.Caption;
                    daxColumn.ModelName = modelName;
                    daxColumn.ColumnName = level.Column.Name;
                    daxColumn.DaxName = level.Column.DaxName;
                    daxColumn.TableName = daxTable.Name;
                    daxColumn.HierarchyName = daxHierarchy.Name;
                    daxColumn.LevelName = daxLevel.Name;
                    daxColumn.IsVisible = level.Column.IsVisible;
                    daxColumn.DataTypeName = level.Column.DataTypeName;

                    daxLevel.Column = daxColumn;

                    daxHierarchy.Levels.Add(daxLevel);

                }

				return daxHierarchy;

            }
            else if (col.ObjectType == ADOTabular.ADOTabularObjectType.Measure)
            {
				var daxMeasure = new LannoRio.Pellalix.Engine.Query.State.Dax.DaxDefinitionMeasure();

				daxMeasure.Caption = col.Caption;
				daxMeasure.Name = col.Name;
				daxMeasure.ModelName = modelName;
				daxMeasure.DaxName = col.DaxName;
				daxMeasure.TableName = daxTable.Name;
				daxMeasure.IsVisible = col.IsVisible;
				daxMeasure.DataTypeName = col.DataTypeName;

				return daxMeasure;

			}
			else
			{
				var daxColumn = new LannoRio.Pellalix.Engine.Query.State.Dax.DaxDefinitionColumn();

				daxColumn.Caption = col.Caption;
				daxColumn.ColumnName = col.Name;
				daxColumn.ModelName = modelName;
				daxColumn.DaxName = col.DaxName;
				daxColumn.TableName = daxTable.Name;

				daxColumn.IsVisible = col.IsVisible;
				daxColumn.DataTypeName = col.DataTypeName;


				return daxColumn;
			}
		}


		/// <summary>
		/// Captured once, at type initialization, from the culture of whichever thread triggers it.
		/// Later culture changes do not update it.
		/// </summary>
		static System.Globalization.CultureInfo _cultureInfo = System.Threading.Thread.CurrentThread.CurrentCulture;

		/// <summary>
		/// Private data holder with six public fields and no methods or validation.
		/// </summary>
		class SpecialColumnEntry
		{
			public int Type;
			public string MasterUniqueName;
			public int ColumnIndex;
			public int OwnerColumnIndex;
			public int MastIndex;
			public string Name;

		}

	}
}
