/*
 * Event data carrying one watch group. The implicit conversion lets WatchGroupService pass a
 * WatchGroup straight to an event's Invoke.
 */
using System;

namespace ElleVo.WatchRegions.Models
{
    internal class WatchGroupEventArgs : EventArgs
    {
        public static implicit operator WatchGroupEventArgs(WatchGroup value) => new WatchGroupEventArgs(value);

        public static explicit operator WatchGroup(WatchGroupEventArgs e) => e.WatchGroup;

        public WatchGroupEventArgs(WatchGroup value) => WatchGroup = value;

        public WatchGroup WatchGroup { get; private set; }
    }
}
