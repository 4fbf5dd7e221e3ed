using LannoRio.Pellalix.Designer.Common;
using LannoRio.Pellalix.Designer.CommonControls;
using LannoRio.Pellalix.Designer.Modules.Folders;
using LannoRio.Pellalix.Designer.Modules.TemplateGroup.ViewModels;
using LannoRio.Pellalix.Engine.ElementDependencies;
using LannoRio.Pellalix.Engine.Messages.UserControlMessages;
using Pellalix.Common;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.DragDrop;

namespace LannoRio.Pellalix.Designer.Modules.TemplateGroupBuilder
{
    /// <summary>
    /// Interaction logic for TemplateGroupBuilderView.xaml: the template group's properties and the
    /// tree of the elements it holds. An element dropped from the solution browser becomes the
    /// group's root, with every element it uses and their content.
    /// </summary>
    public partial class TemplateGroupBuilderView : RadPane
    {
        public TemplateGroupBuilderView(TemplateGroupBuilderViewModel vm)
        {
            InitializeComponent();

            this.DataContext = vm;
            vm.PropertyChanged += ViewModel_PropertyChanged;
            ShowRoot(vm);

            DragDropManager.AddDropHandler(borderDrop, OnDropElement, true);

            if (vm.IsSystemElementAndReadOnly)
            {
                Shell.DisableAllControls(gridProperties, false);
                borderDrop.IsEnabled = false;
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Root")
            {
                ShowRoot(sender as TemplateGroupBuilderViewModel);
            }
        }

        /// <summary>
        /// The tree shows the root as its only item; a group without a root shows an empty tree.
        /// </summary>
        private void ShowRoot(TemplateGroupBuilderViewModel vm)
        {
            ctrlDependencies.DataContext = vm.Root == null ? null : vm.RootAsEnumerable;
            ctrlDependencies.ExpandAll();
        }

        private void OnDropElement(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            TemplateGroupBuilderViewModel vm = this.DataContext as TemplateGroupBuilderViewModel;
            IPellalixBaseElement element = (DragDropPayloadManager.GetDataFromObject(e.Data, "DraggedData") as DragRequest)?.Item as IPellalixBaseElement;
            if (vm == null || element == null || !Shell.AllowDropElements(element, vm.PellalixBaseElement))
                return;

            UIServices.SetBusyState();
            vm.Root = ElementDependencies.GetNodeIncludingAllUses(vm.FrameworkDbProvider, element.ID, FoldersViewModel.GetRealEntityType(element), true);
            e.Handled = true;
        }

        /// <summary>
        /// The pane itself is sent with the message as the one to close.
        /// </summary>
        private void imgClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ClosePane.Send(this);
        }
    }
}
