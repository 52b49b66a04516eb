/*
 * Turns a stream of horizontal position fixes and a separate stream of elevations into smoothed
 * world-frame linear velocity observations. Each AddObservation overload remembers the previous
 * observation of its kind. From the second distinct observation on, it divides the change by the
 * elapsed time. The three components each pass through their own filter, whose type and length
 * come from the config. Elevation calls only feed the height filter, while each position call
 * reads that filter's last value for the vertical component of the velocity it returns.
 */
using System;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Filters;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.RigidBody.Models;

internal class TrackMadeGoodAlgorithm
{
    private static readonly Speed MinCmgSpeedThreshold = Speed.FromMetersPerSecond(0.2);

    private readonly IFilterStrategy _deltaLatFilter;
    private readonly IFilterStrategy _deltaLonFilter;
    private readonly IFilterStrategy _deltaHeightFilter;

    private Geographic2DObservation? _prevGeographic2DObs;
    private ElevationObservation? _prevElevationObs;

    public TrackMadeGoodAlgorithm(TrackMadeGoodConfig config)
    {
        switch (config.FilterType)
        {
            case TrackMadeGoodFilterType.Ema:
                _deltaLatFilter = new EMAFilterStrategy(config.FilterLength);
                _deltaLonFilter = new EMAFilterStrategy(config.FilterLength);
                _deltaHeightFilter = new EMAFilterStrategy(config.FilterLength);
                break;
            case TrackMadeGoodFilterType.Mma:
                _deltaLatFilter = new MMAFilterStrategy(config.FilterLength);
                _deltaLonFilter = new MMAFilterStrategy(config.FilterLength);
                _deltaHeightFilter = new MMAFilterStrategy(config.FilterLength);
                break;
            case TrackMadeGoodFilterType.Sma:
                _deltaLatFilter = new SMAFilterStrategy(config.FilterLength);
                _deltaLonFilter = new SMAFilterStrategy(config.FilterLength);
                _deltaHeightFilter = new SMAFilterStrategy(config.FilterLength);
                break;
            case TrackMadeGoodFilterType.Fm:
                // The FM filter takes FilterLength scaled down by 100; for example, a length of 25
                // gives 0.25.
                _deltaLatFilter = new FMFilterStrategy(config.FilterLength / 100d);
                _deltaLonFilter = new FMFilterStrategy(config.FilterLength / 100d);
                _deltaHeightFilter = new FMFilterStrategy(config.FilterLength / 100d);
                break;
            default:
                // Any filter type not listed makes construction throw, so no half-built algorithm
                // exists.
                throw new ArgumentOutOfRangeException();
        }
    }

    public LinearVelocityObservation? AddObservation(Geographic2DObservation geographic2DObs)
    {
        LinearVelocityObservation? linearVelocity = null;
        // The first fix is only stored. A fix equal to the stored one yields null but still
        // becomes the stored previous fix.
        if (_prevGeographic2DObs is not null && geographic2DObs != _prevGeographic2DObs)
        {
            var tstep = geographic2DObs.SystemTime - _prevGeographic2DObs.SystemTime;
            // A zero time step would divide by zero, so this returns null without replacing the
            // stored previous fix.
            if (tstep.TotalSeconds == 0)
            {
                return null;
            }

            var deg2m_lat = 0.0;
            var deg2m_lon = 0.0;
            // Fills the metres-per-degree factors for the current latitude through the ref
            // parameters.
            Geodesy.Instance.Working.MetersPerDegree(geographic2DObs.Geographic2D.Lat.DecimalDegrees, ref deg2m_lat, ref deg2m_lon);
            var delta = geographic2DObs.Geographic2D - _prevGeographic2DObs.Geographic2D;
            var deltaLat = _deltaLatFilter.Filter(delta.Lat.DecimalDegrees / deg2m_lat / tstep.TotalSeconds);
            var deltaLon = _deltaLonFilter.Filter(delta.Lon.DecimalDegrees / deg2m_lon / tstep.TotalSeconds);
            // The vertical component is not filtered again here; it reuses the latest
            // height-filter output fed by the elevation overload.
            var deltaHeight = _deltaHeightFilter.LastValue();

            // Arguments are passed east, north, down into a world-framed observation.
            linearVelocity = new LinearVelocityObservation(
                geographic2DObs.SystemTime,
                ReferenceFrame.World,
                Speed.FromMetersPerSecond(deltaLon),
                Speed.FromMetersPerSecond(deltaLat),
                Speed.FromMetersPerSecond(deltaHeight));
        }

        _prevGeographic2DObs = geographic2DObs;
        return linearVelocity;
    }

    public void AddObservation(ElevationObservation elevationObs)
    {
        if (_prevElevationObs is not null && elevationObs != _prevElevationObs)
        {
            var tstep = elevationObs.SystemTime - _prevElevationObs.SystemTime;
            if (tstep.TotalSeconds == 0)
            {
                return;
            }

            // Example: 10.0 m, then 10.5 m half a second later, gives (10.5 - 10.0) / 0.5 = 1.0
            // m/s fed to the filter.
            var deltaHeight = (elevationObs.Elevation.Metres - _prevElevationObs.Elevation.Metres) /
                              tstep.TotalSeconds;
            _deltaHeightFilter.Filter(deltaHeight);
        }

        // The returned value of the filter is discarded; the position overload reads it later
        // through LastValue.
        _prevElevationObs = elevationObs;
    }
}
