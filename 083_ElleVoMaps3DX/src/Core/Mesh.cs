/*
 * Holds one triangle mesh's positions, indexes, normals, material and bounds, all set only in the
 * constructor; texture coordinates stay settable afterwards.
 */
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace ElleVo.Maps3DX.Core
{
	public class Mesh
	{
		public Mesh(Point3DCollection positions, Int32Collection triangleIndexes,
		            Vector3DCollection normals, Material material, Rect3D? bounds = null)
		{
			Positions = positions;
			TriangleIndexes = triangleIndexes;
			Normals = normals;
			Material = material;
			// A null bounds becomes the default Rect3D, a zero-size box at the origin, not
			// Rect3D.Empty.
			Bounds = bounds ?? new Rect3D();

			// Freezing makes each supplied WPF object read-only and usable across threads; nulls
			// are skipped, and TextureCoordinates is not frozen.
			if (Positions != null) Positions.Freeze();
			if (TriangleIndexes != null) TriangleIndexes.Freeze();
			if (Normals != null) Normals.Freeze();
			if (Material != null) Material.Freeze();
		}

		public Point3DCollection Positions { get; private set; }

		/// <summary>
		/// Gets or sets TexturenCoordinates to be used with the Material in this object
		/// </summary>
		public PointCollection TextureCoordinates { get; set; }
		public Int32Collection TriangleIndexes { get; private set; }
		public Vector3DCollection Normals { get; private set; }
		public Material Material { get; private set; }
		public Rect3D Bounds { get; private set; }
	}
}
