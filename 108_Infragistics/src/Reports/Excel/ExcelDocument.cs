/*
 * Holds the state of one Excel export: a workbook with a single worksheet named "Report", a layout
 * manager that tracks the current cell, and shared collections that item renderers fill in.
 * Initialize must run first, because it picks the workbook format from the platform string,
 * creates the logger, workbook, dictionaries and layout manager. Renderers such as the image
 * renderer then read LayoutManager and queue shapes in ShapesToAdd, and Export writes the workbook
 * to a stream. Static helpers convert report colors, border widths and fills into the spreadsheet
 * library's types, blending translucent colors over the cell background.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;

using winDrawing = System.Drawing;

using Infragistics.Documents.Excel;
using Infragistics.Reports.Engine;
using Infragistics.Reports.Instance;
using Infragistics.Reports.Controls;
using Infragistics.Reports.Logging;

using mediaMedia = System.Windows.Media;

namespace Infragistics.Reports.Excel
{
    /// <summary>
    /// The Worksheet document binder
    /// </summary>
    [RenderingSurfaceAttribute(Platform = new string[] { ExcelDocument.Excel2003, ExcelDocument.Excel2007 }, ReportVisitor = typeof(NonPagedReportVisitor))]
    internal sealed class ExcelDocument : Document
	{
        // Platform identifiers used by the rendering attributes; Initialize tests only for
        // Excel2007, case-insensitively, so any other platform string, "XLS" included, produces
        // the 97-2003 format.
        internal const string Excel2003 = "XLS";
        internal const string Excel2007 = "XLSX";

		// Set from the report in Initialize and searched by name in the image renderer.
		private IEnumerable<EmbeddedImage> _embeddedImages;

        ///<summary>
        /// Property used by renderers to share information about rendered objects
        ///</summary>
        internal IDictionary<object, object> RenderedElements { get; set; }

        /// <summary>
        /// Workbook holding the whole report.
        /// </summary>
        internal Workbook Workbook { get; set; }

        /// <summary>
        /// Active worksheet.
        /// </summary>
        internal Worksheet ActiveWorksheet { get; set; }

        private bool _inTable;
		// Setting this to false clears both span lists and zeroes the layout manager's row and
		// column spans, so it requires Initialize to have run; setting it to true changes nothing
		// else.
		internal bool InTable
		{
			get { return _inTable; }
			set
			{
				_inTable = value;
                if (!_inTable)
                {
                    TableColumnSpans = null;
                    TableRowSpans = null;

                    _layoutManager.RowSpan = 0;
                    _layoutManager.ColumnSpan = 0;
                }
			}
		}

        internal Report Report { get; set; }

        /// <summary>
        /// The column where the inner table starts.
        /// </summary>
        internal int FirstTableColumn { get; set; }

        /// <summary>
        /// The row where the inner table starts.
        /// </summary>
        internal int FirstTableRow { get; set; }

        /// <summary>
        /// Rows to add after the table is laid out.
        /// Needed to calculate the inner table height.
        /// </summary>
        internal int RowsToAdd { get; set; }

        internal IList<int> TableColumnSpans { get; set; }

        internal IList<int> TableRowSpans { get; set; }

        // Queue of shapes built during rendering, each keyed by the shape itself with its z-index
        // and an optional action; created empty in Initialize, and adding the same shape twice
        // throws because the key must be unique.
        internal IDictionary<WorksheetShape, Tuple<int, Action>> ShapesToAdd { get; set; }

        /// <summary>
        /// Determines if the HeaderSection/FooterSection should not be turned into a table.
        /// </summary>
        internal bool InDetailSection { get; set; }

        /// <summary>
        /// Determines whether text boxes with fit active line height mode should apply StyleBorder.Color or transparent color for the borders.
        /// This is bacause Excel does not allow the border of the cell to use the column width in its calculation.
        /// </summary>
        internal bool IsTableBorderColorTransparent { get; set; }

        /// <summary>
        /// Determines whether cells have need to have their grid lines' color to be transparent.
        /// </summary>
        internal bool IsGridLinesTransparent { get; set; }

        // Parsed once when the type is initialized and used by GetCurrentCellBackground when a
        // cell has no background fill.
        private static readonly winDrawing.Color _whiteColor = GetWinColor(new Color("White"));

        internal static winDrawing.Color WhiteColor
        {
            get { return _whiteColor; }
        }

        private IBitmapRenderingService _bitmapRenderingService;
        internal IBitmapRenderingService BitmapRenderingService
        {
            get { return _bitmapRenderingService; }
        }

        private ILayoutManager _layoutManager;
        internal ILayoutManager LayoutManager
        {
            get { return _layoutManager; }
        }

        internal IEnumerable<EmbeddedImage> EmbeddedImages
        {
            get { return _embeddedImages; }
        }

		internal IDictionary<string, winDrawing.Image> LoadedImages { get; set; }

		// Throws if report is null; otherwise builds every piece of per-export state, so none of
		// the other instance members work before this call.
		public override void Initialize(IBitmapRenderingService bitmapRenderingService, string platform, IReportItemRendererFactory itemRendererFactory, Report report, IEnumerable<EmbeddedFont> embeddedFonts, IReportExporterEventsNotifier exporterEventsNotifier)
        {
            DataContract.NotNull(report, "report");
            base.Initialize(bitmapRenderingService, platform, itemRendererFactory, report, embeddedFonts, exporterEventsNotifier);
            // Default for every platform value except a case-insensitive match of "XLSX".
            WorkbookFormat format = WorkbookFormat.Excel97To2003;
            if (Excel2007.Equals(platform, StringComparison.OrdinalIgnoreCase))
            {
                format = WorkbookFormat.Excel2007;
                Log = LogManager.GetLogger(new string[] { "Engine", "Export", "Excel2007" });
            }
            else
            {
                Log = LogManager.GetLogger(new string[] { "Engine", "Export", "Excel2003" });
            }
            Workbook = new Workbook(format);
            RenderedElements = new Dictionary<object, object>();
            // The only worksheet created here; all rendered content goes to it as the active
            // sheet.
            ActiveWorksheet = Workbook.Worksheets.Add("Report");
            LoadedImages = new Dictionary<string, winDrawing.Image>();
            _embeddedImages = report.EmbeddedImages;
            _bitmapRenderingService = bitmapRenderingService;
            // Row offset starts at zero, so layout begins at the top of the sheet.
            _layoutManager = new LayoutManager(this, report) { RowOffset = 0 };

	        Report = report;
	        ShapesToAdd = new Dictionary<WorksheetShape, Tuple<int, Action>>();
        }

	    public override void Export(Stream targetStream)
        {
            // Saves the whole workbook to the caller's stream; the stream is left open for the
            // caller to manage.
            Action saveAction = () => Workbook.Save(targetStream);
            saveAction();
        }

        // Items placed further left or above than -1 are skipped entirely; for example Left = -1
        // still renders, while Left = -1.5 returns DoNotRender; the cast throws if the element is
        // not a ReportItem.
        public override RenderResult BeginRender(IRenderableElement element)
        {
            ReportItem reportItem = (ReportItem)element;
            if (reportItem.Left < -1 || reportItem.Top < -1)
            {
                return RenderResult.DoNotRender;
            }
            return base.BeginRender(element);
        }

        internal static WorkbookColorInfo GetAlphaBlendedColor(Color color, IWorksheetCellFormat cellFormat)
        {
            return GetAlphaBlendedColor(GetWinColor(color), GetCurrentCellBackground(cellFormat));
        }

        // A fully opaque color (A == 255) is used as is; any other alpha is blended over the
        // background, and the result is opaque because PerformAlphaBlending rebuilds it from R, G
        // and B only.
        internal static WorkbookColorInfo GetAlphaBlendedColor(winDrawing.Color color, winDrawing.Color background)
        {
            if (color.A == 255)
            {
                return new WorkbookColorInfo(color);
            }
            else
            {
                return new WorkbookColorInfo(PerformAlphaBlending(color, background));
            }
        }

        // Returns the background color of the cell's fill when the fill, its color info and its
        // color are all set, and white otherwise; the explicit cast throws if Fill is not a
        // CellFillPattern.
        internal static winDrawing.Color GetCurrentCellBackground(IWorksheetCellFormat cellFormat)
        {
            CellFillPattern fill = (CellFillPattern)cellFormat.Fill;
            if (fill != null && fill.BackgroundColorInfo != null && fill.BackgroundColorInfo.Color != null)
            {
                return  fill.BackgroundColorInfo.Color.Value ;
            }

            return WhiteColor;
        }

        // Parses the report color string into a WPF color, then copies its four channels into a
        // System.Drawing color.
        internal static winDrawing.Color GetWinColor(Color color)
        {
            mediaMedia.Color temp = Utilities.ParseColor(color.Value);
            return winDrawing.Color.FromArgb(temp.A, temp.R, temp.G, temp.B);
        }

        // Blending runs through dynamic dispatch on both colors; only R, G and B of the result are
        // kept, so alpha becomes 255.
        internal static winDrawing.Color PerformAlphaBlending(winDrawing.Color source, winDrawing.Color matte)
        {
            dynamic blended = Utilities.PerformDynamicAlphaBlending((dynamic)source, (dynamic)matte);
            return winDrawing.Color.FromArgb(blended.R, blended.G, blended.B);
        }
        
        // No outline when any of the four sides is thinner than 0.01 pt or the color is fully
        // transparent; for example a 1 pt border with Left = 0 gives null.
        internal static ShapeOutline GetShapeOutline(Thickness borderThickness, Color modelColor)
        {
            if (borderThickness.Top.InPoints < 0.01 || borderThickness.Left.InPoints < 0.01 || borderThickness.Bottom.InPoints < 0.01 || borderThickness.Right.InPoints < 0.01)
            {
                return null;
            }

            winDrawing.Color color = ExcelDocument.GetWinColor(modelColor);
            if (color.A == 0)
            {
                return null;
            }

            return ShapeOutline.FromColor(color);
        }

        // Returns null for a fully transparent color so no fill is applied; any other alpha is
        // passed through unchanged.
        internal static ShapeFill GetShapeFill(Color modelColor)
        {
            winDrawing.Color color = ExcelDocument.GetWinColor(modelColor);
            if (color.A == 0)
            {
                return null;
            }

            return ShapeFill.FromColor(color);
        }

        // Maps width in points to a line style: 1.5 and above is Thick, 1 up to 1.5 is Medium, 0.1
        // or less is None, and everything between is Thin; for example 0.75 gives Thin and 0.1
        // gives None.
        internal static CellBorderLineStyle GetBorderStyle(Measure measure)
        {
            double val = measure.InPoints;
            if (val >= 1.5)
                return CellBorderLineStyle.Thick;
            if (val >= 1)
                return CellBorderLineStyle.Medium;
            if (val <= 0.1)
                return CellBorderLineStyle.None;

            return CellBorderLineStyle.Thin;
        }

	    internal ColumnData GetColumnDataForItem(ReportItem item)
	    {
	        return _layoutManager.GetColumnDataForItem(item);
        }

	    // Does nothing for this document; the image renderer positions its output itself through
	    // LayoutManager and ShapesToAdd.
	    internal override void PlaceRenderedElement(ReportItem item, object element)
        {
        }

        // Does nothing here either; rendered items are not recorded through this path.
        internal override void AddToRenderedItems(ReportItem item, object rendered)
        {
        }
    }
}
