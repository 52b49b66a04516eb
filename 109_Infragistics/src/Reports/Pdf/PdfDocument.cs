/*
 * Turns a report into a PDF or XPS file through the Infragistics report object model. Initialize
 * must run first: it creates the empty PdfReport, the RenderedElements and LoadedImages maps and
 * the font caches that every other member reads. While rendering, item renderers call the static
 * helpers. These put an item on CurrentRoot at its absolute position, or into a new site of the
 * grid cell that was recorded for the item's parent through AddToRenderedItems. Font requests go
 * through the cache, then the report's embedded fonts, then the registered font loaders, and last
 * a font chosen by family name. Export then publishes PdfReport to the stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

using Infragistics.Documents.Reports.Graphics;
using Infragistics.Documents.Reports.Report;
using Infragistics.Documents.Reports.Report.Grid;
using Infragistics.Documents.Reports.Report.Section;
using Infragistics.Reports.Controls;
using Infragistics.Reports.Engine;
using Infragistics.Reports.Instance;

using InternalFontStyle = Infragistics.Documents.Reports.Graphics.FontStyle;
using InternalColor = Infragistics.Documents.Reports.Graphics.Color;
using InternalPen = Infragistics.Documents.Reports.Graphics.Pen;
using InternalBrush = Infragistics.Documents.Reports.Graphics.Brush;
using System.Security.Permissions;
using Infragistics.Reports.Logging;
using System.Linq;

using WpfColor = System.Windows.Media.Color;
namespace Infragistics.Reports.Pdf
{
	/// <summary>
	/// Exports report to XPS and PDF files.
	/// </summary>
	[RenderingSurface(
		Platform = new string[] { Pdf, Xps },
		ReportVisitor = typeof(PagedReportVisitor))]
	internal sealed class PdfDocument : Document
	{
		#region Static Members

		#region Internal

		// Initialize compares the platform with Pdf to pick the logger name, and Export compares
		// it with Xps to pick the format, so any platform value other than "XPS" is published as
		// PDF.
		internal const string Pdf = "PDF";
		internal const string Xps = "XPS";
		// Key looked up in ExportPreferences during Export.
		internal const string IncludePrintingScript = "IncludePrintingScript";

		#endregion

		#region Public Methods

		// When the item's parent is the current section, the image goes on CurrentRoot at the
		// item's position. Otherwise, if the parent was recorded as a grid cell, a new site is
		// added to that cell and the image goes there at the same coordinates. Any other parent,
		// including one never recorded, falls back to CurrentRoot.
		internal static Infragistics.Documents.Reports.Report.IImage AddImage(PdfDocument pdfDocument, ReportItem item, Infragistics.Documents.Reports.Graphics.Image pdfImage)
		{
			Infragistics.Documents.Reports.Report.IImage result;
			if (item.Parent == pdfDocument.CurrentSection)
			{
				result = pdfDocument.CurrentRoot.AddImage(pdfImage, (float)item.PositionXInPt, (float)item.PositionYInPt);
			}
			else
			{
				IGridCell gridCell = null;
				object reportItem;
				// The null check is needed because Dictionary.TryGetValue throws on a null key.
				if (item.Parent != null && pdfDocument.RenderedElements.TryGetValue(item.Parent, out reportItem))
				{
					// A recorded element that is not a grid cell gives null here, which sends the
					// item to CurrentRoot.
					gridCell = reportItem as IGridCell;
				}
				result = (gridCell == null) ?
					pdfDocument.CurrentRoot.AddImage(pdfImage, (float)item.PositionXInPt, (float)item.PositionYInPt) :
					gridCell.AddSite().AddImage(pdfImage, (float)item.PositionXInPt, (float)item.PositionYInPt);
			}
			return result;
		}


		// Same placement rule as AddImage, except that inside a grid cell the placeholder site
		// sits at 0,0 of the new cell site and the item's position is not used.
		internal static ISite AddImagePlaceholder(PdfDocument pdfDocument, ReportItem item)
		{
			ISite result;
			if (item.Parent == pdfDocument.CurrentSection)
			{
				result = pdfDocument.CurrentRoot.AddSite((float)item.PositionXInPt, (float)item.PositionYInPt);
			}
			else
			{
				IGridCell gridCell = null;
				object reportItem;
				if (item.Parent != null && pdfDocument.RenderedElements.TryGetValue(item.Parent, out reportItem))
				{
					gridCell = reportItem as IGridCell;
				}
				result = (gridCell == null) ?
				pdfDocument.CurrentRoot.AddSite((float)item.PositionXInPt, (float)item.PositionYInPt) : gridCell.AddSite().AddSite(0, 0);
			}
			return result;
		}

		// Same placement rule as AddImage, with a rule in place of an image.
		internal static IRule AddRule(PdfDocument pdfDocument, ReportItem item)
		{
			IRule result;
			if (item.Parent == pdfDocument.CurrentSection)
			{
				result = pdfDocument.CurrentRoot.AddRule((float)item.PositionXInPt, (float)item.PositionYInPt);
			}
			else
			{
				IGridCell gridCell = null;
				object reportItem;
				if (item.Parent != null && pdfDocument.RenderedElements.TryGetValue(item.Parent, out reportItem))
				{
					gridCell = reportItem as IGridCell;
				}

				result = (gridCell == null) ?
					pdfDocument.CurrentRoot.AddRule((float)item.PositionXInPt, (float)item.PositionYInPt) :
					gridCell.AddSite().AddRule((float)item.PositionXInPt, (float)item.PositionYInPt);
			}
			return result;
		}

		// A width of zero or less gives null, so callers get no border at all. Otherwise the pen
		// width is the measure converted to points.
		internal static Border GetBorder(Measure width, Color color)
		{
			var result = width.Value > 0 ?
				new Border(new InternalPen(GetColor(color.Value), (float)width.InPoints)) :
				null;

			return result;
		}

		internal static Border GetDoubledBorder(Measure width, Color color)
		{
			var result = GetBorder(GetDoubledMeasure(width), color);
			return result;
		}

		// Doubles the value and keeps the unit, so 1.5 pt becomes 3 pt; the conversion to points
		// happens later in GetBorder.
		internal static Measure GetDoubledMeasure(Measure measure)
		{
			return new Measure(2 * measure.Value, measure.Unit);
		}

		// Writes into the given Paddings object, converting each side to points.
		internal static void SetPadding(Paddings paddings, Thickness padding)
		{
			paddings.Left = (float)padding.Left.InPoints;
			paddings.Top = (float)padding.Top.InPoints;
			paddings.Right = (float)padding.Right.InPoints;
			paddings.Bottom = (float)padding.Bottom.InPoints;
		}

		// Wraps the parsed color in a solid brush; the result stays null only when GetColor yields
		// null.
		internal static InternalBrush GetBrush(string aColor)
		{
			var color = GetColor(aColor);
			InternalBrush result = null;

			if (color != null)
			{
				result = new SolidColorBrush(color);
			}

			return result;
		}

		// The width is used as given, with no unit conversion, and the line style maps through
		// GetDashStyle.
		internal static InternalPen GetPen(string color, float width, LineStyle lineStyle)
		{
			var internalColor = GetColor(color);
			var dashStyle = GetDashStyle(lineStyle);
			var internalPen = new InternalPen(internalColor, width, dashStyle);
			return internalPen;
		}

		// Any value not listed falls back to Top.
		internal static Infragistics.Documents.Reports.Report.Alignment GetVerticalAlignment(VerticalAlign verticalAlign)
		{
			switch (verticalAlign)
			{
				case VerticalAlign.Top:
					return Infragistics.Documents.Reports.Report.Alignment.Top;
				case VerticalAlign.Middle:
					return Infragistics.Documents.Reports.Report.Alignment.Middle;
				case VerticalAlign.Bottom:
					return Infragistics.Documents.Reports.Report.Alignment.Bottom;
				default:
					return Infragistics.Documents.Reports.Report.Alignment.Top;
			}
		}

		// Any value not listed falls back to Left.
		internal static Infragistics.Documents.Reports.Report.Alignment GetHorizontalAlignment(TextAlign horizontalAlign)
		{
			switch (horizontalAlign)
			{
				case TextAlign.Left:
					return Infragistics.Documents.Reports.Report.Alignment.Left;
				case TextAlign.Center:
					return Infragistics.Documents.Reports.Report.Alignment.Center;
				case TextAlign.Right:
					return Infragistics.Documents.Reports.Report.Alignment.Right;
				default:
					return Infragistics.Documents.Reports.Report.Alignment.Left;
			}
		}

		// Any value not listed falls back to a solid line.
		internal static DashStyle GetDashStyle(LineStyle lineStyle)
		{
			switch (lineStyle)
			{
				case LineStyle.Solid:
					return DashStyle.Solid;
				case LineStyle.Dash:
					return DashStyle.Dash;
				case LineStyle.DashDot:
					return DashStyle.DashDot;
				case LineStyle.DashDotDot:
					return DashStyle.DashDotDot;
				case LineStyle.Dot:
					return DashStyle.Dot;
				default:
					return DashStyle.Solid;
			}
		}

		// A color with alpha 0 yields null, so a fully transparent color produces no background
		// object.
		internal static Background GetBackground(string aColor)
		{
			var color = GetColor(aColor);

			Background result = null;

			if (color != null && color.A > 0)
			{
				result = new Background(color);
			}

			return result;
		}
		
		// Parses the string with Utilities.ParseColor and copies the alpha, red, green and blue
		// channels into the internal color type.
		internal static InternalColor GetColor(string aColor)
		{
			var color = Utilities.ParseColor(aColor);
			var result = new InternalColor(color.A, color.R, color.G, color.B);
			return result;
		}

		#endregion

		#endregion // Static Members

		#region Instance Members

		#region Private Fields

		// Set from report.EmbeddedImages in Initialize.
		private IEnumerable<EmbeddedImage> _embeddedImages;
		private string _platform;
		private IBitmapRenderingService _bitmapRenderingService;
		// Queried by TryGetExternalEmbeddedFonts for every registered font loader.
		private readonly IRuntimeServices runtimeServices = new RuntimeServiceManager();
		// Holds font bytes keyed by the requested family, weight and style, not by the face that
		// was actually found.
		private FontCache _fontCache;
		// Maps a requested family, weight and style to the weight and style that resolution
		// settled on. Resolution can fall back to another face, so a later cache hit must rebuild
		// the font with that face's style.
		private Dictionary<Tuple<string, FontWeight, FontStyle>, Tuple<FontWeight, FontStyle>> _resolvedFontStyles;

		#endregion // Private Fields

		#region Properties

		#region Internal

		// Maps each report item to what was rendered for it. It is filled by AddToRenderedItems
		// and read by the placement helpers to find a parent grid cell.
		internal Dictionary<object, object> RenderedElements { get; set; }
		internal IGridColumn[] Columns { get; set; }
		internal int CurrentColumn { get; set; }
		// The placement helpers compare an item's parent with this to decide whether the item goes
		// directly on CurrentRoot.
		internal Infragistics.Reports.Instance.Section CurrentSection { get; set; }
		internal ISite CurrentRoot { get; set; }
		internal Dictionary<string, Infragistics.Documents.Reports.Graphics.Image> LoadedImages { get; set; }
		internal ISection Section { get; set; }
		internal Infragistics.Documents.Reports.Report.Report PdfReport { get; set; }

		internal string Platform { get { return _platform; } }

		internal IBitmapRenderingService BitmapRenderingService
		{
			get { return _bitmapRenderingService; }
		}

		#endregion // Internal

		#region Public

		public ISite SectionRoot { get; set; }

		public IEnumerable<EmbeddedImage> EmbeddedImages
		{
			get { return _embeddedImages; }
		}

		#endregion // Public

		#endregion // Properties

		#region Methods

		#region Interface Implementations

		#region Document

		// The printing script is enabled only when the preference equals "true" in any letter
		// case: "True" becomes "TRUE" and matches, while "yes" does not. PdfReport must already
		// exist, so Initialize has to run first.
		public override void Export(Stream targetStream)
		{
			DataContract.NotNull(targetStream, "targetStream");

			string includePrintingScriptValue;
			if (ExportPreferences.TryGetValue(IncludePrintingScript, out includePrintingScriptValue) &&
				"TRUE".Equals(includePrintingScriptValue.ToUpperInvariant()))
			{
				PdfReport.IncludePrintingScript = true;
			}

			// Publishes as XPS only for the "XPS" platform; every other platform is written as
			// PDF.
			PdfReport.Publish(targetStream, _platform == Xps ? Infragistics.Documents.Reports.Report.FileFormat.Xps : Infragistics.Documents.Reports.Report.FileFormat.Pdf);
		}

		// Runs the base initialization first and then replaces the report and all maps and caches.
		// Calling it again therefore throws away anything already rendered.
		public override void Initialize(IBitmapRenderingService bitmapRenderingService, string platform, IReportItemRendererFactory itemRendererFactory, Report report, IEnumerable<EmbeddedFont> embeddedFonts, IReportExporterEventsNotifier exporterEventsNotifier)
		{
			DataContract.NotNull(report, "report");

			base.Initialize(bitmapRenderingService, platform, itemRendererFactory, report, embeddedFonts, exporterEventsNotifier);

			PdfReport = new Infragistics.Documents.Reports.Report.Report();
			this.RenderedElements = new Dictionary<object, object>();
			this.LoadedImages = new Dictionary<string, Infragistics.Documents.Reports.Graphics.Image>();
			// The logger category ends in "Pdf" for the PDF platform and "Xps" for any other.
			this.Log = LogManager.GetLogger(new[] { "Engine", "Export", platform == Pdf ? "Pdf" : "Xps" });

			_platform = platform;
			_embeddedImages = report.EmbeddedImages;
			_bitmapRenderingService = bitmapRenderingService;

			_fontCache = new FontCache();
			_resolvedFontStyles = new Dictionary<Tuple<string, FontWeight, FontStyle>, Tuple<FontWeight, FontStyle>>();
		}

		#endregion // Document

		#region IPdfPagedDocument

		// Looks up the cache under the requested key first. On a miss it tries the report's
		// embedded fonts and then the external loaders; whichever succeeds is registered under the
		// requested key together with the resolved weight and style. For example, a Bold Italic
		// request answered only by a Bold face is stored as Bold with Normal style, and the next
		// identical request rebuilds it from the cache as Bold. If neither source has data, a font
		// is made by family name with styles simulated. Any exception falls back to Verdana.
		internal Infragistics.Documents.Reports.Graphics.Font GetFontWithStyle(string fontFamily, Measure fontSize, FontWeight fontWeight, FontStyle fontStyle, TextDecoration textDecoration)
		{
			Infragistics.Documents.Reports.Graphics.Font result;

			try
			{
				FontWeight originalWeight = fontWeight;
				FontStyle originalStyle = fontStyle;
				
				// check if it is registered - from before
				byte[] cachedFont = _fontCache.GetFont(fontFamily, originalWeight, originalStyle);

				if (cachedFont != null)
				{					
					Tuple<FontWeight, FontStyle> resolvedStyle;
					if (_resolvedFontStyles.TryGetValue(Tuple.Create(fontFamily, originalWeight, originalStyle), out resolvedStyle))
					{
						fontWeight = resolvedStyle.Item1;
						fontStyle = resolvedStyle.Item2;
					}
					var fontStyleFromTypography = ToInternalStyle(fontWeight, fontStyle);					
					// A font found in the cache is built with the weight and style that the
					// resolver settled on during the first lookup.
					result = new Infragistics.Documents.Reports.Graphics.Font(fontFamily, (float)fontSize.InPoints, fontStyleFromTypography, cachedFont);
				}
				else
				{
					// The resolver may change fontWeight and fontStyle through ref when it falls
					// back to another face.
					if (this.TryResolveFont(fontFamily, ref fontWeight, ref fontStyle, out cachedFont))
					{
						_fontCache.RegisterFont(fontFamily, originalWeight, originalStyle, cachedFont);
						_resolvedFontStyles[Tuple.Create(fontFamily, originalWeight, originalStyle)] = Tuple.Create(fontWeight, fontStyle);

						var fontStyleFromTypography = ToInternalStyle(fontWeight, fontStyle);
						result = new Infragistics.Documents.Reports.Graphics.Font(fontFamily, (float)fontSize.InPoints, fontStyleFromTypography, cachedFont);

					}
					else
					{
						// Reached only when none of the report's embedded fonts provide data; the
						// loaders may also adjust the weight and style.
						if (this.TryGetExternalEmbeddedFonts(fontFamily, ref fontWeight, ref fontStyle, out cachedFont))
						{
							_fontCache.RegisterFont(fontFamily, originalWeight, originalStyle, cachedFont);
							_resolvedFontStyles[Tuple.Create(fontFamily, originalWeight, originalStyle)] = Tuple.Create(fontWeight, fontStyle);

							var fontStyleFromTypography = ToInternalStyle(fontWeight, fontStyle);
							result = new Infragistics.Documents.Reports.Graphics.Font(fontFamily, (float)fontSize.InPoints, fontStyleFromTypography, cachedFont);
						}
						else
						{
							// No font bytes are available here, so the style is set by checking
							// which faces of the family are installed.
							result = new Infragistics.Documents.Reports.Graphics.Font(fontFamily, (float)fontSize.InPoints);
							result = ApplyStyles(fontFamily, fontStyle, fontWeight, result);
						} 
					}
				}		
			}
			catch (Exception)
			{
				result = new Infragistics.Documents.Reports.Graphics.Font("Verdana", (float)fontSize.InPoints);
				// The style check still uses the requested family name, not Verdana.
				result = ApplyStyles(fontFamily, fontStyle, fontWeight, result);
			}

			// Only Underline is mapped; other decoration values leave the font unchanged.
			if (textDecoration == TextDecoration.Underline)
			{
				result.Underline = true;
			}

			return result;
		}

		// Italic is set when it is requested, or when the family is installed without a regular
		// face but with an italic one. Bold is added when it is requested, or when only a bold
		// face is installed. Italic replaces the existing style while bold is OR-ed in, so a
		// family installed with only a Bold face comes out bold even for a Normal request.
		private static Infragistics.Documents.Reports.Graphics.Font ApplyStyles(string fontFamily, FontStyle fontStyle, FontWeight fontWeight, Infragistics.Documents.Reports.Graphics.Font font)
		{			
			bool isNormalStyleAvailable = IsNormalFontStyleSupported(fontFamily);
			bool isItalicsStyleAvailable = IsItalicFontStyleSupported(fontFamily);
			bool isBoldStyleAvailable = IsBoldFontStyleSupported(fontFamily);

			if (fontStyle == FontStyle.Italic || (!isNormalStyleAvailable && isItalicsStyleAvailable == true))
			{
				font.Style = InternalFontStyle.Italic;
			}

			if (fontWeight == FontWeight.Bold || (!isNormalStyleAvailable && !isItalicsStyleAvailable && isBoldStyleAvailable == true))
			{
				font.Style |= InternalFontStyle.Bold;
			}

			return font;
		}

		// Every combination other than the three listed, including Bold with Italic and any other
		// weight value, maps to Bold|Italic.
		private static InternalFontStyle ToInternalStyle(FontWeight fontWeight, FontStyle fontStyle)
		{
			if (fontWeight == FontWeight.Normal && fontStyle == FontStyle.Normal)
			{
				return InternalFontStyle.Regular;
			}

			if (fontWeight == FontWeight.Bold && fontStyle == FontStyle.Normal)
			{
				return InternalFontStyle.Bold;
			}
			
			if (fontWeight == FontWeight.Normal && fontStyle == FontStyle.Italic)
			{				
				return InternalFontStyle.Italic;
			}
			
			return InternalFontStyle.Bold | InternalFontStyle.Italic;			
		}

		private static bool IsNormalFontStyleSupported(string fontName)
		{
			// Enumerates the installed System.Drawing font families on each call and matches the
			// name exactly, with case counting.
			bool supports = System.Drawing.FontFamily.Families.Any(ff => ff.Name.Equals(fontName) && ff.IsStyleAvailable(System.Drawing.FontStyle.Regular));
			return supports;
		}

		private static bool IsItalicFontStyleSupported(string fontName)
		{
			bool supports = System.Drawing.FontFamily.Families.Any(ff => ff.Name.Equals(fontName) && ff.IsStyleAvailable(System.Drawing.FontStyle.Italic));
			return supports;
		}

		private static bool IsBoldFontStyleSupported(string fontName)
		{
			bool supports = System.Drawing.FontFamily.Families.Any(ff => ff.Name.Equals(fontName) && ff.IsStyleAvailable(System.Drawing.FontStyle.Bold));
			return supports;
		}

		#endregion // IPdfPagedDocument

		#region PagedDocument

		// Does nothing, because the helpers already attach elements to CurrentRoot or to a grid
		// cell when they create them.
		internal override void PlaceRenderedElement(ReportItem item, object element)
		{
		}

		internal override void AddToRenderedItems(ReportItem item, object rendered)
		{
			// Overwrites any earlier entry for the same item.
			RenderedElements[item] = rendered;
		}

		#endregion // PagedDocument

		#endregion

		#endregion // Methods

		#endregion // Instance Members

		// Asks each registered loader in turn, and the first one that succeeds wins. On failure
		// the data is an empty array rather than null.
		private bool TryGetExternalEmbeddedFonts(string fontFamily, ref FontWeight fontWeight, ref FontStyle fontStyle, out byte[] data)
		{
			var loaders = this.runtimeServices.ResolveAll<IFontLoader, IFontLoaderCapabilities>();

			foreach (var loader in loaders)
			{
				if (loader.Value.TryGetExternalEmbeddedFonts(fontFamily, ref fontWeight, ref fontStyle, out data))
				{
					return true;
				}
			}
			data = new byte[]{};
			return false;
		}

		// Keeps only the report's embedded fonts whose name matches exactly. With no match it
		// returns false and the data is null. Each match is tried with the requested style and
		// weight.
		private bool TryResolveFont(string fontFamily, ref FontWeight fontWeight, ref FontStyle fontStyle, out byte[] data)
		{
			data = null;

			IEnumerable<EmbeddedFont> potentialEmbeddedFonts = this.EmbeddedFonts.Where(f => f.Name.Equals(fontFamily));

			if (!potentialEmbeddedFonts.Any())
			{
				return false;
			}

			foreach (var embeddedFont in potentialEmbeddedFonts)
			{
				data = embeddedFont.GetFontData(fontStyle, fontWeight);
				if (data != null)
				{
					return true;
				}	
			}

			// Cascade - so we could try to find an embedded font with another style

			var fallbackFont = potentialEmbeddedFonts.FirstOrDefault();
			// The fallbacks use only the first match. They try Normal style with the requested
			// weight, then the requested style with Normal weight, then both Normal, and write
			// back whichever part was relaxed. A Bold Italic request against a font that has only
			// Bold data stops at the first step and returns fontStyle Normal.
			data = fallbackFont.GetFontData(FontStyle.Normal, fontWeight);
			if (data != null)
			{
				fontStyle = FontStyle.Normal;
				return true;
			}

			data = fallbackFont.GetFontData(fontStyle, FontWeight.Normal);
			if (data != null)
			{
				fontWeight = FontWeight.Normal;
				return true;
			}

			data = fallbackFont.GetFontData(FontStyle.Normal, FontWeight.Normal);
			if (data != null)
			{				
				fontStyle = FontStyle.Normal;
				fontWeight = FontWeight.Normal;
				return true;
			}
			
			return false;
		}
	}
}
