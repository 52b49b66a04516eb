/*
 * Opens and closes a report section on the active worksheet. BeginRender records the section on
 * the layout manager and fills the section's rows with its background colour. EndRender adds the
 * shapes that label renderers queued in ShapesToAdd during the section, in ascending z-index
 * order. It runs each shape's callback right after that shape is added, then empties the queue and
 * resets the layout column to 0. The queue is therefore emptied at the end of every section, and
 * only shapes queued between BeginRender and EndRender are added.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Infragistics.Documents.Excel;
using Infragistics.Reports.Engine;
using Infragistics.Reports.Instance;

namespace Infragistics.Reports.Excel
{
    /// <summary>
    /// Defines the ExcelSectionRenderer
    /// </summary>
    /// <seealso cref="Infragistics.Reports.Engine.IReportItemRenderer" />
    [ItemRendererAttribute(ReportItemType = typeof(Infragistics.Reports.Instance.Section), Platform = new string[] { "XLS", "XLSX" })]
    internal class ExcelSectionRenderer : IReportItemRenderer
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
            Infragistics.Reports.Instance.Section section = element as Infragistics.Reports.Instance.Section;

            // A document that isn't an ExcelDocument, or an element that isn't a Section, returns
            // RenderFailed and changes nothing.
            if (excelDocument == null || section == null)
            {
                return RenderResult.RenderFailed;
            }

            // The layout manager keeps this section as its current one before the background is
            // painted.
            excelDocument.LayoutManager.Section = section;
            DrawBackground(excelDocument, section);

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
            Infragistics.Reports.Instance.Section section = element as Infragistics.Reports.Instance.Section;

            if (excelDocument == null || section == null)
            {
                return RenderResult.RenderFailed;
            }

            // The query is lazy and reads ShapesToAdd while the loop runs, so the queue is cleared
            // only after the loop. OrderBy is stable, so shapes with equal z-index keep the
            // queue's enumeration order.
            IEnumerable<WorksheetShape> worksheetShapes = excelDocument.ShapesToAdd.OrderBy(p => p.Value.Item1).Select(p => p.Key);

            foreach (WorksheetShape textShape in worksheetShapes)
            {
                excelDocument.ActiveWorksheet.Shapes.Add(textShape);
                // The callback runs only after its shape is in the worksheet. Label callbacks use
                // it to set the font of the shape text.
                Action action = excelDocument.ShapesToAdd[textShape].Item2;

                if (action != null)
                {
                    action();
                }
            }

            excelDocument.ShapesToAdd.Clear();

            // The next section starts again from worksheet column 0.
            excelDocument.LayoutManager.Column = 0;
            return RenderResult.DoNotRender;
        }

        #region SectionRenderHelpers

        /// <summary>
        /// The DrawBackground
        /// </summary>
        /// <param name="excelDocument">The excelDocument<see cref="ExcelDocument"/></param>
        /// <param name="section">The section<see cref="Infragistics.Reports.Instance.Section"/></param>
        private static void DrawBackground(ExcelDocument excelDocument, Infragistics.Reports.Instance.Section section)
        {
            // A transparent background becomes white, and a partly transparent one is blended over
            // white. An opaque background is used as it is, so every painted cell gets an opaque
            // fill. Rows run from the section's row plus the layout RowOffset, for RowSpan rows;
            // for example, row 3 with offset 10 and span 2 paints rows 13 and 14. Columns always
            // start at 0 and cover ColumnSpan columns.
            RowData sectionRowData = excelDocument.LayoutManager.GetRowDataForItem(section, 0L);
            ColumnData sectionColumnData = excelDocument.LayoutManager.GetColumnDataForItem(section);

            System.Drawing.Color sectionBackgroundColor = ExcelDocument.GetWinColor(section.Background);
            if (sectionBackgroundColor.A == 0)
            {
                sectionBackgroundColor = ExcelDocument.WhiteColor;
            }
            else if (sectionBackgroundColor.A < 255)
            {
                sectionBackgroundColor = ExcelDocument.PerformAlphaBlending(sectionBackgroundColor, ExcelDocument.WhiteColor);
            }

            for (int row = sectionRowData.Row + excelDocument.LayoutManager.RowOffset; row < sectionRowData.Row + excelDocument.LayoutManager.RowOffset + sectionRowData.RowSpan; row++)
            {
                for (int column = 0; column < sectionColumnData.ColumnSpan; column++)
                {
                    // Set cell background color
                    IWorksheetCellFormat cellFormat = excelDocument.ActiveWorksheet.Rows[row].Cells[column].CellFormat;
                    cellFormat.Fill = CellFill.CreateSolidFill(sectionBackgroundColor);
                }
            }
        }
        #endregion //SectionRenderHelpers
    }
}
