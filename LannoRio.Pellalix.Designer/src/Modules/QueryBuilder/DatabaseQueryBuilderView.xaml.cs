/*
 * A docking pane that hosts the database query builder. The constructor that takes a view model
 * chains to the parameterless one, so floating is turned off in both cases. It then sets the view
 * model as DataContext, hooks Unloaded so the view model is disposed, and runs Validate. For a
 * query that is not new, Validate checks the query's connection and shows an information dialog
 * when the check fails. Clicking the close image sends a ClosePane message carrying this pane.
 */
using LannoRio.Pellalix.Designer.Common;
using LannoRio.Pellalix.Designer.CommonControls;
using LannoRio.Pellalix.Engine.Query.Definition;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using System.Windows.Input;
using LannoRio.Pellalix.Engine.Messages.UserControlMessages;

namespace LannoRio.Pellalix.Designer.Modules.QueryBuilder
{
    /// <summary>
    /// Interaction logic for DatabaseQueryBuilderView.xaml
    /// </summary>
    public partial class DatabaseQueryBuilderView : RadPane
    {
        private void Validate()
        {

            // Validate reads the view model only through DataContext, so it does nothing if
            // DataContext has not been set yet.
            DatabaseQueryBuilderViewModel vm = (DataContext as DatabaseQueryBuilderViewModel);
            if (vm == null)
                return;

            //New Query nicht validieren
            if (vm.QueryDefinition.IsNew)
                return;

            // The view model's provider is handed to the validator before the check, so the
            // connection lookup uses this view model's database provider.
            ElementValidator.Provider = vm.FrameworkDbProvider;
            if (!ElementValidator.ValidateQueryConnection(vm.QueryDefinition.ConnectionID))
            {
                // The dialog is created without keeping a reference. Its title is fixed, and its
                // text is whatever message the validator left.
                new UserInfoDialog(ElementValidator.ValidationMesage,
                                   "Missing query connection",
                                   UserDialogTypes.UserInformation);
            }
        }

        private void DatabaseQueryBuilderView_Unloaded(object sender, RoutedEventArgs e)
        {
            DatabaseQueryBuilderViewModel vm = (DataContext as DatabaseQueryBuilderViewModel);
            if (vm != null)
            {
                // Dispose the viewmodel when the pane is unloaded
                vm.Dispose();
                vm = null;
            }
        }

        public DatabaseQueryBuilderView()
        {
            InitializeComponent();
            this.CanFloat = false;
        }

        public DatabaseQueryBuilderView(DatabaseQueryBuilderViewModel viewModel) : this()
        {
            this.DataContext = viewModel;
            this.Unloaded += new RoutedEventHandler(DatabaseQueryBuilderView_Unloaded);
            // Validate must run after DataContext is assigned. If it ran earlier, the cast would
            // yield null and the check would be skipped.
            this.Validate();
        }

        private void imgClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ClosePane.Send(this);
        }
    }
}
