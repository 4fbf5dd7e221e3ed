/*
 * Preview pane for MDX text: each QueryChangedMessage goes to the inherited OnQueryChanged, and
 * GetText picks the Mdx of the query state.
 */
using UserControlMessages = LannoRio.Pellalix.Engine.Messages.UserControlMessages;
using LannoRio.Pellalix.Engine.Providers.Database;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.Query.State;

namespace LannoRio.Pellalix.Designer.Modules.QueryBuilder
{
    /// <summary>
    /// MDX preview pane of the selected or changed MDX query.
    /// </summary>
    public class MdxViewModel : QueryTextViewModel<QueryDefinition>
    {
        public MdxViewModel(FrameworkDbProvider provider)
            : base(provider, "Mdx")
        {
            // QueryBuilderViewModel sends this message on every change of its query, so this pane
            // follows the MDX editor.
            UserControlMessages.QueryChangedMessage.Register(this, OnQueryChanged);
        }

        protected override string GetText(QueryState state)
        {
            return state.Mdx;
        }
    }
}
