/*
 * Declares the entity view presenter, which only presets caption, presenter type, stretch
 * alignment and copy type and adds no settings of its own.
 */
using Pellalix.Common;

namespace LannoRio.Pellalix.Engine.ReportDefinition.Presenters
{
    /// <summary>
    /// A view on an entity.
    /// </summary>
    public class EntityViewPresenter : BasePresenter
    {
        public EntityViewPresenter()
        {
            Caption = "Entity View";
            PresenterType = PresenterType.EntityView;
            HorizontalAlignment = "Stretch";
            VerticalAlignment = "Stretch";
            CopyType = CopyableObjectType.EntityViewPresenter;
        }
    }
}
