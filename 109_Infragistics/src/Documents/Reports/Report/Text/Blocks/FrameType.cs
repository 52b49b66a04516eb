namespace Infragistics.Documents.Reports.Report.Text.Blocks
{
	using System;

	/// <summary>
	/// Kinds of frame a text block can hold: a character or an image.
	/// </summary>
	internal enum FrameType
	{
		Char,
		Image
	}
}
