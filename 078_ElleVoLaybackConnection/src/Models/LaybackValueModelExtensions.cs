namespace ElleVo.LaybackConnection.Models
{
    public static class LaybackValueModelExtensions
    {
        /// <summary>
        /// Determines whether the specified value equals another value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="other">The other.</param>
        /// <returns>bool.</returns>
        public static bool EqualsEx(this ILaybackValueModel value, ILaybackValueModel other)
        {
            // A null value is never equal, even when other is also null.
            if (value == null)
            {
                return false;
            }

            // Equality requires both values to have the same concrete type. A fixed value compared
            // with a table gets a null other and returns false.
            if (value is FixedLaybackValue)
            {
                return ((FixedLaybackValue)value).Equals(other as FixedLaybackValue);
            }

            if (value is LaybackTable)
            {
                return ((LaybackTable)value).Equals(other as LaybackTable);
            }

            // Unknown implementations never compare equal, not even to themselves.
            return false;
        }
    }
}
