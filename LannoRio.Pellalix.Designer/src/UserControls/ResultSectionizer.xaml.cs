using LannoRio.Pellalix.Designer.Modules.ReportBuilder;
using LannoRio.Pellalix.Designer.Modules.ReportBuilder.General;
using LannoRio.Pellalix.Engine.ReportDefinition.ResultSections;
using LannoRio.Pellalix.Engine.Result;
using Pellalix.Common.Utilities;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Edits the result slice that is its DataContext: the slice type, the row and column
    /// sections and how each is identified. Below them it lists what the slice takes from the
    /// current result of the selected report, refreshed on every change of the slice until
    /// Unsubscribe.
    /// </summary>
    public partial class ResultSectionizer : UserControl
    {
        private ResultSlice _slice;

        public ResultSectionizer()
        {
            InitializeComponent();
            cboSliceType.ItemsSource = Utilities.EnumToList<SliceType>();
            cboRowMode.ItemsSource = Utilities.EnumToList<SectionIdentificationMode>();
            cboColumnMode.ItemsSource = Utilities.EnumToList<SectionIdentificationMode>();
        }

        /// <summary>
        /// Whether the row section is used; the slice keeps the value once it is the DataContext.
        /// </summary>
        public bool? IsRowSectionChecked
        {
            get { return cbRowSection.IsChecked; }
            set { cbRowSection.IsChecked = value; }
        }

        public bool? IsColumnSectionChecked
        {
            get { return cbColumnSection.IsChecked; }
            set { cbColumnSection.IsChecked = value; }
        }

        /// <summary>
        /// Whether the row section may be switched on or off at all.
        /// </summary>
        public bool? IsRowSectionEnabled
        {
            get { return cbRowSection.IsEnabled; }
            set { cbRowSection.IsEnabled = value != false; }
        }

        public bool? IsColumnSectionEnabled
        {
            get { return cbColumnSection.IsEnabled; }
            set { cbColumnSection.IsEnabled = value != false; }
        }

        /// <summary>
        /// Shows or hides the slice type, the hierarchy and the multiple values option.
        /// </summary>
        public bool? ShowSliceTypeAndHierarchy
        {
            get { return spSliceTypeAndHierarchy.Visibility == Visibility.Visible; }
            set { spSliceTypeAndHierarchy.Visibility = value == false ? Visibility.Collapsed : Visibility.Visible; }
        }

        /// <summary>
        /// Stops following the slice; the hosting window calls it when it closes.
        /// </summary>
        public void Unsubscribe()
        {
            if (_slice != null)
            {
                _slice.PropertyChanged -= Slice_PropertyChanged;
                _slice = null;
            }
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Unsubscribe();
            _slice = DataContext as ResultSlice;
            if (_slice != null)
            {
                _slice.PropertyChanged += Slice_PropertyChanged;
            }
            RefreshPreview();
        }

        private void Slice_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RefreshPreview();
        }

        /// <summary>
        /// Lists the column captions, row captions or cell values the slice takes from the
        /// result the selected report's query last gave; empty when it has not run.
        /// </summary>
        private void RefreshPreview()
        {
            lbPreview.ItemsSource = null;
            ReportBuilderViewModel viewModel = ColumnDefinitions.GetReportBuilderViewModel();
            if (_slice == null || viewModel == null || viewModel.QueryResult == null)
            {
                return;
            }
            QueryResult sliced;
            try
            {
                sliced = viewModel.QueryResult.Slice(_slice);
            }
            catch (Exception)
            {
                // An identification still being typed need not parse yet.
                return;
            }
            switch (_slice.SliceType)
            {
                case SliceType.ColumnMembers:
                    lbPreview.ItemsSource = sliced.Columns.Select(x => x.Caption).ToList();
                    break;
                case SliceType.RowMembers:
                    lbPreview.ItemsSource = sliced.Rows.Select(x => x.Caption).ToList();
                    break;
                default:
                    lbPreview.ItemsSource = sliced.Cells.Select(x => x.FormattedValue).ToList();
                    break;
            }
        }
    }
}
