using LannoRio.Pellalix.Engine.ReportDefinition.Common;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using Pellalix.Common;
using Pellalix.Common.Utilities;
using System.Windows;
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// The widths of the table column definition that is its DataContext: the size, the size in
    /// the app when it differs, the minimum and maximum widths and the print and Excel widths.
    /// </summary>
    public partial class ColumnWidthProperties : UserControl
    {
        public ColumnWidthProperties()
        {
            InitializeComponent();
            cboSizeType.ItemsSource = Utilities.EnumToList<ReportGridLengthType>();
            cboAppSizeType.ItemsSource = Utilities.EnumToList<ReportGridLengthType>();
        }

        /// <summary>
        /// The app width is overridden when the definition has one of its own.
        /// </summary>
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            TableColumnDefinition definition = DataContext as TableColumnDefinition;
            cbOverrideAppWidth.IsChecked = definition != null && definition.SizeDefinitionApp != null;
        }

        /// <summary>
        /// Checking gives the definition an app width, a copy of its size; unchecking removes it.
        /// </summary>
        private void cbOverrideAppWidth_Checked(object sender, RoutedEventArgs e)
        {
            TableColumnDefinition definition = DataContext as TableColumnDefinition;
            if (definition == null)
            {
                return;
            }
            if (cbOverrideAppWidth.IsChecked == true && definition.SizeDefinitionApp == null)
            {
                definition.SizeDefinitionApp = new LayoutSize { Type = definition.SizeDefinition.Type, Size = definition.SizeDefinition.Size };
            }
            else if (cbOverrideAppWidth.IsChecked != true && definition.SizeDefinitionApp != null)
            {
                definition.SizeDefinitionApp = null;
            }
        }
    }
}
