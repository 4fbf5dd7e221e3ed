/*
 * Code-behind for the series data panel, which edits the criterion that links a chart series to a
 * result section. Dependency properties hold the chart presenter, the builder view model and the
 * list of offered match types, all for XAML bindings. DefaultSeriesMode drives
 * NotDefaultSeriesMode through a change callback, so bindings can use either flag without a
 * converter. When a criterion text box loses focus, the typed text is pushed to its source and
 * checked. A blank criterion, or one already used by another series, is reverted and pushed back
 * again.
 */
using Pellalix.Common.Utilities;
using LannoRio.Pellalix.Designer.CommonControls;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using LannoRio.Pellalix.Engine.ReportDefinition.ResultSections;
using LannoRio.Pellalix.UserControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

#nullable disable
namespace LannoRio.Pellalix.Designer.UserControls
{
  public partial class AmChartSeriesPropertiesData : UserControl
  {
    /// <summary>
    /// Set once in the constructor and never changed afterwards, so it needs no change callback.
    /// </summary>
    public static readonly DependencyProperty MatchTypesProperty = DependencyProperty.Register(nameof (MatchTypes), typeof (List<SectionIdentificationMode>), typeof (AmChartSeriesPropertiesData), new PropertyMetadata((PropertyChangedCallback) null));
    public static readonly DependencyProperty PresenterContainerBuilderViewModelProperty = DependencyProperty.Register(nameof (PresenterContainerBuilderViewModel), typeof (LannoRio.Pellalix.Designer.Modules.ReportBuilder.PresenterContainerBuilderViewModel), typeof (AmChartSeriesPropertiesData), new PropertyMetadata((PropertyChangedCallback) null));
    public static readonly DependencyProperty AmChartPresenterProperty = DependencyProperty.Register(nameof (AmChartPresenter), typeof (AmChartPresenter), typeof (AmChartSeriesPropertiesData), new PropertyMetadata((PropertyChangedCallback) null));

    public List<SectionIdentificationMode> MatchTypes
    {
      get => (List<SectionIdentificationMode>) this.GetValue(AmChartSeriesPropertiesData.MatchTypesProperty);
      set => this.SetValue(AmChartSeriesPropertiesData.MatchTypesProperty, value);
    }

    public LannoRio.Pellalix.Designer.Modules.ReportBuilder.PresenterContainerBuilderViewModel PresenterContainerBuilderViewModel
    {
      get => (LannoRio.Pellalix.Designer.Modules.ReportBuilder.PresenterContainerBuilderViewModel) this.GetValue(AmChartSeriesPropertiesData.PresenterContainerBuilderViewModelProperty);
      set => this.SetValue(AmChartSeriesPropertiesData.PresenterContainerBuilderViewModelProperty, value);
    }

    public AmChartPresenter AmChartPresenter
    {
      get => (AmChartPresenter) this.GetValue(AmChartSeriesPropertiesData.AmChartPresenterProperty);
      set => this.SetValue(AmChartSeriesPropertiesData.AmChartPresenterProperty, value);
    }

    public bool DefaultSeriesMode
    {
      get => (bool) this.GetValue(AmChartSeriesPropertiesData.DefaultSeriesModeProperty);
      set => this.SetValue(AmChartSeriesPropertiesData.DefaultSeriesModeProperty, value);
    }

    /// <summary>
    /// Runs only when DefaultSeriesMode actually changes, and keeps NotDefaultSeriesMode as its
    /// exact inverse.
    /// </summary>
    private static void propertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      if (!(d is AmChartSeriesPropertiesData propertiesDataUserControl))
        return;
      propertiesDataUserControl.NotDefaultSeriesMode = !propertiesDataUserControl.DefaultSeriesMode;
    }

    /// <summary>
    /// This registration sits below the callback it references, which is legal because static
    /// members are resolved by name, not by order.
    /// </summary>
    public static readonly DependencyProperty DefaultSeriesModeProperty = DependencyProperty.Register(nameof (DefaultSeriesMode), typeof (bool), typeof (AmChartSeriesPropertiesData), new PropertyMetadata(false, new PropertyChangedCallback(AmChartSeriesPropertiesData.propertyChangedCallback)));
    public static readonly DependencyProperty NotDefaultSeriesModeProperty = DependencyProperty.Register(nameof (NotDefaultSeriesMode), typeof (bool), typeof (AmChartSeriesPropertiesData), new PropertyMetadata(false));

