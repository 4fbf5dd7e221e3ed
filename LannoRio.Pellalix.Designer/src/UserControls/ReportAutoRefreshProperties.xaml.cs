/*
 * Backs the auto-refresh settings panel for a Report: the constructor fills the interval list, and
 * three radio buttons each set the report's AutoRefreshIntervalStartType when checked, to when the
 * report loads, the next whole hour or a provided time. It also exposes a HideInterpolate
 * dependency property.
 */
using System.Windows;
using System.Windows.Controls;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using Pellalix.Common.Utilities;

namespace LannoRio.Pellalix.Designer.UserControls;

/// <summary>
/// Interaction logic for ReportAutoRefreshProperties.xaml
/// </summary>
public partial class ReportAutoRefreshProperties : UserControl
{
    /// <summary>
    /// Defaults to false through the registered metadata.
    /// </summary>
    public bool HideInterpolate
    {
        get { return (bool)GetValue(HideInterpolateProperty); }
        set { SetValue(HideInterpolateProperty, value); }
    }
    public static readonly DependencyProperty HideInterpolateProperty =
        DependencyProperty.Register("HideInterpolate", typeof(bool), typeof(ReportAutoRefreshProperties), new PropertyMetadata(false));

    public ReportAutoRefreshProperties()
	{
		InitializeComponent();
		cbInterval.ItemsSource = Utilities.EnumToList<AutoRefreshIntervalType>();
	}

    private void rbOnLoaded_Checked(object sender, RoutedEventArgs e)
    {
        // The as-cast gives null when the panel is not bound to a Report, and the handler then
        // leaves everything unchanged; the other two Checked handlers follow the same pattern.
        var report = this.DataContext as Report;

        if (report is null)
        {
            return;
        }

        report.AutoRefreshIntervalStartType = AutoRefreshIntervalStartType.WhenReportLoads;
    }

    private void rbOnLoaded_Unchecked(object sender, RoutedEventArgs e)
    {

    }

    private void rbOnNextInterval_Checked(object sender, RoutedEventArgs e)
    {
        var report = this.DataContext as Report;

        if (report is null)
        {
            return;
        }

        report.AutoRefreshIntervalStartType = AutoRefreshIntervalStartType.OnNextWholeHour;
    }

    private void rbOnNextInterval_Unchecked(object sender, RoutedEventArgs e)
    {

    }

    private void rbAt_Checked(object sender, RoutedEventArgs e)
    {
        var report = this.DataContext as Report;

        if (report is null)
        {
            return;
        }

        report.AutoRefreshIntervalStartType = AutoRefreshIntervalStartType.AtProvidedTime;
    }

    private void rbAt_Unchecked(object sender, RoutedEventArgs e)
    {

    }
}
