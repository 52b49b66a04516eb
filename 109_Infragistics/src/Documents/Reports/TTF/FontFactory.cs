/*
 * Wraps a graphics font's ToStream output in a TTF Font.
 */
using Infragistics.Documents.Reports.Graphics;

namespace Infragistics.Documents.Reports.TTF
{
	static class FontFactory 
	{
		public static Font CreateFont(Graphics.Font font)
		{
			return new Font( font.ToStream( ) );
		}

	}
}
