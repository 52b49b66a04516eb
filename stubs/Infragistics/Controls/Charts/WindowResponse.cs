// Stand-in for Infragistics: when zoom and pan changes reach the chart's WindowRect.
namespace Infragistics.Controls.Charts;

public enum WindowResponse
{
    Deferred,
    Immediate
}
