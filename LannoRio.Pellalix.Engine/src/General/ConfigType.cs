/*
 * Configuration kinds a Config row can have; Undefined is the default.
 */
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.General
{
    public enum ConfigType
    {
        Undefined = 0,
        Default = 1,
        Site = 2,
        EditorConfig = 3
    }
}
