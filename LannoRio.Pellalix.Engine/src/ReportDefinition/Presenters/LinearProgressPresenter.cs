/*
 * Stores a linear progress presenter, whose only setting is the name of the result column that
 * supplies its value.
 */
using System.Xml.Serialization;
using Pellalix.Common;

namespace LannoRio.Pellalix.Engine.ReportDefinition.Presenters
{
    /// <summary>
    /// A linear progress indicator showing the value of one result column.
    /// </summary>
    public class LinearProgressPresenter : BasePresenter
    {
        private string _valueColumn = string.Empty;

        /// <summary>
        /// Presets caption, type, stretch alignment and copy type.
        /// </summary>
        public LinearProgressPresenter()
        {
            Caption = "Linear Progress";
            PresenterType = PresenterType.LinearProgress;
            HorizontalAlignment = "Stretch";
            VerticalAlignment = "Stretch";
            CopyType = CopyableObjectType.LinearProgressPresenter;
        }

        [XmlAttribute("ValueColumn")]
        public string ValueColumn
        {
            get { return _valueColumn; }
            set
            {
                // Ordinal text comparison; an empty name, the default, is accepted like any other.
                if (_valueColumn != value)
                {
                    _valueColumn = value;
                    RaisePropertyChanged("ValueColumn");
                }
            }
        }
    }
}
