/*
 * Pairs a selected common query definition with its query result.
 */
#region Using Directives

using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.Result;

#endregion

namespace LannoRio.Pellalix.Engine.Messages
{
	public class QuerySelectedPayload
	{
		public CommonQueryDefinition QueryDefinition { get; set; }
		public QueryResult QueryResult { get; set; }
	}
}
