/*
 * Code-behind for a chart behaviour settings user control that only loads its XAML-defined layout
 * when constructed.
 */
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for ChartPropertiesBehaviour.xaml
    /// </summary>
    public partial class ChartPropertiesBehaviour : UserControl
    {
        public ChartPropertiesBehaviour()
        {
            InitializeComponent();
        }

    }
}
