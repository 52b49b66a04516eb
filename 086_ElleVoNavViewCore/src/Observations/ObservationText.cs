/*
 * Serves as the base for classes that show an observation as text items under a parent TextItem.
 * The constructor adds a system-time item, and derived classes create uniquely named items in the
 * parent's namespace and add or remove them. UpdateData refreshes the time item; an override that
 * skips the base call leaves the time unchanged.
 */
using System;
using ElleVo.BigTextView.Models;
using ElleVo.Common.Helpers;

namespace ElleVo.NavViewCore.Observations
{
    public abstract class ObservationText<T> where T : Observation
    {
        readonly SystemTimeText systemTimeText;
        readonly TextItem parent;

        protected ObservationText(TextItem parent)
        {
            if (parent == null)
            {
                // A null parent throws at once, before any item is created or added.
                throw new ArgumentNullException();
            }
            this.parent = parent;
            
            systemTimeText = new SystemTimeText(CreateUniqueName("Time"));
            parent.AddItem(systemTimeText);
        }

        protected UniqueName CreateUniqueName(string staticName, string displayName = null, string description = null)
        {
            // Names are scoped to the parent's Id, so equal static names under different parents
            // stay distinct.
            return UniqueName.CreateForNamespace(parent.Id, staticName, displayName, description);
        }

        protected void AddItem(TextItem item)
        {
            parent.AddItem(item);
        }

        protected void RemoveItem(TextItem item) 
        {
            parent.RemoveItem(item);
        }


        public virtual void UpdateData(T observation)
        {
            systemTimeText.UpdateData(observation.SystemTime);
        }
    }
}
