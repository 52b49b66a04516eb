/*
 * Kinds of element; Element.Type returns one, and Grid and Group return their own.
 */
namespace Infragistics.Documents.Reports.Report
{
	internal enum ElementType
	{
		Section,
		Site,
		Group,
		Text,
		Image,
		Rule,
		Grid,
		Table,
		TableRow,
		TableHeader,
		TableFooter,
		TableDivider,
		TableCell,
	}
}
