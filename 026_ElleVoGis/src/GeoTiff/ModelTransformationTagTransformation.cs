/*
 * Takes the 2D part of a ModelTransformationTag: values 0, 1, 4 and 5 become the linear terms and
 * values 3 and 7 become the origin.
 */
using System.Windows;
using System.Windows.Media;

namespace ElleVo.Gis.GeoTiff
{
    internal class ModelTransformationTagTransformation : IImageTransformation
    {
        public static ModelTransformationTagTransformation Create(ModelTransformationTag modelTransformationTag)
        {
            return new ModelTransformationTagTransformation
            {
                AffineTransformationMatrix = new Matrix(modelTransformationTag.Values[0], modelTransformationTag.Values[4], modelTransformationTag.Values[1], modelTransformationTag.Values[5], 0, 0),
                Origin = new Point(modelTransformationTag.Values[3], modelTransformationTag.Values[7])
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
