/*
 * An interface with no members of its own to implement.
 */
namespace Infragistics.Documents.Reports.Report
{
	internal interface IStretcher
	{
	}
}
