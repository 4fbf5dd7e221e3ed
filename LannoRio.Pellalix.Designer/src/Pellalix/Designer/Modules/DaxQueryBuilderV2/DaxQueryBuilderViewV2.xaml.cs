using LannoRio.Pellalix.Designer.Common;
using LannoRio.Pellalix.Designer.CommonControls;
using System.Windows;
using Telerik.Windows.Controls;
using System.Windows.Input;
using LannoRio.Pellalix.Engine.Messages.UserControlMessages;

namespace Pellalix.Designer.Modules.DaxQueryBuilderV2
{
    /// <summary>
    /// Interaction logic for DaxQueryBuilderViewV2.xaml
    /// The pane of the DAX query editor.
    /// </summary>
    public partial class DaxQueryBuilderViewV2 : RadPane
    {
        public DaxQueryBuilderViewV2(DaxQueryBuilderViewModelV2 viewModel)
        {
            InitializeComponent();
            CanFloat = false;
            DataContext = viewModel;
            // The view model is disposed when the pane unloads, so it must not be shared with
            // another view.
            Unloaded += DaxQueryBuilderViewV2_Unloaded;
            Validate();
        }

        private void DaxQueryBuilderViewV2_Unloaded(object sender, RoutedEventArgs e)
        {
            (DataContext as DaxQueryBuilderViewModelV2)?.Dispose();
        }

        /// <summary>
        /// Tells the user when a saved query's connection no longer exists.
        /// </summary>
        private void Validate()
        {
            DaxQueryBuilderViewModelV2 viewModel = DataContext as DaxQueryBuilderViewModelV2;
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
