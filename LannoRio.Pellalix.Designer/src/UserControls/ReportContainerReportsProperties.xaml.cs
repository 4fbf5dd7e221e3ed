/*
 * Code-behind for a user control that adds nothing beyond loading its XAML layout in the
 * constructor; it keeps no state or handlers here.
 */
using LannoRio.Pellalix.Designer.CommonControls;
using System.Windows;
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for ReportContainerReportsProperties.xaml
    /// </summary>
    public partial class ReportContainerReportsProperties : UserControl
    {
       
        public ReportContainerReportsProperties()
        {
            InitializeComponent();


        }
    }
}
