/*
 * Gives the three-value provider config value equality: two configs match when SourceType,
 * DataSourceId, MaxAge and the ConstantValue, ScaleFactor and CMinusO of all three values match.
 * The object overload routes to the typed Equals. The hash is built only from SourceType,
 * DataSourceId and MaxAge, which Equals also compares, so configs that compare equal always get
 * the same hash.
 */
using System;
using System.Collections.Generic;

namespace ElleVo.NavViewCore.Observations
{
    /// <summary>
    /// Two configs are equal when every setting is equal (the parser delegates are not settings).
    /// </summary>
    public partial class ObservationDataProviderEx3Config<TObs, TValue1, TValue2, TValue3>
    {
        public bool Equals(ObservationDataProviderEx3Config<TObs, TValue1, TValue2, TValue3> other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Stops at the first mismatch; EqualityComparer.Default treats two null values as
            // equal, so unset reference-typed values still compare equal.
            return SourceType == other.SourceType
                   && DataSourceId == other.DataSourceId
                   && MaxAge == other.MaxAge
                   && EqualityComparer<TValue1>.Default.Equals(ConstantValue1, other.ConstantValue1)
                   && ScaleFactor1.Equals(other.ScaleFactor1)
                   && EqualityComparer<TValue1>.Default.Equals(CMinusO1, other.CMinusO1)
                   && EqualityComparer<TValue2>.Default.Equals(ConstantValue2, other.ConstantValue2)
                   && ScaleFactor2.Equals(other.ScaleFactor2)
                   && EqualityComparer<TValue2>.Default.Equals(CMinusO2, other.CMinusO2)
                   && EqualityComparer<TValue3>.Default.Equals(ConstantValue3, other.ConstantValue3)
                   && ScaleFactor3.Equals(other.ScaleFactor3)
                   && EqualityComparer<TValue3>.Default.Equals(CMinusO3, other.CMinusO3);
        }

        public override bool Equals(object obj)
        {
            // A null argument or any other type, even this class with different type arguments,
            // makes the cast null, so false is returned.
            return Equals(obj as ObservationDataProviderEx3Config<TObs, TValue1, TValue2, TValue3>);
        }

        /// <summary>
        /// Built from the settings that rarely change once a config is in use.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                // Starts from the enum's integer value; each following step multiplies by 397 and
                // XORs in the next setting's hash, wrapping on overflow.
                var hash = (int)SourceType;
                hash = (hash * 397) ^ DataSourceId.GetHashCode();
                hash = (hash * 397) ^ MaxAge.GetHashCode();
                return hash;
            }
        }
    }
}
