/*
 * Axis label settings control that fills its label-format combo box with a fixed list of format
 * strings on construction. An IsValueAxis dependency property, when set to true, appends an "auto"
 * entry to that same list.
 */
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for ChartAxisPropertiesLabels.xaml.cs
    /// </summary>
    public partial class ChartAxisPropertiesLabels : UserControl
    {
        /// <summary>
        /// Defaults to false, so the callback runs only when a caller assigns a different value.
        /// </summary>
        public static readonly DependencyProperty IsValueAxisProperty =
            DependencyProperty.Register("IsValueAxis", typeof(bool), typeof(ChartAxisPropertiesLabels), new PropertyMetadata(false, propertyChangedCallback));
        List<string> formats = new List<string>();

        public bool IsValueAxis
        {
            get { return (bool)GetValue(IsValueAxisProperty); }
            set { SetValue(IsValueAxisProperty, value); }
        }

        /// <summary>
        /// Handles any change of IsValueAxis. It ignores objects of other types and only appends
        /// when the new value is true.
        /// </summary>
        static void propertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as ChartAxisPropertiesLabels;
            if (control == null)
                return;
            if (control.IsValueAxis == true)
            {
                control.formats.Add("auto");
            }
        }

        public ChartAxisPropertiesLabels()
        {
            InitializeComponent();

            // These are .NET format strings. They must be added after InitializeComponent, because
            // cboLabelFormat only exists once the XAML is loaded.
            formats.Add("c0");
            formats.Add("c2");
            formats.Add("n0");
            formats.Add("n2");
            formats.Add("d0");
            formats.Add("d2");
            formats.Add("p");
            formats.Add("d");
            formats.Add("D");

            // A custom numeric pattern, placed last among the fixed entries and before any "auto"
            // added later.
            formats.Add("#,#,");
            cboLabelFormat.ItemsSource = formats;
        }
    }
}
