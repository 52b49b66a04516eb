using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using ElleVo.Common.Units;
using ElleVo.Maps3D;
using ElleVo.Maps3D.Lib3D;
using ElleVo.Maps3D.Lib3D.Core;
using ElleVo.Geodetics;
using ElleVo.Maps3D.Models;

namespace ElleVo.Maps3D.Lib3D.Controls
{
	public class RouteControl : LodControlBase
	{
		private readonly object syncLock = new object();
		private const int NumberOfSections = 12;
		private const byte BlankLevelIndex = 7; //level index that is blank
		/// <summary>
		/// Triangle step around the tube circle for each level index 0 to 7. The last entry, -1, is
		/// the blank level, where a section gets no triangles.
		/// </summary>
		private static readonly int[] LevelSteps = new int[] { 1, 2, 4, 4, 4, 4, 4, -1 }.ToArray();

        #region Properties
        private Point3D cameraPosition;
        private Frustum frustum;

        private Point3DCollection path;
		/// <summary> Path description for the route </summary>
		public Point3DCollection Path
		{
			get { return path; }
			set
			{
				lock (syncLock)
				{
					if (path == value)
						return;
					path = value;
					path.Freeze();
					// A path of n points has n - 1 sections; an empty path gives zero sections and
					// no geometry.
					sectionCenters = new Point3D[path.Count > 0 ? path.Count - 1 : 0];
					sectionLengths = new double[sectionCenters.Length];
					for (int i = 0; i < sectionCenters.Length; i++)
					{
						// Each section's midpoint and length describe a bounding sphere used in
						// the distance and frustum tests. For example, points (0,0,0) and (6,8,0)
						// give center (3,4,0) and length 10.
						sectionCenters[i] = new Point3D((path[i].X + path[i + 1].X) / 2, (path[i].Y + path[i + 1].Y) / 2, (path[i].Z + path[i + 1].Z) / 2);
						double dx = path[i].X - path[i + 1].X;
						double dy = path[i].Y - path[i + 1].Y;
						double dz = path[i].Z - path[i + 1].Z;
						sectionLengths[i] = Math.Sqrt(dx * dx + dy * dy + dz * dz);
					}
					// Rebuilds right away with the last stored camera, but only once a real
					// frustum has been received.
					ForceUpdateLevelOfDetail();
				}
			}
		}
		/// <summary> Width of the route running surface.</summary>
		public Length Width { get; set; }

		/// <summary> A visual brush used to paint the route.  Defaults to <code>DiffuseMaterial</code>- but can be any supported material.</summary>
		public Material RouteMaterial { get; set; }

		/// <summary> Whether Corridor path is shown.  Default - false.</summary>
		public bool ShowCorridor { get; set; }

		/// <summary> Corridor width of corridor visual being shown around the route.</summary>
		public Length CorridorWidth { get; set; }

		/// <summary> A visual brush used to paint the corridor area for the route.  Defaults to <code>DiffuseMaterial</code> of the corridor color- but can be any supported material.</summary>
		public Material CorridorMaterial { get; set; }

		public Point3D Origin { get; private set; }
		public IList<Point3D> SubseaPath { get; private set; }
        #endregion
        #region Geometry
        public GeometryModel3D RouteModel
		{
			get { return ((Content as Model3DGroup).Children[0] as GeometryModel3D); }
		}
		public GeometryModel3D CorridorModel
		{
			get
			{
				return (Content as Model3DGroup).Children.Count == 2 ? ((Content as Model3DGroup).Children[1] as GeometryModel3D) : null;
			}
		}
		#endregion
		#region Fields
		private LodControlsContainer lodContainer;
		public Model3DGroup Model
		{
			get { return Content as Model3DGroup; }
		}

		/// <summary> Index of the path segment last selected through GetBounds. </summary>
		public int SelectedIndex { get; set; }

		private Point3D[] sectionCenters;
		private double[] sectionLengths;
		#endregion

