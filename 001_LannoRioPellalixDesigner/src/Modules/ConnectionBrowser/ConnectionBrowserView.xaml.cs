using Telerik.Windows.Controls;

namespace LannoRio.Pellalix.Designer.Modules.ConnectionBrowser
{
    /// <summary>
    /// Interaction logic for ConnectionBrowserView.xaml
    /// </summary>
    public partial class ConnectionBrowserView : RadPane
    {
        public ConnectionBrowserView(ConnectionBrowserViewModel viewModel)
        {
            InitializeComponent();

            this.DataContext = viewModel;
        }
    }
}
