/*
 * Describes a model measure that reports itself as a Measure definition and picks its image key
 * from its visibility.
 */
using System;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.Query.State.Dax
{
    [Serializable()]
    public class DaxDefinitionMeasure : DaxDefinitionBaseElement
    {
        #region IDaxDefinitionElement Members

        [XmlIgnore]
        public override DefinitionObjectType DefinitionType
        {
            get { return DefinitionObjectType.Measure; }
        }

        #endregion

        [XmlIgnore]
        public string ImageKey
        {
            get
            {
                if (IsVisible)
                    return "measure";
                else
                    return "hiddenmeasure";
            }
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy. Value fields are duplicated, while reference-typed
        /// fields still point at the same objects as the original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone() as DaxDefinitionMeasure;
        }
    }
}
