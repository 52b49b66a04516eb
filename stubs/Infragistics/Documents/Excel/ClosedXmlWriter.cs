// Stand-in for Infragistics: writes a workbook through ClosedXML (served package), so a real .xlsx file comes out.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using ClosedXML.Excel.Drawings;
using Infragistics.Documents.Excel.PredefinedShapes;

namespace Infragistics.Documents.Excel;

/// <summary>
/// Copies the in-memory workbook into a ClosedXML workbook and saves that. Rectangle shapes have no ClosedXML
/// counterpart: their text and fill go into the cell at the shape's top left corner instead.
/// </summary>
internal static class ClosedXmlWriter
{
    private const double TwipsPerPixel = 15.0;

    public static void Write(Workbook workbook, Stream stream)
    {
        using (var target = new XLWorkbook())
        {
            foreach (var worksheet in workbook.Worksheets)
            {
                WriteWorksheet(worksheet, target.Worksheets.Add(worksheet.Name));
            }

            if (!workbook.Worksheets.Any())
            {
                target.Worksheets.Add("Sheet1");
            }

            target.SaveAs(stream);
        }
    }

    private static void WriteWorksheet(Worksheet source, IXLWorksheet target)
    {
        foreach (var column in source.Columns.Allocated.Where(c => c.Width >= 0))
        {
            target.Column(column.Index + 1).Width = column.Width / 256.0;
        }

        foreach (var row in source.Rows.Allocated)
        {
            if (row.Height >= 0)
            {
                target.Row(row.Index + 1).Height = row.Height / 20.0;
            }

            foreach (var cell in row.Cells.Allocated)
            {
                var targetCell = target.Cell(cell.RowIndex + 1, cell.ColumnIndex + 1);
                SetValue(targetCell, cell.Value);
                if (cell.HasCellFormat)
                {
                    ApplyFormat(cell.CellFormat, targetCell.Style);
                }
            }
        }

        foreach (var region in source.MergedCellsRegions)
        {
            var range = target.Range(region.FirstRow + 1, region.FirstColumn + 1, region.LastRow + 1, region.LastColumn + 1);
            range.Merge();
            if (region.HasCellFormat)
            {
                ApplyFormat(region.CellFormat, range.Style);
            }
        }

        // Only images and rectangles are carried over; any other kind of shape in the collection
        // is left out of the file.
        foreach (var shape in source.Shapes)
        {
            var image = shape as WorksheetImage;
            if (image != null)
            {
                AddPicture(target, image);
                continue;
            }

            var rectangle = shape as RectangleShape;
            if (rectangle != null)
            {
                AddRectangleText(source, target, rectangle);
            }
        }
    }

    private static void SetValue(IXLCell cell, object value)
    {
        switch (value)
        {
            case null:
                return;
            case string text:
                cell.Value = text;
                break;
            case bool flag:
                cell.Value = flag;
                break;
            case DateTime date:
                cell.Value = date;
                break;
            case TimeSpan span:
                cell.Value = span;
                break;
            case double _:
            case float _:
            case decimal _:
            case int _:
            case long _:
            case short _:
            case byte _:
            case uint _:
            case ulong _:
            case ushort _:
            case sbyte _:
                cell.Value = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                break;
            default:
                // A value of any other type is stored as text in the current culture, not as a
                // typed value.
                cell.Value = Convert.ToString(value, CultureInfo.CurrentCulture);
                break;
        }
    }

