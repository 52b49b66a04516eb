/*
 * Presents a Compatt6 beacon as a pitch/roll sensor. Identity and address are read through from
 * the beacon, and observations go to a data source named from the beacon Id and the observation
 * type name, registered as a child of the beacon's own data source; Publish drops null
 * observations.
 */
using ElleVo.Acoustics.Interfaces;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;
using System;

namespace ElleVo.Acoustics.Models
{
    public class Compatt6PitchRollSensor  :  IPitchRollSensor, ICompattSensor, IUniqueName
    {
        readonly Compatt6 compatt6;

        public Compatt6PitchRollSensor(Compatt6 compatt6)
        {
            this.compatt6 = compatt6;

            PitchRollDataSource = DataSource<PitchRollObservation>.Create(UniqueName.CreateForNamespace(this.Id, typeof(PitchRollObservation).Name));

            compatt6.DataSource.AddChild(PitchRollDataSource);
        }

        public Guid Id => compatt6.Id;
        public string Name => compatt6.Name;
        public string Description => compatt6.Description;
        public string Address => compatt6.Address;
        /// <summary>
        /// Static, so every instance reports the same 320 ms turnaround whatever its beacon.
        /// </summary>
        static TimeSpan TAT = TimeSpan.FromMilliseconds(320);
        public TimeSpan TurnAroundTime => TAT;

        public DataSource<PitchRollObservation> PitchRollDataSource { get; private set; }

        public void Publish(PitchRollObservation observation)
        {
            if (observation is not null)
            {
                PitchRollDataSource.Publish(observation);
            }
        }
    }
}
