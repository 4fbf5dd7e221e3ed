/*
 * Edits one context filter. The constructor subscribes to the filter's PropertyChanged, so that
 * its caption, name, description and status changes reach the solution browser through
 * ElementChangedMessages. ID and PellalixBaseElement give the base view model the filter itself.
 */
using LannoRio.Pellalix.Engine.Providers.Database;
using LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities;
using Pellalix.Common;
using System.ComponentModel;
using System.Windows;

namespace LannoRio.Pellalix.Designer.Modules.ContextFilterBuilder
{
    /// <summary>
    /// Editor view model of one context filter.
    /// </summary>
    public class ContextFilterBuilderViewModel : BaseViewModel
    {
        private ContextFilter _contextFilterDefinition;

        public ContextFilterBuilderViewModel(FrameworkDbProvider provider, ContextFilter contextFilter)
        {
            FrameworkDbProvider = provider;
            _contextFilterDefinition = contextFilter;
            // Every property change of the filter is forwarded, but ElementChangedMessages sends a
            // message only for Caption, Name, Description and Status and ignores the rest.
            _contextFilterDefinition.PropertyChanged += ContextFilterDefinition_PropertyChanged;
        }

        public ContextFilter ContextFilterDefinition
        {
            get { return _contextFilterDefinition; }
        }

        private void ContextFilterDefinition_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ElementChangedMessages.Send(ContextFilterDefinition, e.PropertyName);
        }

        public override string ID
        {
            get { return ContextFilterDefinition.ID; }
        }

        public override IPellalixBaseElement PellalixBaseElement
        {
            get { return ContextFilterDefinition; }
        }

        /// <summary>
        /// True only when the context filter is a system element and the main shell does not allow
        /// editing system elements.
        /// </summary>
        public bool IsSystemElementAndReadOnly
        {
            // Evaluated on every read; a filter that is not a system element is never read-only
            // here, whatever the shell allows.
            get { return ContextFilterDefinition.IsSystemElement && !(Application.Current as App).MainShell.AllowEditSystemElements; }
        }
    }
}
