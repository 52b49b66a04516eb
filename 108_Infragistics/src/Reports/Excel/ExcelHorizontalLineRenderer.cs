/*
 * Registered for HorizontalLine items on both Excel platforms; both render calls return
 * DoNotRender, so such lines add nothing to the worksheet.
 */
using Infragistics.Reports.Instance;
using Infragistics.Reports.Engine;
using Infragistics.Documents.Excel;

namespace Infragistics.Reports.Excel
{
    [ItemRendererAttribute(Platform = new string[] { ExcelDocument.Excel2003, ExcelDocument.Excel2007 }, ReportItemType = typeof(HorizontalLine))]
    internal class ExcelHorizontalLineRenderer : IReportItemRenderer
    {
        // Horizontal lines are not rendered to spreadsheets; BeginRender skips them.
        public RenderResult BeginRender(IRenderableElementRenderer document, IRenderableElement element)
        {
            return RenderResult.DoNotRender;
        }

        // Nothing is rendered here either, so no cleanup is needed.
        public RenderResult EndRender(IRenderableElementRenderer document, IRenderableElement element)
        {
            return RenderResult.DoNotRender;
        }
    }
}
