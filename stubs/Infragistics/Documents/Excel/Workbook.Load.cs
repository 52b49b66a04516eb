// Stand-in for Infragistics: reads a workbook through ClosedXML (served package): values, merged cells, column widths and row heights.
using System;
using System.IO;
using ClosedXML.Excel;

namespace Infragistics.Documents.Excel;

public partial class Workbook
{
    /// <summary>
    /// Reads an Office Open XML workbook (.xlsx). Cell values (the cached result for formulas), merged regions
    /// and non-default column widths and row heights are kept; cell formats are not read.
    /// </summary>
    public static Workbook Load(Stream stream)
    {
        if (stream == null)
        {
            throw new ArgumentNullException(nameof(stream));
        }

        // CurrentFormat is always Excel2007 here, whatever file was read, unlike Infragistics,
        // which takes the format from the file it loads.
        var workbook = new Workbook(WorkbookFormat.Excel2007);
        using (var source = new XLWorkbook(stream))
        {
            foreach (var sourceSheet in source.Worksheets)
            {
                ReadWorksheet(sourceSheet, workbook.Worksheets.Add(sourceSheet.Name));
            }
        }

        return workbook;
    }

    private static void ReadWorksheet(IXLWorksheet source, Worksheet target)
    {
        foreach (var column in source.ColumnsUsed())
        {
            if (Math.Abs(column.Width - source.ColumnWidth) > 1e-6)
            {
                target.Columns[column.ColumnNumber() - 1].Width = (int)Math.Round(column.Width * 256.0);
            }
        }

        foreach (var row in source.RowsUsed())
        {
            if (Math.Abs(row.Height - source.RowHeight) > 1e-6)
            {
                target.Rows[row.RowNumber() - 1].Height = (int)Math.Round(row.Height * 20.0);
            }
        }

        foreach (var cell in source.CellsUsed())
        {
            var value = GetValue(cell.CachedValue);
            if (value != null)
            {
                target.Rows[cell.Address.RowNumber - 1].Cells[cell.Address.ColumnNumber - 1].Value = value;
            }
        }

        foreach (var range in source.MergedRanges)
        {
            target.MergedCellsRegions.Add(
                range.RangeAddress.FirstAddress.RowNumber - 1,
                range.RangeAddress.FirstAddress.ColumnNumber - 1,
                range.RangeAddress.LastAddress.RowNumber - 1,
                range.RangeAddress.LastAddress.ColumnNumber - 1);
        }
    }

    private static object GetValue(XLCellValue value)
    {
        switch (value.Type)
        {
            case XLDataType.Text:
                return value.GetText();
            case XLDataType.Number:
                return value.GetNumber();
            case XLDataType.Boolean:
                return value.GetBoolean();
            case XLDataType.DateTime:
                return value.GetDateTime();
            case XLDataType.TimeSpan:
                return value.GetTimeSpan();
            // Blank and error cells give null, so the target cell stays empty; Infragistics keeps
            // an error as an ErrorValue.
            default:
                return null;
        }
    }
}
