/*
 * Defines the selected-filter presenter, which adds no properties of its own; its constructor only
 * sets the caption, presenter type, stretch alignment and copy type.
 */
using Pellalix.Common;

namespace LannoRio.Pellalix.Engine.ReportDefinition.Presenters
{
    /// <summary>
    /// Shows the filters selected for the report.
    /// </summary>
    public class SelectedFilterPresenter : BasePresenter
    {
        public SelectedFilterPresenter()
        {
            Caption = "Selected Filter";
            PresenterType = PresenterType.SelectedFilter;
            HorizontalAlignment = "Stretch";
            VerticalAlignment = "Stretch";
            CopyType = CopyableObjectType.SelectedFilterPresenter;
        }
    }
}
