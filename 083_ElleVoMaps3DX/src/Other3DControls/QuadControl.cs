/*
 * Builds flat coloured quads whose vertices are stored relative to the centre of their bounding
 * box, so the single-precision mesh holds small offsets while ToRealWorldTransform carries the
 * large real-world translation. UpdateQuad draws one quad, and WithQuads draws any number from
 * groups of four points and returns the control for chaining. Both replace the previous mesh and
 * then refresh the camera-relative transform.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using ElleVo.Maps3DX.Core;
using HelixToolkit.Wpf.SharpDX;
using SharpDX;
using BoundingBox = ElleVo.Maps3DX.Core.BoundingBox;
using Color = System.Windows.Media.Color;
using DiffuseMaterial = HelixToolkit.Wpf.SharpDX.DiffuseMaterial;

namespace ElleVo.Maps3DX.Other3DControls
{
    public class QuadControl : GroupModel3D, IFloatingOriginScaleControl
    {
        public QuadControl(MapControl3DX map)
        {
            this.Map = map;
        }

        public MapControl3DX Map { get; }
        /// <summary>
        /// Until a quad is set, the box is Undefined and the transform is identity.
        /// </summary>
        public BoundingBox BoundingBox { get; private set; } = BoundingBox.Undefined;
        public Transform3D ToRealWorldTransform { get; private set; } = Transform3D.Identity;

        public void AdjustTransformToCameraLocalCoordinates()
        {
            Transform = new MatrixTransform3D(this.ToRealWorldTransform.Value * this.Map.RealWorldToCameraTransform.Value);
        }

        public void UpdateQuad(Point3D p0, Point3D p1, Point3D p2, Point3D p3, Color color)
        {
            this.BoundingBox = BoundingBox.FromPoints(new[] { p0, p1, p2, p3 });

            // The box centre becomes the local origin; e.g. X from 100 to 200 gives origin X 150,
            // so a point at X 100 is stored as -50.
            var origin = new Vector3D((this.BoundingBox.MinX + this.BoundingBox.MaxX) / 2, (this.BoundingBox.MinY + this.BoundingBox.MaxY) / 2, (this.BoundingBox.MinZ + this.BoundingBox.MaxZ) / 2);
            this.ToRealWorldTransform = new TranslateTransform3D(origin);
            this.Children.Clear();

            MeshBuilder meshBuilder = new MeshBuilder(true, true, false);
            meshBuilder.AddQuad(OffsetFromOrigin(p0, origin), OffsetFromOrigin(p1, origin), OffsetFromOrigin(p2, origin), OffsetFromOrigin(p3, origin));

            this.Children.Add(new MeshGeometryModel3D
            {
                Geometry = meshBuilder.ToMeshGeometry3D(),
                Material = new DiffuseMaterial { DiffuseColor = color.ToColor4() },
                IsTransparent = true,
            });

            this.AdjustTransformToCameraLocalCoordinates();
        }

        public QuadControl WithQuads(IList<Point3D> points, Color color)
        {
            // E.g. 8 points pass and make two quads; 6 points throw before any state changes.
            if (points.Count % 4 != 0)
            {
                throw new ArgumentException("Points must be in groups of 4 and set in counter-clockwise order.", nameof(points));
            }

            this.BoundingBox = BoundingBox.FromPoints(points);

            var origin = new Vector3D((this.BoundingBox.MinX + this.BoundingBox.MaxX) / 2, (this.BoundingBox.MinY + this.BoundingBox.MaxY) / 2, (this.BoundingBox.MinZ + this.BoundingBox.MaxZ) / 2);
            this.ToRealWorldTransform = new TranslateTransform3D(origin);
            this.Children.Clear();

            MeshBuilder meshBuilder = new MeshBuilder(true, true, false);

            // i marks the last point of each group, so 8 points give i = 3 and 7, which use points
            // 0–3 and 4–7.
            for (var i = 3; i < points.Count; i += 4)
            {
                meshBuilder.AddQuad(OffsetFromOrigin(points[i - 3], origin), OffsetFromOrigin(points[i - 2], origin), OffsetFromOrigin(points[i - 1], origin), OffsetFromOrigin(points[i], origin));
            }

            this.Children.Add(new MeshGeometryModel3D
            {
                Geometry = meshBuilder.ToMeshGeometry3D(),
                Material = new DiffuseMaterial { DiffuseColor = color.ToColor4() },
                IsTransparent = true,
            });

            this.AdjustTransformToCameraLocalCoordinates();

            // Returning this lets construction and setup happen in one expression.
            return this;
        }

        private static Vector3 OffsetFromOrigin(Point3D point, Vector3D origin)
        {
            // The subtraction runs in double before the cast to float, so large absolute
            // coordinates never lose precision in the cast.
            var offset = point - origin;
            return new Vector3((float)offset.X, (float)offset.Y, (float)offset.Z);
        }

        Transform3D IFloatingOriginScaleControl.Transform
        {
            get { return this.Transform; }
            set { this.Transform = value; }
        }

    }
}
