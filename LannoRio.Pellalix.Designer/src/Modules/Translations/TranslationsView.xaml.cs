using LannoRio.Pellalix.Designer.CommonControls;
using LannoRio.Pellalix.Designer.Modules.Translations.ViewModels;
using LannoRio.Pellalix.Engine.Messages.UserControlMessages;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace LannoRio.Pellalix.Designer.Modules.Translations
{
    /// <summary>
    /// Interaction logic for TranslationsView.xaml: the translations on the left, the texts of the
    /// selected one in each language on the right. Saving goes through the shell's Save.
    /// </summary>
    public partial class TranslationsView : RadPane
    {
        public TranslationsView(TranslationsViewModel vm)
        {
            InitializeComponent();

            this.DataContext = vm;
        }

        private void imgAdd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TranslationsViewModel vm = this.DataContext as TranslationsViewModel;
            if (vm == null)
                return;

            EnterTextWindow enterIdWin = new EnterTextWindow("Enter translation ID", "Enter the ID of the new translation.");
            if (enterIdWin.ShowDialog() != true || string.IsNullOrWhiteSpace(enterIdWin.EnteredText))
                return;

            if (!vm.AddTranslation(enterIdWin.EnteredText.Trim()))
            {
                new UserInfoDialog("A translation with this ID exists already.", "Add translation", UserDialogTypes.UserExclamation);
            }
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
