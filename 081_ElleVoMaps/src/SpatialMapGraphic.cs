/*
 * Wraps a MapGraphic as spatial data for a spatial index. Its envelope is computed once, in the
 * constructor, so later changes to Location or ReferenceLocation are not reflected. With a
 * reference location, the envelope is the box spanning both points; without one, it is a zero-size
 * box at the location.
 */
using System;
using System.Linq;
using ElleVo.Common.Cad.SpatialIndex;
using ElleVo.Common.Interfaces;
using ElleVo.Modules.Menu;

namespace ElleVo.Maps
{
    public class SpatialMapGraphic : ISpatialData
    {
        private readonly Envelope envelope;

        public SpatialMapGraphic(MapGraphic mapGraphic)
        {
            this.MapGraphic = mapGraphic;

            if (this.MapGraphic.ReferenceLocation is {} referenceLocation)
            {
                // Example: Location (5,2) and reference (1,4) give minX 1, maxX 5, minY 2, maxY 4,
                // so the envelope is (1,2)-(5,4).
                var minX = Math.Min(this.MapGraphic.Location.X, referenceLocation.X);
                var maxX = Math.Max(this.MapGraphic.Location.X, referenceLocation.X);
                var minY = Math.Min(this.MapGraphic.Location.Y, referenceLocation.Y);
                var maxY = Math.Max(this.MapGraphic.Location.Y, referenceLocation.Y);

                this.envelope = new Envelope(minX, minY, maxX, maxY);
            }
            else
            {
                // Min and max are the same point, so the envelope has zero width and height.
                this.envelope = new Envelope(mapGraphic.Location.X, mapGraphic.Location.Y, mapGraphic.Location.X, mapGraphic.Location.Y);
            }
        }

        public MapGraphic MapGraphic { get; }

        public ref readonly Envelope Envelope => ref envelope;
    }
}
