/*
 * Pairs a group ID with a menu ID as two plain strings; Clone returns a new, independent link that
 * holds the same two values.
 */
namespace LannoRio.Pellalix.Engine.ReportDefinition.Menu
{
    using global::Pellalix.Common;
    using System.Xml.Serialization;

    public class MenuGroupMenuLink
    {
        public string GroupID { get; set; }

        public string MenuID { get; set; }

        public MenuGroupMenuLink Clone()
        {
            MenuGroupMenuLink newMenuGroupItemLink = new MenuGroupMenuLink();
            newMenuGroupItemLink.GroupID = this.GroupID;
            newMenuGroupItemLink.MenuID = this.MenuID;
            return newMenuGroupItemLink;
        }
    }
}
