namespace Infragistics.Documents.Reports.Report.Projection
{
	/// <summary>
	/// The rectangle of a composition that content is laid out in, in points.
	/// </summary>
	internal class Scene
	{
		public float Left;

		public float Top;

		public float Width;

		public float Height;

		public Scene Clone()
		{
			return (Scene)MemberwiseClone();
		}
	}
}
