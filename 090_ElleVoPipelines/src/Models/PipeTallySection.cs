namespace ElleVo.Pipelines.Models
{
    using ElleVo.Common.Coordinates;
    using ElleVo.Common.Extensions;
    using ElleVo.Common.Units;
    using ElleVo.Geodetics.Extensions;
    using System.Xml.Linq;

    /// <summary>
    /// One pipe joint of a tally and the weld at its end. The user's values are its lengths, names
    /// and the anchor; the station, point on line and distances to the target are worked out by
    /// the tally's CalculateSections.
    /// </summary>
    public class PipeTallySection
    {
        public PipeTallySection(PipeTally tally)
        {
            Tally = tally;

            Name = string.Empty;
            Description = string.Empty;
            StalkWeldId = string.Empty;
            OriginalLengthOfSection = Length.Empty;
            CutLength = Length.Empty;
            Depth = Length.Invalid;

            StationOnLine = Length.Invalid;
            CalculatedPointOnLine = Geographic2D.Invalid;
            GridDistanceToTarget = Length.Invalid;
            TrueDistanceToTarget = Length.Invalid;
        }

        /// <summary>
        /// The tally the section belongs to; its line gives the section's stations and positions.
        /// </summary>
        public PipeTally Tally { get; }

        public string Name { get; set; }

        public string Description { get; set; }

        public int SequenceNumber { get; set; }

        /// <summary>
        /// Names the weld at the end of the joint, as "stalk-weld".
        /// </summary>
        public string StalkWeldId { get; set; }

        /// <summary>
        /// The joint's length as delivered, before any cut.
        /// </summary>
        public Length OriginalLengthOfSection { get; set; }

        public Length CutLength { get; set; }

        /// <summary>
        /// The length laid: the original length less the cut.
        /// </summary>
        public Length TotalLength => OriginalLengthOfSection - CutLength;

        /// <summary>
        /// Where the end weld was observed, or null. An anchored weld takes its station from this
        /// position, and the joints after it are laid on from there.
        /// </summary>
        public Geographic2D EndWeldAnchoredLocation { get; set; }

        /// <summary>
        /// Depth (positive down) at the end weld, Invalid when not known.
        /// </summary>
        public Length Depth { get; set; }

        #region Calculated

        /// <summary>
        /// Grid station of the end weld along the tally's line.
        /// </summary>
        public Length StationOnLine { get; internal set; }

        /// <summary>
        /// The end weld's position on the line at StationOnLine, or Invalid when not worked out.
        /// </summary>
        public Geographic2D CalculatedPointOnLine { get; internal set; }

        /// <summary>
        /// Grid distance from the end weld on to the tally's target, in the direction of lay:
        /// positive while the target is still ahead.
        /// </summary>
        public Length GridDistanceToTarget { get; internal set; }

        /// <summary>
        /// GridDistanceToTarget taken off the grid by the line scale factor.
        /// </summary>
        public Length TrueDistanceToTarget { get; internal set; }

        #endregion

        /// <summary>
        /// Station of a position on the tally's line.
        /// </summary>
        public Length StationOf(Geographic2D location)
        {
            if (Tally == null || location == null) return Length.Invalid;
            return Tally.GetStation(location.ToProjected2D());
        }

        /// <summary>
        /// Position of a station on the tally's line.
        /// </summary>
        public Geographic2D GetLocation(Length station)
        {
            if (Tally == null) return Geographic2D.Invalid;
            return Tally.GetPosition(station);
        }

        #region Serialization

        public XElement ToXElement(XName name)
        {
            var element = new XElement(name, new XAttribute(nameof(SequenceNumber), SequenceNumber));
            element.AddStringAttribute(nameof(Name), Name);
            element.AddStringAttribute(nameof(StalkWeldId), StalkWeldId);
            element.AddStringElement(nameof(Description), Description);
            element.Add(OriginalLengthOfSection.ToXElement(nameof(OriginalLengthOfSection)));
            element.Add(CutLength.ToXElement(nameof(CutLength)));
            element.Add(Depth.ToXElement(nameof(Depth)));
            if (EndWeldAnchoredLocation != null)
            {
                element.Add(EndWeldAnchoredLocation.ToXElement(nameof(EndWeldAnchoredLocation)));
            }

            return element;
        }

        /// <summary>
        /// Values missing from the element take the new-section defaults.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null) return;

            SequenceNumber = element.GetAttributeValue(nameof(SequenceNumber), 0);
            Name = (string)element.Attribute(nameof(Name)) ?? string.Empty;
            StalkWeldId = (string)element.Attribute(nameof(StalkWeldId)) ?? string.Empty;
            Description = (string)element.Element(nameof(Description)) ?? string.Empty;
            OriginalLengthOfSection = (Length?)element.Element(nameof(OriginalLengthOfSection)) ?? Length.Empty;
            CutLength = (Length?)element.Element(nameof(CutLength)) ?? Length.Empty;
            Depth = (Length?)element.Element(nameof(Depth)) ?? Length.Invalid;
            EndWeldAnchoredLocation = (Geographic2D)element.Element(nameof(EndWeldAnchoredLocation));
        }

        #endregion
    }
}
