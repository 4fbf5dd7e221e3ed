/*
 * Shows a ClickAction editor, built from the given report click action and presenter view model,
 * inside a dialog window whose OK button closes it with a true result.
 */
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using System.Windows;
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.UserControls
{
    public partial class ClickActionWindow : Window
    {
        public ClickActionWindow(
            ReportClickAction obj, 
            Modules.ReportBuilder.PresenterContainerBuilderViewModel presenterContainerBuilderViewModel)
        {
            InitializeComponent();
            var ca = new ClickAction(obj, presenterContainerBuilderViewModel);
            brdMain.Child = ca;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // A true DialogResult is the value ShowDialog hands back to the caller, marking the
            // edit as accepted.
            DialogResult = true;
            Close();
        }
    }
}
