namespace ElleVo.Common;

/// <summary>
/// The hues RandomColor picks from: any hue, one colour family, or greys (Monochrome).
/// </summary>
public enum ColorScheme
{
    Random,
    Red,
    Orange,
    Yellow,
    Green,
    Blue,
    Purple,
    Pink,
    Monochrome,
}
