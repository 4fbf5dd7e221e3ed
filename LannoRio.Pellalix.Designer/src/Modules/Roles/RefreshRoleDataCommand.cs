/*
 * A WPF command that starts a reload of role data on its view model, and is disabled while that
 * view model reports a retrieval in progress; the parameter is ignored.
 */
using LannoRio.Pellalix.Designer.CommonControls;
using LannoRio.Pellalix.Engine.Messages;
using LannoRio.Pellalix.Engine.Providers.Database;
using System;
using System.Windows.Input;
using LannoRio.Pellalix.Engine.Messages.UserControlMessages;

namespace LannoRio.Pellalix.Designer.Modules.Roles
{
    public class RefreshRoleDataCommand : ICommand
    {
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

     

        RoleBuilderViewModel _viewModel;
        public RefreshRoleDataCommand(RoleBuilderViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            // Because CanExecuteChanged relays RequerySuggested, WPF reads this again when it
            // requeries commands, so a second refresh cannot start during a retrieval.
            return !_viewModel.IsRetrievingRoleData;
        }

        public void Execute(object parameter)
        {
            _viewModel.GetRoleDataAsync();
  
        }


    }
}
