/*
 * Code-behind for a WPF window: the constructor's InitializeComponent call loads the XAML layout,
 * and it must run before any element named in the markup is used.
 */
using LannoRio.Pellalix.Designer.Modules.ReportBuilder.General;
using Telerik.Windows.Controls;
using System.Windows;

namespace Pellalix.Designer.Modules.ReportBuilder.General
{
    /// <summary>
    /// Interaction logic for ColumnDefinitionsWindow.xaml
    /// </summary>
    public partial class ColumnDefinitionsWindow : Window
    {
        public ColumnDefinitionsWindow()
        {
            InitializeComponent();
        }

        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }
    }
}
