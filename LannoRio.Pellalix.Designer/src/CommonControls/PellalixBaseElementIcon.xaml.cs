/*
 * Code-behind for an icon user control that publishes three integer dependency properties for
 * width, height and font size, each reading 16 until a caller or markup assigns another value. The
 * constructor loads the control's markup through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.CommonControls
{
    /// <summary>
    /// Interaction logic for PellalixBaseElementIcon.xaml
    /// </summary>
    public partial class PellalixBaseElementIcon : UserControl
    {
        public int CustomWidth
        {
            get { return (int)GetValue(CustomWidthProperty); }
            set { SetValue(CustomWidthProperty, value); }
        }
        /// <summary>
        /// The default must stay an int literal, because Register checks it against typeof(int) and
        /// the getter unboxes the stored value as int.
        /// </summary>
        public static readonly DependencyProperty CustomWidthProperty = DependencyProperty.Register("CustomWidth", typeof(int), typeof(PellalixBaseElementIcon),
                                                                       new PropertyMetadata(16));
        public int CustomHeight
        {
            get { return (int)GetValue(CustomHeightProperty); }
            set { SetValue(CustomHeightProperty, value); }
        }
        public static readonly DependencyProperty CustomHeightProperty = DependencyProperty.Register("CustomHeight", typeof(int), typeof(PellalixBaseElementIcon),
                                                               new PropertyMetadata(16));

        public int CustomFontSize
        {
            get { return (int)GetValue(CustomFontSizeProperty); }
            set { SetValue(CustomFontSizeProperty, value); }
        }
        /// <summary>
        /// Font size shares the int type and the default of 16 with the size properties, so it can
        /// hold only whole-number sizes.
        /// </summary>
        public static readonly DependencyProperty CustomFontSizeProperty = DependencyProperty.Register("CustomFontSize", typeof(int), typeof(PellalixBaseElementIcon),
                                                                       new PropertyMetadata(16));

        public PellalixBaseElementIcon()
        {
            this.InitializeComponent();
        }
    }
}
