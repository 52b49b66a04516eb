namespace Infragistics.Documents.Excel.StructuredStorage.Serialization.XLSProperty
{
	/// <summary>
	/// Code page values of the CodePage property of a property set.
	/// </summary>
	internal enum CodePage
	{
		Windows1252 = 1252,
		Unicode = 1200,
		Utf8 = 65001,
	}
}
