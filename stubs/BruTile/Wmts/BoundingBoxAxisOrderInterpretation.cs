// Stand-in for BruTile: how WmtsParser reads the axis order of TopLeftCorner coordinates.
namespace BruTile.Wmts
{
    public enum BoundingBoxAxisOrderInterpretation
    {
        /// <summary>First value x (easting/longitude), second y.</summary>
        Natural,
        /// <summary>First value y (latitude), second x.</summary>
        Geographic,
        /// <summary>As the CRS defines it: y first for geographic EPSG CRSs, x first otherwise.</summary>
        CRS,
    }
}
