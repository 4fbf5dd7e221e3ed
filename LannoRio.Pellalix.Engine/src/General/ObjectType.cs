/*
 * Kinds of object a Config row can apply to; zero, Undefined, is the default.
 */
namespace LannoRio.Pellalix.Engine.General
{
    public enum ObjectType
    {
        Undefined = 0,
        ReportContainer = 1,
        Report = 2,
        TablePresenter = 3,
        TableColumnDefinition = 4,
        CalculatedMember = 5,
        TextStyle = 6,
        Glass = 7,
        ReportColumn = 8
    }
}
