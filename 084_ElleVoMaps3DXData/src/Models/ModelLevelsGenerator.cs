/*
 * Builds a level-of-detail set for a 3D model. A file is read either as a WPF XAML Model3DGroup or
 * through the Helix Assimp importer, and its scene is flattened into meshes whose vertices are
 * already transformed. Phong materials are then swapped for diffuse ones, and coarser copies are
 * made by snapping vertices to a grid that doubles in size each round. Simplification drops
 * triangles whose corners snap together, and it works on cloned geometry, so the original meshes
 * stay intact as the finest level. The path overload keeps results in a lock-guarded cache of weak
 * references keyed by path, and load or build failures surface as IOException.
 */
#nullable enable
using ElleVo.Maps3DX.Data;
using HelixToolkit.Wpf.SharpDX;
using HelixToolkit.Wpf.SharpDX.Assimp;
using HelixToolkit.Wpf.SharpDX.Model;
using HelixToolkit.Wpf.SharpDX.Model.Scene;
using SharpDX;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Xml;
using Color = System.Windows.Media.Color;
using GeometryModel3D = System.Windows.Media.Media3D.GeometryModel3D;
using MeshGeometry3D = HelixToolkit.Wpf.SharpDX.MeshGeometry3D;
using Model3D = System.Windows.Media.Media3D.Model3D;
using Model3DGroup = System.Windows.Media.Media3D.Model3DGroup;
using Point3D = System.Windows.Media.Media3D.Point3D;
using Vector3 = SharpDX.Vector3;
using XamlReader = System.Windows.Markup.XamlReader;
namespace ElleVo.Maps3DX.Data.Models
{
    /// <summary>
    /// This class generates levels of detail for a model.
    /// </summary>
    public static class ModelLevelsGenerator
    {
        /// <summary>
        /// Maps a model path to a weak reference to its generated levels, so the garbage collector
        /// may reclaim them once no caller holds them. A dead reference simply misses and is
        /// overwritten on the next build. All access happens inside lock (ModelCache).
        /// </summary>
        private static readonly Dictionary<string, WeakReference<ModelLevels>?> ModelCache = new Dictionary<string, WeakReference<ModelLevels>?>();
        private const bool CacheData = true;

        /// <summary>
        /// Reads the model file, Loads the model, and generates the model levels.
        /// </summary>
        public static ModelLevels? GenerateLevels(string modelPath)
        {
            // The lock covers only this lookup and the store below, not the loading. Two
            // concurrent calls for the same path may each build levels, and the later store
            // replaces the earlier entry.
            lock (ModelCache)
            {
                // A hit needs both a dictionary entry and a live target; otherwise the model is
                // loaded and built again.
                if (ModelCache.TryGetValue(modelPath, out WeakReference<ModelLevels>? levelsRef) && levelsRef!.TryGetTarget(out ModelLevels? levels))
                {
                    return levels;
                }
            }

            List<MeshData>? meshModels;
            // Paths ending in .xaml, in any letter case, go through the WPF XAML reader; every
            // other extension goes to the Assimp-based Importer.
            if (modelPath.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase))
            {
                meshModels = ReadXamlModel(modelPath);
            }
            else
            {
                Importer importer = new Importer();
                HelixToolkitScene? scene = importer.Load(modelPath);
                // A null scene or a null root means nothing was imported.
                if (scene?.Root == null)
                {
                    throw new System.IO.IOException("No data");
                }
                // Flattening bakes each node's accumulated transform into its vertex positions.
                meshModels = FlattenScene(scene.Root);
            }

            // ReadXamlModel returns null for a non-group root or for a group without meshes, and
            // flattening may find no mesh nodes; both cases count as no data.
            if (meshModels == null || !meshModels.Any())
            {
                throw new System.IO.IOException("No data");
            }

            // Phong materials are replaced only on this path-based route; the public List overload
            // passes meshes through unchanged.
            meshModels = ReplacePhongMaterials(meshModels);
            ModelLevels levelsResult = GenerateLevelsInternal(meshModels, modelPath);

            if (levelsResult == null || levelsResult.Count == 0)
            {
                throw new System.IO.IOException("No data");
            }

            lock (ModelCache)
            {
                // Stored only after a successful build, so a failed load leaves any earlier entry
                // as it was.
                ModelCache[modelPath] = new WeakReference<ModelLevels>(levelsResult);
            }

