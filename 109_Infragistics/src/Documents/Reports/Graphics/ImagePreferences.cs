namespace Infragistics.Documents.Reports.Graphics
{
	/// <summary>
	/// How an image is written. With no compressor an image is written in its own encoding.
	/// </summary>
	internal class ImagePreferences
	{
		public Compressor Compressor { get; set; }
	}
}
