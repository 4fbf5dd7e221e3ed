/*
 * Fills the five bullet and label combo boxes with the enum values returned by EnumToList.
 * InitializeComponent must run first, because it creates the named boxes these lines assign to.
 */
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using System.Linq;
using System.Windows.Controls;
using Pellalix.Common.Utilities;

#nullable disable
namespace LannoRio.Pellalix.Designer.UserControls
{
  public partial class AmChartSeriesPropertiesBullets : UserControl
  {
    public AmChartSeriesPropertiesBullets()
    {
      this.InitializeComponent();
      this.cboShape.ItemsSource = global::Pellalix.Common.Utilities.Utilities.EnumToList<PointBulletShapeType>();
      // Size choices are sorted in descending enum order, so the highest enum value is listed
      // first.
      this.cboSize.ItemsSource = global::Pellalix.Common.Utilities.Utilities.EnumToList<PointBulletSizeType>().OrderByDescending<PointBulletSizeType, PointBulletSizeType>(x => x);
      this.cboType.ItemsSource = global::Pellalix.Common.Utilities.Utilities.EnumToList<LabelBulletType>();
      this.cboPosition.ItemsSource = global::Pellalix.Common.Utilities.Utilities.EnumToList<LabelBulletPositionType>();
      this.cboPieLabelStyles.ItemsSource = global::Pellalix.Common.Utilities.Utilities.EnumToList<PieLabelStyleType>();
    }
  }
}
