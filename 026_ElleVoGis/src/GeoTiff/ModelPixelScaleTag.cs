/*
 * Create reads the model pixel scale field from the TIFF and returns null when the field is
 * absent. Otherwise Values holds element 1 of the returned field array, converted to doubles.
 */
using BitMiracle.LibTiff.Classic;

namespace ElleVo.Gis.GeoTiff
{
    internal class ModelPixelScaleTag
    {
        #region Methods

        public static ModelPixelScaleTag Create(Tiff tiff)
        {
            var tag = tiff.GetField(TiffTag.GEOTIFF_MODELPIXELSCALETAG);
            if (tag == null)
            {
                return null;
            }

            var pixelTag = new ModelPixelScaleTag() { Values = tag[1].ToDoubleArray() };
            return pixelTag;
        }
        #endregion Methods

        #region Properties

        public double[] Values { get; private set; }

        #endregion Properties
    }
}
