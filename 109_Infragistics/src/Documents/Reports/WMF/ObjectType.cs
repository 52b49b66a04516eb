namespace Infragistics.Documents.Reports.WMF
{
	/// <summary>
	/// Kinds of GDI object used in a metafile, plus a Default.
	/// </summary>
	internal enum ObjectType
	{
		Default,
		Font,
		Brush,
		Pen,
		Image
	}
}
