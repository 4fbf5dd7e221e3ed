using LannoRio.Pellalix.Designer.CommonControls;
using LannoRio.Pellalix.Designer.Modules.SolutionBrowser;
using LannoRio.Pellalix.Engine.Messages;
using LannoRio.Pellalix.Engine.Messages.UserControlMessages;
using Pellalix.Common;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls.TreeView;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for SolutionBrowser.xaml: the framework's folders and elements as a tree.
    /// A double click opens an element, dragging one starts a drag with a DragRequest for it under
    /// "DraggedData" (and the tree's drag options), and the context menu adds or changes folders.
    /// </summary>
    public partial class SolutionBrowser : UserControl
    {
        private Point _dragStart;

        public SolutionBrowser()
        {
            InitializeComponent();
            SearchInElement.Register(this, OnSearchInElement);
        }

        private SolutionBrowserViewModel ViewModel
        {
            get { return DataContext as SolutionBrowserViewModel; }
        }

        private void tvSolution_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            IPellalixBaseElement element = tvSolution.SelectedItem as IPellalixBaseElement;
            if (element == null || element is PellalixFolder)
            {
                return;
            }
            RequestOpenElementMessage.Send(new ActionOnElementPayload { ObjectToHandle = element });
        }

        private void tvSolution_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _dragStart = e.GetPosition(tvSolution);
        }

        private void tvSolution_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            IPellalixBaseElement element = Functions.GetDraggedTreeItem(tvSolution, e, _dragStart) as IPellalixBaseElement;
            if (element == null || element is PellalixFolder)
                return;

            // The element goes both as a DragRequest under "DraggedData" and as a tree's drag
            // options, the two forms the editors' drop handlers read.
            DataObject data = new DataObject("DraggedData", new DragRequest() { Item = element });
            data.SetData(TreeViewDragDropOptions.Key, new TreeViewDragDropOptions { DraggedItems = new object[] { element } });
            DragDrop.DoDragDrop(tvSolution, data, DragDropEffects.Copy);
        }

        /// <summary>
        /// A new folder under the selected folder, or at the top when no folder is selected; it is
        /// saved when its properties dialog is confirmed.
        /// </summary>
        private void miNewFolder_Click(object sender, RoutedEventArgs e)
        {
            PellalixFolder parent = tvSolution.SelectedItem as PellalixFolder;
            PellalixFolder folder = new PellalixFolder { Caption = "New folder", IsNew = true };
            if (parent != null)
            {
                folder.Folder = parent.ID;
                folder.ParentFolder = parent;
            }

            if (!EditAndSaveFolder(folder))
            {
                return;
            }
            if (parent != null)
            {
                parent.AddFolder(folder);
            }
            else
            {
                ViewModel.FoldersViewModel.RootElements.Add(folder);
            }
        }

        /// <summary>
        /// The dialog edits a copy, so that Cancel or a failed save leaves the folder in the tree
        /// as it was; a saved caption and default folder are taken over.
        /// </summary>
        private void miFolderProperties_Click(object sender, RoutedEventArgs e)
        {
            PellalixFolder folder = tvSolution.SelectedItem as PellalixFolder;
            PellalixFolder copy = folder == null ? null : folder.Clone() as PellalixFolder;
            if (copy != null && EditAndSaveFolder(copy))
            {
                folder.Caption = copy.Caption;
                folder.DefaultFolder = copy.DefaultFolder;
                folder.IsDirty = false;
            }
        }

        /// <summary>
        /// A right click selects the node under it, so that the context menu acts on that node.
        /// </summary>
        private void tvSolution_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem container = Functions.FindVisualParent<TreeViewItem>(e.OriginalSource as DependencyObject);
            if (container != null)
            {
                container.IsSelected = true;
            }
        }

        private bool EditAndSaveFolder(PellalixFolder folder)
        {
            if (ViewModel == null || new FolderProperties { DataContext = folder }.ShowDialog() != true)
            {
                return false;
            }
            if (!ViewModel.FrameworkDbProvider.SaveFolder(folder))
            {
                new UserInfoDialog("Could not save the folder '" + folder.Caption + "'." + System.Environment.NewLine + ViewModel.FrameworkDbProvider.SQLErrorMessage, "Save failed", UserDialogTypes.UserError);
                return false;
            }
            folder.IsNew = false;
            folder.IsDirty = false;
            return true;
        }

        /// <summary>
        /// Shows the element with this ID: its folders are expanded from the top down, so that each
        /// level's items exist, and the element is selected.
        /// </summary>
        private void OnSearchInElement(string id)
        {
            IPellalixBaseElement element = ViewModel == null ? null : ViewModel.FoldersViewModel.GetElement(id);
            if (element == null)
            {
                return;
            }

            List<object> path = new List<object> { element };
            for (PellalixFolder folder = ViewModel.FoldersViewModel.GetFolder(element.Folder); folder != null; folder = folder.ParentFolder)
            {
                path.Insert(0, folder);
            }

            ItemsControl parent = tvSolution;
            foreach (object item in path)
            {
                parent.UpdateLayout();
                TreeViewItem container = parent.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                if (container == null)
                {
                    return;
                }
                container.IsExpanded = true;
                parent = container;
            }
            ((TreeViewItem)parent).IsSelected = true;
            ((TreeViewItem)parent).BringIntoView();
        }
    }
}
