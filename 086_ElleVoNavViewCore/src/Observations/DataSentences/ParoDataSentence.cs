/*
 * Turns a text message into one reading in a chosen unit. Create accepts only 27-character
 * messages and always picks psi. The constructor extracts a number after the first five
 * characters, then stores a Pressure for the pressure units or a Depth for meters. ToObservations
 * returns at most one observation and also keeps it in the matching property.
 */
using System;
using System.Collections.Generic;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.NavViewCore.Observations.DataSentences
{
    [DataSentenceDescriptor("PARO")]
    public class ParoDataSentence : DataSentence
    {
        public static ParoDataSentence Create(TimeSpan systemTime, string message)
        {
            // Any other length throws ArgumentOutOfRangeException; no unit other than psi is ever
            // chosen here.
            if (message.Length == 27)
            {
                return new ParoDataSentence(systemTime, message, ParoUnits.Psi);
            }
            throw new ArgumentOutOfRangeException();
        }

        public ParoDataSentence(TimeSpan systemTime, string message, ParoUnits paroUnit) : base(systemTime)
        {
            ParoUnit = paroUnit;
            Reading = 0.0;
            // Messages of eight characters or fewer, or whose extracted value is not valid, keep
            // Reading at 0.0, which is still converted below.
            if (message.Length > 8)
            {
                var v = message.Substring(5).ExtractNumber();
                if (v.IsValid()) Reading = v;
            }

            PressureUnit targetUnits;
            // Meters falls through to the psi mapping, but targetUnits is then unused because the
            // meters branch below ignores it.
            switch (ParoUnit)
            {
                case ParoUnits.Hpa:
                    targetUnits = PressureUnit.HPA;
                    break;
                case ParoUnits.KPa:
                    targetUnits = PressureUnit.KPA;
                    break;
                case ParoUnits.Psi:
                default:
                    targetUnits = PressureUnit.PSI;
                    break;
            }

            // In meters mode only Depth is set and Pressure keeps its default; in every other mode
            // only Pressure is set.
            if (ParoUnit != ParoUnits.Meters)
                Pressure = new Pressure(Reading, targetUnits);
            else
                Depth = Length.FromMetres(Reading).ToElevation();
        }


        public enum ParoUnits
        {
            Psi,
            Meters,
            KPa,
            Hpa,
        }

        public ParoUnits ParoUnit { get; set; }

        public double Reading { get; set; }  // In above defined paro units

        public Length Depth { get; set; }
        public Pressure Pressure { get; set; }
        /// <summary>
        /// These keep whatever the last ToObservations call built. Each call replaces them with new
        /// objects.
        /// </summary>
        public PressureObservation PressureObservation { get; set; }
        public ElevationObservation ElevationObservation { get; set; }

        public override DataSentenceViewModel ViewModel => new ParoDataSentenceViewModel(this);

        public override List<Observation> ToObservations()
        {
            var observations = new List<Observation>();

            // The unit decides which branch can apply. A branch whose value is not valid adds
            // nothing, so the list can be empty.
            if (ParoUnit == ParoUnits.Meters && Depth.IsValid)
            {
                ElevationObservation = new ElevationObservation(ActualSystemTime, Depth.Inverse());
                observations.Add(ElevationObservation);
            }
            else if (ParoUnit != ParoUnits.Meters && Pressure.IsValid)
            {
                PressureObservation = new PressureObservation(ActualSystemTime, Pressure);
                observations.Add(PressureObservation);
            }

            return observations;
        }
    }
}
