/*
 * Reduces a sound velocity profile to one averaged record per fixed-width bin, keyed either by
 * depth or by pressure. Both overloads put the records into a stack with the shallowest or
 * lowest-pressure value on top. They then walk the bin thresholds upward and pop every record
 * below the next threshold into the current bin. Each populated bin is averaged into a new record
 * placed at the bin centre. The result is a new profile carrying the source's name with a suffix,
 * plus its sigma, time and position.
 */
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.Units;

namespace ElleVo.Acoustics.Models
{
    internal static class SoundVelocityBinningService
    {
        #region Public Static Methods

        /// <summary>
        /// Bins are centred on multiples of interval, counted from Length.Empty. Each bin collects
        /// the records whose depth is below its upper threshold and that no lower bin has already
        /// taken. Every record is binned, whatever its IsUsed value.
        /// </summary>
        public static SoundVelocityProfile ApplyBinning(SoundVelocityProfile profile, Length interval)
        {
            // OrderByDescending feeds the stack deepest first, so the shallowest record ends up on
            // top and Pop returns records in ascending depth.
            var sortedRecords = new Stack<SoundVelocity>(profile.OrderByDescending(s => s.Depth));
            var min = Length.Empty;
            var max = profile.Max(s => s.Depth);
            var binnedRecords = new List<SoundVelocity>();

            // The first threshold sits half an interval below the start, so each bin spans from
            // half an interval below its centre to half an interval above it. Looping until max +
            // interval makes sure the deepest record's bin is visited.
            for (var thresholdValue = min - interval.Divide(2);
                thresholdValue < max + interval;
                thresholdValue += interval)
            {
                var countedRecords = new List<SoundVelocity>();

                var value = thresholdValue + interval.Divide(2);
                var nextThresholdValue = thresholdValue + interval;
                // Because the stack is in ascending order, popping stops at the first record at or
                // above the upper threshold; that record and all deeper ones wait for later bins.
                // Records below the first threshold also land in the first bin, since only the
                // upper limit is tested.
                while (sortedRecords.Any())
                {
                    if (sortedRecords.Any() && sortedRecords.Peek().Depth < nextThresholdValue)
                        countedRecords.Add(sortedRecords.Pop());
                    else
                        break;
                }

                // Empty bins produce no record, so the output can skip bin centres and may hold
                // fewer records than bins.
                if (countedRecords.Any())
                {
                    // Depth is the bin centre, not the mean depth. Every other field is the plain
                    // arithmetic mean of the bin's records, read and rebuilt in the same unit.
                    var newRecord = new SoundVelocity
                    {
                        Depth = value,
                        Velocity = Speed.FromMetersPerSecond(countedRecords.Select(s => s.Velocity.MetresPerSecond).Average()),
                        CalculatedVelocity = Speed.FromMetersPerSecond(countedRecords.Select(s => s.CalculatedVelocity.MetresPerSecond).Average()),
                        Density = Density.FromKilogramsPerCubicMetre(countedRecords.Select(s => s.Density.KilogramsPerCubicMetre).Average()),
                        Temperature = Temperature.FromCelcius(countedRecords.Select(s => s.Temperature.Celcius).Average()),
                        Conductivity = Conductivity.FromMilliSiemensPerMetre(countedRecords.Select(s => s.Conductivity.MilliSiemensPerMetre).Average()),
                        StandardOceanDepth = Length.FromMetres(countedRecords.Select(s => s.StandardOceanDepth.Metres).Average()),
                        Pressure = Pressure.FromPascals(countedRecords.Select(s => s.Pressure.Pascals).Average()),
                        Salinity = countedRecords.Select(s => s.Salinity).Average(),
                    };

                    binnedRecords.Add(newRecord);
                }
            }

            var newProfile = new SoundVelocityProfile();
            newProfile.AddRange(binnedRecords);
            newProfile.Name = profile.Name + "_Binned_" + interval.ToDisplayElevationString();
            newProfile.SigmaSoundVelocity = profile.SigmaSoundVelocity;
            newProfile.Time = profile.Time;
            newProfile.Geographic2D = profile.Geographic2D;
            return newProfile;
        }

        /// <summary>
        /// Uses the same scheme as the depth overload, but keyed on pressure starting from zero.
        /// Only records with IsUsed set are binned, though max is taken over all records. Example
        /// with an interval of 2 and a max of 4.5: thresholds run -1, 1, 3, 5 (7 fails the test
        /// against 6.5), giving centres 0, 2, 4, 6. A record at 4.5 is popped in the bin with
        /// threshold 3, since 4.5 &lt; 5, so it lands at centre 4. The bin at 6 stays empty and is
        /// skipped.
        /// </summary>
        public static SoundVelocityProfile ApplyBinning(SoundVelocityProfile profile, Pressure interval)
        {
            var sortedRecords = new Stack<SoundVelocity>(profile.Where(s => s.IsUsed).OrderByDescending(s => s.Pressure));
            var min = Pressure.Zero;
            var max = profile.Max(s => s.Pressure);
            var binnedRecords = new List<SoundVelocity>();

            for (var thresholdValue = min - interval.Divide(2);
                thresholdValue < max + interval;
                thresholdValue += interval)
            {
                var countedRecords = new List<SoundVelocity>();

                var value = thresholdValue + interval.Divide(2);
                var nextThresholdValue = thresholdValue + interval;
                while (sortedRecords.Any())
                {
                    if (sortedRecords.Any() && sortedRecords.Peek().Pressure < nextThresholdValue)
                        countedRecords.Add(sortedRecords.Pop());
                    else
                        break;
                }

                if (countedRecords.Any())
                {
                    // Pressure takes the bin centre, while Depth and StandardOceanDepth become
                    // means, the reverse of the depth overload.
                    var newRecord = new SoundVelocity
                    {
                        Pressure = value,
                        Depth = Length.FromMetres(countedRecords.Select(s => s.Depth.Metres).Average()),
                        StandardOceanDepth = Length.FromMetres(countedRecords.Select(s => s.StandardOceanDepth.Metres).Average()),
                        Velocity = Speed.FromMetersPerSecond(countedRecords.Select(s => s.Velocity.MetresPerSecond).Average()),
                        CalculatedVelocity = Speed.FromMetersPerSecond(countedRecords.Select(s => s.CalculatedVelocity.MetresPerSecond).Average()),
                        Density = Density.FromKilogramsPerCubicMetre(countedRecords.Select(s => s.Density.KilogramsPerCubicMetre).Average()),
                        Temperature = Temperature.FromCelcius(countedRecords.Select(s => s.Temperature.Celcius).Average()),
                        Conductivity = Conductivity.FromMilliSiemensPerMetre(countedRecords.Select(s => s.Conductivity.MilliSiemensPerMetre).Average()),
                        Salinity = countedRecords.Select(s => s.Salinity).Average(),
                    };

                    binnedRecords.Add(newRecord);
                }
            }

            var newProfile = new SoundVelocityProfile();
            newProfile.AddRange(binnedRecords);
            // The _BinnedP_ suffix tells pressure-binned copies apart from depth-binned ones by
            // name.
            newProfile.Name = profile.Name + "_BinnedP_" + interval.ToPressureDisplayString();
            newProfile.SigmaSoundVelocity = profile.SigmaSoundVelocity;
            newProfile.Time = profile.Time;
            newProfile.Geographic2D = profile.Geographic2D;
            return newProfile;
        }

        #endregion Public Static Methods
    }
}
