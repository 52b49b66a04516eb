/*
 * Converts WPF points and brushes into AutoCAD geometry and color values, placing 2D points on the
 * Z=0 plane, and filters strings down to the characters kept in layer names.
 */
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;


namespace ElleVo.AutoCAD
{
	internal static class AutoCadExtensions
	{
		public static Point3d ToPoint3d(this Point point)
		{
			var retVal = new Point3d(point.X, point.Y, 0);

			return retVal;
		}

		public static Vector3d ToVector3d(this Point point)
		{
			var retVal = new Vector3d(point.X, point.Y, 0);

			return retVal;
		}
		public static Autodesk.AutoCAD.Colors.Color ToColor(this System.Windows.Media.SolidColorBrush brush)
		{
			// A null brush maps to a by-layer color, so the entity takes its layer's color.
			var retVal = !ReferenceEquals(brush, null) ?
				Autodesk.AutoCAD.Colors.Color.FromColor(brush.Color) :
				Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByLayer, 256);

			return retVal;
		}


		public static string MakeValidLayerName(this string str)
		{
			// Keeps letters, digits, $, - and _ and drops everything else, so "Wall 1/A" becomes
			// "Wall1A". A string with none of these yields an empty name, and a null string
			// throws.
			var sb = new StringBuilder(str.Length);

			foreach (var c in str)
			{
				if (char.IsLetterOrDigit(c))
				{
					sb.Append(c);
				}
				else if (c == '$')
				{
					sb.Append(c);
				}
				else if (c == '-')
				{
					sb.Append(c);
				}
				else if (c == '_')
				{
					sb.Append(c);
				}
			}

			var retVal = sb.ToString();
			return retVal;
		}
	}
}
