/*
 * Turns each decoded binary message into observations and publishes them on child data sources of
 * one parent source. The constructor registers the children once. Decode wraps a byte range in a
 * StdBinDataSentence, and PublishObservations publishes that sentence and then, in a fixed order,
 * each observation the sentence returns, skipping any that come back null. The working-datum
 * position is not read from the sentence but derived here by converting the WGS84 position.
 * CreateDataTransport supplies the transport that splits the incoming stream into messages.
 */
using System;
using System.ComponentModel.Composition;
using ElleVo.IO.Hydrins.Models;
using ElleVo.IO.Hydrins.StdBin.Util;
using ElleVo.IODevice.IO;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Hydrins.StdBin
{
    internal class StdBinStrategy : HydrinsStrategy
    {
        /// <summary>
        /// Child sources, one per observation kind, created in the constructor and held for
        /// publishing.
        /// </summary>
        private readonly DataSource<HeadingObservation> headingDataSource;
        private readonly DataSource<PitchRollObservation> pitchRollDataSource;
        /// <summary>
        /// Heave with and without lever arm share one observation type; only the Create call chosen
        /// in PublishObservations tells them apart.
        /// </summary>
        private readonly DataSource<HeaveObservation> realTimeHeaveWithOutLeverArmDataSource;
        private readonly DataSource<HeaveObservation> realTimeHeaveAtLeverArmDataSource;
        private readonly DataSource<SurgeSwayObservation> realTimeSurgeSwayAtLeverArmDataSource;
        private readonly DataSource<AngularVelocityObservation> headingRollPitchRateDataSource;
        /// <summary>
        /// Both position sources carry Geographic2DObservation: the WGS84 one gets the decoded
        /// values and the working one gets them after datum conversion.
        /// </summary>
        private readonly DataSource<Geographic2DObservation> wgs84PositionDataSource; 
        private readonly DataSource<Geographic2DObservation> workingPositionDataSource; 
        private readonly DataSource<ElevationObservation> altitudeDataSource;
        private readonly DataSource<LinearVelocityObservation> linearVelocityInGeographicalFrameDataSource; 
        private readonly DataSource<VelocityHorizontalObservation> velocityHorizontalGeographicFrameDataSource; 
        private readonly DataSource<LinearVelocityObservation> linearVelocityInVesselFrameDataSource; 
        private readonly DataSource<VelocityHorizontalObservation> velocityHorizontalVesselFrameDataSource; 
        private readonly DataSource<LinearAccelerationObservation> rawLinearAccelerationInGeographicalFrameDataSource; 
        private readonly DataSource<LinearAccelerationObservation> rawLinearAccelerationInVesselFrameDataSource; 
        private readonly DataSource<LinearAccelerationObservation> linearAccelerationInVesselFrameDataSource; 
        private readonly DataSource<AngularVelocityObservation> angularVelocityInVesselFrameDataSource; 
        private readonly DataSource<AngularAccelerationObservation> angularAccelerationInVesselFrameDataSource;

        /// <summary>
        /// Passes the sentence type to the base, then adds every child under DataSource; each
        /// AddChild&lt;T&gt; call takes two strings, an identifier-like name and a readable
        /// description.
        /// </summary>
        public StdBinStrategy(IUniqueName parent)
            : base(parent, "IXBLUE STD BIN", typeof(StdBinDataSentence))
        {
            headingDataSource = DataSource.AddChild<HeadingObservation>("Heading", "Heading");
            pitchRollDataSource = DataSource.AddChild<PitchRollObservation>("PitchRoll", "Pitch-Roll");
            realTimeHeaveWithOutLeverArmDataSource = DataSource.AddChild<HeaveObservation>("RealTimeHeaveWithOutLeverArmDataSource", "Real Time Heave (w/o lever arm)");
            realTimeHeaveAtLeverArmDataSource = DataSource.AddChild<HeaveObservation>("RealTimeHeaveAtLeverArmDataSource", "Real Time Heave (at lever arm)");
            realTimeSurgeSwayAtLeverArmDataSource = DataSource.AddChild<SurgeSwayObservation>("RealTimeSurgeSwayAtLeverArmDataSource", "Real Time Surge Sway (at lever arm)");
            headingRollPitchRateDataSource = DataSource.AddChild<AngularVelocityObservation>("HeadingRollPitchRate", "Heading-Roll-Pitch Rate");

            // Position sources are built with a function that returns the datum rather than the
            // datum itself, so Geodesy.Instance is consulted whenever that function runs; they are
            // attached afterwards with AddChild.
            wgs84PositionDataSource = Geographic2DDataSource.Create(
                DataSource.Id,
                "WGS84Geographic2D", 
                () => { return Geodesy.Instance.WGS84; }, 
                "(Input)");
            DataSource.AddChild(wgs84PositionDataSource);
            
            // Same construction as the WGS84 source, except that no fourth string is passed.
            workingPositionDataSource = Geographic2DDataSource.Create(
                DataSource.Id,
                "WorkingGeographic2D", 
                () => { return Geodesy.Instance.Working; });
            DataSource.AddChild(workingPositionDataSource);

            altitudeDataSource = DataSource.AddChild<ElevationObservation>("Altitude", "Altitude");
            linearVelocityInGeographicalFrameDataSource = DataSource.AddChild<LinearVelocityObservation>("LinearVelocityInGeographicalFrame", "Linear Velocity (geographical frame) (at lever arm)");
            linearVelocityInVesselFrameDataSource = DataSource.AddChild<LinearVelocityObservation>("LinearVelocityInVesselFrame", "Linear Velocity (vessel frame) (at lever arm)");
            rawLinearAccelerationInGeographicalFrameDataSource = DataSource.AddChild<LinearAccelerationObservation>("RawLinearAccelerationInGeographicalFrame", "Linear Acceleration (geographical frame, not compensated from gravity) (at lever arm)");
            rawLinearAccelerationInVesselFrameDataSource = DataSource.AddChild<LinearAccelerationObservation>("RawLinearAccelerationInVesselFrame", "Linear Acceleration (vessel frame, not compensated from gravity) (at lever arm)");
            linearAccelerationInVesselFrameDataSource = DataSource.AddChild<LinearAccelerationObservation>("LinearAccelerationInVesselFrame", "Linear Acceleration (vessel frame, compensated from gravity) (at lever arm)");
            angularVelocityInVesselFrameDataSource = DataSource.AddChild<AngularVelocityObservation>("AngularVelocityInVesselFrame", "Angular Velocity (vessel frame, compensated from earth rotation, etc)");
            angularAccelerationInVesselFrameDataSource = DataSource.AddChild<AngularAccelerationObservation>("AngularAccelerationInVesselFrame", "Angular Acceleration (vessel frame, compensated from earth rotation, etc)");

            velocityHorizontalGeographicFrameDataSource =
               DataSource.AddChild<VelocityHorizontalObservation>("VelocityHorizontalGeographic", "Velocity Horizontal in Geographic Frame");

            velocityHorizontalVesselFrameDataSource =
               DataSource.AddChild<VelocityHorizontalObservation>("VelocityHorizontalVessel", "Velocity Horizontal in Vessel Frame");
        }

        /// <summary>
        /// Returns a new transport on every call; its framing state lives in its own fields, so
        /// each channel needs a separate instance.
        /// </summary>
        public StreamDataTransport CreateDataTransport(IOChannel ioChannel)
        {
            return new StdBinOutputDataTransport(ioChannel.StreamResource);
        }

        public RawFileFormat RawFileFormat
        {
            get { return RawFileFormat.StdBin; }
        }

        /// <summary>
        /// Parses count bytes from offset into a sentence stamped with systemTime, copies this
        /// strategy's Latency onto it and publishes it; returns true after publishing without
        /// checking whether any observation was produced.
        /// </summary>
        public bool Decode(TimeSpan systemTime, byte[] data, int offset, int count)
        {
            // Data is set to the whole array passed in, not only the slice starting at offset.
            var result = new StdBinDataSentence(systemTime, data, offset, count)
            {
                Latency = Latency,
                Data = data
            };

            PublishObservations(result);
            return true;
        }

        /// <summary>
        /// Publishes the sentence first, then each observation; each Create result is checked for
        /// null on its own, so one absent observation does not stop the rest.
        /// </summary>
        private void PublishObservations(StdBinDataSentence stdBin)
        {
            if (stdBin is null)
            {
                return;
            }

            DataSource.PublishDataSentence(stdBin);

            var headingObservation = stdBin.CreateHeadingObservation();
            if (headingObservation != null)
            {
                headingDataSource.Publish(headingObservation);
            }

            var pitchRollObservation = stdBin.CreatePitchRollObservation();
            if (pitchRollObservation != null)
            {
                pitchRollDataSource.Publish(pitchRollObservation);
            }

            // The working position is derived only when a WGS84 position exists.
            var wgs84Position = stdBin.CreateWgs84Geographic2DObservation();
            if (wgs84Position != null)
            {
                wgs84PositionDataSource.Publish(wgs84Position);
                // Converts with the WGS84 datum's ToWorking and publishes only a valid result,
                // reusing the WGS84 system time and latitude and longitude sigmas unchanged.
                var workingPosition = Geodesy.Instance.WGS84.ToWorking(wgs84Position.Geographic2D);
                if (workingPosition.IsValid)
                {
                    var result = new Geographic2DObservation(wgs84Position.SystemTime, workingPosition, wgs84Position.SigmaLatitude,
                        wgs84Position.SigmaLongitude);
                    workingPositionDataSource.Publish(result);
                }
            }

            var altitudeObservation = stdBin.CreateElevationObservation();
            if (altitudeObservation != null)
            {
                altitudeDataSource.Publish(altitudeObservation);
            }

            var realTimeHeaveObservationWithOutLeverArm = stdBin.CreateRealTimeHeaveObservationWithOutLeverArm();
            if (realTimeHeaveObservationWithOutLeverArm != null)
            {
                this.realTimeHeaveWithOutLeverArmDataSource.Publish(realTimeHeaveObservationWithOutLeverArm);
            }

            var realTimeHeaveObservationAtLeverArm = stdBin.CreateRealTimeHeaveObservationAtLeverArm();
            if (realTimeHeaveObservationAtLeverArm != null)
            {
                this.realTimeHeaveAtLeverArmDataSource.Publish(realTimeHeaveObservationAtLeverArm);
            }

            var realTimeSurgeSwayObservationAtLeverArm = stdBin.CreateRealTimeSurgeSwayObservationAtLeverArm();
            if (realTimeSurgeSwayObservationAtLeverArm != null)
            {
                this.realTimeSurgeSwayAtLeverArmDataSource.Publish(realTimeSurgeSwayObservationAtLeverArm);
            }

            // Geographic and vessel-frame velocity each publish a full linear observation and a
            // horizontal one, taken from separate Create calls.
            var linearVelocityObservationGeographicalFrame = stdBin.CreateLinearVelocityObservationGeographicalFrame();
            if (linearVelocityObservationGeographicalFrame != null)
            {
                this.linearVelocityInGeographicalFrameDataSource.Publish(linearVelocityObservationGeographicalFrame);
            }

            var velocityHorizontalObservationGeographicFrame = stdBin.CreateVelocityHorizontalObservationGeographicFrame();
            if (velocityHorizontalObservationGeographicFrame != null)
            {
                this.velocityHorizontalGeographicFrameDataSource.Publish(velocityHorizontalObservationGeographicFrame);
            }

            var linearVelocityObservationVesselFrame = stdBin.CreateLinearVelocityObservationVesselFrame();
            if (linearVelocityObservationVesselFrame != null)
            {
                this.linearVelocityInVesselFrameDataSource.Publish(linearVelocityObservationVesselFrame);
            }

            var velocityHorizontalObservationVesselFrame = stdBin.CreateVelocityHorizontalObservationVesselFrame();
            if (velocityHorizontalObservationVesselFrame != null)
            {
                this.velocityHorizontalVesselFrameDataSource.Publish(velocityHorizontalObservationVesselFrame);
            }

            // The geographic-frame acceleration goes to the source registered as not compensated
            // from gravity.
            var linearAccelerationObservationGeographicalFrame = stdBin.CreateLinearAccelerationObservationGeographicalFrame();
            if (linearAccelerationObservationGeographicalFrame != null)
            {
                this.rawLinearAccelerationInGeographicalFrameDataSource.Publish(linearAccelerationObservationGeographicalFrame);
            }

            var rawLinearAccelerationObservationVesselFrame = stdBin.CreateRawLinearAccelerationObservationVesselFrame();
            if (rawLinearAccelerationObservationVesselFrame != null)
            {
                this.rawLinearAccelerationInVesselFrameDataSource.Publish(rawLinearAccelerationObservationVesselFrame);
            }

            // The vessel frame has two acceleration sources: the raw Create call feeds the
            // uncompensated source and this one feeds the gravity-compensated source.
            var linearAccelerationObservationVesselFrame = stdBin.CreateLinearAccelerationObservationVesselFrame();
            if (linearAccelerationObservationVesselFrame != null)
            {
                this.linearAccelerationInVesselFrameDataSource.Publish(linearAccelerationObservationVesselFrame);
            }

            // Angular velocity and acceleration come last and go to the vessel-frame sources
            // registered as compensated from earth rotation.
            var angularVelocityInVesselFrame = stdBin.CreateAngularVelocityInVesselFrame();
            if (angularVelocityInVesselFrame != null)
            {
                this.angularVelocityInVesselFrameDataSource.Publish(angularVelocityInVesselFrame);
            }

            var angularAccelerationInVesselFrame = stdBin.CreateAngularAccelerationInVesselFrame();
            if (angularAccelerationInVesselFrame != null)
            {
                this.angularAccelerationInVesselFrameDataSource.Publish(angularAccelerationInVesselFrame);
            }
        }
    }
}
