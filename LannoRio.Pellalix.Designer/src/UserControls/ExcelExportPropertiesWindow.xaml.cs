/*
 * A dialog that places an ExcelExportProperties panel in brdMain, with the given report as its
 * DataContext; the OK button only closes the window.
 */
using System.Windows;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;

namespace LannoRio.Pellalix.Designer.UserControls;

public partial class ExcelExportPropertiesWindow
{
    public ExcelExportPropertiesWindow(Report rep)
    {
        InitializeComponent();
        ExcelExportProperties p = new ExcelExportProperties();
        p.DataContext = rep;
        brdMain.Child = p;
    }
    
    private void btnOK_Click(object sender, RoutedEventArgs e)
    {
        this.Close();
    }

}
