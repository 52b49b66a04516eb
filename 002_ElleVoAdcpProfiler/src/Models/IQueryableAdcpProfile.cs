using System;
using ElleVo.Common.Events;
using ElleVo.Common.Interfaces;
using ElleVo.AdcpProfiler.Models.Status;

namespace ElleVo.AdcpProfiler.Models
{
    /// <summary>
    /// Access to select details of an ADCP profile for
    /// other applications
    /// </summary>
    public interface IQueryableAdcpProfile : IUniqueName
    {
        /// <summary>
        /// Settable, so any lookup keyed on the name can change when a profile is renamed.
        /// </summary>
        string Name { get; set; }

        ProfileStatus GetStatus();

        /// <summary>
        /// Carries the same ProfileStatus type that GetStatus returns, so listeners need not call
        /// back.
        /// </summary>
        event EventHandler<EventArgs<ProfileStatus>> StatusUpdated;
    }
}
