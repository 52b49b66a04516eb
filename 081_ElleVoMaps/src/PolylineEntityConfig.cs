/*
 * Holds the display settings for a polyline map entity: whatever the EntityConfig base keeps, plus
 * a text config and a line config that both start from one color. Copying, XML round-tripping,
 * equality and hashing each handle the base part first, then text, then line.
 */
#region using

using System.Windows.Media;
using System.Xml.Linq;
using ElleVo.Common;

#endregion

namespace ElleVo.Maps
{
    public class PolylineEntityConfig : EntityConfig, System.IEquatable<PolylineEntityConfig>
    {
        private readonly TextConfig textConfig;
        private readonly LineConfig lineConfig;

        /// <summary>
        /// Picks a random bright color, so two default instances usually get different colors.
        /// </summary>
        public PolylineEntityConfig() : this(RandomColor.GetColor(ColorScheme.Random, Luminosity.Bright)) {}

        public PolylineEntityConfig(Color color)
        {
            textConfig = new TextConfig(color);
            lineConfig = new LineConfig(color);
        }

        /// <summary>
        /// Both sub-configs are first seeded with the other's text color, then AssignFrom
        /// overwrites every setting, including the line color.
        /// </summary>
        public PolylineEntityConfig(PolylineEntityConfig other) : this(other.textConfig.Color) { AssignFrom(other); }

        /// <summary>
        /// Copies into the existing sub-config objects instead of replacing them, so objects
        /// already obtained through Text and Line keep reflecting this config. Returns this for
        /// chaining.
        /// </summary>
        public PolylineEntityConfig AssignFrom(PolylineEntityConfig other)
        {
            base.AssignFrom(other);
            textConfig.AssignFrom(other.Text);
            lineConfig.AssignFrom(other.Line);
            return this;
        }

        public override XElement ToXElement(XName name)
        {
            var result = base.ToXElement(name);
            result.Add(textConfig.ToXElement("Text"));
            result.Add(lineConfig.ToXElement("Line"));
            return result;
        }

        public override void FromXElement(XElement element)
        {
            // A null element leaves all current values as they are. A missing Text or Line child
            // yields null from Element, and that null is passed on to the sub-config.
            if (element == null) return;
            base.FromXElement(element);
            textConfig.FromXElement(element.Element("Text"));
            lineConfig.FromXElement(element.Element("Line"));
        }

        public TextConfig Text => textConfig;

        public LineConfig Line => lineConfig;

        #region equality members

        public bool Equals(PolylineEntityConfig other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            return base.Equals(other) && Equals(textConfig, other.textConfig) && Equals(lineConfig, other.lineConfig);
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // An exact type match is required, so an instance of a derived type never equals one
            // of this type.
            if (obj.GetType() != GetType()) return false;
            return Equals((PolylineEntityConfig)obj);
        }

        public override int GetHashCode()
        {
            // Overflow from multiplying by 397 wraps here instead of throwing.
            unchecked
            {
                int hashCode = base.GetHashCode();
                hashCode = (hashCode * 397) ^ (textConfig != null ? textConfig.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (lineConfig != null ? lineConfig.GetHashCode() : 0);
                return hashCode;
            }
        }

        /// <summary>
        /// The static object.Equals handles null on either side before it calls the overridden
        /// Equals.
        /// </summary>
        public static bool operator ==(PolylineEntityConfig left, PolylineEntityConfig right) { return Equals(left, right); }

        public static bool operator !=(PolylineEntityConfig left, PolylineEntityConfig right) { return !Equals(left, right); }

        #endregion equality members
    }
}
