/*
 * Holds one filter's id, caption and member list for export; the member list is created empty on
 * first read, so callers can add to it without a null check.
 */
namespace LannoRio.Export
{
    public class PellalixExcelFilter
    {
        private List<string> _filterMembers;

        public string FilterID { get; set; }
        public string FilterCaption { get; set; }
        public List<string> FilterMembers
        {
            get
            {
                if (this._filterMembers == null)
                {
                    this._filterMembers = new List<string>();
                }
                return this._filterMembers;
            }
            set
            {
                this._filterMembers = value;
            }
        }


    }
}
