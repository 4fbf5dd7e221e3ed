/*
 * Connects a DAX query builder view to its DaxQueryBuilderViewModelV2. When the DataContext
 * becomes such a view model, the control subscribes to its PropertyChanged event and hands the
 * same instance to six child property controls. If that view model marks a read-only system
 * element, the control disables its contents and builds an information dialog. Clicking the search
 * box sends a search message carrying the query definition's ID.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LannoRio.Pellalix.Designer;
using LannoRio.Pellalix.Engine.Messages;
using UserControlMessages = LannoRio.Pellalix.Engine.Messages.UserControlMessages;
using LannoRio.Pellalix.Designer.CommonControls;

namespace Pellalix.Designer.Modules.DaxQueryBuilderV2
{
    /// <summary>
    /// Interaction logic for DaxQueryBuilderUserControlV2.xaml
    /// </summary>
    public partial class DaxQueryBuilderUserControlV2 : UserControl
    {
        public DaxQueryBuilderUserControlV2()
        {
            InitializeComponent();
        }

        private void TbSearch_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Nothing is sent when the DataContext is not this view model type or has no
            // QueryDefinition.
            DaxQueryBuilderViewModelV2 viewModel = this.DataContext as DaxQueryBuilderViewModelV2;
            if (viewModel?.QueryDefinition != null)
            {
                UserControlMessages.SearchInElement.Send(viewModel.QueryDefinition.ID);
            }
        }

        private void me_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Reads e.NewValue, so a null or other-typed context is skipped and the child controls
            // keep their previous view model.
            DaxQueryBuilderViewModelV2 viewModel = e.NewValue as DaxQueryBuilderViewModelV2;
            if (viewModel != null)
            {

                viewModel.PropertyChanged += viewModel_PropertyChanged;
                // All six child controls share this one instance, so edits made in any of them
                // change the same object.
                daxDefinitionValuePropertyControlV2.ViewModel = viewModel;
                daxQueryMeasurePropertyControl.ViewModel = viewModel;
                daxQueryTablePropertyControl.ViewModel = viewModel;
                daxQueryVariablePropertyControl.ViewModel = viewModel;
                daxDefinitionFilterPropertyControl.ViewModel = viewModel;
                daxRowAxisMemberPropertiesControl.ViewModel = viewModel;
                if (viewModel.IsSystemElementAndReadOnly)
                {
                    Shell.DisableAllControls(this, false);
                    new UserInfoDialog("You do not have access to edit SystemElements!", "SystemElement", UserDialogTypes.UserInformation,
                        UserInfoDialogButton.OK);
                }
            }
        }

        private void viewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {

        }
    }
}
