/*
 * Code-behind for the general series settings panel. It fills the line type and missing-values
 * combo boxes after the XAML is loaded. It also exposes a DefaultSeriesMode flag for bindings.
 */
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Pellalix.Common.Utilities;

#nullable disable
namespace LannoRio.Pellalix.Designer.UserControls
{
  public partial class AmChartSeriesPropertiesGeneral : UserControl
  {
    /// <summary>
    /// Defaults to false and has no change callback, so setting it only affects whatever XAML binds
    /// to it.
    /// </summary>
    public static readonly DependencyProperty DefaultSeriesModeProperty = DependencyProperty.Register(nameof (DefaultSeriesMode), typeof (bool), typeof (AmChartSeriesPropertiesGeneral), new PropertyMetadata(false));

    public bool DefaultSeriesMode
    {
      get => (bool) this.GetValue(AmChartSeriesPropertiesGeneral.DefaultSeriesModeProperty);
      set => this.SetValue(AmChartSeriesPropertiesGeneral.DefaultSeriesModeProperty, value);
    }

    public AmChartSeriesPropertiesGeneral()
    {
      this.InitializeComponent();
      this.cboLineType.ItemsSource = global::Pellalix.Common.Utilities.Utilities.EnumToList<ChartLineType>();
      // Only values up to and including ValueRefToAxis in enum order are offered; any values
      // declared after it stay out of the list.
      this.cboMissingValues.ItemsSource = global::Pellalix.Common.Utilities.Utilities.EnumToList<MissingValuesHandling>().Where<MissingValuesHandling>(x => x <= MissingValuesHandling.ValueRefToAxis).ToList<MissingValuesHandling>();
    }
  }
}
