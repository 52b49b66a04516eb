using Infragistics.Documents;
using Infragistics.Documents.Excel.Serialization;
using Infragistics.Documents.Excel.StructuredStorage.Serialization;
using Infragistics.Documents.Excel.StructuredStorage.FileTypes;
using Infragistics.Documents.Excel.StructuredStorage.Serialization.XLSProperty;

namespace Infragistics.Documents.Excel.StructuredStorage.FileTypes
{
	/// <summary>
	/// Specifies the identifiers of the document summary information properties.
	/// </summary>
	internal enum DocumentSummaryPropertyType
	{
		/// <summary>
		/// The numeric values are property identifiers written to the document summary stream, so
		/// they must not be renumbered; identifier 1 is not listed here.
		/// </summary>
		Category = 2,

		PresentationTarget = 3,

		/// <summary>
		/// A count stored with the file, not computed from the workbook content.
		/// </summary>
		Bytes = 4,

		Lines = 5,

		Paragraphs = 6,

		Slides = 7,

		Notes = 8,

		HiddenSlides = 9,

		/// <summary>
		/// Count of multimedia clips, kept for compatibility with other document types sharing this
		/// property set.
		/// </summary>
		MMClips = 10,

		/// <summary>
		/// This is a variant of VT_BOOL that shows if the thumbnail should be scaled to fit the
		/// picture in the preview pane.
		/// </summary>
		ScaleCrop = 11,

		/// <summary>
		/// This property is an array of pairs of variants and unsigned integers.  These pairs indicate how
		/// the corresponding part ( elements 2,  4, 6, 8, and 10 ) should be grouped in the cell in the
		/// preview pane of the shell ( containing lines 12, 14, 16, etc to begin with ).
		/// </summary>
		HeadingPairs = 12,

		/// <summary>
		/// This is an array of strings describing each of the individual parts that are being grouped. These
		/// strings are individually numbered ( e.g. lines 13, 15, and 17 ) so that they may appear in separate
		/// rows with different spacing.
		/// </summary>
		TitlesOfParts = 13,

		/// <summary>
		/// This is a string that describes the manager of the group.
		/// </summary>
		Manager = 14,

		/// <summary>
		/// Holds the company name string shown in the document properties.
		/// </summary>
		Company = 15,

		/// <summary>
		/// This describes whether the links containing this file contain the latest information or require
		/// updating.
		/// </summary>
		LinksUpToData = 16,

		/// <summary>
		/// If this is present, it contains the status property string.
		/// </summary>
		Status = 27,
	}
}
