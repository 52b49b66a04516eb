namespace ElleVo.IO.QuavevikEvnevio.Profiler
{
    /// <summary>
    /// Pulse Loss, PR Saturation flag
    /// Bit 0: PL – 1 indicates 5 lost samples detected since last change of slot (profile corrupted).
    /// Bit 1: PR Saturation flag 1 indicates saturation. 0 indicates no saturation occurred since last change of slot.
    /// Bit 2: Overrun – 1 = No more space to save processed results for host reading, – processing continuing.
    /// Bit: 3-7: Spare
    /// </summary>
    internal enum PrimaryPulseSlotResult
    {
        /// <summary>
        /// These values are sequential, not bit masks, so a status byte cannot be cast to this enum
        /// directly; each bit must be tested and mapped to one of a pair.
        /// </summary>
        NoPulseLoss = 0,
        PulseLoss,
        NotSaturated,
        Saturated,
        NoOverrun,
        Overrun
    }
}
