/*
 * Compact editor for the ResultSlice held in its DataContext: an expander whose open state follows
 * the Expanded property, and a button that opens ResultSectionizerWindow. The constructor gives
 * the flag dependency properties their defaults, and the click handler passes those flags to the
 * dialog. When the dialog is accepted, the edited values are copied into the current slice, or
 * into a new one if there was none, which then becomes the DataContext.
 */
using LannoRio.Pellalix.Designer.CommonControls;
using LannoRio.Pellalix.Engine.ReportDefinition.ResultSections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LannoRio.Pellalix.Designer.UserControls
{
    public partial class ResultSliceContainer : UserControl
    {
        #region "DependencyProperties"

        /// <summary>
        /// Bindings and styles set dependency properties without calling the CLR setter, so in
        /// those cases the callback is what keeps mainExpander in step with Expanded.
        /// </summary>
        public static readonly DependencyProperty ExpandedProperty =
             DependencyProperty.Register("Expanded", typeof(bool), typeof(ResultSliceContainer),
             new PropertyMetadata(false, new PropertyChangedCallback(ExpandedChangedCallback)));

        public bool Expanded
        {
            get => (bool)GetValue(ExpandedProperty);
            set
            {
                SetValue(ExpandedProperty, value);
                this.mainExpander.IsExpanded = value;
            }
        }

        private static void ExpandedChangedCallback(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (o is not ResultSliceContainer c)
                return;

            // NewValue arrives boxed; a non-bool value casts to null, and GetValueOrDefault treats
            // that as false, so the expander collapses.
            if ((e.NewValue as bool?).GetValueOrDefault())
                c.mainExpander.IsExpanded = true;
            else
                c.mainExpander.IsExpanded = false;
        }

        /// <summary>
        /// The metadata default is null, but the constructor sets true; the empty callback leaves
        /// the value to be read at the next button click.
        /// </summary>
        public static readonly DependencyProperty AllowMultipleProperty =
            DependencyProperty.Register("AllowMultiple", typeof(bool?), typeof(ResultSliceContainer),
            new PropertyMetadata(null, new PropertyChangedCallback(AllowMultipleChangedCallback)));

        public bool? AllowMultiple
        {
            get => (bool?)GetValue(AllowMultipleProperty);
            set => SetValue(AllowMultipleProperty, value);
        }

        private static void AllowMultipleChangedCallback(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// The four section flags share this pattern: a null metadata default, a constructor
        /// default and an empty change callback; their current values are copied into the dialog
        /// when it opens.
        /// </summary>
        public static readonly DependencyProperty IsRowSectionCheckedProperty =
            DependencyProperty.Register("IsRowSectionChecked", typeof(bool?), typeof(ResultSliceContainer),
            new PropertyMetadata(null, new PropertyChangedCallback(IsRowSectionCheckedChangedCallback)));

        public bool? IsRowSectionChecked
        {
            get => (bool?)GetValue(IsRowSectionCheckedProperty);
            set => SetValue(IsRowSectionCheckedProperty, value);
        }

        private static void IsRowSectionCheckedChangedCallback(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
        }

        public static readonly DependencyProperty IsColumnSectionCheckedProperty =
            DependencyProperty.Register("IsColumnSectionChecked", typeof(bool?), typeof(ResultSliceContainer),
            new PropertyMetadata(null, new PropertyChangedCallback(IsColumnSectionCheckedChangedCallback)));

        public bool? IsColumnSectionChecked
        {
            get => (bool?)GetValue(IsColumnSectionCheckedProperty);
            set => SetValue(IsColumnSectionCheckedProperty, value);
        }

        private static void IsColumnSectionCheckedChangedCallback(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
        }

        public static readonly DependencyProperty IsRowSectionEnabledProperty =
            DependencyProperty.Register("IsRowSectionEnabled", typeof(bool?), typeof(ResultSliceContainer),
            new PropertyMetadata(null, new PropertyChangedCallback(IsRowSectionEnabledChangedCallback)));

        public bool? IsRowSectionEnabled
        {
            get => (bool?)GetValue(IsRowSectionEnabledProperty);
            set => SetValue(IsRowSectionEnabledProperty, value);
        }

        private static void IsRowSectionEnabledChangedCallback(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
        }

        public static readonly DependencyProperty IsColumnSectionEnabledProperty =
            DependencyProperty.Register("IsColumnSectionEnabled", typeof(bool?), typeof(ResultSliceContainer),
            new PropertyMetadata(null, new PropertyChangedCallback(IsColumnSectionEnabledChangedCallback)));

        public bool? IsColumnSectionEnabled
        {
            get => (bool?)GetValue(IsColumnSectionEnabledProperty);
            set => SetValue(IsColumnSectionEnabledProperty, value);
        }

        private static void IsColumnSectionEnabledChangedCallback(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
        }

        #endregion "DependencyProperties"

        public ResultSliceContainer()
        {
            InitializeComponent();

            // Set defaults: allow multiple by default, no section checked, both sections enabled
            this.AllowMultiple = true;
            // These are local values, so a binding or attribute on the control's usage in XAML,
            // applied after construction, replaces them.
            this.IsColumnSectionChecked = false;
            this.IsRowSectionChecked = false;
            this.IsColumnSectionEnabled = true;
            this.IsRowSectionEnabled = true;
        }

        private void btnOpenSectionizer_Click(object sender, RoutedEventArgs e)
        {
            // Used below as the dialog's Owner, which keeps the dialog above the main shell
            // window.
            var app = Application.Current as App;

            // Open sectionizer
            var sectionizer = new ResultSectionizerWindow()
            {
                AllowMultiple = this.AllowMultiple,
                IsColumnSectionChecked = this.IsColumnSectionChecked,
                IsColumnSectionEnabled = this.IsColumnSectionEnabled,
                IsRowSectionChecked = this.IsRowSectionChecked,
                IsRowSectionEnabled = this.IsRowSectionEnabled,
            };

            // With no slice in the DataContext, SetSlicer builds one from the flags above; a false
            // result from SetSlicer means the clone failed and the dialog is not shown.
            var slice = this.DataContext as ResultSlice;

            if (!sectionizer.SetSlicer(slice))
                return;

            // The fixed size is applied only after SetSlicer succeeds, just before the dialog is
            // shown.
            sectionizer.Height = 600;
            sectionizer.Width = 900;
            sectionizer.Owner = app.MainShell;

            // ShowDialog blocks until the dialog closes; OK yields true, while Cancel or closing
            // from the title bar yields false.
            var result = sectionizer.ShowDialog();

            if (result == false)
                return;

            // A DataContext without a slice gets a new ResultSlice here; the dialog's own object
            // is only copied from and is never placed in the DataContext.
            if (slice is null)
                slice = new ResultSlice();

            // Replace in slice
            slice.CopySliceValues(sectionizer.ResultSlice);

            // Set as datacontext
            this.DataContext = slice;
        }

        /// <summary>
        /// Hover feedback: the border around the open button thickens to 2 on enter and returns to
        /// 0 on leave.
        /// </summary>
        private void Image_MouseEnter(object sender, MouseEventArgs e)
        {
            this.brdOpenSectionizer.BorderThickness = new Thickness(2);
        }

        private void Image_MouseLeave(object sender, MouseEventArgs e)
        {
            this.brdOpenSectionizer.BorderThickness = new Thickness(0);
        }
    }
}
