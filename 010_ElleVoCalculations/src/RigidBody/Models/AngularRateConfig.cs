/*
 * Holds the filter type and filter length for angular rate, with value equality. FilterOptions
 * pairs each filter type with the label to show for it.
 */
using System;
using System.Collections.Generic;

namespace ElleVo.Calculations.RigidBody.Models
{
    public class AngularRateConfig : IEquatable<AngularRateConfig>
    {
        /// <summary>
        /// An iterator: each enumeration creates four new tuples, in the order Sma, Ema, Mma, Fm.
        /// </summary>
        public static IEnumerable<Tuple<AngularRateFilterType, string>> FilterOptions
        {
            get
            {
                yield return Tuple.Create(AngularRateFilterType.Sma, "Simple moving average");
                yield return Tuple.Create(AngularRateFilterType.Ema, "Exponential moving average");
                yield return Tuple.Create(AngularRateFilterType.Mma, "Modified moving average");
                yield return Tuple.Create(AngularRateFilterType.Fm, "Fading memory");
            }
        }

        public AngularRateConfig()
        {
            FilterType = AngularRateFilterType.Sma;
            FilterLength = 10;
        }

        public AngularRateConfig(AngularRateConfig other)
        {
            FilterType = other.FilterType;
            FilterLength = other.FilterLength;
        }

        public AngularRateFilterType FilterType { get; set; }
        public int FilterLength { get; set; }

        public bool Equals(AngularRateConfig other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            
            return FilterType == other.FilterType
                   && FilterLength == other.FilterLength;
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires the exact same runtime type, so an instance of a derived class never equals
            // a plain AngularRateConfig through this override.
            if (obj.GetType() != GetType()) return false;
            return Equals((AngularRateConfig) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Mixes the enum value with the length: if FilterType casts to 1 and FilterLength
                // is 10, the hash is 397 ^ 10 = 391. unchecked lets the multiplication wrap
                // instead of throwing on large values.
                var hashCode = (int) FilterType;
                hashCode = (hashCode * 397) ^ FilterLength;
                return hashCode;
            }
        }
    }
}
