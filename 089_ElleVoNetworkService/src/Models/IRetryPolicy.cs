/*
 * A contract that maps the current retry count to the wait before the next retry.
 */
using System;

#pragma warning disable 1591

namespace ElleVo.NetworkService.Models
{
    public interface IRetryPolicy
    {
        TimeSpan NextRetryInterval(int currentRetryCount);
    }
}
