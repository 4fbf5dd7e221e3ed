using GalaSoft.MvvmLight.Command;
using LannoRio.Pellalix.Designer;
using LannoRio.Pellalix.Designer.Modules.QueryBuilder;
using LannoRio.Pellalix.Engine.Messages;
using LannoRio.Pellalix.Engine.Messages.UserControlMessages;
using LannoRio.Pellalix.Engine.Providers.Database;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.Query.State.Dax;
using LannoRio.Pellalix.Engine.Result;
using Pellalix.Common;
using Pellalix.Common.Olap;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Pellalix.Designer.Modules.DaxQueryBuilderV2
{
    /// <summary>
    /// View model of the DAX query editor: the query definition, whose query members, filters and
    /// axes the property controls edit, and the last result. The DAX the engine's DaxState builds
    /// runs on the query's Analysis Services connection through the Pellalix server; every change
    /// of the definition is announced through DaxQueryChangedMessage, so the DAX pane shows the
    /// new text.
    /// </summary>
    public class DaxQueryBuilderViewModelV2 : QueryEditorViewModel<DaxQueryDefinition>
    {
        #region private
        private ObservableCollection<QueryConnection> _connections;
        #endregion

        public DaxQueryBuilderViewModelV2(DaxQueryDefinition queryDefinition, FrameworkDbProvider provider)
        {
            FrameworkDbProvider = provider;
            ExecuteQueryCommand = new RelayCommand(ExecuteQuery);
            QueryDefinition = queryDefinition;
        }

        #region ViewModel-Properties
        /// <summary>
        /// The Analysis Services connections of the framework, which a DAX query can run on.
        /// </summary>
        public ObservableCollection<QueryConnection> Connections
        {
            get
            {
                if (_connections == null)
                {
                    _connections = new ObservableCollection<QueryConnection>((Application.Current as App).MainShell.Connections.Where(x => x.ServerType == ServerTypes.AnalysisServices));
                }
                return _connections;
            }
        }

        public RelayCommand ExecuteQueryCommand { get; private set; }
        #endregion

        #region public Methods
        /// <summary>
        /// Records the default of a hybrid filter inserted into an expression, so the query can
        /// run before the filter has a value.
        /// </summary>
        public void AddCustomFilterDefaultIfNeeded(string filterID, string filterName, string filterDefault, string value, string customFilterExpression)
        {
            CustomFilterDefault customFilterDefault = QueryBuilderViewModel.CreateCustomFilterDefaultIfNeeded(QueryDefinition, filterID, filterName, filterDefault, value, customFilterExpression);
            if (customFilterDefault != null)
                QueryDefinition.AddNewElement(customFilterDefault, DaxQueryStructureArea.CustomFilters);
        }

        /// <summary>
        /// Turns a value of the query into a query measure defined in the query itself: the new
        /// measure starts as the value's own expression, joins the query members and becomes the
        /// origin of the value.
        /// </summary>
        public void ConvertMeasureToQueryMeasureAndAddToQueryMembers(DaxDefinitionValue value)
        {
            if (value == null || IsSystemElementAndReadOnly)
                return;

            DaxDefinitionQueryMeasure queryMeasure = DaxQueryDefinition.DaxDefinitionQueryMeasureFromValue(value);
            queryMeasure.Content = value.DaxName;
            QueryDefinition.QueryMembers.Add(queryMeasure);

            value.OriginQueryMeasure = queryMeasure;
            value.Origin = OriginType.QueryMeasure;
        }
        #endregion

        #region protected Methods
        protected override void SendQueryChangedMessage()
        {
            DaxQueryChangedMessage.Send(QueryDefinition);
        }
        #endregion
    }
}
