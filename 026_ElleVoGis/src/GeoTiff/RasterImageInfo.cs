/*
 * Result of loading a raster: the image, its pixel size, the world position of pixel (0, 0), the
 * y-flipped view matrix and the world bounding box.
 */
using System.Windows;
using System.Windows.Media;
using NetTopologySuite.Geometries;
using Point = System.Windows.Point;

namespace ElleVo.Gis.GeoTiff
{
    internal class RasterImageInfo
    {
        public ImageSource ImageSource
        {
            get; set;
        }

        public Size ImageSize
        {
            get; set;
        }

        public Point ImageOrigin
        {
            get; set;
        }

        public Matrix TransformationMatrix
        {
            get; set;
        }

        public Envelope WorldEnvelope
        {
            get; set;
        }
    }
}
