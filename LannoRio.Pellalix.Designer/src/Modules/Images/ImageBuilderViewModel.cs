using LannoRio.Pellalix.Engine.Providers.Database;
using Pellalix.Common;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using Image = LannoRio.Pellalix.Engine.ReportDefinition.Image.Image;

namespace LannoRio.Pellalix.Designer.Modules.Images
{
    /// <summary>
    /// Editor view model of one image: its properties, its folder, and the picture, which can be
    /// read from a file and then saved under a new ID.
    /// </summary>
    public class ImageBuilderViewModel : BaseViewModel
    {
        private Image _imageDefinition;

        public ImageBuilderViewModel(FrameworkDbProvider provider, Image image)
        {
            FrameworkDbProvider = provider;
            _imageDefinition = image;
            _imageDefinition.PropertyChanged += ImageDefinition_PropertyChanged;
        }

        public Image ImageDefinition
        {
            get { return _imageDefinition; }
        }

        private void ImageDefinition_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ElementChangedMessages.Send(ImageDefinition, e.PropertyName);
        }

        public override string ID
        {
            get { return ImageDefinition.ID; }
        }

        public override IPellalixBaseElement PellalixBaseElement
        {
            get { return ImageDefinition; }
        }

        /// <summary>
        /// The folder chosen for the image; the image keeps the folder's ID.
        /// </summary>
        public PellalixFolder Folder
        {
            set
            {
                if (value != null && ImageDefinition.Folder != value.ID)
                {
                    ImageDefinition.Folder = value.ID;
                    RaisePropertyChanged("Folder");
                }
            }
        }

        /// <summary>
        /// True only when the image is a system element and the main shell does not allow editing
        /// system elements.
        /// </summary>
        public bool IsSystemElementAndReadOnly
        {
            get { return ImageDefinition.IsSystemElement && !(Application.Current as App).MainShell.AllowEditSystemElements; }
        }

        /// <summary>
        /// Takes the picture and its MIME type from the file. A new image is also named after the
        /// file, without its extension.
        /// </summary>
        public void OpenImage(string fileName, string safeFileName, string contentType)
        {
            ImageDefinition.Img = File.ReadAllBytes(fileName);
            ImageDefinition.MimeType = contentType;
            if (ImageDefinition.IsNew)
            {
                ImageDefinition.Name = Path.GetFileNameWithoutExtension(safeFileName);
            }
        }

        /// <summary>
        /// Gives the edited image a new ID and marks it new, so that it is saved as another image,
        /// and replaces the old ID with the new one in the framework's queries, reports, report
        /// containers and menus. Returns the image under its old ID, to be deleted.
        /// </summary>
        public Image CreateNewImageIdAndReplace()
        {
            Image oldImageDefinition = ImageDefinition.Clone() as Image;
            string newId = Guid.NewGuid().ToString();

            FrameworkDbProvider.Replace(oldImageDefinition.ID, newId);

            ImageDefinition.ID = newId;
            ImageDefinition.IsNew = true;
            RaisePropertyChanged("ID");

            return oldImageDefinition;
        }
    }
}
