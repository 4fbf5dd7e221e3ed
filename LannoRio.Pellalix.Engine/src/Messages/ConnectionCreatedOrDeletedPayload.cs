/*
 * Message data pairing a query connection with whether it was deleted or created.
 */
#region Using Directives

using Pellalix.Common.Olap;

#endregion

namespace LannoRio.Pellalix.Engine.Messages
{
	public class ConnectionCreatedOrDeletedPayload
	{
		public QueryConnection Connection { get; set; }
		public bool Deleted { get; set; }
	}
}
