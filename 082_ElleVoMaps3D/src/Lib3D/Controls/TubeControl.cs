using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using System.Windows.Media;
using HelixToolkit.Wpf;
using ElleVo.Maps3D.Lib3D.Core;
using ElleVo.Maps3D.Models;

namespace ElleVo.Maps3D.Lib3D.Controls
{
	/// <summary> A 3D feature with a tubular shape (cylindrical)
	/// that models an undersea pipeline, well-bore track, or an unsea sampling tube </summary>
	public class TubeControl : LodControlBase
	{
		private readonly object syncLock = new object();
		private readonly MeshGeometry3D meshGeometry;
		internal const int NumberOfSections = 12;
		private const byte BlankLevelIndex = 7; //level index that is blank

		private static readonly int[] LevelSteps = new int[] { 1, 2, 4, 4, 4, 4, 4, -1 }.ToArray();

		#region Properties
		private Point3D cameraPosition;
		private Frustum frustum;

		private IList<Point3D> path;

		/// <summary> Path description for the pipeline </summary>
		public IList<Point3D> Path
		{
			get { return path; }
			set
			{
				lock (syncLock)
				{
					if (path == value)
						return;
					path = value;
					(path as System.Windows.Freezable)?.Freeze();
					if (path.Count > 0)
					{
						// Origin and Transform move only when the new start point is more than 100
						// units (squared distance above 10000) from the current Origin.
						if ((path[0] - Origin).LengthSquared > 10000)
						{
							Origin = path[0];
							Transform = new TranslateTransform3D(
								Origin - new Point3D(-Map3D.ProjectCenter.OffsetX, -Map3D.ProjectCenter.OffsetY, -Map3D.ProjectCenter.OffsetZ));
						}
					}
					sectionCenters = new Point3D[path.Count > 0 ? path.Count - 1 : 0];
					sectionLengths = new double[sectionCenters.Length];
					for (int i = 0; i < sectionCenters.Length; i++)
					{
						sectionCenters[i] = new Point3D((path[i].X + path[i + 1].X) / 2, (path[i].Y + path[i + 1].Y) / 2, (path[i].Z + path[i + 1].Z) / 2);
						double dx = path[i].X - path[i + 1].X;
						double dy = path[i].Y - path[i + 1].Y;
						double dz = path[i].Z - path[i + 1].Z;
						sectionLengths[i] = Math.Sqrt(dx * dx + dy * dy + dz * dz);
					}
					ForceUpdateLevelOfDetail();
				}
			}
		}
		/// <summary> Diameter of the pipeline, in meters.</summary>
		public double Diameter { get; set; }

		/// <summary> Material and texture to render the pipeline surface </summary>
		public Material Material { get; private set; }

		/// <summary> Native start point of the original pipeline path data, in Native lat, lon, alt </summary>
		public Point3D Origin { get; private set; }
        #endregion

        private Point3D[] sectionCenters;
		private double[] sectionLengths;

		/// <summary> Updates the color brush being used to paint the pipeline.
		/// For example, during a color bar update from the alongpath data extraction. </summary>
		public void UpdateMaterialBrush(SolidColorBrush value)
        {
			DiffuseMaterial dMaterial = this.Material as DiffuseMaterial; // uses brush to paint
            if (dMaterial == null)
				return;
			SolidColorBrush dMatBrush = dMaterial.Brush as SolidColorBrush;
            if (dMatBrush == null) 
				return;
			if (dMatBrush.Color != value.Color)
			{
				// No need to update the model
				dMaterial.Brush = value;
			}
		}


		/// <summary> Constructor for pipeline </summary>
		public TubeControl(string name, Point3DCollection path, double diameter, Material material, Map3D map3D) : base(name, map3D)
		{
			this.Diameter = diameter;
			this.Material = material;
			this.Origin = path.Count > 0 ? path[0] : new Point3D();
			Transform = new TranslateTransform3D(
				Origin - new Point3D(-Map3D.ProjectCenter.OffsetX, -Map3D.ProjectCenter.OffsetY, -Map3D.ProjectCenter.OffsetZ));
			meshGeometry = new MeshGeometry3D();
			GeometryModel3D model;
			model = new GeometryModel3D(meshGeometry, this.Material) { BackMaterial = this.Material};
			this.Content = model;
			// Generate path
			this.Path = path;
		}


		protected override void ForceUpdateLevelOfDetail()
		{
			UpdateLevelOfDetail(default(Point3D), null);
		}

		//needed for vectors that are not being recreated due to level check (hence the cam position)
		public override void UpdateLevelOfDetail(Point3D cameraPositionLocal, Frustum frustumLocal)
		{
			if (!IsVisible)
			{
				this.Dispatcher.Invoke(() =>
				{
					meshGeometry.Positions = null;
					meshGeometry.TriangleIndices = null;
					return;
				});
				return;
			}
			if (cameraPosition == cameraPositionLocal && frustum == frustumLocal)
				return;
			if (frustumLocal is not null)
			{
				cameraPosition = cameraPositionLocal;
				frustum = frustumLocal;
			}
			// Ensure first render has complete data
			if (frustum is null)
				return;
			Point3D realWorldCameraPosition = cameraPosition + Origin.ToVector3D();
			Frustum realWorldFrustum = new Frustum(frustum, Origin.ToVector3D());

			RecreateTube(realWorldCameraPosition, realWorldFrustum);
		}


