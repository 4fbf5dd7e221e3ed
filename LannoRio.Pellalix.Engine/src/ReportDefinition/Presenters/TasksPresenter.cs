/*
 * Sets up a tasks presenter by giving the base presenter fixed defaults: caption, presenter type,
 * stretch alignment in both directions and copy type.
 */
using Pellalix.Common;

namespace LannoRio.Pellalix.Engine.ReportDefinition.Presenters
{
    /// <summary>
    /// A list of tasks.
    /// </summary>
    public class TasksPresenter : BasePresenter
    {
        public TasksPresenter()
        {
            Caption = "Tasks";
            PresenterType = PresenterType.Tasks;
            HorizontalAlignment = "Stretch";
            VerticalAlignment = "Stretch";
            CopyType = CopyableObjectType.TasksPresenter;
        }
    }
}
