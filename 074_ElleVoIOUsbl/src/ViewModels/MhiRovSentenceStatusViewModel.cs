/*
 * Copies one MhiRovDataSentence into read-only properties, one object per row of a status list.
 * All work happens in the constructor, which reads the sentence once. Raw latitude and longitude
 * pairs become Geographic2D points. Status, target-type and signal-to-noise values become display
 * strings. Angles, lengths and temperature keep their unit-bearing types.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.IO.Usbl.DataSentences;

namespace ElleVo.IO.Usbl.ViewModels
{
  internal class MhiRovSentenceStatusViewModel : UsblDataSentenceViewModel
  {
    public MhiRovSentenceStatusViewModel(MhiRovDataSentence datasentence) : base(datasentence)
    {
      Azimuth = datasentence.RovAzimuth;
      SlantRange = datasentence.RovSlantRange;
      // The ship, second ROV and third GPS points are all built from the shared Geodesy instance's
      // WGS84 CRS code, so each point is labelled as WGS84 regardless of its source.
      ShipGps = new Geographic2D(datasentence.Latitude, datasentence.Longitude, Geodesy.Instance.WGS84.CrsCode);
      RovGps2 = new Geographic2D(datasentence.Rov2Latitude, datasentence.Rov2Longitude, Geodesy.Instance.WGS84.CrsCode);
      Gps3 = new Geographic2D(datasentence.Gps3Latitude, datasentence.Gps3Longitude, Geodesy.Instance.WGS84.CrsCode);
      HydroTemperature = datasentence.HydroTemperature;
      HydrophoneRisingStatus = datasentence.HydrophoneRisingStatus;
      HydrophoneDescentStatus = datasentence.HydrophoneDescentStatus;
      // Status and target-type values are kept only as their ToString text, so rows show them as
      // text and hold no typed value to compare against.
      OperationalStatus = datasentence.OperationalStatus.ToString();
      // The "0.0" format always shows one decimal place: 12.34 becomes "12.3" and 7 becomes "7.0".
      RovSNR = datasentence.RovSNR.ToString("0.0");
      RovTargetType = datasentence.RovTargetType.ToString();
      RovStatus = datasentence.RovStatus.ToString();

      // The third GPS target's SNR, type and status are formatted the same way as the ROV's, so
      // both columns read alike.
      Gps3SNR = datasentence.Gps3SNR.ToString("0.0");
      Gps3TargetType = datasentence.Gps3TargetType.ToString();
      Gps3Status = datasentence.Gps3Status.ToString();

      // Depth, azimuth, slant range and X/Y/Z are passed through unformatted, leaving unit display
      // to the Length and Angle types.
      HydroDepth = datasentence.HydroDepth;
      Gps3Azimuth = datasentence.Gps3Azimuth;
      Gps3SlantRange = datasentence.Gps3SlantRange;
      Gps3X = datasentence.Gps3X;
      Gps3Y = datasentence.Gps3Y;
      Gps3Z = datasentence.Gps3Z;
    }

    public int HydrophoneRisingStatus { get; }
    public int HydrophoneDescentStatus { get; }
    public string OperationalStatus { get; }
    public Geographic2D ShipGps { get; }
    public string RovTargetType { get; }
    public string RovStatus { get; }
    public Geographic2D RovGps2 { get; }
    public Angle Azimuth { get; }
    public Length SlantRange { get; }
    public string RovSNR { get; }
    public Geographic2D Gps3 { get; }
    public string Gps3TargetType { get; }
    public string Gps3Status { get; }
    public string Gps3SNR { get; }
    public Temperature HydroTemperature { get; }
    public Length Depth { get; }
    public Length HydroDepth { get; }
    public Angle Gps3Azimuth { get; }
    public Length Gps3SlantRange { get; }
    public Length Gps3X { get; }
    public Length Gps3Y { get; }
    public Length Gps3Z { get; }
  }
}
