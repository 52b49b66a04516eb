/*
 * Kinds of text atom, one for each kind of content IText can add.
 */
namespace Infragistics.Documents.Reports.Report.Text.Atoms
{
	using System;

	internal enum AtomType
	{
		Char,
		Image,
		MergeCode,
		DateTime,
		PageNumber,
		Leader,
		Target
	}
}
