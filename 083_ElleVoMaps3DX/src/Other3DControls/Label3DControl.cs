/*
 * Shows a text label as a top-most billboard at a real-world point. The text sits at the local
 * origin and is placed by a translation to its location, combined with the map's
 * real-world-to-camera transform. UpdateText always replaces the text but recomputes the transform
 * and box and raises PositionOrShapeChanged only when the location differs. Level of detail hides
 * the label beyond a fixed distance by removing its model from the children and restores it when
 * the camera comes closer.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using ElleVo.Maps3DX.Core;
using HelixToolkit.Wpf.SharpDX;
using SharpDX;
using BoundingBox = ElleVo.Maps3DX.Core.BoundingBox;
using Color = System.Windows.Media.Color;

namespace ElleVo.Maps3DX.Other3DControls
{
    public class Label3DControl : TopMostGroup3D, ILodControl3DX
    {
        private readonly BillboardSingleText3D billboard;
        private readonly BillboardTextModel3D bilboardModel;
        /// <summary>
        /// Starts as NaN, and NaN never equals itself, so the constructor's first UpdateText always
        /// counts as a move and sets the transform and box.
        /// </summary>
        private Point3D location = new Point3D(double.NaN, double.NaN, double.NaN);

        public Label3DControl(MapControl3DX map, string label, Point3D location)
        {
            this.Map = map;
            this.EnableTopMost = true;

            this.billboard = new BillboardSingleText3D()
            {
                FontSize = 15,
                FontColor = Color4.White,
                BackgroundColor = Colors.Black.WithAlpha(0.2).ToColor4(),
                VerticalAlignment = BillboardVerticalAlignment.Center,
                HorizontalAlignment = BillboardHorizontalAlignment.Center,
                FontStyle = FontStyles.Normal,
                FontWeight = FontWeight.FromOpenTypeWeight(600),
            };

            this.bilboardModel = new BillboardTextModel3D()
            {
                Geometry = this.billboard,
            };

            this.Children.Add(this.bilboardModel);

            this.UpdateText(label, location);
        }

        public MapControl3DX Map { get; }
        public ElleVo.Maps3DX.Core.BoundingBox BoundingBox { get; private set; }
        public Transform3D ToRealWorldTransform { get; private set; }
        public event EventHandler PositionOrShapeChanged;
        public Color? MaterialColorOverride { get; set; }
        public double? MaterialOpacityOverride { get; set; }
        public bool RequiresBackgroundDataProcessing => false;

        public void AdjustTransformToCameraLocalCoordinates()
        {
            Transform = new MatrixTransform3D(this.ToRealWorldTransform.Value * this.Map.RealWorldToCameraTransform.Value);
        }

        public void UpdateText(string text, Point3D location)
        {
            // The text is anchored at the local origin; its placement comes only from the group
            // transform.
            this.billboard.TextInfo = new TextInfo(text, Vector3.Zero);

            if (this.location != location)
            {
                this.location = location;
                this.ToRealWorldTransform = new TranslateTransform3D(location.X, location.Y, location.Z);
                // A fixed cube of side 2 around the point; e.g. location (10, 20, 0) gives X 9–11,
                // Y 19–21, Z -1–1.
                this.BoundingBox = new BoundingBox(location.X - 1, location.X + 1, location.Y - 1, location.Y + 1, location.Z - 1, location.Z + 1);
                this.AdjustTransformToCameraLocalCoordinates();
                this.PositionOrShapeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void UpdateLevelOfDetail(Point3D cameraPositionRealWorld, Frustum frustumRealWorld)
        {
            // At a distance of 12000 the model is removed; at 9000 it is added back. The Any
            // checks keep it from being cleared or added twice.
            if (cameraPositionRealWorld.DistanceTo(this.location) > 10000)
            {
                if (this.Children.Any())
                {
                    this.Children.Clear();
                }
            }
            else if (!this.Children.Any())
            {
                this.Children.Add(this.bilboardModel);
            }
        }

        public void UpdateLevelOfDetailProcessDataInBackground(Point3D cameraPositionRealWorld, Frustum frustumRealWorld)
        {
        }

        public IFloatingOriginScaleControl GenerateSelectionIndicator() => null;

        Transform3D IFloatingOriginScaleControl.Transform
        {
            get { return this.Transform; }
            set { this.Transform = value; }
        }
    }
}
