/*
 * Code-behind for a schema icon user control exposing integer width, height and font size
 * dependency properties, all defaulting to 16. The markup is loaded in the constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.CommonControls
{
    /// <summary>
    /// Interaction logic for SchemaIcon.xaml
    /// </summary>
    public partial class SchemaIcon : UserControl
    {
        public int CustomWidth
        {
            get { return (int)GetValue(CustomWidthProperty); }
            set { SetValue(CustomWidthProperty, value); }
        }
        /// <summary>
        /// The default must be an int literal, since registration checks it against typeof(int) and
        /// the getter unboxes it as int.
        /// </summary>
        public static readonly DependencyProperty CustomWidthProperty = DependencyProperty.Register("CustomWidth", typeof(int), typeof(SchemaIcon),
                                                                    new PropertyMetadata(16));
        public int CustomHeight
        {
            get { return (int)GetValue(CustomHeightProperty); }
            set { SetValue(CustomHeightProperty, value); }
        }
        public static readonly DependencyProperty CustomHeightProperty = DependencyProperty.Register("CustomHeight", typeof(int), typeof(SchemaIcon),
                                                               new PropertyMetadata(16));

        public int CustomFontSize
        {
            get { return (int)GetValue(CustomFontSizeProperty); }
            set { SetValue(CustomFontSizeProperty, value); }
        }
        /// <summary>
        /// The font size is stored as a whole number and reads 16 until assigned.
        /// </summary>
        public static readonly DependencyProperty CustomFontSizeProperty = DependencyProperty.Register("CustomFontSize", typeof(int), typeof(SchemaIcon),
                                                                       new PropertyMetadata(16));
        public SchemaIcon()
        {
            this.InitializeComponent();
        }
    }
}
