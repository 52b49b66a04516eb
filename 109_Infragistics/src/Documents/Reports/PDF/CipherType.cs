/*
 * Declares an enum with no named values; only its default exists.
 */
namespace Infragistics.Documents.Reports.PDF
{
	internal enum CipherType
	{
	}
}
