/*
 * Builds colon-separated channel names from fixed prefixes and a Guid topic encoded by
 * GuidEncoder. For example, the command request channel is "cmd:req:" followed by the encoded
 * topic.
 */
using System;
using ElleVo.Common.Helpers;

namespace ElleVo.NetworkService.PubSub
{
    public static class PubSubNamespace
    {
        public const string PubNamespace = "pub";
        public const string CommandNamespace = "cmd";
        public const string RequestNamespace = "req";
        public const string ResponseNamespace = "res";

        public static string GetPubSubChannel(Guid topic) => $"{PubNamespace}:{GuidEncoder.Encode(topic)}";

        public static string GetCommandChannel(Guid topic) => $"{CommandNamespace}:{GuidEncoder.Encode(topic)}";

        public static string GetCommandRequestChannel(Guid topic) => $"{CommandNamespace}:{RequestNamespace}:{GuidEncoder.Encode(topic)}";

        public static string GetCommandResponseChannel(Guid topic) => $"{CommandNamespace}:{ResponseNamespace}:{GuidEncoder.Encode(topic)}";

        /// <summary>
        /// Joins any parts with ':', so ("a", "b") gives "a:b", and no parts gives an empty string.
        /// </summary>
        public static string BuildPubSubChannel(params string[] values) => string.Join(":", values);
    }
}
