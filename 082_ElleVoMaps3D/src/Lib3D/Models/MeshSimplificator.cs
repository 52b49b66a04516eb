/*
 * Reduces a mesh by vertex clustering. Each position is snapped to a grid with step tolerance,
 * positions that snap to the same point share a cluster, and triangles whose three corners do not
 * land in three distinct clusters are dropped. Vertices used by no surviving triangle are removed
 * and the remaining indices are renumbered. Surviving vertices keep separate slots but take their
 * cluster's snapped coordinates, texture coordinates are filtered by the same mask, and normals
 * are not carried over.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using ElleVo.Maps3D.Lib3D.Core;

namespace ElleVo.Maps3D.Lib3D.Models
{
    public static class MeshSimplificator
    {
        public static Mesh SimplifyMesh(Mesh mesh, double tolerance, double overlapFixOffset)
        {
            int[] positionToCluster = new int[mesh.Positions.Count];

            var clusterCoordinates = new List<Point3D>();
            // This maps each snapped position to its cluster index; exact Point3D equality decides
            // which cluster a position joins.
            var posToCluster = new Dictionary<Point3D, int>();

            // Cluster cooridinates. Find which vertices can be clustered given the tolerance:
            for (int i = 0; i < mesh.Positions.Count; i++)
            {
                Point3D p = mesh.Positions[i];
                // For example, with tolerance 0.5 and offset 0, X 1.3 gives Round(2.6)=3, which
                // becomes 1.5. Math.Round rounds halves to even, so X 1.25 gives Round(2.5)=2,
                // which becomes 1.0. When tolerance is 0 or less, positions stay as they are and
                // only exact duplicates share a cluster.
                if (tolerance > 0)
                {
                    p = new Point3D(
                        System.Math.Round(p.X / tolerance) * tolerance + overlapFixOffset,
                        System.Math.Round(p.Y / tolerance) * tolerance + overlapFixOffset,
                        System.Math.Round(p.Z / tolerance) * tolerance + overlapFixOffset);
                }
                int cluster;
                if (posToCluster.TryGetValue(p, out cluster))
                {
                    // This is the same as an already existing cluster
                    positionToCluster[i] = cluster;
                }
                else
                {
                    int newClusterIndex = clusterCoordinates.Count;
                    clusterCoordinates.Add(p);
                    positionToCluster[i] = newClusterIndex;
                    posToCluster.Add(p, newClusterIndex);
                }
            }

            // Extract triangles that still exist after clustering and
            // Find which vertices are still in use after removing degraded triangles:
            var triangleIndices = new List<int>();
            var usedVertices = new BitArray(mesh.Positions.Count);

            for (int i = 0; i < mesh.TriangleIndices.Count; i += 3)
            {
                int ti0 = mesh.TriangleIndices[i];
                int ti1 = mesh.TriangleIndices[i + 1];
                int ti2 = mesh.TriangleIndices[i + 2];

                // A triangle is kept only when its three snapped corners are pairwise different;
                // if two corners merged, it has collapsed into a line or a point.
                if ((clusterCoordinates[positionToCluster[ti0]] != clusterCoordinates[positionToCluster[ti1]]) &&
                    (clusterCoordinates[positionToCluster[ti1]] != clusterCoordinates[positionToCluster[ti2]]) &&
                    (clusterCoordinates[positionToCluster[ti2]] != clusterCoordinates[positionToCluster[ti0]]))
                {
                    // The original vertex indices are stored here and are renumbered when the
                    // result mesh is built.
                    triangleIndices.Add(ti0);
                    triangleIndices.Add(ti1);
                    triangleIndices.Add(ti2);
                    usedVertices[ti0] = true;
                    usedVertices[ti1] = true;
                    usedVertices[ti2] = true;
                }
            }

            // Generate new vertex positions and texture coordinates:
            int[] oldPositionToNewPosition = new int[mesh.Positions.Count];
            int nextPosition = 0;
            // Builds the compaction map: used flags [true, false, true] give [0, -1, 1].
            for (int i = 0; i < mesh.Positions.Count; i++)
            {
                if (!usedVertices[i])
                {
                    oldPositionToNewPosition[i] = -1;
                    continue;
                }
                oldPositionToNewPosition[i] = nextPosition;
                nextPosition++;
            }

            var textureCoordinates = new PointCollection();
            if (mesh.TextureCoordinates != null)
            {
                // Texture coordinates use the same used-vertex mask, so they stay aligned with the
                // kept positions.
                for (int i = 0; i < mesh.TextureCoordinates.Count; i++)
                {
                    if (!usedVertices[i])
                        continue;
                    textureCoordinates.Add(mesh.TextureCoordinates[i]);
                }
            }
            textureCoordinates.Freeze();

            // Create resulting mesh:
            var resultMesh = new Mesh(
                new Point3DCollection(Enumerable.Range(0, mesh.Positions.Count).Select(ix => clusterCoordinates[positionToCluster[ix]]).Where(
                    (p, ix) => oldPositionToNewPosition[ix] >= 0)),
                new Int32Collection(triangleIndices.Select(ti => oldPositionToNewPosition[ti])),
                null,
                mesh.Material)
            {
                // The result holds the snapped coordinates of the used vertices in their original
                // order, with the indices remapped and normals passed as null. In the Where call,
                // the index equals the original vertex index because Select yields one item per
                // vertex.
                TextureCoordinates = textureCoordinates
            };

            return resultMesh;
        }
    }
}
