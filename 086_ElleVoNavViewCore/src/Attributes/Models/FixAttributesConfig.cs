/*
 * Keeps an ordered list of FixAttributeConfig items, writes it as child XML elements named
 * FixAttributeConfig, and passes each item's ConfigChanged on as its own ConfigChanged. Add and
 * Remove go through HandleAdd and HandleRemove, which hook or unhook the item handler and change
 * the list, then raise Added or Removed and then ConfigChanged. FromXElement calls HandleAdd
 * directly, so loading raises none of these events, and it adds to any items already present.
 */
using ElleVo.Common.Events;
using ElleVo.Common.Interfaces;
using ElleVo.Framework;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace ElleVo.NavViewCore.Attributes.Models {
    public class FixAttributesConfig : IAddRemoveModel<FixAttributeConfig>, IXSerializable, IConfigChanged {

        public FixAttributesConfig() {
            Items = new List<FixAttributeConfig>();
        }
        public event EventHandler<EventArgs<FixAttributeConfig>> Added;
        public event EventHandler<EventArgs<FixAttributeConfig>> Removed;

        public IList<FixAttributeConfig> Items { get; }

        public XElement ToXElement(XName name) {
            XElement element = new XElement(name);

            foreach (FixAttributeConfig item in Items) {
                element.Add(item.ToXElement("FixAttributeConfig"));
            }

            return element;
        }

        /// <summary>
        /// A null element is ignored and leaves Items as it was.
        /// </summary>
        public void FromXElement(XElement element) {
            if (element == null) {
                return;
            }
            foreach (XElement item in element.Elements("FixAttributeConfig")) {
                HandleAdd(new FixAttributeConfig(item));
            }
        }

        public void Add(FixAttributeConfig item) {
            HandleAdd(item);
            Added?.Invoke(this, item);
            NotifyConfigChanged();
        }

        public void HandleAdd(FixAttributeConfig item) {
            item.ConfigChanged += OnItemChanged;
            Items.Add(item);
        }

        private void OnItemChanged(object sender, EventArgs e) {
            NotifyConfigChanged();
        }

        /// <summary>
        /// Each item goes through the single-item Add, so adding three items raises Added and
        /// ConfigChanged three times each.
        /// </summary>
        public void Add(IEnumerable<FixAttributeConfig> items) {
            foreach (FixAttributeConfig item in items) {
                Add(item);
            }
        }

        public void Remove(FixAttributeConfig item) {
            HandleRemove(item);
            Removed?.Invoke(this, item);
            NotifyConfigChanged();
        }

        /// <summary>
        /// Unhooking the handler here stops a removed item from still raising this collection's
        /// ConfigChanged.
        /// </summary>
        public void HandleRemove(FixAttributeConfig item) {
            item.ConfigChanged -= OnItemChanged;
            Items.Remove(item);
        }
        public void Remove(IEnumerable<FixAttributeConfig> removedItems) {
            foreach (FixAttributeConfig item in removedItems) {
                Remove(item);
            }
        }

        public event EventHandler<EventArgs> ConfigChanged;

        public void NotifyConfigChanged() {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
