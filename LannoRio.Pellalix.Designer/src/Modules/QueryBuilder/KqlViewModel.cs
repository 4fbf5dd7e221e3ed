/*
 * Preview pane for the KQL text of Application Insights queries: each
 * AppInsightsQueryChangedMessage goes to the inherited OnQueryChanged, and GetText picks the Kql
 * of the query state.
 */
using UserControlMessages = LannoRio.Pellalix.Engine.Messages.UserControlMessages;
using LannoRio.Pellalix.Engine.Providers.Database;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.Query.State;

namespace LannoRio.Pellalix.Designer.Modules.QueryBuilder
{
    /// <summary>
    /// KQL preview pane of the selected or changed Application Insights query.
    /// </summary>
    public class KqlViewModel : QueryTextViewModel<AppInsightsQueryDefinition>
    {
        public KqlViewModel(FrameworkDbProvider provider)
            : base(provider, "Kql")
        {
            // Only Application Insights query changes reach this pane; DAX and MDX editors send
            // other messages.
            UserControlMessages.AppInsightsQueryChangedMessage.Register(this, OnQueryChanged);
        }

        protected override string GetText(QueryState state)
        {
            return state.Kql;
        }
    }
}
