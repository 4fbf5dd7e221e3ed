namespace LannoRio.Pellalix.Designer.CommonControls
{
    /// <summary>
    /// The payload of a drag started in a DragDropListBox, stored under "DraggedData": the dragged
    /// item.
    /// </summary>
    public class DragRequest
    {
        public object Item { get; set; }
    }
}
