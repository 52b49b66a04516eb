/*
 * Extends the body source with heave and rate-of-turn streams. Publish adds only heave, while
 * Publish1_2 also fills the yaw and angular velocity streams. Both first hand position, elevation
 * and attitude to the base, and every observation in one call shares the same system time.
 */
using System;
using Common = ElleVo.Common;
using Observations = ElleVo.NavViewCore.Observations;


namespace ElleVo.IO.PipelayInput.Models
{
    class PipelayVesselDataSource : PipelayBodyDataSource
    {
        public Observations.DataSource<Observations.HeaveObservation> Heave { get; set; }
        /// <summary>
        /// The same rate of turn is offered twice: once as a yaw observation and once as an angular
        /// velocity.
        /// </summary>
        public Observations.DataSource<Observations.YawObservation> RateOfTurnAsYaw { get; set; }
        public Observations.DataSource<Observations.AngularVelocityObservation> RateOfTurn { get; set; }

        public PipelayVesselDataSource(Common.Interfaces.IUniqueName source) : base(source)
        {
            Heave = AddChild<Observations.HeaveObservation>("Heave");
            RateOfTurnAsYaw = AddChild<Observations.YawObservation>("RateOfTurn_Yaw");
            RateOfTurn = AddChild<Observations.AngularVelocityObservation>("RateOfTurn");
        }


        protected void PublishObs(Observations.HeaveObservation heave)
        {
            if (heave != null)
                if (heave.Heave.IsValid)
                    Heave.Publish(heave);
        }

        /// <summary>
        /// Each of the three observations passes or fails alone, so an invalid heave does not block
        /// rate of turn.
        /// </summary>
        protected void PublishObs(Observations.HeaveObservation heave, Observations.YawObservation yawObs, Observations.AngularVelocityObservation angularVelocityObs)
        {
            if (heave != null)
                if (heave.Heave.IsValid)
                    Heave.Publish(heave);

            if (yawObs != null)
                if (yawObs.Yaw.IsValid)
                    RateOfTurnAsYaw.Publish(yawObs);

            // All three components must be valid; for observations built by Publish1_2 the first
            // two are zero, so the given rate decides.
            if (angularVelocityObs != null)
                if (angularVelocityObs.AngularVelocity3D.Z.IsValid)
                    if (angularVelocityObs.AngularVelocity3D.X.IsValid)
                        if (angularVelocityObs.AngularVelocity3D.Y.IsValid)
                            RateOfTurn.Publish(angularVelocityObs);
        }

        public void Publish(TimeSpan systemTime, Common.Coordinates.Geographic2D geo, Common.Units.Length elevation, Common.Units.Angle pitch, Common.Units.Angle roll, Common.Units.Angle heading, Common.Units.Length heave)
        {
            base.Publish(systemTime, geo, elevation, pitch, roll, heading);


            var heaveObs = new Observations.HeaveObservation(systemTime, heave);

            // The yaw and angular velocity streams stay silent on this path; only Publish1_2 feeds
            // them.
            PublishObs(heaveObs); 
        }
        
        public void Publish1_2(TimeSpan systemTime, Common.Coordinates.Geographic2D geo, Common.Units.Length elevation, Common.Units.Angle pitch, Common.Units.Angle roll, Common.Units.Angle heading, Common.Units.Length heave, Common.Units.Angle yaw, Common.Units.AngularVelocity angularVelocity)
        {
            base.Publish(systemTime, geo, elevation, pitch, roll, heading);

            var heaveObs = new Observations.HeaveObservation(systemTime, heave);
            var yawObs = new Observations.YawObservation(systemTime, yaw);
            // The given rate fills the last of the three components and the other two are zero, so
            // a 2 deg/s turn becomes (0, 0, 2 deg/s).
            var angularVelocityObs = new Observations.AngularVelocityObservation(systemTime, Common.Units.AngularVelocity.Zero, Common.Units.AngularVelocity.Zero, angularVelocity);

            PublishObs(heaveObs, yawObs, angularVelocityObs); 
        }
    }
}
