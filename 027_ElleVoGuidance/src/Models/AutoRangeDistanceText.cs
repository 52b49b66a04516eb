/*
 * Wraps distance values as display text. AutoRangeDistanceText holds a true and a grid distance
 * child, each formatted with AutoRangeString, while AutoRangeDistanceNauticalText holds only a
 * true distance formatted with AutoRangeNauticalString. Each child is registered with AddItem in
 * its constructor, and UpdateData forwards new values to the children under one shared system
 * time.
 */
using ElleVo.BigTextView.Models;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using System;

namespace ElleVo.Guidance.Models
{
    public class AutoRangeDistanceText :TextItem
    {
        private readonly TextItem<Length> trueText;
        private readonly TextItem<Length> gridText;

        public AutoRangeDistanceText(IUniqueName item) : base(item)
        {
            // Child ids are the parent's id namespaced with the suffixes "True" and "Grid", which
            // keeps the two children apart within the same parent.
            trueText = new TextItem<Length>(UniqueName.CreateForNamespace(item.Id, "True"), o => o.AutoRangeString());
            gridText = new TextItem<Length>(UniqueName.CreateForNamespace(item.Id, "Grid"), o => o.AutoRangeString());

            AddItem(trueText);
            AddItem(gridText);
        }

        public TextItem<Length> TrueText
        {
            get { return trueText; }
        }

        public TextItem<Length> GridText
        {
            get { return gridText; }
        }

        /// <summary>
        /// Both children receive the same timestamp, so the true and grid values are stamped as one
        /// reading.
        /// </summary>
        public void UpdateData(TimeSpan systemTime, Length trueDistance, Length gridDistance)
        {
            trueText.UpdateData(systemTime, trueDistance);
            gridText.UpdateData(systemTime, gridDistance);
        }
    }


    public class AutoRangeDistanceNauticalText : TextItem
    {
        private readonly TextItem<Length> trueText;

        public AutoRangeDistanceNauticalText(IUniqueName item) : base(item)
        {
            // Only a true distance is kept here, formatted with the nautical auto-range string
            // instead of AutoRangeString.
            trueText = new TextItem<Length>(UniqueName.CreateForNamespace(item.Id, "True"), o => o.AutoRangeNauticalString());

            AddItem(trueText);
        }

        public TextItem<Length> TrueText
        {
            get { return trueText; }
        }


        public void UpdateData(TimeSpan systemTime, Length trueDistance)
        {
            trueText.UpdateData(systemTime, trueDistance);
        }
    }
}
