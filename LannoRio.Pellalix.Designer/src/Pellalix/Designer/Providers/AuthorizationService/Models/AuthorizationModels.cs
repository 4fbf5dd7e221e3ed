/*
 * Shapes for JSON exchanged with the authorization service. UserInfo extends NameValuePair so
 * user-info entries can be looked up by Name, the same way as role custom data.
 */
namespace Pellalix.Designer.Providers.AuthorizationService.Models
{
    public class NameValuePair
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string OriginalValue { get; set; }
        public string RoleId { get; set; }
    }
    public class Resource
    {
        public string ResourceId { get; set; }
        public bool SystemResource { get; set; }
        public string Description { get; set; }
    }
    public class UserInfo : NameValuePair
    {
        public string SourceType { get; set; }
        public string Source { get; set; }
    }
}
