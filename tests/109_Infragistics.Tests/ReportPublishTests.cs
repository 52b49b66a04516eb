/*
 * Builds Infragistics report models in code. One test publishes a report to PDF and reads the page
 * text back with PdfSharp; the others lay out a single section page and check the positions and
 * sizes of the resulting areas. PageText and Collect walk a page's content stream to gather its
 * strings. The margin test runs the PDF page renderer on a document before laying out that
 * document's section.
 */
using System.IO;
using System.Linq;
using System.Text;
using Infragistics.Documents.Reports.Graphics;
using Infragistics.Documents.Reports.Report;
using Infragistics.Documents.Reports.Report.Grid;
using Infragistics.Documents.Reports.Report.Projection;
using Infragistics.Documents.Reports.Report.Section;
using Infragistics.Documents.Reports.Report.Table;
using IR = Infragistics.Reports;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Content.Objects;
using PdfSharp.Pdf.IO;
using Xunit;

namespace Infragistics109.Tests;

/// <summary>
/// The engine's renderers (PdfLabelRenderer, PdfTableRenderer, ...) cannot run under Mono: PdfDocument.GetColor
/// calls Infragistics.Reports.Utilities.ParseColor, which returns System.Windows.Media.Color from PresentationCore.
/// These tests build the report model the way those renderers do and publish it.
/// </summary>
public class ReportPublishTests
{
    [Fact]
    public void PublishWritesPdfWithTitleAndCellTexts()
    {
        var report = new Report();
        ISection section = report.AddSection();
        section.PageSize = new PageSize(612, 792);
        // Content sits in a site offset 36 points from the section's corner; the title and the
        // grid are placed relative to that site.
        ISite root = section.AddSite().AddSite(36, 36);

        IGroup title = root.AddGroup(0, 0);
        title.Width = new FixedWidth(300);
        title.Height = new FixedHeight(24);
        var titleText = title.AddText();
        titleText.Style.Font = new Font("Arial", 16);
        titleText.AddContent("Survey Report");

        // The grid's site starts 40 points down, below the 24-point title.
        IGrid grid = root.AddSite(0, 40).AddGrid(0, 0);
        grid.AddColumn().Width = new FixedWidth(150);
        grid.AddColumn().Width = new FixedWidth(150);
        grid.Borders.All = new Border(new Pen(new Color(0, 0, 0), 1));
        IGridRow row = grid.AddRow();
        row.Height = new FixedHeight(20);
        foreach (var cellText in new[] { "Point A", "12.50 m" })
        {
            row.AddCell().AddGroup().AddText().AddContent(cellText);
        }

        var stream = new MemoryStream();
        report.Publish(stream, FileFormat.Pdf);

        // The published bytes are copied into a fresh stream and opened in import mode to read the
        // page count, width and content.
        using var document = PdfReader.Open(new MemoryStream(stream.ToArray()), PdfDocumentOpenMode.Import);
        Assert.Equal(1, document.PageCount);
        // Width is compared in points, to one decimal place, with the 612 set on the section.
        Assert.Equal(612, document.Pages[0].Width.Point, 1);
        string text = PageText(document.Pages[0]);
        Assert.Contains("Survey Report", text);
        Assert.Contains("Point A", text);
        Assert.Contains("12.50 m", text);
    }

    [Fact]
    public void GridPlacesCellsInColumnsAndGivesTheRowItsTallestCell()
    {
        var report = new Report();
        ISection section = report.AddSection();
        section.PageSize = new PageSize(400, 400);
        IGrid grid = section.AddSite().AddGrid(10, 20);
        grid.Width = new FixedWidth(300);
        grid.AddColumn().Width = new FixedWidth(100);
        grid.AddColumn();
        IGridRow row = grid.AddRow();
        IGridCell left = row.AddCell();
        left.Height = new FixedHeight(30);
        IGridCell right = row.AddCell();
        right.Height = new FixedHeight(50);

        // LayoutPage belongs to the concrete Section type, hence the cast from ISection; it
        // returns the laid-out page as nested compositions.
        Composition page = ((Infragistics.Documents.Reports.Report.Section.Section)section).LayoutPage(report.MeasureGraphics);
        // The page holds a single site, and the site holds a single grid area whose content is the
        // cells.
        var site = (Composition)page.Content.Single();
        var gridArea = (Composition)site.Content.Single();
        Area[] cells = gridArea.Content.ToArray();

        // The fixed column takes 100 points, the other what is left of 300; both cells take the taller height.
        Assert.Equal(new[] { 10f, 110f }, cells.Select(c => c.Left));
        // Lefts start from the grid's X of 10, the second at 10 + 100 = 110; every top stays at
        // the grid's Y of 20.
        Assert.Equal(new[] { 100f, 200f }, cells.Select(c => c.Width));
        // Both cells take 50, the larger of 30 and 50, and the grid area is as tall as that row.
        Assert.Equal(new[] { 50f, 50f }, cells.Select(c => c.Height));
        Assert.All(cells, c => Assert.Equal(20f, c.Top));
        Assert.Equal(50f, gridArea.Height);
    }

