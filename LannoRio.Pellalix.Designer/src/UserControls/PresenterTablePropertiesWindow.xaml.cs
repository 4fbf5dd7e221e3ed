/*
 * Dialog window with two bindable dependency properties, a master-settings flag defaulting to
 * false and a usage value defaulting to UsageType.parent. The constructor sets the usage before
 * the markup loads, and the OK handler ends the dialog with a true result.
 */
using Pellalix.Common;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for PresenterTablePropertiesWindow.xaml
    /// </summary>
    public partial class PresenterTablePropertiesWindow : Window
    {
        public static readonly DependencyProperty MasterSettingsModeProperty =
            DependencyProperty.Register("MasterSettingsMode", typeof(bool), typeof(PresenterTablePropertiesWindow), new PropertyMetadata(false));

        public bool MasterSettingsMode
        {
            get => (bool)GetValue(MasterSettingsModeProperty);
            set => SetValue(MasterSettingsModeProperty, value);
        }

        /// <summary>
        /// Registered under the name "Usage" so it matches the CLR wrapper below; the default of
        /// UsageType.parent applies when nothing sets it.
        /// </summary>
        public static readonly DependencyProperty UsagesProperty =
            DependencyProperty.Register("Usage", typeof(UsageType), typeof(PresenterTablePropertiesWindow), new PropertyMetadata(UsageType.parent));

        public UsageType Usage
        {
            get => (UsageType)GetValue(UsagesProperty);
            set => SetValue(UsagesProperty, value);
        }

        public PresenterTablePropertiesWindow(UsageType usage = UsageType.parent)
        {
            // Set before InitializeComponent so bindings created while loading the markup read the
            // caller's value instead of the default.
            Usage = usage;
            this.InitializeComponent();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // A true DialogResult is what ShowDialog returns to the caller, marking the dialog as
            // confirmed.
            this.DialogResult = true;
            this.Close();
        }

        private void me_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }
    }
}
