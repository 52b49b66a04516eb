using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using ElleVo.Common;
using ElleVo.Common.KdTree;
using ElleVo.MathEx.PointClouds;
using MathNet.Numerics;
using MathNet.Numerics.LinearAlgebra;
using Vector = MathNet.Numerics.LinearAlgebra.Vector<double>;
using Matrix = MathNet.Numerics.LinearAlgebra.Matrix<double>;

namespace ElleVo.MathEx.Geometry
{
	/// <summary>
	/// Direction is not normalised; its length is the distance between the end points.
	/// </summary>
	public class FiniteCylinder
	{
		public FiniteCylinder(Point3D point1, Point3D point2, double radius)
		{
			Point1 = point1;
			Point2 = point2;
			Radius = radius;
		}

		public Point3D Point1 { get; }
		public Point3D Point2 { get; }
		public double Radius { get; }

		/// <summary>
		/// Direction between point 1 and 2
		/// </summary>
		public Vector3D Direction => Point2 - Point1;
	}
	
	public class InfiniteCylinder
	{
		public InfiniteCylinder(Point3D point1, Vector3D direction, double radius)
		{
			Point1 = point1;
			Direction = direction;
			Radius = radius;
		}

		public Point3D Point1 { get; }
		public Vector3D Direction { get; }
		public double Radius { get; }
	}

	/// <summary>
	/// A point used in the pipe algorithm. Simple wrapper for a point with a coordinate, and a normal estimate.
	/// </summary>
	public class CylinderPoint
	{
		public CylinderPoint(Vector coordinate)
		{
			Coordinate = coordinate;
		}

		public Vector Coordinate { get; }
		public Vector Normal { get; set; }
	}

	/// <summary>
	/// Cylinder fitting class
	/// </summary>
	public class SingleCylinderFit : IManifold
	{
		private readonly IList<Vector> points;

		/// <summary>
		/// The list is kept by reference. Solve must run before the axis properties or
		/// DistanceToModel are used.
		/// </summary>
		public SingleCylinderFit(IList<Vector> points)
		{
			this.points = points;
		}
		
		public Vector Direction { get; private set; }
		public Vector Point1 { get; private set; }
		public Vector Point2 { get; private set; }
		public double Radius { get; private set; }

		public void Solve()
		{
			Vector newPointXAxis, newPointYAxis;

			//  Create a Kd-Tree with the tree dimension equal to the axis Vector count.
			var tree = new KdTree<CylinderPoint>(3);
			var cPoints = new List<CylinderPoint>(points.Count);

			foreach (var point in points)
			{
				// Add the cylinder points to the Kd-Tree
				var cp = new CylinderPoint(point);
				cPoints.Add(cp);
				tree.AddPoint(cp.Coordinate.ToArray(), cp);
			}

			var Anew = Matrix.Build.Dense(3, 3);
			foreach (var point in cPoints)
			{
				//  Run a nearest neighbors search with a specified search point and a k-value.
				//  This gives this CylinderPoints K nearest neighbors and the corresponding distances.
				//  Also, limiting the neighbors search via maxSquaredDistance to get rid of false positives.
				var nearestPoints = tree.NearestNeighbors(point.Coordinate.ToArray(), 25, 0.02);

				var pointsInCurvatureBoundary = new List<Vector>();
				while (nearestPoints.MoveNext())
				{
					// Retrieve the value associated with the current NearestNeighbor.
					// Put it into the local list.
					var neighbor = nearestPoints.Current;
					pointsInCurvatureBoundary.Add(neighbor.Coordinate);
				}

				// Points with fewer than three neighbours keep a null Normal and add nothing to
				// Anew.
				if (pointsInCurvatureBoundary.Count > 2)
				{
					var pointsInCurvatureBoundaryCounter = pointsInCurvatureBoundary.Count;
					var Adot = Matrix.Build.Dense(3, 3);
					foreach (var x in pointsInCurvatureBoundary)
					{
						// Euclidean distance between the neigbor and the current center point.
						var d = x - point.Coordinate;
						var dNorm = d.L2Norm();

						// Calculate the weighting for the neigbor point.
						var expScale =
							Math.E - ((dNorm*dNorm)/(pointsInCurvatureBoundaryCounter*pointsInCurvatureBoundaryCounter));

						Adot += expScale*(d.ToColumnMatrix()*d.ToRowMatrix());
					}
					// Math.NET orders singular values descending, so column 2 is the direction of
					// least spread, used as the normal.
					var eigen = Adot.Svd(true);
					point.Normal = eigen.U.Column(2);
					Anew += point.Normal.ToColumnMatrix()*point.Normal.ToRowMatrix();
				}
			}

			// The axis is column 2, the direction with the smallest summed squared projection onto
			// the normals.
			var solver = Anew.Svd(true);

			//the third Vector of U is the central Vector for pipe fitting
			//NOTE: V is always is single Vector in pipes
			var oVector = solver.U.Column(2);
			var xAxis = solver.U.Column(0);
			var yAxis = solver.U.Column(1);

			// Swapping the in-plane axes keeps Cross(x, y) matching the axis, so the frame stays
			// right-handed.
			if ((Extensions.Cross(xAxis, yAxis) - oVector).L2Norm().AlmostEqual(0.0, 1E-5))
			{
				newPointXAxis = xAxis;
				newPointYAxis = yAxis;
			}
			else
			{
				newPointXAxis = yAxis;
				newPointYAxis = xAxis;
			}

			// Backproject all points to new axis, and calc circle fit
			var circleFit = CircleFitAlgo.HyperFit(new CircleFitAlgo.Data<Vector>(
				cPoints.Select(cp => Vector.Build.Dense(new[]
					{
						cp.Coordinate.DotProduct(newPointXAxis),
						cp.Coordinate.DotProduct(newPointYAxis)
					})).ToList(),
				p => p[0],
				p => p[1]
			));
			
			// new values for fitting the pipe
			var xC = circleFit.Circle.CenterX;
			var yC = circleFit.Circle.CenterY;
			var r = circleFit.Circle.Radius;
			// The extent of the points along the axis gives the end heights.
			var hMin = double.MaxValue;
			var hMax = double.MinValue;
			foreach (var point in cPoints)
			{
				var h = point.Coordinate.DotProduct(oVector);
				if (h < hMin) hMin = h;
				if (h > hMax) hMax = h;
			}

			// U is orthonormal, so this maps the plane centre and height back to world
			// coordinates.
			var newPoint1 = xC*newPointXAxis + yC*newPointYAxis + hMin*oVector;
			var newPoint2 = xC*newPointXAxis + yC*newPointYAxis + hMax*oVector;

			Direction = oVector;
			Point1 = newPoint1;
			Point2 = newPoint2;
			Radius = r;
		}

		public double DistanceToModel(Vector point)
		{
			var pointOnLine1 = Point1;
			var pointOnLine2 = Point2;

			var ap = point - pointOnLine1;
			var bp = point - pointOnLine2;

			var ab = pointOnLine2 - pointOnLine1;

			// Distance from the point to the line through Point1 and Point2, |ap x bp| / |ab|.
			// Equal end points divide by zero.
			var da = Extensions.Cross(ap, bp).L2Norm()/ab.L2Norm();
			// Negative inside the cylinder surface, positive outside.
			return da - Radius;
		}

		public Vector Center { get; }
	}
}
