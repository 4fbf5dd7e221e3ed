using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.ReportDefinition.Menu;
using Pellalix.Designer.Providers.AuthorizationService;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;

namespace LannoRio.Pellalix.Designer.Modules.Menus
{
    /// <summary>
    /// The roles of the authorization service that may open one menu. The menu is a resource of the
    /// service under the menu's ID; each role is shown with whether it grants the menu, and the
    /// ticks changed since the roles were read are applied by the menu builder on save.
    /// </summary>
    public class MenuRoleViewModel : BaseViewModel
    {
        /// <summary>
        /// One role and whether it grants the menu: IsAssigned as ticked now, WasAssigned as the
        /// service has it.
        /// </summary>
        public class RoleAssignment
        {
            public Role Role { get; set; }
            public bool IsAssigned { get; set; }
            public bool WasAssigned { get; set; }
        }

        private AuthorizationServiceProvider _authorizationServiceProvider;
        private ObservableCollection<RoleAssignment> _roles = new ObservableCollection<RoleAssignment>();
        private bool _isRetrievingRoles;
        private string _authorizationMessage = string.Empty;

        public MenuRoleViewModel(Menu menu, AuthorizationServiceProvider authorizationServiceProvider)
        {
            Menu = menu;
            _authorizationServiceProvider = authorizationServiceProvider;
            RefreshMenuRolesCommand = new RefreshMenuRolesCommand(this);
        }

        public Menu Menu { get; private set; }

        public RefreshMenuRolesCommand RefreshMenuRolesCommand { get; private set; }

        /// <summary>
        /// False until the service was found to know the menu as a resource.
        /// </summary>
        public bool ResourceExists { get; set; }

        public ObservableCollection<RoleAssignment> Roles
        {
            get { return _roles; }
            private set
            {
                if (_roles != value)
                {
                    _roles = value;
                    RaisePropertyChanged("Roles");
                }
            }
        }

        /// <summary>
        /// True while GetAvailableRolesAsync reads; the refresh command is disabled meanwhile.
        /// </summary>
        public bool IsRetrievingRoles
        {
            get { return _isRetrievingRoles; }
            set
            {
                if (_isRetrievingRoles != value)
                {
                    _isRetrievingRoles = value;
                    RaisePropertyChanged("IsRetrievingRoles");
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        /// <summary>
        /// What the service said when the roles could not be read.
        /// </summary>
        public string AuthorizationMessage
        {
            get { return _authorizationMessage; }
            set
            {
                if (_authorizationMessage != value)
                {
                    _authorizationMessage = value;
                    RaisePropertyChanged("AuthorizationMessage");
                }
            }
        }

        /// <summary>
        /// The role assignments ticked or unticked since they were read or last applied.
        /// </summary>
        public List<RoleAssignment> ChangedRoles
        {
            get { return Roles.Where(x => x.IsAssigned != x.WasAssigned).ToList(); }
        }

        /// <summary>
        /// Reads all roles and those granting the menu in the background; a menu that is no
        /// resource of the service yet (not found) is granted by none.
        /// </summary>
        public async Task GetAvailableRolesAsync()
        {
            IsRetrievingRoles = true;
            AuthorizationMessage = string.Empty;
            string resourceId = Menu.ID;
            try
            {
                IEnumerable<Role> roles = await Task.Run(() => _authorizationServiceProvider.GetRoles());
                List<string> menuRoleIds = await Task.Run(() => GetMenuRoleIds(resourceId));

                Roles = new ObservableCollection<RoleAssignment>((roles ?? Enumerable.Empty<Role>()).Select(x => new RoleAssignment()
                {
                    Role = x,
                    IsAssigned = menuRoleIds.Contains(x.RoleId),
                    WasAssigned = menuRoleIds.Contains(x.RoleId)
                }));
            }
            catch (Exception ex)
            {
                AuthorizationMessage = ex.Message;
            }
            finally
            {
                IsRetrievingRoles = false;
            }
        }

        private List<string> GetMenuRoleIds(string resourceId)
        {
            try
            {
                IEnumerable<Role> roles = _authorizationServiceProvider.GetRoles(resourceId);
                ResourceExists = true;
                return (roles ?? Enumerable.Empty<Role>()).Select(x => x.RoleId).ToList();
            }
            catch (HttpRequestException ex) when (ex.StatusCode == HttpStatusCode.NotFound)
            {
                ResourceExists = false;
                return new List<string>();
            }
        }
    }
}
