using System;
using System.Collections.Generic;
using ElleVo.Common.Events;

namespace ElleVo.NavViewCore.Guidance
{
	/// <summary>
	/// Event raised for items removed event
	/// </summary>
	public class ItemsRemovedEvent : EventArgs
	{
		/// <summary>
		/// Copies the sequence so later changes to the source collection do not alter the event
		/// data.
		/// </summary>
		public ItemsRemovedEvent(IEnumerable<IGuidanceObject> oldItems)
		{
			OldItems = new List<IGuidanceObject>(oldItems);
		}

		/// <summary>
		/// Old Items
		/// </summary>
		public IEnumerable<IGuidanceObject> OldItems { get; protected set; }
	}
}
