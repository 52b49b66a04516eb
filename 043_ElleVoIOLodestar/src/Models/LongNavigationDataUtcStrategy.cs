/*
 * Turns LNAVUTC sentences into a LongNavigationDataUtc record and splits that record into one
 * observation stream per quantity. The constructor registers a child data source for each quantity
 * under the strategy's DataSource. Decode builds the record from the reprojector's device CRS and
 * the UseSentenceTime flag. ProcessDataSentence publishes the whole record first, then each child
 * observation whose values are valid, and notifies the strategy's own subscribers last. Invalid
 * quantities are skipped one by one, so one bad field does not hold back the others.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;
using System;
using System.Xml.Linq;

namespace ElleVo.IO.Lodestar.Models
{
    class LongNavigationDataUtcStrategy : DataSentenceStrategy<LongNavigationDataUtc>
    {
        /// <summary>
        /// Child streams fed from the matching observation of each decoded record; all are assigned
        /// once in the constructor.
        /// </summary>
        readonly DataSource<Geographic2DObservation> insPositionDataSource;
        readonly Geographic2DDataSource workingPositionDataSource;
        readonly DataSource<ElevationObservation> elevationDataSource;
        readonly DataSource<DistanceObservation> altitudeDataSource;
        readonly DataSource<HeadingObservation> headingDataSource;
        readonly DataSource<PitchRollObservation> pitchRollDataSource;
        readonly DataSource<VelocityHorizontalObservation> velocityHorizontalDataSource;
        readonly DataSource<VelocityVerticalObservation> velocityVerticalDataSource;
        readonly DataSource<LinearVelocityObservation> linearVelocityDataSource;
        readonly DataSource<AngularVelocityObservation> angularVelocityDataSource;
        readonly DataSource<LinearAccelerationObservation> linearAccelerationDataSource;
        /// <summary>
        /// Supplies the device CRS used in Decode and is also passed to each record that Decode
        /// builds.
        /// </summary>
        readonly IReprojectObservations reprojector;

        public LongNavigationDataUtcStrategy(IUniqueName parent, IReprojectObservations reprojector)
            : base(parent, "LNAVUTC", "LNAV UTC", "Long Navigation Data (UTC)")
        {
            this.reprojector = reprojector;
            insPositionDataSource = DataSource.AddChild<Geographic2DObservation>(
                "WGS84Geographic2D", "Geo2D-InsCrs");
            DataSource.AddChild(insPositionDataSource);
            // The working datum is passed as a delegate, so Geodesy.Instance.Working is read
            // whenever the data source invokes it, not fixed at this point.
            workingPositionDataSource = Geographic2DDataSource.Create(
                DataSource.Id,
                "WorkingGeographic2D", ()=>Geodesy.Instance.Working);
            DataSource.AddChild(workingPositionDataSource);
            elevationDataSource = DataSource.AddChild<ElevationObservation>("Elevation", "Elevation");
            altitudeDataSource = DataSource.AddChild<DistanceObservation>("Altitude", "Altitude");
            headingDataSource = DataSource.AddChild<HeadingObservation>("Heading", "Heading");
            pitchRollDataSource = DataSource.AddChild<PitchRollObservation>("PitchRoll", "Pitch-Roll");
            velocityHorizontalDataSource = DataSource.AddChild<VelocityHorizontalObservation>("VelocityHorizontal",
                "Velocity Horizontal");
            velocityVerticalDataSource = DataSource.AddChild<VelocityVerticalObservation>("VelocityVertical",
                "Velocity Vertical");
            linearVelocityDataSource = DataSource.AddChild<LinearVelocityObservation>(
                "LinearVelocity", "Linear Velocity");
            angularVelocityDataSource = DataSource.AddChild<AngularVelocityObservation>(
                "AngularVelocity", "Angular Velocity");
            linearAccelerationDataSource = DataSource.AddChild<LinearAccelerationObservation>(
                "LinearAcceleration", "Linear Acceleration");
        }

        /// <summary>
        /// Forwarded unchanged to each record built in Decode.
        /// </summary>
        public bool UseSentenceTime { get; set; }

        /// <summary>
        /// UseSentenceTime is not written, and FromXElement ignores its input, so the flag must be
        /// set in code after loading.
        /// </summary>
        public override XElement ToXElement(XName name)
        {
            return new XElement(name);
        }

        public override void FromXElement(XElement element)
        {
        }

        /// <summary>
        /// Unlike the other strategies this returns nothing; an exception thrown while the record
        /// is built propagates, and nothing is published.
        /// </summary>
        public void Decode(TimeSpan systemTime, byte[] buffer, int offset, int count)
        {
            ProcessDataSentence(new LongNavigationDataUtc(systemTime, buffer, offset, count,
                reprojector.DeviceCrs, UseSentenceTime, reprojector));
        }

        protected override void ProcessDataSentence(LongNavigationDataUtc longNavigationData)
        {
            // A null record publishes nothing, not even to the strategy's own subscribers.
            if(longNavigationData == null) return;
            // The raw record goes to the parent source before any derived observation, so
            // consumers of that source receive it first.
            DataSource.PublishDataSentence(longNavigationData);
            var insPosition = longNavigationData.InsGeographic2DObservation;
            // A working position is published only when both it and the INS position are valid; an
            // invalid INS fix skips the working position without checking it.
            if(insPosition.Geographic2D.IsValid)
            {
                insPositionDataSource.Publish(insPosition);
                var workingPosition = longNavigationData.WorkingGeographic2DObservation;
                if (workingPosition.Geographic2D.IsValid)
                {
                    workingPositionDataSource.Publish(workingPosition);
                }
            }
            var elevation = longNavigationData.ElevationObservation;
            if(elevation.Elevation.IsValid)
            {
                elevationDataSource.Publish(elevation);
            }
            var altitude = longNavigationData.AltitudeObservation;
            if(altitude.Distance.IsValid)
            {
                altitudeDataSource.Publish(altitude);
            }
            var heading = longNavigationData.HeadingObservation;
            if(heading.Heading.IsValid)
            {
                headingDataSource.Publish(heading);
            }
            var pitchRoll = longNavigationData.PitchRollObservation;
            // Compound observations are published only when every component is valid; e.g. a valid
            // pitch with an invalid roll publishes no pitch-roll observation.
            if (pitchRoll.Pitch.IsValid && pitchRoll.Roll.IsValid)
            {
                pitchRollDataSource.Publish(pitchRoll);
            }
            var velocityHorizontal = longNavigationData.VelocityHorizontalObservation;
            if (velocityHorizontal.VelocityX.IsValid && velocityHorizontal.VelocityY.IsValid)
            {
                velocityHorizontalDataSource.Publish(velocityHorizontal);
            }
            var velocityVertical = longNavigationData.VelocityVerticalObservation;
            if (velocityVertical.VelocityZ.IsValid)
            {
                velocityVerticalDataSource.Publish(velocityVertical);
            }
            var velocity = longNavigationData.LinearVelocityObservation;
            if (velocity.XVelocity.IsValid && velocity.YVelocity.IsValid && velocity.ZVelocity.IsValid)
            {
                linearVelocityDataSource.Publish(velocity);
            }
            var angularVelocity = longNavigationData.AngularVelocityObservation;
            if (angularVelocity.PitchVelocity.IsValid && angularVelocity.RollVelocity.IsValid &&
                angularVelocity.HeadingVelocity.IsValid)
            {
                angularVelocityDataSource.Publish(angularVelocity);
            }
            var acceleration = longNavigationData.LinearAccelerationObservation;
            if (acceleration.XAcceleration.IsValid && acceleration.YAcceleration.IsValid &&
                acceleration.ZAcceleration.IsValid)
            {
                linearAccelerationDataSource.Publish(acceleration);
            }

            // Strategy subscribers are notified last, after every child stream has received this
            // record's observations.
            Publish(longNavigationData);
        }
    }
}
