/*
 * Extends a route with 2D, 3D and overage graphics, a row-version string and a list of overages,
 * which are expanded into a separate node list, OverageNodes. CalculateOverages stations the
 * forward segments from InitialStation. For each overage it finds the line segment holding the
 * overage's start station and inserts the nodes the overage computes after the node where that
 * segment begins. It restations after every insert. The WithOverage segment getters build segments
 * from OverageNodes and return null until it has been calculated. FromXElement always recalculates
 * at its end, and UpdateFrom does when the source has overages, so OverageNodes follows Overages
 * after loading or copying.
 */
namespace ElleVo.Pipelines.Models
{
    using ElleVo.Common.Extensions;
    using ElleVo.Common.Units;
    using ElleVo.Geodetics;
    using ElleVo.Geodetics.Extensions;
    using ElleVo.NavViewCore.Routes;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Xml.Linq;

    public class Pipeline : Route, IWithOverage
    {
        private static string DefaultName = "Line";

        /// <summary>
        /// Starts from a default pipeline with two end nodes and fresh graphics, then overwrites it
        /// from XML; a null element leaves that default unchanged.
        /// </summary>
        public static Pipeline Create(XElement element)
        {
            var mockup = new Pipeline();
            mockup.FromXElement(element);

            return mockup;
        }

        /// <summary>
        /// The graphics objects are created here because FromXElement and UpdateFrom call into them
        /// without null checks.
        /// </summary>
        public Pipeline()
        {
            this.Name = Pipeline.DefaultName;

            this.Graphics = new PipelineGraphics();
            this.Graphics3D = new PipelineGraphics3D();
            this.OverageGraphics = new PipelineGraphics();

            this.SetNodes(new[]
            {
                new Node(Node.SOL()),
                new Node(Node.EOL())
            });
        }

        internal Pipeline(Guid id) : this() => this.Id = id;
        /// <summary>
        /// This does not chain to the parameterless constructor, so the route's name is kept and
        /// Overages stays null, leaving OverageNodes null until CalculateOverages runs.
        /// </summary>
        public Pipeline(Route route)
        {
            this.Id = route.Id;
            this.Name = route.Name;
            this.Graphics = new PipelineGraphics();
            this.Graphics3D = new PipelineGraphics3D();
            this.OverageGraphics = new PipelineGraphics();


            SetNodes(route.Nodes);
        }

        /// <summary>
        /// The route part is copied first, and the change notifications are raised last, after
        /// graphics and overages are all set.
        /// </summary>
        public void UpdateFrom(Pipeline other)
        {
            this.UpdateFrom((Route)other);

            this.Graphics.AssignFrom(other.Graphics);
            this.Graphics3D.AssignFrom(other.Graphics3D);
            this.OverageGraphics.AssignFrom(other.OverageGraphics);

            // Overages are copied one by one, so this pipeline does not share Overage instances
            // with the other. With no overages in the other, OverageNodes is cleared.
            this.Overages = null;
            if (other.Overages != null)
            {
                this.Overages = new List<Overage>();
                foreach (var overage in other.Overages)
                    this.Overages.Add(new Overage(overage));

                this.CalculateOverages();
            }
            else
            {
                this.Overages = null;
                this.OverageNodes = null;
            }

            this.Graphics.NotifyChanged();
            this.OverageGraphics.NotifyChanged();
            this.Graphics3D.NotifyChanged();
            this.NotifyChanged();
        }

        public string RowVersion { get; set; }

        /// <summary>
        /// True when RowVersion is null or empty. The setter ignores the assigned value and always
        /// empties RowVersion, so the getter returns true after any assignment.
        /// </summary>
        public bool IsUpdated
        {
            get { return string.IsNullOrEmpty(this.RowVersion); }
            set { this.RowVersion = string.Empty; }
        }

        public PipelineGraphics Graphics { get; private set; }

        public PipelineGraphics3D Graphics3D { get; private set; }

        /// <summary>
        /// After this list changes, CalculateOverages must run again or OverageNodes keeps the old
        /// expansion.
        /// </summary>
        public IList<Overage> Overages { get; internal set; }

        public IList<ISegment> GetForwardSegments(bool includeRunIn = false, bool includeRunOut = false)
        {
            return this.GetForwardSegments(Geodesy.Instance.Working, includeRunIn, includeRunOut);
        }

        public IList<ISegment> GetForwardSegmentsWithOverage(bool includeRunIn = false, bool includeRunOut = false)
        {
            return GetForwardSegmentsWithOverage(Geodesy.Instance.Working, includeRunIn, includeRunOut);
        }

