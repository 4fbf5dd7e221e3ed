using LannoRio.Pellalix.Engine.ReportDefinition.ResultSections;
using System.Windows;
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Shows the result section that is its DataContext and edits it in the sectionizer: a row
    /// or a column section, after the section's Source. Edits are made on a copy and written back
    /// only on Ok.
    /// </summary>
    public partial class ResultSectionContainer : UserControl
    {
        public ResultSectionContainer()
        {
            InitializeComponent();
        }

        private void btnOpenSectionizer_Click(object sender, RoutedEventArgs e)
        {
            ResultSection section = this.DataContext as ResultSection;
            if (section == null)
            {
                return;
            }

            bool columnModus = section.Source == SectionSource.Column;
            var sectionizer = new ResultSectionizerWindow()
            {
                IsColumnSectionEnabled = false,
                IsRowSectionEnabled = false,
                ShowSliceTypeAndHierarchy = false,
            };
            if (!sectionizer.SetSection(section, columnModus))
            {
                return;
            }
            sectionizer.Height = 600;
            sectionizer.Width = 900;
            sectionizer.Owner = (Application.Current as App).MainShell;

            if (sectionizer.ShowDialog() == true)
            {
                section.CopySectionValues(columnModus ? sectionizer.ResultSlice.ColumnSection : sectionizer.ResultSlice.RowSection);
            }
        }
    }
}
