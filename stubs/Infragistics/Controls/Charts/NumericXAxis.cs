// Stand-in for Infragistics: the horizontal numeric axis.
namespace Infragistics.Controls.Charts;

public class NumericXAxis : NumericAxisBase
{
    protected override bool IsVertical => false;
}
