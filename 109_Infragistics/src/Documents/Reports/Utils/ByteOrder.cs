/*
 * Four byte-order options for reading or writing multi-byte values.
 */
namespace Infragistics.Documents.Reports.Utils
{
	internal enum ByteOrder
	{
		HighOnly,
		LowOnly,
		HighFirst,
		LowFirst,
	}
}
