/*
 * Declares an owner of one G6 transceiver control that exposes its CIS signal and communications
 * state and offers the same send calls.
 */
using System;
using System.Threading.Tasks;
using ElleVo.Acoustics.Models;

namespace ElleVo.Acoustics.IO.G6Transceiver
{
    public interface IG6TransceiverController : IDisposable
    {
        IG6TransceiverControl Transceiver { get; }
        CIS CommonInterrogationSignal { get; }
        bool IsCommsOpen { get; }

        Task SendRequestAsync(G6TransceiverRequest request);
        void SendRequest(G6TransceiverRequest request);
    }
}
