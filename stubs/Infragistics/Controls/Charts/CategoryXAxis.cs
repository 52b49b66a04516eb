// Stand-in for Infragistics: the horizontal category axis.
namespace Infragistics.Controls.Charts;

public class CategoryXAxis : CategoryAxisBase
{
}
