/*
 * Declares a named control that sends a Pan request with a caller-given timeout.
 */
using System;
using ElleVo.Common.Interfaces;

namespace ElleVo.Acoustics.IO.Pan
{
    public interface IPanControl : IUniqueName
    {
        void SendPanRequest(PanRequest request, TimeSpan timeout);
    }
}