            return levelsResult;
        }

        /// <summary>
        /// Async wrapper that generates the value on the thread pool.
        /// </summary>
        public static async Task<ModelLevels?> GenerateLevelsAsync(string modelPath)
        {
            // Task.Run moves the blocking file read and simplification off the caller's thread; an
            // IOException thrown inside is rethrown at the await.
            return await Task.Run(() => GenerateLevels(modelPath));
        }

        /// <summary>
        /// This method takes a list of meshes and generates progressively simplified levels from it, with the coarsest level at index 0
        /// and the original meshes at the last index.
        /// </summary>
        public static ModelLevels GenerateLevels(List<MeshData> meshModels)
        {
            // No path is kept, and nothing is cached or converted here. An empty list makes the
            // Min calls in GetBoundingBox throw InvalidOperationException.
            return GenerateLevelsInternal(meshModels, null);
        }

        /// <summary>
        /// Generates the levels. When modelPath is non-null, the level set retains that path.
        /// </summary>
        private static ModelLevels GenerateLevelsInternal(List<MeshData> meshModels, string? modelPath)
        {
            // The untouched input meshes become the finest tile with geometric error 0. It sits
            // first while the list is built and ends up last after the reverse below.
            List<ModelTile> levelsList = new List<ModelTile>
            {
                new ModelTile(level: 0, content: meshModels, geometricError: 0),
            };
            // SimplifyMesh rewrites geometry in place, so it is only ever given clones. The first
            // coarse level keeps textures.
            List<MeshData> currentMeshModels = CloneMeshModelsForLowerResolutionLevels(meshModels, true);
            BoundingBox bounds = GetBoundingBox(currentMeshModels);
            // The starting grid step is 1/256 of the model's extent on each axis; for example, a
            // 512-unit wide model starts with a step of 2 along X.
            float toleranceX = (bounds.Maximum.X - bounds.Minimum.X) / 256;
            float toleranceY = (bounds.Maximum.Y - bounds.Minimum.Y) / 256;
            float toleranceZ = (bounds.Maximum.Z - bounds.Minimum.Z) / 256;
            // Steps double every round and stop once any axis exceeds 1.1 times its extent. For an
            // extent of 256, the steps run 1, 2, 4 … 256, since 512 > 281.6, which gives at most 9
            // coarse levels plus the original. An axis with zero extent keeps step 0, and
            // SimplifyMesh then skips snapping entirely.
            while (currentMeshModels.Any() && toleranceX <= (bounds.Maximum.X - bounds.Minimum.X) * 1.1 && toleranceY <= (bounds.Maximum.Y - bounds.Minimum.Y) * 1.1 && toleranceZ <= (bounds.Maximum.Z - bounds.Minimum.Z) * 1.1)
            {
                // Meshes whose triangles all collapse come back null and are left out of this
                // level, so coarse levels may hold fewer meshes than the original.
                MeshData[] simplifiedMeshModels = currentMeshModels.Select((m, ix) => SimplifyMesh(m, toleranceX, toleranceY, toleranceZ)).Where(m => m != null).ToArray()!;
                // If every mesh collapsed at this step, no further level is added.
                if (!simplifiedMeshModels.Any())
                {
                    break;
                }

                // The level's geometric error is the largest of the three grid steps.
                levelsList.Add(new ModelTile(levelsList.Count, simplifiedMeshModels, new float[] { toleranceX, toleranceY, toleranceZ }.Max()));
                // Each round re-clones from the original meshes rather than the previous level, so
                // every level is a single snap of full-detail geometry. Clones keep textures while
                // fewer than four tiles exist, which covers the first three coarse levels. Later
                // levels get a flat diffuse colour and no texture coordinates.
                currentMeshModels = CloneMeshModelsForLowerResolutionLevels(meshModels, levelsList.Count < 4);
                bounds = GetBoundingBox(currentMeshModels);

                // All three steps double together, so their ratio to each other never changes.
                toleranceX *= 2;
                toleranceY *= 2;
                toleranceZ *= 2;
            }

            // Reversing puts the coarsest level at index 0 and the original at the end. The tiles
            // are then rebuilt so that each level number equals its new index.
            levelsList.Reverse();
            levelsList = levelsList.Select((ml, ix) => new ModelTile(ix, ml.Content, ml.GeometricError)).ToList();
            return new ModelLevels(levelsList, modelPath);
        }

