/*
 * Keeps the list of HyperboxListing entries and saves it as one Box child element per listing.
 * AddListing and RemoveListing change the list, then raise Added or Removed, and finally
 * ConfigChanged.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Xml.Linq;
using ElleVo.Common.Events;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.MathEx;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ElleVo.Video.Models
{
	class HyperboxManager : IXSerializable, IConfigChanged
	{
		public HyperboxManager()
		{
			Items = new List<HyperboxListing>();
		}

		public XElement ToXElement(XName name)
		{
			var element = new XElement(name);
			foreach (var item in this.Items)
				element.Add(item.ToXElement("Box"));

			return element;
		}

		/// <summary>
		/// Appends to Items without clearing it first, so loading twice duplicates entries. Each
		/// Box needs an Id child holding a Guid; a missing or malformed Id throws from the cast.
		/// </summary>
		public void FromXElement(XElement element)
		{
			foreach (var child in element.Elements("Box"))
			{
				var channel = new HyperboxListing((Guid)child.Element("Id"));
				channel.FromXElement(child);
				this.Items.Add(channel);
			}
		}

		public List<HyperboxListing> Items { get; }

		public void AddListing(HyperboxListing item)
		{
			Items.Add(item);

			this.Added?.Invoke(this, (EventArgs<HyperboxListing>)item);
			this.NotifyConfigChanged();
		}

		/// <summary>
		/// Removed and ConfigChanged are raised even when the item was not in the list.
		/// </summary>
		public void RemoveListing(HyperboxListing item)
		{
			Items.Remove(item);

			this.Removed?.Invoke(this, (EventArgs<HyperboxListing>)item);
			this.NotifyConfigChanged();
		}

		public event EventHandler<EventArgs<HyperboxListing>> Added;
		public event EventHandler<EventArgs<HyperboxListing>> Removed;

		public event EventHandler<EventArgs> ConfigChanged;
		public void NotifyConfigChanged()
		{
			ConfigChanged?.Invoke(this, EventArgs.Empty);
		}
	}


}
