using LannoRio.Pellalix.Engine.Query.State.Dax;
using LannoRio.Pellalix.Engine.Schemas;
using LannoRio.Pellalix.Engine.Schemas.OLAP.Entitites;
using Pellalix.Common.Olap;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace LannoRio.Pellalix.Designer.Modules.ConnectionBrowser
{
    /// <summary>
    /// Interaction logic for ConnectionBrowserView.xaml: the connections as a tree. An expanded
    /// element reads its children, and dragging a cube element or an element of a tabular model
    /// starts a drag with it under "DraggedData", which the query editors' drop handlers read.
    /// </summary>
    public partial class ConnectionBrowserView : RadPane
    {
        private Point _dragStart;

        public ConnectionBrowserView(ConnectionBrowserViewModel viewModel)
        {
            InitializeComponent();

            this.DataContext = viewModel;
        }

        /// <summary>
        /// The engine's Olap elements (and the connections) read their children once they are
        /// expanded.
        /// </summary>
        private void tvConnections_Expanded(object sender, RoutedEventArgs e)
        {
            object element = (e.OriginalSource as FrameworkElement)?.DataContext;
            if (element is SchemaBaseElement schemaElement)
                schemaElement.IsExpanded = true;
            else if (element is CubeCollection cubeCollection)
                cubeCollection.IsExpanded = true;
        }

        private void tvConnections_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _dragStart = e.GetPosition(tvConnections);
        }

        private void tvConnections_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            object element = Functions.GetDraggedTreeItem(tvConnections, e, _dragStart);
            if (element is BaseElement && !(element is CommonDatabase) || element is DaxDefinitionBaseElement || element is DaxDefinitionTable)
                DragDrop.DoDragDrop(tvConnections, new DataObject("DraggedData", element), DragDropEffects.Copy);
        }
    }
}
