/*
 * Hold a captured image and its metadata as plain data objects. TransactionalImage carries
 * identifiers, capture details, the image as a string and as full-size and thumbnail byte arrays,
 * and a list of ImageTag entries, each a tag ID and tag text. No logic runs beyond storing
 * properties.
 */
using System;
using System.Collections.Generic;

namespace LannoRio.Pellalix.Engine.General
{
    public class ImageTag
    {
        #region Properties

        public string TagId { get; set; }
        public string Tag { get; set; }

        public ImageTag() { }

        #endregion
    }

    public class TransactionalImage
    {
        #region Properties
        public string ImageId { get; set; }
        public string ImageName { get; set; }
        public string ImageDescription { get; set; }
        public string UUID { get; set; }
        public string UserName { get; set; }
        public string StoreId { get; set; }
        public string ChainId { get; set; }
        public string GPSPosition { get; set; }
        public string Image { get; set; }
        public DateTime? ImageTaken { get; set; }
        public string SourceApplication { get; set; }
        public string SourceApplicationVersion { get; set; }
        public DateTime? CreatedDate { get; set; }
        public byte[] ImageFullSize { get; set; }
        public byte[] ImageThumbSize { get; set; }

        /// <summary>
        /// Starts as an empty list, so tags can be added without creating one first. The setter can
        /// still replace it, null included.
        /// </summary>
        List<ImageTag> _tags = new List<ImageTag>();
        public List<ImageTag> Tags
        {
            get { return _tags; }
            set { _tags = value; }
        }

        #endregion
        public TransactionalImage() { }
    }
}
