using System.Windows;
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for ReportContainerBackgroundImageProperties.xaml
    /// </summary>
    public partial class ReportContainerBackgroundImageProperties : UserControl
    {
        /// <summary>
        /// The constructor only loads the XAML layout; this control holds no logic.
        /// </summary>
        public ReportContainerBackgroundImageProperties()
        {
            InitializeComponent();

        }
    }
}
