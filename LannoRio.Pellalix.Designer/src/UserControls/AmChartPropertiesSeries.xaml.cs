/*
 * Code-behind for a WPF control that edits the series list of the AmChartPresenter set as its
 * DataContext. Checking or unchecking a row adds or removes a matching series, clicking a text
 * block adds a custom series with a unique caption and criteria, and the up and down images
 * reorder included series. Double-clicking an included series, or pressing the button for the
 * default series, opens a modal properties window owned by the main shell. The query-result
 * callbacks cache the latest result and pass it to the presenter, and a DataContext change hands
 * the cached result to the new presenter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using LannoRio.Pellalix.Designer.CommonControls;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using LannoRio.Pellalix.Engine.ReportDefinition.ResultSections;
using LannoRio.Pellalix.Engine.Result;

namespace LannoRio.Pellalix.Designer.UserControls
{
/// <summary>
/// Interaction logic for AmChartPropertiesSeries.xaml
/// </summary>
public partial class AmChartPropertiesSeries : UserControl
{
public static readonly DependencyProperty IsDebugProperty = DependencyProperty.Register("IsDebug",
typeof (bool), typeof (AmChartPropertiesSeries), new PropertyMetadata(false));

public bool IsDebug
{
get { return (bool) GetValue(IsDebugProperty); }
set { SetValue(IsDebugProperty, value); }
}

public static readonly DependencyProperty MatchTypesProperty = DependencyProperty.Register("MatchTypes",
typeof (List<SectionIdentificationMode>), typeof (AmChartPropertiesSeries),
new PropertyMetadata(null));

public List<SectionIdentificationMode> MatchTypes
{
get { return (List<SectionIdentificationMode>) GetValue(MatchTypesProperty); }
set { SetValue(MatchTypesProperty, value); }
}

private QueryResult QueryResult
{
get;
set;
}
private CommonQueryDefinition Query
{
get;
set;
}


public AmChartPropertiesSeries()
{
InitializeComponent();
// WildCards and PrefixColumn are filtered out, so they are never offered as match types.
MatchTypes =
global::Pellalix.Common.Utilities.Utilities.EnumToList<SectionIdentificationMode>()
.Where(x => x != SectionIdentificationMode.WildCards && x != SectionIdentificationMode.PrefixColumn)
.ToList();
IsDebug = global::Pellalix.Designer.Common.VersionCheck.IsDebugVersion;
// Outside debug builds the criteria and match-type columns are hidden by setting their width to
// zero rather than removing them.
if (!IsDebug)
{
gvcCriteria.Width = 0;
gvcMatchType.Width = 0;
}
}

private void CheckBox_Checked(object sender, RoutedEventArgs e)
{
var di = this.DataContext as AmChartPresenter;
var dc = (sender as FrameworkElement).DataContext as AmChartSeries;
// SingleOrDefault throws if more than one series matches, so at most one match per row is expected
// in Series.
var existingSeries = di.Series
.SingleOrDefault(x => x.Matches(dc));
if (di == null || existingSeries != null)
return;
// The new series copies caption, criteria and hierarchy from the row but takes the presenter's
// identification mode.
var dataSeries = new AmChartSeries
{
Included = true,
NotFromQueryResult = false,
QueryColumnCaption = dc.QueryColumnCaption,
Section = new ResultSection
{
SectionIdentificationQuery = dc.Section.SectionIdentificationQuery,
SectionIdentificationMode = di.SectionIdentificationMode,
Hierarchy = dc.Section.Hierarchy
},
OverallAmChartType = di.OverallAmChartType
};
// Called after OverallAmChartType is assigned, because the default chart type is derived from it.
dataSeries.SetDefaultAmChartTypeBasedOnOverallAmChartType();
di.Series.Add(dataSeries);
}

private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
{
var di = this.DataContext as AmChartPresenter;
var dc = (sender as FrameworkElement).DataContext as AmChartSeries;
var existingSeries = di.Series
.SingleOrDefault(x => x.Matches(dc));
if (di != null && existingSeries != null)
{
di.Series.Remove(existingSeries);
}
}

private void ListViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
{
var amChartSeries = (sender as FrameworkElement).DataContext as AmChartSeries;
if (amChartSeries == null)
return;
// Only included series can be edited; for others a user info dialog is constructed instead.
if(amChartSeries.Included)
{
var reportBuilderViewModel = Modules.ReportBuilder.General.ColumnDefinitions.GetReportBuilderViewModel();
var ampParentWindow = new PresenterAmChartSeriesPropertiesWindow(amChartSeries, reportBuilderViewModel,this.DataContext as AmChartPresenter, false)
{ Owner = (Application.Current as App).MainShell };
ampParentWindow.ShowDialog();
}
else
{
new UserInfoDialog("You have to include this first!", "Open",
UserDialogTypes.UserInformation,
UserInfoDialogButton.OK);
}
}

private void TextBlock_PreviewMouseDown(object sender, MouseButtonEventArgs e)
{
var di = this.DataContext as AmChartPresenter;
if (di != null)
{
var newCaption = GetNewCaption(di);
var newCriteria = GetNewSectionIdentificationQuery(di);

// A manually added series has NotFromQueryResult set and a fixed caption, since it does not take
// its caption from a data column.
di.Series.Add(
new AmChartSeries
{
Caption = newCaption,
Included = true,
NotFromQueryResult = true,
UseCaptionFromDataColumn = false,
Section = new ResultSection
{
SectionIdentificationQuery = newCriteria,
SectionIdentificationMode = di.SectionIdentificationMode
},
OverallAmChartType = di.OverallAmChartType
});
// Last() is the series just added, so its default chart type follows the presenter's overall type.
di.Series.Last().SetDefaultAmChartTypeBasedOnOverallAmChartType();
}
}

private string GetNewSectionIdentificationQuery(AmChartPresenter amChartPresenter)
{
var newCaption = "New Criteria ";
var i = 1;
var newCriteria = newCaption + i;
// The loop stops at the first criteria text that no potential series uses. For example, if only
// "New Criteria 1" exists, the first pass leaves it as "New Criteria 1" with i at 2, the second
// pass gives "New Criteria 2", and that is returned.
while (amChartPresenter.PotentialSeries.Any(x=>x.Section!=null && x.Section.SectionIdentificationQuery == newCriteria))
{
newCriteria = newCaption + i;
i++;
}
return newCriteria;
}
private string GetNewCaption(AmChartPresenter amChartPresenter)
{
var newCaption = "New Series ";
var i = 1;
var newGes = newCaption + i;
// Works like the criteria search, but compares captions. With "New Series 1" taken, the result is
// "New Series 2".
while (amChartPresenter.PotentialSeries.Any(x => x.Caption == newGes))
{
newGes = newCaption + i;
i++;
}
return newGes;
}

private void TextBlockDelete_PreviewMouseDown(object sender, MouseButtonEventArgs e)
{
var di = this.DataContext as AmChartPresenter;
var dc = (sender as FrameworkElement).DataContext as AmChartSeries;

var existingSeries = di.Series.SingleOrDefault(x => x.Matches(dc));

if (di != null && existingSeries != null)
{
di.Series.Remove(existingSeries);
}
}

private void TextBox_LostFocus(object sender, RoutedEventArgs e)
{
var di = this.DataContext as AmChartPresenter;
var source = e.OriginalSource as TextBox;
if (di != null)
{
// The previous criteria are read from the bound ResultSection before UpdateSource overwrites them
// with the typed text.
var oldCriteria = "<Unknown>";
var bindinExpression = source.GetBindingExpression(TextBox.TextProperty);
if (bindinExpression != null)
{
if (bindinExpression.ResolvedSource is ResultSection)
oldCriteria = (bindinExpression.ResolvedSource as ResultSection).SectionIdentificationQuery;
bindinExpression.UpdateSource();
}

if (string.IsNullOrWhiteSpace(source.Text))
{
new UserInfoDialog("A Series can not have an empty criteria, reverting to old value.", "Series Criteria", UserDialogTypes.UserWarning,
UserInfoDialogButton.OK);
source.Text = oldCriteria;
}
else if (di.PotentialSeries.Count(x => x.Section != null && x.Section.SectionIdentificationQuery.Equals(source.Text, StringComparison.CurrentCultureIgnoreCase)) > 1)
{
new UserInfoDialog("You can not have two Series with the same criteria, reverting to old value.", "Series Criteria", UserDialogTypes.UserWarning,
UserInfoDialogButton.OK);
// If the rejected text equals the old value, reverting would keep the duplicate, so a placeholder
// is written instead.
if (source.Text.Equals(oldCriteria, StringComparison.CurrentCultureIgnoreCase))
source.Text = "<Invalid old value - please change>";
else
source.Text = oldCriteria;
}
// Pushes the final text, whether accepted, reverted or the placeholder, back into the bound
// section.
bindinExpression.UpdateSource();
}
}

private void Button_Click(object sender, RoutedEventArgs e)
{
var di = this.DataContext as AmChartPresenter;
if (di != null)
{
// The default series is created the first time it is needed and then reused; its criteria text is
// "None".
if(di.DefaultSeries==null)
{
di.DefaultSeries = new AmChartSeries
{
Caption = "Default",
UseCaptionFromDataColumn = false,
Included = true,
NotFromQueryResult = true,
Section = new ResultSection
{
SectionIdentificationQuery = "None",
SectionIdentificationMode = di.SectionIdentificationMode
},
OverallAmChartType = di.OverallAmChartType
};
di.DefaultSeries.SetDefaultAmChartTypeBasedOnOverallAmChartType();
}
var reportBuilderViewModel = Modules.ReportBuilder.General.ColumnDefinitions.GetReportBuilderViewModel();
// The true argument marks this window as editing the default series, while double-clicking a row
// passes false.
var ampParentWindow = new PresenterAmChartSeriesPropertiesWindow(di.DefaultSeries, reportBuilderViewModel, di, true)
{ Owner = (Application.Current as App).MainShell };
ampParentWindow.ShowDialog();
}
}

private void QueryResultControl_QueryResultChangedCallback(object sender, QueryResult queryResult)
{
// The result is cached so that me_DataContextChanged can give it to a presenter assigned later.
QueryResult = queryResult;
queryResultsGrid.QueryResult = queryResult;
var di = this.DataContext as AmChartPresenter;
if (di != null)
{
di.QueryResult = queryResult;
}
}

private void QueryResultControl_QueryChangedCallback(object sender, CommonQueryDefinition queryResult)
{
Query = queryResult;
}

private void me_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
{
var di = this.DataContext as AmChartPresenter;
if (di != null)
{
di.QueryResult = QueryResult;
}
}

private void imgUp_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
{
var dc = sender is Image ? (sender as Image).DataContext as AmChartSeries : null;
var di = this.DataContext as AmChartPresenter;
if (dc != null && di!=null)
{
var index = di.Series.IndexOf(dc);
// IndexOf returns -1 when the series is not in the list, and 0 for the first item, so both cases
// leave the order unchanged.
if (index <= 0)
return;
if (!dc.Included)
return;
di.Series.Move(index, index - 1);
}
}
private void imgDown_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
{
var dc = sender is Image ? (sender as Image).DataContext as AmChartSeries : null;
var di = this.DataContext as AmChartPresenter;
if (dc != null && di != null)
{
var index = di.Series.IndexOf(dc);
var count = di.Series.Count;
// With three series, index 2 is last and cannot move down. Excluded series are never moved.
if (index>=count-1)
return;
if (!dc.Included)
return;
di.Series.Move(index, index + 1);
}
}
}
}
