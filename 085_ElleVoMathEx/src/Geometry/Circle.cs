/*
 * Holds a circle's centre and radius, which cannot change after construction. ToString prints each
 * value to five decimals.
 */
namespace ElleVo.MathEx.Geometry
{
	public class Circle
	{
		public Circle(double xc, double yc, double radius)
		{
			CenterX = xc;
			CenterY = yc;
			Radius = radius;
		}

		public double CenterX { get; }
		public double CenterY { get; }
		public double Radius { get; }

		/// <summary>
		/// to string
		/// </summary>
		/// <returns>To string</returns>
		public override string ToString()
		{
			return $"({CenterX:N5},{CenterY:N5}) | {Radius:N5}";
		}
	}
}
