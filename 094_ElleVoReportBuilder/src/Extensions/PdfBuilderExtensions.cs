using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;

using PdfFileWriter;

using ContentAlignment = System.Drawing.ContentAlignment;
using FontStyle = System.Drawing.FontStyle;

namespace ElleVo.ReportBuilder
{
	/// <summary>
	/// Conversions from the report definition's WPF-flavoured settings to what PdfFileWriter takes.
	/// </summary>
	public static class PdfBuilderExtensions
	{
		/// <summary>
		/// Unknown (never set) falls back to Letter, the default of PdfBuilderOptions.
		/// </summary>
		public static PaperType ToPaperType(this PaperSize paperSize)
		{
			return paperSize switch
			{
				PaperSize.Legal => PaperType.Legal,
				PaperSize.A3 => PaperType.A3,
				PaperSize.A4 => PaperType.A4,
				PaperSize.A5 => PaperType.A5,
				_ => PaperType.Letter
			};
		}

		/// <summary>
		/// The page width left between the left and right margins.
		/// </summary>
		public static double DisplayWidth(this PdfPage page, PdfBuilderOptions options)
		{
			return page.Width() - options.Margin.Left - options.Margin.Right;
		}

		public static System.Drawing.Color ToDrawingColor(this System.Windows.Media.Color color)
		{
			return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
		}

		public static TextJustify ToPdfJustify(this Justify justify)
		{
			return justify switch
			{
				Justify.Center => TextJustify.Center,
				Justify.Right => TextJustify.Right,
				_ => TextJustify.Left
			};
		}

		public static ContentAlignment ToContentAlignment(this Alignment alignment)
		{
			return alignment switch
			{
				Alignment.TopLeft => ContentAlignment.TopLeft,
				Alignment.TopCenter => ContentAlignment.TopCenter,
				Alignment.TopRight => ContentAlignment.TopRight,
				Alignment.MiddleLeft => ContentAlignment.MiddleLeft,
				Alignment.MiddleCenter => ContentAlignment.MiddleCenter,
				Alignment.MiddleRight => ContentAlignment.MiddleRight,
				Alignment.BottomLeft => ContentAlignment.BottomLeft,
				Alignment.BottomCenter => ContentAlignment.BottomCenter,
				Alignment.BottomRight => ContentAlignment.BottomRight,
				_ => throw new ArgumentOutOfRangeException(nameof(alignment))
			};
		}

		/// <summary>
		/// The font family in the style's bold and italic, embedded in the PDF.
		/// </summary>
		public static PdfFont ToPdfFont(this Style style, PdfDocument document, string fontFamily)
		{
			FontStyle fontStyle = FontStyle.Regular;

			if (style.IsBold)
			{
				fontStyle |= FontStyle.Bold;
			}

			if (style.IsItalic)
			{
				fontStyle |= FontStyle.Italic;
			}

			return PdfFont.CreatePdfFont(document, fontFamily, fontStyle, true);
		}

		public static PdfTableStyle ToPdfStyle(this Style style, PdfDocument document, string fontFamily, int fontSize)
		{
			return new PdfTableStyle(new PdfDrawTextCtrl(style.ToPdfFont(document, fontFamily), fontSize))
			{
				Alignment = style.ContentAlignment.ToContentAlignment(),
				BackgroundColor = style.BackgroundColor.ToDrawingColor(),
				TextColor = style.TextColor.ToDrawingColor(),
				MultiLineText = style.IsMultiline
			};
		}

		/// <summary>
		/// Column definitions are percentages of the total width (the callers' add up to 100).
		/// </summary>
		public static IEnumerable<double> ToColumnWidths(this IEnumerable<int> columnDefinitions, double totalWidth)
		{
			return columnDefinitions.Select(percent => totalWidth * percent / 100d);
		}

		/// <summary>
		/// Copies a WPF bitmap into a GDI+ bitmap through a PNG in memory, keeping transparency.
		/// </summary>
		public static System.Drawing.Bitmap ImageWpfToGdi(this BitmapSource image)
		{
			var encoder = new PngBitmapEncoder();
			encoder.Frames.Add(BitmapFrame.Create(image));

			using (var stream = new MemoryStream())
			{
				encoder.Save(stream);
				stream.Position = 0;

				// GDI+ needs its source stream for the bitmap's lifetime, so the bitmap is copied
				// off the stream before the stream is closed.
				using (var fromStream = new System.Drawing.Bitmap(stream))
				{
					return new System.Drawing.Bitmap(fromStream);
				}
			}
		}
	}
}
