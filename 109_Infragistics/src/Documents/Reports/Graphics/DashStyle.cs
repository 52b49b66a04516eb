/*
 * Line dash patterns, from a solid line to dash-dot-dot sequences.
 */
namespace Infragistics.Documents.Reports.Graphics
{
	internal enum DashStyle
	{
		Solid,
		Dash,
		Dot,
		DashDot,
		DashDotDot,
	}
}