        /// <summary>
        /// This method clones the mesh models to create separate geometry for the lower resolution levels (so the lower resolution ones can be modified without modifying the high resolution ones.)
        /// </summary>
        private static List<MeshData> CloneMeshModelsForLowerResolutionLevels(List<MeshData> meshModels, bool preserveTextures)
        {
            List<MeshData> clonedModels = new List<MeshData>();
            foreach (MeshData meshModel in meshModels)
            {
                MeshGeometry3D geometry = meshModel.Geometry;
                // Without textures, the material becomes a plain diffuse one in the colour
                // GetMaterialColor picks, so any texture map is dropped along with the
                // coordinates.
                MaterialCore material = preserveTextures ? meshModel.Material : new HelixToolkit.Wpf.SharpDX.Model.DiffuseMaterialCore() { DiffuseColor = GetMaterialColor(meshModel.Material).ToColor4() };

                // Positions, indices and normals are copied into new collections, so later
                // in-place edits do not reach the source geometry. The third MeshData argument is
                // the clone's index in the list.
                clonedModels.Add(new MeshData(new MeshGeometry3D
                {
                    Positions = new Vector3Collection(geometry.Positions),
                    TriangleIndices = new IntCollection(geometry.TriangleIndices),
                    Normals = new Vector3Collection(geometry.Normals),
                    TextureCoordinates = preserveTextures && geometry.TextureCoordinates != null ? new Vector2Collection(geometry.TextureCoordinates) : null,
                } , material, clonedModels.Count));
            }
            return clonedModels;
        }

        /// <summary>
        /// Gets the Color associated with a material (of an unknown type).
        /// </summary>
        public static Color GetMaterialColor(MaterialCore material)
        {
            // Materials are checked as diffuse, then PBR albedo, then Phong diffuse, in that
            // order; any other material type is shown as orange.
            if (material is DiffuseMaterialCore diffuse)
            {
                return diffuse.DiffuseColor.ToColor();
            }
            if (material is PBRMaterialCore pbr)
            {
                return Media3DExtension.ToColor(pbr.AlbedoColor);
            }
            if (material is PhongMaterialCore phong)
            {
                return Media3DExtension.ToColor(phong.DiffuseColor);
            }
            return Colors.Orange;
        }

        /// <summary>
        /// Converts a SharpDX Color to a WPF Color.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static Color ToColor(this SharpDX.Color4 color)
        {
            // Each 0–1 channel is scaled by 255 and truncated; for example, 0.5 becomes 127 and
            // 1.0 becomes 255.
            return Color.FromArgb((byte)(color.Alpha * 255), (byte)(color.Red * 255), (byte)(color.Green * 255), (byte)(color.Blue * 255));
        }

        /// <summary>
        /// Gets the bounding box of all meshes in the model.
        /// </summary>
        private static BoundingBox GetBoundingBox(List<MeshData> meshModels) => new BoundingBox(
                new Vector3(meshModels.Min(mm => mm.Geometry.Bound.Minimum.X), meshModels.Min(mm => mm.Geometry.Bound.Minimum.Y), meshModels.Min(mm => mm.Geometry.Bound.Minimum.Z)),
                new Vector3(meshModels.Max(mm => mm.Geometry.Bound.Maximum.X), meshModels.Max(mm => mm.Geometry.Bound.Maximum.Y), meshModels.Max(mm => mm.Geometry.Bound.Maximum.Z)));

