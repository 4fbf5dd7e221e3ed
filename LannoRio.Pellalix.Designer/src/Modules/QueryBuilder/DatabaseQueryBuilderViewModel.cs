using GalaSoft.MvvmLight.Command;
using LannoRio.Pellalix.Designer.Common;
using LannoRio.Pellalix.Designer.CommonControls;
using LannoRio.Pellalix.Engine.Messages;
using LannoRio.Pellalix.Engine.Messages.UserControlMessages;
using LannoRio.Pellalix.Engine.Providers;
using LannoRio.Pellalix.Engine.Providers.Database;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.Query.State;
using LannoRio.Pellalix.Engine.Result;
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace LannoRio.Pellalix.Designer.Modules.QueryBuilder
{
    /// <summary>
    /// View model of the SQL query editor: the query definition, its structure tree, the element
    /// being edited and the last result. The query runs on its database connection through
    /// BaseSqlProvider; the definition marks itself dirty on every change of its parameters and
    /// clauses, and each change is announced through DatabaseQueryChangedMessage, so the SQL pane
    /// shows the new text.
    /// </summary>
    public class DatabaseQueryBuilderViewModel : QueryEditorViewModel<DatabaseQueryDefinition>
    {
        #region private
        private object _selectedElement;
        private ObservableCollection<DatabaseQueryStructureElement> _queryStructureElements;
        #endregion

        public DatabaseQueryBuilderViewModel(DatabaseQueryDefinition queryDefinition, FrameworkDbProvider provider)
        {
            FrameworkDbProvider = provider;
            ExecuteQueryCommand = new RelayCommand(ExecuteQuery);
            QueryDefinition = queryDefinition;
        }

        #region ViewModel-Properties
        /// <summary>
        /// The nodes of the structure tree, built from the definition on first read.
        /// </summary>
        public ObservableCollection<DatabaseQueryStructureElement> QueryStructureElements
        {
            get
            {
                if (_queryStructureElements == null && QueryDefinition != null)
                {
                    _queryStructureElements = new ObservableCollection<DatabaseQueryStructureElement>()
                    {
                        CreateStructureElement(DatabaseQueryStructureElement.DatabaseQueryStructureType.PROPERTIES, "Properties", null),
                        CreateStructureElement(DatabaseQueryStructureElement.DatabaseQueryStructureType.PARAMETERS, "Parameters", QueryDefinition.Parameters),
                        CreateStructureElement(DatabaseQueryStructureElement.DatabaseQueryStructureType.WHERE, "Where", QueryDefinition.WhereClauses),
                        CreateStructureElement(DatabaseQueryStructureElement.DatabaseQueryStructureType.ORDERBY, "Order by", QueryDefinition.OrderBy),
                        CreateStructureElement(DatabaseQueryStructureElement.DatabaseQueryStructureType.GROUPBY, "Group by", QueryDefinition.GroupBy)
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

        #region public Methods
        /// <summary>
        /// Records the default of a hybrid filter inserted into an expression, so the query can
        /// run before the filter has a value.
        /// </summary>
        public void AddCustomFilterDefaultIfNeeded(string filterID, string filterName, string filterDefault, string value, string customFilterExpression)
        {
            CustomFilterDefault customFilterDefault = QueryBuilderViewModel.CreateCustomFilterDefaultIfNeeded(QueryDefinition, filterID, filterName, filterDefault, value, customFilterExpression);
            if (customFilterDefault != null)
                QueryDefinition.CustomFilterDefaults.Add(customFilterDefault);
        }
        #endregion

        #region protected Methods
        protected override void SendQueryChangedMessage()
        {
            DatabaseQueryChangedMessage.Send(QueryDefinition);
        }

        protected override bool ResetQueryStructureElements()
        {
            _queryStructureElements = null;
            return true;
        }
        #endregion

        #region private Methods
        private DatabaseQueryStructureElement CreateStructureElement(DatabaseQueryStructureElement.DatabaseQueryStructureType type, string caption, IList definitionList)
        {
            DatabaseQueryStructureElement element = new DatabaseQueryStructureElement() { Caption = caption, Type = type, ViewModel = this };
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