    [Fact]
    public void TableRowGivesFixedCellsTheirWidthAndAutoCellsTheRest()
    {
        var report = new Report();
        ISection section = report.AddSection();
        section.PageSize = new PageSize(500, 500);
        // The table sits directly in the section, so its area is the page's only content and its
        // first cell starts at 0.
        ITable table = section.AddTable();
        table.Width = new FixedWidth(400);
        ITableRow row = table.AddRow();
        ITableCell first = row.AddCell();
        first.Width = new FixedWidth(100);
        first.Height = new FixedHeight(20);
        ITableCell second = row.AddCell();
        second.Height = new FixedHeight(20);
        second.AddText().AddContent("Elevation");

        Composition page = ((Infragistics.Documents.Reports.Report.Section.Section)section).LayoutPage(report.MeasureGraphics);
        var tableArea = (Composition)page.Content.Single();
        Area[] cells = tableArea.Content.ToArray();

        Assert.Equal(new[] { 0f, 100f }, cells.Select(c => c.Left));
        // The fixed cell keeps 100; the unsized cell gets 400 - 100 = 300 and starts where the
        // first one ends.
        Assert.Equal(new[] { 100f, 300f }, cells.Select(c => c.Width));
        Assert.Equal(20f, tableArea.Height);
    }

    [Fact]
    public void TextWiderThanItsBoxWrapsAtSpaces()
    {
        var report = new Report();
        IGraphics graphics = report.MeasureGraphics;
        var font = new Font("Arial", 10);
        // Word width and line height come from the same graphics that lay out the page, so the box
        // width and the expected height match the layout.
        float wordWidth = graphics.MeasureWidth("alpha", font);
        float lineHeight = graphics.LineHeight(font);
        ISection section = report.AddSection();
        var text = section.AddText();
        text.Width = new FixedWidth(wordWidth * 1.5f);
        text.Style.Font = font;
        text.AddContent("alpha alpha alpha");

        Composition page = ((Infragistics.Documents.Reports.Report.Section.Section)section).LayoutPage(graphics);

        // Only one word fits a line, so the three words take three lines.
        Assert.Equal(3 * lineHeight, page.Content.Single().Height, 3);
    }

    [Fact]
    public void PageRendererAppliesAllFourPageMargins()
    {
        var pdfDocument = new IR.Pdf.PdfDocument();
        pdfDocument.Initialize(null, "PDF", null, new IR.Report(), null, null);
        var page = new IR.Instance.Page();
        page.PageSettings.PaperSize = new IR.Instance.PaperSize(new IR.Measure(600, IR.Unit.Point), new IR.Measure(800, IR.Unit.Point));
        // The asserts show the Thickness arguments acting as left, top, right and bottom: left 10,
        // top 20, width 600 - 10 - 30 = 560 and height 800 - 20 - 40 = 740.
        page.PageSettings.Margin = new IR.Thickness(new IR.Measure(10, IR.Unit.Point), new IR.Measure(20, IR.Unit.Point), new IR.Measure(30, IR.Unit.Point), new IR.Measure(40, IR.Unit.Point));

        new IR.Pdf.PdfPageRenderer().BeginRender(pdfDocument, page);
        Composition laidOut = ((Infragistics.Documents.Reports.Report.Section.Section)pdfDocument.Section).LayoutPage(pdfDocument.PdfReport.MeasureGraphics);

        Assert.Equal(new[] { 10f, 20f, 560f, 740f }, new[] { laidOut.Left, laidOut.Top, laidOut.Width, laidOut.Height });
    }

    /// <summary>
    /// Gathers the strings shown on a page, one per line, by walking the page's parsed content
    /// stream.
    /// </summary>
    private static string PageText(PdfPage page)
    {
        var text = new StringBuilder();
        Collect(ContentReader.ReadContent(page), text);
        return text.ToString();
    }

    private static void Collect(CObject content, StringBuilder text)
    {
        // Strings are appended; an operator is searched through its operands and a sequence
        // through its items; any other object adds nothing.
        switch (content)
        {
            case CString s:
                text.Append(s.Value).Append('\n');
                break;
            case COperator op:
                foreach (var operand in op.Operands)
                {
                    Collect(operand, text);
                }

                break;
            case CSequence sequence:
                foreach (var item in sequence)
                {
                    Collect(item, text);
                }

                break;
        }
    }
}
