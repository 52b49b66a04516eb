namespace ElleVo.Common.Units;

public partial struct Length
{
    /// <summary>
    /// Whether this length lies between the two bounds, both included ("II": inclusive,
    /// inclusive), whichever of the two is the larger. False when any of the three is invalid.
    /// </summary>
    public bool IsBetweenII(Length bound1, Length bound2)
    {
        if (IsInvalid || bound1.IsInvalid || bound2.IsInvalid)
            return false;

        var low = bound1.CompareTo(bound2) <= 0 ? bound1 : bound2;
        var high = bound1.CompareTo(bound2) <= 0 ? bound2 : bound1;
        return CompareTo(low) >= 0 && CompareTo(high) <= 0;
    }
}
