/*
 * Turns successive heading and pitch/roll samples into filtered angular rates in degrees per
 * second. Each AddObservation overload subtracts the previous sample of the same kind from the new
 * one and divides by the elapsed system time in seconds. It then passes the rate through a
 * per-axis filter whose kind and length come from the config. Heading samples produce an
 * AngularVelocityObservation that combines the fresh yaw rate with whatever the pitch and roll
 * filters last hold; pitch/roll samples only advance those two filters. Pitch/roll samples
 * therefore have to be added before the heading sample whose result should reflect them.
 */
namespace ElleVo.Calculations.RigidBody.Models;

using System;
using Common.Filters;
using Common.Units;
using NavViewCore.Observations;

internal class AngularRateAlgorithm
{
    /// <summary>
    /// One filter per axis; the pitch and roll filters are advanced by the pitch/roll overload and
    /// only read by the heading overload.
    /// </summary>
    private readonly IFilterStrategy _deltaHeadingFilter;
    private readonly IFilterStrategy _deltaPitchFilter;
    private readonly IFilterStrategy _deltaRollFilter;
    /// <summary>
    /// Null until the first heading sample arrives, so the first heading call always returns null.
    /// </summary>
    private HeadingObservation _prevHeadingDObs;
    private PitchRollObservation _prevPitchRollObs;

    /// <summary>
    /// All three axes get the same filter type and length; an unrecognised FilterType throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public AngularRateAlgorithm(AngularRateConfig config)
    {
        switch (config.FilterType)
        {
            case AngularRateFilterType.Ema:
                _deltaHeadingFilter = new EMAFilterStrategy(config.FilterLength);
                _deltaPitchFilter = new EMAFilterStrategy(config.FilterLength);
                _deltaRollFilter = new EMAFilterStrategy(config.FilterLength);
                break;
            case AngularRateFilterType.Mma:
                _deltaHeadingFilter = new MMAFilterStrategy(config.FilterLength);
                _deltaPitchFilter = new MMAFilterStrategy(config.FilterLength);
                _deltaRollFilter = new MMAFilterStrategy(config.FilterLength);
                break;
            case AngularRateFilterType.Sma:
                _deltaHeadingFilter = new SMAFilterStrategy(config.FilterLength);
                _deltaPitchFilter = new SMAFilterStrategy(config.FilterLength);
                _deltaRollFilter = new SMAFilterStrategy(config.FilterLength);
                break;
            case AngularRateFilterType.Fm:
                // The Fm filter takes a fraction rather than a count, so a FilterLength of 25
                // becomes 0.25.
                _deltaHeadingFilter = new FMFilterStrategy(config.FilterLength/100d);
                _deltaPitchFilter = new FMFilterStrategy(config.FilterLength/100d);
                _deltaRollFilter = new FMFilterStrategy(config.FilterLength/100d);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    public AngularVelocityObservation AddObservation(HeadingObservation headingObs)
    {
        AngularVelocityObservation result = null;

        // Skipped on the first sample and when the new sample equals the previous one; in both
        // cases the method returns null but still stores the sample below.
        if (_prevHeadingDObs is not null && headingObs != _prevHeadingDObs)
        {
            var dT = headingObs.SystemTime - _prevHeadingDObs.SystemTime;
            // Two samples with the same timestamp would divide by zero.
            if (dT.TotalSeconds == 0)
            {
                // Returns before the stored sample is replaced, so the older sample stays the
                // reference for the next call.
                return null;
            }
            // Brings the difference back into [-180, 180]: from 179 to -179 gives -358, and adding
            // 360 yields +2 degrees.
            var dHeading = headingObs.Heading.DecimalDegrees - _prevHeadingDObs.Heading.DecimalDegrees;
            //Deal with [-180, 180] wraparound
            if (dHeading > 180)
            {
                dHeading -= 360;
            }
            else if (dHeading < -180)
            {
                dHeading += 360;
            }

            // For example, +2 degrees over 0.5 s gives 4 deg/s, which goes into the heading filter
            // before it is used.
            var yawRate = _deltaHeadingFilter.Filter(dHeading/dT.TotalSeconds);

            // Timestamped with the new heading sample; the pitch and roll filters' last values are
            // passed first, then the filtered yaw rate.
            result = new AngularVelocityObservation(headingObs.SystemTime,
                ReferenceFrame.Body,
                AngularVelocity.FromDegreesPerSecond(_deltaPitchFilter.LastValue()),
                AngularVelocity.FromDegreesPerSecond(_deltaRollFilter.LastValue()),
                AngularVelocity.FromDegreesPerSecond(yawRate));
        }
        // Runs on the first call and on equal samples, so the next difference is always taken from
        // the latest accepted heading.
        _prevHeadingDObs = headingObs;

        return result;
    }

    public void AddObservation(PitchRollObservation pitchRollObs)
    {
        // Same guards as the heading overload: no previous sample, an equal sample or zero elapsed
        // time leave the filters untouched.
        if (_prevPitchRollObs is not null && pitchRollObs != _prevPitchRollObs)
        {
            var dT = pitchRollObs.SystemTime - _prevPitchRollObs.SystemTime;
            if (dT.TotalSeconds == 0)
            {
                return;
            }

            // Pitch and roll are differenced without the ±180 wraparound step used for heading.
            var dPitch = (pitchRollObs.Pitch.DecimalDegrees - _prevPitchRollObs.Pitch.DecimalDegrees)/dT.TotalSeconds;
            var pitchRate = _deltaPitchFilter.Filter(dPitch);

            var dRoll = (pitchRollObs.Roll.DecimalDegrees - _prevPitchRollObs.Roll.DecimalDegrees)/dT.TotalSeconds;
            var rollRate = _deltaRollFilter.Filter(dRoll);
        }
        // Not reached when the elapsed time is zero, so the older sample remains the reference.
        _prevPitchRollObs = pitchRollObs;
    }
}
