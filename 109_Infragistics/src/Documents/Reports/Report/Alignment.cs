namespace Infragistics.Documents.Reports.Report
{
	/// <summary>
	/// Text's alignment factor maps Center and Middle to half the free space, Right and Bottom to
	/// all of it, and the rest to none.
	/// </summary>
	internal enum Alignment
	{
		Left,
		Center,
		Right,
		Top,
		Middle,
		Bottom,
	}
}
