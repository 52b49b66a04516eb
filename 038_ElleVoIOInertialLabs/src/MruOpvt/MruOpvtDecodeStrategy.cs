/*
 * Decodes binary MRU OPVT messages into typed observations and publishes each one on a child data
 * source created under this strategy's data source. Decode validates the frame and hands the
 * payload to MruOpvt for field parsing. It then stamps each observation with either the receive
 * time or, when configured, a time derived from the message's own UTC minus a latency. Settings
 * live in an OpvtConfig that is loaded from XML or replaced from the configuration screen; either
 * path calls ApplyConfig, which resolves the configured geographic CRS and pushes it into both
 * position sources. The strategy also vetoes removal of the CRS it is currently using.
 */
using ElleVo.Common.Events;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Geodetics;
using ElleVo.IODevice.IO;
using ElleVo.IO.InertialLabs.MruOpvt;
using ElleVo.IO.InertialLabs.MruOpvt.ViewModels;
using ElleVo.NavViewCore.Observations;
using System;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.IO.InertialLabs.MruOpvt
{
    internal class MruOpvtDecodeStrategy : DecodeStrategy
    {
        /// <summary>
        /// Backing field for InputGeographic2DCrs; whichever CRS it holds has OnGeodesyRemoving
        /// attached to its Removing event.
        /// </summary>
        private IGeographic2DCrs geographic2DCrs;
        private readonly Geographic2DInputDataSource geographic2DDataSource;
        /// <summary>
        /// Separate position source for the GNSS latitude/longitude pair, fed with the same CRS as
        /// the main position source.
        /// </summary>
        private readonly Geographic2DInputDataSource gnssGeographic2DDataSource;

        #region CONSTRUCTION

        /// <summary>
        /// Creates a default OpvtConfig, starts on WGS84, and adds one child source per observation
        /// kind that Decode publishes.
        /// </summary>
        public MruOpvtDecodeStrategy(IUniqueName parent)
            : base(parent, "MRU OPVT", typeof(ElleVo.IO.InertialLabs.MruOpvt.MruOpvt))
        {
            Config = new OpvtConfig();
            // Must be set before the two Geographic2DInputDataSource objects below are built,
            // since each receives the current CRS in its constructor; a saved configuration can
            // replace it later through ApplyConfig.
            InputGeographic2DCrs = Geodesy.Instance.WGS84;

            HeadingDataSource = DataSource.AddChild<HeadingObservation>("Heading", "Heading");
            PitchRollDataSource = DataSource.AddChild<PitchRollObservation>("PitchRoll", "Pitch Roll");
            LinearVelocityDataSource = DataSource.AddChild<LinearVelocityObservation>("LinearVelocity", "Linear Velocity");
            LinearAccelerationDataSource = DataSource.AddChild<LinearAccelerationObservation>("LinearAcceleration", "Linear Acceleration");
            VelocityHorizontalDataSource = DataSource.AddChild<VelocityHorizontalObservation>("VelocityHorizontal", "Velocity Horizontal");
            GyroRateDataSource = DataSource.AddChild<AngularVelocityObservation>("GyroRate", "Gyro Rate");
            HeaveDataSource = DataSource.AddChild<HeaveObservation>("Heave", "Heave");
            var geographic2DDs = DataSource.AddChild("Geographic2D");
            geographic2DDataSource = new Geographic2DInputDataSource(geographic2DDs, InputGeographic2DCrs);
            var gnssGeographic2DDs = DataSource.AddChild("Geographic2D-GNSS", "Geographic2D (GNSS)");
            gnssGeographic2DDataSource = new Geographic2DInputDataSource(gnssGeographic2DDs, InputGeographic2DCrs);
            AltitudeDataSource = DataSource.AddChild<ElevationObservation>("Altitude", "Altitude");
            AltitudeGnssDataSource = DataSource.AddChild<ElevationObservation>("AltitudeGnss", "Altitude (GNSS)");
            TemperatureDataSource = DataSource.AddChild<TemperatureObservation>("Temperature", "Temperature");
        }

        public override XElement ToXElement(XName name)
        {
            return Config.ToXElement(name);
        }

        /// <summary>
        /// A null element leaves the current configuration untouched; otherwise values missing from
        /// the XML keep their present value (see OpvtConfig.FromXElement) and the CRS is resolved
        /// again.
        /// </summary>
        public override void FromXElement(XElement element)
        {
            if (element == null)
                return;

            Config.FromXElement(element);
            ApplyConfig();
        }

        #endregion

        #region PROPERTIES

        public override MessageDataType MessageDataType => MessageDataType.OPVT;

        public override RawFileFormat RawFileFormat => RawFileFormat.Binary;

        public OpvtConfig Config { get; private set; }

        private IGeographic2DCrs InputGeographic2DCrs
        {
            get => geographic2DCrs;
            // Moves the removal veto from the old CRS to the new one, so only the CRS in use is
            // protected; reassigning the same CRS leaves exactly one subscription.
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

        #endregion

        #region METHODS

        /// <summary>
        /// Takes a copy of the supplied config, so later edits to the caller's instance (the
        /// configuration screen's working copy) do not reach the decoder until UpdateConfig is
        /// called again; null is ignored.
        /// </summary>
        public void UpdateConfig(OpvtConfig config)
        {
            if (config == null)
                return;

            Config = new OpvtConfig(config);
            ApplyConfig();
        }

        private void ApplyConfig()
        {
            // Picks the first known 2D geographic system whose code matches the configured one; an
            // unknown code falls back to WGS84 rather than failing, while Config.GeographicCrsCode
            // keeps the unmatched value.
            InputGeographic2DCrs = Geodesy.Instance.Geographic2DSystems.FirstOrDefault(i => i.CrsCode == Config.GeographicCrsCode)
                                    ?? Geodesy.Instance.WGS84;

            // Both position sources get the resolved CRS, matching the code Decode writes into
            // each published coordinate.
            geographic2DDataSource.InputGeographic2DCrs = InputGeographic2DCrs;
            gnssGeographic2DDataSource.InputGeographic2DCrs = InputGeographic2DCrs;
        }

        public override StreamDataTransport CreateTransport(StreamResource streamResource)
        {
            return new BinaryDataTransport(streamResource);
        }

        public override ConfigureDecodeStrategyViewModel CreateConfigureViewModel()
        {
            return new ConfigureMruOpvtViewModel(this);
        }

        /// <summary>
        /// Returns false only when byte 2 of the frame is not 0x01. A bad checksum or a data type
        /// byte other than 0x52 throws ArgumentException instead, and every accepted frame returns
        /// true after publishing.
        /// </summary>
        public override Boolean Decode(TimeSpan systemTime, Byte[] buffer, Int32 offset, Int32 count)
        {
            if (!BinaryDataTransport.ValidateCheckSum(buffer, offset, count))
                throw new ArgumentException("Invalid check sum");

            if (buffer[offset + 2] != 0x01)
                return false;

            var messageDataType = buffer[offset + 3];
            if (messageDataType != 0x52)
                throw new ArgumentException($"Message data type {messageDataType:X2} received, expecting 0x52");

            // The payload excludes the first 6 bytes and the last 2: for a 100-byte frame starting
            // at offset 10, MruOpvt parses 92 bytes from index 16.
            var dataIndex = offset + 6;
            var dataLength = count - 6 - 2;

            var mruOpvt = new ElleVo.IO.InertialLabs.MruOpvt.MruOpvt(systemTime, buffer, dataIndex, dataLength, Config);

            // With UseGpsTime, the message's UTC is mapped to system time and the relevant latency
            // is subtracted. If the UTC maps to 10.000 s and PositionLatency is 0.050 s, positions
            // are stamped 9.950 s. Otherwise both stamps equal the receive time passed in.
            var positionSystemTime = Config.UseGpsTime ? TimeController.SystemFromUtc(mruOpvt.MessageUtc) - mruOpvt.PositionLatency : systemTime;
            var velocitySystemTime = Config.UseGpsTime ? TimeController.SystemFromUtc(mruOpvt.MessageUtc) - mruOpvt.VelocityLatency : systemTime;

            // Each observation is published only when every component it needs is valid. Attitude,
            // heave, velocity, acceleration, gyro and temperature use the velocity time; altitudes
            // and positions use the position time.
            if (mruOpvt.Heading.IsValid)
                HeadingDataSource.Publish(new HeadingObservation(velocitySystemTime, mruOpvt.Heading));

            if (mruOpvt.Pitch.IsValid && mruOpvt.Roll.IsValid)
                PitchRollDataSource.Publish(new PitchRollObservation(velocitySystemTime, mruOpvt.Pitch, mruOpvt.Roll));

            if (mruOpvt.Heave.IsValid)
                HeaveDataSource.Publish(new HeaveObservation(velocitySystemTime, mruOpvt.Heave));

            if (mruOpvt.Altitude.IsValid)
                AltitudeDataSource.Publish(new ElevationObservation(positionSystemTime, mruOpvt.Altitude));

            if (mruOpvt.AltitudeGnss.IsValid)
                AltitudeGnssDataSource.Publish(new ElevationObservation(positionSystemTime, mruOpvt.AltitudeGnss));

            if (mruOpvt.EastSpeed.IsValid && mruOpvt.NorthSpeed.IsValid && mruOpvt.VerticalSpeed.IsValid)
                LinearVelocityDataSource.Publish(new LinearVelocityObservation(velocitySystemTime, ReferenceFrame.Vessel,
                                                                                mruOpvt.EastSpeed, mruOpvt.NorthSpeed, mruOpvt.VerticalSpeed));

            // Horizontal velocity is published on its own, so east and north still go out when
            // vertical speed is invalid.
            if (mruOpvt.EastSpeed.IsValid && mruOpvt.NorthSpeed.IsValid)
                VelocityHorizontalDataSource.Publish(new VelocityHorizontalObservation(velocitySystemTime, ReferenceFrame.Vessel,
                                                                                mruOpvt.EastSpeed, mruOpvt.NorthSpeed));

            if (mruOpvt.AccX.IsValid && mruOpvt.AccY.IsValid && mruOpvt.AccZ.IsValid)
                LinearAccelerationDataSource.Publish(new LinearAccelerationObservation(velocitySystemTime, ReferenceFrame.Vessel,
                                                                                mruOpvt.AccX, mruOpvt.AccY, mruOpvt.AccZ));

            // Gyro rates are tagged with the body frame, unlike the velocity and acceleration
            // vectors above, which are tagged with the vessel frame.
            if (mruOpvt.GyroX.IsValid && mruOpvt.GyroY.IsValid && mruOpvt.GyroZ.IsValid)
                GyroRateDataSource.Publish(new AngularVelocityObservation(velocitySystemTime, ReferenceFrame.Body,
                                                                                mruOpvt.GyroX, mruOpvt.GyroY, mruOpvt.GyroZ));

            if (mruOpvt.Temperature.IsValid)
                TemperatureDataSource.Publish(new TemperatureObservation(velocitySystemTime, mruOpvt.Temperature));

            // Coordinates are tagged with the code of the CRS currently applied, which is WGS84
            // whenever the configured code was not found.
            if (mruOpvt.Latitude.IsValid && mruOpvt.Longitude.IsValid)
                geographic2DDataSource.Publish(positionSystemTime, new Common.Coordinates.Geographic2D(mruOpvt.Latitude, mruOpvt.Longitude, InputGeographic2DCrs.CrsCode));

            if (mruOpvt.LatitudeGnss.IsValid && mruOpvt.LongitudeGnss.IsValid)
                gnssGeographic2DDataSource.Publish(positionSystemTime, new Common.Coordinates.Geographic2D(mruOpvt.LatitudeGnss, mruOpvt.LongitudeGnss, InputGeographic2DCrs.CrsCode));

            // Raised after all publications, for every accepted frame, even when no field was
            // valid.
            NotifyNewDataSentence(mruOpvt);
            return true;
        }

        #endregion

        /// <summary>
        /// Blocks removal of the CRS in use and puts into the trace message which data source
        /// depends on it.
        /// </summary>
        private void OnGeodesyRemoving(object sender, CancelEventArgs<TraceData> e)
        {
            e.Value.Message = $"{geographic2DCrs.CrsDescription} is used by {DataSource.FullName}.";
            e.Cancel = true;
        }

        public override void Dispose()
        {
            // Detaches the veto so a disposed strategy no longer blocks the CRS from being
            // removed.
            geographic2DCrs.Removing -= OnGeodesyRemoving;
            base.Dispose();
        }
    }
}
