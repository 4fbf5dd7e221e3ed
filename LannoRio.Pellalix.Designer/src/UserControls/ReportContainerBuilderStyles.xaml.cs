using LannoRio.Pellalix.Engine.ReportDefinition.Containers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for ReportContainerBuilderStyles.xaml
    /// </summary>
    public partial class ReportContainerBuilderStyles : ResourceDictionary
    {

        /// <summary>
        /// Shared by both templates, so the DataContext is either a ReportGroupItem or a ReportLink
        /// and at most one branch acts. Positions move in steps of 15, e.g. 45 becomes 30; a
        /// position of -1 is left unchanged.
        /// </summary>
        private void imgUp_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var bindedObject = (sender as Image)?.DataContext as ReportGroupItem;

            // Move group item within a report, so Position is changed
            if (bindedObject != null && bindedObject.GroupPosition != -1)        
                bindedObject.GroupPosition = bindedObject.GroupPosition - 15;
            
            // Move report within a multi report
            var report = (sender as Image)?.DataContext as ReportLink;

            // Move report item container, thus report item position
            if (report != null && report.MultiReportLinkPosition != -1)
                report.MultiReportLinkPosition = report.MultiReportLinkPosition - 15;
        }

        /// <summary>
        /// Mirror of the up handler: a position of 30 becomes 45, and -1 is left unchanged.
        /// </summary>
        private void imgDown_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var bindedObject = (sender as Image)?.DataContext as ReportGroupItem;

            // Move group item within a report, so Position is changed
            if (bindedObject != null && bindedObject.GroupPosition != -1)
                bindedObject.GroupPosition = bindedObject.GroupPosition + 15;

            // Move report within a multi report 
            var report = (sender as Image)?.DataContext as ReportLink;

            // Move report item container, thus report item position
            if (report != null && report.MultiReportLinkPosition != -1)
                report.MultiReportLinkPosition = report.MultiReportLinkPosition + 15;
        }
    }
}
