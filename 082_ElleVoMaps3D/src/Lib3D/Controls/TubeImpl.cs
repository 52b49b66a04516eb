namespace ElleVo.Maps3D.Lib3D.Controls
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows;
	using System.Windows.Media;
	using System.Windows.Media.Media3D;
	using System.Windows.Threading;
	using ElleVo.Maps3D.Lib3D.Core;

	/// <summary>
	/// represents TubeControlEx internal tube
	/// </summary>
	internal class TubeImpl
	{
		/// <summary>
		/// The number sections.
		/// </summary>
		private const int NumberOfSections = 12;

		/// <summary>
		/// The least detailed level index. Blank tube when LoD is this value or above.
		/// </summary>
		private const byte BlankLevelIndex = 7;

		/// <summary>
		/// The level steps. Steps between sections for each level index.
		/// </summary>
		private static readonly int[] LevelSteps = new[] { 1, 2 }.Concat(Enumerable.Repeat(4, 5)).Concat(new[] { -1 }).ToArray();

		/// <summary>
		/// The sync lock.
		/// </summary>
		private readonly object syncLock = new object();

		/// <summary>
		/// Path points
		/// </summary>
		private IList<Point3D> points;

		/// <summary>
		/// The section centers.
		/// </summary>
		private Point3D[] sectionCenters;

		/// <summary>
		/// The section lengths.
		/// </summary>
		private double[] sectionLengths;

		/// <summary>
		/// The local origin in world coordinates. Used for precision problems.
		/// </summary>
		private Vector3D origin;

		/// <summary>
		/// The mesh geometry3 d.
		/// </summary>
		private readonly MeshGeometry3D meshGeometry3D;

		/// <summary>
		/// The material.
		/// </summary>
		private Material material;

		// Set when LOD is calculated

		/// <summary>
		/// The camera position.
		/// </summary>
		private Point3D cameraPosition;

		/// <summary>
		/// The frustum.
		/// </summary>
		private Frustum frustum;

		/// <summary>
		/// The dispatcher.
		/// </summary>
		private readonly Dispatcher dispatcher;

		/// <summary>
		/// Set when the mesh was cleared while hidden, so the next update rebuilds it.
		/// </summary>
		private bool meshCleared;

		/// <summary>
		/// Initializes a new instance of the <see cref="TubeImpl"/> class.
		/// </summary>
		public TubeImpl()
		{
			// The mesh is created once and its Positions and TriangleIndices are replaced on the
			// dispatcher thread, so Model3D keeps pointing at the same geometry.
			this.meshGeometry3D = new MeshGeometry3D();

			this.Model3D = new GeometryModel3D
					{
						Geometry = this.meshGeometry3D,
						Material = this.Material
					};

			this.IsVisible = true;
			this.Diameter = 1;

			// Captured here so the mesh is always written on the thread that built it, even when
			// the level of detail is computed on another thread.
			this.dispatcher = Dispatcher.CurrentDispatcher;
		}

		/// <summary>
		/// Gets Model3D.
		/// </summary>
		public GeometryModel3D Model3D { get; }

		/// <summary>
		/// Gets or sets Material.
		/// </summary>
		public Material Material
		{
			get => this.material;
			set
			{
				// Skips reassignment when the same material is set again, so the model's material
				// properties are not touched needlessly.
				if (this.material == value)
				{
					return;
				}

				this.material = value;

				// Both faces get the material so the tube stays visible when the camera sees its
				// inside.
				this.Model3D.Material = this.material;
				this.Model3D.BackMaterial = this.material;
			}
		}

		/// <summary>
		/// Gets or sets Diameter.
		/// </summary>
		public double Diameter { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether IsVisible.
		/// </summary>
		public bool IsVisible { get; set; }

		/// <summary>
		/// Updates the path.
		/// </summary>
		/// <param name="path">The path.</param>
		/// <param name="pathOrigin">The path origin.</param>
		public void UpdatePath(IList<Point3D> path, Vector3D pathOrigin)
		{
			// A path of N points has N-1 sections; an empty path gives zero sections rather than a
			// negative array length.
			var centers = new Point3D[path.Count > 0 ? path.Count - 1 : 0];
			var lengths = new double[centers.Length];
			for (var i = 0; i < centers.Length; i++)
			{
				centers[i] = new Point3D((path[i].X + path[i + 1].X) / 2, (path[i].Y + path[i + 1].Y) / 2, (path[i].Z + path[i + 1].Z) / 2);
				var dx = path[i].X - path[i + 1].X;
				var dy = path[i].Y - path[i + 1].Y;
				var dz = path[i].Z - path[i + 1].Z;
				lengths[i] = Math.Sqrt((dx * dx) + (dy * dy) + (dz * dz));
			}

			// All four fields are swapped together under the lock so RecreateTube never sees
			// points from one path with centers from another.
			lock (this.syncLock)
			{
				this.origin = pathOrigin;
				this.points = path;
				this.sectionCenters = centers;
				this.sectionLengths = lengths;
			}

			// A zero camera and null frustum keep the last camera state but force a rebuild if a
			// frustum was ever set, so the new path appears.
			this.UpdateLevelOfDetail(new Point3D(), null);
		}

		/// <summary>
		/// Updates the level of detail.
		/// </summary>
		/// <param name="cameraPositionLocal">The camera position local.</param>
		/// <param name="frustumLocal">The frustum local.</param>
		public void UpdateLevelOfDetail(Point3D cameraPositionLocal, Frustum frustumLocal)
		{
			if (!this.IsVisible)
			{
				// Invoke blocks until the UI thread clears the mesh; null positions and indices
				// draw nothing.
				this.dispatcher.Invoke(
					() =>
						{
							this.meshGeometry3D.Positions = null;
							this.meshGeometry3D.TriangleIndices = null;
						});
				this.meshCleared = true;
				return;
			}

			// Check if recalculation is needed
			if (!this.meshCleared && this.cameraPosition == cameraPositionLocal && this.frustum == frustumLocal)
			{
				return;
			}

			// A null frustum means "rebuild with the last known view", so the stored camera and
			// frustum are only replaced by a real frustum.
			if (frustumLocal != null)
			{
				this.cameraPosition = cameraPositionLocal;
				this.frustum = frustumLocal;
			}

			// Until a frustum has arrived once there is no view to measure against, so nothing is
			// drawn.
			if (this.frustum == null)
			{
				return;
			}

			// Tube controls (unlike most regular visuals) don't have world origin equal to model origin (zero)
			// therefore we need to add model origin position to camera position before comparing it to model coordinates
			var realWorldCameraPosition = this.cameraPosition + this.origin;

			// Same for frustum: world coordinates = model origin + local coordinates
			var realWorldFrustum = new Frustum(this.frustum, this.origin);
			this.meshCleared = false;

			this.RecreateTube(realWorldCameraPosition, realWorldFrustum);
		}

		/// <summary>
		/// Recreates the tube.
		/// </summary>
		/// <param name="realWorldCameraPosition">The real world camera position.</param>
		/// <param name="realWorldFrustum">The real world frustum.</param>
		private void RecreateTube(Point3D realWorldCameraPosition, Frustum realWorldFrustum)
		{
			// Copy current state in case another thread changes it while we are busy

			IList<Point3D> p;
			// Local copies taken under the lock keep the arrays consistent for the whole rebuild.
			Point3D[] c;
			double[] l;

			lock (this.syncLock)
			{
				p = this.points;
				c = this.sectionCenters;
				l = this.sectionLengths;
			}

			// Calculate levels of detail for each segment
			var lods = new byte[c.Length];
			for (var i = 0; i < lods.Length; i++)
			{
				// Level is log2 of the gap between camera and section surface in units of 100
				// diameters, plus one. Example: diameter 1, gap 300 gives log2(4) = 2, so every
				// second ring vertex is used.
				var d = realWorldCameraPosition.DistanceTo(c[i]);
				var lod = (byte)Math.Log(
					Math.Max(d - l[i] / 2 - this.Diameter / 2, 0) / (this.Diameter * 100) + 1,
					2);

				// Levels past the last entry in LevelSteps would index out of range, so they clamp
				// to the blank level.
				if (lod > BlankLevelIndex)
				{
					lod = BlankLevelIndex;
				}
				else if (!realWorldFrustum.Intersects(new Sphere(c[i], l[i] / 2 + this.Diameter / 2)))
				{
					// Object is outside frustum
					lod = BlankLevelIndex;
				}

				// Levels 0 to 6 step 1, 2, then 4 around the 12-vertex ring; level 7 maps to -1
				// and emits no triangles.
				lods[i] = lod;
			}

			// Positions are always built for every point, even for blank sections, so vertex
			// indices stay at point index times NumberOfSections.
			var meshPoints = TubeControl.CreateTubeMeshPoints(p, this.Diameter, this.origin);
			var meshTriangleIndices = new Int32Collection();

			for (var i = 0; i < p.Count - 1; i++)
			{
				// The step must divide NumberOfSections (1, 2 and 4 all divide 12) so the ring
				// closes exactly with the modulo wrap.
				var n = LevelSteps[lods[i]];
				if (n >= 0)
				{
					for (var k = 0; k < NumberOfSections; /* k is increased inside */)
					{
						// Each quad joins ring vertex k and k+n on point i to the same two on
						// point i+1, split into two triangles with consistent winding.
						var i00 = (i * NumberOfSections) + k;
						var i01 = (i * NumberOfSections) + ((k + n) % NumberOfSections);
						var i10 = ((i + 1) * NumberOfSections) + k;
						var i11 = ((i + 1) * NumberOfSections) + ((k + n) % NumberOfSections);
						meshTriangleIndices.Add(i00);
						meshTriangleIndices.Add(i10);
						meshTriangleIndices.Add(i01);
						meshTriangleIndices.Add(i01);
						meshTriangleIndices.Add(i10);
						meshTriangleIndices.Add(i11);

						k += n;
					}
				}
			}

			// Frozen so the collection built off the UI thread can be handed to the dispatcher
			// thread.
			meshTriangleIndices.Freeze();

			this.dispatcher.Invoke(() =>
			{
				this.meshGeometry3D.Positions = meshPoints;
				this.meshGeometry3D.TriangleIndices = meshTriangleIndices;
			});
		}
	}
}
