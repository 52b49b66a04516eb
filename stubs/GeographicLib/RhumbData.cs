// Stand-in for GeographicLib: the results of a rhumb line computation.
namespace GeographicLib;

public class RhumbData
{
    /// <summary>Latitude of the end point, in degrees.</summary>
    public double Latitude { get; internal set; }

    /// <summary>Longitude of the end point, in degrees, reduced to (-180, 180].</summary>
    public double Longitude { get; internal set; }

    /// <summary>The constant azimuth of the rhumb line, in degrees clockwise from north.</summary>
    public double Azimuth { get; internal set; }

    /// <summary>Length of the rhumb line, in metres.</summary>
    public double Distance { get; internal set; }
}
