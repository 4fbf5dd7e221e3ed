namespace LannoRio.Pellalix.Engine.General
{
    /// <summary>
    /// What a replace did to one element; the designer shows a replace result as pairs of the
    /// element and this item, and reads only the element.
    /// </summary>
    public class ReplaceResultItem
    {
    }
}
