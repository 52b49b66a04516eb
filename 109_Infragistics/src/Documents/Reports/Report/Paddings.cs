namespace Infragistics.Documents.Reports.Report
{
	/// <summary>
	/// Space between an element's border and its content, in points.
	/// </summary>
	internal class Paddings
	{
		public float Left { get; set; }

		public float Top { get; set; }

		public float Right { get; set; }

		public float Bottom { get; set; }
	}
}
