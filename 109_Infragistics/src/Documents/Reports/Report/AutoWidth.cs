namespace Infragistics.Documents.Reports.Report
{
	/// <summary>
	/// A width taken from the content, up to the space there is.
	/// </summary>
	internal sealed class AutoWidth : Width
	{
		public static readonly AutoWidth Instance = new AutoWidth();

		private AutoWidth()
		{
		}

		public override WidthType Type
		{
			get { return WidthType.Auto; }
		}

		internal override float? Resolve(float available)
		{
			return null;
		}
	}
}
