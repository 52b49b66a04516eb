/*
 * Declares a tree whose nodes hang from the read-only Root and are added through INode.AddNode.
 * The tree itself adds sizing, box styling, a KeepSolid flag, pattern application and Measure.
 */
namespace Infragistics.Documents.Reports.Report.Tree
{
	using Infragistics.Documents;
	using Infragistics.Documents.Reports;
	using Infragistics.Documents.Reports.Report;
	using Infragistics.Documents.Reports.Graphics;

	internal interface ITree
	{
		INode Root { get; }

		Width Width { get; set; }
		Height Height { get; set; }

		Borders Borders { get; set; }
		Margins Margins { get; set; }
		Paddings Paddings { get; set; }

		Background Background { get; set; }

		bool KeepSolid { get; set; }

		void ApplyPattern(TreePattern pattern);
        Size Measure();

		object Parent { get; }
	}
}
