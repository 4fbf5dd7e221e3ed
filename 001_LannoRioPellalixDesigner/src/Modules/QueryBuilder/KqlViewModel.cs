using LannoRio.Pellalix.Engine.General;
using UserControlMessages = LannoRio.Pellalix.Engine.Messages.UserControlMessages;
using LannoRio.Pellalix.Engine.Providers.Database;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.Query.State;
using System;
using System.Collections.ObjectModel;

namespace LannoRio.Pellalix.Designer.Modules.QueryBuilder
{
    /// <summary>
    /// KQL preview pane: the KQL the engine generates for the selected or changed query, in preview
    /// mode with the framework's global variables.
    /// </summary>
    public class KqlViewModel : BaseViewModel
    {
        private AppInsightsQueryDefinition _queryDefinition = null;
        private string _kql = String.Empty;
        private ObservableCollection<GlobalVariable> _globalVariables = null;

        public KqlViewModel(FrameworkDbProvider provider)
        {
            FrameworkDbProvider = provider;

            UserControlMessages.AppInsightsQueryChangedMessage.Register(this, OnAppInsightsQueryChanged);
        }

        public string Caption
        {
            get { return QueryDefinition != null ? "Kql (" + QueryDefinition.Caption + ")" : "Kql"; }
        }

        public string Kql
        {
            get { return _kql; }
            set
            {
                if (_kql != value)
                {
                    _kql = value;
                    RaisePropertyChanged("Kql");
                }
            }
        }

        public AppInsightsQueryDefinition QueryDefinition
        {
            get { return _queryDefinition; }
            set
            {
                if (_queryDefinition != value)
                {
                    _queryDefinition = value;
                    BuildKql();
                    RaisePropertyChanged("QueryDefinition");
                    RaisePropertyChanged("Caption");
                }
            }
        }

        /// <summary>
        /// Read from the provider on first use.
        /// </summary>
        public ObservableCollection<GlobalVariable> GlobalVariables
        {
            get
            {
                if (_globalVariables == null && FrameworkDbProvider != null)
                    _globalVariables = FrameworkDbProvider.GetGlobalVariables();
                return _globalVariables;
            }
        }

        /// <summary>
        /// The changed query is usually the one shown, changed in place, so its KQL is built again
        /// whether or not it is a new object.
        /// </summary>
        public void OnAppInsightsQueryChanged(AppInsightsQueryDefinition query)
        {
            if (query != null)
            {
                QueryDefinition = query;
                BuildKql();
            }
        }

        private void BuildKql()
        {
            if (_queryDefinition == null)
            {
                Kql = String.Empty;
                return;
            }

            QueryState state = new QueryState(_queryDefinition);
            state.InPreviewMode = true;
            state.GlobalVariables = this.GlobalVariables;
            Kql = state.Kql;
        }
    }
}
