/*
 * Groups a true distance and a grid distance under one parent. Both children share the same
 * distance formatter and are fed independently by UpdateData.
 */
using ElleVo.Common.Units;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Helpers;
using System;

namespace ElleVo.BigTextView.Models
{
    public class DistanceText : TextItem
    {
        private readonly TextItem<Length> trueText;
        private readonly TextItem<Length> gridText;

        public DistanceText(IUniqueName item) : base(item)
        {
            trueText = new TextItem<Length>(UniqueName.CreateForNamespace(item.Id, "True"), o => o.ToDistanceString());
            gridText = new TextItem<Length>(UniqueName.CreateForNamespace(item.Id, "Grid"), o => o.ToDistanceString());
            AddItem(trueText);
            AddItem(gridText);
        }

        /// <summary>
        /// Exposed so callers can reach each child directly.
        /// </summary>
        public TextItem<Length> TrueText => trueText;
        public TextItem<Length> GridText => gridText;

        /// <summary>
        /// The two lengths are not checked against each other; each child receives exactly the
        /// value passed.
        /// </summary>
        public void UpdateData(TimeSpan systemTime, Length trueDistance, Length gridDistance)
        {
            trueText.UpdateData(systemTime, trueDistance);
            gridText.UpdateData(systemTime, gridDistance);
        }
    }
}
