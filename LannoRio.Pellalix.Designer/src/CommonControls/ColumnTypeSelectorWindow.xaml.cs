/*
 * A modal picker. The constructor turns each column type into a row of the list view and keeps the
 * list. The OK handler maps the selected row's index back into that list, so the row order must
 * match the list order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace LannoRio.Pellalix.Designer.CommonControls
{
    /// <summary>
    /// Interaction logic for ColumnTypeSelectorWindow.xaml. Lists the column types with their
    /// category, format string and description, the current one selected; after OK, ColumnType is
    /// the chosen one.
    /// </summary>
    public partial class ColumnTypeSelectorWindow : Window
    {
        private List<string> _columnTypes;

        public ColumnTypeSelectorWindow(List<string> columnTypes, Dictionary<string, string> formatStringMapping, Dictionary<string, string> descriptionMapping, Dictionary<string, string> categoryMapping, string currentColumnType)
        {
            InitializeComponent();
            _columnTypes = columnTypes;
            this.lvColumnTypes.ItemsSource = columnTypes.Select(x => new
            {
                ID = x,
                Category = categoryMapping.GetValueOrDefault(x),
                FormatString = formatStringMapping.GetValueOrDefault(x),
                Description = descriptionMapping.GetValueOrDefault(x)
            }).ToList();
            // IndexOf gives -1 when currentColumnType is not in the list, so no row is selected,
            // but ColumnType still starts as currentColumnType.
            this.lvColumnTypes.SelectedIndex = columnTypes.IndexOf(currentColumnType);
            ColumnType = currentColumnType;
        }

        public string ColumnType { get; private set; }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // With no selection, OK does nothing: the window stays open and ColumnType keeps its
            // value.
            if (this.lvColumnTypes.SelectedIndex < 0)
                return;
            ColumnType = _columnTypes[this.lvColumnTypes.SelectedIndex];
            this.DialogResult = true;
        }
    }
}
