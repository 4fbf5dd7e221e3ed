using LannoRio.Pellalix.Designer.Common;
using LannoRio.Pellalix.Designer.CommonControls;
using System.Windows;
using Telerik.Windows.Controls;
using System.Windows.Input;
using LannoRio.Pellalix.Engine.Messages.UserControlMessages;

namespace LannoRio.Pellalix.Designer.Modules.QueryBuilder
{
    /// <summary>
    /// Interaction logic for AppInsightsQueryBuilderView.xaml
    /// The pane of the Application Insights query editor.
    /// </summary>
    public partial class AppInsightsQueryBuilderView : RadPane
    {
        public AppInsightsQueryBuilderView(AppInsightsQueryBuilderViewModel viewModel)
        {
            InitializeComponent();
            CanFloat = false;
            DataContext = viewModel;
            // The view model is disposed when the pane unloads, so it must not be shared with
            // another view.
            Unloaded += AppInsightsQueryBuilderView_Unloaded;
            Validate();
        }

        private void AppInsightsQueryBuilderView_Unloaded(object sender, RoutedEventArgs e)
        {
            (DataContext as AppInsightsQueryBuilderViewModel)?.Dispose();
        }

        /// <summary>
        /// Tells the user when a saved query's connection no longer exists.
        /// </summary>
        private void Validate()
        {
            AppInsightsQueryBuilderViewModel viewModel = DataContext as AppInsightsQueryBuilderViewModel;
            if (viewModel == null || viewModel.QueryDefinition.IsNew)
                return;

            ElementValidator.Provider = viewModel.FrameworkDbProvider;
            if (!ElementValidator.ValidateQueryConnection(viewModel.QueryDefinition.ConnectionID))
            {
                new UserInfoDialog(ElementValidator.ValidationMesage, "Missing query connection", UserDialogTypes.UserInformation);
            }
        }

        private void imgClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ClosePane.Send(this);
        }
    }
}
