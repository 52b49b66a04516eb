// Stand-in for PdfFileWriter: a rectangle given by its edges in user units, with y growing upward
// (Bottom below Top). Also serves as the four margins of a table cell.
namespace PdfFileWriter;

public class PdfRectangle
{
	/// <summary>
	/// All four edges set to the same value, as used for cell margins.
	/// </summary>
	public PdfRectangle(double value)
		: this(value, value, value, value)
	{
	}

	public PdfRectangle(double left, double bottom, double right, double top)
	{
		Left = left;
		Bottom = bottom;
		Right = right;
		Top = top;
	}

	public double Left { get; set; }
	public double Bottom { get; set; }
	public double Right { get; set; }
	public double Top { get; set; }

	public double Width => Right - Left;
	public double Height => Top - Bottom;
}
