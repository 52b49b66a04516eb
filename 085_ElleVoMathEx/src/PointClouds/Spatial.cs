/*
 * Offers kd-tree based point cloud analysis: building search trees, splitting index lists into
 * Euclidean clusters or even chunks, and estimating per-point normals and curvatures from a
 * weighted scatter matrix of neighbor offsets. It also finds corner candidates along an ordered 2D
 * point sequence. Trees store cloud indices as values, so every neighbor query returns indices
 * into the same pointCloud list. The normal estimators return lists aligned by position with their
 * indices argument, filling gaps with null and a sentinel value. Those lists feed
 * EstimatePrincipleCurvature and CornerIndices.
 */
using ElleVo.Common.Extensions;
using ElleVo.Common.KdTree;
using MathNet.Numerics;
using MathNet.Numerics.LinearAlgebra;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ElleVo.MathEx.PointClouds
{   
    /// <summary>
    /// Bundles a point list with the subset of indices it uses and a kd-tree over that subset; the
    /// tree's dimension is taken from the first point, and First() throws on an empty list.
    /// </summary>
    public class SpatialPointCound
    {
        private KdTree<int> kdTree;

        public SpatialPointCound(IList<Vector<double>> points, IList<int> indices)
        {
            PointCloud = points;
            Indices = indices;
            Dimension = points.First().Count;
            kdTree = new KdTree<int>(Dimension);
            foreach (var i in indices)
                kdTree.AddPoint(points[i].ToArray(), i);
        }

        public IList<Vector<double>> PointCloud { get; }
        public IList<int> Indices { get; }
        public IList<Vector<double>> Normals { get; }
        public IList<double> Curvatures { get; }
        public int Dimension { get; }
    }
    public static class Spatial
    {
        /// <summary>
        /// Inserts only the listed indices, keyed by their coordinates, with the index itself as
        /// the stored value. The dimension comes from the first point, so all points must share it.
        /// </summary>
        public static KdTree<int> CreateSearchTree(IList<Vector<double>> pointCloud, IList<int> indices)
        {
            KdTree<int> tree = new KdTree<int>(pointCloud.First().Count);
            foreach (var i in indices)
                tree.AddPoint(pointCloud[i].ToArray(), i);
            return tree;
        }

        /// <summary>
        /// Grows clusters by breadth-first search. Each unprocessed index seeds a queue, and every
        /// queued point adds its unprocessed tree neighbors, with tolerance passed as the radius
        /// argument. Chains of close points therefore merge even when their ends are far apart. As
        /// an iterator, it does its work and checks the token only while the caller enumerates.
        /// </summary>
        public static IEnumerable<IList<int>> ExtractEuclidianClusters(IList<Vector<double>> pointCloud, IList<int> indices, KdTree<int> tree, CancellationToken token, double tolerance = 0.05, int minClusterSize = 10, int maxClusterSize = int.MaxValue)
        {
            List<int> queue = new List<int>();
            // Indexed by cloud index and never reset, so each point lands in at most one cluster,
            // and points in clusters dropped by the size filter are not reused by later seeds.
            var processed = new bool[pointCloud.Count];
            for (int j = 0; j < indices.Count; j++)
            {
                if (token.IsCancellationRequested)
                    throw new TaskCanceledException("Task cancelled: find euclidian clusters");

                if (processed[indices[j]])
                    continue;

                queue.Clear();
                queue.Add(indices[j]);
                // The seed is marked at once so that its own neighbor query does not add it a
                // second time.
                processed[indices[j]] = true;

                // The bound rereads queue.Count on each pass, so neighbors appended during the
                // scan are expanded too.
                for (var k = 0; k < queue.Count; k++)
                {
                    if (token.IsCancellationRequested)
                        throw new TaskCanceledException("Task cancelled: find euclidian clusters");

                    var neighbors = tree.NearestNeighbors(pointCloud[queue[k]].ToArray(), int.MaxValue, tolerance);
                    while (neighbors.MoveNext())
                    {
                        if (token.IsCancellationRequested)
                            throw new TaskCanceledException("Task cancelled: find euclidian clusters");

                        if (processed[neighbors.Current])
                            continue;
                        queue.Add(neighbors.Current);
                        processed[neighbors.Current] = true;
                    }
                }

                //Filter by size
                if (queue.Count >= minClusterSize && queue.Count <= maxClusterSize)
                {
                    // Copied because queue is cleared and reused for the next seed.
                    yield return queue.ToList();
                }
            }
        }

        /// <summary>
        /// Cuts the list into numberOfClusters consecutive chunks of Count / numberOfClusters
        /// items, and the integer division drops the remainder. Example: 10 indices in 3 clusters
        /// give chunks of 3 starting at positions 0, 3 and 6, and the item at position 9 is left
        /// out. Zero clusters raise DivideByZeroException on the first enumeration.
        /// </summary>
        public static IEnumerable<IList<int>> ExtractEvenClusters(IList<int> indices, int numberOfClusters)
        {
            var clusterSize = indices.Count / numberOfClusters;
            for (int i = 0; i < numberOfClusters; i++)
            {
                yield return indices.Skip(i * clusterSize).Take(clusterSize).ToList();
            }
        }
        
        /// <summary>
        /// For each listed index, gathers up to maxNeighbors tree neighbors within searchRadius.
        /// With more than two, it takes the normal from EstimateRegionNormal; otherwise it stores
        /// null so the output stays aligned with indices.
        /// </summary>
        public static IList<Vector<double>> EstimateNormals(IList<Vector<double>> pointCloud, IList<int> indices, KdTree<int> tree, double searchRadius = 0.05, int maxNeighbors = 25)
        {
            List<Vector<double>> normals = new List<Vector<double>>(indices.Count);
            Vector<double> prev = null;
            for (int j = 0; j < indices.Count; j++)
            {
                var nns = tree.NearestNeighbors(pointCloud[indices[j]].ToArray(), maxNeighbors, searchRadius);
                List<int> nnsList = new List<int>();
                while (nns.MoveNext())
                {
                    nnsList.Add(nns.Current);
                }
                if (nnsList.Count > 2)
                {
                    var normal = EstimateRegionNormal(pointCloud, indices[j], nnsList);
                    // Vector times vector is a dot product here, so a normal pointing away from
                    // the previous stored one is flipped and consecutive normals in index order
                    // share a hemisphere. The result depends on the order of indices, and null
                    // entries do not reset prev.
                    if (prev!=null&&prev*normal<0)
                    {
                        normal *= -1;
                    }
                    normals.Add(normal);
                    prev = normal;
                }
                else
                {
                    normals.Add(null);
                }
            }
            return normals;
        }

        /// <summary>
        /// Uses the whole index list as the region for every point. Per position, it returns the
        /// normal plus the smallest and largest eigenvalues kept by the k1/k2 overload; with two or
        /// fewer indices, every slot gets null and NaN.
        /// </summary>
        public static void EstimateCurvatures(IList<Vector<double>> pointCloud, IList<int> indices, KdTree<int> tree, out IList<Vector<double>> normals, out IList<double> k1Curvatures, out IList<double> k2Curvatures)
        {            
            normals = new List<Vector<double>>(indices.Count);
            k1Curvatures = new List<double>(indices.Count);
            k2Curvatures = new List<double>(indices.Count);
            Vector<double> prev = null;
            for (int j = 0; j < indices.Count; j++)
            {
                if (indices.Count > 2)
                {
                    EstimateRegionNormal(pointCloud, indices[j], indices, out var normal, out var k1, out var k2);

                    if (prev != null && prev * normal < 0)
                    {
                        normal *= -1;
                    }
                    normals.Add(normal);
                    k1Curvatures.Add(k1);
                    k2Curvatures.Add(k2);
                    prev = normal;
                }
                else
                {
                    normals.Add(null);
                    k1Curvatures.Add(double.NaN);
                    k2Curvatures.Add(double.NaN);
                }
            }
        }

        /// <summary>
        /// Works like the first EstimateNormals but also returns, per position, the
        /// smallest-eigenvalue share from the curvature overload. Points with two or fewer
        /// neighbors get null and double.MaxValue, which exceeds any finite threshold given to
        /// CornerIndices.
        /// </summary>
        public static void EstimateNormals(IList<Vector<double>> pointCloud, IList<int> indices, KdTree<int> tree, out IList<Vector<double>> normals, out IList<double> curvatures, double searchRadius = 0.05, int maxNeighbors = 25)
        {
            normals = new List<Vector<double>>(indices.Count);
            curvatures = new List<double>(indices.Count);
            Vector<double> prev = null;
            for (int j = 0; j < indices.Count; j++)
            {
                var nns = tree.NearestNeighbors(pointCloud[indices[j]].ToArray(), maxNeighbors, searchRadius);
                List<int> nnsList = new List<int>();
                while (nns.MoveNext())
                {
                    nnsList.Add(nns.Current);
                }
                if (nnsList.Count > 2)
                {
                    EstimateRegionNormal(pointCloud, indices[j], nnsList, out var normal, out var curv);
                    
                    if (prev != null && prev * normal < 0)
                    {
                        normal *= -1;
                    }
                    normals.Add(normal);
                    curvatures.Add(curv);
                    prev = normal;
                }
                else
                {
                    normals.Add(null);
                    curvatures.Add(double.MaxValue);
                }
            }
        }

        /// <summary>
        /// Builds a weighted scatter matrix of offsets from the query point, not from the centroid,
        /// and returns the direction of least spread. Each offset r gets weight e - |r|²/count²:
        /// with count 5 and |r| = 0.1 the weight is about 2.7179, and it turns negative only when
        /// |r| exceeds count·√e. For neighbors all in the plane z = 0, the matrix has a zero third
        /// row and column, so the result is ±(0,0,1).
        /// </summary>
        public static Vector<double> EstimateRegionNormal(IList<Vector<double>> pointCloud, int pointIndex, IList<int> regionIndices)
        {
            var space = pointCloud[pointIndex].Count;
            var count = regionIndices.Count;
            //Covariance Matrix
            var A = Matrix.Dense(space, space);
            for (int j = 0; j < regionIndices.Count; j++)
            {
                var relVec = pointCloud[regionIndices[j]] - pointCloud[pointIndex];
                var relNorm = relVec.L2Norm();
                var weight = (Math.E - (relNorm * relNorm / (count * count)));
                A += weight * relVec.ToColumnMatrix() * relVec.ToRowMatrix();
            }

            var svd = A.Svd();
            // MathNet's SVD orders singular values from largest to smallest, so the last column of
            // U pairs with the smallest one.
            return svd.U.Column(space - 1);
        }

        /// <summary>
        /// Uses the same scatter matrix but decomposes it with Evd. The normal is the eigenvector
        /// of the smallest eigenvalue that is not exactly zero, and curvature is that eigenvalue
        /// over the sum of all eigenvalues. Example: eigenvalues 0.1, 1 and 2 give curvature
        /// 0.1/3.1 ≈ 0.032.
        /// </summary>
        public static void EstimateRegionNormal(IList<Vector<double>> pointCloud, int pointIndex, IList<int> regionIndices, out Vector<double> normal, out double curvature)
        {
            var space = pointCloud[pointIndex].Count;
            var count = regionIndices.Count;
            //Covariance Matrix
            var A = Matrix.Dense(space, space);
            for (int j = 0; j < regionIndices.Count; j++)
            {
                var relVec = pointCloud[regionIndices[j]] - pointCloud[pointIndex];
                var relNorm = relVec.L2Norm();
                var weight = (Math.E - (relNorm * relNorm / (count * count)));
                A += weight * relVec.ToColumnMatrix() * relVec.ToRowMatrix();
            }
            var evd = A.Evd();
            int index = 0;
            double mineigenvalue = double.MaxValue, maxeigenvalue = double.MinValue;
            for (int j = 0; j < evd.EigenValues.Count; j++)
            {
                // The comparison is exact, so a tiny nonzero eigenvalue left by rounding still
                // competes for the minimum.
                if (evd.EigenValues[j] == 0)
                    continue;
                if (evd.EigenValues[j].Real < mineigenvalue)
                {
                    index = j;
                    mineigenvalue = evd.EigenValues[j].Real;
                }
                if (evd.EigenValues[j].Real > maxeigenvalue)
                {
                    maxeigenvalue = evd.EigenValues[j].Real;
                }
            }
            normal = evd.EigenVectors.Column(index);
            var sum = evd.EigenValues.Sum();
            // If every eigenvalue is zero, index stays 0 and this branch sets curvature to 0
            // instead of dividing by zero.
            if(sum!=0)
            {
                curvature = evd.EigenValues[index].Real / sum.Real;
            }
            else
            {
                curvature = 0;
            }
        }

        /// <summary>
        /// Like the curvature overload, but it skips eigenvalues by the EQ test with 1e-12 and
        /// returns the smallest and largest kept eigenvalues as k1 and k2. If every eigenvalue is
        /// skipped, k1 stays double.MaxValue, k2 stays double.MinValue and the normal is column 0.
        /// </summary>
        public static void EstimateRegionNormal(IList<Vector<double>> pointCloud, int pointIndex, IList<int> regionIndices, out Vector<double> normal, out double k1, out double k2)
        {
            var space = pointCloud[pointIndex].Count;
            var count = regionIndices.Count;
            //Covariance Matrix
            var A = Matrix.Dense(space, space);
            for (int j = 0; j < regionIndices.Count; j++)
            {
                var relVec = pointCloud[regionIndices[j]] - pointCloud[pointIndex];
                var relNorm = relVec.L2Norm();
                var weight = (Math.E - (relNorm * relNorm / (count * count)));
                A += weight * relVec.ToColumnMatrix() * relVec.ToRowMatrix();
            }
            var evd = A.Evd();
            int index = 0;
            double mineigenvalue = double.MaxValue, maxeigenvalue = double.MinValue;
            for (int j = 0; j < evd.EigenValues.Count; j++)
            {
                if (evd.EigenValues[j].Magnitude.EQ(0, 1e-12))
                    continue;
                if (evd.EigenValues[j].Real < mineigenvalue)
                {
                    index = j;
                    mineigenvalue = evd.EigenValues[j].Real;
                }
                if (evd.EigenValues[j].Real > maxeigenvalue)
                {
                    maxeigenvalue = evd.EigenValues[j].Real;
                }
            }
            normal = evd.EigenVectors.Column(index);
            k1 = mineigenvalue;
            k2 = maxeigenvalue;
        }

        /// <summary>
        /// Calls the neighborhood overload once per position, so normals and indices must be
        /// aligned by position, as the normal estimators return them.
        /// </summary>
        public static IList<double> EstimatePrincipleCurvature(IList<Vector<double>> pointCloud, IList<int> indices, KdTree<int> tree, IList<Vector<double>> normals, double searchRadius = 0.05, int maxNeighbors = 25)
        {
            var count = normals.Count;
            List<double> curvatures = new List<double>(count);
            for (int j = 0; j < normals.Count; j++)
            {
                curvatures.Add(EstimatePrincipleCurvature(pointCloud, indices, tree, normals, j, searchRadius, maxNeighbors));
            }
            return curvatures;
        }

        static double Slope(double[] x, double[] y)
        {
            var info = Fit.Line(x, y);
            return info.Item1;
        }

        /// <summary>
        /// Splits an ordered list at positions, dropping the breakpoint items themselves;
        /// breakpoints must ascend. Example: 10 items with breakpoints {3, 6} give positions 0–2,
        /// 4–5 and 7–9. No breakpoints give one copy of the whole list, and n breakpoints give n+1
        /// lists.
        /// </summary>
        public static List<IList<int>> SplitCluster(IList<int> cluster, IEnumerable<int> breakPoints)
        {
            int prevIndex = 0;
            List<IList<int>> list = new List<IList<int>>();            
            foreach (var breakPoint in breakPoints)
            {
                list.Add(cluster.Skip(prevIndex).Take(breakPoint - prevIndex).ToList());
                prevIndex = breakPoint + 1;
            }
            list.Add(cluster.Skip(prevIndex).ToList());

            return list;
        }

        /// <summary>
        /// Returns (position, cloud index) pairs for curvatures strictly above threshold;
        /// curvatures and indices are aligned by position.
        /// </summary>
        public static List<Tuple<int, int>> CornerIndices(IList<Vector<double>> points, IList<int> indices, IList<double> curvatures, double threshold)
        {
            List<Tuple<int, int>> corners = new List<Tuple<int, int>>();
            for (int i = 0; i < curvatures.Count; i++)
            {
                if (curvatures[i] > threshold)
                {
                    corners.Add(Tuple.Create(i, indices[i]));
                }
            }
            return corners;
        }

        /// <summary>
        /// For each position i from k to Count-k-1, compares the Slope value over the x,y
        /// coordinates of the k points before i with the one for the k points starting at i. It
        /// then z-scores the absolute differences and keeps only local maxima. Positions outside
        /// that range stay 0 but still count in the mean and standard deviation. Example: with k =
        /// 2 and 10 indices, differences are computed at positions 2 through 7.
        /// </summary>
        public static double[] GetCurvatureSlopeDiff(IList<Vector<double>> points, IList<int> indices, int k)
        {            
            double mean, stdDev;
            double[] d = new double[indices.Count];
            for (int i = k; i < indices.Count-k; i++)
            {
                var neighPoints = indices.Skip(i - k).Take(k);
                var neighX = neighPoints.Select(s => points[s][0]).ToArray();
                var neighY = neighPoints.Select(s => points[s][1]).ToArray();
                var midness1 = Slope(neighX, neighY);
                var midPoints = indices.Skip(i).Take(k);
                var midX = midPoints.Select(s => points[s][0]).ToArray();
                var midY = midPoints.Select(s => points[s][1]).ToArray();
                var midness2 = Slope(midX, midY);
                d[i] = Math.Abs(midness2 - midness1);
            }

            mean = d.Average();
            // If every difference is equal, the standard deviation is 0 and each entry becomes
            // 0/0, which is NaN.
            stdDev = MathNet.Numerics.Statistics.Statistics.StandardDeviation(d);
            for (int i = 0; i < d.Length; i++)
            {
                d[i] = (d[i] - mean) / stdDev;
            }

            // Non-maximum suppression in place: d[i] becomes 0 when any other entry in positions
            // i-k through i+k-1 is at least as large, so of two equal values in range the earlier
            // is zeroed.
            for (int i = k; i < d.Length-k; i++)
            {
                for (int j = i - k; j < i + k; j++)
                {
                    if (j == i)
                        continue;
                    if (d[j] >= d[i])
                    {
                        d[i]=0;
                        break;
                    }
                }
            }

            return d;
        }

        /// <summary>
        /// Projects every other non-null normal onto the plane orthogonal to normals[pointIndex]
        /// and takes the covariance of those projections about their mean. It returns the ratio of
        /// the eigenvalues in the last and second-to-last places of Evd's order. Dimension comes
        /// from the first non-null normal, and only the first two or three components enter the
        /// covariance. With no other normals the mean divides by zero, and a zero second eigenvalue
        /// makes the ratio infinite or NaN.
        /// </summary>
        public static double EstimatePrincipleCurvature(IList<Vector<double>> normals, int pointIndex)
        {
            int dimension = normals.First(i => i is object).Count;


            // P = I - nnᵀ removes the component along the normal only when that normal has unit
            // length.
            var P = Matrix.SparseIdentity(dimension) - normals[pointIndex].ToColumnMatrix() * normals[pointIndex].ToRowMatrix();
            List<Vector<double>> normalsDS = new List<Vector<double>>(normals.Count - 1);

            Vector<double> mean = Vector.Dense(dimension);
            for (int i = 0; i < normals.Count; i++)
            {
                if (i == pointIndex)
                    continue;
                if (normals[i] == null)
                    continue;
                normalsDS.Add(P * normals[i]);
                mean += normalsDS[normalsDS.Count - 1];
            }

            mean /= normalsDS.Count;
            var cov = Matrix.Dense(dimension, dimension);
            for (int i = 0; i < normalsDS.Count; i++)
            {
                var norm = normalsDS[i] - mean;
                var crossxy = norm[0] * norm[1];
                cov[0, 0] += norm[0] * norm[0];
                cov[0, 1] += crossxy;
                cov[1, 0] += crossxy;
                cov[1, 1] += norm[1] * norm[1];
                if (dimension == 3)
                {
                    var crossxz = norm[0] * norm[2];
                    var crossyz = norm[1] * norm[2];
                    cov[0, 2] += crossxz;
                    cov[1, 2] += crossyz;
                    cov[2, 0] += crossxz;
                    cov[2, 1] += crossyz;
                    cov[2, 2] += norm[2] * norm[2];
                }
            }

            var eigenvalues = cov.Evd();
            var a = eigenvalues.EigenValues[dimension - 1].Real;
            var b = eigenvalues.EigenValues[dimension - 2].Real;
            return a / b;
        }

        /// <summary>
        /// Computes the same ratio, but over the tree neighbors of the point at position index
        /// instead of all normals. A null normal returns double.MaxValue, and fewer than two
        /// neighbors return 0.
        /// </summary>
        public static double EstimatePrincipleCurvature(IList<Vector<double>> pointCloud, IList<int> indices, KdTree<int> tree, IList<Vector<double>> normals, int index, double searchRadius = 0.05, int maxNeighbors = 25)
        {
            if (normals[index] == null)
                return double.MaxValue;
            int dimension = normals[index].Count;
            var P = Matrix.SparseIdentity(dimension) - normals[index].ToColumnMatrix() * normals[index].ToRowMatrix();
            List<Vector<double>> normalsDS = new List<Vector<double>>(normals.Count - 1);

            Vector<double> mean = Vector.Dense(dimension);
            var nns = tree.NearestNeighbors(pointCloud[indices[index]].ToArray(), maxNeighbors, searchRadius);
            List<int> nnsList = new List<int>();
            while (nns.MoveNext())
            {
                nnsList.Add(nns.Current);
            }
            if (nnsList.Count < 2)
            {
                return 0;
            }
            for (int i = 0; i < nnsList.Count; i++)
            {
                // The tree yields cloud indices; IndexOf maps each one back to its position in
                // indices, a linear search per neighbor, so it can be used to look up normals.
                var nInd = indices.IndexOf(nnsList[i]);
                if (nInd == index)
                    continue;
                if (normals[nInd] == null)
                    continue;
                normalsDS.Add(P * normals[nInd]);
                mean += normalsDS[normalsDS.Count - 1];
            }

            mean /= normalsDS.Count;
            var cov = Matrix.Dense(dimension, dimension);
            for (int i = 0; i < normalsDS.Count; i++)
            {
                var norm = normalsDS[i] - mean;
                var crossxy = norm[0] * norm[1];
                cov[0, 0] += norm[0] * norm[0];
                cov[0, 1] += crossxy;
                cov[1, 0] += crossxy;
                cov[1, 1] += norm[1] * norm[1];
                if (dimension == 3)
                {
                    var crossxz = norm[0] * norm[2];
                    var crossyz = norm[1] * norm[2];
                    cov[0, 2] += crossxz;
                    cov[1, 2] += crossyz;
                    cov[2, 0] += crossxz;
                    cov[2, 1] += crossyz;
                    cov[2, 2] += norm[2] * norm[2];
                }
            }

            var eigenvalues = cov.Evd();
            var a = eigenvalues.EigenValues[dimension - 1].Real;
            var b = eigenvalues.EigenValues[dimension - 2].Real;
            return a / b;
        }

        /// <summary>
        /// These are named Matrix and Vector, so Matrix.Dense and Vector.Dense in this class
        /// resolve to these double-precision builders.
        /// </summary>
        static MathNet.Numerics.LinearAlgebra.MatrixBuilder<double> Matrix = MathNet.Numerics.LinearAlgebra.Matrix<double>.Build;
        static MathNet.Numerics.LinearAlgebra.VectorBuilder<double> Vector = MathNet.Numerics.LinearAlgebra.Vector<double>.Build;
    }
}
