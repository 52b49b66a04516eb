/*
 * Converts between BruTile Extent and NetTopologySuite Envelope. Envelope's constructor takes the
 * x range and then the y range, while Extent takes the min corner and then the max corner.
 */
using NetTopologySuite.Geometries;

using BruTile;

namespace ElleVo.Gis.Tiles
{
    internal static class ButTileExtensions
    {
        public static Envelope ToEnvelope(this Extent rect)
        {
            return new Envelope(rect.MinX, rect.MaxX, rect.MinY, rect.MaxY);
        }

        public static Extent ToExtent(this Envelope envelope)
        {
            return new Extent(envelope.MinX, envelope.MinY, envelope.MaxX, envelope.MaxY);
        }
    }
}
