/*
 * Defines the contract for an image's origin point and its affine transformation matrix.
 */
using System.Windows;
using System.Windows.Media;

namespace ElleVo.Gis.GeoTiff
{
    interface IImageTransformation
    {
        Point Origin { get; }
        Matrix AffineTransformationMatrix { get; }
    }
}