    private static void ApplyFormat(IWorksheetCellFormat format, IXLStyle style)
    {
        switch (format.Alignment)
        {
            case HorizontalCellAlignment.General: style.Alignment.Horizontal = XLAlignmentHorizontalValues.General; break;
            case HorizontalCellAlignment.Left: style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left; break;
            case HorizontalCellAlignment.Center: style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center; break;
            case HorizontalCellAlignment.Right: style.Alignment.Horizontal = XLAlignmentHorizontalValues.Right; break;
            case HorizontalCellAlignment.Fill: style.Alignment.Horizontal = XLAlignmentHorizontalValues.Fill; break;
            case HorizontalCellAlignment.Justify: style.Alignment.Horizontal = XLAlignmentHorizontalValues.Justify; break;
            case HorizontalCellAlignment.CenterAcrossSelection: style.Alignment.Horizontal = XLAlignmentHorizontalValues.CenterContinuous; break;
            case HorizontalCellAlignment.Distributed: style.Alignment.Horizontal = XLAlignmentHorizontalValues.Distributed; break;
        }

        switch (format.VerticalAlignment)
        {
            case VerticalCellAlignment.Top: style.Alignment.Vertical = XLAlignmentVerticalValues.Top; break;
            case VerticalCellAlignment.Center: style.Alignment.Vertical = XLAlignmentVerticalValues.Center; break;
            case VerticalCellAlignment.Bottom: style.Alignment.Vertical = XLAlignmentVerticalValues.Bottom; break;
            case VerticalCellAlignment.Justify: style.Alignment.Vertical = XLAlignmentVerticalValues.Justify; break;
            case VerticalCellAlignment.Distributed: style.Alignment.Vertical = XLAlignmentVerticalValues.Distributed; break;
        }

        if (format.WrapText != ExcelDefaultableBoolean.Default)
        {
            style.Alignment.WrapText = format.WrapText == ExcelDefaultableBoolean.True;
        }

        // Only a pattern fill's fixed background colour is written; any other fill kind, or an
        // automatic or theme colour (null Color), leaves the cell's fill unchanged.
        var fill = format.Fill as CellFillPattern;
        if (fill?.BackgroundColorInfo?.Color != null)
        {
            style.Fill.BackgroundColor = ToXLColor(fill.BackgroundColorInfo.Color.Value);
        }

        ApplyFont(format.Font, style);

        SetBorder(format.LeftBorderStyle, format.LeftBorderColorInfo, v => style.Border.LeftBorder = v, c => style.Border.LeftBorderColor = c);
        SetBorder(format.TopBorderStyle, format.TopBorderColorInfo, v => style.Border.TopBorder = v, c => style.Border.TopBorderColor = c);
        SetBorder(format.RightBorderStyle, format.RightBorderColorInfo, v => style.Border.RightBorder = v, c => style.Border.RightBorderColor = c);
        SetBorder(format.BottomBorderStyle, format.BottomBorderColorInfo, v => style.Border.BottomBorder = v, c => style.Border.BottomBorderColor = c);
    }

    private static void ApplyFont(IWorkbookFont font, IXLStyle style)
    {
        if (!string.IsNullOrEmpty(font.Name))
        {
            style.Font.FontName = font.Name;
        }

        if (font.Height > 0)
        {
            style.Font.FontSize = font.Height / 20.0;
        }

        if (font.Bold != ExcelDefaultableBoolean.Default)
        {
            style.Font.Bold = font.Bold == ExcelDefaultableBoolean.True;
        }

        if (font.Italic != ExcelDefaultableBoolean.Default)
        {
            style.Font.Italic = font.Italic == ExcelDefaultableBoolean.True;
        }

        switch (font.UnderlineStyle)
        {
            case FontUnderlineStyle.None: style.Font.Underline = XLFontUnderlineValues.None; break;
            case FontUnderlineStyle.Single: style.Font.Underline = XLFontUnderlineValues.Single; break;
            case FontUnderlineStyle.Double: style.Font.Underline = XLFontUnderlineValues.Double; break;
            case FontUnderlineStyle.SingleAccounting: style.Font.Underline = XLFontUnderlineValues.SingleAccounting; break;
            case FontUnderlineStyle.DoubleAccounting: style.Font.Underline = XLFontUnderlineValues.DoubleAccounting; break;
        }

        if (font.ColorInfo?.Color != null)
        {
            style.Font.FontColor = ToXLColor(font.ColorInfo.Color.Value);
        }
    }

