// Stand-in for PdfFileWriter: which border lines a table draws: none, the outer frame only, or the
// frame with every line between rows and columns.
using System.Drawing;

namespace PdfFileWriter;

public class PdfTableBorder
{
	internal double FrameWidth { get; private set; }
	internal Color FrameColor { get; private set; } = Color.Black;
	internal double InnerWidth { get; private set; }
	internal Color InnerColor { get; private set; } = Color.Black;

	public void ClearAllBorders()
	{
		FrameWidth = 0;
		InnerWidth = 0;
	}

	/// <summary>The outer frame only; inner lines are left as they are.</summary>
	public void SetFrame(double width, Color color)
	{
		FrameWidth = width;
		FrameColor = color;
	}

	/// <summary>The outer frame and all lines between rows and between columns.</summary>
	public void SetAllBorders(double width, Color color)
	{
		FrameWidth = width;
		FrameColor = color;
		InnerWidth = width;
		InnerColor = color;
	}
}
