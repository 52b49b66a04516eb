/*
 * An interface that declares no members of its own.
 */
namespace Infragistics.Documents.Reports.Report.Flow
{
	internal interface IFlow
	{
	}
}
