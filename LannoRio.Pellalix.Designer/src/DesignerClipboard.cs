using Pellalix.Common;

namespace LannoRio.Pellalix.Designer
{
    /// <summary>
    /// The designer's own clipboard for copied elements; it holds one element until the next copy.
    /// </summary>
    public static class DesignerClipboard
    {
        public static ICopyableObject Content { get; set; }
    }
}
