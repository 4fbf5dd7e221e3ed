using System;
using System.Windows;
using System.Linq;
using System.Windows.Controls;
using LannoRio.Pellalix.Designer.CommonControls;
using Pellalix.Common;
using System.Windows.Input;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Designer.Modules.FilterBuilder;
using LannoRio.Pellalix.Engine.ReportDefinition.Menu;
using LannoRio.Pellalix.Engine;
using Microsoft.Win32;
using Telerik.Windows.Controls;
using LannoRio.Pellalix.Engine.ReportDefinition.Image;

namespace LannoRio.Pellalix.Designer.UserControls
{
	public partial class ImageBuilder : UserControl
	{
		public ImageBuilder()
		{
			InitializeComponent();
			DataContextChanged += ImageBuilder_DataContextChanged;
		}

        /// <summary>
        /// Hooks the view model and locks the editor for read-only system elements; a context that
        /// is not an image view model is ignored.
        /// </summary>
        private void ImageBuilder_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var dataContext = (e.NewValue as Modules.Images.ImageBuilderViewModel);

            if (dataContext == null)
                return;

            dataContext.PropertyChanged += vModel_PropertyChanged;

            if (dataContext.IsSystemElementAndReadOnly)
            {
                // Disables every control before the information dialog appears, so nothing is
                // editable while it is open.
                Shell.DisableAllControls(this, isEnabled: false);
                new UserInfoDialog("You do not have access to edit SystemElements!", "SystemElement", UserDialogTypes.UserInformation, UserInfoDialogButton.OK);
            }
        }

        private void vModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The control takes focus as the selection changes so the properties control refocuses
            // on the new item.
            if (e.PropertyName == "SelectedElementChanging")
            {
                //focus on tbname - this will make the properties control re-focus to the new selected item
                this.Focus();
                return;
            }
        }

        private void bntOpenFolder_Click(object sender, RoutedEventArgs e)
        {
            var f = new Modules.Folders.UserControls.SelectFolderWindow(global::Pellalix.Common.PellalixEntityType.ProjectListItem)
            { Title = "Select folder", Height = 350, Width = 300 };

            // ShowDialog returns bool?; only an explicit false cancels, so a null result continues
            // to the selected-element check.
            if (f.ShowDialog() == false)
                return;

            var folder = (f.SelectedElement as global::Pellalix.Common.PellalixFolder);

            if (folder == null)
                return;

            var dataContext = this.DataContext as Modules.Images.ImageBuilderViewModel;

            if (dataContext == null)
                return;
            
            // The image view model receives the folder object itself, unlike menu groups which
            // store only the ID.
            dataContext.Folder = folder;
        }

        /// <summary>
        /// Asks for an image file and loads it, with its MIME type, into the view model; false when
        /// no file was chosen or its type is not known. Replace image and the shell's new image
        /// both open their file here.
        /// </summary>
        internal static bool OpenImageFile(Modules.Images.ImageBuilderViewModel dataContext)
        {
            //select new image
            var openFileDialog = new OpenFileDialog();
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;
            openFileDialog.DefaultExt = ".png";
            openFileDialog.Title = "Select image to upload";
            // The trailing ';' before the second '|' adds an empty pattern to the image filter.
            openFileDialog.Filter = "Image Files(*.PNG;*.JPG)|*.PNG;*.JPG;|All files (*.*)|*.*";

            if (openFileDialog.ShowDialog() == false)
                return false;

            if (string.IsNullOrEmpty(openFileDialog.FileName))
                return false;

            var provider = new Microsoft.AspNetCore.StaticFiles.FileExtensionContentTypeProvider();

            // A file whose extension has no known MIME type is not loaded, and the user is told.
            if (!provider.TryGetContentType(openFileDialog.FileName, out string contentType))
            {
                new UserInfoDialog("The type of '" + openFileDialog.SafeFileName + "' is not known.", "Unknown image type", UserDialogTypes.UserError);
                return false;
            }

            dataContext.OpenImage(openFileDialog.FileName, openFileDialog.SafeFileName, contentType);
            return true;
        }

        private void mnuReplaceImage_Click(object sender, RoutedEventArgs e)
        {
            //prompt that new id will be used
            if (new UserInfoDialog("In addition to using a new image, this will create a new ID for the image and replace all references in ReportContainers, Reports, Menus and Queries with the new ID. Do you want to continue?",
                                   "Replace image",
                                   UserDialogTypes.UserExclamation,
                                   UserInfoDialogButton.YesNo).DialogResult == false)
                return;

            var dataContext = this.DataContext as Modules.Images.ImageBuilderViewModel;

            if (dataContext == null)
                return;

            // Loads the file into the view model before the ID is swapped, so the new ID goes with
            // the new image content.
            if (!OpenImageFile(dataContext))
                return;

            //kind of does what regular IMAGE.SAVE would do except also have to save new ID
            var currentCursor = this.Cursor;
            Mouse.OverrideCursor = Cursors.Wait;
            // Returns the definition under the old ID; the view model's ImageDefinition now
            // carries the new ID and the updated references.
            var newImageDefinition = dataContext.CreateNewImageIdAndReplace();

            //delete old one, save new one
            LannoRio.Pellalix.Engine.Messages.UserControlMessages
               .RequestSaveElementMessage.Send(new LannoRio.Pellalix.Engine.Messages.ActionOnElementPayload() { ObjectToHandle = dataContext.ImageDefinition });
            // Save then add-notify must come before the delete, so references point at a saved
            // element when the old one disappears.
            LannoRio.Pellalix.Engine.Messages.UserControlMessages
                .NewElementAddedMessage.Send(new LannoRio.Pellalix.Engine.Messages.AddDeleteSaveElementPayload() { ObjectToHandle = dataContext.ImageDefinition });
            // Suppresses the delete confirmation only for this programmatic delete; reset straight
            // after so later user deletes still ask.
            Shell.DoNotAskDelete = true;
            LannoRio.Pellalix.Engine.Messages.UserControlMessages
                .RequestDeleteElementMessage.Send(new LannoRio.Pellalix.Engine.Messages.ActionOnElementPayload() { ObjectToHandle = newImageDefinition });
            Shell.DoNotAskDelete = false;

            // If any step above throws, the wait cursor stays set because there is no try/finally.
            Mouse.OverrideCursor = currentCursor;
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //we need to be the selected item in the tabcontrol
            if (e.OriginalSource == tabControl && tabItemUsage.IsSelected && this.DataContext != null)
            {
                Common.UIServices.SetBusyState();
				// Dependencies load only when the Usage tab itself is selected; SelectionChanged
				// events bubbled from inner selectors are ignored by the OriginalSource check.
				elementDependenciesControl.ElementId = (this.DataContext as Modules.Images.ImageBuilderViewModel).ID;
            }
        }

        private void ContextMenuOpened(object sender, RoutedEventArgs e)
        {
            var dataContext = this.DataContext as Modules.Images.ImageBuilderViewModel;
            if (dataContext != null && dataContext.IsSystemElementAndReadOnly)
            {
                // Only UIElement items are disabled; other item types in the menu are left as they
                // are.
                foreach (UIElement item in this.imageContextMenu.Items.OfType<UIElement>())
                    item.IsEnabled = false;
            }
        }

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
