/*
 * Defines the contract pairing a feature with the GIS geometry type that classifies it.
 */
using NetTopologySuite.Features;

namespace ElleVo.Gis.Layers
{
    interface IGisLayerData
    {
        Feature Feature { get; }
        GisGeometryType GisGeometryType { get; }
    }
}
