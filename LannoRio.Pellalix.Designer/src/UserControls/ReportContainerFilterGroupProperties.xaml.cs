/*
 * Code-behind for a user control whose constructor only builds its XAML-defined layout; no
 * handlers, state or logic are added here.
 */
using LannoRio.Pellalix.Designer.CommonControls;
using System.Windows;
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for ReportContainerFilterGroupProperties.xaml
    /// </summary>
    public partial class ReportContainerFilterGroupProperties : UserControl
    {
       
        public ReportContainerFilterGroupProperties()
        {
            InitializeComponent();


        }
    }
}
