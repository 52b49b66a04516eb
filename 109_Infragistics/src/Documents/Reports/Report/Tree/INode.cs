/*
 * Declares one tree node with a caption, an indent, an interval, a Lines setting and a KeepSolid
 * flag. AddNode appends a child node and returns it, so deeper levels are built by calling AddNode
 * on the returned node.
 */
namespace Infragistics.Documents.Reports.Report.Tree
{
	using Infragistics.Documents;
	using Infragistics.Documents.Reports;
	using Infragistics.Documents.Reports.Report;
	using Infragistics.Documents.Reports.Graphics;

	internal interface INode
	{
		ICaption Caption { get; }

		float Indent { get; set; }
		float Interval { get; set; }

		Lines Lines { get; set; }

		bool KeepSolid { get; set; }


		INode AddNode();

		object Parent { get; }
	}
}
