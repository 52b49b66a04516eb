/*
 * Combines horizontal and vertical velocity groups under one parent and splits each update between
 * them: east, north and convergence go to the horizontal group, and up speed goes to the vertical
 * one.
 */
using ElleVo.Common.Units;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Helpers;
using System;

namespace ElleVo.BigTextView.Models
{
    public class VelocityText : TextItem
    {
        private readonly HorzVelocityText horzVelocityText;
        private readonly VertVelocityText vertVelocityText;

        public VelocityText(IUniqueName item) : base(item)
        {
            horzVelocityText = new HorzVelocityText(UniqueName.CreateForNamespace(item.Id, "Horz"));
            vertVelocityText = new VertVelocityText(UniqueName.CreateForNamespace(item.Id, "Vert"));

            AddItem(horzVelocityText);
            AddItem(vertVelocityText);
        }

        /// <summary>
        /// The two groups are updated one after the other with the same system time.
        /// </summary>
        public void UpdateData(TimeSpan systemTime, Speed speedEast, Speed speedNorth, Angle convergence, Speed speedUp)
        {
            horzVelocityText.UpdateData(systemTime, speedEast, speedNorth, convergence);
            vertVelocityText.UpdateData(systemTime, speedUp);
        }
    }
}
