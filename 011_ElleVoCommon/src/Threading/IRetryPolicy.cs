/*
 * Gives the wait before the next retry, from the current retry count.
 */
using System;
using System.ComponentModel.Composition;

namespace ElleVo.Common.Threading
{
    public interface IRetryPolicy
    {
        TimeSpan NextRetryInterval(int currentRetryCount);
    }
}
