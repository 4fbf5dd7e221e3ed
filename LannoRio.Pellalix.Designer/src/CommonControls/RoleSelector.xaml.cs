/*
 * Role selection control that creates its own RoleSelectorViewModel and sets it as the data
 * context. Once loaded, it gives the view model the current database provider from the running
 * App's main shell. When the view model clears its roles, focus moves to the roles tree.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using LannoRio.Pellalix.Designer.Common;
using Telerik.Windows.Controls;


namespace LannoRio.Pellalix.Designer.CommonControls
{

    /// <summary>
    /// Interaction logic for RoleSelector.xaml
    /// </summary>
    public partial class RoleSelector : UserControl
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="RoleSelector"/> class.
        /// </summary>
        public RoleSelector()
        {
            this.InitializeComponent();
            this.InitializeViewModel();
        }

        private void InitializeViewModel()
        {
            RoleSelectorViewModel viewModel = new RoleSelectorViewModel(null);
            this.DataContext = viewModel;
            // The handler is attached to this view model instance only, so a view model assigned
            // to DataContext later gets no focus handling.
            viewModel.RolesCleared += this.ViewModel_RolesCleared;
        }


        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            App app = Application.Current as App;
            // When Application.Current is not this program's App, no provider is assigned.
            if (app == null) return;

            RoleSelectorViewModel vm = this.DataContext as RoleSelectorViewModel;
            if (vm != null)
            {
                vm.FrameworkDbProvider = app.MainShell.CurrentProvider;
            }
        }

        private void ViewModel_OnFailed(object sender, object e)
        {
            // An Exception gets the exception dialog and a string is shown as a user error.
            // Anything else, null included, falls back to a generic message.
            if (e is Exception)
            {
                new UserInfoDialog(e as Exception, "Roles failed");
                return;
            }
            if (e is string)
            {
                new UserInfoDialog(e as string, "Roles failed", UserDialogTypes.UserError);
                return;
            }
            new UserInfoDialog("Unknown error", "Roles failed", UserDialogTypes.UserError);
        }

        private void ViewModel_RolesCleared(object sender, EventArgs e)
        {
            this.tvRoles.Focus();
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }
    }
}
