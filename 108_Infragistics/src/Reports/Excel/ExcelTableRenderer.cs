using System.Diagnostics.CodeAnalysis;
using Infragistics.Documents.Excel;
using Infragistics.Reports.Engine;
using Infragistics.Reports.Instance;
namespace Infragistics.Reports.Excel
{
    /// <summary>
    /// Defines the ExcelTableRenderer
    /// </summary>
    /// <seealso cref="Infragistics.Reports.Engine.IReportItemRenderer" />
    [ItemRendererAttribute(ReportItemType = typeof(Infragistics.Reports.Instance.Table), Platform = new string[] { "XLS", "XLSX" })]
    internal class ExcelTableRenderer : IReportItemRenderer
    {
        /// <summary>
        /// Defines the CellMargin
        /// </summary>
        internal const int CellMargin = 5;

        /// <summary>
        /// The BeginRender
        /// </summary>
        /// <param name="document">The document<see cref="IRenderableElementRenderer"/></param>
        /// <param name="element">The element<see cref="IRenderableElement"/></param>
        /// <returns>The <see cref="RenderResult"/></returns>
        public RenderResult BeginRender(IRenderableElementRenderer document, IRenderableElement element)
        {
            ExcelDocument excelDocument = document as ExcelDocument;
            Table table = element as Table;

            if (excelDocument == null || table == null)
            {
                return RenderResult.RenderFailed;
            }

            // Only the outermost table sets the start cell and the in-table flag; a nested table
            // reuses the first table's row and column.
            if (!excelDocument.InTable)
            {
                excelDocument.LayoutManager.AdjustCellPosition(table);
                excelDocument.InTable = true;
                excelDocument.FirstTableColumn = excelDocument.LayoutManager.Column;
                excelDocument.FirstTableRow = excelDocument.LayoutManager.Row;
            }

            // Spans are recalculated for every table, nested ones included, from the first table's
            // starting row and column.
            excelDocument.TableColumnSpans = excelDocument.LayoutManager.CalculateColspansForTable(excelDocument.FirstTableColumn, table);
            excelDocument.TableRowSpans = excelDocument.LayoutManager.CalculateRowspansForTable(excelDocument.FirstTableRow, table);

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
            ExcelDocument excelDocument = document as ExcelDocument;
            Table table = element as Table;

            if (excelDocument == null || table == null)
            {
                return RenderResult.RenderFailed;
            }

            // A nested table gives the spans back to the table holding it, whose remaining fields
            // follow; the flag is cleared at the end of the outermost table, so labels after it are
            // placed and bordered as standalone items.
            Table enclosing = GetEnclosingTable(table);
            if (enclosing != null)
            {
                excelDocument.TableColumnSpans = excelDocument.LayoutManager.CalculateColspansForTable(excelDocument.FirstTableColumn, enclosing);
                excelDocument.TableRowSpans = excelDocument.LayoutManager.CalculateRowspansForTable(excelDocument.FirstTableRow, enclosing);
            }
            else
            {
                excelDocument.InTable = false;
            }

            return RenderResult.DoNotRender;
        }

        /// <summary>
        /// Returns the nearest table holding the given item, or null outside tables.
        /// </summary>
        internal static Table GetEnclosingTable(ReportItem item)
        {
            ReportItem parent = item.Parent;
            while (parent != null && !(parent is Table))
            {
                parent = parent.Parent;
            }

            return (Table)parent;
        }
    }
}
