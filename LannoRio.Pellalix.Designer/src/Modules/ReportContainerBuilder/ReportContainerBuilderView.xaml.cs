/*
 * A Telerik RadPane for the report container builder that cannot float. Its FileName is read from
 * a ReportContainerBuilderViewModel data context. Clicking the close image sends a ClosePane
 * message carrying this pane.
 */
using System;
using System.Windows;
using Telerik.Windows.Controls;
using LannoRio.Pellalix.Designer.Modules;
using System.Windows.Input;
using LannoRio.Pellalix.Engine.Messages.UserControlMessages;

namespace LannoRio.Pellalix.Designer.Modules.ReportContainerBuilder
{
    /// <summary>
    /// Interaction logic for ReportContainerBuilderView.xaml
    /// </summary>
    public partial class ReportContainerBuilderView : RadPane
    {
        public String FileName
        {
            get
            {
                String FileName = String.Empty;
                // When the DataContext is not that view model, FileName stays an empty string.
                ReportContainerBuilderViewModel vm = this.DataContext as ReportContainerBuilderViewModel;
                if (vm != null)
                {
                    FileName = vm.FileName;
                }
                return FileName;
            }
        }

        public ReportContainerBuilderView()
        {
            InitializeComponent();
            this.CanFloat = false;
        }

        public ReportContainerBuilderView(ReportContainerBuilderViewModel viewModel)
            : this()
        {
            DataContext = viewModel;
            // The inner builder control is given the same view model explicitly as well.
            ctrlReportContainerBuilder.DataContext = viewModel;
        }

        private void imgClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ClosePane.Send(this);
        }
    }
}
