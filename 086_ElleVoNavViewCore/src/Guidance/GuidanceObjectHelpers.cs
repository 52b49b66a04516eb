using System.Collections.Generic;

namespace ElleVo.NavViewCore.Guidance
{
	/// <summary>
	/// Extensions associated with the IGuidanceObject type.
	/// </summary>
	public static class GuidanceObjectHelpers
	{
		/// <summary>
		/// Finds all parent guidance objects for a collection of guidance objects
		/// This function returns unique values
		/// </summary>
		/// <param name="items">Collection of objects</param>
		/// <returns>Unique set original objects and their parents</returns>
		public static IEnumerable<IGuidanceObject> WithParents(this IEnumerable<IGuidanceObject> items)
		{
			// The set starts with the inputs, so each object appears once even if it is also an
			// ancestor of another.
			var all = new HashSet<IGuidanceObject>(items);
			foreach (var guidanceObject in items)
			{
				var parent = guidanceObject.Parent;
				// Walks to the root; a cycle in the Parent links would loop forever.
				while (parent != null)
				{
					if (!all.Contains(parent))
						all.Add(parent);
					parent = parent.Parent;
				}
			}
			return all;
		}
	}
}
