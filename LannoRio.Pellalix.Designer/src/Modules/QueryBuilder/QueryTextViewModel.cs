using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.Providers.Database;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.Query.State;
using System;
using System.Collections.ObjectModel;

namespace LannoRio.Pellalix.Designer.Modules.QueryBuilder
{
    /// <summary>
    /// Base of the MDX and KQL preview panes: the text the engine generates for the selected or
    /// changed query, in preview mode with the framework's global variables.
    /// </summary>
    public abstract class QueryTextViewModel<TQuery> : BaseViewModel where TQuery : CommonQueryDefinition
    {
        private readonly string _language;
        private TQuery _queryDefinition = null;
        private string _text = String.Empty;
        private ObservableCollection<GlobalVariable> _globalVariables = null;

        protected QueryTextViewModel(FrameworkDbProvider provider, string language)
        {
            FrameworkDbProvider = provider;
            _language = language;
        }

        public string Caption
        {
            get { return QueryDefinition != null ? _language + " (" + QueryDefinition.Caption + ")" : _language; }
        }

        public string Text
        {
            get { return _text; }
            set
            {
                if (_text != value)
                {
                    _text = value;
                    RaisePropertyChanged("Text");
                }
            }
        }

        public TQuery QueryDefinition
        {
            get { return _queryDefinition; }
            set
            {
                if (_queryDefinition != value)
                {
                    _queryDefinition = value;
                    BuildText();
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
        /// The changed query is usually the one shown, changed in place, so its text is built again
        /// whether or not it is a new object.
        /// </summary>
        public void OnQueryChanged(TQuery query)
        {
            if (query != null)
            {
                QueryDefinition = query;
                BuildText();
            }
        }

        /// <summary>
        /// The pane's language as the engine generates it for the query.
        /// </summary>
        protected abstract string GetText(QueryState state);

        private void BuildText()
        {
            if (_queryDefinition == null)
            {
                Text = String.Empty;
                return;
            }

            QueryState state = new QueryState(_queryDefinition);
            state.InPreviewMode = true;
            state.GlobalVariables = this.GlobalVariables;
            Text = GetText(state);
        }
    }
}
