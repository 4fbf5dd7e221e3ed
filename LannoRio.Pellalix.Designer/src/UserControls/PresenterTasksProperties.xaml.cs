/*
 * User control whose constructor loads its markup and then fills the layout-mode combo box with
 * the values of TasksPresenterLayoutType.
 */
using Pellalix.Common.Utilities;
using LannoRio.Pellalix.Engine.ReportDefinition.Common;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for PresenterTasksProperties.xaml
    /// </summary>
    public partial class PresenterTasksProperties : UserControl
    {
        public PresenterTasksProperties()
        {
            this.InitializeComponent();

            // Must follow InitializeComponent, which creates cbLayoutMode; before that call the
            // field is still null.
            this.cbLayoutMode.ItemsSource = Utilities.EnumToList<TasksPresenterLayoutType>();
        }
    }
}
