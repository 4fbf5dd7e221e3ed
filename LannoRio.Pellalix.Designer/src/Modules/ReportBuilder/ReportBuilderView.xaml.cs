using LannoRio.Pellalix.Engine.Messages.UserControlMessages;
using Telerik.Windows.Controls;

namespace LannoRio.Pellalix.Designer.Modules.ReportBuilder
{
    /// <summary>
    /// Interaction logic for ReportBuilderView.xaml
    /// </summary>
    public partial class ReportBuilderView : RadPane
    {
        /// <summary>
        /// The inner ReportBuilder control shares this pane's view model, so its bindings resolve
        /// against the same ReportBuilderViewModel.
        /// </summary>
        public ReportBuilderView(ReportBuilderViewModel vm)
        {
            InitializeComponent();

            this.DataContext = vm;
            this.ctrlReportBuilder.DataContext = this.DataContext;
        }

        /// <summary>
        /// The pane itself is sent with the message as the one to close.
        /// </summary>
        private void imgClose_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ClosePane.Send(this);
        }
    }
}
