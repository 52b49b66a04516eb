/*
 * Bit flags for provider status; Unknown is 1, not zero.
 */
using System;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.RigidBody.Models
{
    [Flags]
    public enum ProviderStatus
    {
        Unknown = 1,
        GoodData = 2,
        NoData = 4
    }
}
