/*
 * Enumerations for paper size, orientation, text justification, nine-way content alignment and
 * table border style; Unknown = 0 marks unset paper values.
 */
namespace ElleVo.ReportBuilder
{
	public enum PaperSize
	{
		Unknown = 0,
		Letter,
		Legal,
		A3,
		A4,
		A5
	}

	public enum PaperOrientation
	{
		Unknown = 0,
		Portrait,
		Landscape
	}

	public enum Justify
	{
		Left = 0,
		Center,
		Right
	}

	public enum Alignment
	{
		TopLeft = 0,
		TopCenter,
		TopRight,
		MiddleCenter,
		MiddleRight,
		MiddleLeft,
		BottomLeft,
		BottomCenter,
		BottomRight
	}

	public enum TableBorderType
	{
		None = 0,
		Frame,
		All
	}
}
