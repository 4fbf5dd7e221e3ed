/*
 * Code-behind for a grid-lines axis user control that only loads its XAML-defined content when
 * constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for ChartAxisPropertiesGridLines.xaml.cs
    /// </summary>
    public partial class ChartAxisPropertiesGridLines : UserControl
    {
        public ChartAxisPropertiesGridLines()
        {
            InitializeComponent();
        }
    }

}
