/*
 * Lets the user draw a polyline on the terrain by clicking. Each left click hit-tests the viewport
 * at the mouse position and takes the first terrain hit. From the second distinct point on, the
 * segment from the previous point is densified through the terrain grid and appended to Points.
 * After each append, the path of a single tube visual is rebuilt from all points transformed by
 * the map's ProjectCenter. Dispose removes the tube, clears the accumulated state and sets Done,
 * so clicks are ignored until Load runs again.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using ElleVo.Maps3D.Lib3D.Controls;
using ElleVo.Maps3D.Tools.ViewModels;
using HelixToolkit.Wpf;

namespace ElleVo.Maps3D.Tools
{
    [Export(typeof (Tool))]
    public class PolylineTool : Tool
    {
        /// <summary>
        /// Spacing handed to the terrain grid's Interpolate for every clicked segment.
        /// </summary>
        private const double PolySectionLength = 10.0;

        /// <summary>
        /// Accumulated interpolated points in terrain-grid coordinates. They are kept untransformed
        /// and projected anew each time the tube path is rebuilt.
        /// </summary>
        private List<Point3D> Points;
        /// <summary>
        /// Null until the first click, which only records a start point and draws nothing.
        /// </summary>
        private Point? lastPoint;

        private TubeVisual3D polyline;

        public PolylineTool()
        {
            Points = new List<Point3D>();
        }

        public bool Done { get; set; }

        public override void Load(Models.Map3D map3d, object o1, object o2)
        {
            base.Load(map3d, null, null);
            Done = false;
            ContextMenu = new PolylineContextMenuViewModel(this);
        }

        public override void OnMouseLeftButtonDown(object source, MouseButtonEventArgs e)
        {
            // Done is set by Dispose and cleared by Load. The handler is attached to
            // PreviewMouseDown, which fires for every button, so other buttons are filtered here.
            if (e.ChangedButton != MouseButton.Left || Done)
                return;

            VisualTreeHelper.HitTest(map3D.HelixViewport3D,
                null,
                result =>
                {
                    var targetHit = result as RayMeshGeometry3DHitTestResult;
                    if (targetHit == null)
                        return HitTestResultBehavior.Continue;

                    var terrain = targetHit.VisualHit as TerrainControl;
                    if (terrain == null)
                        return HitTestResultBehavior.Continue;

                    // The hit point is relative to the terrain visual. Adding the terrain Origin
                    // gives the coordinates the grid expects.
                    var x = targetHit.PointHit.X + terrain.Origin.X;
                    var y = targetHit.PointHit.Y + terrain.Origin.Y;

                    var point = new Point(x, y);

                    // A repeated click on the same point adds no segment but still refreshes
                    // lastPoint below.
                    if (lastPoint != null && lastPoint.Value != point)
                    {
                        var grid = terrain.Terrain.Grid;
                        var points = grid.Interpolate(new[] { new Point(lastPoint.Value.X, lastPoint.Value.Y), point },
                            PolySectionLength);
                        foreach (var p in points)
                            Points.Add(p);

                        // The tube is created and added to the viewport only when the first
                        // segment exists. Later segments just replace its path.
                        if (polyline == null)
                        {
                            var poly = new List<Point3D>();

                            foreach (var p in Points)
                            {
                                var p1 = map3D.ProjectCenter.Transform(p);
                                poly.Add(p1);
                            }

                            polyline = new TubeVisual3D
                            {
                                Path = new Point3DCollection(poly),
                                Diameter = 0.5,
                                ThetaDiv = 16,
                                Material = new DiffuseMaterial(new SolidColorBrush(Colors.SteelBlue)),
                                IsPathClosed = false,
                                IsSectionClosed = false,
                            };
                            map3D.HelixViewport3D.Children.Add(polyline);
                        }
                        else
                        {
                            var poly = new List<Point3D>();

                            foreach (var p in Points)
                            {
                                var p1 = map3D.ProjectCenter.Transform(p);
                                poly.Add(p1);
                            }

                            // A fresh collection holding every point so far is assigned, so the
                            // whole tube is regenerated on each click.
                            polyline.Path = new Point3DCollection(poly);
                        }
                    }

                    lastPoint = new Point(x, y);

                    // Stopping here means only the first terrain hit reported by the hit test is
                    // used.
                    return HitTestResultBehavior.Stop;
                }, new PointHitTestParameters(Mouse.GetPosition(map3D.HelixViewport3D)));
        }

        public override void Dispose()
        {
            // The tube is removed only while events are registered, because map3D is assigned only
            // by registration.
            if (isRegistered)
                map3D.HelixViewport3D.Children.Remove(polyline);
            base.Dispose();
            polyline = null;
            lastPoint = null;
            Points.Clear();

            // Blocks further clicks until the next Load clears it.
            Done = true;
        }

    }
}
