namespace ElleVo.LaybackConnection.Models
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;

    using ElleVo.Common.Units;
    using ElleVo.Common.Extensions;

    using ElleVo.NavViewCore.Routes;

    /// <summary>
    /// A layback model that has a list of stations and laybacks.
    /// </summary>
    /// <seealso cref="ILaybackValueModel" />
    /// <seealso cref="IEquatable{LaybackTable}" />
    internal class LaybackTable : ILaybackValueModel, IEquatable<LaybackTable>
    {
        /// <summary>
        /// The model name
        /// </summary>
        public const string TypeName = "Table";

        /// <summary>
        /// The layback segments.
        /// </summary>
        private readonly List<LaybackSegment> laybackSegments = new List<LaybackSegment>();

        /// <summary>
        /// Gets the default layback.
        /// </summary>
        /// <value>The default layback.</value>
        public static Length DefaultLayback => Length.FromMetres(200);

        /// <summary>
        /// Initializes a new instance of the <see cref="LaybackTable" /> class.
        /// </summary>
        public LaybackTable()
        {
            // A new table has one row at an empty station with the 200 m default layback.
            this.StationLaybacks = new List<StationLayback>
            {
                new StationLayback
                {
                    Station = Length.Empty,
                    Layback = DefaultLayback
                }
            };

            // The segments must be rebuilt whenever StationLaybacks changes, because GetLayback
            // reads only the cached segments.
            this.UpdateSegments();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LaybackTable" /> class.
        /// </summary>
        /// <param name="other">The other model.</param>
        public LaybackTable(LaybackTable other)
        {
            // Each row is copied, so edits to the copy do not change the source table.
            this.StationLaybacks =
                new List<StationLayback>(other.StationLaybacks.Select(i => new StationLayback(i)));

            this.UpdateSegments();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LaybackTable" /> class.
        /// </summary>
        /// <param name="element">The element.</param>
        public LaybackTable(XElement element)
        {
            if (element == null)
            {
                // With a null element, StationLaybacks stays empty and no segments are built.
                this.StationLaybacks = new List<StationLayback>();
                return;
            }

            this.StationLaybacks = new List<StationLayback>();
            var stationLaybacksElement = element.Element("StationLaybacks");
            if (stationLaybacksElement == null)
            {
                // A missing StationLaybacks element leaves an empty table, and UpdateSegments is
                // not called.
                return;
            }

            foreach (var e in stationLaybacksElement.Elements("StationLayback"))
            {
                this.StationLaybacks.Add(new StationLayback(e));
            }

            this.UpdateSegments();
        }

        /// <summary>
        /// Updates the segments.
        /// </summary>
        private void UpdateSegments()
        {
            // Cleared first so that a rebuild replaces the old segments instead of appending to
            // them.
            this.laybackSegments.Clear();

            // convert the stations to logical laybacks
            var logical = this.StationLaybacks.ToLogicalLaybacks().ToList();

            // convert the laybacks to segments
            var newSegments = logical.ToLaybackSegments();
            this.laybackSegments.AddRange(newSegments);
        }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        public LaybackValueModelType Type => LaybackValueModelType.Table;

        /// <summary>
        /// Gets the layback.
        /// </summary>
        /// <param name="station">The station.</param>
        /// <returns>Length.</returns>
        public Length GetLayback(Length station)
        {
            // The field is readonly and set when it is declared, so this null branch is never
            // taken. An empty table is handled by the segment lookup.
            var segments = this.laybackSegments;
            if (segments == null)
            {
                return Length.Empty;
            }

            return segments.GetLayback(station);
        }

        /// <summary>
        /// To the xml element.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>XElement.</returns>
        public XElement ToXElement(XName name)
        {
            // Rows are written in their list order, which is the order the XML constructor reads
            // them back.
            var result = new XElement(name, new XAttribute("Type", TypeName));
            var stationLaybacksElement = new XElement("StationLaybacks");
            foreach (var stationLayback in this.StationLaybacks)
            {
                stationLaybacksElement.Add(stationLayback.ToXElement("StationLayback"));
            }

            result.Add(stationLaybacksElement);
            return result;
        }

        /// <summary>
        /// Gets the table values.
        /// </summary>
        /// <value>The table values.</value>
        public IList<StationLayback> StationLaybacks { get; set; }

        /// <summary>
        /// Gets the layback segments.
        /// </summary>
        /// <returns>IList&lt;LaybackSegment&gt;.</returns>
        public IList<LaybackSegment> GetLaybackSegments()
        {
            // Returns the live cached list, not a copy.
            return this.laybackSegments;
        }

        /// <summary>
        /// Determines whether the current <see cref="T:System.Object" /> is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns><see langword="true" /> if the current object is equal to the <paramref name="other" /> parameter; otherwise, <see langword="false" />.</returns>
        public bool Equals(LaybackTable other)
        {
            if (other == null)
            {
                return false;
            }

            if (this == other)
            {
                return true;
            }

            // Equality compares only the station rows, not the cached segments.
            return this.StationLaybacks.EqualsAll(other.StationLaybacks);
        }
    }
}
