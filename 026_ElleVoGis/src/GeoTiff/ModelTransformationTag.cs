/*
 * Create fetches the model transformation field and returns null when it is missing. Otherwise it
 * wraps element 1 of the field as doubles in Values, which has a private setter.
 */
using BitMiracle.LibTiff.Classic;

namespace ElleVo.Gis.GeoTiff
{
    internal class ModelTransformationTag
    {
        #region Methods

        public static ModelTransformationTag Create(Tiff tiff)
        {
            var tag = tiff.GetField(TiffTag.GEOTIFF_MODELTRANSFORMATIONTAG);
            if (tag == null)
            {
                return null;
            }

            var transform = new ModelTransformationTag { Values = tag[1].ToDoubleArray() };
            return transform;
        }

        #endregion Methods
        #region Properties

        public double[] Values { get; private set; }

        #endregion Properties
    }
}
