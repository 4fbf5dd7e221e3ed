using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using System.Windows;
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.CommonControls
{
    /// <summary>
    /// Interaction logic for GradientColorPicker.xaml. Edits the start and end color of
    /// SelectedColor, typed or picked in the ColorPicker.
    /// </summary>
    public partial class GradientColorPicker : UserControl
    {
        public PellalixSimpleGradientBrush SelectedColor
        {
            get { return (PellalixSimpleGradientBrush)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register("SelectedColor", typeof(PellalixSimpleGradientBrush), typeof(GradientColorPicker),
                                                                          new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public GradientColorPicker()
        {
            InitializeComponent();
        }

        private void btnStartColor_Click(object sender, RoutedEventArgs e)
        {
            PickColor(this.tbStartColor);
        }

        private void btnEndColor_Click(object sender, RoutedEventArgs e)
        {
            PickColor(this.tbEndColor);
        }

        /// <summary>
        /// The picked color goes into the text box, whose binding writes it to SelectedColor.
        /// </summary>
        private void PickColor(TextBox textBox)
        {
            var picker = new ColorPicker() { Owner = Window.GetWindow(this), SelectedColor = textBox.Text };
            if (picker.ShowDialog() == true)
            {
                textBox.Text = picker.SelectedColor;
            }
        }
    }
}
