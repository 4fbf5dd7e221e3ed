// Stand-in for Telerik UI for WPF, which no package registry serves: unit conversions of the
// document model.
namespace Telerik.Windows.Documents.Model
{
    public static class Unit
    {
        /// <summary>
        /// Points (1/72 inch) to device-independent pixels (1/96 inch).
        /// </summary>
        public static double PointToDip(double value)
        {
            return value * 96 / 72;
        }
    }
}
