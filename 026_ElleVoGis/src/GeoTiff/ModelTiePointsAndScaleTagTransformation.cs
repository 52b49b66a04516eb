/*
 * Builds a pixel-to-world placement from GeoTIFF tie points and pixel scales after checking the
 * sizes of both tags.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace ElleVo.Gis.GeoTiff
{
    internal class ModelTiePointsAndScaleTagTransformation : IImageTransformation
    {
        public static ModelTiePointsAndScaleTagTransformation Create(ModelTiePointTag modelTiePointTag, ModelPixelScaleTag pixelScaleTag)
        {
            if (modelTiePointTag == null ||
                !modelTiePointTag.Values.Any() ||
                modelTiePointTag.Values.Length % 6 != 0)
            {
                throw new ArgumentException("Image transformation requires ModelTiePointTag values in multiples of 6.");
            }

            if (pixelScaleTag == null ||
                pixelScaleTag.Values.Length != 3)
            {
                throw new ArgumentException("Image transformation requires 3 ModelPixelScaleTag values.");
            }

            // The tie point with the greatest Y, then the least X, is moved back to pixel (0, 0).
            // For example, pixel (10, 20) at world (500, 900) with scales 2 and 3 gives origin
            // (480, 960).
            var tiePoint = TiePoint.TopLeft(TiePoint.Parse(modelTiePointTag));
            var originX = tiePoint.OriginX - tiePoint.PixelOriginX * pixelScaleTag.Values[0];
            var originY = tiePoint.OriginY + tiePoint.PixelOriginY * pixelScaleTag.Values[1];

            return new ModelTiePointsAndScaleTagTransformation
            {
                AffineTransformationMatrix = new Matrix(pixelScaleTag.Values[0], 0, 0, -pixelScaleTag.Values[1], 0, 0),
                Origin = new Point(originX, originY)
            };
        }

        public Point Origin
        {
            get; private set;
        }

        public Matrix AffineTransformationMatrix
        {
            get; private set;
        }
    }
}
