/*
 * Wraps a depth-cell predicate and throws ArgumentNullException at construction if the predicate
 * is null.
 */
using System;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.AdcpProfiler.Models.Processing
{
    class DepthCellFilter
    {
        readonly Func<DepthCell, bool> filter;

        public DepthCellFilter(Func<DepthCell, bool> filter)
        {
            if (filter == null)
            {
                throw new ArgumentNullException();
            }

            this.filter = filter;
        }
    }
}
