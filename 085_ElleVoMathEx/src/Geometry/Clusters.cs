using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ElleVo.MathEx.Geometry
{
	public static class Clusters
	{
		/// <summary>
		/// Breadth-first grouping: a point within maxPointSpacing (inclusive) of any member joins,
		/// so clusters chain and can be wider than the spacing. Distance checks are O(n^2).
		/// </summary>
		public static List<List<Point>> FindClusters(IList<Point> points, double maxPointSpacing, int minNumberOfPoints)
		{
			//stackoverflow.com/questions/1070885/programming-algorithm-for-cluster-analysis
			//I'm sure there's a better method, but I used a modified version of recursion
			var visitedIndices = new int[points.Count];
			var queue = new Queue<int>();
			var cluster = 0;
			var currentPosition = 0;
			while (currentPosition < points.Count || queue.Any())
			{
				int currentIndex;
				//grab first element
				if (queue.Any())
				{
					currentIndex = queue.Dequeue();
				}
				else
				{
					currentIndex = currentPosition;
					currentPosition++;
					if (visitedIndices[currentIndex] > 0)
					{
						continue;
					}

					cluster++;
					visitedIndices[currentIndex] = cluster;
				}

				for (var i = 0; i < points.Count; i++)
				{
					//don't visit indices that have already been put onto queue or a cluster
					if (visitedIndices[i] != 0)
					{
						continue;
					}

					var deltaX = points[currentIndex].X - points[i].X;
					var deltaY = points[currentIndex].Y - points[i].Y;
					if (maxPointSpacing >= Math.Sqrt(deltaX*deltaX + deltaY*deltaY))
					{
						// Marking on enqueue stops a point from being queued twice.
						visitedIndices[i] = visitedIndices[currentIndex];
						queue.Enqueue(i);
					}
				}
			}

			var results = new List<List<Point>>();
			for (var i = 0; i < visitedIndices.Length; i++)
			{
				// Numbers rise in scan order, so each new number equals results.Count + 1.
				var index = visitedIndices[i] - 1;
				//fancy for loops, but need to be careful as NEED to have sequential clusters...i.e. can't jump order of clusters.
				if (results.Count <= index)
				{
					results.Add(new List<Point>());
				}

				results[index].Add(points[i]);
			}

			//remove any that are equal, and clusters that are below the minimum number or points
			return results.Select(c => c.Distinct().ToList()).Where(c => c.Count >= minNumberOfPoints).ToList();
		}
	}
}
