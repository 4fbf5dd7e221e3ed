/*
 * A modal WPF window that lets the user pick one query parameter from five tabbed lists: local,
 * system, coordinate filter, operations action and email. Each constructor takes a different view
 * model or definition, and for the parameters case sets the title and fills the lists through
 * PopulateListboxes. PopulateListboxes builds a combined set of the query's parameters and the
 * system parameters, then splits it into the tabs by the parameter flags. OK or a double-click
 * copies the selected item of the list on the active tab into SelectedElement and closes the
 * window; Cancel clears it and closes with DialogResult false.
 */
using Pellalix.Designer.Modules.DaxQueryBuilderV2;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.Modules.QueryBuilder.UserControls
{
    /// <summary>
    /// Interaction logic for SelectQueryElementDialog.xaml
    /// </summary>
    public partial class SelectQueryElementDialog : Window
    {
        #region Local Fields

        /// <summary>
        /// Each constructor sets only the fields that match its own argument types, so the other
        /// fields keep their default values.
        /// </summary>
        private BaseViewModel? _model;
        private Engine.Query.Definition.CommonQueryDefinition? _commonDefinition;
        private QueryStructureElement.QueryStructureType _queryType;
        DatabaseQueryStructureElement.DatabaseQueryStructureType _databaseQueryType;
        DaxQueryStructureElement.DaxQueryStructureType _daxQueryType;
        #endregion 

        #region Public properties

        /// <summary>
        /// The element selected in the dialog
        /// </summary>
        public LannoRio.Pellalix.Engine.Query.Definition.QueryDefinitionBaseElement SelectedElement { get; set; }
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor for SelectQueryElementDialog.xaml
        /// </summary>
        public SelectQueryElementDialog(QueryBuilderViewModel model, QueryStructureElement.QueryStructureType querytype)
        {
            InitializeComponent();

            this._model = model;
            this._queryType = querytype;

            // With a null model the window keeps its XAML title and empty lists, and the query
            // type is never checked, so no exception is thrown.
            if (model == null)
                return;

            if (this._queryType == QueryStructureElement.QueryStructureType.PARAMETERS)
            {
                this.Title = "Select Parameter";
                this.PopulateListboxes(model.QueryDefinition);
            }
            else
                throw new System.ApplicationException(this._queryType.ToString() + " not defined in the SelectQueryElementDialog.");
        }

        public SelectQueryElementDialog(DatabaseQueryBuilderViewModel model, DatabaseQueryStructureElement.DatabaseQueryStructureType querytype)
        {
            InitializeComponent();

            this._model = model;
            this._databaseQueryType = querytype;

            if (model == null)
                return;

            if (this._databaseQueryType == DatabaseQueryStructureElement.DatabaseQueryStructureType.PARAMETERS)
            {
                // With no parameters the user is told so and the constructor returns with empty
                // lists, but the window is still built and can still be shown by the caller.
                if (model.QueryDefinition.Parameters.Count < 1)
                {
                    MessageBox.Show("No parameters defined in the query.", "No parameters defined");
                    return;
                }

                this.Title = "Select parameter";
                this.PopulateListboxes(model.QueryDefinition);
            }
            else
                throw new System.ApplicationException(this._databaseQueryType.ToString() + " not defined in the SelectQueryElementDialog.");
        }

        public SelectQueryElementDialog(DaxQueryBuilderViewModel model, DaxQueryStructureElement.DaxQueryStructureType querytype)
        {
            InitializeComponent();

            this._model = model;
            this._daxQueryType = querytype;

            if (model == null)
                return;

            if (this._daxQueryType == DaxQueryStructureElement.DaxQueryStructureType.PARAMETERS)
            {
                this.Title = "Select parameter";
                this.PopulateListboxes(model.QueryDefinition);
            }
            else
                throw new System.ApplicationException(this._daxQueryType.ToString() + " not defined in the SelectQueryElementDialog.");
        }

        /// <summary>
        /// Unlike the other constructors, any type string other than "Parameters" leaves the lists
        /// empty and throws nothing.
        /// </summary>
        public SelectQueryElementDialog(DaxQueryBuilderViewModelV2 model, string type)
        {
            InitializeComponent();
            if(type == "Parameters")
            {
                this.Title = "Select parameter";
                this.PopulateListboxes(model.QueryDefinition);
            }
        }

        public SelectQueryElementDialog(Engine.Query.Definition.CommonQueryDefinition definition, QueryStructureElement.QueryStructureType querytype)
        {
            InitializeComponent();

            this._commonDefinition = definition;
            this._queryType = querytype;

            // A definition of any other type gets no title and no lists, and its query type is not
            // checked at all.
            if (definition is Engine.Query.Definition.DatabaseQueryDefinition || 
                definition is Engine.Query.Definition.AppInsightsQueryDefinition ||
                definition is Engine.Query.Definition.DaxQueryDefinition)
            {
                if (this._queryType == QueryStructureElement.QueryStructureType.PARAMETERS)
                {
                    if (definition.Parameters.Count < 1)
                    {
                        MessageBox.Show("No parameters defined in the query.", "No parameters defined");
                        return;
                    }

                    this.Title = "Select parameter";
                    this.PopulateListboxes(definition);
                }
                else
                    throw new System.ApplicationException(this._queryType.ToString() + " not defined in the SelectQueryElementDialog.");
            }
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// Each Where is lazy and runs when its ListBox enumerates it, and each call to
        /// GetSystemParameters builds a separate collection. The local and system tabs exclude all
        /// three special flags, but the last three tabs do not exclude each other. For example, a
        /// parameter with both IsCoordinateParameter and IsEmailParameter set appears on both of
        /// those tabs, and on neither the local nor the system tab.
        /// </summary>
        private void PopulateListboxes(Engine.Query.Definition.CommonQueryDefinition definition)
        {
            lbElementsLocal.ItemsSource = GetSystemParameters(definition.Parameters).Where(x => x.IsSystemParameter == false && x.IsCoordinateParameter == false && x.IsOperationsActionParameter == false && x.IsEmailParameter == false);
            lbElementsSystem.ItemsSource = GetSystemParameters(definition.Parameters).Where(x => x.IsSystemParameter == true && x.IsCoordinateParameter == false && x.IsOperationsActionParameter == false && x.IsEmailParameter == false);
            lbElementsCoordinateFilters.ItemsSource = GetSystemParameters(definition.Parameters).Where(x => x.IsCoordinateParameter == true);
            lbElementsOperationsAction.ItemsSource = GetSystemParameters(definition.Parameters).Where(x => x.IsOperationsActionParameter == true);
            lbElementsEmail.ItemsSource = GetSystemParameters(definition.Parameters).Where(x => x.IsEmailParameter == true);
        }

        /// <summary>
        /// Returns the query's parameters, each passed through Clone, followed by the entries of
        /// SystemParameters.SystemParameterList added as they are. An empty input yields only the
        /// system entries.
        /// </summary>
        private global::Pellalix.Common.Collections.ObservableCollectionEx<Engine.Query.Definition.Parameter> GetSystemParameters(global::Pellalix.Common.Collections.ObservableCollectionEx<Engine.Query.Definition.Parameter> parameters)
        {
            var parms = new global::Pellalix.Common.Collections.ObservableCollectionEx<Engine.Query.Definition.Parameter>();
            foreach (Engine.Query.Definition.Parameter p in parameters)
            {
                parms.Add(p.Clone());
            }

            foreach (Engine.Query.Definition.Parameter p in Engine.Query.Definition.SystemParameters.SystemParameterList)
            {
                parms.Add(p);
            }

            return parms;
        }
        #endregion

        /// <summary>
        /// A tab must be selected; otherwise the window stays open. Unlike the double-click path,
        /// this closes with DialogResult true even when the list has no selection, so
        /// SelectedElement may be null and callers need to check it.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (tiLocal.IsSelected)
            {
                // The as cast yields null if the selected item is not a
                // QueryDefinitionBaseElement.
                this.SelectedElement = lbElementsLocal.SelectedItem as Pellalix.Engine.Query.Definition.QueryDefinitionBaseElement;
            }
            else if (tiSystem.IsSelected)
            {
                this.SelectedElement = lbElementsSystem.SelectedItem as Engine.Query.Definition.QueryDefinitionBaseElement;
            }
            else if (tiCoordinateFilters.IsSelected)
            {
                this.SelectedElement = lbElementsCoordinateFilters.SelectedItem as Engine.Query.Definition.QueryDefinitionBaseElement;
            }
            else if (tiOperationsAction.IsSelected)
            {
                this.SelectedElement = lbElementsOperationsAction.SelectedItem as Engine.Query.Definition.QueryDefinitionBaseElement;
            }
            else if (tiEmail.IsSelected)
            {
                this.SelectedElement = lbElementsEmail.SelectedItem as Engine.Query.Definition.QueryDefinitionBaseElement;
            }
            else
            {
                return;
            }

            this.DialogResult = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cleared so that a caller reading SelectedElement after a cancel sees null.
            this.SelectedElement = null;
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Shared by all five lists. It reads the active tab rather than the sender to find which
        /// list was clicked.
        /// </summary>
        private void lbElements_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        { 
            if (tiLocal.IsSelected)
            {
                this.SelectedElement = lbElementsLocal.SelectedItem as Engine.Query.Definition.QueryDefinitionBaseElement;
            }
            else if (tiSystem.IsSelected)
            {
                this.SelectedElement = lbElementsSystem.SelectedItem as Engine.Query.Definition.QueryDefinitionBaseElement;
            }
            else if (tiCoordinateFilters.IsSelected)
            {
                this.SelectedElement = lbElementsCoordinateFilters.SelectedItem as Engine.Query.Definition.QueryDefinitionBaseElement;
            }
            else if (tiOperationsAction.IsSelected)
            {
                this.SelectedElement = lbElementsOperationsAction.SelectedItem as Engine.Query.Definition.QueryDefinitionBaseElement;
            }
            else if (tiEmail.IsSelected)
            {
                this.SelectedElement = lbElementsEmail.SelectedItem as Engine.Query.Definition.QueryDefinitionBaseElement;
            }
            else
            {
                return;
            }

            // A double-click with nothing selected leaves the dialog open instead of closing with
            // an empty result.
            if (this.SelectedElement != null)
            {
                this.DialogResult = true;
                this.Close();
            }
        }
    }
}
