using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.DTM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.NavViewCore.Routes
{
    /// <summary>
    /// A named, ordered list of nodes with its stationing and profile settings. Segments are built
    /// from the nodes on request in a given projected CRS; stations run from InitialStation, or
    /// from the nodes' own scaled stations when every node carries one.
    /// </summary>
    public class Route : IRoute
    {
        public static readonly Length MinProfileInterval = Length.FromMetres(0.1);
        public static readonly Length MaxProfileInterval = Length.FromMetres(1000);
        public static readonly Length DefaultProfileInterval = Length.FromMetres(1);

        private readonly List<Node> nodes = new List<Node>();
        private RouteProfileCreationStrategy profileCreator;

        public Route()
        {
            Id = Guid.NewGuid();
            Name = string.Empty;
            Description = string.Empty;
            Category = string.Empty;
            InitialStation = Length.Empty;
            ProfileInterval = DefaultProfileInterval;
        }

        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }

        /// <summary>
        /// Station at the first node when the nodes carry no stations of their own.
        /// </summary>
        public Length InitialStation { get; set; }

        public bool GenerateProfile { get; set; }
        public Length ProfileInterval { get; set; }

        public IReadOnlyList<Node> Nodes => nodes;

        public bool HasCurves => nodes.Any(i => i.HasRadius);

        /// <summary>
        /// At least two nodes, all with a valid position and no two consecutive at the same place.
        /// </summary>
        public bool IsValid => nodes.Count > 1 && !nodes.HasInvalidNodes() && !nodes.HasDuplicates();

        public RouteProfile RouteProfile { get; private set; }
        public bool HasProfile => RouteProfile != null;

        public event EventHandler<EventArgs> Changed;
        public event EventHandler<RouteProfile> ProfileChanged;

        /// <summary>
        /// Replaces the nodes; Changed is not raised, callers call NotifyChanged when done.
        /// </summary>
        public void SetNodes(IEnumerable<Node> newNodes)
        {
            var list = newNodes?.Where(i => i != null).ToList() ?? new List<Node>();
            nodes.Clear();
            nodes.AddRange(list);
        }

        public IList<Node> ForwardNodes() => nodes.ToList();

        public IList<Node> ReverseNodes() => nodes.AsEnumerable().Reverse().ToList();

        /// <summary>
        /// True when every node carries a scaled station, so stationing comes from the nodes.
        /// </summary>
        public bool HasStations() => nodes.Count > 0 && nodes.All(i => i.HasScaledStation);

        public IList<ISegment> GetForwardSegments(IProjectedCrs projectedCrs, bool includeRunIn = false, bool includeRunOut = false)
        {
            var segments = RouteHelpers.CreateSegments(ForwardNodes(), projectedCrs, includeRunIn, includeRunOut);
            if (HasStations())
            {
                SetStationsFromNodes(segments, nodes.First().ScaledStation);
            }
            else
            {
                var start = InitialStation;
                foreach (var segment in segments)
                {
                    start = segment.SetStationData(start, 1.0);
                }
            }

            return segments;
        }

        /// <summary>
        /// Segments from the last node to the first; stations count down from the station at the
        /// end of the route.
        /// </summary>
        public IList<ISegment> GetReverseSegments(IProjectedCrs projectedCrs, bool includeRunIn = false, bool includeRunOut = false)
        {
            var segments = RouteHelpers.CreateSegments(ReverseNodes(), projectedCrs, includeRunIn, includeRunOut);
            if (HasStations())
            {
                SetStationsFromNodes(segments, nodes.Last().ScaledStation);
            }
            else
            {
                // Rays have infinite length and are left out of the route length.
                var segmentLengths = segments.Where(i => !(i is RaySegment)).Select(i => i.SegmentLength);
                var routeLength = segmentLengths.Any() ? segmentLengths.Aggregate((a, b) => a + b) : Length.Empty;
                var start = InitialStation + routeLength;
                foreach (var segment in segments)
                {
                    start = segment.SetStationData(start, -1.0);
                }
            }

            return segments;
        }

        /// <summary>
        /// A line of the given length leading into the first node along the first leg.
        /// </summary>
        public LineSegment GetRunIn(IProjectedCrs projectedCrs, Length distance)
        {
            var runIn = GetForwardSegments(projectedCrs, true, false).FirstOrDefault() as RaySegment;
            return runIn?.ToLineSegment(distance);
        }

        /// <summary>
        /// A line of the given length leading on from the last node along the last leg.
        /// </summary>
        public LineSegment GetRunOut(IProjectedCrs projectedCrs, Length distance)
        {
            var runOut = GetForwardSegments(projectedCrs, false, true).LastOrDefault() as RaySegment;
            return runOut?.ToLineSegment(distance);
        }

        private static void SetStationsFromNodes(IList<ISegment> segments, Length firstStation)
        {
            var station = firstStation;
            var scaleFactor = 1.0;
            foreach (var segment in segments)
            {
                var scaled = segment.ScaledStationData;
                if (scaled != null)
                {
                    scaleFactor = scaled.StationScaleFactor;
                    segment.SetStationData(scaled.StationAtStart, scaleFactor);
                    station = scaled.StationAtEnd;
                }
                else
                {
                    station = segment.SetStationData(station, scaleFactor);
                }
            }
        }

        public void UpdateProfile(RouteProfile profile)
        {
            RouteProfile = profile;
            ProfileChanged?.Invoke(this, profile);
        }

        /// <summary>
        /// Keeps the profile up to date from the given terrain models while GenerateProfile is set.
        /// </summary>
        public Route WithProfileCreator(IDtmService dtmService)
        {
            profileCreator?.Cleanup();
            profileCreator = dtmService != null ? new RouteProfileCreationStrategy(this, dtmService) : null;
            return this;
        }

        /// <summary>
        /// Copies the settings and nodes of another route; Id stays. Changed is not raised.
        /// </summary>
        public void UpdateFrom(Route other)
        {
            if (other == null)
            {
                return;
            }

            Name = other.Name;
            Description = other.Description;
            Category = other.Category;
            InitialStation = other.InitialStation;
            GenerateProfile = other.GenerateProfile;
            ProfileInterval = other.ProfileInterval;
            SetNodes(other.Nodes.Select(i => new Node(i)));
        }

        public void NotifyChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public virtual XElement ToXElement(XName name)
        {
            var element = new XElement(name, new XAttribute(nameof(Id), Id));
            element.AddStringAttribute(nameof(Name), Name);
            element.AddStringElement(nameof(Description), Description);
            element.AddStringElement(nameof(Category), Category);
            element.Add(InitialStation.ToXElement(nameof(InitialStation)));
            element.Add(new XElement(nameof(GenerateProfile), GenerateProfile));
            element.Add(ProfileInterval.ToXElement(nameof(ProfileInterval)));
            element.Add(new XElement(nameof(Nodes), nodes.Select(i => i.ToXElement(nameof(Node)))));
            return element;
        }

        public virtual void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            var id = element.Attribute(nameof(Id));
            if (id != null)
            {
                Id = (Guid)id;
            }

            Name = (string)element.Attribute(nameof(Name)) ?? string.Empty;
            Description = (string)element.Element(nameof(Description)) ?? string.Empty;
            Category = (string)element.Element(nameof(Category)) ?? string.Empty;
            InitialStation = (Length?)element.Element(nameof(InitialStation)) ?? Length.Empty;
            GenerateProfile = (bool?)element.Element(nameof(GenerateProfile)) ?? false;
            ProfileInterval = (Length?)element.Element(nameof(ProfileInterval)) ?? DefaultProfileInterval;

            var nodesElement = element.Element(nameof(Nodes));
            if (nodesElement != null)
            {
                SetNodes(nodesElement.Elements(nameof(Node)).Select(i => new Node(i)));
            }
        }

        public override string ToString() => Name;
    }
}
