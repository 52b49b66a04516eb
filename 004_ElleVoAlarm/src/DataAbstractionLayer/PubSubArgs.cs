/*
 * Pub/sub message payload holding an action plus sender and asset ids as strings.
 */
using System;

namespace ElleVo.Alarm.DataAbstractionLayer
{
    public class PubSubArgs  
    {
        public PubSubArgs()
        {
        }

        public PubSubArgs(Guid sender, Guid asset, PubSubAction action)
        {
            Action = action;
            // GetItemKey turns both Guid arguments into string keys, and the trace line then
            // writes the action and asset key.
            SenderId = sender.GetItemKey();
            AssetId = asset.GetItemKey();
            System.Diagnostics.Trace.WriteLine($"{action} - {AssetId}");
        }

        public PubSubAction Action { get; set; }

        public string SenderId { get; set; }

        public string AssetId { get; set; }


    }
}
