using System.Xml.Serialization;

// ReSharper disable once CheckNamespace
namespace LannoRio.Pellalix.Engine.ReportDefinition.Navigation;


public enum NavigationType
{
    Report = 10,
    Url = 20
}
