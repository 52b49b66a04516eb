using Infragistics.Documents.Excel;
using Infragistics.Reports.Engine;
using Infragistics.Reports.Instance;

namespace Infragistics.Reports.Excel
{
    /// <summary>
    /// Defines the ExcelTableRecordRenderer
    /// </summary>
    /// <seealso cref="Infragistics.Reports.Engine.IReportItemRenderer" />
    [ItemRendererAttribute(ReportItemType = typeof(Infragistics.Reports.Instance.TableRecord), Platform = new string[] { "XLS", "XLSX" })]
    internal class ExcelTableRecordRenderer : IReportItemRenderer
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
            TableRecord tableRecord = element as TableRecord;
            // Records draw nothing; the type is only checked so a mismatched element reports
            // RenderFailed.
            if (excelDocument == null || tableRecord == null)
            {
                return RenderResult.RenderFailed;
            }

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
            return RenderResult.DoNotRender;
        }
    }
}
