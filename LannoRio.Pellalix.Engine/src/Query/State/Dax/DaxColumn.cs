/*
 * Holds a column's original and new name and caption, plus a flag for using the original name.
 */
namespace LannoRio.Pellalix.Engine.Query.State.Dax {
    public class DaxColumn {

        public string OriginalName;
        public string OriginalCaption;
        public string NewName;
        public string NewCaption;
        public bool UseOriginalName;

        public DaxColumn() {
        }
    }
}
