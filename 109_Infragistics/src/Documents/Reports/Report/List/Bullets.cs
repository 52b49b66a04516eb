/*
 * A class that declares no members of its own.
 */
namespace Infragistics.Documents.Reports.Report.List
{
	internal class Bullets
	{
	}
}
