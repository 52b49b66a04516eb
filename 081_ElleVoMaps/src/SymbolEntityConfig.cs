/*
 * Adds a symbol look to the inherited entity settings, held in one SymbolConfig that is created
 * once and then only updated in place. Copying, XML writing and reading, and equality each handle
 * the EntityConfig part first. They then pass the symbol part to SymbolConfig, which is stored as
 * a child element named Symbol.
 */
using System.Windows.Media; // Color
using System.Xml.Linq;      // XElement

using ElleVo.Common;

namespace ElleVo.Maps
{
    /// <summary>
    /// Contains the configuration needed to display a symbolized entity.
    /// </summary>
    public class SymbolEntityConfig : EntityConfig, System.IEquatable<SymbolEntityConfig>
    {
        public SymbolEntityConfig(Color color)
        {
            this.symbolConfig = new SymbolConfig(color);
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="other"></param>
        public SymbolEntityConfig(SymbolEntityConfig other) : this(other.Symbol.Color)
        {
            AssignFrom(other);
        }

        /// <summary>
        /// Default initializes.
        /// </summary>
        public SymbolEntityConfig() : this(Common.RandomColor.GetColor()) { }

        /// <summary>
        /// Copys the data from another instance.
        /// </summary>
        /// <param name="other"></param>
        public new SymbolEntityConfig AssignFrom(SymbolEntityConfig other)
        {
            base.AssignFrom(other);

            this.symbolConfig.AssignFrom(other.Symbol);

            return this;
        }

        /// <summary>
        /// Serializes the symbol configuration.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public override XElement ToXElement(XName name)
        {
            XElement element = base.ToXElement(name);

            // The Symbol element is appended after whatever the base element already contains.
            element.Add(this.symbolConfig.ToXElement("Symbol"));

            return element;
        }

        /// <summary>
        /// Deserializes the symbol configuration.
        /// </summary>
        /// <param name="element"></param>
        public override void FromXElement(XElement element)
        {
            if (element == null)
                return;

            base.FromXElement(element);

            // Element returns null when there is no Symbol child, and SymbolConfig.FromXElement
            // then returns early, keeping the current symbol values.
            this.symbolConfig.FromXElement(element.Element("Symbol"));
        }

        public SymbolConfig Symbol => this.symbolConfig;

        /// <summary>
        /// Readonly, so Symbol always returns the same instance for the life of this config.
        /// </summary>
        private readonly SymbolConfig symbolConfig;



        #region Equality comparison

        public bool Equals(SymbolEntityConfig other)
        {
            if (ReferenceEquals(null, other))
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // The static Equals routes to SymbolConfig.Equals(object), which compares all five
            // symbol fields.
            return
                base.Equals(other) &&
                Equals(this.symbolConfig, other.symbolConfig);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            if (obj.GetType() != this.GetType())
                return false;

            return Equals((SymbolEntityConfig)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Mixes the base hash with the symbol hash using the same 397 scheme, covering the
                // two parts Equals compares.
                return (base.GetHashCode() * 397) ^ (this.symbolConfig != null ? this.symbolConfig.GetHashCode() : 0);
            }
        }

        public static bool operator ==(SymbolEntityConfig left, SymbolEntityConfig right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(SymbolEntityConfig left, SymbolEntityConfig right)
        {
            return !Equals(left, right);
        }

        #endregion
    }
}
