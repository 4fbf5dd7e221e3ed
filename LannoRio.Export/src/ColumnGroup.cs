/*
 * Holds one column group's name, separator position, color text and size as plain settable
 * properties.
 */
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;

namespace LannoRio.Export
{
    internal class ColumnGroup
    {
        public string Name { get; set; } = null!;
        public ColumnSeperator Position { get; set; }
        public string Color { get; set; } = null!;
        public int Size { get; set; }

    }
}
