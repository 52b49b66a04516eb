/*
 * Feeds recorded session data into a ProcessingProfile and converts the result to an output
 * Profile. AddAdcpProfileSection does the per-section work: it fixes the vehicle depth from either
 * the ADCP depth or an interpolated external depth, picks the orientation, chooses a heading for
 * rotation, then filters each depth cell, converts it to a velocity and passes it to the profile.
 * A section is dropped whole when a needed external value cannot be interpolated or its coordinate
 * system is not beam, ship or earth. Cells below the optional seabed limit are still passed on,
 * but as rejected.
 */
using System.Collections.Generic;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.AdcpProfiler.Models.Common;
using ElleVo.AdcpProfiler.Models.Primitives;
using System.Linq;

namespace ElleVo.AdcpProfiler.Models.Processing
{
    static class ProfileProcessor
    {
        private const double DirectionCheckTimeSeconds = 120.0;
        private const int MinVelocitiesPerBin = 5;

        /// <summary>
        /// Uses the session's own settings, exposes the session's external heading and depth lists,
        /// and also records each section's ADCP depth and heading before binning it.
        /// </summary>
        public static ProcessingProfile ProcessSessionData(SessionData sessionData)
        {
            var profile = new ProcessingProfile(sessionData.Settings, sessionData.Headings, sessionData.Depths);

            // Add velocity profiles to represent recorded data
            foreach (var section in sessionData.VelocityProfiles)
            {
                profile.AddAdcpDepth(section.UtcTime, section.Value.Depth);
                profile.AddAdcpHeading(section.UtcTime, section.Value.Heading);

                profile.AddAdcpProfileSection(section, sessionData.Headings, sessionData.Depths, sessionData.Settings);
            }
            return profile;
        }


        /// <summary>
        /// Bins with the settings given rather than the session's, records no ADCP depth or heading
        /// series, and converts the binned result into an output Profile.
        /// </summary>
        public static Profile ProcessSessionData(SessionData sessionData, ProfilerSettings settings)
        {
            return ServiceUtilities.ProcessingProfileToProfile(BinDataAndFilterForDirection(sessionData, settings));
        }

        private static ProcessingProfile BinDataAndFilterForDirection(SessionData sessionData, ProfilerSettings settings)
        {
            var profile = new ProcessingProfile(settings);
            
            // Add velocity profiles to represent recorded data
            for (var i=0; i < sessionData.VelocityProfiles.Count; i++)
            {
                var section = sessionData.VelocityProfiles[i];

               profile.AddAdcpProfileSection(section, sessionData.Headings, sessionData.Depths, settings);
            }

            return profile;
        }

        /// <summary>
        /// The profile receives cells only through IsAccepted and AddVelocity, so any ITakeVelocity
        /// can collect them.
        /// </summary>
        public static void AddAdcpProfileSection(
            this ITakeVelocity profile, 
            TimeTaggedAdcpProfileSection velocityProfileSection, 
            IReadOnlyList<TimeTaggedValue> headings, 
            IReadOnlyList<TimeTaggedValue> depths, 
            ProfilerSettings settings,
            Length? seabedElevation = null)
        {
            double rovDepth;

            // The ElevationCMinusO offset is subtracted in both branches, e.g. ADCP depth 50.0
            // with offset 0.5 gives 49.5.
            if (!settings.UseExternalElevation)
            {
                rovDepth = velocityProfileSection.Value.Depth - settings.ElevationCMinusO.Metres;
            }
            else
            {
                var interpolatedDepth = ServiceUtilities.GetInterpolatedValue(depths, velocityProfileSection.UtcTime,
                    false, settings.MaxExternalSensorsDataGap);
                // Without an external depth at this time the whole section is skipped.
                if (interpolatedDepth == null) return;
                rovDepth = interpolatedDepth.Value - settings.ElevationCMinusO.Metres;
            }

            // Down-facing unless the settings take it from the message or force up; any other
            // setting keeps down-facing.
            var orientation = Orientation.DownFacing;
            if (settings.OrientationControl == AdcpOrientationControl.FromMessage)
            {
                orientation = velocityProfileSection.Value.Orientation;
            }
            else
            {
                if (settings.OrientationControl == AdcpOrientationControl.Up)
                    orientation = Orientation.UpFacing;
                else if (settings.OrientationControl == AdcpOrientationControl.Down)
                    orientation = Orientation.DownFacing;
            }

            var profileCellDepth = new CellDepth(orientation, rovDepth);

            // Beam data is not rotated, so heading stays 0; ship and earth data use the ADCP or
            // external heading plus the HeadingCMinusO offset, and the sum is not wrapped, so 350
            // plus 20 gives 370.
            var heading = 0.0;
            if (velocityProfileSection.Value.CoordinateSystem == CoordinateSystemType.Beam)
            {
                // Do not change heading from 0
            }
            else if (velocityProfileSection.Value.CoordinateSystem == CoordinateSystemType.Earth
                     || velocityProfileSection.Value.CoordinateSystem == CoordinateSystemType.Ship)
            {
                if (!settings.UseExternalHeading)
                {
                    heading = velocityProfileSection.Value.Heading + settings.HeadingCMinusO.DecimalDegrees;
                }
                else
                {
                    var interpolatedHeading = ServiceUtilities.GetInterpolatedValue(headings,
                        velocityProfileSection.UtcTime, true, settings.MaxExternalSensorsDataGap);
                    // No external heading at this time means the whole section is skipped.
                    if (interpolatedHeading == null) return;
                    heading = interpolatedHeading.Value + settings.HeadingCMinusO.DecimalDegrees;
                }
            }
            else
            {
                return;// Nothing can be done
            }

            var rotation = new CellRotation(heading);

            // Filter and bin data
            foreach (var cell in velocityProfileSection.Value.DepthCells)
            {
                // Filter result is computed before the seabed check, which can only turn
                // acceptance off.
                var accepted = profile.IsAccepted(cell);
                var depth = profileCellDepth.CalcCellDepth(cell);
                // The seabed elevation is inverted into a depth; cells deeper than that are marked
                // rejected but still binned.
                if (seabedElevation != null && seabedElevation.Value.IsValid &&
                    depth > seabedElevation.Value.Inverse().Metres)
                {
                    accepted = false;
                }

                ProcessingVelocity velocity;
                switch (velocityProfileSection.Value.CoordinateSystem)
                {
                    case CoordinateSystemType.Beam:
                        // Raw beam velocities are used directly, with the fourth beam as the error
                        // term.
                        velocity = new ProcessingVelocity(cell.Vel1, cell.Vel2, cell.Vel3, cell.Vel4, accepted);
                        break;

                    case CoordinateSystemType.Ship:
                    case CoordinateSystemType.Earth:
                        velocity = rotation.RotateCell(cell, accepted);
                        break;

                    // Nothing can be done
                    default:
                        continue;
                }
                // Rejected cells are still added so they count in the bins and appear in the
                // rejected list.
                profile.AddVelocity(depth, velocity, cell);
            }
        }
    }
}
