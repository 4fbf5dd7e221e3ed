/*
 * Binds a text box two-way to a string property, named by SettingName, on whatever object is set
 * as Entity. The Pick button opens a ColorPicker dialog seeded with the current text, and an
 * accepted choice is written back into the text box, from which the binding passes it on to the
 * property.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace LannoRio.Pellalix.Designer.CommonControls
{
    /// <summary>
    /// Interaction logic for ColorPickerControl.xaml. Edits the color string property named
    /// SettingName of Entity, typed or picked in the ColorPicker.
    /// </summary>
    public partial class ColorPickerControl : UserControl
    {
        public object Entity
        {
            get { return GetValue(EntityProperty); }
            set { SetValue(EntityProperty, value); }
        }
        /// <summary>
        /// Both dependency properties share OnTargetChanged, so they can be set in either order.
        /// </summary>
        public static readonly DependencyProperty EntityProperty = DependencyProperty.Register("Entity", typeof(object), typeof(ColorPickerControl),
                                                                   new PropertyMetadata(null, OnTargetChanged));

        public string SettingName
        {
            get { return (string)GetValue(SettingNameProperty); }
            set { SetValue(SettingNameProperty, value); }
        }
        public static readonly DependencyProperty SettingNameProperty = DependencyProperty.Register("SettingName", typeof(string), typeof(ColorPickerControl),
                                                                        new PropertyMetadata(null, OnTargetChanged));

        public ColorPickerControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The text box is bound to the property SettingName of Entity.
        /// </summary>
        private static void OnTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (ColorPickerControl)d;
            // No binding exists until both are set. A later change to either one sets a new
            // binding on the text box.
            if (control.Entity != null && !string.IsNullOrEmpty(control.SettingName))
            {
                // With the PropertyChanged trigger, every keystroke is written to the entity at
                // once rather than on focus loss.
                control.tbColor.SetBinding(TextBox.TextProperty, new Binding(control.SettingName) { Source = control.Entity, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            }
        }

        private void btnPick_Click(object sender, RoutedEventArgs e)
        {
            var picker = new ColorPicker() { Owner = Window.GetWindow(this), SelectedColor = this.tbColor.Text };
            // ShowDialog returns true only when the choice was accepted, so cancelling leaves the
            // text unchanged.
            if (picker.ShowDialog() == true)
            {
                this.tbColor.Text = picker.SelectedColor;
            }
        }
    }
}
