using LannoRio.Pellalix.Engine.Messages.UserControlMessages;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;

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
