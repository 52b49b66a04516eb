// Stand-in for BruTile: KnownTileSource, the predefined web tile services offered in the layer picker.
namespace BruTile.Predefined
{
    public enum KnownTileSource
    {
        OpenStreetMap,
        EsriWorldTopo,
        EsriWorldPhysical,
        EsriWorldShadedRelief,
        EsriWorldReferenceOverlay,
        EsriWorldTransportation,
        EsriWorldBoundariesAndPlaces,
        EsriWorldDarkGrayBase,
        BingAerial,
        BingHybrid,
        BingRoads,
    }
}
