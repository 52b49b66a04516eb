namespace Infragistics.Documents.Reports.Report
{
	/// <summary>
	/// How an element's height is worked out.
	/// </summary>
	internal enum HeightType
	{
		Fixed,
		Relative,
		Max,
		Auto,
	}

	/// <summary>
	/// The height of an element: fixed, a share of the space left, or taken from its content.
	/// </summary>
	internal abstract class Height
	{
		public abstract HeightType Type { get; }

		/// <summary>
		/// The height in points within <paramref name="available"/> points, or null when the content decides it.
		/// </summary>
		internal abstract float? Resolve(float available);
	}
}
