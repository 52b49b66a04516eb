/*
 * Feeds a DataSource's observations into the interpolation buffer: the constructor subscribes to
 * NewObservation and each event goes to Add until Cleanup unsubscribes. A null source throws
 * ArgumentNullException.
 */
using System;
using ElleVo.NavViewCore.Observations.Events;

namespace ElleVo.NavViewCore.Observations;

public class DataSourceObservationProvider<T> : InterpolatedObservationProvider<T>
    where T : Observation, ILerp<T>
{
    private readonly DataSource<T> dataSource;

    public DataSourceObservationProvider(DataSource<T> dataSource)
    {
        if (dataSource == null)
        {
            throw new ArgumentNullException();
        }

        this.dataSource = dataSource;
        this.dataSource.NewObservation += OnNewObservation;
    }

    private void OnNewObservation(object sender, ObservationEventArgs<T> e) => Add(e.Observation);

    #region Overrides

    public override void Cleanup() => dataSource.NewObservation -= OnNewObservation;

    #endregion
}
