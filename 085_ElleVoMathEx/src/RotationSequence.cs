namespace ElleVo.MathEx
{
    /// <summary>
    /// The member order sets the underlying values, so reordering changes stored or compared
    /// values.
    /// </summary>
    public enum RotationSequence
    {
        ZYX,
        ZXY,
        YXZ,
        XYZ,
    } // end RotationSequence

} // end namespace ElleVo.MathEx
