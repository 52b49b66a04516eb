/*
 * The handler signature for the time-selection-changed event, taking a sender and its routed event
 * arguments.
 */
using System.Windows;
using System.Windows.Controls;

namespace ElleVo.Common.Controls
{
    public delegate void TimeSelectedChangedEventHandler(object sender, TimeSelectedChangedRoutedEventArgs e);
}
