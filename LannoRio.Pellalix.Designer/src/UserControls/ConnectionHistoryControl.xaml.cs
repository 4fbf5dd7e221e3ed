/*
 * Code-behind for a user control that removes a server from the connection history: clicking the
 * remove image passes the server name selected in the list to the AdministrationViewModel bound as
 * DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LannoRio.Pellalix.Designer.Modules.Administration;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for ConnectionHistoryControl.xaml
    /// </summary>
    public partial class ConnectionHistoryControl : UserControl
    {
        public ConnectionHistoryControl()
        {
            InitializeComponent();
        }

        private void imgRemoveServer_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The click does nothing when the DataContext is not an AdministrationViewModel or
            // when no item is selected, so clicking with an empty selection never reaches
            // RemoveServerHistory.
            var vm = this.DataContext as AdministrationViewModel;
            if (vm == null) return;

            var serverName = this.lbServerElements.SelectedItem as string;
            if (string.IsNullOrEmpty(serverName)) return;

            vm.RemoveServerHistory(serverName);
        }
    }
}
