/*
 * Converts a CAD polyline, whose arcs are encoded as bulge values on vertices, into a pipeline
 * route made of intersection points with radii, then registers the route and opens an editing
 * dialog. Process drives the work. It validates the input, has MakeArcsValid split arcs of half a
 * turn or more, and prepends a straight lead-in through AddLineSegmentToStart when the route would
 * begin on an arc. Its main loop then turns each arc into one or two intersection points. Each
 * processed vertex is finally projected onto the new route to report the largest off-route
 * distance before the pipeline is added and shown.
 */
namespace ElleVo.Pipelines.Models
{
    using Common.Cad;
    using Framework;
    using Framework.Results;
    using Geodetics.Extensions;
    using NavViewCore;
    using NavViewCore.Routes;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Diagnostics;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using Caliburn.Micro;
    using Common.Extensions;
    using Common.Interfaces;
    using Common.Units;
    using ElleVo.Pipelines.ViewModels;
    using MessageBox = Framework.MessageBox;
    using MessageBoxButton = Framework.MessageBoxButton;
    using MessageBoxImage = Framework.MessageBoxImage;

    [Export(typeof(IProcessPolyline))]
    internal class CreatePipeline : IProcessPolyline, IUniqueName
    {
        private readonly IPipelineService pipelineService;
        /// <summary>
        /// Id returns this fixed value, so the processor keeps the same identity every time it is
        /// created.
        /// </summary>
        private static readonly System.Guid UniqueId = new System.Guid("ABC25CAC-31C7-4012-9522-C1DCA7F4F5F2");

        [ImportingConstructor]
        public CreatePipeline(IPipelineService pipelineService)
        {
            this.pipelineService = pipelineService;
        }

        public Guid Id => UniqueId;

        public string Name => "Pipeline";

        public string Description => string.Empty;

        /// <summary>
        /// Returns an empty sequence: this processor has no sub-processors.
        /// </summary>
        public IEnumerable<IProcessPolyline> Children
        {
            get { yield break; }
        }

        /// <summary>
        /// Builds a route node from a polyline vertex by converting its projected X/Y to geographic
        /// coordinates and carrying over the radius; the name is left empty.
        /// </summary>
        private static Node ToRouteNode(PolylineNodeR node)
        {
            return new Node
            {
                Name = string.Empty,
                Geographic2D = new ElleVo.Common.Coordinates.Projected2D(
                    ElleVo.Common.Units.Length.FromProjected2D(node.X),
                    ElleVo.Common.Units.Length.FromProjected2D(node.Y)).ToGeographic2D(),
                Radius = ElleVo.Common.Units.Length.FromProjected2D(node.Radius),
            };
        }

        /// <summary>
        /// Does nothing unless the first vertex starts an arc. Otherwise it inserts a vertex
        /// segmentLength behind it, stepped back along the back-tangent direction computed against
        /// the second vertex. The route then starts straight and enters the arc tangentially. Needs
        /// at least two vertices, which Process checks.
        /// </summary>
        private void AddLineSegmentToStart(List<PolylineNodeR> nodes, Length segmentLength)
        {
            if (!nodes[0].HasRadius)
                return;
            var firstNode = nodes[0];
            var adjacentNode = nodes[1];
            var dir = firstNode.BackTangentDirection(adjacentNode);
            var extra = (Point)firstNode - dir * segmentLength.Projected2DValue;
            nodes.Insert(0, extra);
        }

        /// <summary>
        /// Lazily yields the vertices, splitting every arc whose bulge magnitude is at least 1.
        /// Since deflection = 4·atan(bulge), that means 180° or more. Example: bulge 2.414 (270°)
        /// becomes bulge 1 (180°) out to the opposite end of the diameter, then tan(22.5°) ≈ 0.414
        /// for the remaining 90°.
        /// </summary>
        private static IEnumerable<PolylineNodeR> MakeArcsValid(PolylineEntity polyline)
        {
            for (var i = 0; i < polyline.Nodes.Count; i++)
            {
                var currentNode = polyline.Nodes[i];

                if (!currentNode.HasRadius)
                {
                    // straight
                    yield return currentNode;
                    continue;
                }
                // With a 0.001 tolerance, a bulge of 0.9995 already counts as a half turn and is
                // split.
                if (!Math.Abs(currentNode.Bulge).GE(1.0, precision: 0.001))
                {
                    yield return currentNode;
                    continue;
                }

                // return in 2 parts, the lead node and the termination node
                var deflectionAngle = Math.Atan(currentNode.Bulge) * 4.0;

                // Reads the next vertex to locate the arc centre; Process rejects polylines ending
                // on an arc, so an arc vertex is never last. The direction points at the centre,
                // so vertex + 2R·dir is the point diametrically opposite.
                var dir = currentNode.CenterOf(polyline.Nodes[i + 1], false) - (Point)currentNode;
                dir.Normalize();
                var radiusAbs = Math.Abs(currentNode.Radius);
                var bulgeSf = currentNode.Bulge < 0.0 ? -1 : 1;

                var endOfChord = (Point)currentNode + dir * radiusAbs * 2.0;
                // The first half is exactly 180°, so its bulge is ±1 with the original turn
                // direction.
                yield return new PolylineNodeR
                {
                    X = currentNode.X,
                    Y = currentNode.Y,
                    Bulge = bulgeSf,
                    Radius = currentNode.Radius
                };
                // The remaining deflection |Δ| − π is turned back into a bulge with tan(angle/4)
                // and given the original sign.
                yield return new PolylineNodeR
                {
                    X = endOfChord.X,
                    Y = endOfChord.Y,
                    Bulge = Math.Tan((Math.Abs(deflectionAngle) - Math.PI) / 4.0) * bulgeSf,
                    Radius = currentNode.Radius
                };
            }
        }

