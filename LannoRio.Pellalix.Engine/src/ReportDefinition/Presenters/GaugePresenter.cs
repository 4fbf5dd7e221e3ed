/*
 * Stores a gauge presenter's three colours as text attributes, and each one raises PropertyChanged
 * only when its text actually changes.
 */
using System.Xml.Serialization;
using Pellalix.Common;

namespace LannoRio.Pellalix.Engine.ReportDefinition.Presenters
{
    /// <summary>
    /// A gauge; its colours are colour text.
    /// </summary>
    public class GaugePresenter : BasePresenter
    {
        /// <summary>
        /// The colours start as empty strings, not null; the text is stored as given and is not
        /// parsed or checked here.
        /// </summary>
        private string _beforeTargetColor = string.Empty;
        private string _afterTargetColor = string.Empty;
        private string _arcBackgroundColor = string.Empty;

        /// <summary>
        /// Presets caption, type, stretch alignment and copy type; the colours keep their empty
        /// defaults.
        /// </summary>
        public GaugePresenter()
        {
            Caption = "Gauge";
            PresenterType = PresenterType.Gauge;
            HorizontalAlignment = "Stretch";
            VerticalAlignment = "Stretch";
            CopyType = CopyableObjectType.GaugePresenter;
        }

        [XmlAttribute("BeforeTargetColor")]
        public string BeforeTargetColor
        {
            get { return _beforeTargetColor; }
            set
            {
                // Ordinal string comparison: a change of letter case alone counts as a change and
                // is raised.
                if (_beforeTargetColor != value)
                {
                    _beforeTargetColor = value;
                    RaisePropertyChanged("BeforeTargetColor");
                }
            }
        }

        [XmlAttribute("AfterTargetColor")]
        public string AfterTargetColor
        {
            get { return _afterTargetColor; }
            set
            {
                if (_afterTargetColor != value)
                {
                    _afterTargetColor = value;
                    RaisePropertyChanged("AfterTargetColor");
                }
            }
        }

        [XmlAttribute("ArcBackgroundColor")]
        public string ArcBackgroundColor
        {
            get { return _arcBackgroundColor; }
            set
            {
                if (_arcBackgroundColor != value)
                {
                    _arcBackgroundColor = value;
                    RaisePropertyChanged("ArcBackgroundColor");
                }
            }
        }
    }
}
