using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.Providers.Database;
using Pellalix.Designer.Providers.AuthorizationService;
using Pellalix.Designer.Providers.AuthorizationService.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace LannoRio.Pellalix.Designer.Modules.Roles
{
    /// <summary>
    /// Editor view model of one role of the authorization service: the resources the role grants
    /// and its custom data (name/value pairs), which is what is saved. Every call goes through the
    /// AuthorizationServiceProvider; a failure is kept in AuthorizationMessage.
    /// </summary>
    public class RoleBuilderViewModel : BaseViewModel
    {
        private AuthorizationServiceProvider _authorizationServiceProvider;
        private Role _role;
        private string _authorizationMessage = string.Empty;
        private bool _isRetrievingRoleData;
        private ObservableCollection<Resource> _resources = new ObservableCollection<Resource>();
        private ObservableCollection<NameValuePair> _customData;
        private HashSet<string> _savedCustomDataNames = new HashSet<string>();

        public RoleBuilderViewModel(FrameworkDbProvider provider, AuthorizationServiceProvider authorizationServiceProvider, Role role)
        {
            FrameworkDbProvider = provider;
            _authorizationServiceProvider = authorizationServiceProvider;
            _role = role;
            CustomData = new ObservableCollection<NameValuePair>();
            RefreshRoleDataCommand = new RefreshRoleDataCommand(this);
            AuthorizationAdminCommand = new AuthorizationAdminCommand(this);
        }

        public Role Role
        {
            get { return _role; }
        }

        public override string ID
        {
            get { return Role.RoleId; }
        }

        public RefreshRoleDataCommand RefreshRoleDataCommand { get; private set; }

        public AuthorizationAdminCommand AuthorizationAdminCommand { get; private set; }

        /// <summary>
        /// What the last failed call of the authorization service said.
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
        /// True while GetRoleDataAsync reads; the refresh command is disabled meanwhile.
        /// </summary>
        public bool IsRetrievingRoleData
        {
            get { return _isRetrievingRoleData; }
            set
            {
                if (_isRetrievingRoleData != value)
                {
                    _isRetrievingRoleData = value;
                    RaisePropertyChanged("IsRetrievingRoleData");
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        /// <summary>
        /// The resources (e.g. menus) the role grants access to.
        /// </summary>
        public ObservableCollection<Resource> Resources
        {
            get { return _resources; }
            private set
            {
                if (_resources != value)
                {
                    _resources = value;
                    RaisePropertyChanged("Resources");
                }
            }
        }

        /// <summary>
        /// The role's custom data. Adding or removing an entry marks the role dirty; entries
        /// removed since the last read or save are deleted from the service on the next save.
        /// </summary>
        public ObservableCollection<NameValuePair> CustomData
        {
            get { return _customData; }
            private set
            {
                if (_customData != value)
                {
                    _customData = value;
                    _customData.CollectionChanged += CustomData_CollectionChanged;
                    RaisePropertyChanged("CustomData");
                }
            }
        }

        private void CustomData_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Role.IsDirty = true;
        }

        /// <summary>
        /// Reads the role's resources and custom data from the authorization service in the
        /// background; the role is clean afterwards.
        /// </summary>
        public async Task GetRoleDataAsync()
        {
            IsRetrievingRoleData = true;
            AuthorizationMessage = string.Empty;
            string roleId = Role.RoleId;
            try
            {
                IEnumerable<Resource> resources = await Task.Run(() => _authorizationServiceProvider.GetResources(roleId));
                IEnumerable<NameValuePair> customData = await Task.Run(() => _authorizationServiceProvider.GetCustomData(roleId));

                Resources = new ObservableCollection<Resource>(resources ?? Enumerable.Empty<Resource>());
                foreach (NameValuePair pair in customData ?? Enumerable.Empty<NameValuePair>())
                {
                    pair.OriginalValue = pair.Value;
                    pair.RoleId = roleId;
                }
                CustomData = new ObservableCollection<NameValuePair>(customData ?? Enumerable.Empty<NameValuePair>());
                _savedCustomDataNames = new HashSet<string>(CustomData.Select(x => x.Name));
                Role.IsDirty = false;
            }
            catch (Exception ex)
            {
                AuthorizationMessage = ex.Message;
            }
            finally
            {
                IsRetrievingRoleData = false;
            }
        }

        /// <summary>
        /// Opens the authorization service, where roles are administered, in the browser.
        /// </summary>
        public void OpenAuthorizationAdmin()
        {
            string url = (System.Windows.Application.Current as App).MainShell.PellalixClient?.AuthorizationServiceUrl;
            if (string.IsNullOrEmpty(url))
            {
                AuthorizationMessage = "No authorization service is known: the designer is connected to no Pellalix server.";
                return;
            }
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }

        /// <summary>
        /// Deletes the removed custom data entries and saves the others; false when the service
        /// refused, with its message in AuthorizationMessage.
        /// </summary>
        public bool SaveRoleAuthorizationData()
        {
            try
            {
                foreach (string name in _savedCustomDataNames.Except(CustomData.Select(x => x.Name)).ToList())
                {
                    _authorizationServiceProvider.DeleteCustomData(name, Role.RoleId);
                    _savedCustomDataNames.Remove(name);
                }

                List<NameValuePair> customData = CustomData.Where(x => !string.IsNullOrEmpty(x.Name)).ToList();
                foreach (NameValuePair pair in customData)
                {
                    pair.RoleId = Role.RoleId;
                }
                _authorizationServiceProvider.SaveCustomData(customData, Role.RoleId);

                foreach (NameValuePair pair in customData)
                {
                    pair.OriginalValue = pair.Value;
                    _savedCustomDataNames.Add(pair.Name);
                }
                return true;
            }
            catch (Exception ex)
            {
                AuthorizationMessage = ex.Message;
                return false;
            }
        }
    }
}
