/*
 * Holds the constants used for Windows Metafile records, grouped into nested static classes by the
 * record field they fill. They cover the placeable header key, a bold weight cutoff, record
 * function codes, and the numeric values of GDI background modes, brush, hatch and pen styles,
 * fill modes, and text flags.
 */
namespace Infragistics.Documents.Reports.WMF
{
	internal static class Defs
	{
		/// <summary>
		/// Key that marks a placeable metafile header, stored as an unsigned 32-bit value.
		/// </summary>
		public const uint PlaceableKey		= 0x9ac6cdd7;

		/// <summary>
		/// Font weight cutoff that separates regular from bold faces.
		/// </summary>
		public const short BoldThreshold	= 600;

		/// <summary>
		/// Background mix mode values; both start at 1, so 0 is not a valid mode here.
		/// </summary>
		public static class BackMode
		{
			public const short Transparent	= 1;
			public const short Opaque		= 2;
		}

		/// <summary>
		/// Brush style codes; Solid is 0 and Null is 1, so a zero-initialized style value reads as
		/// solid.
		/// </summary>
		public static class BrushStyle
		{
			public const short Solid          = 0;
			public const short Null           = 1;
			public const short Hatched        = 2;
            public const short Pattern        = 3;
            public const short Indexed        = 4;
            public const short DIBPattern     = 5;
            public const short DIBPatternPt   = 6;
            public const short Pattern8x8     = 7;
            public const short DIBPattern8x8  = 8;
		}

		/// <summary>
		/// Polygon fill rule values; these also start at 1, so 0 matches neither.
		/// </summary>
		public static class FillMode
		{
			public const short Alternate	= 1;
			public const short Winding		= 2;
		}

		/// <summary>
		/// Record function codes, written into the 16-bit function field of each metafile record.
		/// </summary>
		public static class Functions
		{
			public const short Arc						= 0x0817;
			public const short Chord					= 0x0830;
			public const short CreateBitmap				= 0x06fe;
			public const short CreateBitmapIndirect		= 0x02fd;
			public const short CreateBrushIndirect		= 0x02fc;
			public const short CreateDIBPatternBrush	= 0x0142;
			public const short CreateFontIndirect		= 0x02fb;
			public const short CreatePalette			= 0x00f7;
			public const short CreatePatternBrush		= 0x01f9;
			public const short CreatePenIndirect		= 0x02fa;
			public const short CreateRegion				= 0x06ff;
			public const short DeleteObject				= 0x01f0;
			public const short DibStretchBlt			= 0x0b41;
			public const short Ellipse					= 0x0418;
			public const short ExtTextOut				= 0x0a32;
			public const short LineTo					= 0x0213;
			public const short MoveTo					= 0x0214;
			public const short OffsetWindowOrg			= 0x020f;
			public const short Pie						= 0x081a;
			public const short Polygon					= 0x0324;
			public const short Polyline					= 0x0325;
			public const short PolyPolygon				= 0x0538;
			public const short Rectangle				= 0x041b;
			public const short RestoreDC				= 0x0127;
			public const short RoundRect				= 0x061c;
			public const short SaveDC					= 0x001e;
			public const short SelectObject				= 0x012d;
			public const short SetBkColor				= 0x0201;
			public const short SetBkMode				= 0x0102;
			public const short SetPixel					= 0x041f;
			public const short SetPolyFillMode			= 0x0106;
			public const short SetTextAlign				= 0x012e;
			public const short SetTextCharExtra			= 0x0108;
			public const short SetTextColor				= 0x0209;
			public const short SetWindowExt				= 0x020c;
			public const short SetWindowOrg				= 0x020b;
			public const short StretchDIBits			= 0x0f43;
			public const short TextOut					= 0x0521;
		}

		/// <summary>
		/// Hatch pattern codes, meaningful when the brush style is Hatched.
		/// </summary>
		public static class HatchStyle
		{
			public const short Horizontal		= 0;
			public const short Vertical			= 1;
			public const short ForwardDiagonal	= 2;
			public const short BackwardDiagonal	= 3;
			public const short Cross			= 4;
			public const short DiagonalCross	= 5;
		}

		/// <summary>
		/// Pen style codes; Null (5) is the style that draws no outline.
		/// </summary>
		public static class PenStyle
		{
			public const short Solid		= 0;
			public const short Dash			= 1;
			public const short Dot			= 2;
			public const short DashDot		= 3;
			public const short DashDotDot	= 4;
			public const short Null			= 5;
		}

		/// <summary>
		/// These are bit flags to be combined, and some overlap. Center (6) contains the Right bit
		/// (2), and BaseLine (24) contains the Bottom bit (8). Test these two by their full value,
		/// because a test for Right alone also matches Center.
		/// </summary>
		public static class TextAlignment
		{
			public const short Position	= 0x0001;
			public const short Right	= 0x0002;
			public const short Center	= 0x0006;
			public const short Bottom	= 0x0008;
			public const short BaseLine	= 0x0018;
		}

		/// <summary>
		/// Text output option flags; Opaque (2) and Clipped (4) are separate bits, so both together
		/// give 6.
		/// </summary>
		public static class TextOut
		{
			public const short Opaque	= 0x0002;
			public const short Clipped	= 0x0004;
		}
	}
}
