/*
 * Parses GeoTIFF tie points from groups of six values and picks the top-left one.
 */
using System.Collections.Generic;

namespace ElleVo.Gis.GeoTiff
{
    internal class TiePoint
    {
        /// <summary>
        /// Within a group, values 0 and 1 are the pixel position, truncated to int, and values 3
        /// and 4 are the world position; values 2 and 5 are unused.
        /// </summary>
        public TiePoint(int offset, double[] tag)
        {
            OriginX = tag[3 + offset];
            OriginY = tag[4 + offset];
            PixelOriginX = (int)tag[0 + offset];
            PixelOriginY = (int)tag[1 + offset];
        }

        public double OriginX
        {
            get; set;
        }

        public double OriginY
        {
            get; set;
        }

        public int PixelOriginX
        {
            get; set;
        }

        public int PixelOriginY
        {
            get; set;
        }

        public static List<TiePoint> Parse(ModelTiePointTag tag)
        {
            var tiePoints = new List<TiePoint>();
            // Integer division: 12 values give tie points at offsets 0 and 6, and any leftover
            // values are ignored.
            for (var i = 0; i < tag.Values.Length / 6; i++)
            {
                tiePoints.Add(new TiePoint(i * 6, tag.Values));
            }

            return tiePoints;
        }

        public static TiePoint TopLeft(List<TiePoint> tiePoints)
        {
            TiePoint result = null;

            foreach (var tiePoint in tiePoints)
            {
                // && binds tighter than ||, so X only breaks ties in Y; an empty list returns
                // null.
                if (result == null ||
                    tiePoint.OriginY > result.OriginY ||
                    tiePoint.OriginY == result.OriginY && tiePoint.OriginX < result.OriginX)
                {
                    result = tiePoint;
                }
            }

            return result;
        }
    }
}
