using System.Xml.Linq;

namespace ElleVo.Common.Units;

/// <summary>
/// Unit values read from the elements they were written to; null when the element does not hold one.
/// </summary>
public static class XElementUnitExtensions
{
    public static Length? AsLength(this XElement element) => (Length?)element;

    public static Angle? AsAngle(this XElement element) => (Angle?)element;

    public static Speed? AsSpeed(this XElement element) => (Speed?)element;
}
