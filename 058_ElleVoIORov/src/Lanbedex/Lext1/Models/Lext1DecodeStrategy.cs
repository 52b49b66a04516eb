/*
 * Turns ASCII LEXT1 sentences from a stream into typed observations published on a tree of child
 * data sources, and builds an outgoing $NORCLOG text line from the ship heading, ship and ROV
 * positions and a KP distance. The constructor creates the config, three observers and every data
 * source, then calls ApplyConfig. ApplyConfig runs again from UpdateConfig and OnLoaded; it pushes
 * the configured newline to the transport once CreateTransport has made one, and points the
 * observers at the configured source ids. Decode turns each received buffer into a
 * Lext1DataSentence, publishes each usable field, then raises the new-sentence notification. The
 * KP callback stores the latest observation in a field that GetOutputMessages reads later.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.IO.Rov.Lanbedex.Lext1.ViewModels;
using ElleVo.IO.Rov.Lanbedex.ViewModels;
using ElleVo.IODevice.IO;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace ElleVo.IO.Rov.Lanbedex.Lext1.Models
{
    /// <summary>
    /// Decode strategy bound to the "LEXT1" name and the Lext1DataSentence type through the base
    /// constructor; it both consumes incoming sentences and produces outgoing messages.
    /// </summary>
    internal class Lext1DecodeStrategy : DecodeStrategy
    {
        /// <summary>
        /// Order matters here: Config and the three observers must exist before ApplyConfig runs at
        /// the end, because ApplyConfig reads Config and sets the observers' source ids.
        /// dataTransport is still null at this point, so the delimiter step in ApplyConfig is
        /// skipped; CreateTransport supplies the newline itself later.
        /// </summary>
        public Lext1DecodeStrategy(IUniqueName parent)
            : base(parent, "LEXT1", typeof(Lext1DataSentence))
        {
            Config = new Lext1Config();

            vesselReferenceBodyStateObserver = new BodySnapshotObserverEx();
            rovReferenceBodyStateObserver = new BodySnapshotObserverEx();
            // The KP observer is the only one with a callback; OnKpObservation keeps the latest
            // distance so GetOutputMessages can use it without querying a history.
            kpObserver = new ObservationObserverEx<DistanceObservation>(OnKpObservation);

            // Each group node created under the strategy's DataSource holds the typed channels
            // below it; Decode publishes only to the typed children, never to the group nodes.
            DataSource dataSource = DataSource.AddChild("General", "General", "General");
            diveNumberDataSource = dataSource.AddChild<IntegerObservation>("DiveNumber", "Dive Number");
            seaWaterTemperatureDataSource =  dataSource.AddChild<TemperatureObservation>("SeaWaterTemperature", "Sea Water Temperature");
            waterPressureDataSource = dataSource.AddChild<PressureObservation>("WaterPressure", "Water Pressure");
            shipHeadingFromNavDataSource = dataSource.AddChild<HeadingObservation>("ShipHeadingFromNav", "Ship Heading From Nav");
            surfaceControllerComms = dataSource.AddChild<IntegerObservation>("SurfaceControllerComms", "Surface Controller Comms");

            DataSource vehicleDataSource = DataSource.AddChild("Vehicle", "Vehicle", "Vehicle");
            vehicleHeadingDataSource = vehicleDataSource.AddChild<HeadingObservation>("VehicleHeading", "Vehicle Heading");
            vehicleElevationDataSource = vehicleDataSource.AddChild<ElevationObservation>("VehicleElevation", "Vehicle Elevation");
            vehicleAltitudeDataSource = vehicleDataSource.AddChild<DistanceObservation>("VehicleAltitude", "Vehicle Altitude");
            // Unlike its siblings this channel is not read straight from one sentence field;
            // Decode derives it from depth and altitude and publishes it only when both are valid.
            waterDepthDataSource = vehicleDataSource.AddChild<ElevationObservation>("WaterDepth", "Water Depth (calc)");
            vehiclePitchRollDataSource = vehicleDataSource.AddChild<PitchRollObservation>("VehiclePitch-Roll", "Vehicle Pitch-Roll");

            DataSource hydraulicsDataSource = DataSource.AddChild("Hydraulics", "Hydraulics", "Hydraulics");
            ftcmHydraulicPressureDataSource = hydraulicsDataSource.AddChild<PressureObservation>("FtcmHydraulicPressure", "FTCM Hydraulic Pressure");
            ftcmHydraulicTemperatureDataSource = hydraulicsDataSource.AddChild<TemperatureObservation>("FTCMHydraulicTemperature", "FTCM Hydraulic Temperature");
            atcmHydraulicPressureDataSource = hydraulicsDataSource.AddChild<PressureObservation>("AtcmHydraulicPressure", "ATCM Hydraulic Pressure");
            atcmHydraulicTemperatureDataSource = hydraulicsDataSource.AddChild<TemperatureObservation>("ATCMHydraulicTemperature", "ATCM Hydraulic Temperature");

            DataSource motorsDataSource = DataSource.AddChild("Motors", "Motors", "Motors");
            portMoterTemperatureDataSource = motorsDataSource.AddChild<TemperatureObservation>("PortMotorTemperature", "Port Motor Temperature");
            stbdMoterTemperatureDataSource = motorsDataSource.AddChild<TemperatureObservation>("StbdMotorTemperature", "Stbd Motor Temperature");
            // Motor currents are plain DoubleObservation values with no unit type, so Decode gates
            // them on a non-negative value instead of an IsValid flag.
            portMotorCurrentDataSource = motorsDataSource.AddChild<DoubleObservation>("PortMotorCurrent", "Port Motor Current");
            stbdMotorCurrentDataSource = motorsDataSource.AddChild<DoubleObservation>("StbdMotorCurrent", "Stbd Motor Current");

            DataSource jetterDataSource = DataSource.AddChild("Jetter", "Jetter", "Jetter");
            jetterDeployPositionDataSource = jetterDataSource.AddChild<AngleObservation>("JetterDeployPosition", "Jetter Deploy Position");
            jetterDeployLoadPressureDataSource = jetterDataSource.AddChild<PressureObservation>("JetterDeployLoadPressure", "Jetter Deploy Load Pressure");

            DataSource ArmsDataSource = DataSource.AddChild("Arms", "Arms", "Arms");
            portArmWidthPositionDataSource = ArmsDataSource.AddChild<DistanceObservation>("PortArmWidthPosition", "Port Arm Width Position");
            stbdArmWidthPositionDataSource = ArmsDataSource.AddChild<DistanceObservation>("StbdArmWidthPosition", "Stbd Arm Width Position");
            portArmSideLoadPressureDataSource = ArmsDataSource.AddChild<PressureObservation>("PortArmSideLoadPressure", "Port Arm Side Load Pressure");
            stbdArmSideLoadPressureDataSource = ArmsDataSource.AddChild<PressureObservation>("StbdArmSideLoadPressure", "Stbd Arm Side Load Pressure");

            DataSource nozzlesDataSource = DataSource.AddChild("Nozzles", "Nozzles", "Nozzles");
            portNozzleTipPositionDataSource = nozzlesDataSource.AddChild<DistanceObservation>("PortNozzleTipPosition", "Port Nozzle Tip Position");
            stbdNozzleTipPositionDataSource = nozzlesDataSource.AddChild<DistanceObservation>("StbdNozzleTipPosition", "Stbd Nozzle Tip Position");

            DataSource movementDataSource = DataSource.AddChild("Vehicle Movement", "Vehicle Movement", "Vehicle Movement");
            groundSpeedDataSource = movementDataSource.AddChild<SpeedObservation>("GroundSpeed", "Ground Speed");
            groundDistanceDataSource = movementDataSource.AddChild<DistanceObservation>("GroundDistance", "Ground Distance");
            netTurnsCounterDataSource = movementDataSource.AddChild<AngleObservation>("NetTurnsCounter", "Net Turns Counter");

            DataSource tssDataSource = DataSource.AddChild("TSS", "TSS", "TSS");
            burialDepthFromTSSDataSource = tssDataSource.AddChild<DistanceObservation>("BurialDepthFromTSS", "Burial Depth From TSS");
            lateralDisplacementFromTSSDataSource = tssDataSource.AddChild<DistanceObservation>("LateralDisplacementFromTSS", "Lateral Displacement From TSS");

            DataSource penetrometerDataSource = DataSource.AddChild("Penetrometer", "Penetrometer", "Penetrometer");
            penetrometerN1FactorDataSource = penetrometerDataSource.AddChild<IntegerObservation>("PenetrometerN1Factor", "Penetrometer N1 Factor");
            penetrometerN2FactorDataSource = penetrometerDataSource.AddChild<IntegerObservation>("PenetrometerN2Factor", "Penetrometer N2 Factor");
            penetrometerExtensionPressureDataSource = penetrometerDataSource.AddChild<PressureObservation>("PenetrometerExtensionPressure", "Penetrometer Extension Pressure");
            penetrometerCurrentPressureDataSource = penetrometerDataSource.AddChild<PressureObservation>("PenetrometerCurrentPressure", "Penetrometer Current Pressure");
            penetrometerCurrentDepthDataSource = penetrometerDataSource.AddChild<DistanceObservation>("PenetrometerCurrentDepth", "Penetrometer Current Depth");
            penetrometerkPa1DataSource = penetrometerDataSource.AddChild<PressureObservation>("PenetrometerKPa1", "Penetrometer kPa1");
            penetrometerkPa2DataSource = penetrometerDataSource.AddChild<PressureObservation>("PenetrometerKPa2", "Penetrometer kPa2");
            penetrometerMaxkPa1DataSource = penetrometerDataSource.AddChild<PressureObservation>("PenetrometerMaxkPa1", "Penetrometer Max kPa 1");
            penetrometerMaxkPa2DataSource = penetrometerDataSource.AddChild<PressureObservation>("PenetrometerMaxkPa2", "Penetrometer Max kPa 2");
            penetrometerPositionAtMaxDepth1DataSource = penetrometerDataSource.AddChild<DistanceObservation>("PenetrometerPositionAtMaxDepth1", "Penetrometer Position At Max Depth 1");
            penetrometerPositionAtMaxDepth2DataSource = penetrometerDataSource.AddChild<DistanceObservation>("PenetrometerPositionAtMaxDepth2", "Penetrometer Position At Max Depth 2");

            // Runs after every field above is assigned, so the observers are pointed at their
            // configured sources as soon as the object is built.
            ApplyConfig();
        }

        /// <summary>
        /// Disposes the three observers this class created, then calls the base Dispose; the data
        /// sources are not disposed here.
        /// </summary>
        public override void Dispose()
        {
            vesselReferenceBodyStateObserver.Dispose();
            rovReferenceBodyStateObserver.Dispose();
            kpObserver.Dispose();

            base.Dispose();
        }

        /// <summary>
        /// Converts an object into its XML representation
        /// </summary>
        /// <param name="name">The name of the root element</param>
        /// <returns>The XML representation of the object</returns>
        public override XElement ToXElement(XName name)
        {
            // Only the configuration is serialised; no decoded values or observer state are
            // written.
            return Config.ToXElement(name);
        }

        /// <summary>
        /// Presents an object from its XML representation
        /// </summary>
        /// <param name="element">The element to parse</param>
        public override void FromXElement(XElement element)
        {
            // A null element leaves the current Config untouched. Loading does not call
            // ApplyConfig, so new source ids and the newline take effect the next time ApplyConfig
            // runs, as in OnLoaded.
            if (element == null)
            {
                return;
            }

            Config.FromXElement(element);
        }

        public override MessageDataType MessageDataType
        {
            get
            {
                return MessageDataType.LEXT1;
            }
        }

        public override RawFileFormat RawFileFormat
        {
            get
            {
                return RawFileFormat.LANBEDEX_Lext1;
            }
        }

        /// <summary>
        /// Replaced only through UpdateConfig; FromXElement changes the existing instance in place
        /// instead.
        /// </summary>
        public Lext1Config Config { get; private set; }

        /// <summary>
        /// Stores a new Lext1Config built from the argument rather than the caller's instance, then
        /// applies it at once; a null argument is ignored and nothing changes.
        /// </summary>
        public void UpdateConfig(Lext1Config config)
        {
            if (config == null)
            {
                return;
            }

            Config = new Lext1Config(config);
            ApplyConfig();
        }

        /// <summary>
        /// Reapplies every config-driven setting; it is safe to call repeatedly, since each step
        /// overwrites the previous value.
        /// </summary>
        public void ApplyConfig()
        {
            // The transport exists only after CreateTransport; before then the newline is not
            // lost, because CreateTransport passes Config's newline when it builds the transport.
            if (dataTransport != null)
            {
                dataTransport.SetDelimiters(null, Config.GetNewLineValue());
            }

            vesselReferenceBodyStateObserver.DataSourceId = Config.VesselReferenceBodyDataSourceId;
            rovReferenceBodyStateObserver.DataSourceId = Config.RovReferenceBodyDataSourceId;
            // The KP observer is re-pointed through UpdateSource, while the two body observers
            // take a plain DataSourceId assignment.
            kpObserver.UpdateSource(Config.KpDataSourceId);
        }

        /// <summary>
        /// Reapplies the config after loading, which is how settings read by FromXElement reach the
        /// transport and observers.
        /// </summary>
        public override void OnLoaded()
        {
            ApplyConfig();
        }

        /// <summary>
        /// The transport is kept in a field so later ApplyConfig calls can change its delimiters;
        /// each call replaces the stored reference with the newest transport.
        /// </summary>
        public override StreamDataTransport CreateTransport(StreamResource streamResource)
        {
            dataTransport = new AsciiDataTransport(streamResource, null, Config.GetNewLineValue());

            return dataTransport;
        }

        public override ConfigureDecodeStrategyViewModel CreateConfigureViewModel()
        {
            return new ConfigureLext1ViewModel(this);
        }

        /// <summary>
        /// Handles one framed message of count bytes starting at offset. Invalid or too-short
        /// messages return early with nothing published and no notification raised.
        /// </summary>
        public override void Decode(TimeSpan systemTime, byte[] buffer, int offset, int count)
        {
            // Encoding.ASCII replaces bytes above 0x7F with '?', so a corrupted byte becomes a
            // visible character instead of throwing.
            string message = Encoding.ASCII.GetString(buffer, offset, count);

            //remove <CR><LF> parts from message before decoding into components
            message = message.Replace(@"<CR><LF>", "");

            //check for invalid bytes
            bool valid_n = NmeaSentence.CheckForInvalidBytes(message);

            //code for invalid bytes
            if (valid_n == false)
            {
                // A message rejected by the invalid-byte check is dropped silently; no sentence is
                // built for it.
                return;
            }

            // Splitting on '*' as well as ',' makes any text after '*' its own last field; for
            // example "ABCD,12,3.5*7A" splits into "ABCD", "12", "3.5" and "7A".
            char[] delimiters = { ',', '*' };

            string[] strVals = message.Split(delimiters);

            // The first field must have at least four characters; an empty message splits into a
            // single empty string and is rejected here.
            if (strVals.Length == 0 || strVals[0].Length < 4)
            {
                return;
            }

            // Latency is set by the object initializer, after the Lext1DataSentence constructor
            // has run. Every observation below is stamped with sentence.ActualSystemTime rather
            // than the raw systemTime argument.
            Lext1DataSentence sentence = new Lext1DataSentence(systemTime, strVals) {Latency = Config.Latency};

            // The dive number is published on every accepted sentence, with no validity check,
            // unlike the fields below.
            diveNumberDataSource.Publish(new IntegerObservation(sentence.ActualSystemTime, sentence.DiveNumber));

            if (sentence.VehicleHeading.IsValid)
            {
                vehicleHeadingDataSource.Publish(new HeadingObservation(sentence.ActualSystemTime, sentence.VehicleHeading));
            }

            if (sentence.VehicleDepth.IsValid)
            {
                // Depth is a downward distance, so it is inverted into an elevation; a depth of
                // 120 m is published as an elevation of -120 m.
                vehicleElevationDataSource.Publish(new ElevationObservation(sentence.ActualSystemTime, sentence.VehicleDepth.Inverse()));
            }

            if (sentence.VehicleAltitude.IsValid)
            {
                vehicleAltitudeDataSource.Publish(new DistanceObservation(sentence.ActualSystemTime, sentence.VehicleAltitude));
            }

            // Water depth is vehicle depth plus altitude and needs both readings. For example,
            // depth 120 m plus altitude 3.5 m gives 123.5 m. The sum is then inverted, like the
            // vehicle elevation above, so it is published as an elevation of -123.5 m.
            if (sentence.VehicleDepth.IsValid && sentence.VehicleAltitude.IsValid)
            {
                waterDepthDataSource.Publish(new ElevationObservation(sentence.ActualSystemTime, sentence.VehicleDepth.Add(sentence.VehicleAltitude).Inverse()));
            }

            // Pitch and roll share one observation, so it is published only when both are valid;
            // one valid angle alone publishes nothing.
            if (sentence.VehiclePitch.IsValid && sentence.VehicleRoll.IsValid)
            {
                vehiclePitchRollDataSource.Publish(new PitchRollObservation(sentence.ActualSystemTime, sentence.VehiclePitch, sentence.VehicleRoll));
            }

            if (sentence.FTCMHydraulicPressure.IsValid)
            {
                ftcmHydraulicPressureDataSource.Publish(new PressureObservation(sentence.ActualSystemTime, sentence.FTCMHydraulicPressure));
            }

            if (sentence.FTCMHydraulicTemperature.IsValid)
            {
                ftcmHydraulicTemperatureDataSource.Publish(new TemperatureObservation(sentence.ActualSystemTime, sentence.FTCMHydraulicTemperature));
            }

            if (sentence.ATCMHydraulicPressure.IsValid)
            {
                atcmHydraulicPressureDataSource.Publish(new PressureObservation(sentence.ActualSystemTime, sentence.ATCMHydraulicPressure));
            }

            if (sentence.ATCMHydraulicTemperature.IsValid)
            {
                atcmHydraulicTemperatureDataSource.Publish(new TemperatureObservation(sentence.ActualSystemTime, sentence.ATCMHydraulicTemperature));
            }

            if (sentence.PortMotorTemperature.IsValid)
            {
                portMoterTemperatureDataSource.Publish(new TemperatureObservation(sentence.ActualSystemTime, sentence.PortMotorTemperature));
            }

            if (sentence.StbdMotorTemperature.IsValid)
            {
                stbdMoterTemperatureDataSource.Publish(new TemperatureObservation(sentence.ActualSystemTime, sentence.StbdMotorTemperature));
            }

            if (sentence.SeaWaterTemperature.IsValid)
            {
                seaWaterTemperatureDataSource.Publish(new TemperatureObservation(sentence.ActualSystemTime, sentence.SeaWaterTemperature));
            }

            // A negative current is treated as absent and not published; zero is a real reading
            // and is published.
            if(sentence.PortMotorCurrent >= 0)
            {
                portMotorCurrentDataSource.Publish(new DoubleObservation(sentence.ActualSystemTime, sentence.PortMotorCurrent));
            }

            if(sentence.StbdMotorCurrent >= 0)
            {
                stbdMotorCurrentDataSource.Publish(new DoubleObservation(sentence.ActualSystemTime, sentence.StbdMotorCurrent));
            }

            if(sentence.JetterDeployPosition.IsValid)
            {
                jetterDeployPositionDataSource.Publish(new AngleObservation(sentence.ActualSystemTime, sentence.JetterDeployPosition));
            }

            if(sentence.JetterDeployPressure.IsValid)
            {
                jetterDeployLoadPressureDataSource.Publish(new PressureObservation(sentence.ActualSystemTime, sentence.JetterDeployPressure));
            }

            if(sentence.PortArmWidthPosition.IsValid)
            {
                portArmWidthPositionDataSource.Publish(new DistanceObservation(sentence.ActualSystemTime, sentence.PortArmWidthPosition));
            }

            if(sentence.StbdArmWidthPosition.IsValid)
            {
                stbdArmWidthPositionDataSource.Publish(new DistanceObservation(sentence.ActualSystemTime, sentence.StbdArmWidthPosition));
            }
            
            if(sentence.PortArmPressure.IsValid)
            {
                portArmSideLoadPressureDataSource.Publish(new PressureObservation(sentence.ActualSystemTime, sentence.PortArmPressure));
            }

            if(sentence.StbdArmPressure.IsValid)
            {
                stbdArmSideLoadPressureDataSource.Publish(new PressureObservation(sentence.ActualSystemTime, sentence.StbdArmPressure));
            }

            if(sentence.WaterPressure.IsValid)
            {
                waterPressureDataSource.Publish(new PressureObservation(sentence.ActualSystemTime, sentence.WaterPressure));
            }

            if(sentence.PortNozzleTipPosition.IsValid)
            {
                portNozzleTipPositionDataSource.Publish(new DistanceObservation(sentence.ActualSystemTime, sentence.PortNozzleTipPosition));
            }

            if(sentence.StbdNozzleTipPosition.IsValid)
            {
                stbdNozzleTipPositionDataSource.Publish(new DistanceObservation(sentence.ActualSystemTime, sentence.StbdNozzleTipPosition));
            }

            if(sentence.GroundSpeed.IsValid)
            {
                groundSpeedDataSource.Publish(new SpeedObservation(sentence.ActualSystemTime, sentence.GroundSpeed));
            }

            if(sentence.GroundDistance.IsValid)
            {
                groundDistanceDataSource.Publish(new DistanceObservation(sentence.ActualSystemTime, sentence.GroundDistance));
            }

            if(sentence.NetTurnsCounter.IsValid)
            {
                netTurnsCounterDataSource.Publish(new AngleObservation(sentence.ActualSystemTime, sentence.NetTurnsCounter));
            }

            if(sentence.BurialDepthFromTSS.IsValid)
            {
                burialDepthFromTSSDataSource.Publish(new DistanceObservation(sentence.ActualSystemTime, sentence.BurialDepthFromTSS));
            }

            if(sentence.LateralDisplacementFromTSS.IsValid)
            {
                lateralDisplacementFromTSSDataSource.Publish(new DistanceObservation(sentence.ActualSystemTime, sentence.LateralDisplacementFromTSS));
            }

            // Unlike the vehicle heading, this heading is published on the General group's
            // channel.
            if (sentence.ShipHeadingFromNavView.IsValid)
            {
                shipHeadingFromNavDataSource.Publish(new HeadingObservation(sentence.ActualSystemTime, sentence.ShipHeadingFromNavView));
            }

            // The two penetrometer factors are plain integers with no validity flag, so, as with
            // the currents, only negative values are suppressed.
            if(sentence.PenetrometerN1Factor >= 0)
            {
                penetrometerN1FactorDataSource.Publish(new IntegerObservation(sentence.ActualSystemTime, sentence.PenetrometerN1Factor));
            }

            if(sentence.PenetrometerN2Factor >= 0)
            {
                penetrometerN2FactorDataSource.Publish(new IntegerObservation(sentence.ActualSystemTime, sentence.PenetrometerN2Factor));
            }

            if(sentence.PenetrometerExtensionPressure.IsValid)
            {
                penetrometerExtensionPressureDataSource.Publish(new PressureObservation(sentence.ActualSystemTime, sentence.PenetrometerExtensionPressure));
            }

            if(sentence.PenetrometerCurrentPressure.IsValid)
            {
                penetrometerCurrentPressureDataSource.Publish(new PressureObservation(sentence.ActualSystemTime, sentence.PenetrometerCurrentPressure));
            }

            if(sentence.PenetrometerCurrentDepth.IsValid)
            {
                penetrometerCurrentDepthDataSource.Publish(new DistanceObservation(sentence.ActualSystemTime, sentence.PenetrometerCurrentDepth));
            }

            if(sentence.PenetrometerKPa1.IsValid)
            {
                penetrometerkPa1DataSource.Publish(new PressureObservation(sentence.ActualSystemTime, sentence.PenetrometerKPa1));
            }

            if(sentence.PenetrometerKPa2.IsValid)
            {
                penetrometerkPa2DataSource.Publish(new PressureObservation(sentence.ActualSystemTime, sentence.PenetrometerKPa2));
            }

            if(sentence.PenetrometerMaxKPa1.IsValid)
            {
                penetrometerMaxkPa1DataSource.Publish(new PressureObservation(sentence.ActualSystemTime, sentence.PenetrometerMaxKPa1));
            }

            if(sentence.PenetrometerMaxKPa2.IsValid)
            {
                penetrometerMaxkPa2DataSource.Publish(new PressureObservation(sentence.ActualSystemTime, sentence.PenetrometerMaxKPa2));
            }

            if(sentence.PenetrometerPosAtMaxDepth1.IsValid)
            {
                penetrometerPositionAtMaxDepth1DataSource.Publish(new DistanceObservation(sentence.ActualSystemTime, sentence.PenetrometerPosAtMaxDepth1));
            }

            if(sentence.PenetrometerPosAtMaxDepth2.IsValid)
            {
                penetrometerPositionAtMaxDepth2DataSource.Publish(new DistanceObservation(sentence.ActualSystemTime, sentence.PenetrometerPosAtMaxDepth2));
            }

            // Published on the General group under the same non-negative rule as the other integer
            // and double fields.
            if (sentence.SurfaceContollerComms >= 0)
            {
                surfaceControllerComms.Publish(new IntegerObservation(sentence.ActualSystemTime, sentence.SurfaceContollerComms));
            }

            // Raised after all observations are published, and even when no optional field was
            // valid, so sentence listeners see every accepted message.
            NotifyNewDataSentence(sentence);
        }

        /// <summary>
        /// Replaces the stored observation with the newest one; older KP values are not kept.
        /// </summary>
        private void OnKpObservation(object sender, DistanceObservation obs)
        {
            distanceObservation = obs;
        }

        /// <summary>
        /// Iterator method: the body runs only when the result is enumerated, and each enumeration
        /// reads the observers afresh and yields exactly one message.
        /// </summary>
        public override IEnumerable<byte[]> GetOutputMessages()
        {
            // Request the ship's heading from .Body messages
            TimeSpan historyDuration = TimeSpan.FromSeconds(60);

            // An observer is queried only when it has a configured source id; otherwise the
            // invalid default is used directly. Each query looks back over the 60 second window
            // and falls back to the invalid value passed in.
            Angle shipHeading = vesselReferenceBodyStateObserver.DataSourceId != Guid.Empty
                ? vesselReferenceBodyStateObserver.GetHeading(historyDuration, Angle.Invalid)
                : Angle.Invalid;

            Geographic2D shipGeographic2D = vesselReferenceBodyStateObserver.DataSourceId != Guid.Empty
                ? vesselReferenceBodyStateObserver.GetGeographic2D(historyDuration, Geographic2D.Invalid)
                : Geographic2D.Invalid;

            Geographic2D rovGeographic2D = rovReferenceBodyStateObserver.DataSourceId != Guid.Empty
                ? rovReferenceBodyStateObserver.GetGeographic2D(historyDuration, Geographic2D.Invalid)
                : Geographic2D.Invalid;

            // KP checks kpObserver.DataSource.Id rather than a DataSourceId property. Until the
            // first KP observation arrives the stored field is null, so KP stays invalid.
            Length kp = kpObserver.DataSource.Id != Guid.Empty ? (distanceObservation?.Distance ?? Length.Invalid) : Length.Invalid;

            // Components are joined with commas and no trailing separator; the line ending comes
            // from the last component, not from the join.
            string message = string.Join(",", GetNorclogComponents(shipHeading, shipGeographic2D, rovGeographic2D, kp));

            // The ASCII bytes are produced per enumeration, so every call sees the latest heading,
            // positions and KP.
            byte[] bytes = Encoding.ASCII.GetBytes(message);
            yield return bytes;
        }

        /// <summary>
        /// Yields seven fields in a fixed order: the "$NORCLOG" tag, ship heading, ship latitude
        /// and longitude, ROV latitude and longitude, then KP. Any invalid input is replaced by a
        /// dash placeholder, so the field count never changes.
        /// </summary>
        private static IEnumerable<string> GetNorclogComponents(Angle shipHeading, Geographic2D shipGeographic2D, Geographic2D rovGeographic2D, Length kp)
        {
            yield return "$NORCLOG";
            // "{0:000}" rounds to whole degrees and pads to three digits: 45.2 becomes "045" and
            // 7.6 becomes "008".
            yield return shipHeading.IsValid ? string.Format("{0:000}", shipHeading.DecimalDegrees) : "---";
            // Position text uses the invariant culture, and an invalid position puts dash
            // placeholders in both the latitude and the longitude field for that body.
            yield return shipGeographic2D.IsValid ? shipGeographic2D.Lat.ToString("dd mm.mmmmi", CultureInfo.InvariantCulture) : "-- --------"; // Lat
            yield return shipGeographic2D.IsValid ? shipGeographic2D.Lon.ToString("ddd mm.mmmmi", CultureInfo.InvariantCulture) : "--- --------"; // Lon
            // The ROV position is written independently of the ship position, so either pair can
            // be valid while the other shows dashes.
            yield return rovGeographic2D.IsValid ? rovGeographic2D.Lat.ToString("dd mm.mmmmi", CultureInfo.InvariantCulture) : "-- --------"; // Lat
            yield return rovGeographic2D.IsValid ? rovGeographic2D.Lon.ToString("ddd mm.mmmmi", CultureInfo.InvariantCulture) : "--- --------"; //Lon
            // KP is written in kilometres with four integer digits and up to three decimals:
            // 12.3456 km gives "0012.346" and 12 km gives "0012". CR LF ends the line whether KP
            // is valid or not.
            yield return kp.IsValid ? string.Format(CultureInfo.InvariantCulture, "{0:0000.###}{1}", kp.Kilometres, "\r\n") : "--------" + "\r\n"; //KP
        }

        #region Attributes

        /// <summary>
        /// Null until CreateTransport runs; ApplyConfig checks for that before setting delimiters.
        /// </summary>
        private AsciiDataTransport dataTransport;

        /// <summary>
        /// Body observers for the vessel and the ROV; their source ids come from Config in
        /// ApplyConfig, and GetOutputMessages queries them only when those ids are set.
        /// </summary>
        private readonly BodySnapshotObserverEx vesselReferenceBodyStateObserver;
        private readonly BodySnapshotObserverEx rovReferenceBodyStateObserver;
        /// <summary>
        /// Delivers KP observations to OnKpObservation from the source set by UpdateSource in
        /// ApplyConfig.
        /// </summary>
        private readonly ObservationObserverEx<DistanceObservation> kpObserver;

        /// <summary>
        /// One typed channel per decoded field, each created once in the constructor under its
        /// group; Decode publishes to them with the sentence's ActualSystemTime.
        /// </summary>
        private readonly ElleVo.NavViewCore.Observations.DataSource<IntegerObservation> diveNumberDataSource;
        private readonly ElleVo.NavViewCore.Observations.DataSource<HeadingObservation> vehicleHeadingDataSource;
        private readonly ElleVo.NavViewCore.Observations.DataSource<ElevationObservation> vehicleElevationDataSource;
        private readonly ElleVo.NavViewCore.Observations.DataSource<DistanceObservation> vehicleAltitudeDataSource;
        /// <summary>
        /// Receives the derived depth-plus-altitude value, not a field read directly from the
        /// sentence.
        /// </summary>
        private readonly ElleVo.NavViewCore.Observations.DataSource<ElevationObservation> waterDepthDataSource;
        private readonly ElleVo.NavViewCore.Observations.DataSource<PitchRollObservation> vehiclePitchRollDataSource;
        private readonly ElleVo.NavViewCore.Observations.DataSource<PressureObservation> ftcmHydraulicPressureDataSource;
        private readonly ElleVo.NavViewCore.Observations.DataSource<TemperatureObservation> ftcmHydraulicTemperatureDataSource;
        private readonly ElleVo.NavViewCore.Observations.DataSource<PressureObservation> atcmHydraulicPressureDataSource;
        private readonly ElleVo.NavViewCore.Observations.DataSource<TemperatureObservation> atcmHydraulicTemperatureDataSource;
        private readonly ElleVo.NavViewCore.Observations.DataSource<TemperatureObservation> portMoterTemperatureDataSource;
        private readonly ElleVo.NavViewCore.Observations.DataSource<TemperatureObservation> stbdMoterTemperatureDataSource;
        private readonly ElleVo.NavViewCore.Observations.DataSource<TemperatureObservation> seaWaterTemperatureDataSource;
        /// <summary>
        /// The two motor current channels carry unitless doubles.
        /// </summary>
        private readonly ElleVo.NavViewCore.Observations.DataSource<DoubleObservation> portMotorCurrentDataSource;
        private readonly ElleVo.NavViewCore.Observations.DataSource<DoubleObservation> stbdMotorCurrentDataSource;
        private readonly ElleVo.NavViewCore.Observations.DataSource<AngleObservation> jetterDeployPositionDataSource;
        private readonly ElleVo.NavViewCore.Observations.DataSource<PressureObservation> jetterDeployLoadPressureDataSource;
        private readonly ElleVo.NavViewCore.Observations.DataSource<DistanceObservation> portArmWidthPositionDataSource;
        private readonly ElleVo.NavViewCore.Observations.DataSource<DistanceObservation> stbdArmWidthPositionDataSource;
        private readonly ElleVo.NavViewCore.Observations.DataSource<PressureObservation> portArmSideLoadPressureDataSource;
        private readonly ElleVo.NavViewCore.Observations.DataSource<PressureObservation> stbdArmSideLoadPressureDataSource;
        private readonly ElleVo.NavViewCore.Observations.DataSource<PressureObservation> waterPressureDataSource;
        private readonly ElleVo.NavViewCore.Observations.DataSource<DistanceObservation> portNozzleTipPositionDataSource;
        private readonly ElleVo.NavViewCore.Observations.DataSource<DistanceObservation> stbdNozzleTipPositionDataSource;
        private readonly ElleVo.NavViewCore.Observations.DataSource<SpeedObservation> groundSpeedDataSource;
        private readonly ElleVo.NavViewCore.Observations.DataSource<DistanceObservation> groundDistanceDataSource;
        private readonly ElleVo.NavViewCore.Observations.DataSource<AngleObservation> netTurnsCounterDataSource;

        /// <summary>
        /// TSS and nav-heading channels; the nav heading channel was added under the General group
        /// in the constructor, not under the TSS group.
        /// </summary>
        private readonly ElleVo.NavViewCore.Observations.DataSource<DistanceObservation> burialDepthFromTSSDataSource;
        private readonly ElleVo.NavViewCore.Observations.DataSource<DistanceObservation> lateralDisplacementFromTSSDataSource;
        private readonly ElleVo.NavViewCore.Observations.DataSource<HeadingObservation> shipHeadingFromNavDataSource;

        /// <summary>
        /// Penetrometer channels; the N1 and N2 factors are integers gated on non-negative values,
        /// while the rest are gated on IsValid.
        /// </summary>
        private readonly ElleVo.NavViewCore.Observations.DataSource<IntegerObservation> penetrometerN1FactorDataSource;
        private readonly ElleVo.NavViewCore.Observations.DataSource<IntegerObservation> penetrometerN2FactorDataSource;
        private readonly ElleVo.NavViewCore.Observations.DataSource<PressureObservation> penetrometerExtensionPressureDataSource;
        private readonly ElleVo.NavViewCore.Observations.DataSource<PressureObservation> penetrometerCurrentPressureDataSource;
        private readonly ElleVo.NavViewCore.Observations.DataSource<DistanceObservation> penetrometerCurrentDepthDataSource;
        private readonly ElleVo.NavViewCore.Observations.DataSource<PressureObservation> penetrometerkPa1DataSource;
        private readonly ElleVo.NavViewCore.Observations.DataSource<PressureObservation> penetrometerkPa2DataSource;
        private readonly ElleVo.NavViewCore.Observations.DataSource<PressureObservation> penetrometerMaxkPa1DataSource;
        private readonly ElleVo.NavViewCore.Observations.DataSource<PressureObservation> penetrometerMaxkPa2DataSource;
        private readonly ElleVo.NavViewCore.Observations.DataSource<DistanceObservation> penetrometerPositionAtMaxDepth1DataSource;
        private readonly ElleVo.NavViewCore.Observations.DataSource<DistanceObservation> penetrometerPositionAtMaxDepth2DataSource;

        /// <summary>
        /// Channel under the General group; unlike its neighbours its name has no DataSource
        /// suffix.
        /// </summary>
        private readonly ElleVo.NavViewCore.Observations.DataSource<IntegerObservation> surfaceControllerComms;
        /// <summary>
        /// Latest KP observation, written by OnKpObservation and read by GetOutputMessages; it
        /// stays null until the first observation arrives.
        /// </summary>
        private DistanceObservation distanceObservation;

        #endregion Private Members
    }
}
