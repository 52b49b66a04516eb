using System;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Filters;

namespace ElleVo.Calculations.FilterCalc
{
    /// <summary>
    /// Name, filter type and period of a filter calculation. The element carries the type name as
    /// its Type attribute and the Id as a child element, which the factories read back.
    /// </summary>
    internal class FilterCalcConfig : IEquatable<FilterCalcConfig>
    {
        public FilterCalcConfig(Guid id, string typeName)
        {
            Id = id;
            TypeName = typeName;
            Name = typeName;
            FilterType = FilterStrategyType.SMA;
            Period = 10;
        }

        public FilterCalcConfig(FilterCalcConfig other)
        {
            Id = other.Id;
            TypeName = other.TypeName;
            Name = other.Name;
            FilterType = other.FilterType;
            Period = other.Period;
        }

        public Guid Id { get; }

        public string TypeName { get; }

        public string Name { get; set; }

        public FilterStrategyType FilterType { get; set; }

        public int Period { get; set; }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XAttribute("Version", "1.0"),
                new XAttribute("Type", TypeName),
                new XElement("Id", Id),
                new XElement("Name", Name),
                new XElement("FilterType", FilterType),
                new XElement("Period", Period));
        }

        /// <summary>
        /// Each setting keeps its current value when its element is missing; a null element changes
        /// nothing.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
                return;

            Name = (string)element.Element("Name") ?? Name;
            FilterType = element.GetElementValue("FilterType", FilterType);
            Period = (int?)element.Element("Period") ?? Period;
        }

        public bool Equals(FilterCalcConfig other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            return Id == other.Id
                   && TypeName == other.TypeName
                   && Name == other.Name
                   && FilterType == other.FilterType
                   && Period == other.Period;
        }

        public override bool Equals(object obj) => obj is FilterCalcConfig other && Equals(other);

        public override int GetHashCode() => Id.GetHashCode();
    }
}
