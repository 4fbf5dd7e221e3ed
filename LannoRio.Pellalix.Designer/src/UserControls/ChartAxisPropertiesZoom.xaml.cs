/*
 * Code-behind for an axis zoom user control that only loads its XAML-defined layout when
 * constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for ChartAxisPropertiesZoom.xaml.cs
    /// </summary>
    public partial class ChartAxisPropertiesZoom : UserControl
    {
        public ChartAxisPropertiesZoom()
        {
            InitializeComponent();
        }
    }

}
