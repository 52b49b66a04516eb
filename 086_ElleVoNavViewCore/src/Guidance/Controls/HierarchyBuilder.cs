using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.NavViewCore.Guidance.Controls
{
	/// <summary>
	/// Responsible for building a hierarchical list of items that reflect the guidance definition.
	/// </summary>

	internal class HierarchyBuilder
	{
		/// <summary>
		/// Build the hierarchy. 
		/// </summary>
		/// <returns>
		/// The <see cref="GuidanceObjectTreeViewItem"/>.
		/// </returns>
		public static IList<GuidanceObjectTreeViewItem> BuildHierarchy(IEnumerable<IGuidanceObject> actualObjects)
		{
			// Ancestors are added so every object can be attached under its full parent chain.
			IEnumerable<IGuidanceObject> allObjects = actualObjects.WithParents();
			var dictionary = new Dictionary<Guid, GuidanceObjectTreeViewItem>();

			foreach (var guidanceObject in allObjects)
			{
				// Objects sharing an Id produce a single node; the first one seen is kept.
				if (!dictionary.ContainsKey(guidanceObject.Id))
					dictionary.Add(guidanceObject.Id, new GuidanceObjectTreeViewItem(guidanceObject));

			}

			foreach (var item in dictionary.Values)
			{
				GuidanceObjectTreeViewItem parent;
				// Links only to parents present in the set, so an object whose parent is missing
				// becomes a root.
				if (item.GuidanceObject.Parent != null && dictionary.TryGetValue(item.GuidanceObject.Parent.Id, out parent))
				{
					item.Parent = parent;
					parent.AddChild(item);
				}
			}

			// Roots are the nodes left without a parent after linking.
			return dictionary.Values.Where(x => x.Parent == null).ToList();
		}
	}
}
