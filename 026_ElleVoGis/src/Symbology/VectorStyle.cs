using ElleVo.Common.Extensions;
using System;
using System.Xml.Linq;

namespace ElleVo.Gis.Symbology
{
    /// <summary>
    /// Pairs a RenderStyle with a visible scale range and an on/off flag.
    /// </summary>
    internal class VectorStyle
        : IVisibleScale,
          IEquatable<IVisibleScale>,
          IEquatable<VectorStyle>
    {
        #region Constants

        /// <summary>
        /// Infinity means no upper limit. LINQ to XML writes it as INF, and the double cast reads
        /// it back.
        /// </summary>
        private const double DefaultMaxVisible = double.PositiveInfinity;
        private const double DefaultMinVisible = 0;
        private const bool DefaultEnabledState = true;

        #endregion

        #region Constructors

        public VectorStyle(System.Windows.Media.Color color)
        {
            RenderStyle = new RenderStyle(color);
            MinVisible = DefaultMinVisible;
            MaxVisible = DefaultMaxVisible;
            Enabled = DefaultEnabledState;
        }

        /// <summary>
        /// Each default-constructed style gets a different random line color.
        /// </summary>
        public VectorStyle() :
            this(DisplayHelpers.GetRandomColor())
        {
        }

        public VectorStyle(VectorStyle other)
        {
            // A new RenderStyle, so editing the copy's style leaves the source untouched.
            RenderStyle = new RenderStyle(other.RenderStyle);
            MinVisible = other.MinVisible;
            MaxVisible = other.MaxVisible;
            Enabled = other.Enabled;
        }

        #endregion

        #region IXmlSerialize Members

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                // Render Style
                RenderStyle.ToXElement("RenderStyle"),
                // Min Visible Scale
                new XElement("MinVisible", MinVisible),
                // Max Visible Scale
                new XElement("MaxVisible", MaxVisible),
                // Visibility Flag
                new XElement("Enabled", Enabled)
                );
        }

        public void FromXElement(XElement element)
        {
            if (element == null)
                return;

            // Loads into the existing RenderStyle object rather than replacing it, so other
            // holders of that object see the loaded values.
            RenderStyle.FromXElement(element.Element("RenderStyle"));
            MinVisible = (double?)element.Element("MinVisible") ?? MinVisible;
            MaxVisible = (double?)element.Element("MaxVisible") ?? MaxVisible;
            Enabled = (bool?)element.Element("Enabled") ?? Enabled;
        }

        #endregion


        #region IVisibleScale Members

        public double MinVisible { get; set; }
        public double MaxVisible { get; set; }
        public bool Enabled { get; set; }

        #endregion

        #region Render Style

        public RenderStyle RenderStyle { get; set; }

        #endregion

        #region Implementation of IEquatable<IVisibleScale>

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
        /// </returns>
        /// <param name="other">An object to compare with this object.</param>
        public bool Equals(IVisibleScale other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return MinVisible == other.MinVisible
                   && MaxVisible == other.MaxVisible
                   && Enabled == other.Enabled;
        }

        #endregion

        #region Implementation of IEquatable<VectorStyle>

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
        /// </returns>
        /// <param name="other">An object to compare with this object.</param>
        public bool Equals(VectorStyle other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Uses the RenderStyle overload of Equals. The scale range and Enabled are compared
            // exactly.
            return RenderStyle.Equals(other.RenderStyle) && Equals((IVisibleScale) other);
        }

        #endregion
    }
}
