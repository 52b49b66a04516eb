namespace ElleVo.Common.Extensions
{
    public static class DoubleExtensions
    {
        /// <summary>
        /// True for a finite number: neither NaN nor an infinity.
        /// </summary>
        public static bool IsValid(this double value)
        {
            return !double.IsNaN(value) && !double.IsInfinity(value);
        }

        /// <summary>
        /// True for NaN or an infinity.
        /// </summary>
        public static bool IsInValid(this double value)
        {
            return double.IsNaN(value) || double.IsInfinity(value);
        }
    }
}
