namespace ElleVo.Common.Units
{
    /// <summary>
    /// Unit conversion of a plain number, in the call form value.ConvertUnit(from, to).
    /// </summary>
    public static class DoubleUnitExtensions
    {
        /// <summary>
        /// The value in fromUnit expressed in toUnit (as <see cref="Unit.ConvertUnit"/>).
        /// </summary>
        public static double ConvertUnit(this double value, Unit fromUnit, Unit toUnit)
        {
            return Unit.ConvertUnit(value, fromUnit, toUnit);
        }
    }
}
