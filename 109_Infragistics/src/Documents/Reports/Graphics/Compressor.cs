namespace Infragistics.Documents.Reports.Graphics
{
	/// <summary>
	/// How an image's pixels are compressed in the output.
	/// </summary>
	internal abstract class Compressor
	{
	}
}
