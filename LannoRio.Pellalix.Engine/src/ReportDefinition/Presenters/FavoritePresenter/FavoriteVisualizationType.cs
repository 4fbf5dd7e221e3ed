namespace LannoRio.Pellalix.Engine.ReportDefinition.Presenters.FavoritePresenter;

/// <summary>
/// How a favorites presenter shows its favorites. The designer lists whatever values this has;
/// no code names one.
/// </summary>
public enum FavoriteVisualizationType
{
}
