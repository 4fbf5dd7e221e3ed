using System.ComponentModel;

namespace Pellalix.Common
{
    /// <summary>
    /// INotifyPropertuChanged with dirty handling to be used as filter definition and more
    /// </summary>
    public interface IDirty : INotifyPropertyChanged
    {
        /// <summary>
        /// Marks unsaved changes. It is settable so that callers can clear it after saving.
        /// </summary>
        bool IsDirty { get; set; }
    }
}
