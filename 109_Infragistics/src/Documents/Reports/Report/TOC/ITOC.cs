/*
 * Table of contents built by adding levels; each level carries a style, indents and a leader
 * format.
 */
namespace Infragistics.Documents.Reports.Report.TOC
{
	internal interface ITOC
	{
        ILevel AddLevel();
	}
}
