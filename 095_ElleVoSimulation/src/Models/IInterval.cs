/*
 * Declares a readable and writable time span for types that act on an interval.
 */
using System;

namespace ElleVo.Simulation.Models
{
    public interface IInterval
    {
        TimeSpan Interval { get; set; }
    }
}
