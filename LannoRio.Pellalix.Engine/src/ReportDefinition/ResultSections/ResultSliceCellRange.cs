/*
 * Holds the four integer bounds of a rectangular block of cells, serialized as XML elements named
 * after the properties, and can copy itself.
 */
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.ReportDefinition.ResultSections
{
    public class ResultSliceCellRange
    {
        #region Properties
        [XmlElement("LeftColumn")]
        public int LeftColumn { get; set; }

        [XmlElement("RightColumn")]
        public int RightColumn { get; set; }

        [XmlElement("TopRow")]
        public int TopRow { get; set; }

        [XmlElement("BottomRow")]
        public int BottomRow { get; set; }
        #endregion

        #region Methods
        public ResultSliceCellRange Clone()
        {
            // Every member is an int, so this shallow copy shares nothing with the source.
            return this.MemberwiseClone() as ResultSliceCellRange;
        }
        #endregion
    }
}
