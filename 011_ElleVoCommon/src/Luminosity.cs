namespace ElleVo.Common;

/// <summary>
/// How light the colours of RandomColor are: Bright (saturated and light), Light (pale), Dark,
/// or any (Random).
/// </summary>
public enum Luminosity
{
    Random,
    Bright,
    Light,
    Dark,

    /// <summary>
    /// Between Dark and Light: mid saturation and mid brightness.
    /// </summary>
    Medium,
}
