// Stand-in for PdfFileWriter: a table drawn row by row from RowTopPosition down inside TableArea.
// The header row is drawn before the first row on every page. When a row does not fit above the
// bottom of TableArea, the table goes on at the top of TableArea on a new page of the same paper
// and orientation. Border lines are drawn for each page's part of the table when it is finished.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace PdfFileWriter;

public class PdfTable
{
	private PdfPage page;
	private PdfContents contents;
	private double[] columnLeft = Array.Empty<double>();
	private double[] columnWidth = Array.Empty<double>();
	private bool headerDrawnOnPage;
	private bool closed;

	/// <summary>Top of the table's part on the current page; NaN until a row is drawn there.</summary>
	private double segmentTop = double.NaN;

	/// <summary>Bottom of each row of the table's part on the current page.</summary>
	private readonly List<double> segmentRowBottoms = new();

	private double? rowTopPosition;

	public PdfTable(PdfPage page, PdfContents contents, PdfDrawTextCtrl textCtrl)
	{
		this.page = page ?? throw new ArgumentNullException(nameof(page));
		this.contents = contents ?? throw new ArgumentNullException(nameof(contents));

		DefaultCellStyle = new PdfTableStyle(textCtrl);
		DefaultHeaderStyle = new PdfTableStyle(textCtrl);
		TableArea = new PdfRectangle(0, 0, page.Width(), page.Height());
		MinRowHeight = textCtrl.LineSpacing + DefaultCellStyle.Margin.Top + DefaultCellStyle.Margin.Bottom;
	}

	public PdfTableStyle DefaultHeaderStyle { get; }

	public PdfTableStyle DefaultCellStyle { get; }

	/// <summary>The area the table may use on each page.</summary>
	public PdfRectangle TableArea { get; set; }

	/// <summary>Top of the next row; the top of TableArea until set.</summary>
	public double RowTopPosition
	{
		get => rowTopPosition ?? TableArea.Top;
		set => rowTopPosition = value;
	}

	/// <summary>Bottom of the last row drawn.</summary>
	public double RowBottomPosition { get; private set; }

	public double MinRowHeight { get; set; }

	public PdfTableBorder Borders { get; } = new();

	public PdfTableCell[] Header { get; private set; } = Array.Empty<PdfTableCell>();

	/// <summary>The cells of the next row; DrawRow empties them after drawing.</summary>
	public PdfTableCell[] Cell { get; private set; } = Array.Empty<PdfTableCell>();

	/// <summary>
	/// Sets the columns, left to right from the left of TableArea, with these widths in user units.
	/// </summary>
	public void SetColumnWidth(params double[] widths)
	{
		if (widths == null)
		{
			throw new ArgumentNullException(nameof(widths));
		}

		columnWidth = widths.ToArray();
		columnLeft = new double[widths.Length];

		double x = TableArea.Left;

		for (int i = 0; i < widths.Length; i++)
		{
			columnLeft[i] = x;
			x += widths[i];
		}

		Header = widths.Select(_ => new PdfTableCell()).ToArray();
		Cell = widths.Select(_ => new PdfTableCell()).ToArray();
	}

	/// <summary>
	/// Draws the cells of the row below the previous one (after the header if this page has none
	/// yet), moving to a new page first when it would reach below TableArea.
	/// </summary>
	public void DrawRow()
	{
		if (closed)
		{
			throw new InvalidOperationException("The table is closed.");
		}

		bool hasHeader = Header.Any(cell => cell.Value != null);

		double rowHeight = RowHeight(Cell, DefaultCellStyle);
		double headerHeight = hasHeader && !headerDrawnOnPage ? RowHeight(Header, DefaultHeaderStyle) : 0;

		// A row that does not fit goes to a new page, unless the table already starts at the top
		// of the area, where a new page would not give it more room.
		if (RowTopPosition - headerHeight - rowHeight < TableArea.Bottom && RowTopPosition < TableArea.Top)
		{
			NewPage();
			headerHeight = hasHeader ? RowHeight(Header, DefaultHeaderStyle) : 0;
		}

		if (double.IsNaN(segmentTop))
		{
			segmentTop = RowTopPosition;
		}

		if (hasHeader && !headerDrawnOnPage)
		{
			DrawCells(Header, DefaultHeaderStyle, RowTopPosition, headerHeight);
			RowTopPosition -= headerHeight;
			segmentRowBottoms.Add(RowTopPosition);
			headerDrawnOnPage = true;
		}

		DrawCells(Cell, DefaultCellStyle, RowTopPosition, rowHeight);
		RowTopPosition -= rowHeight;
		RowBottomPosition = RowTopPosition;
		segmentRowBottoms.Add(RowTopPosition);

		foreach (PdfTableCell cell in Cell)
		{
			cell.Value = null;
			cell.Style = null;
		}
	}

	/// <summary>Finishes the table: draws the border lines of its part on the last page.</summary>
	public void Close()
	{
		if (closed)
		{
			return;
		}

		DrawSegmentBorders();
		closed = true;
	}

	private void NewPage()
	{
		DrawSegmentBorders();

		page = new PdfPage(page.Document, page.PaperType, page.Landscape);
		contents = new PdfContents(page);

		RowTopPosition = TableArea.Top;
		headerDrawnOnPage = false;
	}

