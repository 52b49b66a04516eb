namespace ElleVo.LaybackConnection.Models
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Linq;

    using ElleVo.Common.Units;
    using ElleVo.Common.Extensions;

    using ElleVo.NavViewCore.Routes;

    /// <summary>
    /// A layback model that has a fixed layback.
    /// </summary>
    /// <seealso cref="ILaybackValueModel" />
    /// <seealso cref="IEquatable{FixedLaybackValue}" />
    internal class FixedLaybackValue : ILaybackValueModel, IEquatable<FixedLaybackValue>
    {
        /// <summary>
        /// The model name
        /// </summary>
        public const string TypeName = "Fixed";

        /// <summary>
        /// Initializes a new instance of the <see cref="FixedLaybackValue" /> class.
        /// </summary>
        public FixedLaybackValue()
        {
            // The default fixed layback is 100 m.
            this.Layback = Length.FromMetres(100);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FixedLaybackValue" /> class.
        /// </summary>
        /// <param name="other">The other fixed layback.</param>
        public FixedLaybackValue(FixedLaybackValue other)
        {
            this.Layback = other.Layback;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FixedLaybackValue" /> class.
        /// </summary>
        /// <param name="element">The element.</param>
        public FixedLaybackValue(XElement element)
        {
            if (element == null)
            {
                return;
            }

            // With a null element, Layback stays at the default value of Length and not the 100 m
            // default.
            this.Layback = (Length)element.Element("Layback");
        }

        /// <summary>
        /// Gets or sets the layback.
        /// </summary>
        /// <value>The layback.</value>
        public Length Layback { get; set; }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        public LaybackValueModelType Type => LaybackValueModelType.Fixed;

        /// <summary>
        /// Gets the layback.
        /// </summary>
        /// <param name="station">The station.</param>
        /// <returns>Length.</returns>
        public Length GetLayback(Length station)
        {
            // The station is ignored, because the layback is the same everywhere.
            return this.Layback;
        }

        /// <summary>
        /// To the xml element.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>XElement.</returns>
        public XElement ToXElement(XName name)
        {
            return new XElement(
                name,
                new XAttribute("Type", TypeName),
                this.Layback.ToXElement("Layback"));
        }

        /// <summary>
        /// Gets the station laybacks.
        /// </summary>
        /// <value>The station laybacks.</value>
        public IList<StationLayback> StationLaybacks
        {
            get
            {
                // A fixed layback is shown as a one-row table at station zero. The array is
                // created again on every read, so edits to it are lost.
                return new[]
                {
                    new StationLayback
                    {
                        Station = Length.FromProjected2D(0),
                        Layback = this.Layback
                    }
                };
            }
        }

        /// <summary>
        /// Gets the layback segments.
        /// </summary>
        /// <returns>IList&lt;LaybackSegment&gt;.</returns>
        public IList<LaybackSegment> GetLaybackSegments()
        {
            return new[]
            {
                new LaybackSegment
                {
                    // A single segment covering every station from negative to positive infinity,
                    // with a constant layback.
                    StartStation = Length.NegativeInfinity,
                    StartLayback = this.Layback,
                    EndStation = Length.PositiveInfinity,
                    EndLayback = this.Layback
                }
            };
        }

        /// <summary>
        /// Determines whether the current <see cref="T:System.Object" /> is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns><see langword="true" /> if the current object is equal to the <paramref name="other" /> parameter; otherwise, <see langword="false" />.</returns>
        public bool Equals(FixedLaybackValue other)
        {
            if (other == null)
            {
                return false;
            }

            // This is a reference check, because the type does not overload ==.
            if (this == other)
            {
                return true;
            }

            return this.Layback.Equals(other.Layback);
        }
    }
}
