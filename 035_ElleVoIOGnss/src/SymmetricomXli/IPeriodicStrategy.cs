using System;

namespace ElleVo.IO.Gnss.SymmetricomXli
{
    /// <summary>
    /// Work done repeatedly on a timer, once Init has run.
    /// </summary>
    internal interface IPeriodicStrategy
    {
        // This is called periodically at the specified rate
        void DoWork();

        // Define how often work is done
        TimeSpan UpdateInterval { get; }

        // Initialize strategy
        void Init();
    }
}
