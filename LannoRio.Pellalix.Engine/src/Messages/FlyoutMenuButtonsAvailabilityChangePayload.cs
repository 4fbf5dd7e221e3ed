/*
 * Maps menu button keys to availability flags; with no setter, senders fill the dictionary that
 * the getter creates empty on first read.
 */
#region Using Directives

using System.Collections.Generic;

#endregion

namespace LannoRio.Pellalix.Engine.Messages
{
	public class FlyoutMenuButtonsAvailabilityChangePayload
	{
		Dictionary<string, bool>	_menuStates;

		public Dictionary<string, bool> MenuStates
		{
			get
			{
				if (_menuStates == null) { _menuStates = new Dictionary<string, bool>(); }

				return _menuStates;
			}
		}
	}
}
