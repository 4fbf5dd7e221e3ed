using LannoRio.Pellalix.Designer.Modules.TileTemplateBuilder;
using LannoRio.Pellalix.Designer.UserControls;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using LannoRio.Pellalix.Engine.Result;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace LannoRio.Pellalix.Designer.Modules.ReportBuilder.General
{
    /// <summary>
    /// The column definitions of the table presenter that is its DataContext: the list, a new,
    /// removed or moved definition, the ones generated from the report's query, and the caption,
    /// match section and widths of the selected one.
    /// </summary>
    public partial class ColumnDefinitions : UserControl
    {
        public ColumnDefinitions()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The builder of the report in the selected editor pane, or of the report a tile
        /// template in that pane is previewed with; null when there is no such report.
        /// </summary>
        public static ReportBuilderViewModel GetReportBuilderViewModel()
        {
            Shell shell = (Application.Current as App)?.MainShell;
            object viewModel = (shell?.paneGroupDocumentHost.SelectedItem as RadPane)?.DataContext;
            return viewModel as ReportBuilderViewModel ?? (viewModel as TileTemplateBuilderViewModel)?.GetReportBuilderViewModel();
        }

        /// <summary>
        /// The result of the selected report's query with the given column alternative axis (a
        /// blank ID for the report's own result); null when no report is selected.
        /// </summary>
        public static QueryResult GetQueryResult(string axisId)
        {
            ReportBuilderViewModel viewModel = GetReportBuilderViewModel();
            return viewModel == null ? null : viewModel.GetQueryResult(axisId);
        }

        private TablePresenter Presenter
        {
            get { return DataContext as TablePresenter; }
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            if (Presenter == null)
            {
                return;
            }
            TableColumnDefinition definition = new TableColumnDefinition { Caption = "/" };
            Presenter.TableColumnDefinitions.Add(definition);
            lbColumns.SelectedItem = definition;
        }

        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            TableColumnDefinition definition = lbColumns.SelectedItem as TableColumnDefinition;
            if (Presenter != null && definition != null)
            {
                Presenter.TableColumnDefinitions.Remove(definition);
            }
        }

        private void btnUp_Click(object sender, RoutedEventArgs e)
        {
            Move(-1);
        }

        private void btnDown_Click(object sender, RoutedEventArgs e)
        {
            Move(1);
        }

        /// <summary>
        /// Moves the selected definition one place; nothing moves past either end.
        /// </summary>
        private void Move(int step)
        {
            TableColumnDefinition definition = lbColumns.SelectedItem as TableColumnDefinition;
            if (Presenter == null || definition == null)
            {
                return;
            }
            int index = Presenter.TableColumnDefinitions.IndexOf(definition);
            int newIndex = index + step;
            if (newIndex < 0 || newIndex >= Presenter.TableColumnDefinitions.Count)
            {
                return;
            }
            Presenter.TableColumnDefinitions.Move(index, newIndex);
            lbColumns.SelectedItem = definition;
        }

        /// <summary>
        /// Adds a definition for each column of the report's query result, in the way chosen in
        /// the AutoGenerateColumns dialog.
        /// </summary>
        private void btnGenerate_Click(object sender, RoutedEventArgs e)
        {
            if (Presenter == null || Presenter.ReportDefinitionReference == null)
            {
                return;
            }
            AutoGenerateColumns window = new AutoGenerateColumns { Presenter = Presenter, Owner = (Application.Current as App).MainShell };
            window.ShowDialog();
        }
    }
}
