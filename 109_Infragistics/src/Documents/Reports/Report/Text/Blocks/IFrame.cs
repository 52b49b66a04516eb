namespace Infragistics.Documents.Reports.Report.Text.Blocks
{
	using System;

	/// <summary>
	/// A text frame exposes only its kind, as a FrameType value.
	/// </summary>
	internal interface IFrame
	{
		FrameType Type { get; }
	}
}
