namespace Infragistics.Documents.Reports.Report
{
	/// <summary>
	/// A height of a set number of points.
	/// </summary>
	internal class FixedHeight : Height
	{
		public FixedHeight(float value)
		{
			Value = value;
		}

		public float Value { get; }

		public override HeightType Type
		{
			get { return HeightType.Fixed; }
		}

		internal override float? Resolve(float available)
		{
			return Value;
		}
	}
}
