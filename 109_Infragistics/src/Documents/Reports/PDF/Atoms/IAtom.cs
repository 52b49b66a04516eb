namespace Infragistics.Documents.Reports.PDF.Atoms
{
	/// <summary>
	/// A PDF value that writes itself in PDF syntax.
	/// </summary>
	internal interface IAtom
	{
		void Write(Writer writer);
	}
}
