namespace ElleVo.Common
{
    /// <summary>
    /// Basis used by InterpolateRbf to turn the range between two stations into a weight.
    /// </summary>
    public enum RadialBasisFunction
    {
        Gaussian,
        MultiQuadric,
        InverseMultiQuadric,
        ThinPlateSpline
    }
}
