/*
 * Code-behind for a menu group's properties panel. Its folder button opens a folder picker limited
 * to project list items and stores the chosen folder's ID on the MenuGroup held in the
 * DataContext. On load, the name box takes focus.
 */
using Pellalix.Common;
using LannoRio.Pellalix.Engine.ReportDefinition.Menu;
using System.Windows;
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.UserControls
{
	public partial class MenuGroupProperties : UserControl
	{
		public MenuGroupProperties()
		{
			InitializeComponent();
		}

        private void bntOpenFolder_Click(object sender, RoutedEventArgs e)
        {
            var f = new Modules.Folders.UserControls.SelectFolderWindow(PellalixEntityType.ProjectListItem)
            { Title = "Select folder", Height = 350, Width = 300 };

            if (f.ShowDialog() == false)
                return;

            var folder = (f.SelectedElement as PellalixFolder);

            if (folder == null)
                return;

            // A cancelled dialog, a selection that is not a folder, or a DataContext that is not a
            // MenuGroup each leave the group unchanged.
            var menuGroup = this.DataContext as MenuGroup;

            if (menuGroup == null)
                return;

            // Only the folder's ID is stored on the group, not the folder object.
            menuGroup.Folder = folder.ID;
        }

        /// <summary>
        /// A name wrapped in &lt;&lt; and &gt;&gt; is selected whole so typing replaces it. Any
        /// other name keeps its text, with the caret at its end.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            //focus on first item
            tbName.Focus();

            //if name text box starts with "<<" and ends with ">>" - select all the text
            if (tbName.Text.StartsWith("<<") && tbName.Text.EndsWith(">>"))
                tbName.SelectAll();
            else
                tbName.CaretIndex = tbName.Text.Length;
        }
    }
}
