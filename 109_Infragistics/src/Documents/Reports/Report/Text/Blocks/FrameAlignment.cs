namespace Infragistics.Documents.Reports.Report.Text.Blocks
{
	/// <summary>
	/// Side, left or right, on which a text frame is aligned.
	/// </summary>
	internal enum FrameAlignment
	{
		Left,
		Right
	}
}
