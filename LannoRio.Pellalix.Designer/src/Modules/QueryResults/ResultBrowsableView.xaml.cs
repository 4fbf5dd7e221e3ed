/*
 * WPF docking pane that shows the browsable grid of query results and exports that grid to Excel.
 * Both constructors subscribe it to the query-executed and DAX-query-executed messages, and each
 * message selects the pane and stores the query definition ID. Clicking the Excel image asks for a
 * file name. When the grid has no table presenter, it looks up a report that uses the stored
 * query. It then passes that report, or null, to the grid's ToExcel. Failures are shown in a
 * dialog, and on success the saved file is opened with the shell.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using LannoRio.Pellalix.Engine.Messages;
using Microsoft.Win32;
using LannoRio.Pellalix.Designer.CommonControls;
using System.IO;
using System.Diagnostics;
using LannoRio.Pellalix.Engine.Messages.UserControlMessages;

namespace LannoRio.Pellalix.Designer.Modules.QueryResults
{
    public partial class ResultBrowsableView : RadPane
    {
        /// <summary>
        /// Set only by the two message handlers and read during export. It stays null until the
        /// first message arrives.
        /// </summary>
        private string QueryDefinitionID
        {
            get;
            set;
        }

        public ResultBrowsableView() 
        {
           
            InitializeComponent();
            // Subscribing in the parameterless constructor means the view-model constructor, which
            // chains to it, subscribes too.
            QueryExecutedMessage.Register(this, OnQueryExecuted);
            DaxQueryExecutedMessage.Register(this, OnDaxQueryExecuted);
        }

        public ResultBrowsableView(ResultBrowsableViewModel viewModel)
            : this()
        { 
            this.DataContext = viewModel;
            // The grid gets the same view model explicitly as its own DataContext.
            this.queryResultsGrid.DataContext = viewModel;
        }

        public void OnQueryExecuted(QueryExecutedPayload Payload)
        {
            // Selecting the pane brings the results to the front whenever a query finishes.
            this.IsSelected = true;
            this.QueryDefinitionID = Payload.QueryDefinitionID;
        }

        public void OnDaxQueryExecuted(DaxQueryExecutedPayload Payload)
        {
            this.IsSelected = true;
            this.QueryDefinitionID = Payload.QueryDefinitionID;
        }

        #region Export
        private void imgExcel_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Hover feedback: the image is fully opaque under the mouse and half transparent (0.5)
            // otherwise.
            imgExcel.Opacity = 1.0;
        }

        private void imgExcel_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            imgExcel.Opacity = 0.5;
        }

        private void imgExcel_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // An empty grid exits before any dialog is shown.
            if (!queryResultsGrid.TheGrid.HasItems)
            {
                return;
            }

            SaveFileDialog saveFileDlg = new SaveFileDialog();
            saveFileDlg.FileName = "";
            saveFileDlg.DefaultExt = "xlsx";
            saveFileDlg.Filter = "Excel files (*.xlsx)|*.xlsx";
            saveFileDlg.FilterIndex = 1;
            // With OverwritePrompt off, choosing an existing file gives no confirmation prompt.
            saveFileDlg.OverwritePrompt = false;
            // ShowDialog returns a nullable bool, and only an explicit false cancels the export.
            if (saveFileDlg.ShowDialog() == false) return;
            bool success = false;

            try
            {
                Engine.ReportDefinition.ReportEntities.Report report = null;
                // The report is looked up only when the ID differs from the empty string and the
                // grid has no table presenter. Otherwise report stays null when passed to ToExcel.
                if (this.QueryDefinitionID != String.Empty && queryResultsGrid.GetTablePresenter() == null)
                {
                    App app = App.Current as App;
                    List<string> reportSources = app.MainShell.CurrentProvider.GetReportsWithQuery(QueryDefinitionID);
                    //Finding reports with more reportsources not supported
                    if (reportSources.Count > 0)
                    {
                        // For example, if two reports use the query, only reportSources[0] is
                        // loaded and passed on.
                        report = app.MainShell.CurrentProvider.GetReport(reportSources[0]);
                    }
                }
                success = queryResultsGrid.ToExcel(saveFileDlg.FileName, report);
            }
            catch (Exception ex)
            {
                // An exception shows the dialog with its details and returns, so the file is never
                // opened.
                new UserInfoDialog(ex, "An error occurred during export to Excel.", "Export to Excel failed");
                return;
            }

            // A false result from ToExcel is reported as a user error with only an OK button.
            if (!success)
            {
                new UserInfoDialog("An error occurred during export to Excel.", "Export to Excel failed"
                    , UserDialogTypes.UserError, UserInfoDialogButton.OK);
                return;
            }
            else
            {
                if (System.IO.File.Exists(saveFileDlg.FileName))
                {
                    // UseShellExecute opens the file in whatever application the system associates
                    // with .xlsx. This happens only if the file exists on disk.
                    Process.Start(new ProcessStartInfo(saveFileDlg.FileName) { UseShellExecute = true });
                }
            }
        }
        #endregion
    }


    


}
