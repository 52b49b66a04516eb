/*
 * Declares the firmware generation enum and two interfaces. IIxBlueRequester sends configuration
 * messages, either with or without awaiting a reply that matches a response sequence.
 * IHaveInsState exposes an InsState. Reply timeouts are passed as milliseconds in a double, while
 * the default timeout is a TimeSpan.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.IO.IxBlueIns.DataSentences;
using ElleVo.IO.IxBlueIns.Models;
using System;
using System.Threading.Tasks;

namespace ElleVo.IO.IxBlueIns
{
    #region Public Enumerations

    public enum FirmwareVersion
    {
        Pack10AndOlder = 0,

        Pack11AndNewer = 1,
    }

    #endregion Public Enumerations

    public interface IIxBlueRequester
    {
        TimeSpan DefaultSetMessageTimeout { get; }

        Task<ConfigSentence> SendConfigMessageAndGetReplyAsync(string setMessage, string queryMessage, string responseSequence, double timeoutMs);

        Task SendConfigMessageNoReplyAsync(string message);
        Task<ConfigSentence> RequestStateAndGetReplyAsync(string queryMessage, string responseSequence, double timeoutMs);
    }

    public interface IHaveInsState
    {
        InsState State { get; }
    }
}
