using LannoRio.Pellalix.Designer.CommonControls;
using LannoRio.Pellalix.Engine.Messages.UserControlMessages;
using LannoRio.Pellalix.Engine.ReportDefinition.Containers;
using Pellalix.Common;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.DragDrop;

namespace LannoRio.Pellalix.Designer.Modules.MenuBuilder
{
    /// <summary>
    /// Interaction logic for MenuBuilderView.xaml
    /// </summary>
    public partial class MenuBuilderView : RadPane
    {
        /// <summary>
        /// The menu group's properties are edited on the menu group itself; the roles of its menus
        /// come from the view model.
        /// </summary>
        public MenuBuilderView(MenuBuilderViewModel vm)
        {
            InitializeComponent();

            this.DataContext = vm;
            this.ctrlMenuGroupProperties.DataContext = vm.MenuDefinition;
            DragDropManager.AddDropHandler(svMenus, OnDropElement, true);
        }

        /// <summary>
        /// A report container dropped from the solution browser gets a menu in the group, where
        /// Shell.AllowDropElements allows the drop.
        /// </summary>
        private void OnDropElement(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            MenuBuilderViewModel vm = DataContext as MenuBuilderViewModel;
            IPellalixBaseElement element = (DragDropPayloadManager.GetDataFromObject(e.Data, "DraggedData") as DragRequest)?.Item as IPellalixBaseElement;
            if (vm == null || !(element is ReportContainer) || !Shell.AllowDropElements(element, vm.MenuDefinition))
                return;

            vm.AddMenu(element);
            e.Handled = true;
        }

        /// <summary>
        /// A role ticked or unticked is a change of the menu group, so Save All saves it and the
        /// roles with it.
        /// </summary>
        private void cbRole_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as MenuBuilderViewModel).MenuDefinition.IsDirty = true;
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
