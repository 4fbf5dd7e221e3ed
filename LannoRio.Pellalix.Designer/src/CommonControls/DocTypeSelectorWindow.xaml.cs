using LannoRio.Pellalix.Designer.Modules.QueryBuilder.UserControls;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace LannoRio.Pellalix.Designer.CommonControls
{
    /// <summary>
    /// Interaction logic for DocTypeSelectorWindow.xaml. Lists the doc types ("None" included) with
    /// their translation, category and description, the current one selected; after OK, DocTypeId
    /// is the ID of the chosen one (null for "None").
    /// </summary>
    public partial class DocTypeSelectorWindow : Window
    {
        private List<DocTypeSimple> _docTypes;

        public DocTypeSelectorWindow(IEnumerable<DocTypeSimple> docTypes, Dictionary<string, string> descriptionMapping, Dictionary<string, string> categoryMapping, string currentDocTypeId, string uniqueName)
        {
            InitializeComponent();
            this.Title = "Select doc type for " + uniqueName;
            // The "-1" entry is the combo boxes' "Create new..." command, not a doc type.
            _docTypes = docTypes.Where(x => x.ID != "-1").ToList();
            this.lvDocTypes.ItemsSource = _docTypes.Select(x => new
            {
                x.Name,
                x.TranslatedText,
                Category = x.ID == null ? null : categoryMapping.GetValueOrDefault(x.ID),
                Description = x.ID == null ? null : descriptionMapping.GetValueOrDefault(x.ID)
            }).ToList();
            this.lvDocTypes.SelectedIndex = _docTypes.FindIndex(x => x.ID == currentDocTypeId);
            DocTypeId = currentDocTypeId;
        }

        public string DocTypeId { get; private set; }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (this.lvDocTypes.SelectedIndex < 0)
                return;
            DocTypeId = _docTypes[this.lvDocTypes.SelectedIndex].ID;
            this.DialogResult = true;
        }
    }
}
