/*
 * A dockable pane that hosts a DaxQueryBuilderViewModel. The constructor that takes a view model
 * sets it as DataContext, disposes it when the pane unloads, and checks the query connection once
 * when the query definition is not new. If that check fails, a UserInfoDialog is created with the
 * validator's message.
 */
using Telerik.Windows.Controls;
using System.Windows;
using LannoRio.Pellalix.Designer.CommonControls;
using LannoRio.Pellalix.Designer.Common;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.Query.Definition;

namespace LannoRio.Pellalix.Designer.Modules.QueryBuilder;

public partial class DaxQueryBuilderView : RadPane
{
    public DaxQueryBuilderView()
    {
        InitializeComponent();
        // This is set after InitializeComponent, so it overrides any value the XAML assigns, and
        // the pane cannot be floated.
        CanFloat = false;
    }

    public DaxQueryBuilderView(DaxQueryBuilderViewModel viewModel) : this()
    {
        DataContext = viewModel;
        Unloaded += DaxQueryBuilderView_Unloaded;
        // Validate must run after DataContext is assigned, because it reads the view model from
        // there and returns without doing anything when none is present.
        Validate();
    }

    private void DaxQueryBuilderView_Unloaded(object sender, RoutedEventArgs e)
    {
        DaxQueryBuilderViewModel viewModel = DataContext as DaxQueryBuilderViewModel;
        if (viewModel != null)
        {
            viewModel.Dispose();
            viewModel = null;
        }
    }
    private void Validate()
    {
        DaxQueryBuilderViewModel viewModel = DataContext as DaxQueryBuilderViewModel;
        if (viewModel == null)
            return;

        if (viewModel.QueryDefinition.IsNew == true)
            return; // No validation required for new elements

        // The provider is assigned just before the check so that the connection lookup uses this
        // view model's database provider.
        ElementValidator.Provider = viewModel.FrameworkDbProvider;
        if (!ElementValidator.ValidateQueryConnection(viewModel.QueryDefinition.ConnectionID))
        {
            new UserInfoDialog(ElementValidator.ValidationMesage, "Missing query connection", UserDialogTypes.UserInformation);
        }
    }

}
