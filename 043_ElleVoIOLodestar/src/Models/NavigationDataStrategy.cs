/*
 * Decodes Navigation Data sentences and spreads each record across per-quantity observation
 * streams. The constructor registers a WGS84 position source, a working-datum position source and
 * one child source per motion quantity under the strategy's DataSource. Decode parses the buffer,
 * stores the record in NavigationData and calls PublishObservations. PublishObservations publishes
 * the record, then each observation that passes its validity check. The working position is
 * computed here by converting the WGS84 position, not taken from the record.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;
using System;

namespace ElleVo.IO.Lodestar.Models
{
    public class NavigationDataStrategy : LodeStarSentenceStrategy
    {
        readonly DataSource<Geographic2DObservation> wgs84PositionDataSource;
        readonly DataSource<Geographic2DObservation> workingPositionDataSource;
        readonly DataSource<ElevationObservation> elevationDataSource;
        readonly DataSource<DistanceObservation> altitudeDataSource;
        readonly DataSource<HeadingObservation> headingDataSource;
        readonly DataSource<PitchRollObservation> pitchRollDataSource;
        readonly DataSource<LinearVelocityObservation> linearVelocityDataSource;
        readonly DataSource<AngularVelocityObservation> angularVelocityDataSource;
        readonly DataSource<LinearAccelerationObservation> linearAccelerationDataSource;

        public NavigationDataStrategy()
            : base("Navigation Data", typeof(NavigationData))
        {
            // Labelled "(Input)" and tied to the WGS84 datum through a delegate, so the datum is
            // looked up whenever the source invokes it.
            wgs84PositionDataSource = Geographic2DDataSource.Create(
                DataSource.Id,"WGS84Geographic2D", ()=>Geodesy.Instance.WGS84, "(Input)");
            DataSource.AddChild(wgs84PositionDataSource);
            workingPositionDataSource = Geographic2DDataSource.Create(
                DataSource.Id,
                "WorkingGeographic2D", ()=>Geodesy.Instance.Working);
            DataSource.AddChild(workingPositionDataSource);
            elevationDataSource = DataSource.AddChild<ElevationObservation>("Elevation", "Elevation");
            altitudeDataSource = DataSource.AddChild<DistanceObservation>("Altitude", "Altitude");
            headingDataSource = DataSource.AddChild<HeadingObservation>("Heading", "Heading");
            pitchRollDataSource = DataSource.AddChild<PitchRollObservation>("PitchRoll", "Pitch-Roll");
            linearVelocityDataSource = DataSource.AddChild<LinearVelocityObservation>(
                "LinearVelocity", "Linear Velocity");
            angularVelocityDataSource = DataSource.AddChild<AngularVelocityObservation>(
                "AngularVelocity", "Angular Velocity");
            linearAccelerationDataSource = DataSource.AddChild<LinearAccelerationObservation>(
                "LinearAcceleration", "Linear Acceleration");
        }

        /// <summary>
        /// The last decoded record; it is replaced before publishing, so subscribers that read it
        /// during publication see the new record.
        /// </summary>
        public NavigationData NavigationData
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns true once the record is built; an exception from the NavigationData constructor
        /// propagates and leaves the previous record in place.
        /// </summary>
        public override bool Decode(TimeSpan systemTime, byte[] buffer, int offset, int count)
        {
            NavigationData = new NavigationData(systemTime, buffer, offset, count);
            PublishObservations(NavigationData);
            return true;
        }

        void PublishObservations(NavigationData navigationData)
        {
            // A null record publishes nothing at all.
            if(navigationData == null) return;
            DataSource.PublishDataSentence(navigationData);
            var wgs = navigationData.Wgs84Geographic2DObservation;
            if(wgs.Geographic2D.IsValid)
            {
                wgs84PositionDataSource.Publish(wgs);
                // The working position is derived only from a valid WGS84 position, and is
                // published only if the conversion gives a valid result.
                Geographic2D working = Geodesy.Instance.WGS84.ToWorking(wgs.Geographic2D);
                if (working.IsValid)
                {
                    // The derived observation reuses the WGS84 system time and latitude and
                    // longitude sigmas unchanged, so both streams carry the same timestamp and
                    // uncertainty.
                    var observation = new Geographic2DObservation(
                        wgs.SystemTime, working, wgs.SigmaLatitude, wgs.SigmaLongitude);
                    workingPositionDataSource.Publish(observation);
                }
            }
            var elevation = navigationData.ElevationObservation;
            if(elevation.Elevation.IsValid)
            {
                elevationDataSource.Publish(elevation);
            }
            var altitude = navigationData.AltitudeObservation;
            if(altitude.Distance.IsValid)
            {
                altitudeDataSource.Publish(altitude);
            }
            var heading = navigationData.HeadingObservation;
            if(heading.Heading.IsValid)
            {
                headingDataSource.Publish(heading);
            }
            var pitchRoll = navigationData.PitchRollObservation;
            // Multi-component observations need every component valid; one invalid axis holds back
            // the whole observation.
            if (pitchRoll.Pitch.IsValid && pitchRoll.Roll.IsValid)
            {
                pitchRollDataSource.Publish(pitchRoll);
            }
            var velocity = navigationData.LinearVelocityObservation;
            if (velocity.XVelocity.IsValid && velocity.YVelocity.IsValid && velocity.ZVelocity.IsValid)
            {
                linearVelocityDataSource.Publish(velocity);
            }
            var angularVelocity = navigationData.AngularVelocityObservation;
            if (angularVelocity.PitchVelocity.IsValid && angularVelocity.RollVelocity.IsValid &&
                angularVelocity.HeadingVelocity.IsValid)
            {
                angularVelocityDataSource.Publish(angularVelocity);
            }
            var acceleration = navigationData.LinearAccelerationObservation;
            if (acceleration.XAcceleration.IsValid && acceleration.YAcceleration.IsValid &&
                acceleration.ZAcceleration.IsValid)
            {
                linearAccelerationDataSource.Publish(acceleration);
            }
        }
    }
}
