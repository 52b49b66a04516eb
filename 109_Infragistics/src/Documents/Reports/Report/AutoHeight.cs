namespace Infragistics.Documents.Reports.Report
{
	/// <summary>
	/// A height taken from the content.
	/// </summary>
	internal sealed class AutoHeight : Height
	{
		public static readonly AutoHeight Instance = new AutoHeight();

		private AutoHeight()
		{
		}

		public override HeightType Type
		{
			get { return HeightType.Auto; }
		}

		internal override float? Resolve(float available)
		{
			return null;
		}
	}
}
