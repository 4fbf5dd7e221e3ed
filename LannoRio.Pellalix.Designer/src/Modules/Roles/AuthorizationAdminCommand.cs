/*
 * A WPF command that is always executable and, when run, asks its role builder view model to open
 * authorization administration; its parameter is ignored.
 */
using System;
using System.Windows.Input;

namespace LannoRio.Pellalix.Designer.Modules.Roles
{
    public class AuthorizationAdminCommand : ICommand
    {
        /// <summary>
        /// Relays to CommandManager.RequerySuggested, so WPF decides when CanExecute is read again.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        RoleBuilderViewModel _viewModel;
        public AuthorizationAdminCommand(RoleBuilderViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
          
            this._viewModel.OpenAuthorizationAdmin();
        }


    }
}
