using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using LannoRio.Pellalix.Designer.Common;
using LannoRio.Pellalix.Designer.Modules.ReportBuilder;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for PresenterBadgePropertiesWindow.xaml
    /// </summary>
    public partial class PresenterBadgePropertiesWindow : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PresenterBadgePropertiesWindow"/> class.
        /// </summary>
        /// <param name="obj">
        /// The badge being shown in the user control.
        /// </param>
        public PresenterBadgePropertiesWindow(PresenterBadge obj)
        {
            this.InitializeComponent();

            // The badge is set as the DataContext of both the inner control and the window, so
            // bindings at either level resolve against the same badge.
            var badgeProperties = new PresenterBadgeProperties();
            badgeProperties.DataContext = obj;

            this.brdMain.Child = badgeProperties;
            this.DataContext = obj;
        }

        /// <summary>
        /// Close the dialog.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
