// Stand-in for Telerik UI for WPF, which no package registry serves: a colour editor, here a
// swatch of the colour over one slider for each of its alpha, red, green and blue channels.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Edits SelectedColor: moving a slider changes that channel, and setting SelectedColor moves
    /// the sliders.
    /// </summary>
    public class RadColorEditor : Control
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
            "SelectedColor", typeof(Color), typeof(RadColorEditor),
            new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedColorChanged));

        private static readonly string[] Channels = { "A", "R", "G", "B" };
        private static readonly ControlTemplate EditorTemplate = CreateTemplate();

        private readonly Slider[] sliders = new Slider[Channels.Length];
        private Border swatch;
        private bool showingColor;

        public RadColorEditor()
        {
            // Template is set here as a local value, so a style or theme that sets Template cannot
            // replace it, unlike Telerik's editor, which takes its look from its theme's style.
            Template = EditorTemplate;
        }

        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            swatch = (Border)GetTemplateChild("PART_Swatch");
            for (int i = 0; i < Channels.Length; i++)
            {
                sliders[i] = (Slider)GetTemplateChild("PART_" + Channels[i]);
                sliders[i].ValueChanged += Slider_ValueChanged;
            }

            ShowColor();
        }

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!showingColor)
            {
                SelectedColor = Color.FromArgb((byte)sliders[0].Value, (byte)sliders[1].Value, (byte)sliders[2].Value, (byte)sliders[3].Value);
            }
        }

        private void ShowColor()
        {
            if (swatch == null)
            {
                return;
            }

            Color color = SelectedColor;
            showingColor = true;
            swatch.Background = new SolidColorBrush(color);
            sliders[0].Value = color.A;
            sliders[1].Value = color.R;
            sliders[2].Value = color.G;
            sliders[3].Value = color.B;
            showingColor = false;
        }

        private static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RadColorEditor)d).ShowColor();
        }

        private static ControlTemplate CreateTemplate()
        {
            var panel = new FrameworkElementFactory(typeof(StackPanel));

            var swatch = new FrameworkElementFactory(typeof(Border), "PART_Swatch");
            swatch.SetValue(FrameworkElement.HeightProperty, 40.0);
            swatch.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 0, 0, 4));
            panel.AppendChild(swatch);

            foreach (string channel in Channels)
            {
                var slider = new FrameworkElementFactory(typeof(Slider), "PART_" + channel);
                slider.SetValue(RangeBase.MaximumProperty, 255.0);
                slider.SetValue(Slider.IsSnapToTickEnabledProperty, true);
                slider.SetValue(Slider.TickFrequencyProperty, 1.0);
                slider.SetValue(FrameworkElement.WidthProperty, 256.0);
                slider.SetValue(FrameworkElement.ToolTipProperty, channel);
                panel.AppendChild(slider);
            }

            var template = new ControlTemplate(typeof(RadColorEditor)) { VisualTree = panel };
            template.Seal();
            return template;
        }
    }
}
