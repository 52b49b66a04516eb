/*
 * Renders a report Label as a PDF group holding one text block. GetLabelContainer puts the group
 * on the current section root when the label belongs to that section, or when its parent has no
 * rendered grid cell. Otherwise the group goes inside that cell, and the cell takes the label's
 * background, borders and vertical alignment. The isNotCell flag it sets decides whether
 * BeginRender draws borders on the group and how tall the text block is.
 */
using System.ComponentModel.Composition;

using Variant = System.Xml.XPath.XPathResultType;

using Infragistics.Reports.Instance;
using System.Xml.XPath;
using System.Xml;
using System.Windows.Media;
using Infragistics.Reports.Engine;

using Infragistics.Documents.Reports.Report.Text;
using Infragistics.Documents.Reports.Report;
using Infragistics.Documents.Reports.Report.Grid;

namespace Infragistics.Reports.Pdf
{
	[ItemRenderer(ReportItemType = typeof(Label), Platform = new string[] { "PDF", "XPS" })]
	internal class PdfLabelRenderer : IReportItemRenderer 
	{
		#region Methods

		#region Public Methods

		public RenderResult BeginRender(IRenderableElementRenderer document, IRenderableElement element)
		{
			PdfDocument pdfDocument = document as PdfDocument;
			Label label = element as Label;
			if (pdfDocument == null || label == null)
			{
				return RenderResult.RenderFailed;
			}

			bool isNotCell;

			// continer
			IGroup targetGroup = GetLabelContainer(pdfDocument, label, out isNotCell);

			// The background goes on the group in every case; a null from GetBackground keeps the
			// existing one.
			targetGroup.Background = PdfDocument.GetBackground(label.Background.Value) ?? targetGroup.Background;
			if (isNotCell)
			{
				targetGroup.Borders.Left = PdfDocument.GetDoubledBorder(label.BorderThickness.Left, label.BorderColor) ?? targetGroup.Borders.Left;
				targetGroup.Borders.Top = PdfDocument.GetDoubledBorder(label.BorderThickness.Top, label.BorderColor) ?? targetGroup.Borders.Top;
				targetGroup.Borders.Right = PdfDocument.GetDoubledBorder(label.BorderThickness.Right, label.BorderColor) ?? targetGroup.Borders.Right;
				targetGroup.Borders.Bottom = PdfDocument.GetDoubledBorder(label.BorderThickness.Bottom, label.BorderColor) ?? targetGroup.Borders.Bottom;
				targetGroup.Alignment.Vertical = PdfDocument.GetVerticalAlignment(label.VerticalTextAlignment);
			}

			// A fixed size is set only when both dimensions are non-zero; otherwise the group
			// keeps its default sizing.
			if (label.HeightInPt != 0 && label.WidthInPt != 0)
			{
				targetGroup.Width = new FixedWidth((float)label.WidthInPt);
				targetGroup.Height = new FixedHeight((float)label.HeightInPt);
			}

			// label content
			IText txtContainer = targetGroup.AddText();

			// The text width subtracts borders only, since padding is applied as the block's inner
			// paddings. Inside a cell the height copies the group's height, which is fixed only if
			// the branch above set it.
			float availableWidth = (float)(label.WidthInPt - label.BorderThickness.Left.InPoints - label.BorderThickness.Right.InPoints);
			txtContainer.Width = new FixedWidth(availableWidth);
			txtContainer.Height = isNotCell ?
					new FixedHeight((float)(label.HeightInPt - label.BorderThickness.Top.InPoints - label.BorderThickness.Bottom.InPoints)) :
					targetGroup.Height;

			PdfDocument.SetPadding(txtContainer.Paddings, label.Padding);
			// With null text the block stays empty and unstyled but still takes its width.
			if (label.Text != null)
			{
				txtContainer.Background = PdfDocument.GetBackground(label.Background.Value) ?? txtContainer.Background;
				// Each style getter may return null, and then the text block keeps its current
				// value.
				txtContainer.Style.Font = pdfDocument.GetFontWithStyle(
					label.FontFamily,
					label.FontSize,
					label.FontWeight,
					label.FontStyle, 
					label.TextDecoration
					) ?? txtContainer.Style.Font;
				txtContainer.Style.Brush = PdfDocument.GetBrush(label.Foreground.Value) ?? txtContainer.Style.Brush;
				txtContainer.Alignment.Horizontal = PdfDocument.GetHorizontalAlignment(label.HorizontalTextAlignment);
				txtContainer.Alignment.Vertical = PdfDocument.GetVerticalAlignment(label.VerticalTextAlignment);
				txtContainer.AddContent(label.Text);				
			}
			return new RenderResult(targetGroup);
		}

		public RenderResult EndRender(IRenderableElementRenderer document, IRenderableElement element)
		{
			return RenderResult.DoNotRender;
		}

		#endregion //Public Methods

		#region Private Methods

		private static IGroup GetLabelContainer(PdfDocument pdfDocument, Label label, out bool isNotCell)
		{
			isNotCell = true;

			IGroup targetGroup;

			// Labels placed directly in the current section are positioned absolutely on its root.
			if (label.Parent == pdfDocument.CurrentSection)
			{
				targetGroup = pdfDocument.CurrentRoot.AddGroup(
					(float)label.PositionXInPt,
					(float)label.PositionYInPt);
			}
			else
			{
				IGridCell cell = null;

				if (label.Parent != null)
				{
					object cellObj;
					// A parent counts as a cell only if RenderedElements holds an entry for it and
					// that entry is an IGridCell; anything else falls back to absolute placement.
					if (pdfDocument.RenderedElements.TryGetValue(label.Parent, out cellObj))
					{
						cell = cellObj as IGridCell;
					}
				}

				targetGroup = (cell == null) ?
					pdfDocument.CurrentRoot.AddGroup( (float)label.PositionXInPt, (float)label.PositionYInPt ) :
					cell.AddGroup();

				if (cell != null)
				{
					cell.Background = PdfDocument.GetBackground(label.Background.Value) ?? cell.Background;
					cell.Borders.Left = PdfDocument.GetDoubledBorder(label.BorderThickness.Left, label.BorderColor) ?? cell.Borders.Left;
					cell.Borders.Top = PdfDocument.GetDoubledBorder(label.BorderThickness.Top, label.BorderColor) ?? cell.Borders.Top;
					cell.Borders.Right = PdfDocument.GetDoubledBorder(label.BorderThickness.Right, label.BorderColor) ?? cell.Borders.Right;
					cell.Borders.Bottom = PdfDocument.GetDoubledBorder(label.BorderThickness.Bottom, label.BorderColor) ?? cell.Borders.Bottom;
					cell.Alignment.Vertical = PdfDocument.GetVerticalAlignment(label.VerticalTextAlignment);
					isNotCell = false;
				}
			}

			return targetGroup;
		}

		#endregion // Private Methods

		#endregion //Methods
	}
}
