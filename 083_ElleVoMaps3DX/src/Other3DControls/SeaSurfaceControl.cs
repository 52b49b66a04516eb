/*
 * Draws a textured, semi-transparent water plane over the combined XY footprint of all terrain
 * controls in the map's real-world content. UpdateSurface recomputes that footprint and skips work
 * when both footprint and colour match the last build. Otherwise it rebuilds one quad centred on
 * the local origin and translates it to the footprint's centre at height zero. With no terrain, or
 * a footprint that is empty or invalid, the children are removed and the bounding box becomes
 * Undefined.
 */
using ElleVo.Maps3DX.Core;
using ElleVo.Maps3DX.Terrains;
using HelixToolkit.Wpf.SharpDX;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using ElleVo.Common.Extensions;
using SharpDX;
using BoundingBox = ElleVo.Maps3DX.Core.BoundingBox;
using Color = System.Windows.Media.Color;

namespace ElleVo.Maps3DX.Other3DControls
{
    public class SeaSurfaceControl : GroupModel3D, IFloatingOriginScaleControl
    {
        private Rect? coverageArea;
        /// <summary>
        /// Holds the colour of the last built mesh; it is compared with Color because Color can be
        /// set at any time.
        /// </summary>
        private Color cachedColor;

        public SeaSurfaceControl(MapControl3DX map)
        {
            this.Map = map;
            // The initial colour comes from the view model; later changes take effect on the next
            // UpdateSurface call.
            this.Color = map.ViewModel.SurfaceColor;
        }

        public MapControl3DX Map { get; }
        public BoundingBox BoundingBox { get; private set; } = BoundingBox.Undefined;
        public Color Color { get; set; }
        public Transform3D ToRealWorldTransform { get; private set; } = Transform3D.Identity;

        public void AdjustTransformToCameraLocalCoordinates()
        {
            Transform = new MatrixTransform3D(this.ToRealWorldTransform.Value * this.Map.RealWorldToCameraTransform.Value);
        }

        public void UpdateSurface()
        {
            var terrains = this.Map.RealWorldContent.OfType<TerrainControl3DX>().ToArray();

            Rect? newCoverageArea = null;
            if (terrains.Any())
            {
                var minX = terrains.Min(t => t.BoundingBox.MinX);
                var minY = terrains.Min(t => t.BoundingBox.MinY);
                var maxX = terrains.Max(t => t.BoundingBox.MaxX);
                var maxY = terrains.Max(t => t.BoundingBox.MaxY);

                // A footprint needs valid bounds and a positive width and height; otherwise it
                // stays null.
                if (minX.IsValid() && maxX.IsValid() && minX < maxX && minY.IsValid() && maxY.IsValid() && minY < maxY)
                {
                    newCoverageArea = new Rect(minX, minY, maxX - minX, maxY - minY);
                }
            }

            // Two null footprints compare equal, so a map that still has no terrain and an
            // unchanged colour returns here.
            if (this.coverageArea == newCoverageArea && this.cachedColor == this.Color)
            {
                return;
            }

            this.coverageArea = newCoverageArea;

            this.Children.Clear();

            if (!this.coverageArea.HasValue)
            {
                this.BoundingBox = BoundingBox.Undefined;
                return;
            }

            MeshBuilder meshBuilder = new MeshBuilder(true, true, false);
            // E.g. a footprint from X 0 to 1000 and Y 0 to 400 gives corners at ±500 by ±200
            // around the origin, which the translation then moves to the centre (500, 200).
            meshBuilder.AddQuad(
                new Vector3((float)(-this.coverageArea.Value.Width / 2), (float)(-this.coverageArea.Value.Height / 2), 0),
                new Vector3((float)(this.coverageArea.Value.Width / 2), (float)(-this.coverageArea.Value.Height / 2), 0),
                new Vector3((float)(this.coverageArea.Value.Width / 2), (float)(this.coverageArea.Value.Height / 2), 0),
                new Vector3((float)(-this.coverageArea.Value.Width / 2), (float)(this.coverageArea.Value.Height / 2), 0));

            var bmp1 = new BitmapImage((new System.Uri("pack://application:,,,/ElleVo.ResourceLibrary;component/Images/seasurface.png")));

            this.Children.Add(new MeshGeometryModel3D
            {
                Geometry = meshBuilder.ToMeshGeometry3D(),
                Material = new PhongMaterial()
                {
                    DiffuseColor = new Color4(this.Color.R / 255f, this.Color.G / 255f, this.Color.B / 255f, 0.75f),
                    AmbientColor = SharpDX.Color4.Black,
                    ReflectiveColor= SharpDX.Color4.Black,
                    EmissiveColor= SharpDX.Color4.Black,
                    SpecularColor= SharpDX.Color4.Black,
                    DiffuseMap= new System.IO.MemoryStream(bmp1.ToByteArray())
                },
                IsTransparent = true,
            });

            // Spans the footprint in X and Y, with a fixed Z range of -1 to 2 around the plane at
            // height zero.
            this.BoundingBox = new BoundingBox(this.coverageArea.Value.X, this.coverageArea.Value.X + this.coverageArea.Value.Width, this.coverageArea.Value.Y, this.coverageArea.Value.Y + this.coverageArea.Value.Height, -1, 2);

            var center = this.coverageArea.Value.GetCenter();
            this.ToRealWorldTransform = new TranslateTransform3D(center.X, center.Y, 0);
            this.AdjustTransformToCameraLocalCoordinates();

            // Cached only after a successful build, so a pass with a null footprint keeps the
            // previous cached colour.
            this.cachedColor = this.Color;
        }

        Transform3D IFloatingOriginScaleControl.Transform
        {
            get { return this.Transform; }
            set { this.Transform = value; }
        }
    }
}
