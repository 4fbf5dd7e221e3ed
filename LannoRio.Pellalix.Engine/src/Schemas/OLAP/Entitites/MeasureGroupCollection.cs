/*
 * A cube-level node listing the parent cube's measure groups once expanded, and a single
 * placeholder measure group otherwise.
 */
using System.Collections.Generic;

namespace LannoRio.Pellalix.Engine.Schemas.OLAP.Entitites {

    public class MeasureGroupCollection : CubeCollection {

        public List<MeasureGroup> Members {
            get {
                if (this.IsExpanded) {
                    return this.Parent.MeasureGroups;
                }
                
                return new List<MeasureGroup>() {new MeasureGroup()};
            }
        }
    }
}
