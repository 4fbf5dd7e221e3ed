/*
 * Defines a radial progress presenter that names one result column by its text; the constructor
 * sets base presenter defaults and the setter notifies only on change.
 */
using System.Xml.Serialization;
using Pellalix.Common;

namespace LannoRio.Pellalix.Engine.ReportDefinition.Presenters
{
    /// <summary>
    /// A radial progress indicator showing the value of one result column.
    /// </summary>
    public class RadialProgressPresenter : BasePresenter
    {
        /// <summary>
        /// Starts empty rather than null, so a presenter with no column chosen still serializes the
        /// attribute as an empty string.
        /// </summary>
        private string _valueColumn = string.Empty;

        public RadialProgressPresenter()
        {
            Caption = "Radial Progress";
            PresenterType = PresenterType.RadialProgress;
            HorizontalAlignment = "Stretch";
            VerticalAlignment = "Stretch";
            CopyType = CopyableObjectType.RadialProgressPresenter;
        }

        [XmlAttribute("ValueColumn")]
        public string ValueColumn
        {
            get { return _valueColumn; }
            set
            {
                if (_valueColumn != value)
                {
                    _valueColumn = value;
                    RaisePropertyChanged("ValueColumn");
                }
            }
        }
    }
}
