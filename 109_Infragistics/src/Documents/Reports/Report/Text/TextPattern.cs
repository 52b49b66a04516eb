/*
 * An internal class with no members, so it holds no state and has no behavior.
 */
namespace Infragistics.Documents.Reports.Report.Text
{
	internal class TextPattern
	{
	}
}
