/*
 * Maps the current retry count to the delay before the next attempt.
 */
using System;

namespace ElleVo.AppCore.License.KeyLok.Models
{
    public interface IRetryPolicy
    {
        TimeSpan NextRetryInterval(int currentRetryCount);
    }
}
