/*
 * A queued instruction for the output loop; CreateBroadcast asks for every output string to be
 * sent.
 */
using System;

namespace ElleVo.IO.ConfigurableOutput
{
    internal class WorkItem
    {
        public static WorkItem CreateBroadcast()
        {
            return new WorkItem { Action = WorkAction.Broadcast };
        }

        public WorkAction Action { get; set; }
    }
}
