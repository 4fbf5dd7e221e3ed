/*
 * Preview cell in the report builder that reflects the selection state of one column and one row
 * definition. Assigning Column or Row subscribes to that definition's PropertyChanged. On any
 * IsSelected change, the border is highlighted when either definition is selected and cleared when
 * neither is.
 */
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Media;

namespace LannoRio.Pellalix.Designer.Modules.ReportBuilder.General
{
    /// <summary>
    /// Interaction logic for ReportPreviewElement.xaml
    /// </summary>
    public partial class ReportPreviewElement : UserControl
    {
        private ColDef _column;
        public ColDef Column
        {
            get
            {
                return _column;
            }
            set
            {
                _column = value;
                // Each assignment adds the handler to the new definition, so both Row and Column
                // must be set before either raises IsSelected, since the handler reads both.
                _column.PropertyChanged += elem_PropertyChanged;
            }
        }
        private RowDef _row;
        public RowDef Row
        {
            get
            {
                return _row;
            }
            set
            {
                _row = value;
                _row.PropertyChanged += elem_PropertyChanged;
            }
        }

        public ReportPreviewElement()
        {
            InitializeComponent();
        }

        private void elem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property changes are ignored; only selection affects the look.
            if (e.PropertyName == "IsSelected")
            {
                // For example, a selected row with an unselected column still highlights, giving
                // the fixed background and 2-unit left and right borders.
                if (Row.IsSelected || Column.IsSelected)
                {
                    brdElement.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFEBA5"));
                    brdElement.BorderThickness = new Thickness(2, 0, 2, 0);
                }
                else
                {
                    // When neither is selected, the background becomes transparent and all border
                    // widths are 0.
                    brdElement.Background = Brushes.Transparent;
                    brdElement.BorderThickness = new Thickness(0);
                }
            }
        }

    }
}
