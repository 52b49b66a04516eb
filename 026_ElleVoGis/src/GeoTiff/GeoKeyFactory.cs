/*
 * Turns parsed key-directory entries into typed GeoKey objects. A static map from key ID to
 * constructor picks the class for each entry. The new object then pulls its own value through
 * Read, which calls ReadKeyValue on the same Tiff. Entries whose ID is not in the map are dropped
 * without error.
 */
using BitMiracle.LibTiff.Classic;
using System;
using System.Collections.Generic;

namespace ElleVo.Gis.GeoTiff
{
    internal static class GeoKeyFactory
    {
        #region Private Fields

        /// <summary>
        /// The keys are each class's GeoKey constant, converted to ushort at compile time. A second
        /// entry with an ID already present would make this initializer throw when the type is
        /// first used, so each ID must appear once.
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
            { EllipsoidSemiMinorAxisGeoKey.GeoKey, () => new EllipsoidSemiMinorAxisGeoKey() },
            { EllipsoidInvFlatteningGeoKey.GeoKey, () => new EllipsoidInvFlatteningGeoKey() },
            { VerticalDatumGeoKey.GeoKey, () => new VerticalDatumGeoKey() },
            { ProjectionGeoKey.GeoKey, () => new ProjectionGeoKey() },
            { ProjectionMethodGeoKey.GeoKey, () => new ProjectionMethodGeoKey() },
            { ProjStdParallel1GeoKey.GeoKey, () => new ProjStdParallel1GeoKey() },
            { ProjStdParallel2GeoKey.GeoKey, () => new ProjStdParallel2GeoKey() },
            { ProjNatOriginLongGeoKey.GeoKey, () => new ProjNatOriginLongGeoKey() },
            { ProjNatOriginLatGeoKey.GeoKey, () => new ProjNatOriginLatGeoKey() },
            { ProjFalseOriginLongGeoKey.GeoKey, () => new ProjFalseOriginLongGeoKey() },
            { ProjFalseOriginLatGeoKey.GeoKey, () => new ProjFalseOriginLatGeoKey() },
            { ProjCenterLongGeoKey.GeoKey, () => new ProjCenterLongGeoKey() },
            { ProjCenterLatGeoKey.GeoKey, () => new ProjCenterLatGeoKey() },
            { ProjStraightVertPoleLongGeoKey.GeoKey, () => new ProjStraightVertPoleLongGeoKey() },
            { ProjAzimuthAngleGeoKey.GeoKey, () => new ProjAzimuthAngleGeoKey() },
            { ProjFalseEastingGeoKey.GeoKey, () => new ProjFalseEastingGeoKey() },
            { ProjFalseNorthingGeoKey.GeoKey, () => new ProjFalseNorthingGeoKey() },
            { ProjFalseOriginEastingGeoKey.GeoKey, () => new ProjFalseOriginEastingGeoKey() },
            { ProjFalseOriginNorthingGeoKey.GeoKey, () => new ProjFalseOriginNorthingGeoKey() },
            { ProjCenterEastingGeoKey.GeoKey, () => new ProjCenterEastingGeoKey() },
            { ProjCenterNorthingGeoKey.GeoKey, () => new ProjCenterNorthingGeoKey() },
            { ProjScaleAtNatOriginGeoKey.GeoKey, () => new ProjScaleAtNatOriginGeoKey() },
            { ProjScaleAtCenterGeoKey.GeoKey, () => new ProjScaleAtCenterGeoKey() }
        };
        #endregion Private Fields

        #region Methods

        /// <summary>
        /// Runs lazily: nothing is read until the result is enumerated, and every enumeration reads
        /// again. The Tiff must therefore stay open until the caller has finished iterating.
        /// </summary>
        public static IEnumerable<GeoKey> ReadKeys(IEnumerable<KeyEntry> keyEntries, Tiff tiff)
        {
            foreach (var key in keyEntries)
            {
                // IDs without a class here are skipped, so the output can be shorter than the
                // input but keeps the input's order.
                if (FactoryMap.TryGetValue(key.KeyId, out Func<GeoKey> create))
                {
                    // A fresh instance per entry means two entries with the same ID yield two
                    // separate objects. An exception thrown by Read ends the enumeration at that
                    // entry.
                    var geoKey = create();
                    geoKey.Read(key, tiff);
                    yield return geoKey;
                }
            }
        }

        #endregion Methods
    }
}
