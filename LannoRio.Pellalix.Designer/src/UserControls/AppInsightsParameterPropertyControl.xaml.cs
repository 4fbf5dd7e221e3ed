/*
 * Code-behind for a user control that only loads its XAML-defined content through
 * InitializeComponent, with no state or event handlers of its own.
 */
using Pellalix;
using Pellalix.Common;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for AppInsightsParameterPropertyControl.xaml
    /// </summary>
    public partial class AppInsightsParameterPropertyControl : UserControl
    {
        public AppInsightsParameterPropertyControl()
        {
            InitializeComponent();
        }
    }
}
