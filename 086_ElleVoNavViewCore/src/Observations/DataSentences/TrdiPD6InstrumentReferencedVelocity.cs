/*
 * Reads X, Y and Z velocities plus a sigma value from a six-entry array, each scaled from mm/s to
 * m/s. The sigma is made non-negative, so "-30" becomes 0.03 m/s. Only status "A" counts as good;
 * other counts leave everything at defaults and the status false. When good, ToObservations
 * returns body-frame velocities with the sigma as uncertainty.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Collections.Generic;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.NavViewCore.Observations.DataSentences
{
    [ObservationTypes(ObservationType.VelocityHorizontal | ObservationType.VelocityVertical)]
    public class TrdiPD6InstrumentReferencedVelocity : TrdiPD6Sentence
    {
        public TrdiPD6InstrumentReferencedVelocity(TimeSpan systemTime, string[] fields) : base(systemTime)
        {
            if (fields.Count() == 6)
            {
                //velocity in Meters/Sec = velocity in MM/sec / 1000;
                XAxisVelocity = Speed.FromMetersPerSecond(Double.Parse(fields[1], CultureInfo.InvariantCulture)/(1000.0));
                YAxisVelocity = Speed.FromMetersPerSecond(Double.Parse(fields[2], CultureInfo.InvariantCulture)/(1000.0));
                ZAxisVelocity = Speed.FromMetersPerSecond(Double.Parse(fields[3], CultureInfo.InvariantCulture)/(1000.0));
                // Math.Abs is applied after scaling, so a negative sigma still yields a positive
                // speed.
                SigmaVelocity = Speed.FromMetersPerSecond(Math.Abs(Double.Parse(fields[4], CultureInfo.InvariantCulture)/(1000.0)));
                VelocityDataStatus = fields[5] == "A";
            }
        }

        public Speed XAxisVelocity { get; set; }

        public Speed YAxisVelocity { get; set; }

        public Speed ZAxisVelocity { get; set; }

        public Speed SigmaVelocity { get; set; }

        public bool VelocityDataStatus { get; set; }

        public override DataSentenceViewModel ViewModel => new TrdiPD6InstrumentReferencedVelocityViewModel(this);

        public override List<Observation> ToObservations()
        {
            // The one sigma is passed for both horizontal axes and for the vertical axis.
            if (VelocityDataStatus)
                return new List<Observation>()
                {
                    new VelocityHorizontalObservation(ActualSystemTime, ReferenceFrame.Body, XAxisVelocity, YAxisVelocity, SigmaVelocity, SigmaVelocity),
                    new VelocityVerticalObservation(ActualSystemTime, ZAxisVelocity, SigmaVelocity)
                };
            else
                return new List<Observation>();
        }
    }
}
