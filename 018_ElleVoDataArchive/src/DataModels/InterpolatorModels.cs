/*
 * Supplies interpolation delegates that estimate an elevation, pitch/roll or heading observation
 * at a requested UTC time from a sequence of observations. Each Interpolator getter builds a new
 * ObsInterpolation delegate that takes the same steps: null for an empty sequence, the stored
 * observation when one has exactly the requested time, the first or last observation when the time
 * lies outside the sequence, and otherwise a new observation blended between neighbours found with
 * the inherited GetNext, GetPrevious and Ratio helpers. The sequence is treated as ordered by
 * UtcTime ascending, since First and Last stand for the earliest and latest times.
 */
using System.Linq;

namespace ElleVo.DataArchive.DataModels
{
    public class ElevationObsInterpolator : ObsInterpolator<ElevationObs>
    {
        public override ObsInterpolation<ElevationObs> Interpolator
        {
            get
            {
                // Each read of this property creates a fresh delegate; the delegate keeps no state
                // between calls, so one instance can be reused for many lookups.
                return new ObsInterpolation<ElevationObs>((systemTime, observations) =>
                {
                    if (!observations.Any())
                    {
                        return null;
                    }

                    // An exact hit returns the stored instance itself, not a copy, so a caller
                    // that changes the result changes the input observation.
                    var match = observations.FirstOrDefault(s => s.UtcTime == systemTime);
                    if (match != null)
                    {
                        return match;
                    }

                    // Times before the first or after the last sample are clamped to that end
                    // sample rather than extrapolated; e.g. with samples at 10:00 and 10:05, a
                    // request for 09:59 returns the 10:00 observation unchanged.
                    var first = observations.First().UtcTime;
                    if (systemTime < first)
                    {
                        return observations.First();
                    }

                    var last = observations.Last().UtcTime;
                    if (systemTime > last)
                    {
                        return observations.Last();
                    }

                    // GetNext yields an index that ElementAt resolves against the same sequence;
                    // ElementAt throws rather than returning null when that index falls outside
                    // the sequence.
                    var nextIndex = GetNext(systemTime, observations);
                    var next = observations.ElementAt(nextIndex);
                    if (next.UtcTime == systemTime)
                    {
                        return next;
                    }

                    // When only one neighbour is found, that observation is returned as it is
                    // rather than blended.
                    var previous = GetPrevious(nextIndex, observations);
                    if (previous == null && next != null)
                    {
                        return next;
                    }
                    if (previous != null && next == null)
                    {
                        return previous;
                    }
                    if (previous == null && next == null)
                    {
                        return null;
                    }

                    // The blend is previous + (next - previous) * ratio, so ratio 0 gives the
                    // previous value and 1 the next; e.g. elevations 10 and 14 at ratio 0.25 give
                    // 11. The CRS code and sigma are copied from next, not blended.
                    var ratio = Ratio(systemTime, previous, next);
                    var deltaElevation = next.Elevation - previous.Elevation;
                    var partialElevation = previous.Elevation + (deltaElevation * ratio);

                    return new ElevationObs
                    {
                        UtcTime = systemTime,
                        Elevation = partialElevation,
                        CrsCode = next.CrsCode,
                        SigmaElevation = next.SigmaElevation
                    };
                });
            }
        }
    }

    public class PitchRollObsInterpolator : ObsInterpolator<PitchRollObs>
    {
        public override ObsInterpolation<PitchRollObs> Interpolator
        {
            get
            {
                return new ObsInterpolation<PitchRollObs>((systemTime, observations) =>
                {
                    if (!observations.Any())
                    {
                        return null;
                    }

                    var match = observations.FirstOrDefault(s => s.UtcTime == systemTime);
                    if (match != null)
                    {
                        return match;
                    }

                    var first = observations.First().UtcTime;
                    if (systemTime < first)
                    {
                        return observations.First();
                    }

                    var last = observations.Last().UtcTime;
                    if (systemTime > last)
                    {
                        return observations.Last();
                    }

                    var nextIndex = GetNext(systemTime, observations);
                    var next = observations.ElementAt(nextIndex);
                    if (next.UtcTime == systemTime)
                    {
                        return next;
                    }

                    var previous = GetPrevious(nextIndex, observations);
                    if (previous == null && next != null)
                    {
                        return next;
                    }
                    if (previous != null && next == null)
                    {
                        return previous;
                    }
                    if (previous == null && next == null)
                    {
                        return null;
                    }

                    // Pitch and roll are blended independently with the same ratio, e.g. pitch 2
                    // to 4 and roll -1 to 1 at ratio 0.5 give pitch 3 and roll 0; both sigmas are
                    // copied from next.
                    var ratio = Ratio(systemTime, previous, next);
                    var deltaPitch = next.Pitch - previous.Pitch;
                    var deltaRoll = next.Roll - previous.Roll;
                    var partialPitch = previous.Pitch + (deltaPitch * ratio);
                    var partialRoll = previous.Roll + (deltaRoll * ratio);

                    return new PitchRollObs
                    {
                        UtcTime = systemTime,
                        Pitch = partialPitch,
                        Roll = partialRoll,
                        SigmaPitch = next.SigmaPitch,
                        SigmaRoll = next.SigmaRoll
                    };
                });
            }
        }
    }

    public class HeadingObsInterpolator : ObsInterpolator<HeadingObs>
    {
        public override ObsInterpolation<HeadingObs> Interpolator
        {
            get
            {
                return new ObsInterpolation<HeadingObs>((systemTime, observations) =>
                {
                    if (!observations.Any())
                    {
                        return null;
                    }

                    var match = observations.FirstOrDefault(s => s.UtcTime == systemTime);
                    if (match != null)
                    {
                        return match;
                    }

                    var first = observations.First().UtcTime;
                    if (systemTime < first)
                    {
                        return observations.First();
                    }

                    var last = observations.Last().UtcTime;
                    if (systemTime > last)
                    {
                        return observations.Last();
                    }

                    var nextIndex = GetNext(systemTime, observations);
                    var next = observations.ElementAt(nextIndex);
                    if (next.UtcTime == systemTime)
                    {
                        return next;
                    }

                    var previous = GetPrevious(nextIndex, observations);
                    if (previous == null && next != null)
                    {
                        return next;
                    }
                    if (previous != null && next == null)
                    {
                        return previous;
                    }
                    if (previous == null && next == null)
                    {
                        return null;
                    }

                    // Heading is blended along the shorter arc, so two neighbours on either side of
                    // the wrap point, such as 350 and 10, blend across the wrap rather than
                    // through the middle of the range.
                    var ratio = Ratio(systemTime, previous, next);
                    // Worked case: previous 350 and next 10 give a raw delta of -340, corrected to
                    // +20, so at ratio 0.5 the sum is 360, which the next line maps to 0. A delta
                    // of exactly 180 or -180 is left as is and follows the raw direction.
                    var deltaHeading = next.Heading - previous.Heading;
                    if (deltaHeading > 180) deltaHeading -= 360;
                    else if (deltaHeading < -180) deltaHeading += 360;
                    // The remainder keeps the sign of its left operand, so adding 360 and taking
                    // the remainder again maps negatives into 0 to 360; e.g. previous 10, next
                    // 350, delta -20, ratio 0.75 gives -5, then 355.
                    var partialHeading = ((previous.Heading + (deltaHeading * ratio)) % 360 + 360) % 360;

                    return new HeadingObs
                    {
                        UtcTime = systemTime,
                        Heading = partialHeading,
                        SigmaHeading = next.SigmaHeading
                    };
                });
            }
        }
    }
}
