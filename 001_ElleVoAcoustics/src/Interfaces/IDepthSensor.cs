/*
 * Declares a Compatt sensor exposing an elevation data source and accepting elevation observations
 * through Publish.
 */
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Acoustics.Interfaces
{
    public interface IDepthSensor : ICompattSensor, IUniqueName
    {
        DataSource<ElevationObservation> ElevationDataSource { get; }
        void Publish(ElevationObservation observation);
    }
}
