using System.Windows.Media;
using System.Windows.Media.Media3D;
using ElleVo.Maps3D.Lib3D.Controls;

namespace ElleVo.Maps3D
{
	public static partial class ModelHelper
	{
		/// <summary>
		/// Lays the tube along a new path of projected points; the tube rebuilds its mesh. Nothing
		/// happens without a tube or with fewer than two points.
		/// </summary>
		public static void MoveTube(TubeControl tube, Point3DCollection path)
		{
			if (tube == null || path == null || path.Count < 2)
			{
				return;
			}

			tube.Path = path;
		}

		/// <summary>
		/// Paints the tube, front and back, in the colour.
		/// </summary>
		public static void ChangeTubeColor(TubeControl tube, Color color)
		{
			if (tube == null)
			{
				return;
			}

			var material = new DiffuseMaterial(new SolidColorBrush(color));
			tube.UpdateMaterial(material, material);
		}
	}
}
