/*
 * Reads transverse, longitudinal and normal velocities plus a status from a five-entry array, each
 * divided by 1000 to turn mm/s into m/s, so "1500" gives 1.5 m/s. Only status "A" counts as good;
 * other counts leave the speeds at defaults and the status false. When good, ToObservations
 * returns a body-frame horizontal observation with transverse first and longitudinal second, plus
 * a vertical observation.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.NavViewCore.Observations.DataSentences
{
    [ObservationTypes(ObservationType.VelocityHorizontal | ObservationType.VelocityVertical)]
    public class TrdiPD6ShipReferencedVelocity : TrdiPD6Sentence
    {
        public TrdiPD6ShipReferencedVelocity(TimeSpan systemTime,string[] fields) : base(systemTime)
        {
            if (fields.Count() == 5)
            {
                //velocity in Meters/Sec = velocity in MM/sec / 1000;
                TransverseVelocity = Speed.FromMetersPerSecond(Double.Parse(fields[1], CultureInfo.InvariantCulture)/(1000.0));
                LongitudinalVelocity = Speed.FromMetersPerSecond(Double.Parse(fields[2], CultureInfo.InvariantCulture)/(1000.0));
                NormalVelocity = Speed.FromMetersPerSecond(Double.Parse(fields[3], CultureInfo.InvariantCulture)/(1000.0));
                VelocityDataStatus = fields[4] == "A";
            }
        }

        public Speed TransverseVelocity { get; set; }

        public Speed LongitudinalVelocity { get; set; }

        public Speed NormalVelocity { get; set; }

        public bool VelocityDataStatus { get; set; }

        public override DataSentenceViewModel ViewModel => new TrdiPD6ShipReferencedVelocityViewModel(this);

        public override List<Observation> ToObservations()
        {
            // A false status, including any sentence that was not parsed, yields an empty list.
            if (VelocityDataStatus)
                return new List<Observation>()
                {
                    new VelocityHorizontalObservation(ActualSystemTime, ReferenceFrame.Body, TransverseVelocity, LongitudinalVelocity),
                    new VelocityVerticalObservation(ActualSystemTime, NormalVelocity)
                };
            else
                return new List<Observation>();
        }
    }
}
