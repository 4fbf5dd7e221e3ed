using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using LannoRio.Pellalix.Engine.Messages;
using UserControlMessages = LannoRio.Pellalix.Engine.Messages.UserControlMessages;
using LannoRio.Pellalix.Engine.Query.Definition;
using Telerik.Windows.Controls;

namespace LannoRio.Pellalix.Designer.Modules.QueryBuilder
{
    /// <summary>
    /// Interaction logic for KqlView.xaml: the KQL of the selected Application Insights query.
    /// </summary>
    public partial class KqlView : RadPane, ICleanup
    {
        public KqlView()
        {
            InitializeComponent();
            UserControlMessages.QuerySelectedMessage.Register(this, OnQuerySelected);
        }

        public KqlView(KqlViewModel viewModel) : this()
        {
            this.DataContext = viewModel;
            this.txtKql.DataContext = viewModel;
        }

        /// <summary>
        /// Only an Application Insights query selects and enables the pane; any other query
        /// disables it.
        /// </summary>
        public void OnQuerySelected(QuerySelectedPayload payload)
        {
            if (payload.QueryDefinition is AppInsightsQueryDefinition)
            {
                this.IsSelected = true;
                this.IsEnabled = true;
                KqlViewModel vm = this.DataContext as KqlViewModel;
                if (vm == null)
                    return;
                vm.QueryDefinition = (AppInsightsQueryDefinition)payload.QueryDefinition;
            }
            else
            {
                this.IsEnabled = false;
            }
        }

        public void Cleanup()
        {
            Messenger.Default.Unregister(this);
        }
    }
}
