/*
 * Window that lists the queries using one document type and lets the user open any of them with a
 * double-click. The constructor stores the document type id and starts Queries as an empty
 * collection. The Loaded handler then swaps in the list that the main shell's current provider
 * returns. The double-click handler sends the chosen query's ID to the MDX or DAX opener on the
 * main shell.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LannoRio.Pellalix.Engine.Query.Definition;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for DocTypeUsageWindow.xaml
    /// </summary>
    public partial class DocTypeUsageWindow : Window
    {
        public static readonly DependencyProperty QueriesProperty = DependencyProperty.Register("Queries", typeof(ObservableCollection<CommonQueryDefinition>), typeof(DocTypeUsageWindow));
        public ObservableCollection<CommonQueryDefinition> Queries { get { return (ObservableCollection<CommonQueryDefinition>)GetValue(QueriesProperty); } set { SetValue(QueriesProperty, value); } }
        
        /// <summary>
        /// The dependency property is registered under the name "DocType", while its CLR wrapper is
        /// named DocTypeId.
        /// </summary>
        public static readonly DependencyProperty DocTypeProperty = DependencyProperty.Register("DocType", typeof(string), typeof(DocTypeUsageWindow), new PropertyMetadata(string.Empty));
        public string DocTypeId { get { return (string)GetValue(DocTypeProperty); } set { SetValue(DocTypeProperty, value); } }

        public DocTypeUsageWindow(string docTypeId)
        {
            this.DocTypeId = docTypeId;

            InitializeComponent();

            // Queries starts empty, so the list has a collection to bind to before Loaded fills
            // it, and it stays empty if no id was given.
            Queries = new ObservableCollection<CommonQueryDefinition>();
        }

        private void LbQueries_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only a ListBox whose selected item is a CommonQueryDefinition triggers anything, so
            // a double-click on an empty area or a non-query item is ignored.
            if ((sender is ListBox) && (sender as ListBox).SelectedItem is CommonQueryDefinition)
            {
                if (((sender as ListBox).SelectedItem as CommonQueryDefinition).IsMDXQuery)
                {
                    (Application.Current as App).MainShell.DoOpenMdxQuery(null, ((sender as ListBox).SelectedItem as CommonQueryDefinition).ID, true);
                }
                else
                {
                    (Application.Current as App).MainShell.DoOpenDaxQuery(null, ((sender as ListBox).SelectedItem as CommonQueryDefinition).ID, true);
                }
            }
        }

        private void Me_Loaded(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(this.DocTypeId))
            {
                // The whole collection is replaced rather than filled, so bound controls pick up
                // the new list through the dependency property's change notification.
                this.Queries = (Application.Current as App).MainShell.CurrentProvider.GetQueriesUsingDocType(this.DocTypeId);
            }
        }
    }
}
