namespace Infragistics.Documents.Reports.Report
{
	/// <summary>
	/// Space kept free above and below an element, in points.
	/// </summary>
	internal class VerticalMargins
	{
		public VerticalMargins()
		{
		}

		public VerticalMargins(float top, float bottom)
		{
			Top = top;
			Bottom = bottom;
		}

		public float Top { get; set; }

		public float Bottom { get; set; }
	}
}
