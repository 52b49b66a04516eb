using System;
using System.Xml.Linq;
using ElleVo.Common.Units;

namespace ElleVo.Calculations.FilterCalc
{
    /// <summary>
    /// The accepted input range of a filter calculation. While Enabled, readings below Min or above
    /// Max are rejected before they reach the filter.
    /// </summary>
    internal class FilterGateConfig<TValue> : IEquatable<FilterGateConfig<TValue>>
        where TValue : struct, IUnit<TValue>
    {
        /// <summary>
        /// Reads a stored limit back, returning null when the element is absent or unreadable.
        /// </summary>
        private readonly Func<XElement, TValue?> valueFromXElementFunc;

        public FilterGateConfig(Func<XElement, TValue?> valueFromXElementFunc)
        {
            this.valueFromXElementFunc = valueFromXElementFunc;
            Enabled = true;
        }

        public FilterGateConfig(FilterGateConfig<TValue> other)
        {
            valueFromXElementFunc = other.valueFromXElementFunc;
            Enabled = other.Enabled;
            Min = other.Min;
            Max = other.Max;
        }

        public bool Enabled { get; set; }

        public TValue Min { get; set; }

        public TValue Max { get; set; }

        /// <summary>
        /// True when gating is off or the value lies within Min..Max, both ends included.
        /// </summary>
        public bool Accepts(TValue value)
        {
            return !Enabled || (value.CompareTo(Min) >= 0 && value.CompareTo(Max) <= 0);
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement("Enabled", Enabled),
                Min.ToXElement("Min"),
                Max.ToXElement("Max"));
        }

        /// <summary>
        /// Each setting keeps its current value when its element is missing; a null element changes
        /// nothing.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
                return;

            Enabled = (bool?)element.Element("Enabled") ?? Enabled;
            Min = valueFromXElementFunc(element.Element("Min")) ?? Min;
            Max = valueFromXElementFunc(element.Element("Max")) ?? Max;
        }

        public bool Equals(FilterGateConfig<TValue> other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            return Enabled == other.Enabled && Min.Equals(other.Min) && Max.Equals(other.Max);
        }

        public override bool Equals(object obj) => obj is FilterGateConfig<TValue> other && Equals(other);

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = Enabled.GetHashCode();
                hashCode = (hashCode * 397) ^ Min.GetHashCode();
                hashCode = (hashCode * 397) ^ Max.GetHashCode();
                return hashCode;
            }
        }
    }
}
