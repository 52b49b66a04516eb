/*
 * Groups a 2D position, an elevation and an altitude under one text item. UpdateData takes the
 * position in projected form together with a projected-to-geographic conversion, so the nested
 * Coordinate2DText fills both its geographic and projected lines. The nested item gets no target
 * CRS function, so no transformed line appears under this item.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using System;

namespace ElleVo.BigTextView.Models
{
    public class Coordinate3DText : TextItem
    {
        private readonly Coordinate2DText referencePointText;
        private readonly ElevationText referencePointElevationText;
        private readonly TextItem<Length> referencePointAltitudeText;

        public Coordinate3DText(IUniqueName item) : base(item)
        {
            referencePointText = new Coordinate2DText(UniqueName.CreateForNamespace(item.Id, "Position 2D"));
            referencePointElevationText = new ElevationText(UniqueName.CreateForNamespace(item.Id, "Elevation"), true);
            // The altitude is formatted with the same elevation display string as the elevation
            // line.
            referencePointAltitudeText = new TextItem<Length>(UniqueName.CreateForNamespace(item.Id, "Altitude"), o => o.ToDisplayElevationString());

            AddItem(referencePointText);
            AddItem(referencePointElevationText);
            AddItem(referencePointAltitudeText);
        }

        /// <summary>
        /// All three children are stamped with the same system time.
        /// </summary>
        public void UpdateData(TimeSpan systemTime, Projected2D projected2D, Func<Projected2D, Geographic2D> conversion, Length elevation, Length altitude)
        {
            referencePointText.UpdateData(systemTime, projected2D, conversion);
            referencePointElevationText.UpdateData(systemTime, elevation);
            referencePointAltitudeText.UpdateData(systemTime, altitude);
        }
    }
}
