/*
 * Lists the queries that use one column type and lets the user open them. The constructor stores
 * the column type and starts with an empty query list. When the window loads, the current provider
 * is asked for the matching queries, which replace that list. A double-click on a listed query
 * opens it through the main shell.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.Query.Definition;

namespace LannoRio.Pellalix.Designer.UserControls {
    /// <summary>
    /// Interaction logic for ColumnTypeUsageWindow.xaml
    /// </summary>
    public partial class ColumnTypeUsageWindow: Window {        

        public ObservableCollection<CommonQueryDefinition> Queries {
            get => (ObservableCollection<CommonQueryDefinition>)GetValue(QueriesProperty);
            set=>SetValue(QueriesProperty, value);
        }
        public static readonly DependencyProperty QueriesProperty =
            DependencyProperty.Register("Queries", typeof(ObservableCollection<CommonQueryDefinition>), typeof(ColumnTypeUsageWindow), new PropertyMetadata(null));
        public string ColumnType {
            get => (string)GetValue(ColumnTypeProperty);
            set => SetValue(ColumnTypeProperty, value);
        }
        public static readonly DependencyProperty ColumnTypeProperty =
            DependencyProperty.Register("ColumnType", typeof(string), typeof(ColumnTypeUsageWindow), new PropertyMetadata(string.Empty));

        public ColumnTypeUsageWindow(string columnType) {
            this.ColumnType = columnType;
            InitializeComponent();
            // Starts with an empty collection so the list has something to show before loading; it
            // stays empty when no lookup runs.
            this.Queries = new ObservableCollection<CommonQueryDefinition>();
        }
        private void LbQueries_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
            if(sender is ListBox && (sender as ListBox).SelectedItem is CommonQueryDefinition) {
                // The selected query is opened by its ID, through DoOpenMdxQuery when IsMDXQuery
                // is set and otherwise through DoOpenDaxQuery.
                if(((sender as ListBox).SelectedItem as CommonQueryDefinition).IsMDXQuery) {
                    (Application.Current as App).MainShell.DoOpenMdxQuery(null, ((sender as ListBox).SelectedItem as VersionControlElement).ID, true);
                }else {
                    (Application.Current as App).MainShell.DoOpenDaxQuery(null, ((sender as ListBox).SelectedItem as VersionControlElement).ID, true);
                }
            }
        }

        private void Me_Loaded(object sender, RoutedEventArgs e) {
            // A null, empty or whitespace column type skips the provider lookup entirely.
            if(!string.IsNullOrWhiteSpace(this.ColumnType)) {
                this.Queries = (Application.Current as App).MainShell.CurrentProvider.GetQueriesUsingColumnType(this.ColumnType);
            }
        }
    }
}
