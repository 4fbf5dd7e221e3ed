/*
 * Event handlers for controls defined in the report builder style dictionary. When the orientation
 * combo box loads, it is filled with every ReportOrientation value. When a layer's visibility
 * check box loads, it is disabled if the enclosing report builder's view model marks the element
 * as a read-only system element.
 */
using Pellalix.Common.Utilities;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using System.Windows;
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.Modules.ReportBuilder.General
{
    public partial class ReportBuilderStyles : ResourceDictionary
    {

        private void cbo_Loaded(object sender, RoutedEventArgs e)
        {
            ComboBox cboReportOrientation = sender as ComboBox;
            if (cboReportOrientation != null)
            {
                // Runs on each Loaded, so the list is rebuilt whenever the template is loaded
                // again.
                cboReportOrientation.ItemsSource = global::Pellalix.Common.Utilities.Utilities.EnumToList<ReportOrientation>();
            }
        }

        private void cbVisible_Loaded(object sender, RoutedEventArgs e)
        {
            CheckBox chbVisible = sender as CheckBox;
            if (chbVisible != null)
            {
                // Walks up the visual tree to the hosting ReportBuilder, whose DataContext holds
                // the read-only flag.
                UserControls.ReportBuilder rbBuilder = Functions.FindVisualParent<UserControls.ReportBuilder>(chbVisible);
                if (rbBuilder != null)
                {
                    PresenterContainerBuilderViewModel pcbBuilder = rbBuilder.DataContext as PresenterContainerBuilderViewModel;
                    Layer layer = chbVisible.DataContext as Layer;
                    if (layer != null && pcbBuilder != null)
                    {
                        // Checked only at load time, and the box is only ever disabled here, never
                        // re-enabled.
                        if (pcbBuilder.IsSystemElementAndReadOnly == true)
                        {
                            chbVisible.IsEnabled = false;
                        }
                    }
                }
            }
        }
    }
}