		public override void UpdateLevelOfDetail(Point3D cameraPositionLocal, Frustum frustumLocal)
		{
			if (!IsVisible)
			{
				this.Dispatcher.Invoke(() =>
				{
					RouteModel.Geometry = null;
					if (CorridorModel != null)
						CorridorModel.Geometry = null;
					return;
				});
				return;
			}
			// Skips the rebuild when the camera and frustum are the same as last time.
			if (cameraPosition == cameraPositionLocal && frustum == frustumLocal)
				return;
			// A null frustum comes from ForceUpdateLevelOfDetail. It keeps the stored camera so a
			// path change can rebuild against the last known view.
			if (frustumLocal != null)
			{
				cameraPosition = cameraPositionLocal;
				frustum = frustumLocal;
			}
			// Nothing is drawn until the first real camera update arrives.
			if (frustum is null)
				return;
			// The camera arrives in local space; adding Origin moves it into the same space as the
			// path points.
			Point3D realWorldCameraPosition = cameraPosition + Origin.ToVector3D();
			Frustum realWorldFrustum = new Frustum(frustum, Origin.ToVector3D());

			RecreateRoute(realWorldCameraPosition, realWorldFrustum);
		}

		public RouteControl(string name, Point3DCollection path, Length width, Color routeColor, bool showCorridor, Length corridor, Color corridorColor, Map3D map3D) : base(name, map3D)
		{
			// Constructor
			Width = width;
			RouteMaterial = new DiffuseMaterial(new SolidColorBrush(routeColor));
			ShowCorridor = showCorridor;
			CorridorWidth = corridor;
			CorridorMaterial = new DiffuseMaterial(new SolidColorBrush(corridorColor));
			// The constructor throws on an empty path, because Origin is taken from the first
			// point.
			Origin = path[0];
			lodContainer = map3D.LodControlsContainer;
			Model3DGroup model = new Model3DGroup();
			GeometryModel3D routeGeometryModel = new GeometryModel3D();
			routeGeometryModel.Material = RouteMaterial;
			routeGeometryModel.BackMaterial = routeGeometryModel.Material;
			model.Children.Add(routeGeometryModel);
			// The corridor model exists only when enabled with a nonzero width at construction.
			// Setting ShowCorridor later cannot add it, since CorridorModel stays null.
			if (ShowCorridor && corridor != Length.FromDistance(0))
			{
				GeometryModel3D corridorGeometryModel = new GeometryModel3D();
				SolidColorBrush brush = new SolidColorBrush(corridorColor);
				// Opacity 0.2 lets the route and terrain show through the corridor.
				brush.Opacity = 0.2;
				corridorGeometryModel.Material = MaterialHelper.CreateMaterial(brush, 100, 255, true);
				corridorGeometryModel.BackMaterial = corridorGeometryModel.Material;
				model.Children.Add(corridorGeometryModel);
			}
			Content = model;
			// Generate map metadata for the path
			Path = path;
		}
		/// <summary>
		/// Builds a point list that alternates left and right edges, offset by half the width on
		/// each side of the path, with an optional vertical shift.
		/// </summary>
		public static IList<Point3D> CreateRouteMeshPoints(Point3DCollection path, Length width, Length zOffset)
		{
			Point3DCollection leftPath = LineSegment3D.Offset(path, -width.Projected2DValue / 2);
			Point3DCollection rightPath = LineSegment3D.Offset(path, width.Projected2DValue / 2);
			var points = new List<Point3D>(leftPath.Count * 2);
			bool zOffsetEnabled = false;
			double zOffsetValue = zOffset.ElevationValue;
			if (zOffsetValue != 0)
				zOffsetEnabled = true;
			for (int i = 0; i < leftPath.Count; i++)
			{
				if (zOffsetEnabled
            )
				{
	                Point3D left = leftPath[i];
	                left.Z = left.Z + zOffsetValue;
					Point3D right = rightPath[i];
					right.Z = right.Z + zOffsetValue;
					points.Add(left);
					points.Add(right);
                }
				else
                {
					points.Add(leftPath[i]);
					points.Add(rightPath[i]);
				}
			}
			return points;
		}
		#region Methods

