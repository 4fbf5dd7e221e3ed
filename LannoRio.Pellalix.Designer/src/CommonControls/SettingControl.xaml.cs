using LannoRio.Pellalix.Engine.General;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using ObjectType = LannoRio.Pellalix.Engine.General.ObjectType;

namespace LannoRio.Pellalix.Designer.CommonControls
{
    /// <summary>
    /// Wraps the editor of one setting (its content: a
    /// CheckBox, TextBox or ComboBox) with Set and Clear buttons that store or remove the setting's
    /// global editor default, as UserControls.SettingControl does. A CheckBox follows IsChecked; a
    /// TextBox or ComboBox edits the property SettingName of Entity. The object type of the setting
    /// is the one named like the type of Entity (e.g. TablePresenter). It has no XAML of its own, so
    /// that the editor given as its content may carry a name in the XAML that uses it.
    /// </summary>
    public partial class SettingControl : ContentControl
    {
        public object Entity
        {
            get { return GetValue(EntityProperty); }
            set { SetValue(EntityProperty, value); }
        }
        public static readonly DependencyProperty EntityProperty = DependencyProperty.Register("Entity", typeof(object), typeof(SettingControl));

        public string SettingName
        {
            get { return (string)GetValue(SettingNameProperty); }
            set { SetValue(SettingNameProperty, value); }
        }
        public static readonly DependencyProperty SettingNameProperty = DependencyProperty.Register("SettingName", typeof(string), typeof(SettingControl));

        public bool? IsChecked
        {
            get { return (bool?)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool?), typeof(SettingControl),
                                                                      new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// A TextBox content then takes numbers only.
        /// </summary>
        public bool IsNumeric
        {
            get { return (bool)GetValue(IsNumericProperty); }
            set { SetValue(IsNumericProperty, value); }
        }
        public static readonly DependencyProperty IsNumericProperty = DependencyProperty.Register("IsNumeric", typeof(bool), typeof(SettingControl), new PropertyMetadata(false));

        /// <summary>
        /// Raised by Clear, with SettingName as the argument.
        /// </summary>
        public event EventHandler<string> SettingClearedCallback;

        public SettingControl()
        {
            Template = CreateTemplate();
        }

        /// <summary>
        /// The setting's name on the left, the Set and Clear buttons on the right, the editor
        /// between them.
        /// </summary>
        private ControlTemplate CreateTemplate()
        {
            FrameworkElementFactory panel = new FrameworkElementFactory(typeof(DockPanel));
            panel.SetValue(MarginProperty, new Thickness(2));

            FrameworkElementFactory name = new FrameworkElementFactory(typeof(TextBlock));
            name.SetValue(DockPanel.DockProperty, Dock.Left);
            name.SetValue(MinWidthProperty, 150.0);
            name.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
            name.SetBinding(TextBlock.TextProperty, new Binding("SettingName") { RelativeSource = RelativeSource.TemplatedParent });
            panel.AppendChild(name);
            panel.AppendChild(CreateButton("Clear", "Clear the default", btnClearSettingAsDefault_Click));
            panel.AppendChild(CreateButton("Set", "Set the current value as default", btnSetSettingAsDefault_Click));
            panel.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));

            return new ControlTemplate(typeof(SettingControl)) { VisualTree = panel };
        }

        private static FrameworkElementFactory CreateButton(string content, string toolTip, RoutedEventHandler click)
        {
            FrameworkElementFactory button = new FrameworkElementFactory(typeof(Button));
            button.SetValue(DockPanel.DockProperty, Dock.Right);
            button.SetValue(MarginProperty, new Thickness(2, 0, 2, 0));
            button.SetValue(ContentProperty, content);
            button.SetValue(ToolTipProperty, toolTip);
            button.AddHandler(ButtonBase.ClickEvent, click);
            return button;
        }

        /// <summary>
        /// The attributes are set before the content, so SettingName is known here.
        /// </summary>
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            switch (newContent)
            {
                case CheckBox checkBox:
                    checkBox.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsChecked") { Source = this, Mode = BindingMode.TwoWay });
                    break;
                case TextBox textBox:
                    textBox.SetBinding(TextBox.TextProperty, new Binding("Entity." + SettingName) { Source = this, Mode = BindingMode.TwoWay });
                    textBox.PreviewTextInput += TextBox_PreviewTextInput;
                    break;
                case ComboBox comboBox:
                    comboBox.SetBinding(Selector.SelectedItemProperty, new Binding("Entity." + SettingName) { Source = this, Mode = BindingMode.TwoWay });
                    break;
            }
        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (IsNumeric)
            {
                e.Handled = !e.Text.All(x => char.IsDigit(x) || x == '.' || x == ',' || x == '-');
            }
        }

        private ObjectType SettingObjectType
        {
            get
            {
                Enum.TryParse(Entity?.GetType().Name, out ObjectType objectType);
                return objectType;
            }
        }

        /// <summary>
        /// Stores the current value, typed as the property of Entity; a CheckBox whose SettingName
        /// names no property stores its IsChecked.
        /// </summary>
        private void btnSetSettingAsDefault_Click(object sender, RoutedEventArgs e)
        {
            var property = Entity?.GetType().GetProperty(SettingName);
            object value = property != null ? property.GetValue(Entity) : IsChecked;
            if (value == null)
                SetSetting<string>(null);
            else
                SetSetting((dynamic)value);
        }

        private void SetSetting<T>(T value)
        {
            ((App)App.Current).MainShell.SetToSettingsEngine<T>(value, SettingObjectType, ConfigType.EditorConfig, "GLOBAL", SettingName);
        }

        private void btnClearSettingAsDefault_Click(object sender, RoutedEventArgs e)
        {
            ((App)App.Current).MainShell.ClearInSettingsEngine(SettingObjectType, ConfigType.EditorConfig, "GLOBAL", SettingName);
            SettingClearedCallback?.Invoke(this, SettingName);
        }
    }
}
