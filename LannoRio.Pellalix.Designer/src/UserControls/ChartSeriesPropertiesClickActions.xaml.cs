/*
 * Code-behind for a series click-actions user control that only loads its XAML-defined layout when
 * constructed.
 */
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for ChartSeriesPropertiesClickActions.xaml
    /// </summary>
    public partial class ChartSeriesPropertiesClickActions : UserControl
    {
        public ChartSeriesPropertiesClickActions()
        {
            InitializeComponent();
        }
    }

}
