namespace Infragistics.Documents.Reports.Report.Text.Blocks
{
	using System;

	/// <summary>
	/// A separator exposes only its kind: space, tab or end of line.
	/// </summary>
	internal interface ISeparator
	{
		SeparatorType Type { get; }
	}
}
