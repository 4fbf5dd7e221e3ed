/*
 * Search settings panel that keeps one full-text search level as the default and blocks saving
 * blank level rows.
 */
using System.Windows.Controls;
using LannoRio.Pellalix.Designer.Modules.FilterBuilder;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for FilterPropertiesSearch.xaml
    /// </summary>
    public partial class FilterPropertiesSearch : System.Windows.Controls.UserControl
    {
        public FilterPropertiesSearch()
        {
            InitializeComponent();
        }

        private void RadioButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var radioButton = (RadioButton)sender;
            var viewModel = this.DataContext as FilterBuilderViewModel;
            if (radioButton != null && viewModel != null)
            {
                // Passes the row item bound to the clicked radio button. If that item is not a
                // FullTextSearchLevelName, the call receives null.
                viewModel.UndefaultOthers(radioButton.DataContext as FilterBuilderViewModel.FullTextSearchLevelName);
            }
        }

        private void DataGrid_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {

            // Only committed edits of level rows are checked; a cancelled edit is never blocked.
            if (e.EditAction == DataGridEditAction.Commit && e.Row.Item is FilterBuilderViewModel.FullTextSearchLevelName)
            {
                FilterBuilderViewModel.FullTextSearchLevelName registeredLevels = (FilterBuilderViewModel.FullTextSearchLevelName)e.Row.Item;

                // A row counts as blank only when both Caption and Name are empty. Cancelling the
                // commit keeps the row in edit mode, and filling either field is enough to save
                // it.
                if (string.IsNullOrEmpty(registeredLevels.Caption) && string.IsNullOrEmpty(registeredLevels.Name))
                {
                    e.Cancel = true;
                }

            }
        }
    }
}
