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
    /// MDX preview pane: the MDX the engine generates for the selected or changed query, in preview
    /// mode with the framework's global variables.
    /// </summary>
    public class MdxViewModel : BaseViewModel
    {
        private QueryDefinition _queryDefinition = null;
        private string _mdx = String.Empty;
        private ObservableCollection<GlobalVariable> _globalVariables = null;

        public MdxViewModel(FrameworkDbProvider provider)
        {
            FrameworkDbProvider = provider;

            UserControlMessages.QueryChangedMessage.Register(this, OnQueryChanged);
        }

        public string Caption
        {
            get { return QueryDefinition != null ? "Mdx (" + QueryDefinition.Caption + ")" : "Mdx"; }
        }

        public string Mdx
        {
            get { return _mdx; }
            set
            {
                if (_mdx != value)
                {
                    _mdx = value;
                    RaisePropertyChanged("Mdx");
                }
            }
        }

        public QueryDefinition QueryDefinition
        {
            get { return _queryDefinition; }
            set
            {
                if (_queryDefinition != value)
                {
                    _queryDefinition = value;
                    BuildMdx();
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
        /// The changed query is usually the one shown, changed in place, so its MDX is built again
        /// whether or not it is a new object.
        /// </summary>
        public void OnQueryChanged(QueryDefinition query)
        {
            if (query != null)
            {
                QueryDefinition = query;
                BuildMdx();
            }
        }

        private void BuildMdx()
        {
            if (_queryDefinition == null)
            {
                Mdx = String.Empty;
                return;
            }

            QueryState state = new QueryState(_queryDefinition);
            state.InPreviewMode = true;
            state.GlobalVariables = this.GlobalVariables;
            Mdx = state.Mdx;
        }
    }
}
