/*
 * Edits a map presenter's marker settings, taking the presenter from the control's DataContext.
 * When a query result arrives, its columns are translated and given to the size, color and shape
 * selectors, and the result is stored on the presenter. Tooltip checkboxes add or remove their
 * column in IncludedTooltipTuples. The source text box and the open button both set
 * MarkerShapeFixedIcon, either from a pasted Font Awesome tag or from a database image picker.
 */
using LannoRio.Pellalix.Designer.Common;
using LannoRio.Pellalix.Designer.CommonControls;
using LannoRio.Pellalix.Designer.ValueConverters;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using LannoRio.Pellalix.Engine.Result;
using Pellalix.Common.Utilities;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for MapPropertiesMarkers.xaml
    /// </summary>
    public partial class MapPropertiesMarkers
    {
        /// <summary>
        /// Defaults to null; the handlers below work on DataContext as MapPresenter, not on this
        /// property.
        /// </summary>
        public static readonly DependencyProperty MapPresenterProperty = DependencyProperty.Register("MapPresenter", typeof(MapPresenter), typeof(MapPropertiesMarkers), new PropertyMetadata(null));
        public MapPresenter MapPresenter
        {
            get { return (MapPresenter)GetValue(MapPresenterProperty); }
            set { SetValue(MapPresenterProperty, value); }
        }

        public MapPropertiesMarkers()
        {
            InitializeComponent();
            // Each combo box lists every value of its enum, built once when the control is
            // created.
            cboMarkerSize.ItemsSource = Utilities.EnumToList<MapPresenterMarkerSizes>();
            cboIconType.ItemsSource = Utilities.EnumToList<MapIconTypes>();
        }

        private void QueryResultControl_QueryResultChangedCallback(object sender, QueryResult queryResult)
        {
            var queryColumns = QueryResult.BuildColumnListFromQueryResult(queryResult, true, false, false);
            var converter = new TranslateConverter();
            // All three selectors below share this one column list; each entry keeps its key while
            // its value is replaced with the TranslateConverter output.
            foreach (var item in queryColumns)
            {
                queryColumns[item.Key] = (string)converter.Convert(item.Value, null, null, null);
            }
            qcsDynamicSize.QueryColumns = queryColumns;
            qcsDynamicColor.QueryColumns = queryColumns;
            qcsDynamicShape.QueryColumns = queryColumns;

            // Any other DataContext still leaves the selectors updated but stores the result
            // nowhere.
            if ((DataContext is MapPresenter))
            {
                (DataContext as MapPresenter).QueryResult = queryResult;
            }
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            var presenter = DataContext as MapPresenter;
            var summaryColumn = (sender as FrameworkElement).DataContext as ExtendedSummaryColumn;
            // SingleOrDefault yields null when the column is absent and throws if the list holds
            // it more than once; the add runs only when it is absent, so checking again adds no
            // duplicate.
            var includedColumn = presenter?.IncludedTooltipTuples.SingleOrDefault(x => x == summaryColumn.Column);
            if (presenter != null && string.IsNullOrWhiteSpace(includedColumn))
            {
                presenter.IncludedTooltipTuples.Add(summaryColumn.Column);
            }
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            var presenter = DataContext as MapPresenter;
            var summaryColumn = (sender as FrameworkElement).DataContext as ExtendedSummaryColumn;
            var includedColumn = presenter?.IncludedTooltipTuples.SingleOrDefault(x => x == summaryColumn.Column);
            // Removal runs only when the column is found, so unchecking a column that was never
            // added does nothing.
            if (presenter != null && !string.IsNullOrWhiteSpace(includedColumn))
            {
                presenter.IncludedTooltipTuples.Remove(summaryColumn.Column);
            }
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            HandleFontAwesomeCode();
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Return) HandleFontAwesomeCode();
        }
        /// <summary>
        /// Pulls the class list out of a pasted icon tag: for &lt;i class="fa
        /// fa-home"&gt;&lt;/i&gt;, "fa" is found at index 10 and the quote-bracket at 20, so
        /// Substring(10, 10) gives "fa fa-home". Text without the tag prefix, or with no
        /// quote-bracket after the class, leaves the icon unchanged.
        /// </summary>
        private void HandleFontAwesomeCode()
        {
            var presenter = DataContext as MapPresenter;
            if (presenter == null) return;
            if (tbSource.Text.StartsWith("<i class=\""))
            {
                var startIndex = tbSource.Text.IndexOf("fa");
                var endIndex = tbSource.Text.IndexOf("\"><");
                if (startIndex < 0 || endIndex < startIndex) return;
                presenter.MarkerShapeFixedIcon = tbSource.Text.Substring(startIndex, endIndex - startIndex);
            }
        }
        private void btnOpenSource_Click(object sender, RoutedEventArgs e)
        {
            UIServices.SetBusyState();
            OpenSource();
        }

        private void OpenSource()
        {
            var presenter = DataContext as MapPresenter;
            if (presenter == null) return;
            // Any other MapIcon value matches no case and changes nothing.
            switch (presenter.MapIcon)
            {
                case MapIconTypes.FontAwesome:
                    // Unlike the Database case, the result of this call is not written to the
                    // presenter here.
                    ReportGraphicProperties.OpenImageFromFontAwesome();
                    break;

                case MapIconTypes.Database:
                    var result = ReportGraphicProperties.DoOpenImageFromDB();
                    // A null result keeps the current icon.
                    if (result == null) return;
                    presenter.MarkerShapeFixedIcon = result;
                    break;
            }
        }

        private void tbSource_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            HandleFontAwesomeCode();
        }
    }
}
