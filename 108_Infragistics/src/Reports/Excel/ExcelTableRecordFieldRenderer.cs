/*
 * Draws the borders of the worksheet cell that belongs to one report table field, without writing
 * any value. BeginRender always moves the layout manager to the field's cell, takes the merged
 * region's format when the cell is merged, and passes that format to SetBorders. SetBorders reads
 * the border and grid-line settings of the field's grandparent table and stores on the document
 * whether the table border and the grid lines are transparent. ExcelLabelRenderer later reads
 * these flags to decide whether a label may replace the borders. Each side takes the table border
 * on the table's outer edge when that border is visible and thick enough, and takes the grid lines
 * otherwise.
 */
using System.Diagnostics.CodeAnalysis;
using Infragistics.Documents.Excel;
using Infragistics.Reports.Engine;
using Infragistics.Reports.Instance;

namespace Infragistics.Reports.Excel
{
    /// <summary>
    /// Defines the ExcelTableRecordFieldRenderer
    /// </summary>
    /// <seealso cref="Infragistics.Reports.Engine.IReportItemRenderer" />
    [ItemRendererAttribute(ReportItemType = typeof(Infragistics.Reports.Instance.TableRecordField), Platform = new string[] { "XLS", "XLSX" })]
    internal class ExcelTableRecordFieldRenderer : IReportItemRenderer
    {
        /// <summary>
        /// The BeginRender
        /// </summary>
        /// <param name="document">The document<see cref="IRenderableElementRenderer"/></param>
        /// <param name="element">The element<see cref="IRenderableElement"/></param>
        /// <returns>The <see cref="RenderResult"/></returns>
        public RenderResult BeginRender(IRenderableElementRenderer document, IRenderableElement element)
        {
            ExcelDocument excelDocument = document as ExcelDocument;
            Infragistics.Reports.Instance.TableRecordField tableRecordField = element as Infragistics.Reports.Instance.TableRecordField;

            // A document that isn't an ExcelDocument, or an element that isn't a TableRecordField,
            // returns RenderFailed and changes nothing.
            if (excelDocument == null || tableRecordField == null)
            {
                return RenderResult.RenderFailed;
            }
            // Unlike a label, a field always repositions the current cell, even inside a table.
            excelDocument.LayoutManager.AdjustCellPosition(tableRecordField);

            WorksheetCell currentWorksheetCell = excelDocument.LayoutManager.CurrentCell;
            IWorksheetCellFormat cellFormat = currentWorksheetCell.CellFormat;

            // For a merged cell the borders go on the region's format, so the whole merged area is
            // outlined.
            if (currentWorksheetCell.AssociatedMergedCellsRegion != null)
            {
                cellFormat = currentWorksheetCell.AssociatedMergedCellsRegion.CellFormat;
            }

            SetBorders(excelDocument, tableRecordField, cellFormat);

            return RenderResult.DoNotRender;
        }

        /// <summary>
        /// The EndRender
        /// </summary>
        /// <param name="document">The document<see cref="IRenderableElementRenderer"/></param>
        /// <param name="element">The element<see cref="IRenderableElement"/></param>
        /// <returns>The <see cref="RenderResult"/></returns>
        public RenderResult EndRender(IRenderableElementRenderer document, IRenderableElement element)
        {
            // All work happens in BeginRender, so EndRender only reports DoNotRender.
            return RenderResult.DoNotRender;
        }

        #region RenderHelpers

        /// <summary>
        /// The SetBorders
        /// </summary>
        /// <param name="excelDocument">The excelDocument<see cref="ExcelDocument"/></param>
        /// <param name="tableRecordField">The tableRecordField<see cref="Infragistics.Reports.Instance.TableRecordField"/></param>
        /// <param name="cellFormat">The cellFormat<see cref="IWorksheetCellFormat"/></param>
        private static void SetBorders(ExcelDocument excelDocument, Infragistics.Reports.Instance.TableRecordField tableRecordField, IWorksheetCellFormat cellFormat)
        {
            // The field's grandparent is cast to Table. The cast throws if it is any other type.
            Infragistics.Reports.Instance.Table parentTable = (Table)tableRecordField.Parent.Parent;

            Measure gridLinesThickness = parentTable.GridLinesThickness;
            Thickness tableBorderThickness = parentTable.BorderThickness;
            Color gridLinesColor = parentTable.GridLinesColor;
            Color tableBorderColor = parentTable.BorderColor;

            excelDocument.IsTableBorderColorTransparent = ExcelDocument.GetWinColor(tableBorderColor).A == 0;
            // Grid lines count as transparent when their colour has alpha 0 or their thickness is
            // 0.001 or less, so a near-zero thickness hides them just like a transparent colour.
            // Both flags stay on the document after this field and are read by labels rendered
            // later.
            excelDocument.IsGridLinesTransparent = ExcelDocument.GetWinColor(gridLinesColor).A == 0 || gridLinesThickness.Value <= 0.001;

            // A continuation table skips the top border entirely, so the cell keeps whatever top
            // border it already had. The other three sides are always set.
            if (!parentTable.Continuation)
            {
                SetTopBorder(tableRecordField, cellFormat, tableBorderThickness, tableBorderColor, gridLinesThickness, gridLinesColor, excelDocument.IsTableBorderColorTransparent);
            }

            SetLeftBorder(tableRecordField, cellFormat, tableBorderThickness, tableBorderColor, gridLinesThickness, gridLinesColor, excelDocument.IsTableBorderColorTransparent);
            SetBottomBorder(tableRecordField, parentTable, cellFormat, tableBorderThickness, tableBorderColor, gridLinesThickness, gridLinesColor, excelDocument.IsTableBorderColorTransparent);
            SetRightBorder(tableRecordField, parentTable, cellFormat, tableBorderThickness, tableBorderColor, gridLinesThickness, gridLinesColor, excelDocument.IsTableBorderColorTransparent);
        }

