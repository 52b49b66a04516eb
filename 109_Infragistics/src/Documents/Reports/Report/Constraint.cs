namespace Infragistics.Documents.Reports.Report
{
	/// <summary>
	/// Keeps a size between a least and a greatest value.
	/// </summary>
	internal class Constraint
	{
		public Constraint(float min, float max)
		{
			Min = min;
			Max = max;
		}

		public float Min { get; }

		public float Max { get; }

		/// <summary>
		/// The value clamped to [Min, Max]; for example 300 with 50..200 gives 200.
		/// </summary>
		public float Apply(float value)
		{
			if (value < Min)
			{
				return Min;
			}

			return value > Max ? Max : value;
		}
	}
}
