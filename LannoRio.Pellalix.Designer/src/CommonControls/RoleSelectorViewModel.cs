using LannoRio.Pellalix.Engine.Providers.Database;
using System;

namespace LannoRio.Pellalix.Designer.CommonControls
{
    /// <summary>
    /// View model of the RoleSelector; it may start without a provider, which the control hands it
    /// once loaded. RolesCleared tells the control that the role selection was cleared.
    /// </summary>
    public class RoleSelectorViewModel : BaseViewModel
    {
        public RoleSelectorViewModel(FrameworkDbProvider frameworkDbProvider)
        {
            FrameworkDbProvider = frameworkDbProvider;
        }

        public event EventHandler RolesCleared;
    }
}
