/*
 * Code-behind for a chart extensions user control that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for ChartPropertiesExtensions.xaml.cs
    /// </summary>
    public partial class ChartPropertiesExtensions : UserControl
    {
        public ChartPropertiesExtensions()
        {
            InitializeComponent();
        }
    }

}
