// Stand-in for PdfFileWriter: where a drawn text sits relative to its x position.
namespace PdfFileWriter;

public enum TextJustify
{
	/// <summary>The text starts at x.</summary>
	Left,
	/// <summary>The text is centred on x.</summary>
	Center,
	/// <summary>The text ends at x.</summary>
	Right,
}
