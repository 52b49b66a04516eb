namespace Infragistics.Documents.Reports.Report
{
	/// <summary>
	/// A height given as a percentage of the height left, optionally kept within a constraint.
	/// </summary>
	internal class RelativeHeight : Height
	{
		public RelativeHeight(float value)
		{
			Value = value;
		}

		public RelativeHeight(float value, Constraint constraint)
		{
			Value = value;
			Constraint = constraint;
		}

		/// <summary>
		/// The percentage, 100 being all of the height left.
		/// </summary>
		public float Value { get; }

		public Constraint Constraint { get; set; }

		public override HeightType Type
		{
			get { return HeightType.Relative; }
		}

		internal override float? Resolve(float available)
		{
			float height = available * Value / 100;
			return Constraint != null ? Constraint.Apply(height) : height;
		}
	}
}
