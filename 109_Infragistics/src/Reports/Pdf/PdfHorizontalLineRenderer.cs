/*
 * Draws a report HorizontalLine on the PDF or XPS surface as a centered group holding one rule.
 * BeginRender places the group directly on the current root when the line's parent is the current
 * section, or inside the parent's recorded grid cell, and then applies the size and pen. EndRender
 * adds nothing.
 */
using Infragistics.Documents.Reports.Graphics;
using Infragistics.Documents.Reports.Report;
using Infragistics.Reports.Engine;
using Infragistics.Reports.Instance;
using InternalFontStyle = Infragistics.Documents.Reports.Graphics.FontStyle;
using InternalColor = Infragistics.Documents.Reports.Graphics.Color;

namespace Infragistics.Reports.Pdf
{
	[ItemRenderer(
		Platform = new string[] { PdfDocument.Pdf, PdfDocument.Xps },
		ReportItemType = typeof(HorizontalLine))]
	internal class PdfHorizontalLineRenderer : IReportItemRenderer
	{
		public RenderResult BeginRender(
			IRenderableElementRenderer document,
			IRenderableElement element)
		{
			PdfDocument pdfDocument = document as PdfDocument;
			HorizontalLine line = element as HorizontalLine;

			// Fails when the surface is not a PdfDocument or the element is not a HorizontalLine.
			if (pdfDocument == null || line == null)
				return RenderResult.RenderFailed;

			IGroup group;

			// Grid adds one more level of rendering, which messes
			// the calculations for placement to upper levels.
			if (line.Parent == pdfDocument.CurrentSection)
				group = pdfDocument.CurrentRoot.AddGroup((float)line.PositionXInPt, (float)line.PositionYInPt);
			else
			{
				var gridCell = default(Infragistics.Documents.Reports.Report.Grid.IGridCell);

				object cell;
				if (line.Parent != null &&
					pdfDocument.RenderedElements.TryGetValue(line.Parent, out cell))
				{
					gridCell = cell as Infragistics.Documents.Reports.Report.Grid.IGridCell;
				}

				// Inside a grid cell the group takes no position, and the cell itself is centered
				// instead.
				group =
					gridCell == null ?
						pdfDocument.CurrentRoot.AddGroup((float)line.PositionXInPt, (float)line.PositionYInPt) :
						gridCell.AddGroup();

				if (gridCell != null)
				{
					gridCell.Alignment.Vertical = PdfDocument.GetVerticalAlignment(VerticalAlign.Middle);
					gridCell.Alignment.Horizontal = PdfDocument.GetHorizontalAlignment(TextAlign.Center);
				}
			}

			group.Alignment.Vertical = PdfDocument.GetVerticalAlignment(VerticalAlign.Middle);
			group.Alignment.Horizontal = PdfDocument.GetHorizontalAlignment(TextAlign.Center);

			// A zero height or width leaves that dimension of the group unset.
			if (line.HeightInPt != 0)
				group.Height = new FixedHeight((float)line.HeightInPt);

			if (line.WidthInPt != 0)
				group.Width = new FixedWidth((float)line.WidthInPt);

			IRule rule = group.AddRule();

			// The thickness is converted to points, and the line style maps through GetDashStyle.
			rule.Pen = PdfDocument.GetPen(
				line.LineColor.Value,
				(float)line.LineThickness.InPoints, 
				line.LineStyle);

			return new RenderResult(group);
		}

		public RenderResult EndRender(
			IRenderableElementRenderer document,
			IRenderableElement element)
		{
			// All output is produced in BeginRender, so nothing is emitted here.
			return RenderResult.DoNotRender;
		}
	}
}
