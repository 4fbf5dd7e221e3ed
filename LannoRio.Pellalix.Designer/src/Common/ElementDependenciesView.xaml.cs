/*
 * Hosts ElementDependenciesControl in a dialog that runs in one of two modes, chosen by the
 * constructor used. The root-node constructor leads Window_Loaded to set the control up as a
 * read-only import view: it binds a one-item collection holding the root and then runs the
 * control's setup calls in a fixed sequence. The id/type constructor only hands the element id and
 * type to the control. On OK, the control's ImportAsNew flag and folder id are copied onto the
 * window so the caller can read them once ShowDialog returns true.
 */
using LannoRio.Pellalix.Engine;
using Pellalix.Common;
using LannoRio.Pellalix.Engine.ElementDependencies;
using LannoRio.Pellalix.Engine.ReportDefinition.TemplateGroup;
using System.Transactions;
using System.Windows;

namespace LannoRio.Pellalix.Designer.Common
{
    /// <summary>
    /// Interaction logic for ElementDependenciesView.xaml
    /// </summary>
    public partial class ElementDependenciesView : Window
    {
        private string _id;
        private PellalixEntityType _type;
        private PellalixElementNode _root;
        /// <summary>
        /// Used only in import mode, where it is passed to the control before
        /// ApplyLatestCustomization runs.
        /// </summary>
        private LannoRio.Pellalix.Engine.ReportDefinition.TemplateGroup.TemplateCustomization _latestCustomization;
        private string _folderId;
        /// <summary>
        /// Set only when OK is pressed, so it stays false after Cancel.
        /// </summary>
        public bool ImportAsNew;

        public string FolderId
        {
            get { return _folderId; }
        }

        public ElementDependenciesView(string id, PellalixEntityType type)
        {
            _id = id;
            _type = type;
            this.InitializeComponent();
        }

        /// <summary>
        /// Import-mode constructor; it leaves _id and _type unset, because Window_Loaded reads them
        /// only when _root is null.
        /// </summary>
        public ElementDependenciesView(PellalixElementNode root, TemplateCustomization latestCustomization, string folder)
        {
            _root = root;
            _latestCustomization = latestCustomization;
            _folderId = folder;
            this.InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            UIServices.SetBusyState();
            // A non-null root selects import mode; otherwise the window shows dependencies for the
            // id and type.
            if (_root != null)
            {
                this.ElementDependenciesControl.ImportMode = true;
                this.ElementDependenciesControl.ReadOnly = true;
                this.ElementDependenciesControl.LatestTemplateCustomization = _latestCustomization;
                this.ElementDependenciesControl.FolderId = _folderId;
                // The control's data context is a collection, so the single root is wrapped in a
                // one-element collection.
                this.ElementDependenciesControl.DataContext = new global::Pellalix.Common.Collections.ObservableCollectionEx<PellalixElementNode>() { _root };
                ElementDependenciesControl.PopulateExistingData();
                ElementDependenciesControl.SetParents();
                ElementDependenciesControl.SetNewAsSelected();
                ElementDependenciesControl.ExpandAll();
                ElementDependenciesControl.ApplyLatestCustomization();
                ElementDependenciesControl.SetCommentsMdxQuery();
                ElementDependenciesControl.SetCommentsSqlQuery();
            }
            else
            {
                this.ElementDependenciesControl.ElementId = _id;
                this.ElementDependenciesControl.ElementType = _type;
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.ImportAsNew = this.ElementDependenciesControl.ImportAsNew;
            // Folder may have been changed in the control, and FolderId returns this copied value;
            // in id/type mode it stays null until OK.
            this._folderId = this.ElementDependenciesControl.FolderId;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }
    }
}
