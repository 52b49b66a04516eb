using ElleVo.Common.Units;
using System;
using System.Xml.Linq;

namespace ElleVo.NavViewCore.Routes
{
    /// <summary>
    /// One row of a layback table: the layback that applies from a station along the route.
    /// </summary>
    public class StationLayback : IEquatable<StationLayback>
    {
        public StationLayback()
        {
            Station = Length.Empty;
            Layback = Length.Empty;
        }

        public StationLayback(StationLayback other)
        {
            Station = other.Station;
            Layback = other.Layback;
        }

        /// <summary>
        /// Reads the Station and Layback elements written by ToXElement; a missing value reads as
        /// empty.
        /// </summary>
        public StationLayback(XElement element)
        {
            Station = (Length?)element.Element(nameof(Station)) ?? Length.Empty;
            Layback = (Length?)element.Element(nameof(Layback)) ?? Length.Empty;
        }

        public Length Station { get; set; }
        public Length Layback { get; set; }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                Station.ToXElement(nameof(Station)),
                Layback.ToXElement(nameof(Layback)));
        }

        public bool Equals(StationLayback other)
        {
            if (other is null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            return Station.Equals(other.Station) && Layback.Equals(other.Layback);
        }

        public override bool Equals(object obj) => Equals(obj as StationLayback);

        public override int GetHashCode()
        {
            unchecked
            {
                return (Station.GetHashCode() * 397) ^ Layback.GetHashCode();
            }
        }

        public override string ToString() => $"{Station}: {Layback}";
    }
}
