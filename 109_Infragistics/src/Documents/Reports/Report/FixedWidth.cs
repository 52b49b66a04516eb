namespace Infragistics.Documents.Reports.Report
{
	/// <summary>
	/// A width of a set number of points.
	/// </summary>
	internal class FixedWidth : Width
	{
		public FixedWidth(float value)
		{
			Value = value;
		}

		public float Value { get; }

		public override WidthType Type
		{
			get { return WidthType.Fixed; }
		}

		internal override float? Resolve(float available)
		{
			return Value;
		}
	}
}
