using LannoRio.Pellalix.Engine.Messages.UserControlMessages;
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
        /// The pane itself is sent with the message as the one to close.
        /// </summary>
        private void imgClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ClosePane.Send(this);
        }
    }
}
