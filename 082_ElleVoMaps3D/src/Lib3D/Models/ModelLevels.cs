/*
 * Holds a model's levels of detail, with index 0 the given model and each later entry coarser. The
 * levels are built either by repeated mesh simplification or by a caller's function, stopping at
 * the first level without triangles. The last entry is exposed as the worst frustum-culling level,
 * while the center and bounding-sphere radius come from level 0.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using ElleVo.Maps3D.Lib3D.Core;
using HelixToolkit.Wpf;

namespace ElleVo.Maps3D.Lib3D.Models
{
    public class ModelLevels : ReadOnlyCollection<Model>
    {
        public ModelLevels(Model model)
            : this(CreateLodLevels(model))
        {
        }

        public ModelLevels(Func<int, Model> getModelForLevelFunc)
            : this(CreateLodLevels(getModelForLevelFunc))
        {
        }

        /// <summary>
        /// modelLevels must contain at least one model.
        /// </summary>
        private ModelLevels(List<Model> modelLevels)
            : base(modelLevels)
        {
            OriginalModel = modelLevels[0];
            WorstFrustumCullingLevel = Count - 1;
            WorstFrustumCullingModel = this[WorstFrustumCullingLevel];
            Center = OriginalModel.Center;
            BoundingSphereRadius = OriginalModel.BoundingSphereRadius;
        }

        public Model OriginalModel { get; private set; }
        public Model WorstFrustumCullingModel { get; private set; }
        public int WorstFrustumCullingLevel { get; private set; }
        public Point3D Center { get; private set; }
        public double BoundingSphereRadius { get; private set; }

        private static List<Model> CreateLodLevels(Model model)
        {
            // A null model yields a single empty white mesh, so Count is 1 and the original and
            // last models are the same.
            if (model == null)
            {
                var mesh = new
                    Mesh(new Point3DCollection(), new Int32Collection(), null, Materials.White, null);
                model = new Model(new ReadOnlyCollection<Mesh>(new List<Mesh> {mesh}));
                return new List<Model> {model};
            }

            var models = new List<Model> {model};
            // Models with 30 or more meshes get only level 0.
            if (model.Meshes.Count < 30)
            {
                var tolerance = 1d;
                while (models.Last().Meshes.Sum(m => m.TriangleIndices.Count) > 0)
                {
                    // Each level simplifies the original meshes, not the previous level. Tolerance
                    // doubles as 1, 2, 4, and the third argument spreads it across meshes: 4
                    // meshes at tolerance 2 get 0, 0.5, 1 and 1.5. The first level without
                    // triangle indices is kept as the last one.
                    var simplifiedMeshes = model.Meshes.Select((m, index) => MeshSimplificator.SimplifyMesh(
                        m, tolerance, index * (tolerance / model.Meshes.Count))).ToArray();
                    models.Add(new Model(new ReadOnlyCollection<Mesh>(simplifiedMeshes)));
                    tolerance *= 2;
                }
            }
            return models;
        }

        private static List<Model> CreateLodLevels(Func<int, Model> getModelForLevelFunc)
        {
            // Levels are requested as 0, 1, 2 and so on; the first returned model without triangle
            // indices is kept as the last level.
            var models = new List<Model> {getModelForLevelFunc(0)};
            while (models.Last().Meshes.Sum(m => m.TriangleIndices.Count) > 0)
            {
                models.Add(getModelForLevelFunc(models.Count));
            }
            return models;
        }
    }
}
