/*
 * The view model behind the SQL pane. It holds the current database query definition and derives
 * preview SQL by building a QueryState in preview mode with the global variables. Those variables
 * are loaded from the provider on first read and cached until ClearGlobalVariables drops them. A
 * database-query message stores the definition, regenerates SQL using the connection's initial
 * catalog as the database name, and enables the model. A non-null generic, Application Insights or
 * DAX query message disables the model, and a null one enables it. Cleanup unregisters all
 * messages.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.Messages;
using UserControlMessages = LannoRio.Pellalix.Engine.Messages.UserControlMessages;
using LannoRio.Pellalix.Engine.Providers.Database;
using LannoRio.Pellalix.Engine.Query;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.Query.State;
using LannoRio.Pellalix.Engine.Result;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Design;
using System.IO;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Designer.Modules.QueryBuilder
{
    public class SqlViewModel : BaseViewModel
    {
        #region private
        private DatabaseQueryDefinition _queryDefinition = null;
        private string _caption = String.Empty;
        private string _sql = String.Empty;
        private ObservableCollection<GlobalVariable> _globalVariables = null;
        #endregion

        public SqlViewModel(FrameworkDbProvider provider)
        {
            FrameworkDbProvider = provider;

            UserControlMessages.DatabaseQueryChangedMessage.Register(this, OnDatabaseQueryChanged);
            UserControlMessages.QueryChangedMessage.Register(this, OnQueryChanged);
            UserControlMessages.AppInsightsQueryChangedMessage.Register(this, OnAppInsightsQueryChanged);
            UserControlMessages.DaxQueryChangedMessage.Register(this, OnDaxQueryChanged);
        }

        #region ViewModel-Properties
        /// <summary>
        /// The caption is rebuilt on every read. For example, a query captioned "Orders" gives "Sql
        /// (Orders)", and no query gives "Sql". The QueryDefinition setter raises the Caption
        /// change.
        /// </summary>
        public string Caption
        {
            get
            {
                if (QueryDefinition != null)
                    _caption = "Sql (" + QueryDefinition.Caption + ")";
                else
                    _caption = "Sql";
                return _caption;
            }
        }

        public string Sql
        {
            get { return _sql; }
            set
            {
                if (_sql != value)
                {
                    _sql = value;
                    RaisePropertyChanged("Sql");
                }
            }
        }

        public DatabaseQueryDefinition QueryDefinition
        {
            get
            {
                return _queryDefinition;
            }
            set
            {
                if (_queryDefinition != value)
                {
                    _queryDefinition = value;

                    // Assigning a new definition regenerates Sql at once, but this path never sets
                    // a database name.
                    QueryState state = new QueryState(_queryDefinition);
                    state.InPreviewMode = true;
                    state.GlobalVariables = this.GlobalVariables;
                    this.Sql = state.Sql;

                    RaisePropertyChanged("QueryDefinition");
                    RaisePropertyChanged("Caption");
                }
            }
        }

        public ObservableCollection<GlobalVariable> GlobalVariables
        {
            get
            {
                // Variables are loaded only when a provider exists. Without one, the getter
                // returns null and tries again on the next read. Once cached, they are reused
                // until ClearGlobalVariables runs.
                if (_globalVariables == null && FrameworkDbProvider != null)
                    _globalVariables = FrameworkDbProvider.GetGlobalVariables();
                return _globalVariables;
            }
            set
            {
                // The setter replaces the cache without raising a change notification.
                _globalVariables = value;
            }
        }
        #endregion

        public void ClearGlobalVariables()
        {
            // Clearing the cache makes the next read of GlobalVariables load fresh variables from
            // the provider.
            _globalVariables = null;
        }

        #region private Methods
        /// <summary>
        /// Writes the result as XML into a memory stream and reads it back as text. If nothing was
        /// written, the result is null rather than an empty string.
        /// </summary>
        private string SerializeQueryResult(QueryResult qr)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(QueryResult));

            string strValue = string.Empty;
            using (Stream writer = new MemoryStream())
            {
                serializer.Serialize(writer, qr);

                strValue = GetStringFromMemoryStream(writer);//xml

                //close the xmlstream
                writer.Close();
            }
            return strValue;
        }

        private string GetStringFromMemoryStream(Stream m)
        {
            if (m == null || m.Length == 0) return null;

            m.Flush();
            // Serialization leaves the position at the end of the stream. Without rewinding,
            // ReadToEnd would return an empty string.
            m.Position = 0;
            return new StreamReader(m).ReadToEnd();
        }
        #endregion

        #region Eventhanlding
        public void OnDatabaseQueryChanged(DatabaseQueryDefinition query)
        {
            if (query != null)
            {
                // If the definition differs, the setter has already generated Sql without a
                // database name. The second state below then overwrites Sql with text generated
                // with DataBaseName set.
                this.QueryDefinition = query;

                QueryState state = new QueryState(query);
                state.InPreviewMode = true;
                state.GlobalVariables = this.GlobalVariables;
                // With no connection, DataBaseName is left at its default.
                if (this.QueryDefinition.Connection != null)
                    state.DataBaseName = this.QueryDefinition.Connection.InitialCatalog;
                this.Sql = state.Sql;

                this.IsEnabled = true;
            }
        }

        public void OnQueryChanged(QueryDefinition query)
        {
            if (query != null)
            {
                // A non-null query of this kind disables the SQL view, and a null one enables it.
                // The Application Insights and DAX handlers below follow the same rule.
                this.IsEnabled = false;
            }
            else
            {
                this.IsEnabled = true;
            }
        }

        public void OnAppInsightsQueryChanged(AppInsightsQueryDefinition query)
        {
            if (query != null)
            {
                this.IsEnabled = false;
            }
            else
            {
                this.IsEnabled = true;
            }
        }

        public void OnDaxQueryChanged(DaxQueryDefinition query)
        {
            if (query != null)
            {
                this.IsEnabled = false;
            }
            else
            {
                this.IsEnabled = true;
            }
        }
        #endregion

        public override void Cleanup()
        {
            Messenger.Default.Unregister(this);
        }
    }
}
