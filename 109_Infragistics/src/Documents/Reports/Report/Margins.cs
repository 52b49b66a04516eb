namespace Infragistics.Documents.Reports.Report
{
	/// <summary>
	/// Space kept free around an element, in points.
	/// </summary>
	internal class Margins
	{
		public Margins()
		{
		}

		public Margins(float left, float right, float top, float bottom)
		{
			Left = left;
			Right = right;
			Top = top;
			Bottom = bottom;
		}

		public float Left { get; set; }

		public float Right { get; set; }

		public float Top { get; set; }

		public float Bottom { get; set; }
	}
}
