// Stand-in for Infragistics: a source of font files for fonts a report names but does not embed.
using Infragistics.Reports.Instance;

namespace Infragistics.Reports.Engine;

public interface IFontLoader
{
    /// <summary>
    /// Gets the font file of the family with the weight and style asked for; may change them to the face it found.
    /// </summary>
    bool TryGetExternalEmbeddedFonts(string fontFamily, ref FontWeight fontWeight, ref FontStyle fontStyle, out byte[] data);
}

public interface IFontLoaderCapabilities
{
}
