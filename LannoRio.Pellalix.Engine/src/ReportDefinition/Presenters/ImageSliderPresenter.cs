/*
 * Keeps an image slider presenter's settings: where its images come from, which tags filter them,
 * text sizes for the slider and its pop-up, and the tooltip and info box templates. Every setter
 * stores the value and raises PropertyChanged under its own name only when the value differs. The
 * two reset methods set their template back to Standard through the setter, which is also the
 * value a new presenter starts with.
 */
using System.Xml.Serialization;
using Pellalix.Common;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;

namespace LannoRio.Pellalix.Engine.ReportDefinition.Presenters
{
    /// <summary>
    /// A slider over images from one source, filtered by tags, with a pop-up, tooltip and info box.
    /// </summary>
    public class ImageSliderPresenter : BasePresenter
    {
        /// <summary>
        /// Defaults: images come from the database source and both templates are Standard; the text
        /// fields start empty rather than null.
        /// </summary>
        private GraphicSourceType _sourceType = GraphicSourceType.Database;
        private string _tag = string.Empty;
        /// <summary>
        /// Sizes are kept as text, not numbers, and are not parsed or checked here.
        /// </summary>
        private string _width = string.Empty;
        private string _height = string.Empty;
        private string _popUpWidth = string.Empty;
        private string _popUpHeight = string.Empty;
        private ImageSliderTooltipTemplate _tooltipTemplate = ImageSliderTooltipTemplate.Standard;
        private ImageSliderInfoboxTemplate _infoboxTemplate = ImageSliderInfoboxTemplate.Standard;

        public ImageSliderPresenter()
        {
            Caption = "Image Slider";
            PresenterType = PresenterType.ImageSlider;
            HorizontalAlignment = "Stretch";
            VerticalAlignment = "Stretch";
            CopyType = CopyableObjectType.ImageSliderPresenter;
        }

        [XmlAttribute("SourceType")]
        public GraphicSourceType SourceType
        {
            get { return _sourceType; }
            set
            {
                if (_sourceType != value)
                {
                    _sourceType = value;
                    RaisePropertyChanged("SourceType");
                }
            }
        }

        /// <summary>
        /// The selected tags, separated by ", ".
        /// </summary>
        [XmlAttribute("Tag")]
        public string Tag
        {
            get { return _tag; }
            set
            {
                // Compared by string value, so re-entering the same tag list raises nothing, while
                // listing the same tags in a different order counts as a change.
                if (_tag != value)
                {
                    _tag = value;
                    RaisePropertyChanged("Tag");
                }
            }
        }

        [XmlAttribute("Width")]
        public string Width
        {
            get { return _width; }
            set
            {
                if (_width != value)
                {
                    _width = value;
                    RaisePropertyChanged("Width");
                }
            }
        }

        [XmlAttribute("Height")]
        public string Height
        {
            get { return _height; }
            set
            {
                if (_height != value)
                {
                    _height = value;
                    RaisePropertyChanged("Height");
                }
            }
        }

        /// <summary>
        /// The pop-up's own size, kept apart from the Width and Height of the slider itself.
        /// </summary>
        [XmlAttribute("PopUpWidth")]
        public string PopUpWidth
        {
            get { return _popUpWidth; }
            set
            {
                if (_popUpWidth != value)
                {
                    _popUpWidth = value;
                    RaisePropertyChanged("PopUpWidth");
                }
            }
        }

        [XmlAttribute("PopUpHeight")]
        public string PopUpHeight
        {
            get { return _popUpHeight; }
            set
            {
                if (_popUpHeight != value)
                {
                    _popUpHeight = value;
                    RaisePropertyChanged("PopUpHeight");
                }
            }
        }

        /// <summary>
        /// Written as an XML attribute holding the enum member name.
        /// </summary>
        [XmlAttribute("TooltipTemplate")]
        public ImageSliderTooltipTemplate TooltipTemplate
        {
            get { return _tooltipTemplate; }
            set
            {
                if (_tooltipTemplate != value)
                {
                    _tooltipTemplate = value;
                    RaisePropertyChanged("TooltipTemplate");
                }
            }
        }

        [XmlAttribute("InfoboxTemplate")]
        public ImageSliderInfoboxTemplate InfoboxTemplate
        {
            get { return _infoboxTemplate; }
            set
            {
                if (_infoboxTemplate != value)
                {
                    _infoboxTemplate = value;
                    RaisePropertyChanged("InfoboxTemplate");
                }
            }
        }

        /// <summary>
        /// Puts the tooltip back to the standard template.
        /// </summary>
        public void ResetTooltipTemplate()
        {
            // Goes through the setter, so no change is raised when the tooltip is already
            // Standard.
            TooltipTemplate = ImageSliderTooltipTemplate.Standard;
        }

        /// <summary>
        /// Puts the info box back to the standard template.
        /// </summary>
        public void ResetInfoboxTemplate()
        {
            // Works like ResetTooltipTemplate for the info box; the tooltip template is left
            // untouched.
            InfoboxTemplate = ImageSliderInfoboxTemplate.Standard;
        }
    }
}
