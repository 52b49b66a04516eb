using System;

namespace ElleVo.Common.Units;

public partial struct Area
{
    /// <summary>
    /// The length whose square is this area, in metres, e.g. a standard deviation from a
    /// variance in square metres. Invalid (or a negative area) gives Length.Invalid.
    /// </summary>
    public Length SquareRoot()
    {
        if (IsInvalid)
            return Length.Invalid;

        var squareMetres = SquareMetres;
        return squareMetres < 0 ? Length.Invalid : Length.FromMetres(Math.Sqrt(squareMetres));
    }
}
