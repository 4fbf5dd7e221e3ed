/*
 * Holds the selected DaxQueryDefinition and the DAX text generated from it, and switches IsEnabled
 * in response to messages. Assigning QueryDefinition, either directly or through
 * OnDaxQueryChanged, builds a DaxState in preview mode with the lazily loaded global variables,
 * then stores the output of ToDax in Dax and raises change notifications for binding. A non-null
 * database, general or App Insights definition disables it, and a null one enables it again.
 * Cleanup unregisters it from Messenger.Default.
 */
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;

using LannoRio.Pellalix.Designer.Common;
using LannoRio.Pellalix.Engine;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.Messages;
using UserControlMessages = LannoRio.Pellalix.Engine.Messages.UserControlMessages;
using LannoRio.Pellalix.Engine.Providers.Database;
using LannoRio.Pellalix.Engine.Query;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.Query.State;
using LannoRio.Pellalix.Engine.Query.State.Dax;
using LannoRio.Pellalix.Engine.Result;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Designer.Modules.QueryBuilder
{
    public class DaxViewModel : BaseViewModel
    {
        #region Private members

        private DaxQueryDefinition _queryDefinition;
        private ObservableCollection<GlobalVariable> _globalVariables;
        private string _caption= string.Empty;
        private string dax = string.Empty;
       



        #endregion

        #region Ctor

        public DaxViewModel(FrameworkDbProvider provider)
        {
            FrameworkDbProvider = provider;
            // Of the four message types, only DaxQueryChangedMessage supplies a definition; the
            // other three only switch IsEnabled.
            UserControlMessages.DatabaseQueryChangedMessage.Register(this, OnDatabaseQueryChanged);
            UserControlMessages.QueryChangedMessage.Register(this, OnQueryChanged);
            UserControlMessages.AppInsightsQueryChangedMessage.Register(this, OnAppInsightsQueryChanged);
            UserControlMessages.DaxQueryChangedMessage.Register(this, OnDaxQueryChanged);
        }

       

        #endregion

        #region Read-write properties

        /// <summary>
        /// The caption is rebuilt on every read. For example, a definition captioned Sales gives
        /// "Dax (Sales)", and a null definition gives "Dax". There is no setter, so the
        /// QueryDefinition setter raises the Caption notification.
        /// </summary>
        public string Caption
        {
            get
            {
                if (QueryDefinition!=null)
                {
                    _caption = "Dax" + " (" + QueryDefinition.Caption + ")";
                    
                }
                else
                      _caption = "Dax";
                return _caption;
            }
          
        }

        public string Dax
        {
            get { return dax; }
            set
            {
                // Bindings get no change notification when the text they are given is the same as
                // the current text.
                if (dax != value)
                {
                    dax = value;                   
                    RaisePropertyChanged("Dax");
                }
            }
        }


        public DaxQueryDefinition QueryDefinition
        {
            get { return _queryDefinition; }
            set
            {
                // Assigning a value that is not different by != does nothing, so Dax is not
                // regenerated in that case.
                if (_queryDefinition != value)
                {
                    _queryDefinition = value;
                    // The state is configured before ToDax is called, and reading GlobalVariables
                    // here may load them from the provider on first use.
                    DaxState state = new DaxState(_queryDefinition);
                    state.InPreviewMode = true;
                    state.GlobalVariables = GlobalVariables;                   
                    Dax = state.ToDax(false, null);                                                         
                    RaisePropertyChanged("QueryDefinition");
                    RaisePropertyChanged("Caption");
                }
            }
        }

        public ObservableCollection<GlobalVariable> GlobalVariables
        {
            get
            {
                // The variables are loaded once from the provider on first read and reused
                // afterwards. Without a provider the result stays null. ClearGlobalVariables
                // resets the cache so the next read reloads it.
                if (_globalVariables == null && FrameworkDbProvider != null)
                {
                    _globalVariables = FrameworkDbProvider.GetGlobalVariables();
                }
                return _globalVariables;
            }
            set
            {
                _globalVariables = value;
            }
        }

        public void ClearGlobalVariables()
        {
            _globalVariables = null;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Writes the result as XML into a memory stream, then reads it back as text; the result is
        /// null if nothing was written.
        /// </summary>
        private String SerializeQueryResult(QueryResult qr)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(QueryResult));

            String result = String.Empty;

            using (System.IO.Stream memStream = new System.IO.MemoryStream())
            {
                serializer.Serialize(memStream, qr);

                result = GetStringFromMemoryStream(memStream);

                memStream.Close();
            }

            return result;
        }

        /// <summary>
        /// Reads the whole content of a stream as a string
        /// </summary>
        private String GetStringFromMemoryStream(System.IO.Stream m)
        {
            if (m == null || m.Length == 0)
                return null;

            m.Flush();

            // Serializing leaves the position at the end of the stream, so it is rewound here;
            // otherwise ReadToEnd would return an empty string.
            m.Position = 0;

            var strm = new StreamReader(m);

            return strm.ReadToEnd();
        }

        #endregion Private methods
        #region Message Handlers

     

        public void OnDaxQueryChanged(DaxQueryDefinition query)
        {
            // A null payload is ignored, which keeps the current definition and enabled state.
            if (query != null)
            {
                QueryDefinition = query;
                DaxState state = new DaxState(query);
                state.InPreviewMode = true;
                state.GlobalVariables = GlobalVariables;              
                Dax = state.ToDax(false, null);
                // A DAX query enables the view model again after a message for another query type
                // had disabled it.
                IsEnabled = true;
              
            }

        }
        public void OnAppInsightsQueryChanged(AppInsightsQueryDefinition query)
        {
            // Any non-null definition of this other kind disables the DAX view model, and a null
            // payload enables it again; the two handlers below follow the same rule.
            if (query != null)
            {
                IsEnabled = false;
                return;
            }
            IsEnabled = true;
        }
        public void OnDatabaseQueryChanged(DatabaseQueryDefinition query)
        {
            if (query != null)
            {
                IsEnabled = false;
                return;
            }
            IsEnabled = true;
        }
        public void OnQueryChanged(QueryDefinition query)
        {
            if (query != null)
            {
                IsEnabled = false;
                return;
            }
            IsEnabled = true;
         
        }

        #endregion 
        #region ICleanup Interface

        public override void Cleanup()
        {
            Messenger.Default.Unregister(this);
        }

        #endregion
    }
}
