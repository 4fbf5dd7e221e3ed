/*
 * Command that refreshes the menu's available roles through its view model, and is disabled while
 * a retrieval is already running.
 */
using System;
using System.Windows.Input;

namespace LannoRio.Pellalix.Designer.Modules.Menus
{
    public class RefreshMenuRolesCommand : ICommand
    {
        MenuRoleViewModel _viewModel;
        public RefreshMenuRolesCommand(MenuRoleViewModel viewModel)
        {
            _viewModel = viewModel;
        }
        /// <summary>
        /// Forwarding to CommandManager.RequerySuggested lets WPF re-query CanExecute on its own
        /// input events, so this class never raises the event itself.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // Blocks a second refresh from starting while IsRetrievingRoles is true.
            return !_viewModel.IsRetrievingRoles;
        }

        public void Execute(object parameter)
        {
            _viewModel.GetAvailableRolesAsync();
        }
    }

}