		//modifies values of materials to new assigned values
		public void UpdateMaterial(Material material, Material backMaterial)
        {
			if (Content is GeometryModel3D model)
			{
				model.Material = material;
				model.BackMaterial = backMaterial;
			}
        }

		private void RecreateTube(Point3D realWorldCameraPositionLocal, Frustum realWorldFrustumLocal)
        {
			IList<Point3D> currPathLocal;
			Point3D[] sectionCentersLocal;
			double[] sectionLengthsLocal;
			lock (syncLock)
			{
				currPathLocal = path;
				sectionCentersLocal = sectionCenters;
				sectionLengthsLocal = sectionLengths;
			}
			//determine mesh lod level to assign to each tube section
			byte[] sectionLevels = new byte[sectionCentersLocal.Length];
			for (int i = 0; i < sectionLevels.Length; i++)
			{
				double distanceFromSurface = Math.Max(Point3DExtensions.DistanceTo(realWorldCameraPositionLocal, sectionCentersLocal[i]) - sectionLengthsLocal[i] / 2 - Diameter / 2, 0);
				// Same distance-to-level rule as for routes, using units of 100 diameters.
				byte level = (byte)Math.Log(distanceFromSurface / (Diameter * 100) + 1, 2);
				if (level > (LevelSteps.Count() - 1))
					level = (byte)(LevelSteps.Count() - 1);
				else if (!realWorldFrustumLocal.Intersects(new Sphere(sectionCentersLocal[i], sectionLengthsLocal[i] / 2 + Diameter / 2)))
					level = (byte)(LevelSteps.Count() - 1);
				sectionLevels[i] = level;
			}
			Point3DCollection meshPoints = CreateTubeMeshPoints(currPathLocal, Diameter, Origin.ToVector3D());
			Int32Collection meshTriangleIndices = new Int32Collection();
			// Ring i holds NumberOfSections points starting at index i * NumberOfSections, so
			// section i joins ring i to ring i + 1.
			for (int i = 0; i < currPathLocal.Count - 1; i++)
			{
				//using point cloud
				var level = sectionLevels[i];
				var levelStep = LevelSteps[level];
				//if the section has a level, copy the triangle indices in
				if (levelStep >= 0)
				{
					//start section for dimension around section
					for (int z = 0; z < NumberOfSections; z += levelStep)
					{
						int i1 = i * NumberOfSections + z;
						// The modulo closes the ring. With step 4 and 12 points, the quads use
						// points 0-4, 4-8 and 8-0.
						int i2 = i * NumberOfSections + ((z + levelStep) % NumberOfSections);

						int j1 = (i + 1) * NumberOfSections + z;
						int j2 = (i + 1) * NumberOfSections + ((z + levelStep) % NumberOfSections);

						meshTriangleIndices.Add(i1);
						meshTriangleIndices.Add(j1);
						meshTriangleIndices.Add(i2);

						meshTriangleIndices.Add(i2);
						meshTriangleIndices.Add(j1);
						meshTriangleIndices.Add(j2);
					}
				}
			}
			meshTriangleIndices.Freeze();
			this.Dispatcher.Invoke(() =>
			{
				meshGeometry.Positions = meshPoints;
				meshGeometry.TriangleIndices = meshTriangleIndices;
			});
		}

		/// <summary> Creates the mesh for a tube along the provided centerline path with the given diameter </summary>
		public static Point3DCollection CreateTubeMeshPoints(IList<Point3D> path, double diameter, Vector3D origin)
		{
			// Create a circle as the cross-section of the tube
			Point3DCollection points = new Point3DCollection();
			double radius = diameter / 2;
			IList<System.Windows.Point> circle2D = MeshBuilder.GetCircle(NumberOfSections, false);
			PointCollection pts2D = new PointCollection();
			for (int i = 0; i < NumberOfSections; i++)
				pts2D.Add(new System.Windows.Point(circle2D[i].X * radius, circle2D[i].Y * radius));
			// Create cross products from cylinder path for create tube
			int count1 = path.Count;
			int count2 = pts2D.Count;
			if (count1 >= 2 && count2 >= 2)
			{
				Vector3D dir = path[1] - path[0];
				// Starts the frame with the X axis. A first segment parallel to X gives a zero
				// cross product, so the Y axis is used instead.
				Vector3D v = new Vector3D(1.0, 0.0, 0.0);
				Vector3D b = Vector3D.CrossProduct(dir, v);
				if (b.LengthSquared == 0)
				{
					v = new Vector3D(0.0, 1.0, 0.0);
					b = Vector3D.CrossProduct(dir, v);
				}
				b.Normalize();
				v.Normalize();
				for (int i = 0; i < count1; i++)
				{
					// End points use their single neighbouring segment; inner points use the
					// direction from the previous point to the next.
					int i0 = i > 0 ? i - 1 : i;
					int i1 = i + 1 < count1 ? i + 1 : i;
					dir = path[i1] - path[i0];
					// Carrying b from ring to ring keeps the cross-section frame from twisting
					// along the path.
					v = Vector3D.CrossProduct(b, dir);
					b = Vector3D.CrossProduct(dir, v);
					b.Normalize();
					v.Normalize();
					for (int j = 0; j < count2; j++)
					{
						double x = pts2D[j].X;
						double y = pts2D[j].Y;
						Vector3D delta = x * v + y * b;
						Point3D p = path[i] + delta;
						// Points are stored relative to the origin to keep coordinates small for
						// rendering.
						points.Add(p - origin);
					}
				}
			}
			points.Freeze();
			return points;
		}
    }
}