        /// <summary>
        /// Removes degenerate traingles (i.e. those with two verts close to each other) from the mesh. After that, fixes the normal set.
        /// </summary>
        private static MeshData? SimplifyMesh(MeshData meshModel, double toleranceX, double toleranceY, double toleranceZ)
        {
            // The caller's geometry is modified in place: its positions, indices, texture
            // coordinates and normals are all replaced below.
            MeshGeometry3D mesh = meshModel.Geometry;
            // First, cluster coinciding vertices. Many mesh files don't share vertices but use hard-edged normals instead, and we'd like to share those, too.
            int[] positionToCluster = new int[mesh.Positions.Count];
            // clusterCoordinates holds each distinct snapped position once, and positionToCluster
            // maps every original vertex to its entry there.
            List<Vector3> clusterCoordinates = new List<Vector3>();
            Dictionary<Vector3, int> coordinateToClusterNumber = new Dictionary<Vector3, int>();
            for (int ix = 0; ix < mesh.Positions.Count; ix++)
            {
                Vector3 position = mesh.Positions[ix];
                // Snapping happens only when all three steps are positive. With any zero step,
                // only exactly equal positions share a cluster.
                if (toleranceX > 0 && toleranceY > 0 && toleranceZ > 0)
                {
                    // Each axis is rounded to the nearest multiple of its step. For example, with
                    // step 0.5, an X of 1.3 gives 1.3/0.5 = 2.6, which rounds to 3, so X becomes
                    // 1.5. Math.Round sends halfway values to the even neighbour.
                    position = new Vector3(
                        (float)(Math.Round(position.X / toleranceX) * toleranceX),
                        (float)(Math.Round(position.Y / toleranceY) * toleranceY),
                        (float)(Math.Round(position.Z / toleranceZ) * toleranceZ)
                    );
                }
                // Exact Vector3 equality works here because snapped values are the same multiple
                // of the same step.
                if (coordinateToClusterNumber.TryGetValue(position, out int existingClusterNumber))
                {
                    positionToCluster[ix] = existingClusterNumber;
                    continue;
                }
                int newClusterNumber = clusterCoordinates.Count;
                clusterCoordinates.Add(position);
                positionToCluster[ix] = newClusterNumber;
                coordinateToClusterNumber.Add(position, newClusterNumber);
            }

            // Next, eliminate degenerate triangles (triangles given by three indices where there are at most two unique indices.)
            List<int> indicesInUse = new List<int>();
            // Marks vertices referenced by at least one surviving triangle; only marked vertices
            // are kept.
            BitArray used = new BitArray(mesh.Positions.Count);
            for (int triangle = 0; triangle < mesh.TriangleIndices.Count; triangle += 3)
            {
                int index0 = mesh.TriangleIndices[triangle];
                int index1 = mesh.TriangleIndices[triangle + 1];
                int index2 = mesh.TriangleIndices[triangle + 2];
                // A triangle is dropped when any two of its corners land on the same snapped
                // position, since it has no area at this resolution. Comparing coordinates gives
                // the same answer as comparing cluster numbers, because each cluster has one
                // coordinate.
                if (clusterCoordinates[positionToCluster[index0]] == clusterCoordinates[positionToCluster[index1]] ||
                    clusterCoordinates[positionToCluster[index1]] == clusterCoordinates[positionToCluster[index2]] ||
                    clusterCoordinates[positionToCluster[index2]] == clusterCoordinates[positionToCluster[index0]])
                {
                    continue;
                }
                // Surviving triangles keep their old vertex indices for now; they are renumbered
                // once the set of kept vertices is known.
                indicesInUse.Add(index0);
                indicesInUse.Add(index1);
                indicesInUse.Add(index2);
                used[index0] = true;
                used[index1] = true;
                used[index2] = true;
            }

            // Assign new indices to the locations.
            int[] oldPositionToNewPosition = new int[mesh.Positions.Count];
            // Kept vertices get consecutive new numbers in their old order, and the rest map to
            // -1. For example, if only vertices 0, 2 and 5 are used, they become 0, 1 and 2.
            int numUsed = 0;
            for (int ix = 0; ix < mesh.Positions.Count; ix++)
            {
                if (!used[ix])
                {
                    oldPositionToNewPosition[ix] = -1;
                    continue;
                }
                oldPositionToNewPosition[ix] = numUsed;
                numUsed++;
            }
            // This inverse map lets per-vertex data such as texture coordinates be fetched by old
            // index.
            int[] newPositionToOldPosition = new int[numUsed];
            for (int ix = 0; ix < mesh.Positions.Count; ix++)
            {
                if (used[ix])
                {
                    newPositionToOldPosition[oldPositionToNewPosition[ix]] = ix;
                }
            }
            // A null result tells GenerateLevelsInternal to leave this mesh out of the level.
            if (indicesInUse.Count == 0)
            {
                return null;
            }
            // Each kept vertex takes its snapped coordinate. Vertices in one cluster now share a
            // position but stay separate entries, each with its own texture coordinate.
            mesh.Positions = new Vector3Collection(Enumerable.Range(0, mesh.Positions.Count).Select(ix => clusterCoordinates[positionToCluster[ix]]).Where((p, ix) => oldPositionToNewPosition[ix] >= 0));
            // Every index in indicesInUse belongs to a used vertex, so none of them maps to -1.
            mesh.TriangleIndices = new IntCollection(indicesInUse.Select(ti => oldPositionToNewPosition[ti]));
            if (mesh.TextureCoordinates != null)
            {
                // Positions has already been compacted at this point, so the range runs over the
                // new vertex count. Each new vertex reads its texture coordinate through the
                // inverse map.
                mesh.TextureCoordinates = new Vector2Collection(Enumerable.Range(0, mesh.Positions.Count).Select(ix => mesh.TextureCoordinates[newPositionToOldPosition[ix]]));
            }
            // Normals are rebuilt from the snapped triangles because the old normal list no longer
            // matches the new vertex count.
            mesh.UpdateMeshNormals();
            // Material and depth bias carry over unchanged.
            return new MeshData(mesh, meshModel.Material, meshModel.DepthBias);
        }

