namespace Infragistics.Documents.Reports.PDF
{
	/// <summary>
	/// An indirect object of a PDF file, known by its object number.
	/// </summary>
	internal interface IObject
	{
		int Id { get; }
	}
}
