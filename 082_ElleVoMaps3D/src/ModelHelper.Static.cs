using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using ElleVo.Common.Units;
using ElleVo.Maps3D.Lib3D.Controls;
using ElleVo.Maps3D.Lib3D.Core;
using ElleVo.Maps3D.Lib3D.Models;
using HelixToolkit.Wpf;

namespace ElleVo.Maps3D
{
	public static partial class ModelHelper
	{
		/// <summary>
		/// A fixed (not level-of-detail) pipe of the given diameter along a path given relative to
		/// the model's origin, as one mesh with the tube's cross-section rings joined by quads.
		/// Null with fewer than two points.
		/// </summary>
		public static Model CreateStaticPipe(string name, Point3DCollection path, Length diameter, Material material)
		{
			if (path == null || path.Count < 2)
			{
				return null;
			}

			const int sections = TubeControl.NumberOfSections;
			var positions = TubeControl.CreateTubeMeshPoints(path, diameter.Projected2DValue, new Vector3D());
			var indices = new Int32Collection();
			for (int i = 0; i < path.Count - 1; i++)
			{
				for (int z = 0; z < sections; z++)
				{
					int i1 = i * sections + z;
					int i2 = i * sections + (z + 1) % sections;
					int j1 = (i + 1) * sections + z;
					int j2 = (i + 1) * sections + (z + 1) % sections;
					indices.Add(i1); indices.Add(j1); indices.Add(i2);
					indices.Add(i2); indices.Add(j1); indices.Add(j2);
				}
			}

			var normals = new Vector3DCollection();
			for (int i = 0; i < path.Count; i++)
			{
				for (int z = 0; z < sections; z++)
				{
					var normal = positions[i * sections + z] - path[i];
					normal.Normalize();
					normals.Add(normal);
				}
			}

			var mesh = new Mesh(positions, indices, normals, material);
			return new Model(new ReadOnlyCollection<Mesh>(new List<Mesh> { mesh }));
		}

		/// <summary>
		/// A plain sphere of the given diameter and colour, centred on the origin, as a visual.
		/// </summary>
		public static ModelVisual3D CreateSphere(Length diameter, Color color)
		{
			var builder = new MeshBuilder(true, false);
			builder.AddSphere(new Point3D(), diameter.Projected2DValue / 2, 20, 10);
			var material = new DiffuseMaterial(new SolidColorBrush(color));
			return new ModelVisual3D { Content = new GeometryModel3D(builder.ToMesh(), material) };
		}
	}
}
