/*
 * Statistics panel whose code-behind only loads its XAML; all of its behaviour is defined in the
 * markup.
 */
using System.Windows;
using System.Windows.Controls;
using LannoRio.Pellalix.Designer.Modules.FilterBuilder;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for FilterPropertiesStats.xaml
    /// </summary>
    public partial class FilterPropertiesStats : System.Windows.Controls.UserControl
    {
        public FilterPropertiesStats()
        {
            InitializeComponent();
        }
    }
}
