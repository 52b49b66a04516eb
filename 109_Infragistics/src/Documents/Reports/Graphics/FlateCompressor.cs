namespace Infragistics.Documents.Reports.Graphics
{
	/// <summary>
	/// Lossless (Flate) compression: the image's pixels are kept exactly.
	/// </summary>
	internal class FlateCompressor : Compressor
	{
	}
}
