/*
 * Holds a minimum and maximum scale pair, defaulting to zero and positive infinity, that can be
 * copied from another instance, written to and read back from XML, and compared by value.
 * ToXElement writes both values as child elements under a name the caller chooses, and
 * FromXElement reads them back, keeping the current value for any child that is missing.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common;

namespace ElleVo.Maps
{
    public class MapScaleDisplay : IMapScaleDisplay, IEquatable<MapScaleDisplay>
    {
        #region fields

        /// <summary>
        /// These defaults are read only when an instance is built through the parameterless or
        /// XElement constructor, so changing them affects later instances only.
        /// </summary>
        public static double DefaultMinScale = 0;
        public static double DefaultMaxScale = double.PositiveInfinity;

        #endregion


        public MapScaleDisplay()
        {
            MinimumScale = DefaultMinScale;
            MaximumScale = DefaultMaxScale;
        }

        public MapScaleDisplay(XElement element) : this()
        {
            FromXElement(element);
        }


        /// <summary>
        /// Skips the defaults, and other must not be null because UpdateFrom reads its properties.
        /// </summary>
        public MapScaleDisplay(MapScaleDisplay other) 
        {
            UpdateFrom(other);
        }

        public void UpdateFrom(MapScaleDisplay other)
        {
            MinimumScale = other.MinimumScale;
            MaximumScale = other.MaximumScale;
        }

        #region properties

        public double MinimumScale { get; set; }
        public double MaximumScale { get; set; }

        #endregion

        #region persistence

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement(nameof(MinimumScale), MinimumScale),
                new XElement(nameof(MaximumScale), MaximumScale));
        }

        public void FromXElement(XElement element)
        {
            if (element == null)
                return;

            // A missing child converts to null, so the existing value is kept. With only
            // MinimumScale present, MaximumScale stays infinite. Text that is not a number throws.
            MinimumScale = (double?)element.Element(nameof(MinimumScale)) ?? MinimumScale;
            MaximumScale = (double?)element.Element(nameof(MaximumScale)) ?? MaximumScale;
        }

        #endregion

        #region equality members

        public bool Equals(MapScaleDisplay other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // double.Equals treats NaN as equal to NaN, unlike ==.
            return MinimumScale.Equals(other.MinimumScale) && MaximumScale.Equals(other.MaximumScale);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // A derived instance never equals a base instance here.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((MapScaleDisplay)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return (MinimumScale.GetHashCode()*397) ^ MaximumScale.GetHashCode();
            }
        }

        public static bool operator ==(MapScaleDisplay left, MapScaleDisplay right)
        {
            // The static object.Equals handles nulls before it calls the virtual Equals.
            return Equals(left, right);
        }

        public static bool operator !=(MapScaleDisplay left, MapScaleDisplay right)
        {
            return !Equals(left, right);
        }       

        #endregion
    }
}
