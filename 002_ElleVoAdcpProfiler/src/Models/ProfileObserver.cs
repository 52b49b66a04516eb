/*
 * Wraps one queryable ADCP profile and caches the latest status it pushes through StatusUpdated,
 * so callers can read a recent status without querying again. GetStatus queries the profile only
 * until the first update arrives, and Dispose detaches the handler.
 */
using System;
using System.Linq;
using Caliburn.Micro;
using ElleVo.AdcpProfiler.Models.Status;
using ElleVo.Common.Events;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;

namespace ElleVo.AdcpProfiler.Models
{
    public class ProfileObserver : IDisposable
    {
        public static ProfileObserver Create(Guid profileId)
        {
            // First throws if no profile has this id. CreateNoThrow returns null instead, for that
            // or any other failure.
            return new ProfileObserver(IoC.Get<IAdcpProvider>().AdcpProfiles
                .First(s => s.Id == profileId));
        }

        public static ProfileObserver CreateNoThrow(Guid profileId)
        {
            try
            {
                return new ProfileObserver(IoC.Get<IAdcpProvider>().AdcpProfiles
                    .First(s => s.Id == profileId));
            }
            catch (Exception)
            {
                return null;
            }
        }

        public ProfileObserver(IQueryableAdcpProfile profile)
        {
            Profile = profile;
            Profile.StatusUpdated += OnStatusUpdated;
        }

        public IQueryableAdcpProfile Profile { get; }

        private void OnStatusUpdated(object sender, EventArgs<Status.ProfileStatus> e)
        {
            lastStatus = e.Value;
        }

        // avoid race conditions by hanging on the latest status update, as long as it is younger than maxAge
        private ProfileStatus lastStatus;

        public ProfileStatus GetStatus(TimeSpan maxAge)
        {
            if (lastStatus == null)
            {
                return Profile.GetStatus();
            }

            var age = TimeController.UtcNow - lastStatus.SampleTime;
            
            // Once a cached status exists it never falls back to querying. With a maxAge of 5
            // seconds, a status sampled 3 seconds ago is returned, but one sampled 6 seconds ago
            // gives null.
            return age < maxAge ? lastStatus : null;
        }

        public void Dispose()
        {
            if (Profile != null)
            {
                Profile.StatusUpdated -= OnStatusUpdated;
            }
        }
    }
}
