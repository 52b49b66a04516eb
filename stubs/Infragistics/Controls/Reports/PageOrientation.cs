// Stand-in for Infragistics: page orientations of a report.
namespace Infragistics.Controls.Reports;

public enum PageOrientation
{
    Portrait,
    Landscape,
}
