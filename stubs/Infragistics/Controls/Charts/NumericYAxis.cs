// Stand-in for Infragistics: the vertical numeric axis (its values grow upwards).
namespace Infragistics.Controls.Charts;

public class NumericYAxis : NumericAxisBase
{
    protected override bool IsVertical => true;
}
