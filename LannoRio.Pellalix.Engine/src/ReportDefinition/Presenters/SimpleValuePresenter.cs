/*
 * Defines the simple-value presenter with no members beyond its constructor, which sets the
 * caption, presenter type, stretch alignment and copy type.
 */
using Pellalix.Common;

namespace LannoRio.Pellalix.Engine.ReportDefinition.Presenters
{
    /// <summary>
    /// A single value of the query result.
    /// </summary>
    public class SimpleValuePresenter : BasePresenter
    {
        public SimpleValuePresenter()
        {
            Caption = "Simple Value";
            PresenterType = PresenterType.SimpleValue;
            HorizontalAlignment = "Stretch";
            VerticalAlignment = "Stretch";
            CopyType = CopyableObjectType.SimpleValuePresenter;
        }
    }
}
