/*
 * Message data for an added filter: the filter id, a global sort order, whether multiple
 * selections are allowed, and the applied filter items.
 */
#region Using Directives

using LannoRio.Pellalix.Engine.Query.State;
using System.Collections.Generic;

#endregion

namespace LannoRio.Pellalix.Engine.Messages
{
	public class FilterItemAddedPayload
	{
		List<AppliedFilterItem>	_appliedFilterItems;

		/// <summary>
		/// Action(FilterID)
		/// </summary>
		public string FilterID { get; set; }

		public int	GlobalSortOrder { get; set; }

		public List<AppliedFilterItem>	AppliedFilterItems
		{
			get
			{
				// Created empty on first read, so readers never see null and can add items
				// straight away.
				if (_appliedFilterItems == null) { _appliedFilterItems = new List<AppliedFilterItem>(); }

				return _appliedFilterItems;
			}
			set
			{
			}
		}
		public bool	AllowMultiple { get; set; }
	}
}
