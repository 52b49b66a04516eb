/*
 * Reads citation text for four GeoKey IDs. Each subclass only supplies the ID constant that
 * GeoKeyFactory maps to it. The shared Read stores the string that ReadKeyValue returns, so the
 * entry must point into the ASCII parameters or the cast throws.
 */
using BitMiracle.LibTiff.Classic;

namespace ElleVo.Gis.GeoTiff
{
    internal abstract class CitationGeoKeys : GeoKey
    {
        #region Public Properties

        public string Citation { get; set; }

        #endregion Public Properties
        #region Methods

        public override void Read(KeyEntry key, Tiff tiff)
        {
            Citation = (string)tiff.ReadKeyValue(key);
        }

        #endregion Methods
    }

    internal class GTCitationGeoKey : CitationGeoKeys
    {
        public const int GeoKey = 1026;
    }

    internal class GeodeticCitationGeoKey : CitationGeoKeys
    {
        public const int GeoKey = 2049;
    }

    internal class ProjectedCitationGeoKey : CitationGeoKeys
    {
        public const int GeoKey = 3073;
    }

    internal class VerticalCitationGeoKey : CitationGeoKeys
    {
        public const int GeoKey = 4097;
    }
}
