namespace LannoRio.Pellalix.Engine.ReportDefinition.Menu
{
    /// <summary>
    /// The menu definition handed to a client as XML.
    /// </summary>
    public class MenuContainerDefinition
    {
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor.
        /// </summary>
        public MenuContainerDefinition()
        {
        }
    }
}
