/*
 * Declares an empty type with no members, holding no settings.
 */
namespace Infragistics.Documents.Reports.Report.Text
{
	internal class Tabs
	{
	}
}
