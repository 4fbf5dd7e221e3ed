using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using LannoRio.Pellalix.Engine.ReportDefinition.ResultSections;
using LannoRio.Pellalix.Engine.Result;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// The column definitions of the table presenter that is its DataContext, next to the columns
    /// of the report's query result: a double-clicked result column gets a definition that
    /// matches it by its query member, unless one does already.
    /// </summary>
    public partial class ColumnDefinitionsWithQuery : UserControl
    {
        public ColumnDefinitionsWithQuery()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stops following the report's builder; calling it again does nothing more.
        /// </summary>
        public void Cleanup()
        {
            ctrlQueryResult.PresenterContainerBuilderViewModel = null;
        }

        private void ctrlQueryResult_QueryResultChangedCallback(object sender, QueryResult queryResult)
        {
            lbQueryColumns.ItemsSource = queryResult.Columns;
        }

        private void lbQueryColumns_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            TablePresenter presenter = DataContext as TablePresenter;
            QueryColumn column = lbQueryColumns.SelectedItem as QueryColumn;
            if (presenter == null || column == null)
            {
                return;
            }
            if (presenter.TableColumnDefinitions.Any(x => x.MatchSection.SectionIdentificationMode == SectionIdentificationMode.QueryMember && x.MatchSection.SectionIdentificationQuery == column.UniqueName))
            {
                return;
            }
            TableColumnDefinition definition = new TableColumnDefinition { Caption = column.Caption };
            definition.MatchSection.SectionIdentificationMode = SectionIdentificationMode.QueryMember;
            definition.MatchSection.SectionIdentificationQuery = column.UniqueName;
            presenter.TableColumnDefinitions.Add(definition);
        }
    }
}
