using System.ComponentModel;
using System.Xml.Serialization;


namespace Pellalix.Common
{
    public enum ScrollbarVisibility
    {
        Visible = 10,
        Auto = 20,
        Disabled = 30,
        Hidden = 40
    }
    
    public enum ScheduleTypes
    {
        SYSTEM = 0,
        HOUR = 10,
        DELIVERY = 20,
    }

    public enum ReportGridLengthType
    {
        /// <summary>
        /// An empty Description makes None show as blank text wherever the Description is
        /// displayed.
        /// </summary>
        [Description("")]None = 0,
        Auto = 10,
        /// <summary>
        /// The Description of Star reads "Percentage" and that of NewStar reads "Star", so any text
        /// built from the Description differs from the member name.
        /// </summary>
        [Description("Percentage")]Star = 20,
        [Description("Star")]NewStar = 21,
        Pixel = 30,
        Picture = 40,
        RATIO = 50,
    }

    public enum SubCubeBehavior
    {
        Default, // Behavior defined in the pbiz-templates
        AlwaysWhere, // Use WHERE for all multiple selects
        AlwaysSubCube, // Use SUBCUBE for all multiple selects
    }
}
