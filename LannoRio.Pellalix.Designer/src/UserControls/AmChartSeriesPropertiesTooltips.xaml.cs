/*
 * Code-behind for the series tooltip panel. It fills the tooltip type list and syncs the chosen
 * extended-summary columns into the series' Columns list as check boxes change. Switching the
 * tooltip type to or from ExtendedSummary fills or clears that column set. The last query result
 * is cached here and handed to whichever AmChartSeries is the current DataContext, both when the
 * result arrives and when the DataContext changes.
 */
using LannoRio.Pellalix.Designer.Modules.ReportBuilder;
using LannoRio.Pellalix.Engine.Result;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;

namespace LannoRio.Pellalix.Designer.UserControls
{
  public partial class AmChartSeriesPropertiesTooltips : UserControl
  {
    public static readonly DependencyProperty AmChartPresenterProperty = DependencyProperty.Register(nameof (AmChartPresenter), typeof (AmChartPresenter), typeof (AmChartSeriesPropertiesTooltips), new PropertyMetadata((PropertyChangedCallback) null));
    public static readonly DependencyProperty PresenterContainerBuilderViewModelProperty = DependencyProperty.Register(nameof (PresenterContainerBuilderViewModel), typeof (PresenterContainerBuilderViewModel), typeof (AmChartSeriesPropertiesTooltips), new PropertyMetadata((PropertyChangedCallback) null));

    public AmChartPresenter AmChartPresenter
    {
      get => (AmChartPresenter) this.GetValue(AmChartSeriesPropertiesTooltips.AmChartPresenterProperty);
      set => this.SetValue(AmChartSeriesPropertiesTooltips.AmChartPresenterProperty, value);
    }

    public PresenterContainerBuilderViewModel PresenterContainerBuilderViewModel
    {
      get => (PresenterContainerBuilderViewModel) this.GetValue(AmChartSeriesPropertiesTooltips.PresenterContainerBuilderViewModelProperty);
      set => this.SetValue(AmChartSeriesPropertiesTooltips.PresenterContainerBuilderViewModelProperty, value);
    }

    /// <summary>
    /// Holds the latest result so it can be reapplied to a series that becomes the DataContext
    /// later.
    /// </summary>
    private QueryResult QueryResult { get; set; }

    public AmChartSeriesPropertiesTooltips()
    {
      this.InitializeComponent();
      this.cboTooltipType.ItemsSource = global::Pellalix.Common.Utilities.Utilities.EnumToList<TooltipType>();
    }

    /// <summary>
    /// Adds the check box's column to the series only when the series exists and the column is not
    /// already listed, so Columns gets no duplicate names.
    /// </summary>
    private void CheckBox_Checked(object sender, RoutedEventArgs e)
    {
      AmChartSeries dataContext = this.DataContext as AmChartSeries;
      ExtendedSummaryColumn summaryColumn = (sender as FrameworkElement).DataContext as ExtendedSummaryColumn;
      string str = dataContext?.Columns.SingleOrDefault<string>(x => x == summaryColumn.Column);
      if (dataContext == null || !string.IsNullOrWhiteSpace(str))
        return;
      dataContext.Columns.Add(summaryColumn.Column);
    }

    /// <summary>
    /// Removes the column only when the series exists and the column is currently listed in
    /// Columns.
    /// </summary>
    private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
    {
      AmChartSeries dataContext = this.DataContext as AmChartSeries;
      ExtendedSummaryColumn summaryColumn = (sender as FrameworkElement).DataContext as ExtendedSummaryColumn;
      string str = dataContext?.Columns.SingleOrDefault<string>(x => x == summaryColumn.Column);
      if (dataContext == null || string.IsNullOrWhiteSpace(str))
        return;
      dataContext.Columns.Remove(summaryColumn.Column);
    }

    /// <summary>
    /// Both branches need exactly one removed and one added item, so the first selection, which
    /// removes nothing, neither fills nor clears columns.
    /// </summary>
    private void cboTooltipType_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // Switching to ExtendedSummary fills in the default summary columns taken from the
      // presenter.
      if (e.RemovedItems.Count == 1 && e.AddedItems.Count == 1 && (TooltipType) e.AddedItems[0] == TooltipType.ExtendedSummary)
      {
        AmChartSeries dataContext = this.DataContext as AmChartSeries;
        if (dataContext != null && this.AmChartPresenter != null)
          dataContext.SetDefaultExtendedSummaryColumns(this.AmChartPresenter);
      }
      // Switching away from ExtendedSummary clears the extended summary columns; the presenter
      // must still be set even though it is not passed on.
      if (e.AddedItems.Count != 1 || e.RemovedItems.Count != 1 || (TooltipType) e.RemovedItems[0] != TooltipType.ExtendedSummary)
        return;
      AmChartSeries dataContext1 = this.DataContext as AmChartSeries;
      if (dataContext1 == null || this.AmChartPresenter == null)
        return;
      dataContext1.ClearExtendedSummaryColumns();
    }

    /// <summary>
    /// Caches the result first, so it is kept even when no series is bound yet.
    /// </summary>
    private void QueryResultControl_QueryResultChangedCallback(object sender, QueryResult queryResult)
    {
      this.QueryResult = queryResult;
      if (!(this.DataContext is AmChartSeries dataContext))
        return;
      dataContext.QueryResult = queryResult;
    }

    /// <summary>
    /// A newly bound series receives the cached result, which may be null if no result has arrived
    /// yet.
    /// </summary>
    private void me_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      if (!(this.DataContext is AmChartSeries dataContext))
        return;
      dataContext.QueryResult = this.QueryResult;
    }
  }
}
