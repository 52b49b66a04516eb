/*
 * Turns a CAD polyline into a survey line: its projected node coordinates are converted to
 * geographic nodes, a new SurveyLine is added to the injected service, and an edit dialog is
 * opened for it. Process is the entry point and is an iterator, so each dialog is handed to the
 * caller as an IResult, and the code after that yield reads the dialog's view model. A polyline
 * with only straight segments can be thinned with Douglas-Peucker and needs a Yes/No confirmation.
 * A polyline with curves goes through ImportPolylineWithCurves, which builds line and arc segments
 * and flattens them back into straight pieces.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Cad;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using ElleVo.Geodetics.Extensions;
using ElleVo.NavViewCore;
using ElleVo.NavViewCore.Routes;
using ElleVo.SurveyLines.ViewModels;

namespace ElleVo.SurveyLines.Models
{
    /// <summary>
    /// The class is exported through MEF as an IProcessPolyline, and its constructor's
    /// ISurveyLineService is supplied by composition.
    /// </summary>
    [Export(typeof(IProcessPolyline))]
    internal class CreateSurveyLine : IProcessPolyline, IUniqueName
    {
        /// <summary>
        /// The Guid is fixed, so Id stays the same from run to run.
        /// </summary>
        private static readonly Guid UniqueId = new Guid("085082B7-B5FF-4EE6-8113-F2332626F796");
        private readonly ISurveyLineService surveyLineService;

        [ImportingConstructor]
        public CreateSurveyLine(ISurveyLineService surveyLineService)
        {
            this.surveyLineService = surveyLineService;
        }

        public Guid Id => UniqueId;
        public string Name => "Survey line";
        public string Description => string.Empty;

        /// <summary>
        /// This is an empty iterator, so this processor never has child processors.
        /// </summary>
        public IEnumerable<IProcessPolyline> Children
        {
            get { yield break; }
        }

        public IEnumerable<IResult> Process(PolylineEntity polyline)
        {
            // A null polyline, null Nodes or zero nodes all show the same message and produce
            // nothing else.
            if (polyline?.Nodes == null || !polyline.Nodes.Any())
            {
                yield return Show.MessageBox("Invalid polyline");
                yield break;
            }

            if (polyline.HasCurves)
            {
                foreach (var r in ImportPolylineWithCurves(polyline))
                    yield return r;
                yield break;
            }

            // This list keeps the order of Nodes, so the indices the reduction returns can be used
            // directly on polyline.Nodes.
            var points = polyline.Nodes.Select(i => (Point)i).ToList();

            var cfgVm = new ImportPolylineViewModel();
            yield return Show.Dialog(cfgVm);

            IEnumerable<Node> nodes;
            // An invalid tolerance, or one that is not above Length.Empty, skips the reduction and
            // keeps every node.
            if (cfgVm.SimplificationTolerance.IsValid && cfgVm.SimplificationTolerance > Length.Empty)
            {
                nodes = DouglasPeuker.DouglasPeuckerReduction(points, cfgVm.SimplificationTolerance.Projected2DValue)
                    .Select(idx => new Node
                    {
                        Geographic2D = new Projected2D(Length.FromProjected2D(polyline.Nodes[idx].X),
                                Length.FromProjected2D(polyline.Nodes[idx].Y))
                            .ToGeographic2D()
                    });
            }
            else
            {
                nodes = polyline.Nodes.Select(i => new Node
                {
                    Geographic2D =
                        new Projected2D(Length.FromProjected2D(i.X), Length.FromProjected2D(i.Y)).ToGeographic2D()
                });
            }


            // The message box is shown directly rather than yielded. Any answer other than Yes
            // ends the method without creating a line.
            if (Framework.MessageBox.Show($"This will create a Survey Line with {nodes.Count()} nodes.\nDo you wish to continue?", "Export to Survey line", Framework.MessageBoxButton.YesNo, Framework.MessageBoxImage.Question) !=
                Framework.MessageBoxResult.Yes)
                yield break;

            var s = new SurveyLine();
            s.SetNodes(nodes);
            surveyLineService.Add(s);

            yield return Show.Dialog(new SurveyLineViewModel(s) { DialogButtons = DialogButtons.OkCancelApply });
        }

        /// <summary>
        /// Every polyline is accepted here, and Process then rejects the empty ones itself.
        /// </summary>
        public bool CanProcess(PolylineEntity polyline) => true;

        /// <summary>
        /// Builds an arc from bc to ec. l is the chord length and beta is asin(l / 2r). The arc's
        /// reference point rc lies (k + h) along the perpendicular w from the chord midpoint, and w
        /// is flipped for counter-clockwise arcs.
        /// </summary>
        private CircularCurve CreateCircularCurve(Point bc, Point ec, double radius, bool isCcw)
        {
            var l = Math.Sqrt((bc.X - ec.X) * (bc.X - ec.X) + (bc.Y - ec.Y) * (bc.Y - ec.Y));
            var beta = Math.Asin(l / (2 * radius));
            var h = radius * (1.0 - Math.Cos(Math.Abs(beta)));
            var k = radius * (1.0 / Math.Cos(Math.Abs(beta))) - radius;
            var u = new Vector(ec.X - bc.X, ec.Y - bc.Y);
            u.Normalize();
            var w = u.GetPerpendicular();
            if (isCcw)
                w *= -1;
            // For example, r = 10 and l = 10 give beta ≈ 0.524, h ≈ 1.34 and k ≈ 1.55, so rc lies
            // about 2.89 units off the midpoint.
            var rc = bc + (l / 2.0) * u + (k + h) * w;

            return new CircularCurve(rc.ToProjected2D(), bc - rc, ec - rc, Length.FromProjected2D(radius));
        }

        private IEnumerable<IResult> ImportPolylineWithCurves(PolylineEntity polyline)
        {
            var segments = new List<ISegment>();

            // Each consecutive node pair makes one segment. The segment is an arc when the first
            // node of the pair has a radius, and a straight line otherwise.
            for (var i = 0; i < polyline.Nodes.Count - 1; i++)
            {
                var bcPn = polyline.Nodes[i];
                if (bcPn.HasRadius)
                {
                    var ecPn = polyline.Nodes[i + 1];

                    // The sign of the radius gives the direction: a positive radius means isCcw is
                    // true.
                    var isCcw = bcPn.Radius > 0;
                    var radius = Math.Abs(bcPn.Radius);
                    var bc = (Point)bcPn;
                    var ec = (Point)ecPn;

                    var l = Math.Sqrt((bc.X - ec.X) * (bc.X - ec.X) + (bc.Y - ec.Y) * (bc.Y - ec.Y));
                    var beta = Math.Asin(l / (2 * radius));
                    // When beta is within 0.001 of π/2, the chord is about a full diameter. Here h
                    // ≈ r, so p is the chord midpoint moved r along w. Each of the two arcs then
                    // has a chord of about r√2, which gives beta ≈ π/4.
                    if (Math.Abs(beta).EQ(Math.PI / 2.0, 0.001))
                    {
                        var h = radius * (1.0 - Math.Cos(Math.Abs(beta)));
                        var u = ec - bc;
                        u.Normalize();
                        var w = u.GetPerpendicular();
                        if (isCcw)
                            w *= -1;
                        var p = bc + l / 2.0 * u + w * -1 * (radius - h) + w * radius;

                        var circ = CreateCircularCurve(bc, p, radius, isCcw);
                        segments.Add(new CircularCurveSegment(circ));
                        var circ2 = CreateCircularCurve(p, ec, radius, isCcw);
                        segments.Add(new CircularCurveSegment(circ2));
                    }
                    else
                    {
                        var circ = CreateCircularCurve(bc, ec, radius, isCcw);
                        segments.Add(new CircularCurveSegment(circ));
                    }

                    // The arc already reaches the next node, so the straight-line code below is
                    // skipped.
                    continue;
                }

                var pa = (Point)bcPn;
                var pb = (Point)polyline.Nodes[i + 1];
                segments.Add(new LineSegment(pa.ToProjected2D(), pb.ToProjected2D()));
            }

            // Fewer than two nodes leave the loop with no segments.
            if (!segments.Any())
            {
                yield return Show.MessageBox("Invalid polyline");
                yield break;
            }

            var cfgVm = new ImportPolylineViewModel();
            yield return Show.Dialog(cfgVm);

            // The dialog tolerance is used only for flattening. Any value that is invalid or under
            // 0.05 m is raised to 0.05 m.
            var minConvertTolerance = Length.FromMetres(0.05);
            var tol = cfgVm.SimplificationTolerance;
            if (!tol.IsValid || tol < minConvertTolerance)
                tol = minConvertTolerance;

            var flattened = segments.FlattenCurves(tol, Length.Empty);
            if (!flattened.Any())
            {
                yield return Show.MessageBox("Invalid polyline");
                yield break;
            }

            var l2 = new List<Node>();
            var first = true;
            // Only line segments are kept. The first one adds both its ends and later ones add
            // only their end, because consecutive segments share an endpoint.
            foreach (var ls in flattened.OfType<LineSegment>())
            {
                if (first)
                {
                    l2.Add(new Node { Geographic2D = ls.Start.ToGeographic2D() });
                    l2.Add(new Node { Geographic2D = ls.End.ToGeographic2D() });
                    first = false;
                }
                else
                {
                    l2.Add(new Node { Geographic2D = ls.End.ToGeographic2D() });
                }
            }

            // This branch asks for no confirmation: the line is added and the edit dialog is
            // yielded right away.
            var s = new SurveyLine();
            s.SetNodes(l2);
            surveyLineService.Add(s);
            yield return Show.Dialog(new SurveyLineViewModel(s) { DialogButtons = DialogButtons.OkCancelApply });
        }
    }
}
