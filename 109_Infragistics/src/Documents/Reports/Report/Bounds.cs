namespace Infragistics.Documents.Reports.Report
{
	/// <summary>
	/// The least and the greatest width an element can take.
	/// </summary>
	internal struct Bounds
	{
		public Bounds(float min, float max)
		{
			Min = min;
			Max = max;
		}

		public float Min;

		public float Max;
	}
}
