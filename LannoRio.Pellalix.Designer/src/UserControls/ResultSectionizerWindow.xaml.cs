/*
 * Dialog for editing a result slice, or a single row or column section wrapped in one. A caller
 * sets the flag properties, which go straight to the embedded ctrlSectionSelector, then calls
 * SetSlicer or SetSection. Both put a cloned or newly built slice into ResultSlice, which the XAML
 * binds to, and return false after reporting any failure. OK and Cancel set DialogResult, and
 * closing unsubscribes the selector.
 */
using Microsoft.Extensions.Logging;
using LannoRio.Pellalix.Designer.CommonControls;
using LannoRio.Pellalix.Engine.ReportDefinition.ResultSections;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for ResultSectionizerWindow.xaml
    /// </summary>
    public partial class ResultSectionizerWindow : Window
    {
        private ILogger<ResultSectionizerWindow> log;

        /// <summary>
        /// Field defaults are not forwarded to ctrlSectionSelector; only a later call to a setter
        /// reaches it, and the setters need the control that InitializeComponent creates.
        /// </summary>
        private bool? _isRowSectionChecked = false;
        public bool? IsRowSectionChecked
        {
            get { return _isRowSectionChecked; }
            set 
            { 
                _isRowSectionChecked = value;
                ctrlSectionSelector.IsRowSectionChecked = _isRowSectionChecked;
            }
        }

        private bool? _isColumnSectionChecked = false;
        public bool? IsColumnSectionChecked
        {
            get { return _isColumnSectionChecked; }
            set
            {
                _isColumnSectionChecked = value;
                ctrlSectionSelector.IsColumnSectionChecked = _isColumnSectionChecked;
            }
        }

        /// <summary>
        /// The enabled flags follow the same pattern: the setter stores the value and mirrors it
        /// onto the selector control.
        /// </summary>
        private bool? _isRowSectionEnabled = true;
        public bool? IsRowSectionEnabled
        {
            get { return _isRowSectionEnabled; }
            set
            {
                _isRowSectionEnabled = value;
                ctrlSectionSelector.IsRowSectionEnabled = value;
            }
        }

        private bool? _isColumnSectionEnabled = true;
        public bool? IsColumnSectionEnabled
        {
            get { return _isColumnSectionEnabled; }
            set
            {
                _isColumnSectionEnabled = value;
                ctrlSectionSelector.IsColumnSectionEnabled = value;
            }
        }

        private bool? _showSliceTypeAndHierarchy = true;
        public bool? ShowSliceTypeAndHierarchy
        {
            get { return _showSliceTypeAndHierarchy; }
            set
            {
                _showSliceTypeAndHierarchy = value;
                ctrlSectionSelector.ShowSliceTypeAndHierarchy = value;
            }
        }

        /// <summary>
        /// Set to true by SetSlicer and to false by SetSection; here it is stored for callers to
        /// read.
        /// </summary>
        private bool _inSliceMode = true;
        public bool InSliceMode
        {
            get { return _inSliceMode; }
            set { _inSliceMode = value; }
        }

        private ResultSlice? _resultSlice = null;

        /// <summary>
        /// Assigning a slice also makes it the window's DataContext, so the XAML bindings switch to
        /// the new object.
        /// </summary>
        public ResultSlice ResultSlice
        {
            get { return _resultSlice; }
            set
            {
                _resultSlice = value;
                this.DataContext = _resultSlice;
            }
        }

        /// <summary>
        /// Not forwarded to the selector; SetSlicer reads it when it has to build a new slice, and
        /// a null value makes that build throw.
        /// </summary>
        public bool? AllowMultiple { get; set; }


        public ResultSectionizerWindow()
        {
            log = global::Pellalix.Common.Logging.Logging.LoggerFactory.CreateLogger<ResultSectionizerWindow>();
            InitializeComponent();
        }


        /// <summary>
        /// Setting DialogResult on a window opened with ShowDialog closes it and becomes the value
        /// ShowDialog returns.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Runs on every close, whether through OK, Cancel or the title bar, so the selector is
        /// unsubscribed each time.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ctrlSectionSelector.Unsubscribe();
        }

        /// <summary>
        /// Returns true once ResultSlice holds the object to edit, and false after reporting a
        /// failure to the user and the log.
        /// </summary>
        public bool SetSlicer(ResultSlice value)
        {
            try
            {
                ResultSlice _value = null;

                if (value is not null)
                {
                    // The dialog edits the object Clone returns, not value itself; a null result,
                    // or one that is not a ResultSlice, ends the call with false.
                    _value = value.Clone() as ResultSlice;

                    if (_value is null) {
                        new UserInfoDialog("Cannot clone ResultSlice. Cannot open window.", "Clone failure", UserDialogTypes.UserError);
                        log.LogError("Cannot clone ResultSlice. Cannot open window");
                        return false;
                    }
                }
                else
                {
                    // With nothing to clone, the new slice takes its settings from the window's
                    // flags; each .Value throws InvalidOperationException if its flag is null, and
                    // the catch below turns that into false.
                    _value = new ResultSlice()
                    {
                        AllowMultipleValues = this.AllowMultiple.Value,
                        UsingRowSection = this.IsRowSectionChecked.Value,
                        UsingColumnSection = this.IsColumnSectionChecked.Value,
                        IsColumnSectionEnabled = this.IsColumnSectionEnabled.Value,
                        IsRowSectionEnabled = this.IsRowSectionEnabled.Value
                    };
                }

                this.ResultSlice = _value;
                this.InSliceMode = true;
            }
            catch (Exception ex)
            {
                new UserInfoDialog("Cannot deserialize ResultSlice. Cannot open window.", "Deserialize failure", UserDialogTypes.UserError);
                log.LogError(ex, string.Empty);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Wraps one section in a fresh slice: ColumnModus true puts it into ColumnSection with
        /// only the column flag on, while false or null puts it into RowSection with only the row
        /// flag on.
        /// </summary>
        public bool SetSection(ResultSection value, bool? ColumnModus)
        {
            try
            {
                ResultSection _value = null;

                if (value is not null)
                {
                    _value = value.Clone() as ResultSection;

                    if (_value is null)
                    {
                        new UserInfoDialog("Cannot clone ResultSection. Cannot open window.", "Clone failure", UserDialogTypes.UserError);
                        log.LogError("Cannot clone ResultSection. Cannot open window");
                        return false;
                    }
                }
                else
                {
                    _value = new ResultSection();
                }

                // Unlike the slice SetSlicer builds, this one ignores AllowMultiple and the
                // enabled flags; assigning it sets DataContext before the section and flags are
                // filled in.
                this.ResultSlice = new ResultSlice();

                // Set the Columnsection
                if (ColumnModus.GetValueOrDefault())
                {
                    this.ResultSlice.UsingColumnSection = true;
                    this.ResultSlice.UsingRowSection = false;

                    this.ResultSlice.ColumnSection = _value;
                }
                else
                {
                    this.ResultSlice.UsingRowSection = true;
                    this.ResultSlice.UsingColumnSection = false;

                    this.ResultSlice.RowSection = _value;
                }
              
                this.InSliceMode = false;
            }
            catch (Exception ex)
            {
                // Any exception from Clone or from filling the slice ends here with false.
                new UserInfoDialog("Cannot deserialize ResultSlice. Cannot open window.", "Deserialize failure", UserDialogTypes.UserError);
                log.LogError(ex, string.Empty);
                return false;
            }

            return true;
        }
    }
}
