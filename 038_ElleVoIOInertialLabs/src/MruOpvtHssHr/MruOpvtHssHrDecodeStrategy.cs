/*
 * Decodes one binary navigation frame per call into heading, attitude, heave, surge-sway,
 * velocity, acceleration, gyro rate, temperature, altitude and two latitude/longitude positions,
 * and publishes each valid group to its own child data source. The constructor creates the child
 * sources and starts on WGS84. FromXElement and UpdateConfig replace the settings, and ApplyConfig
 * then resolves the chosen geographic CRS and hands it to both position sources. The current CRS
 * is held through a property that keeps a single Removing subscription, so the geodesy catalogue
 * cannot delete it while it is in use, and Dispose drops that subscription. Config is also passed
 * into each parsed message and decides whether samples are stamped from the frame's UTC time or
 * from the arrival time.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Events;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Geodetics;
using ElleVo.IO.InertialLabs.MruOpvt.ViewModels;
using ElleVo.IO.InertialLabs.MruOpvtHssHr.ViewModels;
using ElleVo.IODevice.IO;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.InertialLabs.MruOpvtHssHr
{
    internal class MruOpvtHssHrDecodeStrategy :  DecodeStrategy
    {
        private readonly Geographic2DInputDataSource geographic2DDataSource;
        private readonly Geographic2DInputDataSource gnssGeographic2DDataSource;

        /// <summary>
        /// Order matters: InputGeographic2DCrs must be set before the two
        /// Geographic2DInputDataSource objects are built, because each takes it as its input CRS.
        /// </summary>
        public MruOpvtHssHrDecodeStrategy(IUniqueName parent) 
            : base(parent, "MRU OPVT", typeof(MruOpvtHssHr))
        {
            Config = new OpvtHssHrConfig();

            InputGeographic2DCrs = Geodesy.Instance.WGS84;

            HeadingDataSource = DataSource.AddChild<HeadingObservation>("Heading", "Heading");
            PitchRollDataSource = DataSource.AddChild<PitchRollObservation>("PitchRoll", "Pitch Roll");
            LinearVelocityDataSource = DataSource.AddChild<LinearVelocityObservation>("LinearVelocity", "Linear Velocity");
            LinearAccelerationDataSource = DataSource.AddChild<LinearAccelerationObservation>("LinearAcceleration", "Linear Acceleration");
            VelocityHorizontalDataSource = DataSource.AddChild<VelocityHorizontalObservation>("VelocityHorizontal", "Velocity Horizontal");
            GyroRateDataSource = DataSource.AddChild<AngularVelocityObservation>("GyroRate", "Gyro Rate");
            HeaveDataSource = DataSource.AddChild<HeaveObservation>("Heave", "Heave");
            SurgeSwayDataSource = DataSource.AddChild<SurgeSwayObservation>("SurgeSway", "Surge-Sway");

            // The two position children are created untyped and wrapped in
            // Geographic2DInputDataSource, and Decode publishes through these wrappers rather than
            // through the raw children.
            var geographicDataSource = DataSource.AddChild("Geographic2D", null);
            geographic2DDataSource = new Geographic2DInputDataSource(geographicDataSource, InputGeographic2DCrs);

            var gnssDataSource = DataSource.AddChild("Geographic2D-GNSS", "Geographic2D (GNSS)");
            gnssGeographic2DDataSource = new Geographic2DInputDataSource(gnssDataSource, InputGeographic2DCrs);

            AltitudeDataSource = DataSource.AddChild<ElevationObservation>("Altitude", "Altitude");
            AltitudeGnssDataSource = DataSource.AddChild<ElevationObservation>("AltitudeGnss", "Altitude (GNSS)");
            TemperatureDataSource = DataSource.AddChild<TemperatureObservation>("Temperature", "Temperature");
        }

        public override XElement ToXElement(XName name) => Config.ToXElement(name);

        /// <summary>
        /// A null element leaves the current settings and CRS untouched. Otherwise, elements
        /// missing from the XML keep their current values and the CRS is resolved again from the
        /// loaded code.
        /// </summary>
        public override void FromXElement(XElement element)
        {
            if (element == null)
                return;

            Config.FromXElement(element);
            ApplyConfig();
        }

        public override MessageDataType MessageDataType => MessageDataType.OPVTHSSHR;

        public OpvtHssHrConfig Config { get; private set; }
        private IGeographic2DCrs geographic2DCrs;

        /// <summary>
        /// Setting the CRS moves the Removing subscription from the old CRS to the new one, so only
        /// the CRS in use is protected and no handler is left on a replaced one; assigning null
        /// only unsubscribes.
        /// </summary>
        private IGeographic2DCrs InputGeographic2DCrs
        {
            get => geographic2DCrs;
            set
            {
                if (geographic2DCrs != null)
                    geographic2DCrs.Removing -= OnGeodesyRemoving;

                geographic2DCrs = value;
                if (geographic2DCrs != null)
                    geographic2DCrs.Removing += OnGeodesyRemoving;
            }
        }

        private DataSource<HeadingObservation> HeadingDataSource { get; }
        private DataSource<PitchRollObservation> PitchRollDataSource { get; }
        private DataSource<AngularVelocityObservation> GyroRateDataSource { get; }
        private DataSource<LinearAccelerationObservation> LinearAccelerationDataSource { get; }
        private DataSource<LinearVelocityObservation> LinearVelocityDataSource { get; }
        private DataSource<VelocityHorizontalObservation> VelocityHorizontalDataSource { get; }
        private DataSource<DoubleObservation> SupplyVoltageDataSource { get; }
        private DataSource<TemperatureObservation> TemperatureDataSource { get; }
        private DataSource<ElevationObservation> AltitudeDataSource { get; }
        private DataSource<ElevationObservation> AltitudeGnssDataSource { get; }
        private DataSource<HeaveObservation> HeaveDataSource { get; }
        private DataSource<SurgeSwayObservation> SurgeSwayDataSource { get; }

        /// <summary>
        /// Stores a copy, so later edits to the caller's object, such as a view model's working
        /// config, reach the decoder only when UpdateConfig is called again; null is ignored.
        /// </summary>
        public void UpdateConfig(OpvtHssHrConfig config)
        {
            if (config == null)
                return;

            Config = new OpvtHssHrConfig(config);
            ApplyConfig();
        }

        private void ApplyConfig()
        {
            // If no known geographic system matches Config.GeographicCrsCode, this falls back to
            // WGS84 rather than leaving the CRS null, which Decode and OnGeodesyRemoving both
            // dereference.
            InputGeographic2DCrs = Geodesy.Instance.Geographic2DSystems
                                          .FirstOrDefault(i => i.CrsCode == Config.GeographicCrsCode) ??
                                   Geodesy.Instance.WGS84;

            // Both position sources get the same CRS whose code Decode stamps on each Geographic2D
            // value, so the coordinates and their declared CRS stay consistent.
            geographic2DDataSource.InputGeographic2DCrs = InputGeographic2DCrs;
            gnssGeographic2DDataSource.InputGeographic2DCrs = InputGeographic2DCrs;
        }

        public override StreamDataTransport CreateTransport(StreamResource streamResource) => new BinaryDataTransport(streamResource);
        public override ConfigureDecodeStrategyViewModel CreateConfigureViewModel() => new ConfigureMruOpvtHssHrViewModel(this);
        public override RawFileFormat RawFileFormat => RawFileFormat.Binary;

        // this buffer contains the entire frame for a single message, i.e. starting at the sync, ending at the data checksum
        public override bool Decode(TimeSpan systemTime, byte[] buffer, int offset, int count)
        {
            // A bad checksum or wrong message type is thrown as an exception, while a frame whose
            // PPS byte is not 1 just returns false with nothing published.
            if (!BinaryDataTransport.ValidateCheckSum(buffer, offset, count))
                throw new ArgumentException("Invalid check sum");

            // PPS byte
            if (buffer[offset + 2] != 1)
                return false;

            // message type
            var messageType = buffer[offset + 3];
            if (messageType != 0x64)
                throw new ArgumentException(
                    $"Message data type {messageType:X2} received, expecting 0x64");

            // skip 2 byte sync, 1 byte PPS, 1 byte type, and message size (we already know count(!))
            var index = offset + 2 + 1 + 1 + 2;

            // pass the header and the 2 byte checksum at end of count
            var messageCount = count - 6 - 2;

            // The payload excludes the six-byte header and the trailing two-byte checksum: for
            // count = 100 at offset 0, parsing starts at index 6 and covers 92 bytes. Config is
            // handed to the parser as well.
            var message = new MruOpvtHssHr(systemTime, buffer, index, messageCount, Config);

            // With UseGpsTime, the frame's UTC time is converted to system time and the message's
            // position latency is subtracted; the result stamps altitudes, surge-sway and both
            // positions. Without it, the systemTime passed in is used.
            var positionTimeStamp = Config.UseGpsTime
                ? TimeController.SystemFromUtc(message.MessageUtc) - message.PositionLatency
                : systemTime;

            // The same choice is made for the velocity stamp, using the velocity latency instead;
            // this stamp covers heading, attitude, heave, velocities, acceleration, gyro rate and
            // temperature.
            var velocityTimeStamp = Config.UseGpsTime
                ? TimeController.SystemFromUtc(message.MessageUtc) - message.VelocityLatency
                : systemTime;

            // A group is published only when every component it needs is valid, so a partly valid
            // group produces no observation at all.
            if (message.Heading.IsValid)
                HeadingDataSource.Publish(new HeadingObservation(velocityTimeStamp, message.Heading));

            if (message.Pitch.IsValid && message.Roll.IsValid)
                PitchRollDataSource.Publish(new PitchRollObservation(velocityTimeStamp, message.Pitch, message.Roll));

            // The heave value is published with its sign reversed.
            if (message.Heave.IsValid)
                HeaveDataSource.Publish(new HeaveObservation(velocityTimeStamp, message.Heave * -1d));

            if (message.Altitude.IsValid)
                AltitudeDataSource.Publish(new ElevationObservation(positionTimeStamp, message.Altitude));

            if (message.AltitudeGnss.IsValid)
                AltitudeGnssDataSource.Publish(new ElevationObservation(positionTimeStamp, message.AltitudeGnss));

            if (message.Surge.IsValid && message.Sway.IsValid)
                SurgeSwayDataSource.Publish(new SurgeSwayObservation(positionTimeStamp, message.Surge, message.Sway));

            // When east and north are valid but vertical is not, the horizontal velocity below is
            // still published but no 3-D velocity is.
            if (message.EastSpeed.IsValid && message.NorthSpeed.IsValid && message.VerticalSpeed.IsValid)
                LinearVelocityDataSource.Publish(new LinearVelocityObservation(velocityTimeStamp,
                    ReferenceFrame.World, message.EastSpeed, message.NorthSpeed, message.VerticalSpeed));

            if (message.EastSpeed.IsValid && message.NorthSpeed.IsValid)
                VelocityHorizontalDataSource.Publish(new VelocityHorizontalObservation(velocityTimeStamp,
                    ReferenceFrame.World, message.EastSpeed, message.NorthSpeed));

            if (message.AccX.IsValid && message.AccY.IsValid && message.AccZ.IsValid)
                LinearAccelerationDataSource.Publish(new LinearAccelerationObservation(velocityTimeStamp,
                    ReferenceFrame.World, message.AccX, message.AccY, message.AccZ));

            // Gyro rates are tagged with the body frame, while the velocities and accelerations
            // above are tagged with the world frame.
            if (message.GyroX.IsValid && message.GyroY.IsValid && message.GyroZ.IsValid)
                GyroRateDataSource.Publish(new AngularVelocityObservation(velocityTimeStamp,
                    ReferenceFrame.Body, message.GyroX, message.GyroY, message.GyroZ));

            if (message.Temperature.IsValid)
                TemperatureDataSource.Publish(new TemperatureObservation(velocityTimeStamp, message.Temperature));

            // Positions carry the CRS code that is current at decode time, so a config change
            // affects only frames decoded after ApplyConfig has run.
            if (message.Latitude.IsValid && message.Longitude.IsValid)
                geographic2DDataSource.Publish(positionTimeStamp,
                    new Geographic2D(
                        (double) message.Latitude,
                        (double) message.Longitude,
                        InputGeographic2DCrs.CrsCode));

            // The GNSS position goes to its own child source but shares the main position's CRS
            // and position timestamp.
            if (message.LatitudeGnss.IsValid && message.LongitudeGnss.IsValid)
                gnssGeographic2DDataSource.Publish(positionTimeStamp,
                    new Geographic2D(
                        (double) message.LatitudeGnss,
                        (double) message.LongitudeGnss,
                        InputGeographic2DCrs.CrsCode));

            // set the data sentence
            NotifyNewDataSentence(message);

            // Returns true once the frame has been parsed and announced, even if no group was
            // valid and nothing was published.
            return true;
        }

        /// <summary>
        /// Vetoes removal of the CRS this decoder uses and fills the trace message with the CRS
        /// description and this data source's full name.
        /// </summary>
        private void OnGeodesyRemoving(object sender, CancelEventArgs<TraceData> e)
        {
            e.Value.Message = $"{geographic2DCrs.CrsDescription} is used by {DataSource.FullName}.";
            e.Cancel = true;
        }

        /// <summary>
        /// Unsubscribes from the current CRS before base disposal, so the CRS's Removing event no
        /// longer calls into this decoder.
        /// </summary>
        public override void Dispose()
        {
            geographic2DCrs.Removing -= OnGeodesyRemoving;
            base.Dispose();
        }
    }
}
