using LannoRio.Pellalix.Engine.General;
using System.Collections.ObjectModel;
using System.Windows;

namespace LannoRio.Pellalix.Designer.CommonControls
{
    /// <summary>
    /// Interaction logic for TranslationWindow.xaml. Edits the texts of the given translations in
    /// place, one language per row; the caller saves them after OK.
    /// </summary>
    public partial class TranslationWindow : Window
    {
        public TranslationWindow(ref ObservableCollection<Translation> translations)
        {
            InitializeComponent();
            this.lbTranslations.ItemsSource = translations;
            this.lbTranslations.SelectedIndex = 0;
        }

        /// <summary>
        /// Shows only the texts of the first translation, without the list of translations.
        /// </summary>
        public void ShowSimpleMode()
        {
            this.lbTranslations.SelectedIndex = 0;
            this.lbTranslations.Visibility = Visibility.Collapsed;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Ends an edit still open in the grid, so the last typed text is kept.
            this.dgTexts.CommitEdit();
            this.DialogResult = true;
        }
    }
}
