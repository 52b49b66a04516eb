/*
 * Configuration for a line entity that pairs the base entity settings with one LineConfig, stored
 * in XML as a "Line" child element. Serialization, loading, copying, equality and hashing each
 * handle the base part through EntityConfig and the line part through LineConfig.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Extensions;

namespace ElleVo.Maps
{
    /// <summary>
    ///     LineEntityConfig is used to configure every line in a <see cref="LineEntityLayer"/>.
    /// </summary>
    public class LineEntityConfig : EntityConfig, IEquatable<LineEntityConfig>
    {
        /// <summary>
        /// Defaults to red, thickness 1 and solid dashes; Line exposes this same instance, so edits
        /// made through Line change this config.
        /// </summary>
        private readonly LineConfig lineConfig = new LineConfig();

        public LineEntityConfig() : base()
        {
        }

        public LineEntityConfig(XElement element) : base(element)
        {
            // A missing "Line" child yields those defaults, since LineConfig leaves itself
            // unchanged for a null element.
            lineConfig = new LineConfig(element.Element("Line"));
        }

        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);
            element.Add(lineConfig.ToXElement("Line"));

            return element;
        }

        public override void FromXElement(XElement element)
        {
            if (element == null)
                return;

            base.FromXElement(element);
            lineConfig.FromXElement(element.Element("Line"));
        }

        /// <summary>
        ///     Gets the line configuration.
        /// </summary>
        public LineConfig Line => lineConfig;

        public override EntityConfig AssignFrom(EntityConfig other)
        {
            var otherCasted = other as LineEntityConfig;
            // Any other EntityConfig type copies only the base settings.
            if (otherCasted != null)
                lineConfig.AssignFrom(otherCasted.Line);

            return base.AssignFrom(other);
        }

        public bool Equals(LineEntityConfig other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Static object.Equals handles null line configs before calling LineConfig.Equals.
            return base.Equals(other) && Equals(lineConfig, other.lineConfig);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            if (obj.GetType() != GetType())
                return false;

            return Equals((LineEntityConfig) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Unchecked lets the multiply by 397 wrap on overflow instead of throwing.
                return base.GetHashCode() * 397 ^ (lineConfig != null ? lineConfig.GetHashCode() : 0);
            }
        }

        public static bool operator ==(LineEntityConfig left, LineEntityConfig right)
        {
            // object.Equals returns true for two nulls and false for one, then defers to the
            // Equals override.
            return Equals(left, right);
        }

        public static bool operator !=(LineEntityConfig left, LineEntityConfig right)
        {
            return !Equals(left, right);
        }
    }
}
