/*
 * Edits the columns of the default row axis: adds them, deletes them and lists them with the list
 * bound straight to that axis's Elements. Each column's DaxName is derived from its table and
 * column names, when it is added and whenever a name box loses focus. The axis is looked up again
 * by each handler through GetDefaultRowAxis, using the same rule each time. No change is made
 * while the element is a read-only system element.
 */
using LannoRio.Pellalix.Engine.Query.State.Dax;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Pellalix.Designer.Modules.DaxQueryBuilderV2
{
    /// <summary>
    /// Interaction logic for DaxRowAxisMemberPropertiesControl.xaml
    /// The columns on the query's default row axis; only included columns are queried.
    /// </summary>
    public partial class DaxRowAxisMemberPropertiesControl : UserControl
    {
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(nameof(ViewModel), typeof(DaxQueryBuilderViewModelV2), typeof(DaxRowAxisMemberPropertiesControl), new PropertyMetadata(null, ViewModelPropertyChangedCallback));

        public DaxQueryBuilderViewModelV2 ViewModel
        {
            get { return (DaxQueryBuilderViewModelV2)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        private static void ViewModelPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as DaxRowAxisMemberPropertiesControl;
            if (control != null)
            {
                // This is the axis's own Elements collection, not a filtered view; delete and
                // rename act only on items that are DaxDefinitionColumn. With no view model or no
                // row axis, the list gets null.
                control.lbRows.ItemsSource = control.GetDefaultRowAxis()?.Elements;
            }
        }

        public DaxRowAxisMemberPropertiesControl()
        {
            InitializeComponent();
        }

        private DaxDefinitionAxis GetDefaultRowAxis()
        {
            var rowAxes = ViewModel?.QueryDefinition.RowAxes;
            // With row axes A (not default) and B (default) this gives B; with A and C, neither
            // default, it gives A.
            return rowAxes?.FirstOrDefault(x => x.IsDefault) ?? rowAxes?.FirstOrDefault();
        }

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            DaxDefinitionAxis rowAxis = GetDefaultRowAxis();
            // A null axis covers the missing view model as well, so ViewModel can be read after
            // this check.
            if (rowAxis == null || ViewModel.IsSystemElementAndReadOnly)
                return;

            // Included is set so that the new column is queried from the start.
            DaxDefinitionColumn column = new DaxDefinitionColumn() { TableName = "<Table name...>", ColumnName = "<Column name...>", Included = true };
            // The DaxName is set at once from the placeholders, so the column has one before any
            // name box loses focus.
            column.DaxName = DaxHelperFunctions.CreateDaxName(column.TableName, column.ColumnName);
            rowAxis.Elements.Add(column);
            lbRows.SelectedItem = column;
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            DaxDefinitionColumn column = lbRows.SelectedItem as DaxDefinitionColumn;
            // ViewModel is not null-checked because a selected column means the list has a source,
            // which needs a view model.
            if (column == null || ViewModel.IsSystemElementAndReadOnly)
                return;

            // This is the list's source as long as the query's row axes have not changed since the
            // view model was set.
            GetDefaultRowAxis().Elements.Remove(column);
        }

        /// <summary>
        /// The column is queried by its DAX name, the quoted table followed by the bracketed
        /// column, which follows the two names.
        /// </summary>
        private void Name_LostFocus(object sender, RoutedEventArgs e)
        {
            DaxDefinitionColumn column = lbRows.SelectedItem as DaxDefinitionColumn;
            if (column != null)
            {
                // The name is rebuilt on every LostFocus of a name box, whether or not a name
                // changed.
                column.DaxName = DaxHelperFunctions.CreateDaxName(column.TableName, column.ColumnName);
            }
        }
    }
}
