/*
 * Builds a PDF Font from a graphics font by passing the given index and the font's ToStream output
 * to the Font constructor.
 */
using Infragistics.Documents.Reports.PDF.Fonts;
using PdfFontFactory = Infragistics.Documents.Reports.PDF.Fonts.FontFactory;
using Infragistics.Documents.Reports.Graphics;

namespace Infragistics.Documents.Reports.PDF
{
	internal class FontFactory
	{
		public static Font CreateFont(int index, Graphics.Font font)
		{
			return new Font( index, font.ToStream( ) );
		}
	}
}
