namespace Infragistics.Documents.Reports.Utils
{
	/// <summary>
	/// Defines internal class marker.
	/// </summary>
	internal interface IMarker
	{
        /// <summary>
        /// Gives the buffer that the marked data was written to, so it can be read back later.
        /// </summary>
        FileBuffer FileBuffer { get; }
	}
}
