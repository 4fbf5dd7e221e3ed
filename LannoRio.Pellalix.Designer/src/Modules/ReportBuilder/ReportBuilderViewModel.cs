using LannoRio.Pellalix.Designer.CommonControls;
using LannoRio.Pellalix.Designer.Modules.QueryBuilder;
using LannoRio.Pellalix.Engine.Providers;
using LannoRio.Pellalix.Engine.Providers.Database;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.Query.State;
using LannoRio.Pellalix.Engine.Query.State.Dax;
using LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.Result;
using Pellalix.Common;
using Pellalix.Common.Logging;
using Pellalix.Designer.Providers;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace LannoRio.Pellalix.Designer.Modules.ReportBuilder
{
    /// <summary>
    /// Editor view model of one report: the report, the result of its query and why the designer
    /// changed the report on its own. The query runs through the Pellalix server for Analysis
    /// Services and straight against the database for SQL, as the input specifications do.
    /// </summary>
    public class ReportBuilderViewModel : PresenterContainerBuilderViewModel
    {
        private ILogger log = Logging.LoggerFactory.CreateLogger<ReportBuilderViewModel>();
        private readonly Report _reportDefinition;

        public ReportBuilderViewModel(FrameworkDbProvider provider, Report report) : base(provider)
        {
            _reportDefinition = report;
        }

        public Report ReportDefinition
        {
            get { return _reportDefinition; }
        }

        public override PresenterContainer PresenterContainer
        {
            get { return ReportDefinition; }
        }

        public override Report DataReport
        {
            get { return ReportDefinition; }
        }

        /// <summary>
        /// Makes the query with this ID, read with its connection, the report's query; the result
        /// of the old query is dropped.
        /// </summary>
        public void SetQuery(string queryId)
        {
            CommonQueryDefinition query = FrameworkDbProvider.GetQuery(queryId, (Application.Current as App).MainShell.Connections);
            if (query == null)
            {
                return;
            }
            ReportDefinition.Query = query;
            ReportDefinition.QueryID = query.ID;
            QueryResult = null;
            RaisePropertyChanged("Query");
        }

        /// <summary>
        /// Runs the report's query and makes its result the QueryResult. maxRows limits the rows of
        /// a SQL result; zero or less takes them all. A failure is shown and keeps the old result.
        /// </summary>
        public void DoExecuteQuery(int maxRows)
        {
            try
            {
                QueryResult = ExecuteQuery(null, maxRows);
            }
            catch (Exception ex)
            {
                log.LogError(ex, "Could not run the query of report " + ReportDefinition.ID);
                new UserInfoDialog(ex, "Could not run the query of '" + ReportDefinition.Name + "'", "Query failed");
            }
        }

        /// <summary>
        /// The result of the report's query with the given column alternative axis; a blank ID
        /// gives the QueryResult, running the query first when it has not run yet.
        /// </summary>
        public QueryResult GetQueryResult(string alternativeColumnAxisId)
        {
            if (string.IsNullOrEmpty(alternativeColumnAxisId))
            {
                if (QueryResult == null)
                {
                    DoExecuteQuery(0);
                }
                return QueryResult;
            }
            return ExecuteQuery(alternativeColumnAxisId, 0);
        }

        /// <summary>
        /// Runs the report's query through QueryRunner, as its text pane shows it. Null when the
        /// report has no query or connection.
        /// </summary>
        private QueryResult ExecuteQuery(string alternativeColumnAxisId, int maxRows)
        {
            CommonQueryDefinition query = ReportDefinition.Query;
            if (query == null || query.Connection == null)
            {
                return null;
            }
            return QueryRunner.Run(query, out _, alternativeColumnAxisId, maxRows);
        }

        /// <summary>
        /// Adds the query, print, auto-refresh and date picker nodes after those of the container.
        /// </summary>
        protected override void AddStructureElements(ObservableCollection<ReportStructureElement> elements)
        {
            base.AddStructureElements(elements);
            elements.Insert(1, new ReportStructureElement { ID = "QUERY", Caption = "Query", Type = ReportStructureElement.ReportStructureType.QUERY });
            elements.Add(new ReportStructureElement { ID = "PRINTPROPERTIES", Caption = "Print", Type = ReportStructureElement.ReportStructureType.PRINTPROPERTIES });
            elements.Add(new ReportStructureElement { ID = "AUTOREFRESH", Caption = "Auto refresh", Type = ReportStructureElement.ReportStructureType.AUTOREFRESH });
            elements.Add(new ReportStructureElement { ID = "DATEPICKER", Caption = "Date picker", Type = ReportStructureElement.ReportStructureType.DATEPICKER });
        }

        /// <summary>
        /// Removes every reference to the deleted element with this ID: the query, filter and
        /// context filter associations, and the background image. IDs are unique across element
        /// types, so the ID alone finds the references.
        /// </summary>
        public void DeleteElementReference(PellalixEntityType type, string id)
        {
            bool changed = false;

            if (ReportDefinition.QueryID == id || (ReportDefinition.Query != null && ReportDefinition.Query.ID == id))
            {
                ReportDefinition.Query = null;
                ReportDefinition.QueryID = String.Empty;
                changed = true;
            }
            foreach (FilterAssociation association in ReportDefinition.FilterAssociations.Where(x => x.FilterID == id).ToList())
            {
                ReportDefinition.FilterAssociations.Remove(association);
                changed = true;
            }
            foreach (ContextFilterAssociation association in ReportDefinition.ContextFilterAssociations.Where(x => x.ContextFilterID == id).ToList())
            {
                ReportDefinition.ContextFilterAssociations.Remove(association);
                changed = true;
            }
            if (IsDatabaseImage(ReportDefinition.BackgroundImage, id))
            {
                ReportDefinition.BackgroundImage = null;
                changed = true;
            }

            if (changed)
            {
                DirtyReason = "Removed the references to the deleted " + type + " with ID '" + id + "'";
            }
        }

        /// <summary>
        /// Points every reference to the element with this ID at element instead: the query, the
        /// filter and context filter associations (ID, name, caption) and the background image.
        /// </summary>
        public void ChangeElementReference(string id, IPellalixBaseElement element)
        {
            bool changed = false;

            if (element is CommonQueryDefinition && (ReportDefinition.QueryID == id || (ReportDefinition.Query != null && ReportDefinition.Query.ID == id)))
            {
                ReportDefinition.Query = element as CommonQueryDefinition;
                ReportDefinition.QueryID = element.ID;
                QueryResult = null;
                changed = true;
            }
            foreach (FilterAssociation association in ReportDefinition.FilterAssociations.Where(x => x.FilterID == id))
            {
                association.FilterID = element.ID;
                association.Name = element.Name;
                association.Caption = element.Caption;
                if (element is Filter)
                {
                    association.Filter = element as Filter;
                }
                changed = true;
            }
            foreach (ContextFilterAssociation association in ReportDefinition.ContextFilterAssociations.Where(x => x.ContextFilterID == id))
            {
                association.ContextFilterID = element.ID;
                association.Caption = element.Caption;
                changed = true;
            }
            if (IsDatabaseImage(ReportDefinition.BackgroundImage, id))
            {
                ReportDefinition.BackgroundImage.Source = element.ID;
                changed = true;
            }

            if (changed)
            {
                DirtyReason = "Replaced the references to '" + id + "' with " + element.EntityType + " '" + element.Name + "' (" + element.ID + ")";
            }
        }
    }
}
