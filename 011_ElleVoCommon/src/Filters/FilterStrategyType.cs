namespace ElleVo.Common.Filters
{
    /// <summary>
    /// Implicitly numbered 0–4; inserting a member shifts later values if stored numerically.
    /// </summary>
    public enum FilterStrategyType
    {
        EMA, // Exponential Moving Average
        MMA, // Modified Moving Average
        SMA, // Simple Moving Average
        FM, // FM Crouch
        NoOp // No filtering
    }
}
