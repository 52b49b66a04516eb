/*
 * Wraps one TimeReferenceConfig as a live output: it owns a data source with a Geographic2D child
 * and a heading child, onto which the calculation publishes its predictions for this look-ahead
 * time. Id, Name, Description and Time read through to the current config, so ApplyConfig changes
 * them at once without recreating the data sources.
 */
using System;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.PredictedPosition.Models;

internal class TimeReference : IUniqueName
{
    private readonly DataSource<Geographic2DObservation> geographic2DDataSource;
    private readonly DataSource<HeadingObservation> headingDataSource;

    public TimeReference(TimeReferenceConfig config)
    {
        Config = config;
        DataSource = DataSourceFactory.Create(this);

        geographic2DDataSource = DataSource.AddChild<Geographic2DObservation>("Geographic2D", "Geographic2D (CRS 2)");
        headingDataSource = DataSource.AddChild<HeadingObservation>("HeadingObservation", "Heading");
    }

    public TimeReferenceConfig Config { get; private set; }

    public Guid Id => Config.Id;

    public string Name => Config.Name;

    public string Description => Config.Description;

    public TimeSpan Time => Config.Time;

    public DataSource DataSource { get; private set; }

    /// <summary>
    /// A null config is ignored and the previous one kept; the Id is expected to stay the same,
    /// since the calculation matched this reference by it.
    /// </summary>
    public void ApplyConfig(TimeReferenceConfig config)
    {
        if (config is null)
        {
            return;
        }

        Config = config;
    }

    public void Publish(Geographic2DObservation obs)
    {
        geographic2DDataSource.Publish(obs);
    }

    public void Publish(HeadingObservation obs)
    {
        headingDataSource.Publish(obs);
    }
}
