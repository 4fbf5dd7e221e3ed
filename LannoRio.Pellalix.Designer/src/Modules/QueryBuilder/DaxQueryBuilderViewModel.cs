using GalaSoft.MvvmLight.Command;
using LannoRio.Pellalix.Designer.Common;
using LannoRio.Pellalix.Designer.CommonControls;
using LannoRio.Pellalix.Engine.Messages;
using LannoRio.Pellalix.Engine.Messages.UserControlMessages;
using LannoRio.Pellalix.Engine.Providers.Database;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.Query.State.Dax;
using LannoRio.Pellalix.Engine.Result;
using Pellalix.Common;
using Pellalix.Common.Olap;
using Pellalix.Designer.Providers;
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace LannoRio.Pellalix.Designer.Modules.QueryBuilder
{
    /// <summary>
    /// View model of the first DAX query editor: the query definition, its structure tree, the
    /// element being edited and the last result. The DAX the engine's DaxState builds runs on the
    /// query's Analysis Services connection through the Pellalix server (SSASProviderApi); the
    /// definition marks itself dirty on every change of its member lists, and each change is
    /// announced through DaxQueryChangedMessage, so the DAX pane shows the new text.
    /// </summary>
    public class DaxQueryBuilderViewModel : QueryEditorViewModel<DaxQueryDefinition>
    {
        #region private
        private object _selectedElement;
        private ObservableCollection<QueryConnection> _connections;
        private ObservableCollection<DaxQueryStructureElement> _queryStructureElements;
        #endregion

        public DaxQueryBuilderViewModel(DaxQueryDefinition queryDefinition, FrameworkDbProvider provider)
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

        /// <summary>
        /// The nodes of the structure tree, built from the definition on first read.
        /// </summary>
        public ObservableCollection<DaxQueryStructureElement> QueryStructureElements
        {
            get
            {
                if (_queryStructureElements == null && QueryDefinition != null)
                {
                    _queryStructureElements = new ObservableCollection<DaxQueryStructureElement>()
                    {
                        CreateStructureElement(DaxQueryStructureElement.DaxQueryStructureType.PARAMETERS, "Parameters", QueryDefinition.Parameters),
                        CreateStructureElement(DaxQueryStructureElement.DaxQueryStructureType.VARIABLES, "Variables", QueryDefinition.Variables),
                        CreateStructureElement(DaxQueryStructureElement.DaxQueryStructureType.TABLES, "Tables", QueryDefinition.QueryTables),
                        CreateStructureElement(DaxQueryStructureElement.DaxQueryStructureType.MEASURES, "Measures", QueryDefinition.QueryMeasures),
                        CreateStructureElement(DaxQueryStructureElement.DaxQueryStructureType.FILTERS, "Filters", QueryDefinition.Filters)
                    };
                }
                return _queryStructureElements;
            }
        }

        /// <summary>
        /// The tree node or query element being edited. "SelectedElementChanging" is raised before
        /// the change, so a focused editor can hand its text to the old element first.
        /// </summary>
        public object SelectedElement
        {
            get { return _selectedElement; }
            set
            {
                if (_selectedElement != value)
                {
                    RaisePropertyChanged("SelectedElementChanging");
                    _selectedElement = value;
                    RaisePropertyChanged("SelectedElement");
                }
            }
        }

        public RelayCommand ExecuteQueryCommand { get; private set; }
        #endregion

        #region protected Methods
        protected override void SendQueryChangedMessage()
        {
            DaxQueryChangedMessage.Send(QueryDefinition);
        }

        protected override bool ResetQueryStructureElements()
        {
            _queryStructureElements = null;
            return true;
        }
        #endregion

        #region private Methods
        private DaxQueryStructureElement CreateStructureElement(DaxQueryStructureElement.DaxQueryStructureType type, string caption, IList definitionList)
        {
            DaxQueryStructureElement element = new DaxQueryStructureElement() { ID = type.ToString(), Caption = caption, Type = type, ViewModel = this };
            if (definitionList != null)
            {
                foreach (object item in definitionList)
                    element.Items.Add(item);

                element.Items.CollectionChanged += (sender, e) => QueryBuilderViewModel.WriteItemsToList(e, definitionList);
            }
            return element;
        }
        #endregion
    }
}
