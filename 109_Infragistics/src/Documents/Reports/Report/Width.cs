namespace Infragistics.Documents.Reports.Report
{
	/// <summary>
	/// How an element's width is worked out.
	/// </summary>
	internal enum WidthType
	{
		Fixed,
		Relative,
		Max,
		Auto,
	}

	/// <summary>
	/// The width of an element: fixed, a share of the space it is given, or taken from its content.
	/// </summary>
	internal abstract class Width
	{
		public abstract WidthType Type { get; }

		/// <summary>
		/// The width in points within <paramref name="available"/> points, or null when the content decides it.
		/// </summary>
		internal abstract float? Resolve(float available);
	}
}
