/*
 * Keeps the system's guidance calculations in a list under a lock and links each one's data source
 * and guidance object into this service's own trees. Adding and removing raise ItemAdded and
 * ItemRemoved through the application dispatcher. The service is exported for composition under a
 * fixed Id.
 */
using ElleVo.NavViewCore.Guidance;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Events;
using ElleVo.Guidance.Models;
using ElleVo.Guidance.Calculations;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Guidance.Models
{
    [Export(typeof(SystemGuidanceService))]
    public class SystemGuidanceService : IGuidanceServiceEx, IUniqueName
    {
        #region Fields

        /// <summary>
        /// Guarded by syncLock; Items hands out copies.
        /// </summary>
        protected List<GuidanceCalculation> items;
        protected object syncLock = new object();

        #endregion

        #region Constructors

        public SystemGuidanceService()
        {
            Id = new Guid("1C7F1F9A-8832-4F80-997F-B725B3F30680");
            Name = "Guidance (System)";
            DataSource = DataSourceFactory.Create(this);
            GuidanceObject = new GuidanceObject(this);
            items = new List<GuidanceCalculation>();
        }

        #endregion

        #region IGuidanceProviderService implementation

        #region Unique Name Interface

        public Guid Id { get; protected set; }
        public string Name { get; protected set; }
        public string Description { get; protected set; }

        #endregion

        public DataSource DataSource { get; private set; }

        public GuidanceObject GuidanceObject { get; private set; }

        #endregion

        #region IGuidanceService

        public ICollection<GuidanceCalculation> Items
        {
            get
            {
                lock (syncLock)
                {
                    // Returns a copy taken under the lock, so callers can enumerate while items
                    // are added or removed.
                    return items.ToArray();
                }
            }
        }

        public virtual void AddItem(GuidanceCalculation item)
        {
            // The item's data source and guidance object are attached before it enters the list,
            // and the event is raised after the lock is released.
            DataSource.AddChild(item.DataSource);
            GuidanceObject.AddChild(item.GuidanceObject);

            lock (syncLock)
            {
                items.Add(item);
            }
            NotifyItemAdded(item);
        }

        public virtual void RemoveItem(GuidanceCalculation item)
        {
            // Removal order: the item's own Remove and Cleanup, then detaching from both trees,
            // then the list, then the event.
            item.Remove();
            item.Cleanup();

            DataSource.RemoveChild(item.DataSource);
            GuidanceObject.RemoveChild(item.GuidanceObject);

            lock (syncLock)
            {
                items.Remove(item);
            }
            NotifyItemRemoved(item);
        }

        public virtual void Clear()
        {
            // Walks from the end because each RemoveItem shrinks items, so the indexes still to
            // visit stay valid.
            for (var i = items.Count - 1; i >= 0; i--)
            {
                RemoveItem(items[i]);
            }
        }

        #endregion

        #region Event Handling

        public event EventHandler<EventArgs<GuidanceCalculation>> ItemAdded;

        private void NotifyItemAdded(GuidanceCalculation item)
        {

            // Copies the handler so an unsubscribe between the check and the call cannot leave it
            // null.
            var h = ItemAdded;
            if (h != null)
            {
                // Any exception from dispatching or from a handler is swallowed, so the
                // notification never makes the add fail.
                try
                {
                    Application.Current.Dispatcher.InvokeIfRequired(() =>
                    h(this, new EventArgs<GuidanceCalculation>(item))
                 );
                }
                catch
                {
                }
            }
        }

        public event EventHandler<EventArgs<GuidanceCalculation>> ItemRemoved;

        private void NotifyItemRemoved(GuidanceCalculation item)
        {

            var h = ItemRemoved;
            if (h != null)
            {
                // Same dispatch and swallowing as for ItemAdded.
                try
                {
                    Application.Current.Dispatcher.InvokeIfRequired(() =>
                        h(this, new EventArgs<GuidanceCalculation>(item))
                    );
                }
                catch
                {
                }
            }
        }

        #endregion
    }
}
