/*
 * Dialog hosting columnDefinitionsWithQuery; OK and closing both call its Cleanup, and the result
 * is true only after OK.
 */
using System.Windows.Controls;

using System.Windows;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for ColumnDefinitionsWithQueryWindow.xaml
    /// </summary>
    public partial class ColumnDefinitionsWithQueryWindow : Window
    {
        public ColumnDefinitionsWithQueryWindow()
        {
            InitializeComponent();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.columnDefinitionsWithQuery.Cleanup();
            // Setting DialogResult closes the modal window and raises Window_Closing, which calls
            // Cleanup again.
            this.DialogResult = true;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.columnDefinitionsWithQuery.Cleanup();
            // Any close without OK leaves null, which is reported as false.
            if (this.DialogResult != true)
                this.DialogResult = false;
        }
    }
}
