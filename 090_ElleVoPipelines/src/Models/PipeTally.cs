namespace ElleVo.Pipelines.Models
{
    using ElleVo.Common.Coordinates;
    using ElleVo.Common.Extensions;
    using ElleVo.Common.Units;
    using ElleVo.Geodetics;
    using ElleVo.Geodetics.Extensions;
    using ElleVo.NavViewCore.Routes;
    using ElleVo.NavViewCore.Routes.ViewModels;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;

    /// <summary>
    /// The pipe joints laid along a pipeline, in the order of lay. From the start station, each
    /// joint's laid length (converted from true to grid length by the chosen method) gives the
    /// station of the weld at its end; an anchored weld takes its station from its observed
    /// position instead, and the joints after it are laid on from there. Each weld's distance to
    /// the target station tells where the cut falls.
    /// </summary>
    public class PipeTally
    {
        public static readonly Length DefaultExpectedSectionLength = Length.FromMetres(12.2);
        public static readonly Length DefaultSectionLengthTolerance = Length.FromMetres(0.5);

        /// <summary>
        /// A new tally on the given pipeline (or on none yet), with no sections.
        /// </summary>
        public PipeTally(Pipeline associatedRoute)
        {
            Id = Guid.NewGuid();
            Name = string.Empty;
            Description = string.Empty;
            TargetNote = string.Empty;
            AssociatedRoute = associatedRoute;
            RouteDirection = DirectionOfRoute.Forward;
            LengthMethod = TrueLengthMethod.Ellipsoidal;
            StartStation = Length.Empty;
            StartDepth = Length.Invalid;
            TargetStationGrid = Length.Invalid;
            ExpectedSectionLength = DefaultExpectedSectionLength;
            SectionLengthTolerance = DefaultSectionLengthTolerance;
            MaxCutBeforeWeld = Length.Empty;
            MaxCutAfterWeld = Length.Empty;

            Sections = new List<PipeTallySection>();
            Graphics = new PipeTallyGraphics();
        }

        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// The pipeline the joints are laid along; its stations are the tally's stations.
        /// </summary>
        public Pipeline AssociatedRoute { get; set; }

        public DirectionOfRoute RouteDirection { get; set; }

        /// <summary>
        /// How a joint's true length is taken onto the grid: by the line scale factor alone
        /// (Ellipsoidal), or also over the slope between the depths at its ends (Spatial).
        /// </summary>
        public TrueLengthMethod LengthMethod { get; set; }

        /// <summary>
        /// Grid station where the first joint starts.
        /// </summary>
        public Length StartStation { get; set; }

        /// <summary>
        /// Depth (positive down) at the start station.
        /// </summary>
        public Length StartDepth { get; set; }

        /// <summary>
        /// Grid station of the target (a tie-in or cut point) the welds are measured to.
        /// </summary>
        public Length TargetStationGrid { get; set; }

        public string TargetNote { get; set; }

        public Length ExpectedSectionLength { get; set; }

        public Length SectionLengthTolerance { get; set; }

        /// <summary>
        /// The most that may be cut off the joint before a weld; bounds the cut window on the map.
        /// </summary>
        public Length MaxCutBeforeWeld { get; set; }

        /// <summary>
        /// The most that may be cut off the joint after a weld; bounds the cut window on the map.
        /// </summary>
        public Length MaxCutAfterWeld { get; set; }

        public bool UseMaxCuts { get; set; }

        /// <summary>
        /// The joints in the order of lay.
        /// </summary>
        public List<PipeTallySection> Sections { get; private set; }

        /// <summary>
        /// The section whose distance to the target is reported on the map.
        /// </summary>
        public PipeTallySection ReferenceSection { get; set; }

        public PipeTallyGraphics Graphics { get; private set; }

        public event EventHandler<EventArgs> ConfigChanged;

        public void NotifyConfigChanged()
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }

        #region Calculation

        private bool IsForward => RouteDirection != DirectionOfRoute.Reverse;

        /// <summary>
        /// The forward segments of the pipeline, or null when there is no valid pipeline.
        /// </summary>
        private IList<ISegment> GetSegments()
        {
            if (AssociatedRoute == null || !AssociatedRoute.IsValid) return null;

            var segments = AssociatedRoute.GetForwardSegments();
            return segments != null && segments.Any() ? segments : null;
        }

        /// <summary>
        /// Works out every section's weld station, point on line and distances to the target.
        /// Without a pipeline the stations follow from the laid lengths alone, with no grid
        /// correction, and no positions or true distances are given.
        /// </summary>
        public void CalculateSections()
        {
            var segments = GetSegments();
            var tracker = segments != null ? new RouteTracker(segments) : null;
            var forward = IsForward;
            var direction = forward ? 1.0 : -1.0;

            var targetPosition = segments != null && TargetStationGrid.IsValid
                ? segments.StationToPointOnRoute(TargetStationGrid, Length.Empty)
                : Projected2D.Invalid;

            var station = StartStation;
            var depth = StartDepth;

            foreach (var section in Sections)
            {
                var position = Projected2D.Invalid;
                var endDepth = section.Depth.IsValid ? section.Depth : depth;

                if (tracker == null)
                {
                    station = station + section.TotalLength.Multiply(direction);
                }
                else if (section.EndWeldAnchoredLocation == null && section.TotalLength == Length.Empty)
                {
                    // A joint of no length leaves the weld where the last one was.
                    position = segments.StationToPointOnRoute(station, Length.Empty);
                }
                else if (station.IsValid || section.EndWeldAnchoredLocation != null)
                {
                    var result = RouteStationCalcs.GetGridStationAtTarget(segments, tracker,
                        station, section.TotalLength, depth.IsValid ? depth : Length.Empty, Length.Empty,
                        false, LengthMethod, section.EndWeldAnchoredLocation, AssociatedRoute.RouteProfile,
                        forward, endDepth.IsValid ? endDepth : Length.Empty);

                    station = result.Station;
                    position = result.Position;
                    if (!section.Depth.IsValid && result.Depth.IsValid) endDepth = result.Depth;
                }

                depth = endDepth;

                section.StationOnLine = station;
                section.CalculatedPointOnLine = position.IsValid ? position.ToGeographic2D() : Geographic2D.Invalid;

                if (station.IsValid && TargetStationGrid.IsValid)
                {
                    section.GridDistanceToTarget = (TargetStationGrid - station).Multiply(direction);

                    // The grid distance divided by the line scale factor between the weld and the
                    // target gives the true distance; 1000 m grid at 0.9996 is about 1000.4 m.
                    section.TrueDistanceToTarget = position.IsValid && targetPosition.IsValid
                        ? section.GridDistanceToTarget.Divide(Geodesy.Instance.Working.LineScaleFactor(position, targetPosition))
                        : Length.Invalid;
                }
                else
                {
                    section.GridDistanceToTarget = Length.Invalid;
                    section.TrueDistanceToTarget = Length.Invalid;
                }
            }
        }

        /// <summary>
        /// Station of a position projected onto the pipeline, or Invalid.
        /// </summary>
        public Length GetStation(Projected2D position)
        {
            var segments = GetSegments();
            if (segments == null || position == null || position.IsInvalid) return Length.Invalid;

            var result = new RouteTracker(segments).ProjectToRoute(position);
            return result?.Station ?? Length.Invalid;
        }

        /// <summary>
        /// Position on the pipeline at a station, or Invalid when the station is off the line.
        /// </summary>
        public Geographic2D GetPosition(Length station)
        {
            var segments = GetSegments();
            if (segments == null) return Geographic2D.Invalid;

            var position = segments.StationToPointOnRoute(station, Length.Empty);
            return position.IsValid ? position.ToGeographic2D() : Geographic2D.Invalid;
        }

        /// <summary>
        /// Seabed depth (positive down) on the pipeline at a station, from the terrain models, or
        /// Invalid.
        /// </summary>
        public Length QueryDepthOnLine(Length station)
        {
            var segments = GetSegments();
            if (segments == null) return Length.Invalid;

            return RouteStationCalcs.QueryDepth(segments.StationToPointOnRoute(station, Length.Empty));
        }

        #endregion

        #region Serialization

        /// <summary>
        /// The pipeline is written by its id and the reference section by its index.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            var element = new XElement(name, new XAttribute(nameof(Id), Id));
            element.AddStringAttribute(nameof(Name), Name);
            element.AddStringElement(nameof(Description), Description);
            if (AssociatedRoute != null)
            {
                element.Add(new XElement(nameof(AssociatedRoute), AssociatedRoute.Id));
            }

            element.Add(new XElement(nameof(RouteDirection), RouteDirection));
            element.Add(new XElement(nameof(LengthMethod), LengthMethod));
            element.Add(StartStation.ToXElement(nameof(StartStation)));
            element.Add(StartDepth.ToXElement(nameof(StartDepth)));
            element.Add(TargetStationGrid.ToXElement(nameof(TargetStationGrid)));
            element.AddStringElement(nameof(TargetNote), TargetNote);
            element.Add(ExpectedSectionLength.ToXElement(nameof(ExpectedSectionLength)));
            element.Add(SectionLengthTolerance.ToXElement(nameof(SectionLengthTolerance)));
            element.Add(MaxCutBeforeWeld.ToXElement(nameof(MaxCutBeforeWeld)));
            element.Add(MaxCutAfterWeld.ToXElement(nameof(MaxCutAfterWeld)));
            element.Add(new XElement(nameof(UseMaxCuts), UseMaxCuts));

            var referenceIndex = ReferenceSection == null ? -1 : Sections.IndexOf(ReferenceSection);
            if (referenceIndex >= 0)
            {
                element.Add(new XElement(nameof(ReferenceSection), referenceIndex));
            }

            element.Add(Graphics.ToXElement(nameof(Graphics)));
            element.Add(new XElement(nameof(Sections), Sections.Select(i => i.ToXElement("Section"))));
            return element;
        }

        /// <summary>
        /// Reads a tally; its pipeline is looked up by id among the pipelines given, and stays null
        /// when not found. Values missing from the element take the new-tally defaults.
        /// </summary>
        public static PipeTally Create(XElement element, IEnumerable<Pipeline> pipelines)
        {
            var tally = new PipeTally(null);

            var id = element.Attribute(nameof(Id));
            if (id != null)
            {
                tally.Id = (Guid)id;
            }

            tally.Name = (string)element.Attribute(nameof(Name)) ?? string.Empty;
            tally.Description = (string)element.Element(nameof(Description)) ?? string.Empty;

            var routeId = element.GetElementValue(nameof(AssociatedRoute), Guid.Empty);
            tally.AssociatedRoute = pipelines?.FirstOrDefault(i => i.Id == routeId && routeId != Guid.Empty);

            tally.RouteDirection = element.GetElementValue(nameof(RouteDirection), DirectionOfRoute.Forward);
            tally.LengthMethod = element.GetElementValue(nameof(LengthMethod), TrueLengthMethod.Ellipsoidal);
            tally.StartStation = (Length?)element.Element(nameof(StartStation)) ?? Length.Empty;
            tally.StartDepth = (Length?)element.Element(nameof(StartDepth)) ?? Length.Invalid;
            tally.TargetStationGrid = (Length?)element.Element(nameof(TargetStationGrid)) ?? Length.Invalid;
            tally.TargetNote = (string)element.Element(nameof(TargetNote)) ?? string.Empty;
            tally.ExpectedSectionLength = (Length?)element.Element(nameof(ExpectedSectionLength)) ?? DefaultExpectedSectionLength;
            tally.SectionLengthTolerance = (Length?)element.Element(nameof(SectionLengthTolerance)) ?? DefaultSectionLengthTolerance;
            tally.MaxCutBeforeWeld = (Length?)element.Element(nameof(MaxCutBeforeWeld)) ?? Length.Empty;
            tally.MaxCutAfterWeld = (Length?)element.Element(nameof(MaxCutAfterWeld)) ?? Length.Empty;
            tally.UseMaxCuts = element.GetElementValue(nameof(UseMaxCuts), false);
            tally.Graphics.FromXElement(element.Element(nameof(Graphics)));

            var sections = element.Element(nameof(Sections));
            if (sections != null)
            {
                foreach (var xSection in sections.Elements("Section"))
                {
                    var section = new PipeTallySection(tally);
                    section.FromXElement(xSection);
                    tally.Sections.Add(section);
                }
            }

            var referenceIndex = element.GetElementValue(nameof(ReferenceSection), -1);
            tally.ReferenceSection = referenceIndex >= 0 && referenceIndex < tally.Sections.Count
                ? tally.Sections[referenceIndex]
                : null;

            return tally;
        }

        #endregion
    }
}
