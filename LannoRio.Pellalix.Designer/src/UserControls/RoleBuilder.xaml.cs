using LannoRio.Pellalix.Designer.Modules.Roles;
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for RoleBuilder.xaml
    /// </summary>
    public partial class RoleBuilder : UserControl
    {
        public RoleBuilder()
        {
            InitializeComponent();
        }

        /// <summary>
        /// An edited custom data entry marks the role dirty; added and removed entries do so
        /// through the view model.
        /// </summary>
        private void dgCustomData_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            RoleBuilderViewModel vm = DataContext as RoleBuilderViewModel;
            if (vm != null && e.EditAction == DataGridEditAction.Commit)
            {
                vm.Role.IsDirty = true;
            }
        }
    }
}
