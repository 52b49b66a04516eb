/*
 * Reads three velocity components and a status flag from a five-entry array. Each component
 * arrives in mm/s and is divided by 1000, so "-250" becomes -0.25 m/s. Only status "A" counts as
 * good. Any other count leaves the speeds at their defaults and the status false. ToObservations
 * returns world-frame east/north and upward velocity only when the status is good, and an empty
 * list otherwise.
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
    public class TrdiPD6EarthReferencedVelocity : TrdiPD6Sentence
    {
        public TrdiPD6EarthReferencedVelocity(TimeSpan systemTime, string[] fields) : base(systemTime)
        {
            // Exactly five entries: the sentence tag plus four values.
            if (fields.Count() == 5)
            {
                //velocity in Meters/Sec = velocity in MM/sec / 1000
                EastVelocity = Speed.FromMetersPerSecond(Double.Parse(fields[1], CultureInfo.InvariantCulture)/(1000.0));
                NorthVelocity = Speed.FromMetersPerSecond(Double.Parse(fields[2], CultureInfo.InvariantCulture)/(1000.0));
                UpwardVelocity = Speed.FromMetersPerSecond(Double.Parse(fields[3], CultureInfo.InvariantCulture)/(1000.0));
                VelocityDataStatus = fields[4] == "A";
            }

        }

        public Speed EastVelocity { get; set; }

        public Speed NorthVelocity { get; set; }

        public Speed UpwardVelocity { get; set; }

        public bool VelocityDataStatus { get; set; }

        public override DataSentenceViewModel ViewModel => new TrdiPD6EarthReferencedVelocityViewModel(this);

        public override List<Observation> ToObservations()
        {
            // With a false status, including every sentence that was not parsed, the list is
            // empty.
            if (VelocityDataStatus)
                return new List<Observation>()
                {
                    new VelocityHorizontalObservation(ActualSystemTime, ReferenceFrame.World, EastVelocity, NorthVelocity),
                    new VelocityVerticalObservation(ActualSystemTime, UpwardVelocity)
                };
            else
                return new List<Observation>();
        }
    }
}
