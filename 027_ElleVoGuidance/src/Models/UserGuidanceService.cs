/*
 * Holds the user's guidance calculations as an exported service, saves and restores them as XML,
 * and raises one ConfigChanged event whenever a held calculation reports a change. Adding through
 * AddItem loads the calculation and subscribes to it; RemoveItem and Clear remove the
 * subscription. FromXElement adds restored items through the base method without loading or
 * subscribing. OnLoaded then loads each held item and subscribes to it, so restored calculations
 * report changes only after OnLoaded has run.
 */
using Caliburn.Micro;
using ElleVo.Guidance.Calculations;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Modules.Menu.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.Guidance.Models
{
    [Export(typeof(UserGuidanceService))]
    public class UserGuidanceService : SystemGuidanceService, IPersistentGuidanceServiceEx
    {
        public UserGuidanceService() 
        {
            // Fixed identifier and display name for this service.
            Id = new Guid("A654024E-0C53-4267-A305-2F05E13E10D3");
            Name = "Guidance";
        }

        /// <summary>
        /// Produces name &gt; Items &gt; Item elements under the shared lock. A calculation whose
        /// serialization throws is left out, so the rest are still saved.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            var element = new XElement(name);
            var items = new XElement("Items");

            lock (syncLock)
            {
                foreach (var calc in Items)
                {
                    try
                    {
                        items.Add(calc.ToXElement("Item"));
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            element.Add(items);

            return element;
        }

        public void FromXElement(XElement element)
        {
            // A null element, or one without Items, restores nothing. Each Item that the factory
            // cannot build is skipped.
            if (element == null)
                return;

            var items = element.Element("Items");

            if (items == null)
                return;

            foreach (var item in items.Elements("Item"))
            {
                try
                {
                    var guidanceCalc = GuidanceCalculationFactory.Create(item);
                    base.AddItem(guidanceCalc);
                }
                catch (Exception)
                {
                }
            }
        }

        public override void AddItem(GuidanceCalculation item)
        {
            try
            {
                // A calculation whose Load throws is still subscribed and added.
                item.Load();
            }
            catch (Exception)
            {
            }

            item.ConfigChanged += OnCalculationConfigChanged;

            base.AddItem(item);
        }

        private void OnCalculationConfigChanged(object sender, EventArgs e)
        {
            NotifyConfigChanged();
        }

        public override void RemoveItem(GuidanceCalculation item)
        {
            item.ConfigChanged -= OnCalculationConfigChanged;

            base.RemoveItem(item);
        }

        public T FindGuidanceCalculationOfType<T>(Guid id) where T : GuidanceCalculation
        {
            // Returns the first calculation of type T with that id, or null when none matches.
            return this.Items.OfType<T>().FirstOrDefault(i => i.Id == id);
        }

        /// <summary>
        /// Lazy: Items is read only while the result is enumerated, and a calculation that matches
        /// on both ends is yielded once.
        /// </summary>
        public IEnumerable<GuidanceCalculation> FindExistingGuidanceCalculationsFromOrTo(IList<Guid> fromToIds)
        {
            foreach (var item in Items)
            {
                var fromItem = item.FromItem;
                var toItem = item.ToItem;

                if ((fromItem != null && fromToIds.Contains(fromItem.Id)) ||
                    (toItem != null && fromToIds.Contains(toItem.Id)))
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Matches on the from item only; calculations without a from item are skipped.
        /// </summary>
        public IEnumerable<GuidanceCalculation> FindExistingGuidanceCalculationsFrom(IList<Guid> fromToIds)
        {
            foreach (var item in Items)
            {
                var fromItem = item.FromItem;

                if (fromItem != null && fromToIds.Contains(fromItem.Id))
                {
                    yield return item;
                }
            }
        }

        public MenuItem ContextMenuItem
        {
            get
            {
                // A fresh menu is built on every read, with one child per calculation that opens
                // its edit dialog.
                var menuItem = new MenuItem("Guidance");

                foreach (var calc in this.Items)
                {
                    menuItem.Children.Add(new MenuItem(calc.Name, calc.EditDialog));
                }

                return menuItem;
            }
        }

        public void Load()
        {
            // Intentionally blank
        }

        public void OnLoaded()
        {
            foreach(var item in items)
            {
                try
                {
                    // Load runs before subscribing, so an item whose Load throws is left
                    // unsubscribed.
                    item.Load();
                    item.ConfigChanged += OnCalculationConfigChanged;
                }
                catch(Exception)
                {
                }
            }
        }

        public void Unload()
        {
            // Intentionally blank
        }

        public void OnUnloaded()
        {
            this.Clear();
        }

        /// <summary>
        /// Removal runs from the end because RemoveItem shrinks the list; walking forward would
        /// skip the item after each one removed.
        /// </summary>
        public override void Clear()
        {
            // Backwards
            for (int i = items.Count - 1; i >= 0; i--)
                RemoveItem(items[i]);
        }

        public event EventHandler<EventArgs> ConfigChanged;

        /// <summary>
        /// Raises an event that indicates changes to the data that require saving at a
        /// later point, like when the application exits.
        /// </summary>
        public void NotifyConfigChanged()
        {
            Stopwatch sw = Stopwatch.StartNew();

            // The handler is copied first so that an unsubscribe between the check and the call
            // cannot leave it null. An exception from one handler is swallowed and stops the
            // remaining handlers in the list.
            var handler = ConfigChanged;
            if (handler != null)
            {
                try
                {
                    handler.Invoke(this, EventArgs.Empty);
                }
                catch
                {
                    // Intentionally blank
                }
            }

            sw.Stop();
        }
    }
}
