/*
 * Code-behind for an axis units user control that only loads its XAML-defined layout when
 * constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for ChartAxisPropertiesUnits.xaml.cs
    /// </summary>
    public partial class ChartAxisPropertiesUnits : UserControl
    {
        public ChartAxisPropertiesUnits()
        {
            InitializeComponent();
        }

    }

}
