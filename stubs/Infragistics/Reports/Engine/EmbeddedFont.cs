// Stand-in for Infragistics: a font embedded in a report definition, with a face per style and weight.
using System.Collections.Generic;
using Infragistics.Reports.Instance;

namespace Infragistics.Reports.Engine;

public class EmbeddedFont
{
    private readonly Dictionary<(FontStyle, FontWeight), byte[]> _faces = new Dictionary<(FontStyle, FontWeight), byte[]>();

    public string Name { get; set; }

    /// <summary>Gets the font file data of the face with this style and weight, or null when it has none.</summary>
    public byte[] GetFontData(FontStyle style, FontWeight weight)
    {
        byte[] data;
        return _faces.TryGetValue((style, weight), out data) ? data : null;
    }
}
