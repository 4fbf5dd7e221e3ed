/*
 * Opens a dialog that edits one reporting element. It builds a ReportingElementProperties control,
 * gives it the element as its data context, and places it in the border. OK and Cancel report true
 * or false back to the caller.
 */
using Pellalix;
using LannoRio.Pellalix.Engine.General;
using System.Windows;
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for ReportingElementPropertiesWindow.xaml
    /// </summary>
    public partial class ReportingElementPropertiesWindow : Window
    {
        public ReportingElementPropertiesWindow(ReportingElement obj)
        {
            InitializeComponent();
            ReportingElementProperties x = new ReportingElementProperties();
            x.DataContext = obj;
            brdMain.Child = x;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // WPF accepts a DialogResult only on a window opened with ShowDialog and throws
            // otherwise, so this window must be shown modally.
            DialogResult = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            this.Close();
        }
    }
}