        /// <summary>
        /// Flattens the scene.
        /// </summary>
        /// <param name="sceneNode">The scene node.</param>
        /// <returns>A list of meshes containing the transforms and geometry.</returns>
        private static List<MeshData> FlattenScene(SceneNode sceneNode)
        {
            List<MeshData> result = new List<MeshData>();
            // The root's own transform is reset to identity on the scene node itself, so flattened
            // meshes end up in the root's coordinate system.
            sceneNode.ModelMatrix = SharpDX.Matrix.Identity;
            FlattenScene(sceneNode, result, Matrix3D.Identity);
            return result;
        }

        /// <summary>
        /// Flattens the scene.
        /// </summary>
        /// <param name="sceneNode">The scene node.</param>
        /// <param name="meshGeometryModels">The list of meshes to populate.</param>
        /// <param name="parentMatrix">The transformation from the submesh coordinates to global coordinates.</param>
        private static void FlattenScene(SceneNode sceneNode, IList<MeshData> meshGeometryModels, Matrix3D parentMatrix)
        {
            // The node's matrix is multiplied before the accumulated parent matrix, so its own
            // transform applies first and then those of its ancestors.
            Matrix3D transformation = sceneNode.ModelMatrix.ToMatrix3D() * parentMatrix;
            // Groups only pass the accumulated transform down; nodes that are neither groups nor
            // meshes add nothing.
            if (sceneNode is GroupNode gn)
            {
                foreach (SceneNode node in gn.Items)
                {
                    FlattenScene(node, meshGeometryModels, transformation);
                }
                return;
            }

            if (sceneNode is MeshNode meshNode)
            {
                // Mesh nodes whose geometry is not a MeshGeometry3D are skipped.
                if (meshNode.Geometry is not MeshGeometry3D mesh)
                {
                    return;
                }
                // Modify the vertices to the global coordinate system.
                MatrixTransform3D transform = new MatrixTransform3D(transformation);
                // Positions are replaced on the imported geometry itself, so the scene's meshes
                // end up holding transformed coordinates.
                mesh.Positions = new Vector3Collection(mesh.Positions.Select(v => transform.Transform(v.ToPoint3D()).ToVector3()));
                if (mesh.Normals == null)
                {
                    // Missing normals are computed from the already transformed positions.
                    mesh.UpdateMeshNormals();
                }
                else
                {
                    // WPF transforms a Vector3D without the translation part, so normals receive
                    // only the rotation and scale of the matrix.
                    mesh.Normals = new Vector3Collection(mesh.Normals.Select(v => transform.Transform(v.ToVector3D()).ToVector3()));
                }

                // Material and depth bias come straight from the scene node.
                meshGeometryModels.Add(new MeshData(mesh, meshNode.Material, meshNode.DepthBias));
            }
        }

