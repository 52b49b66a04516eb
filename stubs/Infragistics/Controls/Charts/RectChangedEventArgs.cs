// Stand-in for Infragistics: the old and new rectangle of a chart window change.
using System;
using System.Windows;

namespace Infragistics;

public class RectChangedEventArgs : EventArgs
{
    public RectChangedEventArgs(Rect oldRect, Rect newRect)
    {
        OldRect = oldRect;
        NewRect = newRect;
    }

    public Rect OldRect { get; }

    public Rect NewRect { get; }
}
