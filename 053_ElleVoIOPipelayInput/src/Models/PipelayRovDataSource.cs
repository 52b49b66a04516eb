/*
 * Extends the body source with temperature and altitude streams. Publish forwards position,
 * elevation and attitude to the base, then offers temperature and altitude observations stamped
 * with the same system time. Each is published only when its value is valid.
 */
using System;
using Common = ElleVo.Common;
using Observations = ElleVo.NavViewCore.Observations;


namespace ElleVo.IO.PipelayInput.Models
{
    class PipelayRovDataSource : PipelayBodyDataSource
    {
        public Observations.DataSource<Observations.TemperatureObservation> Temperature { get; set; }
        public Observations.DataSource<Observations.DistanceObservation> Altitude { get; set; }

        public PipelayRovDataSource(Common.Interfaces.IUniqueName source) : base(source)
        {
            Temperature = AddChild<Observations.TemperatureObservation>("Temperature");
            // Altitude is carried as a distance observation, kept apart from the point source's
            // elevation stream.
            Altitude = AddChild<Observations.DistanceObservation>("Altitude");
        }

        /// <summary>
        /// This overload sits beside the base's pitch-roll and heading overload; the argument types
        /// choose which one runs.
        /// </summary>
        protected void PublishObs(Observations.TemperatureObservation temp, Observations.DistanceObservation altitude)
        {
            if (temp != null)
                if (temp.Temperature.IsValid)
                    Temperature.Publish(temp);

            if (altitude != null)
                if (altitude.Distance.IsValid)
                    Altitude.Publish(altitude);
        }

        public void Publish(TimeSpan systemTime, Common.Coordinates.Geographic2D geo, Common.Units.Length elevation, Common.Units.Angle pitch, Common.Units.Angle roll, Common.Units.Angle heading, Common.Units.Temperature temp, Common.Units.Length altitude)
        {
            base.Publish(systemTime, geo, elevation, pitch, roll, heading);

            var tempObs = new Observations.TemperatureObservation(systemTime, temp);
            var altitudeObs = new Observations.DistanceObservation(systemTime, altitude);

            PublishObs(tempObs, altitudeObs);
        }
    }
}
