/*
 * Declares a Compatt sensor exposing a pitch-roll data source and accepting pitch-roll
 * observations through Publish.
 */
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Acoustics.Interfaces
{
    public interface IPitchRollSensor : ICompattSensor, IUniqueName
    {
        DataSource<PitchRollObservation> PitchRollDataSource { get; }
        void Publish(PitchRollObservation observation);
    }
}
