using BitMiracle.LibTiff.Classic;
using System;
using System.Collections.Generic;

namespace ElleVo.Gis.GeoTiff
{
    internal static class GeoKeyFactory
    {
        #region Private Fields

        /// <summary>
        /// Maps a geo key id to a factory for its reader. Ids not listed here are skipped when the
        /// keys are read. Every id must appear only once, because the initializer throws on a
        /// duplicate key.
        /// </summary>
        private static readonly Dictionary<ushort, Func<GeoKey>> FactoryMap = new Dictionary<ushort, Func<GeoKey>>
        {
            { GTRasterTypeGeoKey.GeoKey, () => new GTRasterTypeGeoKey() },
            { GTModelTypeGeoKey.GeoKey, () => new GTModelTypeGeoKey() },
            { ProjectedCRSGeoKey.GeoKey, () => new ProjectedCRSGeoKey() },
            { GeodeticCRSGeoKey.GeoKey, () => new GeodeticCRSGeoKey() },
            { VerticalGeoKey.GeoKey, () => new VerticalGeoKey() },
            { GTCitationGeoKey.GeoKey, () => new GTCitationGeoKey() },
            { GeodeticCitationGeoKey.GeoKey, () => new GeodeticCitationGeoKey() },
            { ProjectedCitationGeoKey.GeoKey, () => new ProjectedCitationGeoKey() },
            { VerticalCitationGeoKey.GeoKey, () => new VerticalCitationGeoKey() },
            { GeogAngularUnitsGeoKey.GeoKey, () => new GeogAngularUnitsGeoKey() },
            { GeogAzimuthUnitsGeoKey.GeoKey, () => new GeogAzimuthUnitsGeoKey() },
            { GeogLinearUnitsGeoKey.GeoKey, () => new GeogLinearUnitsGeoKey() },
            { ProjLinearUnitsGeoKey.GeoKey, () => new ProjLinearUnitsGeoKey() },
            { VerticalUnitsGeoKey.GeoKey, () => new VerticalUnitsGeoKey() },
            { GeodeticDatumGeoKey.GeoKey, () => new GeodeticDatumGeoKey() },
            { PrimeMeridianGeoKey.GeoKey, () => new PrimeMeridianGeoKey() },
            { PrimeMeridianLongitudeGeoKey.GeoKey, () => new PrimeMeridianLongitudeGeoKey() },
            { EllipsoidGeoKey.GeoKey, () => new EllipsoidGeoKey() },
            { EllipsoidSemiMajorAxisGeoKey.GeoKey, () => new EllipsoidSemiMajorAxisGeoKey() },
            { 2058, () => new EllipsoidSemiMinorAxisGeoKey() },
            { 2059, () => new EllipsoidInvFlatteningGeoKey() },
            { 4098, () => new VerticalDatumGeoKey() },
            { 3074, () => new ProjectionGeoKey() },
            { 3075, () => new ProjectionMethodGeoKey() },
            { 3078, () => new ProjStdParallel1GeoKey() },
            { 3079, () => new ProjStdParallel2GeoKey() },
            { 3080, () => new ProjNatOriginLongGeoKey() },
            { 3081, () => new ProjNatOriginLatGeoKey() },
            { 3084, () => new ProjFalseOriginLongGeoKey() },
            { 3085, () => new ProjFalseOriginLatGeoKey() },
            { 3088, () => new ProjCenterLongGeoKey() },
            { 3089, () => new ProjCenterLatGeoKey() },
            { 3095, () => new ProjStraightVertPoleLongGeoKey() },
            { 3094, () => new ProjAzimuthAngleGeoKey() },
            { 3082, () => new ProjFalseEastingGeoKey() },
            { 3083, () => new ProjFalseNorthingGeoKey() },
            { 3086, () => new ProjFalseOriginEastingGeoKey() },
            { 3087, () => new ProjFalseOriginNorthingGeoKey() },
            { 3090, () => new ProjCenterEastingGeoKey() },
            { 3091, () => new ProjCenterNorthingGeoKey() },
            { 3092, () => new ProjScaleAtNatOriginGeoKey() },
            { 3093, () => new ProjScaleAtCenterGeoKey() }
        };
        #endregion Private Fields

        #region Methods

        /// <summary>
        /// Reads lazily: each key is read from the tiff only while the result is being enumerated,
        /// so the tiff must stay open until then.
        /// </summary>
        public static IEnumerable<GeoKey> ReadKeys(IEnumerable<KeyEntry> keyEntries, Tiff tiff)
        {
            foreach (var key in keyEntries)
            {
                if (FactoryMap.TryGetValue(key.KeyId, out Func<GeoKey> create))
                {
                    var geoKey = create();
                    geoKey.Read(key, tiff);
                    yield return geoKey;
                }
            }
        }

        #endregion Methods
    }
}
