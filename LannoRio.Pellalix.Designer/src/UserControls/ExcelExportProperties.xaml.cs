/*
 * Code-behind that only loads the XAML for the Excel export panel.
 */
using System.Windows;
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.UserControls;

public partial class ExcelExportProperties
{
    public ExcelExportProperties()
    {
        InitializeComponent();
    }
}
