using Pellalix.Common;

namespace LannoRio.Pellalix.Engine.ReportDefinition.Presenters
{
    /// <summary>
    /// A pie or donut chart of the query result.
    /// </summary>
    public class PieDonutPresenter : BasePresenter
    {
        public PieDonutPresenter()
        {
            Caption = "Pie Donut";
            PresenterType = PresenterType.PieDonut;
            HorizontalAlignment = "Stretch";
            VerticalAlignment = "Stretch";
            CopyType = CopyableObjectType.PieDonutPresenter;
        }
    }
}
