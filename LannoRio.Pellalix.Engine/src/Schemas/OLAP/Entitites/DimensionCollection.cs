/*
 * A cube-level tree node that stands for one Dimension and passes its expanded state through to
 * it.
 */
using System.Collections.Generic;

namespace LannoRio.Pellalix.Engine.Schemas.OLAP.Entitites {
    
    public class DimensionCollection : CubeCollection {

        private bool _isExpanded;

        public override bool IsExpanded {
            get { return _isExpanded; }

            set {
                 if (_isExpanded != value)
                 {
                    _isExpanded = value;
                     
                    // The field is updated and IsExpanded is announced first, then the Dimension
                    // is expanded, and only then is Members announced. Listeners that re-read
                    // Members therefore reach an already expanded Dimension and get its real list
                    // rather than a placeholder.
                    RaisePropertyChanged("IsExpanded"); // also notify the treeview of IsExpanded change

                    if (this.Dimension != null)
                    {
                        this.Dimension.IsExpanded = value;
                    }

                    if (_isExpanded)
                    {
                        RaisePropertyChanged("Members"); // also notify the treeview of Members change
                    }
                }
            }
        }

        public Dimension Dimension { get; set; }
        public List<SchemaBaseElement> Members {
            get {

                if (this.IsExpanded) {
                    return this.Dimension.Members;
                }

                return new List<SchemaBaseElement>() { new SchemaBaseElement() };
            }
        }

    }
}
