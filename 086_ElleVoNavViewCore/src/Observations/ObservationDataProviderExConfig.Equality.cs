using System;
using System.Collections.Generic;

namespace ElleVo.NavViewCore.Observations
{
    /// <summary>
    /// Two configs are equal when every setting is equal (the parser delegate is not a setting).
    /// </summary>
    public partial class ObservationDataProviderExConfig<TObs, TValue>
    {
        public bool Equals(ObservationDataProviderExConfig<TObs, TValue> other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return SourceType == other.SourceType
                   && DataSourceId == other.DataSourceId
                   && EqualityComparer<TValue>.Default.Equals(ConstantValue, other.ConstantValue)
                   && ScaleFactor.Equals(other.ScaleFactor)
                   && EqualityComparer<TValue>.Default.Equals(CMinusO, other.CMinusO)
                   && MaxAge == other.MaxAge;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ObservationDataProviderExConfig<TObs, TValue>);
        }

        /// <summary>
        /// Built from the settings that rarely change once a config is in use.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hash = (int)SourceType;
                hash = (hash * 397) ^ DataSourceId.GetHashCode();
                hash = (hash * 397) ^ MaxAge.GetHashCode();
                return hash;
            }
        }
    }
}
