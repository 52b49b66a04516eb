/*
 * Shows the Name and Description of a watched item as two child text entries, and refills them
 * whenever that item raises ConfigChanged. The base item comes from the first constructor
 * argument, while the displayed values come from uniqueItem. The subscription made in the
 * constructor is removed again in OnCleanup.
 */
using System;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;

namespace ElleVo.BigTextView.Models
{
    public class AttributesText :TextItem
    {
        protected readonly IUniqueName uniqueItem;
        protected readonly TextItem<string> nameText;
        protected readonly TextItem<string> descriptionText;

        public AttributesText(IUniqueName item, IUniqueName uniqueItem)
            : base(item)
        {
            this.uniqueItem = uniqueItem;

            nameText = new TextItem<string>(UniqueName.CreateForNamespace(Id, "Name"), o => o);
            descriptionText = new TextItem<string>(UniqueName.CreateForNamespace(Id, "Description"), o => o);

            AddItem(nameText);
            AddItem(descriptionText);

            // Filled once at construction, so both entries carry values before any config change
            // arrives.
            UpdateData(uniqueItem);

            // An item that does not implement IConfigChanged is shown once and never refreshed.
            var itemConfigChanged = uniqueItem as IConfigChanged;
            if (itemConfigChanged != null)
            {
                itemConfigChanged.ConfigChanged += OnItemConfigChanged;
            }
        }

        protected virtual void OnItemConfigChanged(object sender, EventArgs e)
        {
            UpdateData(uniqueItem);
        }

        protected virtual void UpdateData(IUniqueName item)
        {
            // Each entry reads TimeController.SystemNow separately, so the two timestamps may
            // differ slightly.
            nameText.UpdateData(TimeController.SystemNow, item.Name);
            descriptionText.UpdateData(TimeController.SystemNow, item.Description);
        }

        protected override void OnCleanup()
        {
            // Mirrors the constructor's subscription, so the watched item no longer calls back
            // into this object after cleanup.
            var itemConfigChanged = uniqueItem as IConfigChanged;
            if (itemConfigChanged != null)
            {
                itemConfigChanged.ConfigChanged -= OnItemConfigChanged;
            }

            base.OnCleanup();
        }
    }
}
