/*
 * Transport used by the configuration classes: raw byte sends without a reply, and text commands
 * whose reply text is returned.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using ElleVo.Common;

namespace ElleVo.IO.Lodestar
{
    internal interface ILodestarIO
    {
        void SendMessageNoReply(byte[] buffer, int offset, int count);
        Task<bool> SendMessageNoReplyAsync(byte[] buffer, int offset, int count);
        Task<string> SendCommandAndGetReplyAsync(string message, TimeSpan? timeout = null, CancellationToken ct = default);
    }
}
