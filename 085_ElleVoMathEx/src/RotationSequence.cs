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

        /// <summary>
        /// Yaw, pitch, roll: about Z, then Y, then X.
        /// </summary>
        YPR = ZYX,
    } // end RotationSequence

} // end namespace ElleVo.MathEx