    private static void SetBorder(CellBorderLineStyle lineStyle, WorkbookColorInfo colorInfo, Action<XLBorderStyleValues> setStyle, Action<XLColor> setColor)
    {
        if (lineStyle == CellBorderLineStyle.Default)
        {
            return;
        }

        setStyle(ToXLBorder(lineStyle));
        if (colorInfo?.Color != null)
        {
            setColor(ToXLColor(colorInfo.Color.Value));
        }
    }

    private static XLBorderStyleValues ToXLBorder(CellBorderLineStyle lineStyle)
    {
        switch (lineStyle)
        {
            case CellBorderLineStyle.Thin: return XLBorderStyleValues.Thin;
            case CellBorderLineStyle.Medium: return XLBorderStyleValues.Medium;
            case CellBorderLineStyle.Dashed: return XLBorderStyleValues.Dashed;
            case CellBorderLineStyle.Dotted: return XLBorderStyleValues.Dotted;
            case CellBorderLineStyle.Thick: return XLBorderStyleValues.Thick;
            case CellBorderLineStyle.Double: return XLBorderStyleValues.Double;
            case CellBorderLineStyle.Hair: return XLBorderStyleValues.Hair;
            case CellBorderLineStyle.MediumDashed: return XLBorderStyleValues.MediumDashed;
            case CellBorderLineStyle.DashDot: return XLBorderStyleValues.DashDot;
            case CellBorderLineStyle.MediumDashDot: return XLBorderStyleValues.MediumDashDot;
            case CellBorderLineStyle.DashDotDot: return XLBorderStyleValues.DashDotDot;
            case CellBorderLineStyle.MediumDashDotDot: return XLBorderStyleValues.MediumDashDotDot;
            case CellBorderLineStyle.SlantedDashDot: return XLBorderStyleValues.SlantDashDot;
            default: return XLBorderStyleValues.None;
        }
    }

    private static XLColor ToXLColor(System.Drawing.Color color) => XLColor.FromArgb(color.A, color.R, color.G, color.B);

    private static void AddPicture(IXLWorksheet target, WorksheetImage image)
    {
        // The image is always re-encoded as PNG and placed by its bounds, converted at 15 twips
        // per pixel (96 dpi), so a top of 1500 twips lands 100 pixels down.
        var bounds = image.BoundsInTwips;
        var stream = new MemoryStream();
        image.Image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
        stream.Position = 0;

        var picture = target.AddPicture(stream, XLPictureFormat.Png);
        picture.MoveTo((int)Math.Round(bounds.Left / TwipsPerPixel), (int)Math.Round(bounds.Top / TwipsPerPixel));
        if (bounds.Width > 0 && bounds.Height > 0)
        {
            picture.WithSize((int)Math.Round(bounds.Width / TwipsPerPixel), (int)Math.Round(bounds.Height / TwipsPerPixel));
        }

        switch (image.PositioningMode)
        {
            case ShapePositioningMode.MoveAndSizeWithCells: picture.Placement = XLPicturePlacement.MoveAndSize; break;
            case ShapePositioningMode.MoveWithCells: picture.Placement = XLPicturePlacement.Move; break;
            default: picture.Placement = XLPicturePlacement.FreeFloating; break;
        }
    }

    private static void AddRectangleText(Worksheet source, IXLWorksheet target, RectangleShape shape)
    {
        var bounds = shape.BoundsInTwips;
        var row = 0;
        while (source.GetRowTopInTwips(row + 1) <= bounds.Top)
        {
            row++;
        }

        var column = 0;
        while (source.GetColumnLeftInTwips(column + 1) <= bounds.Left)
        {
            column++;
        }

        var cell = target.Cell(row + 1, column + 1);
        // A cell that already holds a value keeps it and the shape's text is dropped; the
        // paragraphs go into the one cell joined by line feeds, and the font read at index 0
        // becomes the cell's font.
        if (cell.IsEmpty() && shape.Text != null)
        {
            cell.Value = shape.Text.ToString();
            ApplyFont(shape.Text.GetFont(0), cell.Style);
        }

        if (shape.Fill != null)
        {
            cell.Style.Fill.BackgroundColor = ToXLColor(shape.Fill.Color);
        }
    }
}