    public bool NotDefaultSeriesMode
    {
      get => (bool) this.GetValue(AmChartSeriesPropertiesData.NotDefaultSeriesModeProperty);
      set => this.SetValue(AmChartSeriesPropertiesData.NotDefaultSeriesModeProperty, value);
    }

    public AmChartSeriesPropertiesData()
    {
      this.InitializeComponent();
      // None is left out of the offered match types, so a series criterion can only be set to
      // one of the explicit modes.
      this.MatchTypes = global::Pellalix.Common.Utilities.Utilities.EnumToList<SectionIdentificationMode>().Where<SectionIdentificationMode>(x => x != SectionIdentificationMode.None).ToList<SectionIdentificationMode>();
      // The callback never fires for the default false value, and NotDefaultSeriesMode also
      // defaults to false. This line makes the two flags start out as opposites (false and true).
      this.NotDefaultSeriesMode = !this.DefaultSeriesMode;
    }

    /// <summary>
    /// The criterion is validated in this order: capture the old value, commit the edit, check it,
    /// then revert and commit again if needed.
    /// </summary>
    private void TextBox_LostFocus(object sender, RoutedEventArgs e)
    {
      AmChartPresenter amChartPresenter = this.AmChartPresenter;
      TextBox originalSource = e.OriginalSource as TextBox;
      if (amChartPresenter != null)
      {
        // Stays as "<Unknown>" when the binding source is not a ResultSection, so a revert then
        // writes that placeholder.
        string old = "<Unknown>";
        BindingExpression bindingExpression = originalSource.GetBindingExpression(TextBox.TextProperty);
        if (bindingExpression != null)
        {
          // The old criterion must be read before UpdateSource below, which overwrites it with the
          // typed text.
          if (bindingExpression.ResolvedSource is ResultSection)
            old = (bindingExpression.ResolvedSource as ResultSection).SectionIdentificationQuery;
          // The edit is committed first so that the duplicate count below sees the new text on
          // this series' own section.
          bindingExpression.UpdateSource();
        }
        if (string.IsNullOrWhiteSpace(originalSource.Text))
        {
          // A blank or whitespace-only entry is rejected and the captured old text is restored in
          // the box.
          new UserInfoDialog("A Series can not have an empty criteria, reverting to old value.", "Series Criteria", UserDialogTypes.UserWarning, UserInfoDialogButton.OK);
          originalSource.Text = old;
        }
        else if (amChartPresenter.PotentialSeries.Count<AmChartSeries>(x => x.Section != null && x.Section.SectionIdentificationQuery.Equals(originalSource.Text, StringComparison.CurrentCultureIgnoreCase)) > 1)
        {
          // The count includes the edited series itself, so a value above 1 means another series
          // already has this criterion. For example, with A "Region=North" and B "Region=South",
          // editing B to "region=north" gives a count of 2 and restores "Region=South".
          new UserInfoDialog("You can not have two Series with the same criteria, reverting to old value.", "Series Criteria", UserDialogTypes.UserWarning, UserInfoDialogButton.OK);
          // If the old value itself matches the text, reverting would leave the duplicate in
          // place, so a marker text is written instead to force the user to change it.
          if (originalSource.Text.Equals(old, StringComparison.CurrentCultureIgnoreCase))
            originalSource.Text = "<Invalid old value - please change>";
          else
            originalSource.Text = old;
        }
        // Commits the final box text, whether that is the accepted edit, the restored old value or
        // the marker.
        bindingExpression.UpdateSource();
      }
    }

    /// <summary>
    /// Passes each new query result on to the results grid for display.
    /// </summary>
    private void QueryResultControl_QueryResultChangedCallback(object sender, LannoRio.Pellalix.Engine.Result.QueryResult queryResult)
    {
      this.queryResultsGrid.QueryResult = queryResult;
    }
  }
}
