// Stand-in for Infragistics: the base of a timeline's axis.
using System.Windows.Controls;

namespace Infragistics.Controls.Timelines;

public abstract class TimelineAxis : Control
{
    /// <summary>The timeline that shows this axis.</summary>
    public XamTimeline Timeline { get; internal set; }
}
