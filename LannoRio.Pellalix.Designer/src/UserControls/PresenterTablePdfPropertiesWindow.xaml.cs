using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using System.Windows;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// The print (PDF) widths of a table presenter and of its columns. In master settings mode
    /// the table's print width is edited with Set and Clear of its global default.
    /// </summary>
    public partial class PresenterTablePdfPropertiesWindow : Window
    {
        public static readonly DependencyProperty MasterSettingsModeProperty =
            DependencyProperty.Register(nameof(MasterSettingsMode), typeof(bool), typeof(PresenterTablePdfPropertiesWindow), new PropertyMetadata(false, MasterSettingsModeChangedCallback));

        public PresenterTablePdfPropertiesWindow(TablePresenter tablePresenter)
        {
            InitializeComponent();
            DataContext = tablePresenter;
            ShowMode();
        }

        public bool MasterSettingsMode
        {
            get => (bool)GetValue(MasterSettingsModeProperty);
            set => SetValue(MasterSettingsModeProperty, value);
        }

        private static void MasterSettingsModeChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as PresenterTablePdfPropertiesWindow)?.ShowMode();
        }

        private void ShowMode()
        {
            scPrintWidth.Visibility = MasterSettingsMode ? Visibility.Visible : Visibility.Collapsed;
            dpPrintWidth.Visibility = MasterSettingsMode ? Visibility.Collapsed : Visibility.Visible;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
