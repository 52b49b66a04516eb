// Stand-in for GeographicLib: a rhumb line from a point at a constant azimuth.
namespace GeographicLib;

public class RhumbLine
{
    private readonly Rhumb rhumb;
    private readonly double lat1;
    private readonly double lon1;

    internal RhumbLine(Rhumb rhumb, double lat1, double lon1, double azi12)
    {
        this.rhumb = rhumb;
        this.lat1 = lat1;
        this.lon1 = lon1;
        Azimuth = MathEx.AngNormalize(azi12);
    }

    /// <summary>The constant azimuth of the line, in degrees clockwise from north.</summary>
    public double Azimuth { get; }

    /// <summary>
    /// The point at a distance (metres) along the line.
    /// </summary>
    public RhumbData Position(double s12, GeodesicFlags outmask)
    {
        rhumb.Direct(lat1, lon1, Azimuth, s12, out var lat2, out var lon2);
        return new RhumbData
        {
            Latitude = lat2,
            Longitude = lon2,
            Azimuth = Azimuth,
            Distance = s12,
        };
    }

    /// <summary>
    /// The latitude and longitude (degrees) of the point at a distance (metres) along the line.
    /// </summary>
    public void Position(double s12, out double lat2, out double lon2)
    {
        rhumb.Direct(lat1, lon1, Azimuth, s12, out lat2, out lon2);
    }
}
