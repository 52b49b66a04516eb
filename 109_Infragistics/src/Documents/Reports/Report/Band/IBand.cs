namespace Infragistics.Documents.Reports.Report.Band
{
	/// <summary>
	/// Container.AddBand never returns one; it throws NotSupportedException.
	/// </summary>
	internal interface IBand
	{
	}
}
