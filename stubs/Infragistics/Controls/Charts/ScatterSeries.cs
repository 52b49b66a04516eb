// Stand-in for Infragistics: X/Y points drawn as markers.
namespace Infragistics.Controls.Charts;

public class ScatterSeries : ScatterBase
{
}
