/*
 * Declares a Compatt sensor exposing a heading data source and accepting heading observations
 * through Publish.
 */
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Acoustics.Interfaces
{
    public interface IHeadingSensor : ICompattSensor, IUniqueName
    {
        DataSource<HeadingObservation> HeadingDataSource { get; }
        void Publish(HeadingObservation observation);
    }
}