	private double RowHeight(PdfTableCell[] cells, PdfTableStyle defaultStyle)
	{
		double height = MinRowHeight;

		for (int i = 0; i < cells.Length; i++)
		{
			PdfTableStyle style = cells[i].Style ?? defaultStyle;
			int lines = TextLines(cells[i].Value, style, i).Count;

			height = Math.Max(height, lines * style.TextCtrl.LineSpacing + style.Margin.Top + style.Margin.Bottom);
		}

		return height;
	}

	private void DrawCells(PdfTableCell[] cells, PdfTableStyle defaultStyle, double top, double height)
	{
		double bottom = top - height;

		for (int i = 0; i < cells.Length; i++)
		{
			PdfTableStyle style = cells[i].Style ?? defaultStyle;
			double left = columnLeft[i];
			double right = left + columnWidth[i];

			if (style.BackgroundColor.A != 0)
			{
				contents.FillRectangle(left, bottom, right, top, style.BackgroundColor);
			}

			List<string> lines = TextLines(cells[i].Value, style, i);

			if (lines.Count == 0)
			{
				continue;
			}

			PdfDrawTextCtrl textCtrl = style.TextCtrl;
			double innerLeft = left + style.Margin.Left;
			double innerRight = right - style.Margin.Right;
			double innerTop = top - style.Margin.Top;
			double innerBottom = bottom + style.Margin.Bottom;
			double blockHeight = lines.Count * textCtrl.LineSpacing;

			double blockTop = style.Alignment switch
			{
				ContentAlignment.MiddleLeft or ContentAlignment.MiddleCenter or ContentAlignment.MiddleRight => innerBottom + (innerTop - innerBottom + blockHeight) / 2,
				ContentAlignment.BottomLeft or ContentAlignment.BottomCenter or ContentAlignment.BottomRight => innerBottom + blockHeight,
				_ => innerTop,
			};

			(TextJustify justify, double x) = style.Alignment switch
			{
				ContentAlignment.TopCenter or ContentAlignment.MiddleCenter or ContentAlignment.BottomCenter => (TextJustify.Center, (innerLeft + innerRight) / 2),
				ContentAlignment.TopRight or ContentAlignment.MiddleRight or ContentAlignment.BottomRight => (TextJustify.Right, innerRight),
				_ => (TextJustify.Left, innerLeft),
			};

			contents.ClipRectangle(left, bottom, right, top);

			for (int line = 0; line < lines.Count; line++)
			{
				// Each line box is one line spacing high, with the baseline a descent above its bottom.
				double baseline = blockTop - (line + 1) * textCtrl.LineSpacing + textCtrl.TextDescent;
				contents.DrawText(textCtrl, justify, x, baseline, lines[line], style.TextColor);
			}

			contents.RestoreClip();
		}
	}

	/// <summary>
	/// The lines a cell's text is drawn in: one line, or with MultiLineText the text broken at line
	/// breaks and wrapped at spaces to the column's width inside the margins.
	/// </summary>
	private List<string> TextLines(string value, PdfTableStyle style, int column)
	{
		var lines = new List<string>();

		if (string.IsNullOrEmpty(value))
		{
			return lines;
		}

		if (!style.MultiLineText)
		{
			lines.Add(value.Replace("\r", string.Empty).Replace('\n', ' '));
			return lines;
		}

		double width = columnWidth[column] - style.Margin.Left - style.Margin.Right;

		foreach (string paragraph in value.Replace("\r\n", "\n").Split('\n'))
		{
			string line = null;

			foreach (string word in paragraph.Split(' '))
			{
				string candidate = line == null ? word : line + " " + word;

				if (line == null || contents.TextWidth(style.TextCtrl, candidate) <= width)
				{
					line = candidate;
				}
				else
				{
					lines.Add(line);
					line = word;
				}
			}

			lines.Add(line ?? string.Empty);
		}

		return lines;
	}

	private void DrawSegmentBorders()
	{
		if (double.IsNaN(segmentTop) || segmentRowBottoms.Count == 0 || columnLeft.Length == 0)
		{
			segmentTop = double.NaN;
			segmentRowBottoms.Clear();
			return;
		}

		double left = columnLeft[0];
		double right = columnLeft[columnLeft.Length - 1] + columnWidth[columnWidth.Length - 1];
		double bottom = segmentRowBottoms[segmentRowBottoms.Count - 1];

		if (Borders.InnerWidth > 0)
		{
			foreach (double rowBottom in segmentRowBottoms.Take(segmentRowBottoms.Count - 1))
			{
				contents.DrawLine(new LineD(left, rowBottom, right, rowBottom), Borders.InnerWidth, Borders.InnerColor);
			}

			for (int i = 1; i < columnLeft.Length; i++)
			{
				contents.DrawLine(new LineD(columnLeft[i], segmentTop, columnLeft[i], bottom), Borders.InnerWidth, Borders.InnerColor);
			}
		}

		if (Borders.FrameWidth > 0)
		{
			contents.DrawLine(new LineD(left, segmentTop, right, segmentTop), Borders.FrameWidth, Borders.FrameColor);
			contents.DrawLine(new LineD(left, bottom, right, bottom), Borders.FrameWidth, Borders.FrameColor);
			contents.DrawLine(new LineD(left, segmentTop, left, bottom), Borders.FrameWidth, Borders.FrameColor);
			contents.DrawLine(new LineD(right, segmentTop, right, bottom), Borders.FrameWidth, Borders.FrameColor);
		}

		segmentTop = double.NaN;
		segmentRowBottoms.Clear();
	}
}
