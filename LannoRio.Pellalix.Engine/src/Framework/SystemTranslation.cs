/*
 * Record pairing a language and an identifier with its translated text, compared by value.
 */
namespace LannoRio.Pellalix.Engine.Framework
{
    public record class SystemTranslation(string Language, string Id, string Translation)
    {
    }
}
