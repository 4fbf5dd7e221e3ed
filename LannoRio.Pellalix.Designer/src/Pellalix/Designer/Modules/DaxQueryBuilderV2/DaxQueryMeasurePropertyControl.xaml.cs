/*
 * Keeps the query's measures in the shared QueryMembers collection and ties each one to a value on
 * the default column axis. Setting ViewModel hands the view model to the member editor and
 * rebuilds the list, and the click handlers then edit QueryDefinition directly. A measure counts
 * as shown as value when the default column axis holds a value whose OriginQueryMeasure matches
 * it, so deleting a measure first takes that value off the axis. Edits are refused while the
 * element is a read-only system element.
 */
using LannoRio.Pellalix.Engine.Query.State.Dax;
using LannoRio.Pellalix.Engine.Query.Definition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Pellalix.Designer.Modules.DaxQueryBuilderV2
{
    /// <summary>
    /// Interaction logic for DaxQueryMeasurePropertyControl.xaml
    /// The measures defined in the query (MEASURE), each with its DAX expression; a measure shown as
    /// value is a value of the query's default column axis.
    /// </summary>
    public partial class DaxQueryMeasurePropertyControl : UserControl
    {
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(nameof(ViewModel), typeof(DaxQueryBuilderViewModelV2), typeof(DaxQueryMeasurePropertyControl), new PropertyMetadata(null, ViewModelPropertyChangedCallback));

        public DaxQueryBuilderViewModelV2 ViewModel
        {
            get { return (DaxQueryBuilderViewModelV2)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        /// <summary>
        /// The list shows the query members of this kind, filtered live from all query members.
        /// </summary>
        private static void ViewModelPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback also runs when the view model is set to null; the list is then cleared
            // rather than left showing the old query's members.
            var control = d as DaxQueryMeasurePropertyControl;
            if (control != null)
            {
                control.memberControl.ViewModel = control.ViewModel;
                control.lbMembers.ItemsSource = control.ViewModel == null ? null : new ListCollectionView(control.ViewModel.QueryDefinition.QueryMembers) { Filter = x => x is DaxDefinitionQueryMeasure };
            }
        }

        public DaxQueryMeasurePropertyControl()
        {
            InitializeComponent();
        }

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel == null || ViewModel.IsSystemElementAndReadOnly)
                return;

            // The placeholder names are for the user to overwrite in the member editor.
            DaxDefinitionQueryMeasure member = new DaxDefinitionQueryMeasure() { ColumnName = "<MeasureName...>", TableName = "<Measure Table name...>" };
            ViewModel.QueryDefinition.QueryMembers.Add(member);
            // Selecting the new member lets the user edit it next, and the selection change resets
            // the check box through lbMembers_SelectionChanged.
            lbMembers.SelectedItem = member;
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            DaxDefinitionQueryMeasure member = lbMembers.SelectedItem as DaxDefinitionQueryMeasure;
            // ViewModel is not null-checked here because a selected member means the list has a
            // source, and the list gets one only from a view model.
            if (member == null || ViewModel.IsSystemElementAndReadOnly)
                return;

            // Without this step the axis would keep a value whose OriginQueryMeasure is a measure
            // no longer in the query.
            DaxDefinitionValue value = GetValueOf(member);
            if (value != null)
                GetDefaultColumnAxis().Values.Remove(value);

            ViewModel.QueryDefinition.QueryMembers.Remove(member);
        }

        private void lbMembers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DaxDefinitionQueryMeasure measure = lbMembers.SelectedItem as DaxDefinitionQueryMeasure;
            cbIsValue.IsEnabled = measure != null;
            // The checked state is not stored on the measure; it is read back from the axis each
            // time the selection changes.
            cbIsValue.IsChecked = measure != null && GetValueOf(measure) != null;
        }

        /// <summary>
        /// Shows the selected measure as a value of the default column axis, or removes that
        /// value again.
        /// </summary>
        private void cbIsValue_Click(object sender, RoutedEventArgs e)
        {
            DaxDefinitionQueryMeasure measure = lbMembers.SelectedItem as DaxDefinitionQueryMeasure;
            DaxDefinitionAxis columnAxis = GetDefaultColumnAxis();
            if (measure == null || columnAxis == null || ViewModel.IsSystemElementAndReadOnly)
            {
                // The click has already flipped IsChecked, so a refused click puts it back to what
                // the axis holds.
                cbIsValue.IsChecked = measure != null && GetValueOf(measure) != null;
                return;
            }

            DaxDefinitionValue value = GetValueOf(measure);
            // A value is added only when none exists and removed only when one exists, so repeated
            // clicks never put two values for one measure on the axis.
            if (cbIsValue.IsChecked == true && value == null)
                columnAxis.Values.Add(DaxQueryDefinition.DaxDefinitionValueFromQueryMeasure(measure));
            else if (cbIsValue.IsChecked != true && value != null)
                columnAxis.Values.Remove(value);
        }

        private DaxDefinitionAxis GetDefaultColumnAxis()
        {
            var columnAxes = ViewModel?.QueryDefinition.ColumnAxes;
            // The axis marked IsDefault wins, else the first one: with axes A (not default) and B
            // (default) this gives B, with A and C (neither default) it gives A, and with no view
            // model or no column axes it gives null.
            return columnAxes?.FirstOrDefault(x => x.IsDefault) ?? columnAxes?.FirstOrDefault();
        }

        private DaxDefinitionValue GetValueOf(DaxDefinitionQueryMeasure measure)
        {
            return GetDefaultColumnAxis()?.Values.FirstOrDefault(x => x.OriginQueryMeasure == measure);
        }
    }
}
