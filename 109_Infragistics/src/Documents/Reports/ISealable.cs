namespace Infragistics.Documents.Reports
{
	/// <summary>
	/// An object that can be sealed against further changes.
	/// </summary>
	internal interface ISealable
	{
		bool IsSealed { get; }
	}
}
