// Stand-in for Caliburn.Micro 3.x: ICloseStrategy<T>, how a conductor decides which items may close.
using System;
using System.Collections.Generic;

namespace Caliburn.Micro
{
    /// <summary>Used to gather the results from multiple child elements which may or may not prevent closing.</summary>
    public interface ICloseStrategy<T>
    {
        /// <summary>Executes the strategy.</summary>
        /// <param name="toClose">Items that are requesting close.</param>
        /// <param name="callback">The action to call when all enumeration is complete and the close results are aggregated.
        /// The bool indicates whether close can occur. The enumerable indicates which children should close if the parent cannot.</param>
        void Execute(IEnumerable<T> toClose, Action<bool, IEnumerable<T>> callback);
    }
}
