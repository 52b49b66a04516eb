/*
 * Declares a vertical CRS: identity, unit, Vertical1D conversions to and from a working form, and
 * turning a raw double into a Length.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;

namespace ElleVo.Geodetics
{
    public interface IVerticalCrs
    {
        int CrsCode { get; }
        string CrsKind { get; }
        string CrsName { get; }
        CrsDescription CrsDescription { get; }
        Unit UoM { get; }
        Vertical1D ToWorking(Vertical1D vertical1D);
        Vertical1D FromWorking(Vertical1D vertical1D);

        Length ToVerticalLength(double value);
    }
}
