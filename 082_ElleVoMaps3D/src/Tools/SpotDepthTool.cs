/*
 * Shows the east, north and depth of the terrain point under the mouse when the user double-clicks
 * with the left button. FindDepth hit-tests the viewport at the mouse position and takes the first
 * reported mesh hit on a terrain control. It moves a red marker sphere there and writes the
 * coordinates into a billboard label above it. The sphere and label are added to the viewport on
 * the first hit after loading and only updated afterwards. Dispose removes them and sets Done, so
 * later double-clicks are ignored until Load runs again.
 */
namespace ElleVo.Maps3D.Tools
{
    using System.ComponentModel.Composition;
    using System.Text;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Media3D;
    using ElleVo.Common.Units;
    using ElleVo.Maps3D.Lib3D.Core;
    using ElleVo.Maps3D.Models;
    using HelixToolkit.Wpf;

    [Export(typeof(Tool))]
    public class SpotDepthTool : Tool
    {
        /// <summary>
        /// One marker sphere per tool instance, reused across hits and across Dispose and reload.
        /// </summary>
        private SphereVisual3D sphere = new SphereVisual3D
            {
                Center = new Point3D(0, 0, 0),
                Radius = 1,
                Material = Materials.Red
            };

        private BillboardTextVisual3D text;

        /// <summary>
        /// True once the sphere and label have been added to the viewport; Dispose clears it so the
        /// next hit adds them again.
        /// </summary>
        private bool isLoaded;

        /// <summary>
        /// Set by Dispose and cleared by Load; while it is true, double-clicks do nothing.
        /// </summary>
        public bool Done { get; set; }

        public override void Load(Map3D map3d, object o1, object o2)
        {
            base.Load(map3d, null, null);
            this.Done = false;
        }

        public override void OnMouseDoubleClick(object source, MouseButtonEventArgs e)
        {
            if (this.Done)
            {
                return;
            }

            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }

            this.FindDepth();
        }

        internal void FindDepth()
        {
            // The callback sees each hit in turn. Non-mesh and non-terrain hits return Continue so
            // the search goes on, and the first terrain hit returns Stop.
            VisualTreeHelper.HitTest(
                this.map3D.HelixViewport3D,
                null, 
                result =>
                    {
                        var hitResult = result as RayMeshGeometry3DHitTestResult;
                        if (hitResult == null)
                        {
                            return HitTestResultBehavior.Continue;
                        }

                        if (!(hitResult.VisualHit is ElleVo.Maps3D.Lib3D.Controls.TerrainControl vis))
                        {
                            return HitTestResultBehavior.Continue;
                        }

                        this.sphere.Center = hitResult.PointHit;
                        // The radius is the camera's distance to the hit point, in the terrain's
                        // own coordinates, divided by 300, so the marker keeps a similar size on
                        // screen. Example: a camera 600 units away gives radius 2.
                        this.sphere.Radius = vis.Transform.Inverse.Transform(this.map3D.HelixViewport3D.Camera.Position).DistanceTo(hitResult.PointHit) / 300;
                        // Sphere and label take the terrain's transform because the hit point is
                        // in the terrain's local coordinates.
                        this.sphere.Transform = hitResult.VisualHit.Transform;

                        // Adding the terrain's Origin turns the local hit point into the
                        // coordinates the grid is interpolated in.
                        var east = hitResult.PointHit.X + vis.Origin.X;
                        var north = hitResult.PointHit.Y + vis.Origin.Y;
                        var depth = vis.Terrain.Grid.Interpolate(east, north);

                        var str = new StringBuilder();
                        str.AppendLine(string.Format("East: {0}", Length.FromProjected2D(east).ToProjected2DString()));
                        str.AppendLine(string.Format("North: {0}", Length.FromProjected2D(north).ToProjected2DString()));
                        str.AppendLine(string.Format("Depth: {0}", Length.FromDepth(depth).ToElevationString()));
                        if (!this.isLoaded)
                        {
                            this.isLoaded = true;
                            var ff = new FontFamily("Arial");
                            var fw = FontWeight.FromOpenTypeWeight(400);
                            // The label sits 15 sphere radii above the hit point, so its height
                            // scales with camera distance just as the sphere does.
                            this.text = new BillboardTextVisual3D()
                            {
                                FontFamily = ff,
                                FontSize = 15,
                                Padding = new Thickness(4),
                                Foreground = Brushes.Black,
                                Background = Brushes.LightBlue,
                                BorderBrush = Brushes.DarkCyan,
                                BorderThickness = new Thickness(2),
                                FontWeight = fw,
                                Text = str.ToString(),
                                Position = new Point3D(
                                hitResult.PointHit.X,
                                hitResult.PointHit.Y + 0,
                                hitResult.PointHit.Z + (this.sphere.Radius * 15)),
                                DepthOffset = 0.01,
                                Transform = hitResult.VisualHit.Transform
                            };
                            this.map3D.HelixViewport3D.Children.Add(this.sphere);
                            this.map3D.HelixViewport3D.Children.Add(this.text);
                        }
                        else
                        {
                            // Later hits only change the text, transform and position of the
                            // existing label.
                            this.text.Text = str.ToString();
                            this.text.Transform = hitResult.VisualHit.Transform;
                            this.text.Position =
                                new Point3D(
                                hitResult.PointHit.X,
                                hitResult.PointHit.Y + 0,
                                hitResult.PointHit.Z + (this.sphere.Radius * 15));
                        }

                        return HitTestResultBehavior.Stop;
                    },
                new PointHitTestParameters(Mouse.GetPosition(this.map3D.HelixViewport3D)));
        }

        /// <summary>
        /// Removes the marker and label from the viewport when a map is set; Done then blocks
        /// further double-clicks.
        /// </summary>
        public override void Dispose()
        {
            if (this.map3D != null)
            {
                if (this.text != null)
                {
                    this.map3D.HelixViewport3D.Children.Remove(this.text);
                }

                if (this.sphere != null)
                {
                    this.map3D.HelixViewport3D.Children.Remove(this.sphere);
                }
            }

            base.Dispose();
            this.Done = true;
            this.isLoaded = false;
        }
    }
}
