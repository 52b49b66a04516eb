/*
 * Brush kinds; a solid colour fill is the only one defined.
 */
namespace Infragistics.Documents.Reports.Graphics
{
	internal enum BrushType
	{
		SolidColor,
	}
}
