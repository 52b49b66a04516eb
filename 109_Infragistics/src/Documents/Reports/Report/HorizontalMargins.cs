namespace Infragistics.Documents.Reports.Report
{
	/// <summary>
	/// Space kept free left and right of an element, in points.
	/// </summary>
	internal class HorizontalMargins
	{
		public HorizontalMargins()
		{
		}

		public HorizontalMargins(float left, float right)
		{
			Left = left;
			Right = right;
		}

		public float Left { get; set; }

		public float Right { get; set; }
	}
}