        /// <summary>
        /// This is an iterator, so nothing here runs, including the message boxes, until the caller
        /// enumerates it. A polyline ending on an arc is rejected because arc handling reads the
        /// vertex after each arc vertex.
        /// </summary>
        public IEnumerable<IResult> Process(PolylineEntity polyline)
        {
            if (polyline?.Nodes == null || polyline.Nodes.Count < 2 || polyline.Nodes[polyline.Nodes.Count - 1].HasRadius)
            {
                MessageBox.Show("Invalid polyline");
                yield break;
            }
            var pipeline = new Pipeline();

            Trace.WriteLine(polyline.ToString());

            var nodes = MakeArcsValid(polyline).ToList();

            var firstNode = nodes[0];
            if (firstNode.HasRadius)
            {
                var shortSegment = Length.FromMetres(1);
                MessageBox.Show($"A route must start with a straight line segment. \r\nImport is adding a short {shortSegment} segment at the start of the route.", 
                    "Invalid starting node", MessageBoxButton.OK, MessageBoxImage.Warning);
                AddLineSegmentToStart(nodes, Length.FromMetres(1));
                // Initial station is set from the inverse of the added lead-in length.
                pipeline.InitialStation = shortSegment.Inverse();
            }

            // Collects the output intersection points, seeded with the route's first vertex.
            var newNodes = new List<PolylineNodeR> {nodes[0]};
            for (var indexNode = 1; indexNode < nodes.Count; indexNode++)
            {
                var secondNode = nodes[indexNode];
                Trace.WriteLine($"Polyline Node {indexNode}, {secondNode.X},{secondNode.Y},{secondNode.Radius}");
                // An arc vertex marks the arc start and the following vertex its end. The
                // intersection point lies ahead along the incoming direction, measured from the
                // last emitted node.
                if (secondNode.HasRadius)
                {
                    var thirdNode = nodes[indexNode + 1];
                    var radius = secondNode.Radius;
                    var radiusAbs = Math.Abs(radius);
                    var deflectionAngle = Math.Atan(secondNode.Bulge) * 4.0;
                    // At 180°, tan(Δ/2) is unbounded, so one intersection point cannot exist.
                    // Instead, two points one radius ahead of the arc start and the arc end along
                    // the incoming direction give two 90° curves. MakeArcsValid caps any single
                    // arc at 180°.
                    if (Math.Abs(deflectionAngle).EQ(Math.PI, precision: 0.001))
                    {
                        Trace.WriteLine("   180 degree turn detected.");
                        // 180 degree turns - incoming and outgoing directions are the same
                        // need to convert to 2 polylines from +90 -90 to 90 deg of arc
                        var priorNode = newNodes.Last();

                        var df = (Point) secondNode - (Point) priorNode;
                        df.Normalize();
                        Trace.WriteLine($"  Fwd Dir: {df}");

                        var out1 = (Point) secondNode + df * radiusAbs;
                        newNodes.Add(new PolylineNodeR{X = out1.X, Y = out1.Y, Radius = radiusAbs});
                        Trace.WriteLine($" Add PI1: {out1.X},{out1.Y},{radius}");

                        var in1 = (Point) thirdNode + df * radiusAbs;
                        newNodes.Add(new PolylineNodeR{X = in1.X, Y = in1.Y, Radius = radiusAbs});
                        Trace.WriteLine($" Add PI2: {in1.X},{in1.Y},{radius}");
                    }
                    else
                    {
                        // T = R·tan(Δ/2). For example, R = 10 and Δ = 90° give T = 10, putting the
                        // intersection point 10 units beyond the arc start along the incoming
                        // direction.
                        var tangentLength = radius * Math.Tan(deflectionAngle / 2.0);
                        Trace.WriteLine($"Tangent: {tangentLength}");
                        var priorNode = newNodes.Last();
                        // Coincident points would leave the forward direction undefined, so
                        // processing stops without adding a pipeline.
                        if (priorNode.HorizontalPositionMatches(secondNode))
                        {
                            MessageBox.Show($"Invalid polyline: Node: {secondNode} has same position as {priorNode}");
                            yield break;
                        }
                        var df = (Point) secondNode - (Point) priorNode;
                        df.Normalize();
                        Trace.WriteLine($"  Fwd Dir: {df}");

                        var out1 = (Point) secondNode + df * tangentLength;
                        newNodes.Add(new PolylineNodeR{X = out1.X, Y = out1.Y, Radius = Math.Abs(radius)});
                        Trace.WriteLine($" Add PI1: {out1.X},{out1.Y},{Math.Abs(radius)}");
                    }
                }
                else
                {
                    // A straight vertex following an arc vertex is that arc's end, already
                    // represented by the intersection point. It is emitted only if it is the
                    // route's final vertex.
                    var priorNode = nodes[indexNode - 1];
                    if (!priorNode.HasRadius || indexNode == nodes.Count - 1)
                    {
                        Trace.WriteLine($" Add node Direct: {secondNode.X},{secondNode.Y}");
                        if (newNodes.Count != 0)
                        {
                            priorNode = newNodes[newNodes.Count - 1];
                            // Skips vertices within 0.01 projected units of the last emitted node,
                            // which would otherwise create zero-length legs.
                            if (priorNode.DistanceTo(secondNode) < 0.01)
                                continue;
                        }
                        newNodes.Add(secondNode);
                    }
                }
            }

            // The lambda increments nameIndex as nodes are produced, naming them "1", "2", "3" in
            // output order.
            var nameIndex = 1;
            pipeline.SetNodes(newNodes.Select(i =>
                new Node
                {
                    Name = $"{nameIndex++}",
                    Geographic2D = new ElleVo.Common.Coordinates.Projected2D(
                        Length.FromProjected2D(i.X),
                        Length.FromProjected2D(i.Y)).ToGeographic2D(),
                    Radius = Length.FromProjected2D(i.Radius),
                }));

            var maxDeviation = Length.Empty;
            var maxStation = Length.Empty;
            var offSegmentDistances = new List<Tuple<Length, Length>>();
            var tracker = new RouteTracker(pipeline.GetForwardSegments(ElleVo.Geodetics.Geodesy.Instance.Working, true, true));
            // Checks the fit using the split, lead-in-extended vertices rather than the emitted
            // intersection points. Vertices that fail to project are left out of the report.
            foreach (var node in nodes)
            {
                var point = new ElleVo.Common.Coordinates.Projected2D(Length.FromProjected2D(node.X),
                    Length.FromProjected2D(node.Y));
                var result = tracker.ProjectToRoute(point);
                if (result != null)
                {
                    var deviation = result.OffSegmentDistance;
                    var deviationAbs = deviation.Absolute();
                    offSegmentDistances.Add(Tuple.Create(result.Station, deviationAbs));
                    if (deviationAbs > maxDeviation)
                    {
                        maxDeviation = deviationAbs;
                        maxStation = result.Station;
                    }
                }
            }

            StringBuilder sb = new StringBuilder();
            foreach (Tuple<Length, Length> deviation in offSegmentDistances)
            {
                sb.AppendLine($"Station: {deviation.Item1.ToProjected2DString()} DCC: {deviation.Item2.ToProjected2DString()}");
            }
            Trace.WriteLine(sb.ToString());

            // If no vertex projects, the maximum stays Length.Empty.
            MessageBox.Show(
                $"Maximum deviation of nodes on polyline: {maxDeviation.ToProjected2DString()} at station: {maxStation}", 
                "Deviation Report", MessageBoxButton.OK, MessageBoxImage.Warning);

            // The pipeline is added before the dialog is yielded, so cancelling the dialog does
            // not reverse this call here.
            this.pipelineService.Add(pipeline);
            // Dialog height is 60% of the main window's actual height, or null when there is no
            // application or main window.
            yield return Show.Dialog(new PipelineViewModel(pipeline) { DialogButtons = DialogButtons.OkCancelApply },
                    null,
                    new Dictionary<string, object>
                    {
                {"ShowInTaskbar", true},
                {"Owner", Application.Current.MainWindow},
                {"ResizeMode", ResizeMode.CanResize},
                {"SizeToContent", SizeToContent.Width},
                {"Height", Application.Current?.MainWindow?.ActualHeight * 0.6},
                    }
                );
        }

        /// <summary>
        /// Accepts every polyline; invalid shapes are reported only once Process runs.
        /// </summary>
        public bool CanProcess(PolylineEntity polyline)
        {
            return true;
        }
    }
}
