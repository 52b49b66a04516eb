/*
 * Carries entity settings plus both a symbol look and a text look, each in its own readonly
 * sub-config that is updated in place. Copying, XML and equality handle the inherited part through
 * EntityConfig, then the Symbol and Text parts, which are stored as child elements with those
 * names. A second AssignFrom overload takes a SymbolEntityConfig and copies only the parts that
 * type has.
 */
using System.Windows.Media; // Color
using System.Xml.Linq;      // XElement

using ElleVo.Common;

namespace ElleVo.Maps
{
    /// <summary>
    /// Contains the configuration needed to display a symbolized entity.
    /// </summary>
    public class SymbolTextEntityConfig : EntityConfig, System.IEquatable<SymbolTextEntityConfig>
    {
        /// <summary>
        /// The symbol outline and the text start with the same colour; each can be changed
        /// separately afterwards.
        /// </summary>
        public SymbolTextEntityConfig(Color color)
        {
            this.symbolConfig = new SymbolConfig(color);
            this.textConfig = new TextConfig(color);
        }

        /// <summary>
        /// Default initializes.
        /// </summary>
        public SymbolTextEntityConfig() : this(Common.RandomColor.GetColor()) { }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="other"></param>
        public SymbolTextEntityConfig(SymbolTextEntityConfig other) : this()
        {
            AssignFrom(other);
        }

        /// <summary>
        /// Copys the data from another instance.
        /// </summary>
        /// <param name="other"></param>
        public new SymbolTextEntityConfig AssignFrom(SymbolTextEntityConfig other)
        {
            base.AssignFrom(other);

            this.symbolConfig.AssignFrom(other.Symbol);
            this.textConfig.AssignFrom(other.Text);

            return this;
        }

        /// <summary>
        /// Copys the data from another instance.
        /// </summary>
        /// <param name="otherSymbolConfig"></param>
        public SymbolTextEntityConfig AssignFrom(SymbolEntityConfig otherSymbolConfig)
        {
            base.AssignFrom(otherSymbolConfig);

            this.symbolConfig.AssignFrom(otherSymbolConfig.Symbol);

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

            // Symbol is written before Text, but FromXElement finds both by name, so their order
            // does not matter when reading.
            element.Add(
                this.symbolConfig.ToXElement("Symbol"),
                this.textConfig.ToXElement("Text")
            );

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

            // A missing child gives null, which the sub-config's FromXElement ignores. A file
            // without a Text element therefore keeps the current text settings.
            this.symbolConfig.FromXElement(element.Element("Symbol"));
            this.textConfig.FromXElement(element.Element("Text"));
        }

        public SymbolConfig Symbol => this.symbolConfig;
        public TextConfig Text => this.textConfig;

        private readonly SymbolConfig symbolConfig;
        private readonly TextConfig textConfig;


        #region Equality comparisons

        public bool Equals(SymbolTextEntityConfig other)
        {
            if (ReferenceEquals(null, other))
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // The static Equals calls each sub-config's Equals(object), so symbol and text are
            // compared by value.
            return
                base.Equals(other) &&
                Equals(this.symbolConfig, other.symbolConfig) &&
                Equals(this.textConfig, other.textConfig);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            if (obj.GetType() != this.GetType())
                return false;

            return Equals((SymbolTextEntityConfig)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = base.GetHashCode();
                hashCode = (hashCode * 397) ^ (this.symbolConfig != null ? this.symbolConfig.GetHashCode() : 0);
                // Mixes the base, symbol and text hashes with the 397 scheme, matching the three
                // parts Equals compares.
                return (hashCode * 397) ^ (this.textConfig != null ? this.textConfig.GetHashCode() : 0);
            }
        }

        public static bool operator ==(SymbolTextEntityConfig left, SymbolTextEntityConfig right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(SymbolTextEntityConfig left, SymbolTextEntityConfig right)
        {
            return !Equals(left, right);
        }

        #endregion
    }
}
