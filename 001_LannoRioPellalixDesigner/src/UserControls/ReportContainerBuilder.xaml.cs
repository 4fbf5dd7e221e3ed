using LannoRio.Pellalix.Designer.CommonControls;
using LannoRio.Pellalix.Designer.Modules.ReportContainerBuilder;
using System.Windows;
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for ReportContainerBuilder.xaml
    /// </summary>
    public partial class ReportContainerBuilder : UserControl
    {
        public ReportContainerBuilder()
        {
            InitializeComponent();
            DataContextChanged += ReportContainerBuilder_DataContextChanged;
        }

        /// <summary>
        /// Locks the editor for read-only system elements; a context that is not a report
        /// container view model is ignored.
        /// </summary>
        private void ReportContainerBuilder_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ReportContainerBuilderViewModel vm = e.NewValue as ReportContainerBuilderViewModel;
            if (vm == null)
                return;

            if (vm.IsSystemElementAndReadOnly)
            {
                Shell.DisableAllControls(this, isEnabled: false);
                new UserInfoDialog("You do not have access to edit SystemElements!", "SystemElement", UserDialogTypes.UserInformation, UserInfoDialogButton.OK);
            }
        }

        /// <summary>
        /// Dependencies load only when the Usage tab itself is selected; SelectionChanged events
        /// bubbled from inner selectors are ignored.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ReportContainerBuilderViewModel vm = DataContext as ReportContainerBuilderViewModel;
            if (e.OriginalSource == tabControl && tabItemUsage.IsSelected && vm != null)
            {
                Common.UIServices.SetBusyState();
                elementDependenciesControl.ElementId = vm.ID;
            }
        }
    }
}
