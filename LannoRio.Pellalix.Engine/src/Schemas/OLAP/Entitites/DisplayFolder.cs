/*
 * Represents one display folder that holds hierarchies, measures, KPIs, sets and nested folders,
 * identified by a backslash-separated path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.Schemas.OLAP.Entitites
{
    [Serializable]
    public class DisplayFolder : SchemaBaseElement
    {
        private static int Counter;

        public DisplayFolder()
        {
            ImageKey = "Folder";
        }

        public DisplayFolder(string Name, string Path):this()
        {
            this.Name = Name;
            this.Path = Path;
            // The parent path is everything before the last backslash. For example, Sales\Regional
            // gives Sales, while Sales with no backslash gives an empty string, because Max turns
            // -1 into 0.
            this.ParentDisplayFolderPath = Path.Substring(0, Math.Max(0, Path.LastIndexOf("\\")));
            ID = Counter++;
        }

        public bool IsOpen;
        public string ParentDisplayFolderPath = string.Empty;
        public string Path = string.Empty;

        public List<Hierarchy> Hierarchies = new List<Hierarchy>();
        public List<Measure> Measures = new List<Measure>();
        public List<KPI> KPIs = new List<KPI>();
        public List<Set> Sets = new List<Set>();

        public List<DisplayFolder> DisplayFolders = new List<DisplayFolder>();
    }
}
