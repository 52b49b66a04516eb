/*
 * Caches raw font bytes in memory, keyed by family, weight and style. A lookup returns null on a
 * miss, and registering the same combination again replaces the earlier bytes.
 */
using System.Collections.Generic;
namespace Infragistics.Reports.Pdf
{
    internal class FontCache
    {
        private Dictionary<string, byte[]> _fonts = new Dictionary<string, byte[]>();

        public byte[] GetFont(string fontFamily, FontWeight fontWeight, FontStyle fontStyle)
        {
            string key = FontKey(fontFamily, fontWeight, fontStyle);
            return _fonts.ContainsKey(key) ? _fonts[key] : null;
        }

        public void RegisterFont(string fontFamily, FontWeight fontWeight, FontStyle fontStyle, byte[] fontData)
        {
            string key = FontKey(fontFamily, fontWeight, fontStyle);
            _fonts[key] = fontData;
        }

        private static string FontKey(string fontFamily, FontWeight fontWeight, FontStyle fontStyle)
        {
            // The key has the form "Arial/Bold/Italic". A null family becomes an empty string. Any
            // weight other than Bold maps to Normal, and any style other than Italic maps to
            // Normal, so those variants share one entry.
            return (fontFamily ?? string.Empty) +
                   "/" + (fontWeight == FontWeight.Bold ? "Bold" : "Normal") +
                   "/" + (fontStyle == FontStyle.Italic ? "Italic" : "Normal");
        }
    }
}
