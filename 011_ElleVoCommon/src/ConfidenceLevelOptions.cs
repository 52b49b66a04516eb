namespace ElleVo.Common
{
    /// <summary>
    /// Confidence levels for one-, two- and three-dimensional error figures. The name gives the
    /// dimension and the percentage, so TwoD39 is the 39.34% two-dimensional (1 sigma) level.
    /// ConfidenceLevels.Create maps each option to its scale factor and percentage.
    /// </summary>
    public enum ConfidenceLevelOptions
    {
        OneD68,
        OneD90,
        OneD95,
        OneD99,
        TwoD39,
        TwoD50,
        TwoD63,
        TwoD86,
        TwoD90,
        TwoD95,
        TwoD98,
        TwoD99,
        ThreeD20,
        ThreeD50,
        ThreeD90,
        ThreeD95,
        ThreeD99
    }
}
