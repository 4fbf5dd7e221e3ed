using LannoRio.Pellalix.Designer.Common;
using LannoRio.Pellalix.Engine.ElementDependencies;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.Query.State;
using LannoRio.Pellalix.Engine.ReportDefinition.TemplateGroup;
using Pellalix.Common;
using Pellalix.Common.Collections;
using Pellalix.Common.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LannoRio.Pellalix.Designer.CommonControls
{
    /// <summary>
    /// Interaction logic for ElementDependenciesControl.xaml. Shows an element's dependency tree.
    /// Setting ElementId loads the element of ElementType from the current provider (the usage view);
    /// in ImportMode the caller supplies the tree of a template as DataContext and the nodes get check
    /// boxes that choose what is imported. A double click on a filter node edits its customizations,
    /// read-only when ReadOnly is set.
    /// </summary>
    public partial class ElementDependenciesControl : UserControl
    {
        public static readonly DependencyProperty ElementTypeProperty = DependencyProperty.Register("ElementType", typeof(PellalixEntityType), typeof(ElementDependenciesControl));
        public PellalixEntityType ElementType
        {
            get { return (PellalixEntityType)GetValue(ElementTypeProperty); }
            set { SetValue(ElementTypeProperty, value); }
        }

        public static readonly DependencyProperty ImportModeProperty = DependencyProperty.Register("ImportMode", typeof(bool), typeof(ElementDependenciesControl), new PropertyMetadata(false));
        public bool ImportMode
        {
            get { return (bool)GetValue(ImportModeProperty); }
            set { SetValue(ImportModeProperty, value); }
        }

        private string _elementId;

        public ElementDependenciesControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting it (re)loads the tree of that element, unless in ImportMode.
        /// </summary>
        public string ElementId
        {
            get { return _elementId; }
            set
            {
                _elementId = value;
                if (!ImportMode && !string.IsNullOrEmpty(value))
                {
                    this.DataContext = new ObservableCollectionEx<PellalixElementNode>() { ElementDependencies.GetNode(Provider, value, ElementType) };
                    this.tvDependencies.ExpandAll();
                }
            }
        }

        public string FolderId { get; set; }

        public bool ReadOnly { get; set; }

        public TemplateCustomization LatestTemplateCustomization { get; set; }

        public bool ImportAsNew
        {
            get { return this.cbImportAsNew.IsChecked == true; }
        }

        private static global::LannoRio.Pellalix.Engine.Providers.Database.FrameworkDbProvider Provider
        {
            get { return (Application.Current as App).MainShell.CurrentProvider; }
        }

        private IEnumerable<PellalixElementNode> Nodes
        {
            get
            {
                var roots = this.DataContext as IEnumerable<PellalixElementNode>;
                return roots == null ? Enumerable.Empty<PellalixElementNode>() : roots.SelectMany(x => PellalixElementNode.GetFlattenedList(x).Keys).ToList();
            }
        }

        /// <summary>
        /// Marks which template nodes already exist in the current framework, and when and by whom
        /// they were saved there.
        /// </summary>
        public void PopulateExistingData()
        {
            foreach (var root in (IEnumerable<PellalixElementNode>)this.DataContext)
            {
                var existing = ElementDependencies.GetExistingNodeInfo(Provider, root);
                foreach (var node in PellalixElementNode.GetFlattenedList(root).Keys)
                {
                    if (existing.TryGetValue(node.Id, out var info))
                    {
                        node.Exists = info.Item1;
                        node.CurrentUpdatedDate = info.Item2;
                        node.CurrentUpdatedBy = info.Item3;
                    }
                }
            }
        }

        /// <summary>
        /// Parent links are not stored with a tree, so they are set again after loading one.
        /// </summary>
        public void SetParents()
        {
            foreach (var root in (IEnumerable<PellalixElementNode>)this.DataContext)
            {
                PellalixElementNode.SetParents(root, null);
            }
        }

        /// <summary>
        /// Selects for import the nodes that do not exist yet, and only those.
        /// </summary>
        public void SetNewAsSelected()
        {
            foreach (var node in Nodes)
            {
                node.Selected = !node.Exists;
            }
        }

        public void ExpandAll()
        {
            this.tvDependencies.ExpandAll();
        }

        /// <summary>
        /// Repeats the choices of the latest import of this template: new nodes skipped then are
        /// skipped again, existing nodes included then are included again, and the other node
        /// customizations (filter, connection) are copied onto the nodes.
        /// </summary>
        public void ApplyLatestCustomization()
        {
            if (LatestTemplateCustomization == null)
                return;

            foreach (var node in Nodes)
            {
                var customization = LatestTemplateCustomization.NodeCustomizations.FirstOrDefault(x => x.ElementId == node.Id && x.ElementType == node.Type);
                if (customization == null)
                    continue;

                foreach (var pair in customization.Customizations)
                {
                    if (pair.Name == TemplateCustomization.SkippedNew)
                        node.Selected = false;
                    else if (pair.Name == TemplateCustomization.IncludedExisting)
                        node.Selected = true;
                    else
                        node.Customizations.Add(pair);
                }
            }
        }

        /// <summary>
        /// Comments each existing MDX query whose MDX in the template differs from the current one.
        /// </summary>
        public void SetCommentsMdxQuery()
        {
            SetComments(PellalixEntityType.Query, "MDX", xml => new QueryState(xml.Deserialize<QueryDefinition>()).Mdx);
        }

        /// <summary>
        /// Comments each existing SQL query whose SQL in the template differs from the current one.
        /// </summary>
        public void SetCommentsSqlQuery()
        {
            SetComments(PellalixEntityType.DatabaseQuery, "SQL", xml => new QueryState(xml.Deserialize<DatabaseQueryDefinition>()) { InPreviewMode = true }.Sql);
        }

        private void SetComments(PellalixEntityType type, string language, Func<string, string> queryText)
        {
            foreach (var node in Nodes.Where(x => x.Type == type && x.Exists && !string.IsNullOrEmpty(x.Content)))
            {
                if (queryText(node.Content) != queryText(Provider.GetXmlFromElement(node.Id, type)))
                {
                    node.Comment = "The " + language + " differs from the existing query.";
                }
            }
        }

        private void tvDependencies_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var node = this.tvDependencies.SelectedItem as PellalixElementNode;
            if (!ImportMode || node == null || node.Type != PellalixEntityType.Filter)
                return;

            var window = new FilterCustomizerWindow(node, ReadOnly) { Owner = Window.GetWindow(this) };
            if (window.ShowDialog() == true && !ReadOnly)
            {
                node.Customizations = window.Customizations;
            }
        }
    }
}
