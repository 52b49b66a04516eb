/*
 * Turns pairs of points, each with a caption, into one line model and one billboard text model,
 * and places them in the map's camera-relative space. WithDimensions rebuilds the children,
 * records the bounding box of all endpoints and stores every vertex as an offset from that box's
 * centre. It then calls AdjustTransformToCameraLocalCoordinates, which can be called again later.
 * That call joins the centre translation with the map's real-world-to-camera transform and can
 * hide the whole group by distance.
 */
using HelixToolkit.Wpf.SharpDX;
using System.Windows.Media.Media3D;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Color = System.Windows.Media.Color;
using Colors = System.Windows.Media.Colors;
using Point3D = System.Windows.Media.Media3D.Point3D;
using Vector3D = System.Windows.Media.Media3D.Vector3D;
using ElleVo.Maps3DX.Core;
using ElleVo.Maps3DX.Data;
using SharpDX;
using BoundingBox = ElleVo.Maps3DX.Core.BoundingBox;
using Transform3D = System.Windows.Media.Media3D.Transform3D;
using MatrixTransform3D = System.Windows.Media.Media3D.MatrixTransform3D;
using Visibility = System.Windows.Visibility;
using SharpDXColor4 = SharpDX.Color4;

namespace ElleVo.Maps3DX.Other3DControls
{
    /// <summary>
    /// shows dimensions in a 3D map control
    /// </summary>
    /// <seealso cref="HelixToolkit.Wpf.SharpDX.GroupModel3D" />
    public class DimensionControl : GroupModel3D, IFloatingOriginScaleControl
    {
        public DimensionControl(MapControl3DX map)
        {
            this.Map = map;
        }

        public MapControl3DX Map { get; }

        /// <summary>
        /// Holds Undefined until WithDimensions has run, and is read by the distance cull.
        /// </summary>
        public BoundingBox BoundingBox { get; private set; } = BoundingBox.Undefined;

        /// <summary>
        /// A value of zero or less turns distance culling off, and Visibility then keeps whatever
        /// it was last set to.
        /// </summary>
        public double CullDistanceSquared { get; set; }

        public void AdjustTransformToCameraLocalCoordinates()
        {
            // Adjust the transform for the camera-relative real-world coordinate space.
            if (this.CullDistanceSquared > 0)
            {
                // Squared lengths are compared, so no square root is needed; the distance is from
                // the map's content origin to the centre of the dimension points.
                this.Visibility = (this.Map.RealWorldContentOrigin - this.BoundingBox.Center).LengthSquared > this.CullDistanceSquared
                    ? Visibility.Collapsed
                    : Visibility.Visible;
            }

            // Order matters: local vertices are first moved back to real-world position by adding
            // the box centre, then mapped into camera space, so a centre of (1000,2000,5) turns
            // local (0,0,5) back into (1000,2000,10) before the camera step.
            this.Transform = new MatrixTransform3D(this.ToRealWorldTransform.Value * this.Map.RealWorldToCameraTransform.Value);
        }

        public DimensionControl WithDimensions(ICollection<(Point3D A, Point3D B, string Text)> dimensions, Color lineColor, Color textColor)
        {
            // Earlier children are dropped, so each call fully replaces the shown dimensions.
            this.Children.Clear();

            var lineGeometry = new LineGeometry3D
            {
                Positions = new Vector3Collection(),
                Indices = new IntCollection()
            };
            var textGeometry = new BillboardText3D();
            var textColor4 = textColor.ToColor4();
            this.BoundingBox = BoundingBox.FromPoints(dimensions.SelectMany(i => new[] { i.A, i.B }));
            // Midpoint of each axis range, for example X from 100 to 300 gives 200; every vertex
            // below is stored relative to this point.
            var boundingBoxCenter = new Vector3D((this.BoundingBox.MinX + this.BoundingBox.MaxX) / 2, (this.BoundingBox.MinY + this.BoundingBox.MaxY) / 2, (this.BoundingBox.MinZ + this.BoundingBox.MaxZ) / 2);
            this.ToRealWorldTransform = new TranslateTransform3D(boundingBoxCenter);
            var ix = 0;
            foreach (var (dimA, dimB, text) in dimensions)
            {
                // The subtraction is done in double before the cast to float, so small offsets
                // near the centre stay precise even when the world coordinates are large.
                var firstPosition = OffsetFromOrigin(dimA, boundingBoxCenter);
                var secondPosition = OffsetFromOrigin(dimB, boundingBoxCenter);
                lineGeometry.Positions.Add(firstPosition);
                lineGeometry.Positions.Add(secondPosition);
                // Each segment uses two consecutive indices, so segment k draws vertices 2k and
                // 2k+1.
                lineGeometry.Indices.Add(ix++);
                lineGeometry.Indices.Add(ix++);
                // The caption sits at the segment's midpoint, in the same local space as the
                // lines.
                var textPosition = (firstPosition + secondPosition) / 2;
                textGeometry.TextInfo.Add(new TextInfo(text, textPosition) { Foreground = textColor4, Scale = 0.5f });
            }

            var lineModel = new LineGeometryModel3D
            {
                Geometry = lineGeometry,
                Color = lineColor,
                Thickness = 1.0,
                IsHitTestVisible = false
            };
            var textModel = new BillboardTextModel3D()
            {
                Geometry = textGeometry,
            };
            this.Children.Add(lineModel);
            this.Children.Add(textModel);

            // Applies the new transform and cull straight away, so the rebuilt children show in
            // the right place without waiting for the next camera update.
            this.AdjustTransformToCameraLocalCoordinates();

            return this;
        }



        /// <summary>
        /// Returns point minus origin as a single-precision vector, for example (1010,2000,7) minus
        /// (1000,2000,5) gives (10,0,2).
        /// </summary>
        private static Vector3 OffsetFromOrigin(Point3D point, Vector3D origin)
        {
            var relativePoint = point - origin;
            return new Vector3((float)relativePoint.X, (float)relativePoint.Y, (float)relativePoint.Z);
        }

        /// <summary>
        /// Gets or sets the transform.
        /// </summary>
        /// <value>The transform.</value>
        Transform3D IFloatingOriginScaleControl.Transform
        {
            get => this.Transform;
            set => this.Transform = value;
        }

        /// <summary>
        /// Holds the translation by the bounding-box centre;
        /// AdjustTransformToCameraLocalCoordinates multiplies it with the camera transform.
        /// </summary>
        public Transform3D ToRealWorldTransform { get; private set; } = Transform3D.Identity;
    }
}