        /// <summary>
        /// The SetTopBorder
        /// </summary>
        /// <param name="tableRecordField">The tableRecordField<see cref="Infragistics.Reports.Instance.TableRecordField"/></param>
        /// <param name="cellFormat">The cellFormat<see cref="IWorksheetCellFormat"/></param>
        /// <param name="tableBorderThickness">The tableBorderThickness<see cref="Thickness"/></param>
        /// <param name="tableBorderColor">The tableBorderColor<see cref="Color"/></param>
        /// <param name="gridLinesThickness">The gridLinesThickness<see cref="Measure"/></param>
        /// <param name="gridLinesColor">The gridLinesColor<see cref="Color"/></param>
        /// <param name="isTableBorderTransparent">The isTableBorderTransparent<see cref="bool"/></param>
        private static void SetTopBorder(Infragistics.Reports.Instance.TableRecordField tableRecordField, IWorksheetCellFormat cellFormat,
            Thickness tableBorderThickness, Color tableBorderColor, Measure gridLinesThickness, Color gridLinesColor, bool isTableBorderTransparent)
        {
            // Only a field in record row 0 can take the table's top border, and only when that
            // border isn't transparent and its top thickness is positive. Every other case uses
            // the grid-line thickness and colour. A colour is written only when the resulting
            // style isn't None, and it is blended against the cell format.
            if (tableRecordField.Row == 0 && !isTableBorderTransparent && tableBorderThickness.Top.Value > 0)
            {
                cellFormat.TopBorderStyle = ExcelDocument.GetBorderStyle(tableBorderThickness.Top);
                if (cellFormat.TopBorderStyle != CellBorderLineStyle.None)
                {
                    cellFormat.TopBorderColorInfo = ExcelDocument.GetAlphaBlendedColor(tableBorderColor, cellFormat);
                }
            }
            else
            {
                // Inner edges, and outer edges whose table border is transparent or has zero
                // thickness, get a style derived from the grid-line thickness.
                cellFormat.TopBorderStyle = ExcelDocument.GetBorderStyle(gridLinesThickness);
                if (cellFormat.TopBorderStyle != CellBorderLineStyle.None)
                {
                    cellFormat.TopBorderColorInfo = ExcelDocument.GetAlphaBlendedColor(gridLinesColor, cellFormat);
                }
            }
        }

        /// <summary>
        /// The SetLeftBorder
        /// </summary>
        /// <param name="tableRecordField">The tableRecordField<see cref="Infragistics.Reports.Instance.TableRecordField"/></param>
        /// <param name="cellFormat">The cellFormat<see cref="IWorksheetCellFormat"/></param>
        /// <param name="tableBorderThickness">The tableBorderThickness<see cref="Thickness"/></param>
        /// <param name="tableBorderColor">The tableBorderColor<see cref="Color"/></param>
        /// <param name="gridLinesThickness">The gridLinesThickness<see cref="Measure"/></param>
        /// <param name="gridLinesColor">The gridLinesColor<see cref="Color"/></param>
        /// <param name="isTableBorderTransparent">The isTableBorderTransparent<see cref="bool"/></param>
        private static void SetLeftBorder(Infragistics.Reports.Instance.TableRecordField tableRecordField, IWorksheetCellFormat cellFormat,
            Thickness tableBorderThickness, Color tableBorderColor, Measure gridLinesThickness, Color gridLinesColor, bool isTableBorderTransparent)
        {
            // Works like SetTopBorder for the left side, with column 0 as the outer edge and the
            // table's left thickness.
            if (tableRecordField.Column == 0 && !isTableBorderTransparent && tableBorderThickness.Left.Value > 0)
            {
                cellFormat.LeftBorderStyle = ExcelDocument.GetBorderStyle(tableBorderThickness.Left);
                if (cellFormat.LeftBorderStyle != CellBorderLineStyle.None)
                {
                    cellFormat.LeftBorderColorInfo = ExcelDocument.GetAlphaBlendedColor(tableBorderColor, cellFormat);
                }
            }
            else
            {
                cellFormat.LeftBorderStyle = ExcelDocument.GetBorderStyle(gridLinesThickness);
                if (cellFormat.LeftBorderStyle != CellBorderLineStyle.None)
                {
                    cellFormat.LeftBorderColorInfo = ExcelDocument.GetAlphaBlendedColor(gridLinesColor, cellFormat);
                }
            }
        }

