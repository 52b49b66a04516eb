/*
 * Runs Euclidean clustering over points laid out along one line, with a search tree built from the
 * same cloud and index list. The first test expects two runs of close points to become two
 * clusters and the isolated point to belong to neither. The second limits the index list to one
 * run and expects the cluster to hold indices into the full cloud, not positions within the
 * subset.
 */
using System.Linq;
using System.Threading;
using ElleVo.MathEx.PointClouds;
using MathNet.Numerics.LinearAlgebra;
using Xunit;

namespace ElleVo.MathEx.Tests
{
    public class SpatialClusterTests
    {
        [Fact]
        public void ExtractEuclidianClusters_TwoSeparateRuns_GivesTwoClustersAndDropsLonePoint()
        {
            // 40 points 1 cm apart from x = 0, a lone point at x = 5, and 40 more from x = 10.
            var xs = Enumerable.Range(0, 40).Select(i => i * 0.01)
                .Concat(new[] { 5.0 })
                .Concat(Enumerable.Range(0, 40).Select(i => 10 + i * 0.01));
            var cloud = xs.Select(x => Vector<double>.Build.Dense(new[] { x, 1.0, -2.0 })).ToList();
            var indices = Enumerable.Range(0, cloud.Count).ToList();
            // The tree covers exactly the indices passed to clustering, so both calls get the same
            // list.
            var tree = Spatial.CreateSearchTree(cloud, indices);

            var clusters = Spatial.ExtractEuclidianClusters(cloud, indices, tree, CancellationToken.None).ToList();

            Assert.Equal(2, clusters.Count);
            // Order within a cluster is not checked, so each cluster is sorted first. Order
            // between clusters is checked: the run at x = 0 comes first.
            Assert.Equal(Enumerable.Range(0, 40), clusters[0].OrderBy(i => i));
            Assert.Equal(Enumerable.Range(41, 40), clusters[1].OrderBy(i => i));
        }

        // Only the second run is searched: the cluster holds its cloud indices.
        [Fact]
        public void ExtractEuclidianClusters_SubsetOfTheCloud_GivesCloudIndices()
        {
            // Indices 0 to 39 lie from x = 0 to 0.39. Indices 40 to 79 lie from 10.4 to 10.79,
            // because i starts at 40 in 10 + i * 0.01.
            var cloud = Enumerable.Range(0, 80).Select(i => Vector<double>.Build.Dense(new[] { i < 40 ? i * 0.01 : 10 + i * 0.01, 1.0, -2.0 })).ToList();
            var indices = Enumerable.Range(40, 40).ToList();
            var tree = Spatial.CreateSearchTree(cloud, indices);

            var clusters = Spatial.ExtractEuclidianClusters(cloud, indices, tree, CancellationToken.None).ToList();

            Assert.Single(clusters);
            Assert.Equal(indices, clusters[0].OrderBy(i => i));
        }
    }
}
