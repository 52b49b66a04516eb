/*
 * Shows one model as a level-of-detail control. Its WPF geometry objects are created once, and
 * later only their vertex data is swapped between precomputed detail levels. The constructor
 * builds one MeshGeometry3D per mesh and pairs each with the original model's material by index,
 * so every level must list its meshes in the same order and count. UpdateLevelOfDetail picks a
 * level from camera distance and frustum visibility, then copies that level's arrays into the
 * shared geometries on the dispatcher.
 */
using ElleVo.Common.Units;
using ElleVo.Maps3D.Lib3D.Controls;
using ElleVo.Maps3D.Lib3D.Core;
using ElleVo.Maps3D.Lib3D.Models;
using ElleVo.Maps3D.Models;
using System;
using System.Linq;
using System.Windows.Media.Media3D;

namespace ElleVo.Maps3D.Lib3D.Controls
{
    public class ModelControl : LodControlBase
    {
        private readonly MeshGeometry3D[] meshGeometries;

        private Point3D cameraPosition;
        private Frustum frustum;
        private int level = -1;

        public ModelControl(string name, ModelLevels modelLevels, Map3D map3D) : base(name, map3D)
        {
            ModelLevels = modelLevels;
            Model = ModelLevels.OriginalModel;
            // The initial vertex data comes from the worst frustum-culling level, which is also
            // the lowest level allowed when the model lies outside the frustum.
            meshGeometries = ModelLevels.WorstFrustumCullingModel.Meshes.Select(m => new MeshGeometry3D
            {
                Positions = m.Positions,
                TriangleIndices = m.TriangleIndices,
                Normals = m.Normals,
                TextureCoordinates = m.TextureCoordinates
            }).ToArray();

            var model3DGroup = new Model3DGroup();

            for (var i = 0; i < meshGeometries.Length; i++)
            {
                // The same material is set on both faces, so triangles stay visible when seen from
                // behind.
                model3DGroup.Children.Add(new GeometryModel3D(meshGeometries[i], Model.Meshes[i].Material)
                {
                    BackMaterial = Model.Meshes[i].Material
                });
            }

            Content = model3DGroup;
        }

        public Model Model { get; private set; }

        public Length BoundingSphereRadius => new Length(ModelLevels.BoundingSphereRadius, UoM);

        public Rect3D Bounds => Model.Bounds;

        public ModelLevels ModelLevels { get; private set; }

        public bool IsInsideFrustum
        {
            get
            {
                if (Map3D.Frustum != null)
                {
                    if (LookAt != null)
                    {
                        // LookAt is mapped through the map's project-centre transform before the
                        // sphere test. With no frustum or no LookAt, the model counts as outside.
                        var cp = Map3D.ProjectCenter.Transform(LookAt.Value);
                        return Map3D.Frustum.Intersects(new Sphere(cp, ModelLevels.BoundingSphereRadius));
                    }
                }

                return false;
            }
        }

        protected override void ForceUpdateLevelOfDetail()
        {
            UpdateLevelOfDetail(default, null);
        }

        public override void UpdateLevelOfDetail(Point3D cameraPositionLocal, Frustum frustumLocal)
        {
            if (Model == null)
            {
                return;
            }

            // A null frustum marks a forced call. The stored camera and frustum are kept and
            // reused, and the level is reapplied even if it is unchanged.
            var forced = frustumLocal == null;

            if (!IsVisible)
            {
                Dispatcher.Invoke(() =>
                {
                    foreach (var meshGeometry in meshGeometries)
                    {
                        meshGeometry.Positions = null;
                        meshGeometry.TriangleIndices = null;
                        meshGeometry.TextureCoordinates = null;
                    }
                });
                return;
            }

            // Repeating the last camera and frustum does nothing. Before any frustum has been
            // stored, a forced call also returns here.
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

            // The level grows logarithmically, base 1.6, with the distance from the camera to the
            // bounding sphere's surface in thousands of units. For example, 1560 beyond the
            // surface gives log1.6(2.56) = 2, and a camera inside the sphere gives 0.
            var newLevel = (int)Math.Log(Math.Max(cameraPosition.DistanceTo(ModelLevels.Center) -
                                                  ModelLevels.BoundingSphereRadius, 0) / 1000d + 1, 1.6);

            if (!frustum.Intersects(new Sphere(ModelLevels.Center, ModelLevels.BoundingSphereRadius)))
            {
                // Outside the frustum, the higher of the distance level and the worst culling
                // level is used.
                newLevel = Math.Max(ModelLevels.WorstFrustumCullingLevel, newLevel);
            }

            if (newLevel >= ModelLevels.Count)
            {
                newLevel = ModelLevels.Count - 1;
            }

            if (level == newLevel && !forced)
            {
                return;
            }

            level = newLevel;

            // After clamping, a negative level only arises when ModelLevels is empty.
            if (level < 0)
            {
                return;
            }

            try
            {
                var newMeshes = ModelLevels[level].Meshes;

                // The arrays are swapped on the dispatcher, with mesh i of the chosen level
                // feeding geometry i.
                Dispatcher.Invoke(() =>
                {

                    for (var i = 0; i < meshGeometries.Length; i++)
                    {
                        var meshGeometry = meshGeometries[i];
                        meshGeometry.Positions = newMeshes[i].Positions;
                        meshGeometry.TriangleIndices = newMeshes[i].TriangleIndices;
                        meshGeometry.Normals = newMeshes[i].Normals;
                        meshGeometry.TextureCoordinates = newMeshes[i].TextureCoordinates;
                    }
                });
            }
            catch (Exception)
            {
                //ignored
            }
        }
    }
}
