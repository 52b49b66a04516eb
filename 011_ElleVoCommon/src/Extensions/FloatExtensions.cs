namespace ElleVo.Common.Extensions
{
    public static class FloatExtensions
    {
        /// <summary>
        /// True for a finite number: neither NaN nor an infinity.
        /// </summary>
        public static bool IsValid(this float value)
        {
            return !float.IsNaN(value) && !float.IsInfinity(value);
        }
    }
}
