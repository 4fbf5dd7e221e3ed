using LannoRio.Pellalix.Designer.CommonControls;
using LannoRio.Pellalix.Designer.Modules.ReportContainerBuilder;
using LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using Pellalix.Common;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.DragDrop;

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
            DragDropManager.AddDropHandler(tabControl, OnDropElement, true);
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
        /// A report dropped from the solution browser is linked to the container and a filter is
        /// associated with it, where Shell.AllowDropElements allows the drop.
        /// </summary>
        private void OnDropElement(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            ReportContainerBuilderViewModel vm = DataContext as ReportContainerBuilderViewModel;
            IPellalixBaseElement element = (DragDropPayloadManager.GetDataFromObject(e.Data, "DraggedData") as DragRequest)?.Item as IPellalixBaseElement;
            if (vm == null || !(element is Report || element is Filter) || !Shell.AllowDropElements(element, vm.ReportContainerDefinition))
                return;

            vm.AddElement(element);
            e.Handled = true;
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
