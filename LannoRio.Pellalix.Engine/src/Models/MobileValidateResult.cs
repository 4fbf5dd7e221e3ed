/*
 * Mobile validation result: a ValidatedOK flag, with user name, user key, message and error code
 * all nullable.
 */
namespace LannoRio.Pellalix.Engine.Models
{
    public class MobileValidateResult
    {
        public string? UserName { get; set; }
        public string? UserKey { get; set; }
        public bool ValidatedOK { get; set; }
        public string? Message { get; set; }
        public int? ErrorCode { get; set; }
    }
}
