using System.Windows;

namespace LannoRio.Pellalix.Designer.CommonControls
{
    /// <summary>
    /// Interaction logic for EnterTextWindow.xaml. Asks for one line of text; after OK, EnteredText
    /// holds it as typed.
    /// </summary>
    public partial class EnterTextWindow : Window
    {
        public EnterTextWindow(string title, string prompt)
        {
            InitializeComponent();
            this.Title = title;
            this.tbPrompt.Text = prompt;
        }

        public string EnteredText
        {
            get { return this.tbText.Text; }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
