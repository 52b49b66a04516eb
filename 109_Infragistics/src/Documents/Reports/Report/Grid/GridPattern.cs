/*
 * A class with no members; Grid.ApplyPattern accepts one and throws NotSupportedException.
 */
namespace Infragistics.Documents.Reports.Report.Grid
{
	internal class GridPattern
	{
	}
}
