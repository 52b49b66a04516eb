/*
 * Turns a flat list into a forest by linking each object to the one whose id equals its parent id,
 * and returns the root items.
 */
using System.Collections.Generic;
using ElleVo.Common.Extensions;
using System.Linq;

namespace ElleVo.DataArchive.Models
{
	public class HierarchyBuilder<T>
	{
		public class Item
		{
			public Item()
			{
				Children = new List<Item>();
			}

			public T Value { get; set; }

			public Item Parent { get; set; }

			public IList<Item> Children { get; }

			/// <summary>
			/// A lazy depth-first pre-order walk: the item itself, then each child's whole subtree
			/// in Children order.
			/// </summary>
			public IEnumerable<Item> All
			{
				get
				{
					yield return this;
					foreach (var child in Children)
					{
						foreach (var item in child.All)
						{
							yield return item;
						}
					}
				}
			}
		}

		public static IList<Item> BuildHierarchy<TU>(IList<T> actualObjects, System.Func<T, TU> idSelector, System.Func<T, TU> parentIdSelector)
		{
			var lookup = new Dictionary<TU, Item>();
			// Dictionary.Add throws on a duplicate or null id, so ids must be unique and non-null.
			actualObjects.ForEach(x => lookup.Add(idSelector(x), new Item {Value = x}));
			foreach (var item in lookup.Values)
			{
				Item proposedParent;
				var parentId = parentIdSelector(item.Value);
				// A null or unknown parent id makes the item a root. For example, ids 1,2,3 with
				// parent ids null,1,9 give roots 1 and 3, with 2 under 1.
				if (parentId != null && lookup.TryGetValue(parentId, out proposedParent))
				{
					item.Parent = proposedParent;
					proposedParent.Children.Add(item);
				}
			}

			return lookup.Values.Where(x => x.Parent == null).ToList();
		}
	}
}
