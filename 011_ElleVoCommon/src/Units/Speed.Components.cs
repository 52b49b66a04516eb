using System;

namespace ElleVo.Common.Units;

public partial struct Speed
{
    /// <summary>
    /// The speed of a velocity from its two horizontal components (east and north): the length
    /// sqrt(east² + north²), in the unit of <paramref name="east"/>. Invalid when either component is.
    /// </summary>
    public Speed(Speed east, Speed north)
    {
        if (east.IsInvalid || north.IsInvalid)
        {
            this.value = InvalidValue;
            this.units = BaseUnit;
            return;
        }

        double n = north.ToUnitType(east.Units).Value;
        this.value = Math.Sqrt(east.Value * east.Value + n * n);
        this.units = east.Units;
    }
}
