using LannoRio.Pellalix.Designer.Modules.Menus;
using LannoRio.Pellalix.Engine.Providers.Database;
using LannoRio.Pellalix.Engine.ReportDefinition.Menu;
using Pellalix.Common;
using Pellalix.Designer.Providers.AuthorizationService;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace LannoRio.Pellalix.Designer.Modules.MenuBuilder
{
    /// <summary>
    /// Editor view model of one menu group and of the roles that may open each of its menus. The
    /// roles are kept by the authorization service and are there only when the designer is
    /// connected to a Pellalix server; without one, the menus have no roles to handle.
    /// </summary>
    public class MenuBuilderViewModel : BaseViewModel
    {
        private MenuGroup _menuDefinition;
        private AuthorizationServiceProvider _authorizationServiceProvider;
        private ObservableCollection<MenuRoleViewModel> _menuRoles = new ObservableCollection<MenuRoleViewModel>();
        private string _totalAuthorizationMessage = string.Empty;

        /// <summary>
        /// With an authorization service, the roles of every menu are read at once.
        /// </summary>
        public MenuBuilderViewModel(FrameworkDbProvider provider, AuthorizationServiceProvider authorizationServiceProvider, MenuGroup menuGroup)
        {
            FrameworkDbProvider = provider;
            _authorizationServiceProvider = authorizationServiceProvider;
            _menuDefinition = menuGroup;
            _menuDefinition.PropertyChanged += MenuDefinition_PropertyChanged;

            if (_authorizationServiceProvider != null)
            {
                foreach (Menu menu in MenuDefinition.Menus)
                {
                    AddMenuRoles(menu);
                }
                MenuDefinition.Menus.CollectionChanged += Menus_CollectionChanged;
            }
        }

        public MenuGroup MenuDefinition
        {
            get { return _menuDefinition; }
        }

        private void MenuDefinition_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ElementChangedMessages.Send(MenuDefinition, e.PropertyName);
        }

        public override string ID
        {
            get { return MenuDefinition.ID; }
        }

        public override IPellalixBaseElement PellalixBaseElement
        {
            get { return MenuDefinition; }
        }

        /// <summary>
        /// True only when the menu group is a system element and the main shell does not allow
        /// editing system elements.
        /// </summary>
        public bool IsSystemElementAndReadOnly
        {
            get { return MenuDefinition.IsSystemElement && !(Application.Current as App).MainShell.AllowEditSystemElements; }
        }

        /// <summary>
        /// The roles of each menu of the group, in the order of the menus.
        /// </summary>
        public ObservableCollection<MenuRoleViewModel> MenuRoles
        {
            get { return _menuRoles; }
        }

        /// <summary>
        /// The messages of every menu whose roles could not be saved, one line each.
        /// </summary>
        public string TotalAuthorizationMessage
        {
            get { return _totalAuthorizationMessage; }
            set
            {
                if (_totalAuthorizationMessage != value)
                {
                    _totalAuthorizationMessage = value;
                    RaisePropertyChanged("TotalAuthorizationMessage");
                }
            }
        }

        private void Menus_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (Menu menu in e.OldItems)
                {
                    MenuRoleViewModel menuRoles = MenuRoles.FirstOrDefault(x => x.Menu == menu);
                    if (menuRoles != null)
                    {
                        MenuRoles.Remove(menuRoles);
                    }
                }
            }
            if (e.NewItems != null)
            {
                foreach (Menu menu in e.NewItems)
                {
                    AddMenuRoles(menu);
                }
            }
        }

        /// <summary>
        /// Adds a menu that opens the report container, last in the group. Adding it marks the
        /// group dirty and, with an authorization service, gives it its roles.
        /// </summary>
        public void AddMenu(IPellalixBaseElement reportContainer)
        {
            MenuDefinition.Menus.Add(new Menu
            {
                GroupID = MenuDefinition.ID,
                Name = reportContainer.Name,
                Caption = reportContainer.Caption,
                ReportContainerID = reportContainer.ID,
                ReportContainerName = reportContainer.Name,
                ReportContainerCaption = reportContainer.Caption,
                SortOrder = (short)MenuDefinition.Menus.Count
            });
        }

        private void AddMenuRoles(Menu menu)
        {
            MenuRoleViewModel menuRoles = new MenuRoleViewModel(menu, _authorizationServiceProvider);
            MenuRoles.Add(menuRoles);
            _ = menuRoles.GetAvailableRolesAsync();
        }

        /// <summary>
        /// Applies the changed role ticks of every menu to the authorization service: a menu
        /// unknown to it is added as a resource first, then each ticked role is granted the menu
        /// and each unticked one loses it. Each change is marked applied when the service took
        /// it, so a retry after a failure applies only the rest. False when any menu failed, with
        /// the reasons in TotalAuthorizationMessage.
        /// </summary>
        public bool HandleMenuAuthorization()
        {
            bool result = true;
            foreach (MenuRoleViewModel menuRoles in MenuRoles)
            {
                try
                {
                    foreach (MenuRoleViewModel.RoleAssignment change in menuRoles.ChangedRoles)
                    {
                        if (!menuRoles.ResourceExists)
                        {
                            _authorizationServiceProvider.AddResource(menuRoles.Menu.ID, menuRoles.Menu.Caption);
                            menuRoles.ResourceExists = true;
                        }

                        if (change.IsAssigned)
                        {
                            _authorizationServiceProvider.AddRoleResource(menuRoles.Menu.ID, change.Role.RoleId);
                        }
                        else
                        {
                            _authorizationServiceProvider.DeleteRoleResource(menuRoles.Menu.ID, change.Role.RoleId);
                        }
                        change.WasAssigned = change.IsAssigned;
                    }
                }
                catch (Exception ex)
                {
                    TotalAuthorizationMessage += menuRoles.Menu.Caption + ": " + ex.Message + Environment.NewLine;
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Called once the menu and its roles are saved (HandleMenuAuthorization has marked every
        /// change applied): the messages are cleared.
        /// </summary>
        public void ClearMenuAuthorizationData()
        {
            foreach (MenuRoleViewModel menuRoles in MenuRoles)
            {
                menuRoles.AuthorizationMessage = string.Empty;
            }
            TotalAuthorizationMessage = string.Empty;
        }
    }
}
