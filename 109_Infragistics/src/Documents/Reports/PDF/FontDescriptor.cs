namespace Infragistics.Documents.Reports.PDF
{
	/// <summary>
	/// The font descriptor object of an embedded font.
	/// </summary>
	internal class FontDescriptor : Object
	{
	}
}
