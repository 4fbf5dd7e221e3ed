using System.Windows;

namespace LannoRio.Pellalix.Designer.CommonControls
{
    /// <summary>
    /// Interaction logic for CheckBoxWindow.xaml. Asks to switch something on or off; Value stays
    /// null until the user ticks or clears the box.
    /// </summary>
    public partial class CheckBoxWindow : Window
    {
        public CheckBoxWindow(string title, string text)
        {
            InitializeComponent();
            this.Title = title;
            this.tbText.Text = text;
        }

        public bool? Value
        {
            get { return this.cbValue.IsChecked; }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
