/*
 * Code-behind for a WPF control bound to a ContextFilterBuilderViewModel. When the data context
 * becomes a view model flagged as a read-only system element, it disables the control's children
 * and creates a UserInfoDialog with an access message. Clicking the search element sends a search
 * message carrying the filter definition's ID.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LannoRio.Pellalix.Designer.CommonControls;
using LannoRio.Pellalix.Designer.Modules.ContextFilterBuilder;
using LannoRio.Pellalix.Engine.Messages;
using UserControlMessages = LannoRio.Pellalix.Engine.Messages.UserControlMessages;
using LannoRio.Pellalix.Engine.General;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for ContextFilterBuilder.xaml
    /// </summary>
    public partial class ContextFilterBuilder : UserControl
    {
        public ContextFilterBuilder()
        {
            this.InitializeComponent();
            // The handler is subscribed here so the read-only check runs every time the data
            // context is replaced, not only at load.
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(ContextFilterBuilder_DataContextChanged);
        }

        void ContextFilterBuilder_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A null context or any other type returns early and leaves the controls as they are.
            ContextFilterBuilderViewModel vm = e.NewValue as ContextFilterBuilderViewModel;
            if (vm == null)
                return;

            if (vm.IsSystemElementAndReadOnly)
            {
                Shell.DisableAllControls(this, isEnabled: false);
                UserInfoDialog userInfo = new UserInfoDialog("You do not have access to edit SystemElements!", "SystemElement", UserDialogTypes.UserInformation, UserInfoDialogButton.OK);
            }
        }

        private void TbSearch_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var vm = this.DataContext as ContextFilterBuilderViewModel;
            // Without a definition there is no ID to search for, so the click does nothing.
            if (vm != null && vm.ContextFilterDefinition != null)
            {
                //Send a message to search for this object.
                UserControlMessages.SearchInElement.Send(vm.ContextFilterDefinition.ID);
            }
        }
    }
}
