using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ElleVo.Common.Events;
using ElleVo.Common.Units;

namespace ElleVo.Acoustics.Models
{
    /// <summary>
    /// Read side of the profile service: stored profiles, lookups by depth or time, and change
    /// events.
    /// </summary>
    public interface ISoundVelocityProfileProvider : IProfileSummaryProvider
    {
        IList<SoundVelocityProfile> SoundVelocityProfiles { get; }

        /// <summary>
        /// Returns a pair of speeds for a depth, matching the velocity and sigma pairing used
        /// elsewhere.
        /// </summary>
        Tuple<Speed, Speed> GetSoundVelocity(Length depth);

        SoundVelocityProfile GetSoundVelocityProfile(DateTime dateTime);

        event EventHandler<EventArgs<SoundVelocityProfile>> SoundVelocityProfileAdded;

        event EventHandler<EventArgs<SoundVelocityProfile>> SoundVelocityProfileRemoved;

        event EventHandler<EventArgs<SoundVelocityProfile>> SoundVelocityProfileUpdated;

    }

    /// <summary>
    /// Write side; updates pass only the changed records alongside the profile.
    /// </summary>
    public interface ISoundVelocityProfileManagementService
    {
        Task AddSoundVelocityProfileAsync(SoundVelocityProfile item);

        Task RemoveSoundVelocityProfileAsync(SoundVelocityProfile item);

        Task UpdateSoundVelocityProfileAsync(SoundVelocityProfile soundVelocityProfile,List<SoundVelocity> changedRecords);
    }

    /// <summary>
    /// Combines management and provider roles and adds default velocity with its sigma.
    /// </summary>
    public interface ISoundVelocityProfileService : ISoundVelocityProfileManagementService,ISoundVelocityProfileProvider
    {
        /// <summary>
        /// Saves the set Local Sound Velocity.
        /// </summary>
        void Save();

        Speed DefaultSoundVelocity { get; set; }

        Speed SigmaDefaultSoundVelocity { get; set; }

        /// <summary>
        /// Calculates the average sound velocity between the passed depth range, exclusive
        /// </summary>
        Tuple<Speed, Speed> GetSoundVelocity(Length depth1, Length depth2);
    }
    
    /// <summary>
    /// Interface providing operations for profile service. Since the service
    /// is used by several apps, this interface allow apps that do not have 
    /// maintenance to return null when asked for profile.
    /// </summary>
    public interface IProfileSummaryProvider
    {
        /// <summary>
        /// Apps without maintenance may return null here, so callers must check it.
        /// </summary>
        IEnumerable<Profile> Profiles { get; } 
    }
}
