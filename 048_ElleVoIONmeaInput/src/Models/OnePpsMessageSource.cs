namespace ElleVo.IO.NmeaInput.Models
{
  /// <summary>
  /// None comes first, so it is the value (0) of an unset field.
  /// </summary>
  public enum OnePpsMessageSource
  {
    None,
    ZDA,
    RMC,
    GGA,
    GLL,
  }
}
