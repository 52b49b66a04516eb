namespace ElleVo.NavViewCore.Observations.DataSentences
{
    /// <summary>
    /// The degree notes give the offsets that go with each mode.
    /// </summary>
    public enum HeadingMode
    {
        Autonomous, // (S7K not described but does not match others)
        Estimated,  // (S7K not described but does not match others)
        Manual,     // -2.5 deg
        Simulator,  // -5.0 deg
        NotValid    // -7.5 deg
    }
}
