/*
 * Wraps a BodyStateDataSource's position, elevation, heading and pitch/roll sources in four
 * interpolating providers, each subscribed to its source's new-observation event from construction
 * on. A query passes a system time to the matching provider, which returns null unless two
 * buffered readings bracket that time. Cleanup must be called to unsubscribe all four providers
 * from their sources.
 */
using System;

namespace ElleVo.NavViewCore.Observations;

public class BodyStateObservationProvider : IBodyStateProvider
{
    /// <summary>
    /// A null source makes the matching provider constructor throw ArgumentNullException, so this
    /// object is never built.
    /// </summary>
    public BodyStateObservationProvider(BodyStateDataSource dataSource)
    {
        // Create interpolated observation providers from the data sources.
        Geographic2DObservationProvider = new DataSourceObservationProvider<Geographic2DObservation>(dataSource.Geo2DDataSource);
        ElevationObservationProvider = new DataSourceObservationProvider<ElevationObservation>(dataSource.ElevationDataSource);
        HeadingObservationProvider = new DataSourceObservationProvider<HeadingObservation>(dataSource.HeadingDataSource);
        PitchRollObservationProvider = new DataSourceObservationProvider<PitchRollObservation>(dataSource.PitchRollDataSource);
    }

    /// <summary>
    /// Null until the first position observation is accepted, even if other sources have already
    /// delivered readings.
    /// </summary>
    public TimeSpan? CurrentSystemTime => Geographic2DObservationProvider.CurrentSystemTime;

    public InterpolatedObservationProvider<Geographic2DObservation> Geographic2DObservationProvider { get; }

    public InterpolatedObservationProvider<ElevationObservation> ElevationObservationProvider { get; }

    public InterpolatedObservationProvider<HeadingObservation> HeadingObservationProvider { get; }

    public InterpolatedObservationProvider<PitchRollObservation> PitchRollObservationProvider { get; }

    public Geographic2DObservation InterpolateGeographic2DObservation(TimeSpan queryTime) =>
        Geographic2DObservationProvider.InterpolateValue(queryTime);

    public ElevationObservation InterpolateElevationObservation(TimeSpan queryTime) =>
        ElevationObservationProvider.InterpolateValue(queryTime);

    public HeadingObservation InterpolateHeadingObservation(TimeSpan queryTime) =>
        HeadingObservationProvider.InterpolateValue(queryTime);

    public PitchRollObservation InterpolatePitchRollObservation(TimeSpan queryTime) =>
        PitchRollObservationProvider.InterpolateValue(queryTime);

    public void Cleanup()
    {
        Geographic2DObservationProvider.Cleanup();
        ElevationObservationProvider.Cleanup();
        HeadingObservationProvider.Cleanup();
        PitchRollObservationProvider.Cleanup();
    }
}
