using LannoRio.Pellalix.Engine.Providers.Database;
using Pellalix.Common;
using Pellalix.Common.Olap;
using System.Collections.Generic;

namespace LannoRio.Pellalix.Designer.Modules.ConnectionBrowser
{
    /// <summary>
    /// Backs the connection browser with the query connections stored in the framework.
    /// </summary>
    public class ConnectionBrowserViewModel : BaseViewModel
    {
        private IEnumerable<QueryConnection> _connections;

        public ConnectionBrowserViewModel(FrameworkDbProvider provider)
        {
            FrameworkDbProvider = provider;
        }

        /// <summary>
        /// All connections, of every server type; read from the provider on first use.
        /// </summary>
        public IEnumerable<QueryConnection> Connections
        {
            get
            {
                if (_connections == null)
                {
                    _connections = FrameworkDbProvider.GetConnections(ServerTypes.Default);
                }
                return _connections;
            }
        }
    }
}
