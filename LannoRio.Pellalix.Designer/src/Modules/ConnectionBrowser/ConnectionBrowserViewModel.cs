using LannoRio.Pellalix.Engine.Providers.Database;
using Pellalix.Common;
using Pellalix.Designer.Providers;
using System.Collections.Generic;
using System.Linq;

namespace LannoRio.Pellalix.Designer.Modules.ConnectionBrowser
{
    /// <summary>
    /// Backs the connection browser with the shell's query connections; an Analysis Services
    /// connection shows its cubes and tabular models, read through the Pellalix server.
    /// </summary>
    public class ConnectionBrowserViewModel : BaseViewModel
    {
        private readonly Shell _shell;
        private IEnumerable<ConnectionDatabase> _connections;

        /// <summary>
        /// The shell is handed in, as the browser is made while the shell is built, before
        /// App.MainShell is set.
        /// </summary>
        public ConnectionBrowserViewModel(FrameworkDbProvider provider, Shell shell)
        {
            FrameworkDbProvider = provider;
            _shell = shell;
        }

        /// <summary>
        /// All connections of the shell, of every server type, made on first use; without a Pellalix
        /// server an Analysis Services connection shows nothing beneath it.
        /// </summary>
        public IEnumerable<ConnectionDatabase> Connections
        {
            get
            {
                if (_connections == null)
                {
                    _connections = _shell.Connections.Select(x => new ConnectionDatabase(x, x.ServerType == ServerTypes.AnalysisServices && _shell.PellalixClient != null ? new SSASProviderApi(x, _shell.PellalixClient) : null)).ToList();
                }
                return _connections;
            }
        }
    }
}
