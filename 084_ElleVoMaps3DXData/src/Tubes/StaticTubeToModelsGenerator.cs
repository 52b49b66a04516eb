/*
 * Turns a StaticTube into level-of-detail tube models split into pieces. The points are simplified
 * once and break points are spaced about every 100 points. Five levels are then built by
 * re-simplifying with a growing tolerance while keeping every break point. Each level's rings come
 * from TubeMeshGenerationFromPoints and are stitched into one mesh per piece. Each piece's meshes
 * are finally moved relative to the first vertex of the finest piece and returned with that point
 * as ModelLevels, coarsest first.
 */
using ElleVo.Maps3DX.Data.Cesium;
using ElleVo.Maps3DX.Data.Models;
using HelixToolkit.Wpf.SharpDX;
using HelixToolkit.Wpf.SharpDX.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using static System.Math;
using DoubleCoordinates = System.ValueTuple<double, double, double>;
using MeshGeometry3D = HelixToolkit.Wpf.SharpDX.MeshGeometry3D;

namespace ElleVo.Maps3DX.Data.Tubes
{
    public static class StaticTubeToModelsGenerator
    {
        private const int MaxNumberOfPointsPerSegment = 100;

        public static (ModelLevels, Point3D)[] ConvertStaticTubeToModelsWithLevels(StaticTube tubeDefinition, double maxError = 0.1)
        {
            var optimizedPointNotSkippingList = TubeOptimizedRamerDouglasPeuckerPolylineSimplification.Simplify(tubeDefinition.Points, Enumerable.Range(0, tubeDefinition.Points.Count).Select(_ => maxError).ToArray());
            // With 250 simplified points, splitCount = 250 / 100 + 1 = 3 and
            // pointNumberForEachSplit = 250 / 3 = 83.
            var splitCount = optimizedPointNotSkippingList.Count / MaxNumberOfPointsPerSegment + 1;
            var pointNumberForEachSplit = optimizedPointNotSkippingList.Count / splitCount;
            var maxErrorForEachPoint = optimizedPointNotSkippingList.Select(_ => maxError).ToArray();
            // A tolerance of -1 marks a break: the simplifier always splits at and keeps such a
            // point. So every level breaks at the same points and has the same number of pieces,
            // which the final assembly relies on.
            maxErrorForEachPoint[0] = -1;
            maxErrorForEachPoint[maxErrorForEachPoint.Length - 1] = -1;
            // No break is placed within a third of a split from the end, which avoids a short last
            // piece. For 250 points this marks 83 and 166 and stops before 223; 249 is the end
            // break.
            for (int i = pointNumberForEachSplit; i < optimizedPointNotSkippingList.Count - pointNumberForEachSplit / 3; i += pointNumberForEachSplit)
            {
                maxErrorForEachPoint[i] = -1;
            }
            var numberOfLevels = 5;
            // Taking every 1st, 2nd, 3rd or 4th of the 12 circle vertices gives rings of 12, 6, 4,
            // 3 and 3 vertices.
            var numberOfDividablePointsInEachLevel = new[] { 1, 2, 3, 4, 4 };
            var segmentsForEachLevel = new List<(List<MeshGeometry3D>, double)>();

            for (int level = 0; level < numberOfLevels; level++)
            {
                IList<Point3D> pointsWithError;
                List<bool> breakChainPoints;
                if (level == 0)
                {
                    pointsWithError = optimizedPointNotSkippingList;
                    breakChainPoints = maxErrorForEachPoint.Select(v => v < 0).ToList();
                }
                else
                {
                    var includeThisPoints = TubeOptimizedRamerDouglasPeuckerPolylineSimplification.SimplifyReturnIncludedIndexes(optimizedPointNotSkippingList, maxErrorForEachPoint);
                    pointsWithError = new List<Point3D>();
                    breakChainPoints = new List<bool>();
                    for (int i = 0; i < optimizedPointNotSkippingList.Count; i++)
                    {
                        var error = maxErrorForEachPoint[i];
                        if (includeThisPoints[i])
                        {
                            pointsWithError.Add(optimizedPointNotSkippingList[i]);
                            breakChainPoints.Add(error < 0);
                        }
                    }
                }

                var path = TubeMeshGenerationFromPoints.CreateTubeMeshPoints(pointsWithError, tubeDefinition.Diameter);

                var dividableBy = numberOfDividablePointsInEachLevel[level];

                var currentVectorCollection = new Vector3Collection();
                var currentTriangleCollection = new IntCollection();
                var currentMeshes = new List<MeshGeometry3D>();
                var firstIndexOfCurrentSegment = 0;
                for (int i = 0; i < pointsWithError.Count; i++)
                {
                    // A break closes the current piece with this ring, and the next piece starts
                    // with the same ring again. The last point always carries -1, so the final
                    // piece is always closed and every triangle strip finds its next ring.
                    if (i > 0 && breakChainPoints[i])
                    {
                        // add last points
                        for (int j = 0; j < 12; j += dividableBy)
                        {
                            currentVectorCollection.Add(path[i * 12 + j]);
                        }
                        var currentMesh = new MeshGeometry3D
                        {
                            Positions = currentVectorCollection,
                            TriangleIndices = currentTriangleCollection
                        };
                        Maps3DXDataUtilities.UpdateMeshNormals(currentMesh);
                        currentMeshes.Add(currentMesh);
                        currentVectorCollection = new Vector3Collection();
                        currentTriangleCollection = new IntCollection();
                        if (i == pointsWithError.Count - 1)
                        {
                            break;
                        }
                    }

                    firstIndexOfCurrentSegment = currentVectorCollection.Count;
                    for (int j = 0; j < 12; j += dividableBy)
                    {
                        currentVectorCollection.Add(path[i * 12 + j]);
                    }
                    var squaresCount = 12 / dividableBy;
                    // Two triangles join this ring to the next one, which starts squaresCount
                    // entries later and is added on the next iteration. The modulo wraps the last
                    // quad back to vertex 0: with squaresCount 4, j = 3 gives triangles 3, 7, 0
                    // and 0, 7, 4.
                    for (int j = 0; j < squaresCount; j++)
                    {
                        var firstRightIndex = firstIndexOfCurrentSegment + j;
                        var secondRightIndex = firstIndexOfCurrentSegment + (j + 1) % squaresCount;
                        var firstLeftIndex = firstIndexOfCurrentSegment + squaresCount + j;
                        var secondLeftIndex = firstIndexOfCurrentSegment + squaresCount + +(j + 1) % squaresCount;
                        currentTriangleCollection.Add(firstRightIndex);
                        currentTriangleCollection.Add(firstLeftIndex);
                        currentTriangleCollection.Add(secondRightIndex);
                        currentTriangleCollection.Add(secondRightIndex);
                        currentTriangleCollection.Add(firstLeftIndex);
                        currentTriangleCollection.Add(secondLeftIndex);
                    }
                }
                // Each level stores the tolerance it was built with. The default 0.1 with diameter
                // 2 gives 0.1, 0.4, 1.6 and 6.4, and then Max(2 × 1000, 25.6 × 1000) = 25,600 for
                // the last level.
                segmentsForEachLevel.Add((currentMeshes, maxError));
                maxError *= 4;
                if (level == numberOfLevels - 2)
                {
                    maxError = Max(tubeDefinition.Diameter * 1000, maxError * 1000);
                }
                for (int i = 0; i < maxErrorForEachPoint.Length; i++)
                {
                    // Only positive tolerances are scaled, so the -1 break markers stay.
                    if (maxErrorForEachPoint[i] > 0)
                    {
                        maxErrorForEachPoint[i] = maxError;
                    }
                }
            }
            var material = new DiffuseMaterialCore() { DiffuseColor = tubeDefinition.Color.ToColor4() };
            return Enumerable.Range(0, segmentsForEachLevel.First().Item1.Count).Select(
                segmentIndex =>
                    {
                        var segment = segmentsForEachLevel[0].Item1[segmentIndex];
                        var position = segment.Positions.First().ToPoint3D();
                        // Taken before the loop below moves the finest positions in place; Vector3
                        // is a struct, so this copy keeps its value.
                        var movePositionsOffset = segment.Positions.First();
                        return (new ModelLevels(Enumerable.Range(0,numberOfLevels).Select(levelIndex =>
                        {
                            // levelIndex 0 reads the coarsest level and levelIndex 4 the finest.
                            // Normals were computed earlier and are not changed by this
                            // translation.
                            var segmentForThisLevel = segmentsForEachLevel[numberOfLevels - levelIndex - 1].Item1[segmentIndex];
                            for (int i = 0; i < segmentForThisLevel.Positions.Count; i++)
                            {
                                segmentForThisLevel.Positions[i] = segmentForThisLevel.Positions[i] - movePositionsOffset;
                            }
                            return new ModelTile(levelIndex,
                                new List<MeshData>
                                {
                                    new MeshData(segmentForThisLevel, material, 0),
                                },
                                segmentsForEachLevel[numberOfLevels - levelIndex - 1].Item2);
                        }).ToArray(), null), position);
                    }
                ).ToArray();
        }
    }
}
