/*
 * Mirrors the descriptive attributes of a guidance calculation into six string text children:
 * name, description, and the name and path of its from and to items. When a calculation is passed
 * to the constructor, the children are filled at once and refilled on each ConfigChanged event,
 * and OnCleanup removes that subscription. Without a calculation the field stays null and nothing
 * here ever updates the children.
 */
using ElleVo.BigTextView.Models;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Guidance.Calculations;
using System;

namespace ElleVo.Guidance.Models
{
    public class GuidanceCalculationAttributesText : TextItem
    {
        private readonly GuidanceCalculation guidanceCalc;

        private readonly TextItem<string> nameText;
        private readonly TextItem<string> descriptionText;
        private readonly TextItem<string> fromNameText;
        private readonly TextItem<string> toNameText;
        private readonly TextItem<string> fromPathText;
        private readonly TextItem<string> toPathText;

        public GuidanceCalculationAttributesText(IUniqueName item, GuidanceCalculation guidanceCalc = null) : base(item)
        {
            // Each child shows its string as given, since the formatter returns the value
            // unchanged.
            nameText = new TextItem<string>(UniqueName.CreateForNamespace(Id, "Name"), o => o, null);
            descriptionText = new TextItem<string>(UniqueName.CreateForNamespace(Id, "Description"), o => o, null);
            fromNameText = new TextItem<string>(UniqueName.CreateForNamespace(Id, "From Name"), o => o, null);
            toNameText = new TextItem<string>(UniqueName.CreateForNamespace(Id, "To Name"), o => o, null);
            fromPathText = new TextItem<string>(UniqueName.CreateForNamespace(Id, "From Path"), o => o, null);
            toPathText = new TextItem<string>(UniqueName.CreateForNamespace(Id, "To Path"), o => o, null);

            AddItem(nameText);
            AddItem(descriptionText);
            AddItem(fromNameText);
            AddItem(toNameText);
            AddItem(fromPathText);
            AddItem(toPathText);

            // The field is assigned before the first call because the handler reads the stored
            // calculation, not the sender. Calling it once before subscribing fills the text
            // without waiting for a change.
            if (guidanceCalc != null)
            {
                this.guidanceCalc = guidanceCalc;
                OnGuidanceCalculationChanged(guidanceCalc, EventArgs.Empty);
                guidanceCalc.ConfigChanged += OnGuidanceCalculationChanged;
            }
        }

        public GuidanceCalculation GuidanceCalculation
        {
            get { return guidanceCalc; }
        }

        public TextItem<string> NameText
        {
            get { return nameText; }
        }

        public TextItem<string> FromNameText
        {
            get { return fromNameText; }
        }

        public TextItem<string> ToNameText
        {
            get { return toNameText; }
        }

        public TextItem<string> FromPathText
        {
            get { return fromPathText; }
        }

        public TextItem<string> ToPathText
        {
            get { return toPathText; }
        }

        private void OnGuidanceCalculationChanged(object sender, EventArgs e)
        {
            // Only the sender's type is checked; the values themselves come from the stored
            // calculation.
            if (sender is GuidanceCalculation)
            {
                // SystemNow is read anew for each child, so the six timestamps may differ
                // slightly.
                nameText.UpdateData(TimeController.SystemNow, guidanceCalc.Name);
                descriptionText.UpdateData(TimeController.SystemNow, guidanceCalc.Description);
                var from = guidanceCalc.FromItem;
                var to = guidanceCalc.ToItem;

                // A missing from or to item shows as "--" in both its name text and its path text.
                fromNameText.UpdateData(TimeController.SystemNow, from != null ? from.Name : "--");
                toNameText.UpdateData(TimeController.SystemNow, to != null ? to.Name : "--");

                fromPathText.UpdateData(TimeController.SystemNow, from != null ? from.Path : "--");
                toPathText.UpdateData(TimeController.SystemNow, to != null ? to.Path : "--");
            }
        }

        /// <summary>
        /// Unsubscribes so the calculation no longer calls into this item. The null check matches
        /// the constructor, which subscribes only when a calculation was given.
        /// </summary>
        protected override void OnCleanup()
        {
            if (guidanceCalc != null)
                guidanceCalc.ConfigChanged -= OnGuidanceCalculationChanged;
        }
    }
}
