/*
 * Code-behind for the general chart axis properties panel; it only builds the control from its
 * XAML and adds no logic.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;


namespace LannoRio.Pellalix.Designer.UserControls
    {
    /// <summary>
    /// Interaction logic for ChartAxisPropertiesGeneral.xaml
    /// </summary>
    public partial class ChartAxisPropertiesGeneral : UserControl
        {
        public ChartAxisPropertiesGeneral()
            {
            InitializeComponent();
            }
        }
    }
