/*
 * A class with no members of its own to hold.
 */
namespace Infragistics.Documents.Reports.Report
{
	internal class Lines
	{
	}
}
