/*
 * One row of imported or extended profile data: each value is paired with a Has flag that tells
 * whether the value was filled in.
 */
namespace ElleVo.Acoustics.ViewModels;
public class DecodedFields
{
  public double Depth { get; set; }
  public bool HasDepth { get; set; }
  public double SoundVelocity { get; set; }
  public bool HasSoundVelocity { get; set; }
  public double Temperature { get; set; }
  public bool HasTemperature { get; set; }
  public double Salinity { get; set; }
  public bool HasSalinity { get; set; }
  public double Pressure { get; set; }
  public bool HasPressure { get; set; }
}
