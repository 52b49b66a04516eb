// Stand-in for GeographicLib: the results of a geodesic computation.
namespace GeographicLib;

public class GeodesicData
{
    /// <summary>Latitude of the end point, in degrees.</summary>
    public double Latitude { get; internal set; }

    /// <summary>Longitude of the end point, in degrees, reduced to (-180, 180].</summary>
    public double Longitude { get; internal set; }

    /// <summary>Forward azimuth at the start point, in degrees clockwise from north.</summary>
    public double Azimuth1 { get; internal set; }

    /// <summary>Forward azimuth at the end point, in degrees clockwise from north.</summary>
    public double Azimuth2 { get; internal set; }

    /// <summary>Length of the geodesic, in metres.</summary>
    public double Distance { get; internal set; }
}
