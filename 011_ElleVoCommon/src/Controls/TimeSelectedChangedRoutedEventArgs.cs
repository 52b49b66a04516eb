using System;
using System.Windows;

namespace ElleVo.Common.Controls
{
    /// <summary>
    /// Routed event data carrying the newly selected time.
    /// </summary>
    public class TimeSelectedChangedRoutedEventArgs : RoutedEventArgs
    {
        public TimeSelectedChangedRoutedEventArgs(RoutedEvent routedEvent, TimeSpan timeSelected)
            : base(routedEvent)
        {
            TimeSelected = timeSelected;
        }

        public TimeSpan TimeSelected { get; }
    }
}
