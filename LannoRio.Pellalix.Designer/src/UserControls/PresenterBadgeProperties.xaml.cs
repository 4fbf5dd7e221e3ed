using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using Pellalix.Common.Utilities;
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// The badge that is its DataContext: its type, size, place, margin and tooltip.
    /// </summary>
    public partial class PresenterBadgeProperties : UserControl
    {
        public PresenterBadgeProperties()
        {
            InitializeComponent();
            cboBadgeType.ItemsSource = Utilities.EnumToList<BadgeType>();
            cboBadgeSize.ItemsSource = Utilities.EnumToList<BadgeSize>();
            cboHorizontalAlignment.ItemsSource = Utilities.EnumToList<BadgeHorizontalAlignment>();
            cboVerticalAlignment.ItemsSource = Utilities.EnumToList<BadgeVerticalAlignment>();
        }
    }
}
