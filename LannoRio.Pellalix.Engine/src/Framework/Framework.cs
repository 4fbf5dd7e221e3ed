using Pellalix.Common.Olap;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.AnalysisServices.AdomdClient;
using Pellalix.Common;
using Newtonsoft.Json;

namespace LannoRio.Pellalix.Engine.Framework
{
    /// <summary>
    /// The framework is the database agnostic object. It is the main interface to the system.
    /// It is the engine within Pellalix, that is implemented depending on which server it is currently talking to.
    /// </summary>
    public class Framework : INotifyPropertyChanged
    {
        /// <summary>
        /// Without a server type the framework starts as NotSet. Callers can assign ServerType
        /// later.
        /// </summary>
        public Framework(QueryConnection connection)
        {
           QueryConnection = connection;
           ServerType = ServerTypes.NotSet;
        }

        public Framework(QueryConnection connection, ServerTypes serverType)
        {
            QueryConnection = connection;
            ServerType = serverType;
        }

        private QueryConnection _queryConnection;

        private QueryConnection QueryConnection
        {
            get
            {
                return _queryConnection;
            }
            set
            {
                _queryConnection = value;
            }
        }

        /// <summary>
        /// Server type to which this framework should be applied.
        /// </summary>
        public ServerTypes ServerType { get;set; }

        private Dictionary<short, bool> _useTransactions;

        /// <summary>
        /// There is no setter. Callers edit the returned instance, and those edits persist for this
        /// framework.
        /// </summary>
        public Dictionary<short, bool> UseTransactions
        {
            get
            {
                if (_useTransactions == null)
                {
                    // The dictionary is built on first read. Each listed key starts false, so
                    // transactions are off until a caller sets one to true. Indexing a key not
                    // listed here throws KeyNotFoundException.
                    _useTransactions = new Dictionary<short, bool>();

                    _useTransactions.Add(66, false);
                    _useTransactions.Add(70, false);
                    _useTransactions.Add(72, false);
                }

                return _useTransactions;
            }
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
