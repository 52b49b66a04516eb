// Stand-in for Infragistics: the visual a marker series places at one point.
using System.Windows.Controls;

namespace Infragistics.Controls.Charts;

public class Marker : ContentControl
{
}