		private void RecreateRoute(Point3D realWorldCameraPosition, Frustum realWorldFrustum)
		{
			Point3DCollection pathLocal;
			Point3D[] sectionCentersLocal;
			double[] sectionLengthsLocal;
			// Path and its derived arrays are copied together under the lock so a concurrent Path
			// set cannot mix old and new arrays.
			lock (syncLock)
			{
				pathLocal = path;
				sectionCentersLocal = sectionCenters;
				sectionLengthsLocal = sectionLengths;
			}
			//determine mesh lod level to assign to each tube section
			byte[] sectionLevels = new byte[sectionCentersLocal.Length];

			for (int i = 0; i < sectionLevels.Length; i++)
			{
				// The distance is measured to the section's bounding sphere surface and clamped at
				// 0 when the camera is inside it.
				double distanceFromSurface = Math.Max(Point3DExtensions.DistanceTo(realWorldCameraPosition, sectionCentersLocal[i]) - sectionLengthsLocal[i] / 2 - Width.Projected2DValue / 2, 0);
				// The level grows with log2 of distance measured in units of 100 widths. For
				// example, with width 1 and distance 300, log2(4) = 2, so the level is 2.
				byte level = (byte)Math.Log(distanceFromSurface / (Width.Projected2DValue * 100) + 1, 2);

				// Levels past the table end, and sections outside the frustum, are set to the
				// blank level.
				if (level > (LevelSteps.Count() - 1))
					level = (byte)(LevelSteps.Count() - 1);
				else if (!realWorldFrustum.Intersects(new Sphere(sectionCentersLocal[i], sectionLengthsLocal[i] / 2 + Width.Projected2DValue / 2)))
					level = (byte)(LevelSteps.Count() - 1);
				sectionLevels[i] = level;
			}
			// create a polygon using lat/lon or x,y/Length units corresponding to
			// map CS/PCS
			Point3DCollection origPath = pathLocal;
			// convert to the polygon definition using width and a projection type
			// converts to Cartesian / 2D using orig path type 
			IList <Point3D> routePoints = CreateRouteMeshPoints(origPath, Width,  Length.FromElevation(0.0));
			// build to mesh
			var meshBuilder = new MeshBuilder(false, false, false);
			meshBuilder.AddPolygon(routePoints);
			// Replaces the polygon triangulation with a strip of quads over the alternating
			// left/right points.
			AddTriangles(meshBuilder.TriangleIndices, meshBuilder.Positions.Count);
			MeshGeometry3D routeMesh = meshBuilder.ToMesh(true);	
			// no corridor yet
			MeshGeometry3D corridorMesh = null;
			// if corridor, build mesh using the corridor width and a different set of points defining the polygon
			if (ShowCorridor)
			{
				MeshBuilder cbuilder = null;
				// The corridor is shifted down by 0.1 so it does not z-fight with the route
				// surface.
				IList<Point3D> corridorList = CreateRouteMeshPoints(origPath, CorridorWidth, Length.FromDistance(-0.1));
				cbuilder = new MeshBuilder(false, false, false);
				cbuilder.AddPolygon(corridorList);
				AddTriangles(cbuilder.TriangleIndices, cbuilder.Positions.Count);
				corridorMesh = cbuilder.ToMesh(true);
			}
				this.Dispatcher.Invoke(() =>
			{
				RouteModel.Geometry = routeMesh;
				if (CorridorModel != null && ShowCorridor && corridorMesh is not null)
					CorridorModel.Geometry = corridorMesh;
			});
		}
		private void AddTriangles(IList<int> tri, int count)
        {
			tri.Clear();
			// max is count - 4, so the last quad starts at count - 4 and its highest index is
			// count - 1; for 8 points quads start at i = 0, 2 and 4, using indices up to 7.
			int max = count - 4;
			for (int i = 0; i <= max; i += 2)
			{
				tri.Add(i + 2); tri.Add(i + 3); tri.Add(i + 1);
				tri.Add(i + 1); tri.Add(i); tri.Add(i + 2);
			}
		}