        /// <summary>
        /// The SetBottomBorder
        /// </summary>
        /// <param name="tableRecordField">The tableRecordField<see cref="Infragistics.Reports.Instance.TableRecordField"/></param>
        /// <param name="table">The table<see cref="Table"/></param>
        /// <param name="cellFormat">The cellFormat<see cref="IWorksheetCellFormat"/></param>
        /// <param name="tableBorderThickness">The tableBorderThickness<see cref="Thickness"/></param>
        /// <param name="tableBorderColor">The tableBorderColor<see cref="Color"/></param>
        /// <param name="gridLinesThickness">The gridLinesThickness<see cref="Measure"/></param>
        /// <param name="gridLinesColor">The gridLinesColor<see cref="Color"/></param>
        /// <param name="isTableBorderTransparent">The isTableBorderTransparent<see cref="bool"/></param>
        private static void SetBottomBorder(Infragistics.Reports.Instance.TableRecordField tableRecordField, Infragistics.Reports.Instance.Table table,
            IWorksheetCellFormat cellFormat, Thickness tableBorderThickness, Color tableBorderColor, Measure gridLinesThickness, Color gridLinesColor, bool isTableBorderTransparent)
        {
            // A field is in the last row when its rows reach the record count. For example, Row 3
            // with RowSpan 2 in a table of 5 records gives 5 >= 5. A split table never has a last
            // row here, so its bottom edge gets grid lines instead of the table border.
            bool isLastRow = !table.SplittedItem && tableRecordField.Row + tableRecordField.RowSpan >= table.Records.Count;
            if (isLastRow && !isTableBorderTransparent && tableBorderThickness.Bottom.Value > 0)
            {
                cellFormat.BottomBorderStyle = ExcelDocument.GetBorderStyle(tableBorderThickness.Bottom);
                if (cellFormat.BottomBorderStyle != CellBorderLineStyle.None)
                {
                    cellFormat.BottomBorderColorInfo = ExcelDocument.GetAlphaBlendedColor(tableBorderColor, cellFormat);
                }
            }
            else
            {
                // Inner bottom edges, and the last row when the table border doesn't qualify, use
                // the grid-line thickness and colour.
                cellFormat.BottomBorderStyle = ExcelDocument.GetBorderStyle(gridLinesThickness);
                if (cellFormat.BottomBorderStyle != CellBorderLineStyle.None)
                {
                    cellFormat.BottomBorderColorInfo = ExcelDocument.GetAlphaBlendedColor(gridLinesColor, cellFormat);
                }
            }
        }

        /// <summary>
        /// The SetRightBorder
        /// </summary>
        /// <param name="tableRecordField">The tableRecordField<see cref="Infragistics.Reports.Instance.TableRecordField"/></param>
        /// <param name="table">The table<see cref="Table"/></param>
        /// <param name="cellFormat">The cellFormat<see cref="IWorksheetCellFormat"/></param>
        /// <param name="tableBorderThickness">The tableBorderThickness<see cref="Thickness"/></param>
        /// <param name="tableBorderColor">The tableBorderColor<see cref="Color"/></param>
        /// <param name="gridLinesThickness">The gridLinesThickness<see cref="Measure"/></param>
        /// <param name="gridLinesColor">The gridLinesColor<see cref="Color"/></param>
        /// <param name="isTableBorderTransparent">The isTableBorderTransparent<see cref="bool"/></param>
        private static void SetRightBorder(Infragistics.Reports.Instance.TableRecordField tableRecordField, Infragistics.Reports.Instance.Table table,
            IWorksheetCellFormat cellFormat, Thickness tableBorderThickness, Color tableBorderColor, Measure gridLinesThickness, Color gridLinesColor, bool isTableBorderTransparent)
        {
            // A field is in the last column when its span reaches the number of column widths; for
            // example, Column 2 with ColumnSpan 2 in a four-column table gives 4 >= 4. Unlike the
            // bottom side, this side has no split check.
            bool isLastColumn = tableRecordField.Column + tableRecordField.ColumnSpan >= table.ColumnWidths.Count;
            if (isLastColumn && !isTableBorderTransparent && tableBorderThickness.Right.Value > 0)
            {
                cellFormat.RightBorderStyle = ExcelDocument.GetBorderStyle(tableBorderThickness.Right);
                if (cellFormat.RightBorderStyle != CellBorderLineStyle.None)
                {
                    cellFormat.RightBorderColorInfo = ExcelDocument.GetAlphaBlendedColor(tableBorderColor, cellFormat);
                }
            }
            else
            {
                // Inner right edges, and the last column when the table border doesn't qualify,
                // use the grid-line thickness and colour.
                cellFormat.RightBorderStyle = ExcelDocument.GetBorderStyle(gridLinesThickness);
                if (cellFormat.RightBorderStyle != CellBorderLineStyle.None)
                {
                    cellFormat.RightBorderColorInfo = ExcelDocument.GetAlphaBlendedColor(gridLinesColor, cellFormat);
                }
            }
        }
        #endregion //RenderHelpers
    }
}