        /// <summary>
        /// Stations are assigned only when the route has none; each SetStationData call returns the
        /// station where the next segment starts.
        /// </summary>
        public IList<ISegment> GetForwardSegmentsWithOverage(IProjectedCrs projectedCrs, bool includeRunIn = false, bool includeRunOut = false)
        {
            if (this.OverageNodes != null)
            {
                var segments = RouteHelpers.CreateSegments(this.OverageNodes.ToList(), projectedCrs, includeRunIn, includeRunOut);

                if (!this.HasStations())
                {
                    var start = this.InitialStation;

                    foreach (var segment in segments)
                    {
                        start = segment.SetStationData(start);
                    }
                }

                return segments;
            }

            return null;
        }

        /// <summary>
        /// Starting at InitialStation plus the summed lengths, with -1 passed to SetStationData:
        /// with InitialStation 100 m and segments of 30 m and 20 m, the first reversed segment
        /// starts at 150 m.
        /// </summary>
        public IList<ISegment> GetReverseSegmentsWithOverage(IProjectedCrs projectedCrs, bool includeRunIn = false, bool includeRunOut = false)
        {
            if (this.OverageNodes != null)
            {
                var segments = RouteHelpers.CreateSegments(this.OverageNodes.ToList().Reverse<Node>().ToList(), projectedCrs, includeRunIn, includeRunOut);

                if (!this.HasStations())
                {
                    // Segments whose length is PositiveInfinity are left out of the total so the
                    // starting station stays finite.
                    var segmentLengths = segments.Where(i => i.SegmentLength != Length.PositiveInfinity).Select(i => i.SegmentLength);
                    // Aggregate without a seed throws on an empty sequence, hence the Any check
                    // and Length.Empty.
                    var routeLength = segmentLengths.Any() ? segmentLengths.Aggregate((a, b) => a + b) : Length.Empty;
                    var start = this.InitialStation + routeLength;

                    foreach (var segment in segments)
                    {
                        start = segment.SetStationData(start, -1);
                    }
                }

                return segments;
            }

            return null;
        }

        public IList<ISegment> GetReverseSegments(bool includeRunIn = false, bool includeRunOut = false)
        {
            return this.GetReverseSegments(Geodesy.Instance.Working, includeRunIn, includeRunOut);
        }

        public LineSegment GetRunIn(Length distance)
        {
            return this.GetRunIn(Geodesy.Instance.Working, distance);
        }

        public LineSegment GetRunOut(Length distance)
        {
            return this.GetRunOut(Geodesy.Instance.Working, distance);
        }

        public IList<Node> OverageNodes { get; private set; }
        public event EventHandler<EventArgs> PipelineOveragesCalculated;

        /// <summary>
        /// A handler that throws is caught and traced, so the caller that raised the event carries
        /// on.
        /// </summary>
        public void NotifyPipelineOveragesCalculated()
        {
            var handler = this.PipelineOveragesCalculated;
            if (handler != null)
            {
                try
                {
                    handler(this, System.EventArgs.Empty);
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.WriteLine("Error in pipeline overages calculated event handler" + e.Message);
                }
            }
        }

