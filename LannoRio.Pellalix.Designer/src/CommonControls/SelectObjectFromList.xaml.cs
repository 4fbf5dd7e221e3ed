/*
 * A list picker driven by Type. Type must be set before the window loads, because the load handler
 * reads it to choose the provider call and to build the title. Items are sorted by Name, or by ID
 * when Name is null, and selectedId is matched against each item's ID. A double click closes the
 * window with a true result only when an item is selected.
 */
using LannoRio.Pellalix.Engine.Providers.Database;
using Pellalix.Common;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LannoRio.Pellalix.Designer.CommonControls
{
    /// <summary>
    /// Interaction logic for SelectObjectFromList.xaml. Lists the objects of Type from the provider
    /// when the window opens; after OK, SelectedObject is the chosen one.
    /// </summary>
    public partial class SelectObjectFromList : Window
    {
        private FrameworkDbProvider _provider;
        private string _selectedId;

        /// <summary>
        /// selectedId, when it names a listed object, is selected at the start.
        /// </summary>
        public SelectObjectFromList(FrameworkDbProvider provider, string selectedId = null, SelectionMode selectionMode = SelectionMode.Single)
        {
            InitializeComponent();
            _provider = provider;
            _selectedId = selectedId;
            // Other selection modes are accepted, but SelectedObject reports only SelectedItem,
            // which is the first selected item.
            this.lvObjects.SelectionMode = selectionMode;
        }

        /// <summary>
        /// When left unset, Type is DocType, the enum's first member, so doc types are listed.
        /// </summary>
        public SelectObjectTypes Type { get; set; }

        public object SelectedObject
        {
            get { return this.lvObjects.SelectedItem; }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The enum name goes into the title as it stands; for example, Filter gives "Select
            // Filter".
            this.Title = "Select " + Type;
            IEnumerable<IPellalixBaseElement> objects = null;
            switch (Type)
            {
                case SelectObjectTypes.DocType:
                    objects = _provider.GetDocTypes();
                    break;
                case SelectObjectTypes.Filter:
                    objects = _provider.GetFilters();
                    break;
                case SelectObjectTypes.GlobalVariables:
                    objects = _provider.GetGlobalVariables();
                    break;
                case SelectObjectTypes.ReportContainer:
                    objects = _provider.GetReportContainers();
                    break;
                case SelectObjectTypes.Translations:
                    objects = _provider.GetTranslations();
                    break;
            }
            this.lvObjects.ItemsSource = objects.OrderBy(x => x.Name ?? x.ID).ToList();
            // When no item matches selectedId, the selection stays empty and the scroll below is
            // skipped.
            this.lvObjects.SelectedItem = this.lvObjects.Items.Cast<IPellalixBaseElement>().FirstOrDefault(x => x.ID == _selectedId);
            if (this.lvObjects.SelectedItem != null)
            {
                this.lvObjects.ScrollIntoView(this.lvObjects.SelectedItem);
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected this sets false, which closes the window with a false result
            // instead of keeping it open.
            this.DialogResult = this.lvObjects.SelectedItem != null;
        }

        private void lvObjects_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (this.lvObjects.SelectedItem != null)
            {
                this.DialogResult = true;
            }
        }
    }

    /// <summary>
    /// The kinds of objects SelectObjectFromList can list.
    /// </summary>
    public enum SelectObjectTypes
    {
        DocType,
        Filter,
        GlobalVariables,
        ReportContainer,
        Translations
    }
}
