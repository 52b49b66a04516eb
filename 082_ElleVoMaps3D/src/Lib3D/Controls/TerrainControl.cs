/*
 * Shows a terrain as one WPF mesh that is re-triangulated from the Terrain whenever the camera or
 * frustum changes. The constructor fixes Origin at the grid centre, builds a tan base material
 * group and makes a first triangulation with an identity frustum. Each update shifts the camera
 * and frustum by Origin and asks the terrain for new positions, indices and texture coordinates.
 * It then swaps these into the mesh on the dispatcher and raises MeshUpdated.
 */
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.Maps3D.Lib3D.Core;
using ElleVo.Maps3D.Lib3D.Elevation;
using ElleVo.Maps3D.Models;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace ElleVo.Maps3D.Lib3D.Controls
{
    public class TerrainControl : LodControlBase
    {
        readonly MeshGeometry3D meshGeometry;

        private Point3D cameraPosition;
        private Frustum frustum;

        public TerrainControl(string name, Terrain terrain, Map3D map3D, IVerticalCrs verticalCrs ) : base(name, map3D)
        {
            Id = Guid.NewGuid();

            MaterialGroup = new MaterialGroup();

            Terrain = terrain;

            // Origin is the centre of the grid in X and Y.
            Origin = new Point3D(
                terrain.Grid.MinX + terrain.Grid.CellSizeX * terrain.Grid.CellCountX / 2,
                terrain.Grid.MinY + terrain.Grid.CellSizeY * terrain.Grid.CellCountY / 2,
                new Length(Lib3DUtilities.GetCenter(terrain.RootTile.BoundingBox).Z, verticalCrs.UoM).ElevationValue);

            // The camera looks at the grid centre. Origin's Z is the root tile's centre height,
            // turned into an elevation value in the vertical CRS's unit.
            LookAt = Origin;

            meshGeometry = new MeshGeometry3D();

            GeometryModel3D gm = null;

            // The tan diffuse material is always the first child, and anything added after it
            // counts as an overlay for HasOverlay.
            MaterialGroup.Children.Add(new DiffuseMaterial(Brushes.Tan));
            gm = new GeometryModel3D(meshGeometry, MaterialGroup);
            // Back faces share the front material, so the surface stays visible from below.
            gm.BackMaterial = gm.Material;

            Content = gm;

            // The first triangulation uses the still-default camera position field and an identity
            // frustum.
            var mesh = Terrain.UpdateVisibilityAndTriangulate(cameraPosition, new Frustum(Matrix3D.Identity), Origin);

            meshGeometry.Positions = mesh.Positions;
            meshGeometry.TriangleIndices = mesh.TriangleIndices;

            var textureCoordinates = new PointCollection(meshGeometry.Positions.Count);

            foreach (var position in meshGeometry.Positions)
            {
                // Texture coordinates mirror Y, so a vertex at (120, 80) maps to (120, -80).
                textureCoordinates.Add(new Point(position.X, -position.Y));
            }
            meshGeometry.TextureCoordinates = textureCoordinates;
        }

        public Terrain Terrain { get; private set; }

        public Point3D Origin { get; private set; }

        public Rect3D Bounds
        {
            get
            {
                if (meshGeometry == null || meshGeometry.Bounds.IsEmpty)
                {
                    return Rect3D.Empty;
                }

                var bounds = meshGeometry.Bounds;
                // Only X and Y are shifted by Origin, and Z stays as the mesh holds it.
                bounds.Offset(Origin.X, Origin.Y, 0);
                return bounds;
            }
        }

        public MaterialGroup MaterialGroup { get; set; }

        bool HasOverlay => MaterialGroup.Children.Count > 1;

        protected override void ForceUpdateLevelOfDetail()
        {
            UpdateLevelOfDetail(default, null);
        }
        public override void UpdateLevelOfDetail(Point3D cameraPositionLocal, Frustum frustumLocal)
        {
            if (!IsVisible)
            {
                this.Dispatcher.Invoke(() =>
                {
                    meshGeometry.Positions = null;
                    meshGeometry.TriangleIndices = null;
                });
                
                return;
            }

            // If the camera and frustum match the last call, there is nothing to rebuild. A forced
            // call with a null frustum skips storing and re-triangulates with the stored pair.
            if (cameraPosition == cameraPositionLocal && frustum == frustumLocal)
            {
                return;
            }

            if (frustumLocal != null)
            {
                cameraPosition = cameraPositionLocal;
                frustum = frustumLocal;
            }

            if (frustum == null)
            {
                return;
            }

            // The camera and frustum are moved by the Origin vector before triangulating. For
            // example, camera (10, 0, 5) with Origin (500, 300, 20) becomes (510, 300, 25).
            var cameraPosertion = cameraPosition  + Lib3DUtilities.ToVector3D(Origin);
            var frustumL = new Frustum(frustum, Lib3DUtilities.ToVector3D(Origin));
           

            var updatedMeshInfo = Terrain.UpdateVisibilityAndTriangulate(cameraPosertion, frustumL, Origin);

            Dispatcher.Invoke(() =>
            {
                meshGeometry.Positions = updatedMeshInfo.Positions;
                meshGeometry.TriangleIndices = updatedMeshInfo.TriangleIndices;
                meshGeometry.TextureCoordinates = updatedMeshInfo.TextureCoordinates;
                // The event is raised inside the dispatcher call, so handlers run after the new
                // arrays are in place.
                NotifyMeshUpdated(); // Raise event after updating geometry
            });
        }

        public event EventHandler MeshUpdated;

        internal void NotifyMeshUpdated()
        {
            var handler = MeshUpdated;
            if (handler != null)
            {
                try
                {
                    handler(this, EventArgs.Empty);
                }
                catch
                {
                    // Swallow exceptions to prevent issues in event subscribers
                }
            }
        }
    }
}
