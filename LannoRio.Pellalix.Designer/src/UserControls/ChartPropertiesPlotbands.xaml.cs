/*
 * Code-behind for a chart plot bands user control that only loads its XAML-defined layout when
 * constructed.
 */
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for ChartPropertiesPlotbands.xaml
    /// </summary>
    public partial class ChartPropertiesPlotbands : UserControl
    {
        public ChartPropertiesPlotbands()
        {
            InitializeComponent();
        }
    }
}