		protected override void ForceUpdateLevelOfDetail()
		{
			UpdateLevelOfDetail(default(Point3D), null);
		}
		/// <summary> Geo location bounds of the path tube at given index </summary>		
		public Rect3D GetBounds(int index)
		{
			// Returns the whole model's bounds when the index is out of range.
			if (index >= 0 && index < (Path.Count - 1))
			{
				var pathLocal = SubseaPath ?? Path;
				Point3D center = new Point3D(Math.Min(pathLocal[index].X, pathLocal[index + 1].X), Math.Min(pathLocal[index].Y, pathLocal[index + 1].Y), Math.Min(pathLocal[index].Z, pathLocal[index + 1].Z));
				Size3D size = (Size3D)(pathLocal[index + 1] - pathLocal[index]);
				return new Rect3D(center, size);
			}
			return Model.Bounds;
		}
		/// <summary> Geo location bounds of the path tube at given position </summary>
		public Rect3D GetBounds(Point3D p, out Point3D center, out double heading, out double tilt)
		{
			Rect3D bounds = new Rect3D();
			heading = 0;
			tilt = 0;
			center = new Point3D();
			double width = this.Width.Projected2DValue;
			int index = GetIndex(p);
			SelectedIndex = index;
			var pathLocal = SubseaPath ?? Path;
			// GetIndex returns the end index of a segment, so 0 means no segment matched, which
			// happens when there are fewer than two points.
			if ((index < 1) || (index >= pathLocal.Count))
				return Model.Bounds;
			Point3D segmentStart = pathLocal[index - 1];
			Point3D segmentEnd = pathLocal[index];
			Vector3D dir = segmentEnd - segmentStart;
			double dist = dir.Length;
			dir.Normalize();
			Size3D size = new Size3D(dist, width, 0);
			bounds = new Rect3D(segmentStart, size);
			// Centers the box's width across the segment start along Y.
			bounds.Offset(0, -width / 2, 0);
			center = segmentStart;
			// Heading in degrees from the X/Y direction of the segment. For example, dir (1,0)
			// gives -90 + 90 = 0.
			heading = -Math.Atan2(dir.X, dir.Y) * 180.0 / Math.PI + 90;
			// Tilt in degrees is positive when the segment rises. A zero-length segment divides by
			// zero here.
			tilt = Math.Asin((segmentStart.Z - segmentEnd.Z) / dist) * 180.0 / Math.PI * (-1.0);
			return bounds;
		}
		/// <summary> Index of the path segment closest to given position </summary>
		private int GetIndex(Point3D position)
		{
			int index = 0;
			double minDist = double.MaxValue;
			var pathLocal= SubseaPath ?? Path;
			// Compares only in plan view (X/Y); Z is ignored.
			for (int i = 1; i < pathLocal.Count; i++)
			{
				double dist = SegmentToPointDist(new System.Windows.Point(pathLocal[i - 1].X, pathLocal[i - 1].Y), new System.Windows.Point(pathLocal[i].X, pathLocal[i].Y), new System.Windows.Point(position.X, position.Y));
				if (dist < minDist)
				{
					minDist = dist;
					index = i;
				}
			}
			return index;
		}
		/// <summary>
		/// Distance from pt3 to segment pt1-pt2. It uses the endpoint distance when the projection
		/// falls outside the segment, and otherwise the perpendicular distance from the cross
		/// product.
		/// </summary>
		private double SegmentToPointDist(System.Windows.Point pt1, System.Windows.Point pt2, System.Windows.Point pt3)
		{
			var res = Vector.CrossProduct(pt2 - pt1, pt3 - pt1) / Math.Sqrt(Vector.Multiply(pt2 - pt1, pt2 - pt1));
			if (Vector.Multiply(pt3 - pt2, pt2 - pt1) > 0)
			{
				return Math.Sqrt(Vector.Multiply(pt2 - pt3, pt2 - pt3));
			}
			else if (Vector.Multiply(pt3 - pt1, pt1 - pt2) > 0)
			{
				return Math.Sqrt(Vector.Multiply(pt1 - pt3, pt1 - pt3));
			}
			else
			{
				return Math.Abs(res);
			}
		}
		#endregion
	}
}
