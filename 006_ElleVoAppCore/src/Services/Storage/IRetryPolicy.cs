/*
 * Contract for a policy that gives the wait before a retry, from the number of retries so far.
 */
using System;

namespace ElleVo.AppCore.Services.Storage
{
    public interface IRetryPolicy
    {
        TimeSpan NextRetryInterval(int currentRetryCount);
    }
}
