// Stand-in for Telerik UI for WPF, which no package registry serves: reads a drag's payload.
using System.Windows;

namespace Telerik.Windows.DragDrop
{
    public static class DragDropPayloadManager
    {
        /// <summary>
        /// The data stored under format in the drag's data object; null when there is none.
        /// </summary>
        public static object GetDataFromObject(object draggedData, string format)
        {
            return (draggedData as IDataObject)?.GetData(format);
        }
    }
}
