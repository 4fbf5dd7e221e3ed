/*
 * Shows the role builder in a docking pane bound to a supplied view model; clicking the close
 * image sends a message asking for this pane to be closed.
 */
using GalaSoft.MvvmLight.Command;
using LannoRio.Pellalix.Designer.Modules.Roles;
using LannoRio.Pellalix.Engine.Messages.UserControlMessages;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace LannoRio.Pellalix.Designer.Modules.RoleBuilder
{
    /// <summary>
    /// Interaction logic for RoleBuilderView.xaml
    /// </summary>
    public partial class RoleBuilderView : RadPane
    {
      
        public RoleBuilderView(LannoRio.Pellalix.Designer.Modules.Roles.RoleBuilderViewModel vm)
        {
           
            InitializeComponent();

            this.DataContext = vm;
            // The embedded control copies the pane's DataContext, so this must run after it is set
            // or the control would get no view model.
            this.ctrlRoleBuilder.DataContext = this.DataContext;
        }




        private void imgClose_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ClosePane.Send(this);
        }
   

    }
}
