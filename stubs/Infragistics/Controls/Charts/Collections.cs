// Stand-in for Infragistics: the chart's axis and series collections.
using System.Collections.ObjectModel;

namespace Infragistics.Controls.Charts;

public class AxisCollection : ObservableCollection<Axis>
{
}

public class SeriesCollection : ObservableCollection<Series>
{
}
