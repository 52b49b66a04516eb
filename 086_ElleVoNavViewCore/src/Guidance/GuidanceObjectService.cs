using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System;
using System.Collections.Generic;
using ElleVo.Common.Events;
using ElleVo.Common.Interfaces;
using Object = System.Object;

namespace ElleVo.NavViewCore.Guidance
{
	/// <summary>
	/// Service that manages a collection of guidance objects.
	/// </summary>
	[Export(typeof(IGuidanceObjectService))]
	public class GuidanceObjectService : IGuidanceObjectService
	{
		/// <summary>
		/// Guards the list; the Items snapshot, AddItem, RemoveItem and Clear all take it.
		/// </summary>
		private Object syncLock;

		private List<IGuidanceObject> objectData;

		/// <summary>
		/// Event raised when items are removed.
		/// </summary>
		public event EventHandler<ItemsRemovedEvent> ItemsRemoved;

		/// <summary>
		/// Event raised when an item is removed intact
		/// </summary>
		public event EventHandler<EventArgs<IGuidanceObject>> ItemRemoved;

		/// <summary>
		/// Event raised when an item is added.
		/// </summary>
		public event EventHandler<EventArgs<IGuidanceObject>> ItemsAdded;

#pragma warning disable CC0062  // Static members must be declared before constructors
	static GuidanceObjectService()
	{
	}
#pragma warning restore CC0062  // Static members must be declared before constructors

		/// <summary>
		/// Private constructor; instances come from MEF composition through the Export attribute.
		/// </summary>
		private GuidanceObjectService()
		{
			syncLock = new Object();
			objectData = new List<IGuidanceObject>();
		}

		/// <summary>
		/// All guidance objects being managed by this service.
		/// </summary>
		public IEnumerable<IGuidanceObject> Items
		{
			get
			{
				lock (this.syncLock)
				{
					// Returns a copy so callers can enumerate while the list changes.
					return this.objectData.ToArray();
				}
			}
		}

		/// <summary>
		/// Items and their decendents
		/// </summary>
		public IEnumerable<IGuidanceObject> AllItems => Flatten(Items);

		/// <summary>
		/// Adds a guidance object to be managaged by this service.
		/// </summary>
		/// <param name="item">Object to be managed</param>

		public void AddItem(IGuidanceObject item)
		{
			// Any failure is only traced, so a failed add is not reported to the caller.
			try
			{
				// subscribe to important events

				item.ItemsRemoved += OnItemsRemoved;
				item.ItemRemoved += OnItemRemoved;
				item.ItemAdded += OnItemAdded;

				lock (this.syncLock)
				{
					this.objectData.Add(item);
				}
				// The item's own ItemAdded events are also forwarded through this same event by
				// OnItemAdded.
				ItemsAdded?.Invoke(this, new EventArgs<IGuidanceObject>(item));
			}
			catch (Exception ex)
			{
				Trace.WriteLine(string.Format("Failed to add item to GuidanceModel: {0}", ex.Message));
			}
		}

		/// <summary>
		/// Event handler for items added directly to elements contained here.
		/// Pass it up the chain.
		/// </summary>
		/// <param name="sender">Object that sent the event</param>
		/// <param name="e">Event args</param>
		private void OnItemAdded(object sender, EventArgs<IGuidanceObject> e)
		{
			// simply forward it up the chain
			ItemsAdded?.Invoke(this, e);
		}

		/// <summary>
		/// Removes an item that is no longer managed by this service.
		/// </summary>
		/// <param name="item">Item to remove</param>
		public void RemoveItem(IGuidanceObject item)
		{
			try
			{
				// Matches by Id, so a different instance with the same Id removes the stored
				// object.
				lock (this.syncLock)
				{
					var runtimeItem = this.objectData.FirstOrDefault(i => i.Id == item.Id);
					if (runtimeItem != null)
					{
						// Handlers are detached from the passed item, not from the stored instance
						// found by Id.
						item.ItemsRemoved -= OnItemsRemoved;
						item.ItemRemoved -= OnItemRemoved;
						item.ItemAdded -= OnItemAdded;
						this.objectData.Remove(runtimeItem);
					}
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine(string.Format("Failed to remove item from guidance target model: {0}", ex.Message));
			}
		}

		/// <summary>
		/// Clears all managed guidance objects.
		/// </summary>
		public void Clear()
		{
			// Clears the list without detaching handlers, so cleared items still forward their
			// events.
			lock (this.syncLock)
			{
				this.objectData.Clear();
			}
		}

		/// <summary>
		/// Gets all guidance objects of the specified type.
		/// </summary>
		/// <typeparam name="T">Guidance object type</typeparam>
		/// <returns>Guidance object(s)</returns>
		public IEnumerable<T> AllGuidanceObjectsOfType<T>() where T : IGuidanceObject
		{
			return AllItems.OfType<T>();
		}

		/// <summary>
		/// Gets the specified guidance object.
		/// </summary>
		/// <typeparam name="T">Guidance object type</typeparam>
		/// <param name="id">Id of the desired item</param>
		/// <returns>Specified guidance object</returns>
		public T FindGuidanceObject<T>(Guid id) where T : IGuidanceObject
		{
			return this.AllGuidanceObjectsOfType<T>().FirstOrDefault(i => i.Id == id);
		}

		/// <summary>
		/// Returns all descendents from a list of guidance objects
		/// </summary>
		/// <param name="objects">My objects</param>
		/// <returns>decendents </returns>
		private static IEnumerable<IGuidanceObject> Flatten(IEnumerable<IGuidanceObject> objects)
		{
			foreach (IGuidanceObject guidanceObject in objects)
			{
				yield return guidanceObject;
				// Recursive; assumes Children never leads back to an ancestor.
				foreach (var gramps in Flatten(guidanceObject.Children))
				{
					yield return gramps;
				}
			}
		}

		/// <summary>
		/// Handles the ItemRemoved event 
		/// </summary>
		/// <param name="sender">Sender of the event.</param>
		/// <param name="e">Event args.</param>
		private void OnItemRemoved(object sender, EventArgs<IGuidanceObject> e)
		{
			NotifyItemRemoved(e);
		}

		/// <summary>
		/// Handles the ItemsRemoved event
		/// </summary>
		/// <param name="sender">Sender of the event.</param>
		/// <param name="e">Event args.</param>
		private void OnItemsRemoved(object sender, ItemsRemovedEvent e)
		{
			foreach (IGuidanceObject o in e.OldItems)
			{
			}
			NotifyItemsRemoved(e.OldItems);
		}

		/// <summary>
		/// Notify my subscribers that items are removed. 
		/// </summary>
		/// <param name="oldItems">Items that were removed</param>
		private void NotifyItemsRemoved(IEnumerable<IGuidanceObject> oldItems)
		{
			var handler = ItemsRemoved;
			if (handler != null)
				try
				{
					handler(this, new ItemsRemovedEvent(oldItems));
				}
				catch
				{
				}
		}

		/// <summary>
		/// The notify item removed.
		/// </summary>
		/// <param name="item">
		/// The item.
		/// </param>

		private void NotifyItemRemoved(EventArgs<IGuidanceObject> item)
		{
			var handler = ItemRemoved;
			if (handler != null)
				try
				{
					handler(this, item);
				}
				catch
				{
				}
		}
	}
}
