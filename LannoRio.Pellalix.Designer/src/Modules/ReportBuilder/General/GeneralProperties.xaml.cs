using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.Modules.ReportBuilder.General
{
    /// <summary>
    /// The general properties of the element that is its DataContext (a report, tile template,
    /// query or presenter): its ID, name, caption and description. A property the element lacks
    /// stays empty.
    /// </summary>
    public partial class GeneralProperties : UserControl
    {
        public GeneralProperties()
        {
            InitializeComponent();
        }
    }
}
