/*
 * Extends the point source with attitude: a body hands position and elevation to the base, then
 * offers pitch-roll and heading observations, all stamped with the same system time. Each
 * observation reaches its child stream only when its values are valid.
 */
using System;
using Common = ElleVo.Common;
using Observations = ElleVo.NavViewCore.Observations;


namespace ElleVo.IO.PipelayInput.Models
{
    class PipelayBodyDataSource : PipelayPointDataSource
    {
        public Observations.DataSource<Observations.PitchRollObservation> PitchRoll { get; set; }
        public Observations.DataSource<Observations.HeadingObservation> Heading { get; set; }

        /// <summary>
        /// Both child streams are registered in the constructor, so they exist before any Publish
        /// call.
        /// </summary>
        public PipelayBodyDataSource(Common.Interfaces.IUniqueName source) : base(source)
        {
            PitchRoll = AddChild<Observations.PitchRollObservation>("Pitch-Roll");
            Heading = AddChild<Observations.HeadingObservation>("Heading");
        }

        protected void PublishObs(Observations.PitchRollObservation pitchRollObservation, Observations.HeadingObservation headingObs)
        {
            // Pitch and roll travel as one observation, so one invalid angle drops both.
            if (pitchRollObservation != null)
                if (pitchRollObservation.Pitch.IsValid)
                    if (pitchRollObservation.Roll.IsValid)
                        PitchRoll.Publish(pitchRollObservation);

            if (headingObs != null)
                if (headingObs.Heading.IsValid)
                    Heading.Publish(headingObs);
        }

        public void Publish(TimeSpan systemTime, Common.Coordinates.Geographic2D geo, Common.Units.Length elevation, Common.Units.Angle pitch, Common.Units.Angle roll, Common.Units.Angle heading)
        {
            // Position and elevation are checked and published by the base on their own, apart
            // from the attitude checks below.
            base.Publish(systemTime, geo, elevation);

            var pitchRollObs = new Observations.PitchRollObservation(systemTime, pitch, roll);
            var headingObs = new Observations.HeadingObservation(systemTime, heading);

            PublishObs(pitchRollObs, headingObs);
        }
    }
}
