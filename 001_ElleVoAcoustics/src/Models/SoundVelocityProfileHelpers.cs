/*
 * Extension helpers that choose a sound velocity profile from a list and return a (speed, sigma)
 * pair, or pick a whole profile by time. A profile can be chosen in three ways: the latest by
 * Time, the nearest in time to a given instant, or the nearest in horizontal position. Once a
 * profile is chosen, the per-depth lookup is left to SoundVelocityProfile.GetSoundVelocity. When
 * the list is empty, the caller's default speed and sigma are returned unchanged.
 * GetSoundVelocityProfile instead returns null when no profiles exist.
 */
namespace ElleVo.Acoustics.Models
{
    using Common.Coordinates;
    using Common.Units;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class SoundVelocityProfileHelpers
    {
        #region Public Methods

        /// <summary>
        /// Gets the sound velocity for the given depth range from the latest profile.
        /// </summary>
        public static Tuple<Speed, Speed> GetSoundVelocity(
            this IList<SoundVelocityProfile> soundVelocityProfiles, Length depth1, Length depth2,
            Speed defaultSoundVelocity, Speed sigmaDefaultSoundVelocity)
        {
            // Only an empty list falls back to the defaults. A null list throws here, because
            // Count is read directly.
            if (soundVelocityProfiles.Count > 0)
            {
                // OrderBy is stable, so Last returns the latest Time. Among equal times it returns
                // the one that comes last in list order.
                return soundVelocityProfiles
                    .OrderBy(s => s.Time).Last()
                    .GetSoundVelocity(depth1, depth2);
            }
            else
            {
                return Tuple.Create(defaultSoundVelocity, sigmaDefaultSoundVelocity);
            }
        }

        /// <summary>
        /// Returns the profile nearest in time to dateTime. Profiles exactly at dateTime count as
        /// "after". Example: profiles at 10:00 and 10:30 with dateTime 10:10 give gaps of 10 and 20
        /// minutes, so the 10:00 profile is returned.
        /// </summary>
        public static SoundVelocityProfile GetSoundVelocityProfile(this IList<SoundVelocityProfile> profiles, DateTime dateTime)
        {
            var profilesBefore = profiles.Where(s => s.Time < dateTime).ToList();
            var profilesAfter = profiles.Where(s => s.Time >= dateTime).ToList();

            // These sentinels are only compared when both sides exist, so their values never reach
            // the result.
            DateTime closestBefore = DateTime.MaxValue;
            DateTime closestAfter = DateTime.MinValue;
            TimeSpan timeFromBefore = TimeSpan.MaxValue;
            TimeSpan timeToAfter = TimeSpan.MaxValue;

            bool exitsBefore = false;
            bool exitsAfter = false;

            if (profilesBefore.Count() != 0)
            {
                closestBefore = profilesBefore.Max(s => s.Time);

                timeFromBefore = dateTime - closestBefore;

                exitsBefore = true;
            }

            if (profilesAfter.Count() != 0)
            {
                closestAfter = profilesAfter.Min(s => s.Time);

                timeToAfter = closestAfter - dateTime;

                exitsAfter = true;
            }

            // Only earlier profiles exist, so the latest of them is returned.
            if (!exitsAfter && exitsBefore)
            {
                return profilesBefore.FirstOrDefault(s => s.Time == profilesBefore.Max(t => t.Time));
            }

            // Only profiles at or after dateTime exist, so the earliest of them is returned.
            if (!exitsBefore && exitsAfter)
            {
                return profilesAfter.FirstOrDefault(s => s.Time == profilesAfter.Min(t => t.Time));
            }

            if (!exitsBefore && !exitsAfter)
            {
                return null;
            }

            // The comparison is strict, so equal gaps pick the later profile. An exact time match
            // has a zero "after" gap, so it always wins.
            if (timeFromBefore < timeToAfter)
            {
                return profilesBefore.FirstOrDefault(s => s.Time == closestBefore);
            }
            else
            {
                return profilesAfter.FirstOrDefault(s => s.Time == closestAfter);
            }
        }


        /// <summary>
        /// Picks the profile nearest in plan position and looks up the sound velocity at the
        /// position's depth. Distance is Euclidean in Easting and Northing only. Example: a profile
        /// at (100, 200) and a position at (103, 204) are 5 apart.
        /// </summary>
        public static Tuple<Speed, Speed> GetSoundVelocity(this IList<SoundVelocityProfile> profiles,
            Projected3D projected3D,
            Speed defaultSV, Speed sigmaDefaultSv)
        {
            if (profiles.Count > 0)
            {
                // Get the nearest sound velocity profile
                var nearestSVP = profiles
                    .Select(svp => new
                    {
                        svp,
                        dist = Math.Sqrt(Math.Pow((svp.Projected2D.Easting - projected3D.Projected2D.Easting).Value, 2) +
                            Math.Pow((svp.Projected2D.Northing - projected3D.Projected2D.Northing).Value, 2))
                    })
                    .OrderBy(b => b.dist)
                    .Select(b => new
                    {
                        dist = b.dist,
                        svp = b.svp
                    })
                    .FirstOrDefault();

                if(nearestSVP != null)
                {
                    // Get the sound velocity for that depth
                    return nearestSVP.svp.GetSoundVelocity(projected3D.Depth);
                }
            }

            // Use defaults
            return Tuple.Create(defaultSV, sigmaDefaultSv);
        }

        /// <summary>
        /// This is not an extension method, so it is called as a plain static method. It is the
        /// single-depth form of the latest-profile lookup above.
        /// </summary>
        public static Tuple<Speed, Speed> GetSoundVelocity(
            IList<SoundVelocityProfile> soundVelocityProfiles, Length depth,
            Speed defaultSV, Speed sigmaDefault)
        {
            if (soundVelocityProfiles.Count > 0)
            {
                // Use the last profile.
                return soundVelocityProfiles
                    .OrderBy(s => s.Time).Last()
                    .GetSoundVelocity(depth);
            }
            else
            {
                return Tuple.Create(defaultSV, sigmaDefault);
            }
        }
        #endregion
    }
}
