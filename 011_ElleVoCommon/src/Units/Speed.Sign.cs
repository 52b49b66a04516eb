using System;

namespace ElleVo.Common.Units;

public partial struct Speed
{
    /// <summary>
    /// The speed the other way (the same magnitude, opposite sign), in the same unit, e.g. a
    /// speed down from a speed up. Invalid stays Invalid.
    /// </summary>
    public Speed Inverse()
    {
        return IsInvalid ? Invalid : -this;
    }

    /// <summary>
    /// The magnitude of the speed, in the same unit. Invalid stays Invalid.
    /// </summary>
    public Speed AbsoluteValue()
    {
        return IsInvalid ? Invalid : new Speed(Math.Abs(Value), Units);
    }
}