        public void CalculateOverages()
        {
            // Clears OverageNodes and returns when there are no overages or the first
            // entry is null.
            if (this.Overages == null || this.Overages.FirstOrDefault() == null)
            {
                this.OverageNodes = null;
                return;
            }

            // Ascending start stations make overages apply from the start of the line onward.
            var orderedOverages = this.Overages.OrderBy(s => s.StartStation).ToList();
            // Forward segments are stationed from InitialStation so each overage's StartStation
            // can be matched against StationAtStart and StationAtEnd.
            var segments = RouteHelpers.CreateSegments(this.ForwardNodes(), Geodesy.Instance.Working);
            var start = this.InitialStation;

            foreach (var segment in segments)
            {
                start = segment.SetStationData(start);
            }

            // The overage nodes are collected in a new list, so inserting into it leaves the
            // route's own node list unchanged.
            var nodes = new List<Node>();

            foreach (var node in this.ForwardNodes())
            {
                nodes.Add(node);
            }

            foreach (var ovr in orderedOverages)
            {
                // The test is half-open: with segments 0–50 m and 50–120 m, an overage at 50 m
                // falls in the second. Curve segments are skipped, so an overage starting on a
                // curve or past the end finds no segment and is ignored.
                var lineSegToOverage = segments.Where(s => s.StationAtStart <= ovr.StartStation && s.StationAtEnd > ovr.StartStation && s is LineSegment).Select(s => s as LineSegment).FirstOrDefault();

                if (lineSegToOverage != null)
                {
                    var radiusScaleFactor = lineSegToOverage.GetLineScaleFactor();
                    IList<Node> pipelinesAdj = null;
                    // ManualRadius chooses between the two overage calculations; either may return
                    // null, in which case nothing is inserted.
                    if (ovr.ManualRadius)
                    {
                        pipelinesAdj = ovr.CalculateWithRadius(lineSegToOverage, radiusScaleFactor);
                    }
                    else
                    {
                        pipelinesAdj = ovr.Calculate(lineSegToOverage, radiusScaleFactor);
                    }

                    if (pipelinesAdj != null)
                    {
                        // The node where the line segment begins is needed as the insertion point:
                        // the first node for the first segment, otherwise the node within 0.1 m of
                        // the previous segment's end.
                        var nodeIndex = segments.IndexOf(lineSegToOverage);
                        Node stNode = null;

                        if (nodeIndex == 0)
                            stNode = nodes.FirstOrDefault();
                        else
                        {
                            var prevSeg = segments.ElementAt(nodeIndex - 1);
                            if (prevSeg is LineSegment)
                            {
                                var end = (prevSeg as LineSegment).End;
                                stNode = nodes.Where(s => s.Geographic2D.ToProjected2D().HorizontalRangeFrom(end) < Length.FromMetres(0.1)).FirstOrDefault();
                            }
                            else if (prevSeg is CircularCurveSegment)
                            {
                                // For a curve, its PI is compared against node positions to find
                                // the node that closes the curve.
                                var end = (prevSeg as CircularCurveSegment).CircularCurve.PI;
                                stNode = nodes.Where(s => s.Geographic2D.ToProjected2D().HorizontalRangeFrom(end) < Length.FromMetres(0.1)).FirstOrDefault();
                            }
                        }

                        if (stNode != null)
                        {
                            var stNodeIndex = nodes.IndexOf(stNode);
                            // Nodes are inserted only when the start node is not the last node;
                            // otherwise the list is unchanged, but segments are still rebuilt
                            // below.
                            if (stNodeIndex >= 0 && stNodeIndex + 1 <= nodes.Count() - 1)
                                nodes.InsertRange(stNodeIndex + 1, pipelinesAdj);

                            // Rebuilding and restationing after each insert lets the next
                            // overage's station lookup see the segments created by earlier
                            // overages.
                            segments = RouteHelpers.CreateSegments(nodes, Geodesy.Instance.Working);
                            start = this.InitialStation;

                            foreach (var segment in segments)
                            {
                                start = segment.SetStationData(start);
                            }
                        }
                    }
                }
            }

            // Set even when no overage was applied, in which case it holds a copy of the forward
            // nodes.
            this.OverageNodes = nodes;

            Trace.WriteLine("Calculated Overages on " + this.Name);
        }

        public PipelineGraphics OverageGraphics { get; private set; }

        /// <summary>
        /// The Overages element is written only when there is at least one overage, so an empty
        /// list and a null list serialize the same way.
        /// </summary>
        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);

            element.Add(new XElement("RowVersion", this.RowVersion));
            element.Add(this.Graphics.ToXElement("Graphics"));
            element.Add(this.Graphics3D.ToXElement("Graphics3D"));
            element.Add(this.OverageGraphics.ToXElement("OverageGraphics"));

            if (this.Overages != null && this.Overages.Any())
            {

                var overages = new XElement("Overages");
                foreach (var overage in this.Overages)
                {
                    overages.Add(overage.ToXElement("Overage"));
                }
                element.Add(overages);
            }

            return element;
        }

        /// <summary>
        /// A null element returns early without touching state or recalculating overages.
        /// </summary>
        public override void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            base.FromXElement(element);

            this.RowVersion = element.GetElementValue("RowVersion", string.Empty);
            this.Graphics.FromXElement(element.Element("Graphics"));
            this.Graphics3D.FromXElement(element.Element("Graphics3D"));
            this.OverageGraphics.FromXElement(element.Element("OverageGraphics"));

            // Without an Overages element, the current overages are kept as they are.
            var overages = element.Element("Overages");


            if (overages != null)
            {
                if (this.Overages == null)
                    this.Overages = new List<Overage>();

                // Holds the overages not yet matched by Id; whatever remains after the loop is
                // missing from the XML.
                var lstOverages = new List<Overage>();
                lstOverages.AddRange(this.Overages);

                foreach (var xOverage in overages.Elements("Overage"))
                {
                    //check if overages is a new overage or an existing overage
                    var overageId = (Guid)xOverage.Attribute("Id");
                    var existingOverage = this.Overages.FirstOrDefault(s => s.Id == overageId);

                    if (existingOverage != null)
                    {
                        // A matching overage is updated in place, so the same instance is kept
                        // rather than replaced.
                        existingOverage.FromXElement(xOverage);
                        lstOverages.Remove(existingOverage);
                    }
                    else
                        this.Overages.Add(new Overage(xOverage));
                }


                // Overages whose Id did not appear in the XML are removed, making the list mirror
                // the XML.
                if (lstOverages.Any())
                {
                    foreach (var lstOverage in lstOverages)
                    {
                        this.Overages.Remove(lstOverage);
                    }
                }
            }

            // This runs even when no overages were read, so OverageNodes is cleared or rebuilt to
            // match the nodes just loaded.
            this.CalculateOverages();
        }
    }
}
