/*
 * Declares a named Compatt sensor with an address and turnaround time.
 */
using System;
using ElleVo.Common.Interfaces;

namespace ElleVo.Acoustics.Interfaces
{
    public interface ICompattSensor : IUniqueName
    {
        string Address { get; }
        TimeSpan TurnAroundTime { get; }
    }
}