        /// <summary>
        /// Reads a Model3DGroup defined in a .xaml file.
        /// </summary>
        private static List<MeshData>? ReadXamlModel(string modelPath)
        {
            // The using block disposes the reader on every path, including the wrapped parse
            // error.
            using (XmlReader xmlReader = XmlReader.Create(modelPath))
            {
                try
                {
                    // Only a Model3DGroup root is accepted; any other root yields null, which the
                    // caller reports as no data.
                    if (XamlReader.Load(xmlReader) is not Model3DGroup group)
                    {
                        return null;
                    }

                    List<MeshData> models = new List<MeshData>();
                    // Walks the model tree breadth-first. Each queue entry carries the transform
                    // accumulated from its ancestors, not including its own.
                    Queue<(Model3D Child, Matrix3D Transform)> toExplore = new Queue<(Model3D Child, Matrix3D Transform)>();
                    toExplore.Enqueue((group, Matrix3D.Identity));
                    while (toExplore.Any())
                    {
                        (Model3D child, Matrix3D transformation) = toExplore.Dequeue();
                        // The child's own transform is applied first, then its ancestors'; the
                        // result is handed on to its children.
                        Matrix3D updatedTransform = child.Transform.ToMatrix().ToMatrix3D() * transformation;
                        if (child is Model3DGroup childGroup)
                        {
                            foreach (Model3D grandchild in childGroup.Children)
                            {
                                toExplore.Enqueue((grandchild, updatedTransform));
                            }
                        }
                        else
                        if (child is GeometryModel3D gm)
                        {
                            // Only WPF MeshGeometry3D content is converted; other Model3D types
                            // are passed over.
                            if (gm.Geometry is System.Windows.Media.Media3D.MeshGeometry3D mg)
                            {
                                // Modify the vertices to the shared coordinate system.
                                MatrixTransform3D transform = new MatrixTransform3D(updatedTransform);
                                // The Helix mesh takes the transformed positions and the same
                                // triangle indices; texture coordinates are not carried over.
                                MeshGeometry3D meshGeometry = new MeshGeometry3D
                                {
                                    Positions = new Vector3Collection(mg.Positions.Select(p => transform.Transform(p).ToVector3())),
                                    TriangleIndices = new IntCollection(mg.TriangleIndices)
                                };
                                if (mg.Normals == null)
                                {
                                    meshGeometry.UpdateMeshNormals();
                                }
                                else
                                {
                                    meshGeometry.Normals = new Vector3Collection(mg.Normals.Select(n => transform.Transform(n).ToVector3()));
                                }
                                // The WPF material is reduced to a single diffuse colour. The
                                // third MeshData argument is the mesh's index in the list.
                                models.Add(new MeshData(meshGeometry, new DiffuseMaterialCore() { DiffuseColor = gm.Material.MaterialToColor().ToColor4() }, models.Count));

                            }
                        }
                    }
                    if (!models.Any())
                    {
                        return null;
                    }
                    return models;
                }
                catch (XamlParseException xpe)
                {
                    // Parse failures are rethrown as IOException, so callers see one exception
                    // type for unreadable files.
                    throw new System.IO.IOException("Error reading model", xpe);
                }
            }
        }

        /// <summary>
        /// PhongMaterialCore models don't seem to be handled correctly, so convert them to DiffuseMaterialCore.
        /// </summary>
        /// <param name="meshModels">The initial list of meshes.</param>
        /// <returns>The updated materials.</returns>
        public static List<MeshData> ReplacePhongMaterials(List<MeshData> meshModels)
        {
            // Geometry is shared, not copied; each item gets a new MeshData with the same depth
            // bias.
            return meshModels.Select(mm =>
            {
                MaterialCore originalMaterial = mm.Material;
                if (mm.Material is PhongMaterialCore phongMaterial)
                {
                    Color4 color = phongMaterial.DiffuseColor;
                    // Alpha is forced to 1, so a translucent Phong colour becomes opaque.
                    color.Alpha = 1.0f;
                    // The diffuse colour, map, sampler, UV transform, shading flags and name are
                    // copied over. Specular and other Phong-only settings are left behind, and
                    // lighting stays enabled.
                    originalMaterial = new DiffuseMaterialCore
                    {
                        DiffuseColor = color,
                        DiffuseMap = phongMaterial.DiffuseMap,
                        DiffuseMapFilePath = phongMaterial.DiffuseMapFilePath,
                        DiffuseMapSampler = phongMaterial.DiffuseMapSampler,
                        EnableFlatShading = phongMaterial.EnableFlatShading,
                        Name = phongMaterial.Name,
                        RenderDiffuseMap = phongMaterial.RenderDiffuseMap,
                        UVTransform = phongMaterial.UVTransform,
                        DisablePropertyChangedEvent = phongMaterial.DisablePropertyChangedEvent,
                        EnableUnLit = false,
                        VertexColorBlendingFactor = phongMaterial.VertexColorBlendingFactor
                    };
                }
                return new MeshData(mm.Geometry, originalMaterial, mm.DepthBias);
            }).ToList();
        }
    }
}
