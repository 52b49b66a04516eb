/*
 * Snapshot of one publish: the local send time, the JSON body sent and the HTTP response as text.
 */
namespace ElleVo.NetworkService.Json.Models
{
    using System;

    internal class PublishStatus
    {
        public DateTimeOffset Timestamp { get; set; }

        public string Content { get; set; }

        public string Response { get; set; }
    }
}
