/*
 * Bare document-type record: id, internal name, and resource ids for its title and content.
 */
namespace LannoRio.Pellalix.Engine.General
{
    public class DocTypeV2
    {
        public string Id { get; set; }
        public string InternalName { get; set; }
        public string TitleResourceId { get; set; }
        public string ContentResourceId { get; set; }
    }
}
