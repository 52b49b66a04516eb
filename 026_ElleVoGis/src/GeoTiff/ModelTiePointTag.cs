/*
 * Create looks up the model tie point field and returns null if the file lacks it. Otherwise
 * Values is element 1 of the field as a double array, kept unparsed for callers to interpret.
 */
using BitMiracle.LibTiff.Classic;

namespace ElleVo.Gis.GeoTiff
{
    internal class ModelTiePointTag
    {
        #region Public Methods

        public static ModelTiePointTag Create(Tiff tiff)
        {
            var tag = tiff.GetField(TiffTag.GEOTIFF_MODELTIEPOINTTAG);
            if (tag == null)
            {
                return null;
            }

            var tiePoints = new ModelTiePointTag { Values = tag[1].ToDoubleArray() };
            return tiePoints;
        }

        #endregion Public Methods
        #region Public Properties

        public double[] Values { get; private set; }

        #endregion Public Properties
    }
}
