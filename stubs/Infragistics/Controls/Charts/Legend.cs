// Stand-in for Infragistics: the legend that lists a chart's series.
using System.Windows.Controls;

namespace Infragistics.Controls.Charts;

public abstract class LegendBase : ContentControl
{
}

public class Legend : LegendBase
{
}
