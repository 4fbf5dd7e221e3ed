/*
 * Code-behind for a report definition icon user control with integer width, height and font size
 * dependency properties, each defaulting to 16. The constructor loads the control's markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.CommonControls
{
    /// <summary>
    /// Interaction logic for ReportDefinitionIcon.xaml
    /// </summary>
    public partial class ReportDefinitionIcon : UserControl
    {
        public int CustomWidth
        {
            get { return (int)GetValue(CustomWidthProperty); }
            set { SetValue(CustomWidthProperty, value); }
        }
        /// <summary>
        /// The value passed to PropertyMetadata must be an int to match typeof(int), and the getter
        /// casts the stored value back to int.
        /// </summary>
        public static readonly DependencyProperty CustomWidthProperty = DependencyProperty.Register("CustomWidth", typeof(int), typeof(ReportDefinitionIcon),
                                                                       new PropertyMetadata(16));
        public int CustomHeight
        {
            get { return (int)GetValue(CustomHeightProperty); }
            set { SetValue(CustomHeightProperty, value); }
        }
        public static readonly DependencyProperty CustomHeightProperty = DependencyProperty.Register("CustomHeight", typeof(int), typeof(ReportDefinitionIcon),
                                                               new PropertyMetadata(16));

        public int CustomFontSize
        {
            get { return (int)GetValue(CustomFontSizeProperty); }
            set { SetValue(CustomFontSizeProperty, value); }
        }
        /// <summary>
        /// The font size is an int, so fractional sizes cannot be stored. It stays 16 until
        /// assigned.
        /// </summary>
        public static readonly DependencyProperty CustomFontSizeProperty = DependencyProperty.Register("CustomFontSize", typeof(int), typeof(ReportDefinitionIcon),
                                                                       new PropertyMetadata(16));
        public ReportDefinitionIcon()
        {
            this.InitializeComponent();
        }
    }
}
