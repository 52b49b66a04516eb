namespace Infragistics.Documents.Reports.XPS
{
	/// <summary>
	/// Link action kinds for XPS output: a URI or a Goto.
	/// </summary>
	internal enum ActionType
	{
		URI,
		Goto,
	}
}
