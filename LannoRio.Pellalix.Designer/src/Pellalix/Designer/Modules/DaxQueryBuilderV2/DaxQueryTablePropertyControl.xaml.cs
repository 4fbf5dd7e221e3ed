/*
 * Keeps the query's tables in the shared QueryMembers collection and lets the user add and delete
 * them. Setting ViewModel passes the view model on to the member editor and rebuilds the list.
 * Edits are refused while the element is a read-only system element.
 */
using LannoRio.Pellalix.Engine.Query.State.Dax;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Pellalix.Designer.Modules.DaxQueryBuilderV2
{
    /// <summary>
    /// Interaction logic for DaxQueryTablePropertyControl.xaml
    /// The tables defined in the query (TABLE), each with its DAX expression.
    /// </summary>
    public partial class DaxQueryTablePropertyControl : UserControl
    {
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(nameof(ViewModel), typeof(DaxQueryBuilderViewModelV2), typeof(DaxQueryTablePropertyControl), new PropertyMetadata(null, ViewModelPropertyChangedCallback));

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
            var control = d as DaxQueryTablePropertyControl;
            if (control != null)
            {
                control.memberControl.ViewModel = control.ViewModel;
                // A null view model clears the list instead of leaving it on the old query's
                // members.
                control.lbMembers.ItemsSource = control.ViewModel == null ? null : new ListCollectionView(control.ViewModel.QueryDefinition.QueryMembers) { Filter = x => x is DaxDefinitionQueryTable };
            }
        }

        public DaxQueryTablePropertyControl()
        {
            InitializeComponent();
        }

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel == null || ViewModel.IsSystemElementAndReadOnly)
                return;

            // The placeholder table name is for the user to overwrite, and selecting the new
            // member lets the user edit it next.
            DaxDefinitionQueryTable member = new DaxDefinitionQueryTable() { TableName = "<Table name...>" };
            ViewModel.QueryDefinition.QueryMembers.Add(member);
            lbMembers.SelectedItem = member;
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            DaxDefinitionQueryTable member = lbMembers.SelectedItem as DaxDefinitionQueryTable;
            // ViewModel needs no null check: a selected member means the list has a source, which
            // it gets only from a view model.
            if (member == null || ViewModel.IsSystemElementAndReadOnly)
                return;

            // Unlike a measure, a table has no axis value that must be removed first.
            ViewModel.QueryDefinition.QueryMembers.Remove(member);
        }
    }
}
