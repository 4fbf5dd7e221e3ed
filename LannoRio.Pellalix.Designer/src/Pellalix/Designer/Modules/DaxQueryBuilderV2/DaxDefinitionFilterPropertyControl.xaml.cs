/*
 * Lists the static filters of the DAX query and lets the user add a placeholder filter or remove
 * the selected one. Setting the ViewModel dependency property runs its change callback, which
 * points the list box at that view model's QueryDefinition.Filters, so the list and both buttons
 * work on the same collection. The buttons change nothing while the query is a read-only system
 * element.
 */
using LannoRio.Pellalix.Engine.Query.State.Dax;
using System.Windows;
using System.Windows.Controls;

namespace Pellalix.Designer.Modules.DaxQueryBuilderV2
{
    /// <summary>
    /// Interaction logic for DaxDefinitionFilterPropertyControl.xaml
    /// The static filters of the query: a column and the values it is filtered on.
    /// </summary>
    public partial class DaxDefinitionFilterPropertyControl : UserControl
    {
        /// <summary>
        /// The change callback runs on every new value of ViewModel, so a replaced view model
        /// rebinds the list at once.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(nameof(ViewModel), typeof(DaxQueryBuilderViewModelV2), typeof(DaxDefinitionFilterPropertyControl), new PropertyMetadata(null, ViewModelPropertyChangedCallback));

        public DaxQueryBuilderViewModelV2 ViewModel
        {
            get { return (DaxQueryBuilderViewModelV2)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        private static void ViewModelPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as DaxDefinitionFilterPropertyControl;
            if (control != null)
            {
                // A null view model leaves the list with no items source, so it shows no filters.
                control.lbFilters.ItemsSource = control.ViewModel?.QueryDefinition.Filters;
            }
        }

        public DaxDefinitionFilterPropertyControl()
        {
            InitializeComponent();
        }

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel == null || ViewModel.IsSystemElementAndReadOnly)
                return;

            // Placeholder texts give the new filter a visible entry until its real table, column
            // and value are typed in.
            DaxDefinitionFilter filter = new DaxDefinitionFilter() { Name = "<FilterName...>", TableName = "<Table name...>", ColumnName = "<Column name...>", FilterValue = "<FilterValue...>" };
            ViewModel.QueryDefinition.Filters.Add(filter);
            // Selecting the new filter makes it the one the delete button would remove.
            lbFilters.SelectedItem = filter;
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            DaxDefinitionFilter filter = lbFilters.SelectedItem as DaxDefinitionFilter;
            if (filter == null || ViewModel.IsSystemElementAndReadOnly)
                return;

            ViewModel.QueryDefinition.Filters.Remove(filter);
        }
    }
}
