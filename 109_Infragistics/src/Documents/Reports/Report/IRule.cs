using Infragistics.Documents.Reports.Graphics;

namespace Infragistics.Documents.Reports.Report
{
	/// <summary>
	/// A horizontal line across the space it is given.
	/// </summary>
	internal interface IRule
	{
		Pen Pen { get; set; }
	}
}
