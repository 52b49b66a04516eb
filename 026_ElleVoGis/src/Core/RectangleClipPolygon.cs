using System;
using NetTopologySuite.Geometries;

namespace ElleVo.Gis.Core
{
    /// <summary>
    /// Clips polygons to a rectangle: the intersection with the rectangle at the given precision.
    /// A polygon that cannot be intersected (an invalid ring) is returned whole.
    /// </summary>
    internal class RectangleClipPolygon
    {
        private readonly Geometry _rectangle;

        public RectangleClipPolygon(Envelope envelope, PrecisionModel precisionModel)
        {
            _rectangle = new GeometryFactory(precisionModel).ToGeometry(envelope);
        }

        public Geometry Clip(Geometry geometry)
        {
            if (_rectangle.EnvelopeInternal.Covers(geometry.EnvelopeInternal))
                return geometry;

            try
            {
                return geometry.Intersection(_rectangle);
            }
            catch (Exception)
            {
                return geometry;
            }
        }
    }
}
