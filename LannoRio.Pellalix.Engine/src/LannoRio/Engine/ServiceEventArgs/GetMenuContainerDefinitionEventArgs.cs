/*
 * Holds a menu container definition and a ServiceError slot; unlike its siblings it carries no
 * requested ID.
 */
using System;

namespace LannoRio.Engine.ServiceEventArgs
{
    public class GetMenuContainerDefinitionEventArgs : EventArgs
    {
        public LannoRio.Pellalix.Engine.ReportDefinition.Menu.MenuContainerDefinition MenuContainer { get; set; }

        public ServiceError ServiceError { get; set; }
    }
}
