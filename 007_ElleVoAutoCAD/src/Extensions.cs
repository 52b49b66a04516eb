/*
 * Drops the Z coordinate to turn an AutoCAD Point3d into a WPF Point.
 */
using System.Windows;

namespace ElleVo.AutoCAD
{
	internal static class Extensions
	{
		public static Point ToPoint(this Autodesk.AutoCAD.Geometry.Point3d p3d) => new Point(p3d.X, p3d.Y);
	}
}
