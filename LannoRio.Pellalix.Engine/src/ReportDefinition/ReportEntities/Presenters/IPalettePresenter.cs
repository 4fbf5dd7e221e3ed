/*
 * Contract for objects holding chart palette settings: a chart palette, a custom collection of
 * simple gradient brushes, and a system palette name.
 */
using Pellalix.Common.Collections;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;

namespace LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities.Presenters
{
    public interface IPalettePresenter
    {
        PellalixChartPalette ChartPalette { get; set; }
        ObservableCollectionEx<PellalixSimpleGradientBrush> CustomPalette { get; set; }
        string SystemPalette { get; set; }
    }
}
