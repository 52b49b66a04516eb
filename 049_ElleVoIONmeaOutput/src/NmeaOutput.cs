using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.ViewModels;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Xml.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Events;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.IO.NmeaOutput.Views;
using ElleVo.IO.NmeaOutput.ViewModels;

namespace ElleVo.IO.NmeaOutput
{
    /// <summary>
    /// Class that handles an NmeaOutput data source
    /// </summary>
    /// <remarks>
    /// This is both an IDevice and an ISerializeXml object, so that
    /// it can be constructed both from the application (by being imported into
    /// the container as a Device) and be created by the designer UI (and serialized
    /// as XML from the project file).
    /// </remarks>
    public class NmeaOutput : Device
    {
        /// <summary>
        /// These bounds clamp the OutputInterval setter, from 20 sentences a second down to one an
        /// hour. Values loaded from XML bypass them.
        /// </summary>
        internal static TimeSpan MinInterval = TimeSpan.FromMilliseconds(50.0);
        internal static TimeSpan MaxInterval = TimeSpan.FromHours(1.0);
        static ResourceDictionary resources = null;

        private Geographic2DObservation? currentGeographic2DObservation;
        private ElevationObservation? currentElevationObservation;
        private ElevationObservation? currentDepthBelowTransducerObservation;
        private HeadingObservation? currentHeadingObservation;
        private PitchRollObservation? currentPitchRollObservation;
        private VelocityHorizontalObservation? currentWaterSpeedObservation;
        private VelocityHorizontalObservation? currentGroundSpeedObservation;
        private VelocityHorizontalObservation? currentVtgVelocityObservation;
        private ObservationObserver<Geographic2DObservation>? geographic2DObserver;
        private ObservationObserver<ElevationObservation>? elevationObserver;
        private ObservationObserver<HeadingObservation>? headingObserver;
        private ObservationObserver<PitchRollObservation>? pitchRollObserver;
        private ObservationObserver<ElevationObservation>? depthBelowTransducerObserver;
        private ObservationObserver<VelocityHorizontalObservation>? waterSpeedObserver;
        private ObservationObserver<VelocityHorizontalObservation>? groundSpeedObserver;
        private ObservationObserver<VelocityHorizontalObservation>? vtgVelocityObserver;
        private IGeographic2DCrs? geographic2DCrs;
        private IVerticalCrs? verticalCrs;
        private TimeSpan outputInterval;

        /// <summary>
        /// Constructor for this class
        /// </summary>
        /// <remarks>
        /// The constructor sets up the defaults. When
        /// the object is being constructed by the UI (designer), a new object will
        /// be created and the ConfigFromXElement method will be used to set the
        /// properties from the XML. The defaults will be the result of this
        /// function.
        /// </remarks>
        public NmeaOutput(Guid id) : base(id)
        {
            Name = "NMEA Ouput";
            // Output goes to a serial channel as ASCII. Sentences are delimited by a newline and
            // logged as raw NMEA 0183.
            IoStrategy = new IoStrategy(
                GuidUtility.Create(id, "IO"),
                () => Name,
                () => new SerialIOChannel(),
                io => new AsciiDataTransport(io.StreamResource,
                    '\n'),
                ElleVo.Common.Interfaces.RawFileFormat.NMEA0183);
            Geographic2DCrs = null;
            outputInterval = TimeSpan.FromSeconds(1);
            // This default is sent as the talker prefix on GGA, GLL, HDT, ZDA and VTG. DBT, VBW
            // and TSS1 do not use it.
            TalkerId = "GP"; // Talker ID indicating GPS. Valid talker IDs: GP - GPS, II - Integrated Instrumentation, HC - magnetic compass, etc.
        }

        /// <summary>
        /// Get/set the OverrideInactiveStation flag
        /// </summary>
        public bool OverrideInactiveStation { get; set; }

        /// <summary>
        /// write the configuration data to XElement
        /// </summary>
        /// <param name="config">The new XElement is added as a child of this parameter</param>
        /// <remarks>
        /// This function is part of the ISerializeXml interface. It is
        /// called by the designer when the overall project is serialized
        /// so that the device knows how to write its configuration data
        /// out to the project file.
        /// </remarks>
        public override XElement ConfigToXElement(XElement config)
        {
            // The element names written here are read back by ConfigFromXElement. Renaming one
            // here breaks loading of existing projects.
            config.Add(new XAttribute("Version", "1.0"));
            config.Add(new XElement("SentenceTypes", NmeaSentenceType));
            config.Add(new XElement("TalkerId", TalkerId));
            config.Add(new XElement("OutputInterval", outputInterval));
            config.Add(new XElement("OverrideInactiveStation", OverrideInactiveStation));
            if (Geographic2DCrs != null)
            {
                config.Add(new XElement("GeographicCrsId", Geographic2DCrs.CrsCode));
            }
            if (VerticalCrs != null)
            {
                config.Add(new XElement("VerticalCrsId", VerticalCrs.CrsCode));
            }

            if (geographic2DObserver != null)
            {
                config.Add(geographic2DObserver.ToXElement("Geographic2DDataSource"));
            }

            if (elevationObserver != null)
            {
                config.Add(elevationObserver.ToXElement("ElevationDataSource"));
            }

            if (headingObserver != null)
            {
                config.Add(headingObserver.ToXElement("HeadingDataSource"));
            }

            if (pitchRollObserver != null)
            {
                config.Add(pitchRollObserver.ToXElement("PitchRollDataSource"));
            }

            if (depthBelowTransducerObserver != null)
            {
                config.Add(depthBelowTransducerObserver.ToXElement("DepthBelowTransducerObserver"));
            }

            if (waterSpeedObserver != null)
            {
                config.Add(waterSpeedObserver.ToXElement("WaterSpeedDataSource"));
            }

            if (groundSpeedObserver != null)
            {
                config.Add(groundSpeedObserver.ToXElement("GroundSpeedDataSource"));
            }

            if (vtgVelocityObserver != null)
            {
                config.Add(vtgVelocityObserver.ToXElement("VtgVelocityDataSource"));
            }

            return config;
        }

        /// <summary>
        /// read the configuration data from XElement
        /// </summary>
        /// <param name="config">The new XElement whose properties are to be
        /// read.</param>
        /// <remarks>
        /// This function is part of the ISerializeXml interface. It is
        /// called when are loading the project to get the configuration
        /// for the device.
        /// </remarks>
        public override void ConfigFromXElement(XElement config)
        {

            // The element is written as SentenceTypes. Keep both names in step with
            // ConfigToXElement or saved projects will no longer load.
            NmeaSentenceType = config.GetElementValue<NmeaSentenceType>("SentenceTypes");
            TalkerId = (string) config.Element("TalkerId");
            // The explicit TimeSpan cast throws if OutputInterval is missing. The value is not
            // clamped here, and the timer is started later in OnLoaded.
            outputInterval = (TimeSpan) config.Element("OutputInterval");

            OverrideInactiveStation = config.GetElementValue("OverrideInactiveStation", false);

            int? crsCode = (int?)config.Element("GeographicCrsId");
            if (crsCode.HasValue)
            {
                Geographic2DCrs =
                    Geodesy.Instance.Geographic2DSystems.FirstOrDefault(i => i.CrsCode == crsCode.Value);
            }

            crsCode = (int?)config.Element("VerticalCrsId");
            if (crsCode.HasValue)
            {
                VerticalCrs = Geodesy.Instance.AvailableVerticalCrs.FirstOrDefault(i => i.CrsCode == crsCode.Value);
            }

            // This defaults to WGS84 when the CRS id is missing or no longer exists, so that GGA
            // and GLL still have a CRS to convert into.
            if (Geographic2DCrs == null)
            {
                Geographic2DCrs = Geodesy.Instance.WGS84;
            }

            // Each observer is rebuilt from its element. A missing element is passed through to
            // Create as null.
            geographic2DObserver = ObservationObserver<Geographic2DObservation>.Create(
                config.Element("Geographic2DDataSource"),
                OnGeographic2DObservation);

            elevationObserver = ObservationObserver<ElevationObservation>.Create(
                config.Element("ElevationDataSource"),
                OnElevationObservation);

            headingObserver = ObservationObserver<HeadingObservation>.Create(
                config.Element("HeadingDataSource"),
                OnHeadingObservation);

            pitchRollObserver = ObservationObserver<PitchRollObservation>.Create(
                config.Element("PitchRollDataSource"),
                OnPitchRollObservation);

            // The element name DepthBelowTransducerObserver differs from the DataSource pattern
            // used by the others. It must match ConfigToXElement exactly.
            depthBelowTransducerObserver = ObservationObserver<ElevationObservation>.Create(
                config.Element("DepthBelowTransducerObserver"),
                OnDepthBelowTransducerObservation);

            waterSpeedObserver = ObservationObserver<VelocityHorizontalObservation>.Create(
                config.Element("WaterSpeedDataSource"),
                OnWaterSpeedObservation);

            groundSpeedObserver = ObservationObserver<VelocityHorizontalObservation>.Create(
                config.Element("GroundSpeedDataSource"),
                OnGroundSpeedObservation);

            vtgVelocityObserver = ObservationObserver<VelocityHorizontalObservation>.Create(
                config.Element("VtgVelocityDataSource"),
                OnVtgVelocityObservation);
        }

        /// <summary>
        /// Load the specified datasource device
        /// </summary>
        /// <remarks>
        /// This is called by the application after both having constructed
        /// this object and set all the properties.
        /// </remarks>
        public override void OnLoaded()
        {
            base.OnLoaded();

            // A failure while loading one observer is only traced. Observers after it in this
            // block stay unloaded, but the periodic output still starts.
            try
            {
                if (geographic2DObserver != null)
                {
                    geographic2DObserver.Load();
                }

                if (elevationObserver != null)
                {
                    elevationObserver.Load();
                }

                if (headingObserver != null)
                {
                    headingObserver.Load();
                }

                if (pitchRollObserver != null)
                {
                    pitchRollObserver.Load();
                }

                depthBelowTransducerObserver?.Load();

                waterSpeedObserver?.Load();

                groundSpeedObserver?.Load();

                vtgVelocityObserver?.Load();
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine($"Failed to subscribe to data source: {e.Message}");
            }

            // The timer starts only after the sources are subscribed, so the first tick can
            // already use received data.
            SetPeriodicInterval(outputInterval);
        }

        /// <summary>
        /// Unloads the device
        /// </summary>
        /// <remarks>
        /// This is called internally by the application for periodic cleanup
        /// of the device. The override should clean up any resources and work.
        /// It can also be called by the application. That is done when the
        /// project has closed, for example.
        /// </remarks>
        public override void Unload()
        {
            base.Unload();

            if (geographic2DObserver != null)
            {
                geographic2DObserver.Unload();
            }
            if (elevationObserver != null)
            {
                elevationObserver.Unload();
            }
            if (headingObserver != null)
            {
                headingObserver.Unload();
            }
            if (pitchRollObserver != null)
            {
                pitchRollObserver.Unload();
            }
            depthBelowTransducerObserver?.Unload();
            waterSpeedObserver?.Unload();
            groundSpeedObserver?.Unload();
            vtgVelocityObserver?.Unload();

        }

        /// <summary>
        /// Get the resource dictionary for this type of control.
        /// </summary>
        public override ResourceDictionary Resources
        {
            get
            {
                if (resources == null)
                {
                    // A single dictionary is created lazily and shared by all instances, because
                    // the field is static.
                    resources = new Dictionary();
                }
                return resources;
            }
        }

        /// <inheritdoc />
        public override DeviceViewModel CreateViewModel()
        {
            return new MainViewModel(this);
        }

        /// <summary>
        /// Get/set the Nmea output sentence type
        /// </summary>
        public NmeaSentenceType NmeaSentenceType { get; set; }

        /// <summary>
        /// Get/set the output interval
        /// </summary>
        public TimeSpan OutputInterval
        {
            get { return outputInterval; }
            set
            {
                if (outputInterval != value)
                {
                    // The clamp runs after the inequality check. A value outside the range may
                    // therefore reach the clamp and then reapply the limit, which is harmless.
                    outputInterval = MathHelpers.Clamp(value, MinInterval, MaxInterval);
                    SetPeriodicInterval(outputInterval);
                }
            }
        }

        /// <summary>
        /// Get/set the talker ID
        /// </summary>
        /// <remarks>
        /// Talker ID indicating GPS. Valid talker IDs:
        ///     GP -    GPS,
        ///     II -    Integrated Instrumentation,
        ///     HC -    magnetic compass
        /// </remarks>
        public string TalkerId { get; set; }

        /// <summary>
        /// Get/set the geographic CRS to use for horizontal coordinates
        /// </summary>
        public IGeographic2DCrs? Geographic2DCrs
        {
            get { return geographic2DCrs; }
            set
            {
                // Unsubscribe from the old CRS before switching, so that removing an unused CRS is
                // not blocked.
                if (geographic2DCrs != null)
                {
                    geographic2DCrs.Removing -= OnGeodesyRemoving;
                }
                geographic2DCrs = value;
                if (geographic2DCrs != null)
                {
                    geographic2DCrs.Removing += OnGeodesyRemoving;
                }
            }
        }

        /// <summary>
        /// Get/set the vertical CRS to use for vertical (sounding) coordinates
        /// </summary>
        public IVerticalCrs VerticalCrs
        {
            get { return verticalCrs; }
            set { verticalCrs = value; }
        }

        /// <summary>
        /// Get/set the geographic (lat/lon) datasource property. Reading returns the
        /// current datasource or null if is it not valid. Setting it with a non-null
        /// value will bind to the given datasource; setting it to null will deactivate the
        /// binding.
        /// </summary>
        public DataSource<Geographic2DObservation>? Geographic2DDataSource
        {
            get
            {
                return geographic2DObserver?.DataSource;
            }
            internal set
            {
                // Update replaces the observer for the new source, or clears it when the value is
                // null, and routes data to the handler.
                ObservationObserver.Update(ref geographic2DObserver, value, OnGeographic2DObservation);
            }
        }

        /// <summary>
        /// Get/set the elevation datasource property. Reading returns the
        /// current datasource or null if is it not valid. Setting it with a non-null
        /// value will bind to the given datasource; setting it to null will deactivate the
        /// binding.
        /// </summary>
        public DataSource<ElevationObservation>? ElevationDataSource
        {
            get
            {
                return elevationObserver?.DataSource;
            }
            internal set
            {
                ObservationObserver.Update(ref elevationObserver, value, OnElevationObservation);
            }
        }

        /// <summary>
        /// Get/set the depth below transducer datasource property. Reading returns the
        /// current datasource or null if is it not valid. Setting it with a non-null
        /// value will bind to the given datasource; setting it to null will deactivate the
        /// binding.
        /// </summary>
        public DataSource<ElevationObservation>? DepthBelowTransducerDataSource
        {
            get
            {
                return depthBelowTransducerObserver?.DataSource;
            }
            internal set
            {
                ObservationObserver.Update(ref depthBelowTransducerObserver, value, OnDepthBelowTransducerObservation);
            }
        }

        /// <summary>
        /// Get/set the heading datasource property. Reading returns the
        /// current datasource or null if is it not valid. Setting it with a non-null
        /// value will bind to the given datasource; setting it to null will deactivate the
        /// binding.
        /// </summary>
        public DataSource<HeadingObservation>? HeadingDataSource
        {
            get
            {
                return headingObserver?.DataSource;
            }
            internal set
            {
                ObservationObserver.Update(ref headingObserver, value, OnHeadingObservation);
            }
        }

        /// <summary>
        /// Get/set the pitch/roll datasource property. Reading returns the
        /// current datasource or null if is it not valid. Setting it with a non-null
        /// value will bind to the given datasource; setting it to null will deactivate the
        /// binding.
        /// </summary>
        public DataSource<PitchRollObservation>? PitchRollDataSource
        {
            get
            {
                return pitchRollObserver?.DataSource;
            }
            internal set
            {
                ObservationObserver.Update(ref pitchRollObserver, value, OnPitchRollObservation);
            }
        }

        /// <summary>
        /// Get/set the water speed datasource property. Reading returns the
        /// current datasource or null if is it not valid. Setting it with a non-null
        /// value will bind to the given datasource; setting it to null will deactivate the
        /// binding.
        /// </summary>
        public DataSource<VelocityHorizontalObservation>? WaterSpeedDataSource
        {
            get
            {
                return waterSpeedObserver?.DataSource;
            }
            internal set
            {
                ObservationObserver.Update(ref waterSpeedObserver, value, OnWaterSpeedObservation);
            }
        }

        /// <summary>
        /// Get/set the ground speed datasource property. Reading returns the
        /// current datasource or null if is it not valid. Setting it with a non-null
        /// value will bind to the given datasource; setting it to null will deactivate the
        /// binding.
        /// </summary>
        public DataSource<VelocityHorizontalObservation>? GroundSpeedDataSource
        {
            get
            {
                return groundSpeedObserver?.DataSource;
            }
            internal set
            {
                ObservationObserver.Update(ref groundSpeedObserver, value, OnGroundSpeedObservation);
            }
        }

        /// <summary>
        /// Get/set the VTG velocity datasource property. Reading returns the
        /// current datasource or null if is it not valid. Setting it with a non-null
        /// value will bind to the given datasource; setting it to null will deactivate the
        /// binding.
        /// </summary>
        public DataSource<VelocityHorizontalObservation>? VtgVelocityDataSource
        {
            get
            {
                return vtgVelocityObserver?.DataSource;
            }
            internal set
            {
                ObservationObserver.Update(ref vtgVelocityObserver, value, OnVtgVelocityObservation);
            }
        }

        /// <summary>
        /// Receives Geographic2D observation
        /// </summary>
        /// <param name="sender">The object that generated the observation</param>
        /// <param name="observation">The actual Geographic2D observation</param>
        protected void OnGeographic2DObservation(object? sender, Geographic2DObservation? observation)
        {
            // A null observation is ignored so it cannot clear a value that has not yet been sent.
            if (observation != null)
            {
                // Only the latest observation is kept, and a newer one overwrites an unsent one.
                // The swap makes the hand-off safe against OnPeriodic taking it on the timer
                // thread.
                System.Threading.Interlocked.Exchange(ref currentGeographic2DObservation, observation);
            }
        }

        /// <summary>
        /// Receives Elevation observation
        /// </summary>
        /// <param name="sender">The object that generated the observation</param>
        /// <param name="observation">The actual Elevation observation</param>
        protected void OnElevationObservation(object? sender, ElevationObservation? observation)
        {
            if (observation != null)
            {
                System.Threading.Interlocked.Exchange(ref currentElevationObservation, observation);
            }
        }

        /// <summary>
        /// Receives depth below transducer observation
        /// </summary>
        /// <param name="sender">The object that generated the observation</param>
        /// <param name="observation">The actual depth below transducer observation</param>
        protected void OnDepthBelowTransducerObservation(object? sender, ElevationObservation? observation)
        {
            if (observation != null)
            {
                System.Threading.Interlocked.Exchange(ref currentDepthBelowTransducerObservation, observation);
            }
        }

        /// <summary>
        /// Receives Heading observation
        /// </summary>
        /// <param name="sender">The object that generated the observation</param>
        /// <param name="observation">The actual Heading observation</param>
        protected void OnHeadingObservation(object? sender, HeadingObservation? observation)
        {
            if (observation != null)
            {
                System.Threading.Interlocked.Exchange(ref currentHeadingObservation, observation);
            }
        }

        /// <summary>
        /// Receives Pitch roll observation
        /// </summary>
        /// <param name="sender">The object that generated the observation</param>
        /// <param name="observation">The actual Pitch/roll observation</param>
        protected void OnPitchRollObservation(object? sender, PitchRollObservation? observation)
        {
            if (observation != null)
            {
                System.Threading.Interlocked.Exchange(ref currentPitchRollObservation, observation);
            }
        }

        /// <summary>
        /// Receives water speed observation
        /// </summary>
        /// <param name="sender">The object that generated the observation</param>
        /// <param name="observation">The actual water speed observation</param>
        protected void OnWaterSpeedObservation(object? sender, VelocityHorizontalObservation? observation)
        {
            if (observation != null)
            {
                System.Threading.Interlocked.Exchange(ref currentWaterSpeedObservation, observation);
            }
        }

        /// <summary>
        /// Receives ground speed observation
        /// </summary>
        /// <param name="sender">The object that generated the observation</param>
        /// <param name="observation">The actual ground speed observation</param>
        protected void OnGroundSpeedObservation(object? sender, VelocityHorizontalObservation? observation)
        {
            if (observation != null)
            {
                System.Threading.Interlocked.Exchange(ref currentGroundSpeedObservation, observation);
            }
        }

        /// <summary>
        /// Receives VTG velocity observation
        /// </summary>
        /// <param name="sender">The object that generated the observation</param>
        /// <param name="observation">The actual VTG observation</param>
        protected void OnVtgVelocityObservation(object? sender, VelocityHorizontalObservation? observation)
        {
            if (observation != null)
            {
                System.Threading.Interlocked.Exchange(ref currentVtgVelocityObservation, observation);
            }
        }

        /// <summary>
        /// Write the selected sentences each time our timer fires.
        /// </summary>
        protected override void OnPeriodic()
        {
            try
            {
                // With no sentence type selected, the observations are left in place rather than
                // swapped out. They stay available until a type is chosen.
                if (NmeaSentenceType == NmeaSentenceType.NotSet)
                {
                    return;
                }

                // Trap into the locals any data that have been received.
                Geographic2DObservation? geographic2DData = Interlocked.Exchange(ref currentGeographic2DObservation, null);
                ElevationObservation? elevationData = Interlocked.Exchange(ref currentElevationObservation, null);
                HeadingObservation? headingData = Interlocked.Exchange(ref currentHeadingObservation, null);
                PitchRollObservation? pitchRollData = Interlocked.Exchange(ref currentPitchRollObservation, null);
                VelocityHorizontalObservation? groundSpeedData = Interlocked.Exchange(ref currentGroundSpeedObservation, null);
                VelocityHorizontalObservation? waterSpeedData = Interlocked.Exchange(ref currentWaterSpeedObservation, null);
                ElevationObservation? depthBelowTransducerObservation = Interlocked.Exchange(ref currentDepthBelowTransducerObservation, null);
                VelocityHorizontalObservation? vtgVelocityData = Interlocked.Exchange(ref currentVtgVelocityObservation, null);

                // Missing data becomes an Invalid value, not null, so the checks below need only
                // test IsValid. A SystemTime of zero here means nothing was received.
                Geographic2D? currentGeographic2D = geographic2DData?.Geographic2D ?? Geographic2D.Invalid;
                TimeSpan geographic2DSystemTime = geographic2DData?.SystemTime ?? TimeSpan.Zero;
                Length currentElevation = elevationData?.Elevation ?? Length.Invalid;
                Angle currentHeading = headingData?.Heading ?? Angle.Invalid;
                TimeSpan currentHeadingSystemTime = headingData?.SystemTime ?? TimeSpan.Zero;
                Angle currentPitch = pitchRollData?.Pitch ?? Angle.Invalid;
                Angle currentRoll = pitchRollData?.Roll ?? Angle.Invalid;
                TimeSpan currentPitchRollSystemTime = pitchRollData?.SystemTime ?? TimeSpan.Zero;
                Length currentDepthBelowTransducer = depthBelowTransducerObservation?.Depth ?? Length.Invalid;
                TimeSpan depthBelowTransducerSystemTime = depthBelowTransducerObservation?.SystemTime ?? TimeSpan.Zero;
                // VelocityY is treated as the longitudinal (fore-aft) component and VelocityX as
                // the transverse component, for both water and ground speed.
                Speed currentWaterSpeedLongitudinal = waterSpeedData?.VelocityY ?? Speed.Invalid;
                Speed currentWaterSpeedTransverse = waterSpeedData?.VelocityX ?? Speed.Invalid;
                Speed currentGroundSpeedLongitudinal = groundSpeedData?.VelocityY ?? Speed.Invalid;
                Speed currentGroundSpeedTransverse = groundSpeedData?.VelocityX ?? Speed.Invalid;

                // GGA - Fix Data
                // GLL - Lat/Lon data
                if (NmeaSentenceType.HasFlag(NmeaSentenceType.GGA) || NmeaSentenceType.HasFlag(NmeaSentenceType.GLL))
                {
                    Geographic2D? geographic2D = null;
                    // The position is converted from the working frame into the configured
                    // geographic CRS. If no CRS is set, or the fix is invalid, geographic2D stays
                    // null and neither GGA nor GLL is written.
                    if (Geographic2DCrs != null && currentGeographic2D.IsValid)
                    {
                        geographic2D = Geographic2DCrs.FromWorking(currentGeographic2D);
                    }

                    if (geographic2D is {IsValid: true})
                    {
                        if (NmeaSentenceType.HasFlag(NmeaSentenceType.GGA))
                        {
                            // Elevation is converted only when a vertical CRS other than the one
                            // from Geodesy.Instance is chosen. In every other case the working
                            // elevation is sent unchanged, including when it is Invalid.
                            if (VerticalCrs != null && VerticalCrs != Geodesy.Instance.VerticalCrs && currentElevation.IsValid)
                            {
                                Vertical1D wgs1984Vertical = Vertical1D.FromWorking(currentElevation);
                                currentElevation = VerticalCrs.FromWorking(wgs1984Vertical).Height;
                            }

                            var nmeaGGADataSentence = new NmeaGga(geographic2DSystemTime, Geographic2DCrs)
                            {
                                Geographic2D = geographic2D,
                                Altitude = currentElevation
                            };

                            nmeaGGADataSentence.TalkerId = TalkerId;
                            WriteDataSentence(nmeaGGADataSentence);
                        }
                        if (NmeaSentenceType.HasFlag(NmeaSentenceType.GLL))
                        {
                            var nmeaGLLDataSentence = new NmeaGll(geographic2DSystemTime, Geographic2DCrs)
                            {
                                Geographic2D = geographic2D
                            };

                            nmeaGLLDataSentence.TalkerId = TalkerId;
                            WriteDataSentence(nmeaGLLDataSentence);
                        }
                    }
                }

                // HDT - Heading True
                if (NmeaSentenceType.HasFlag(NmeaSentenceType.HDT) && headingData != null && currentHeading.IsValid)
                {
                    var nmeaHDTDataSentence = new NmeaHdt(currentHeadingSystemTime)
                    {
                        Heading = currentHeading
                    };

                    nmeaHDTDataSentence.TalkerId = TalkerId;
                    WriteDataSentence(nmeaHDTDataSentence);
                }

                // ZDA - Date and time
                if (NmeaSentenceType.HasFlag(NmeaSentenceType.ZDA))
                {
                    var nmeaZDADataSentence =
                        new NmeaZda(TimeController
                            .SystemNow)
                        {
                            TalkerId = TalkerId
                        };
                    WriteDataSentence(nmeaZDADataSentence);
                }

                // TSS1 is not an NMEA sentence and takes no talker ID. It needs both pitch and
                // roll to be valid in the same tick.
                if (NmeaSentenceType.HasFlag(NmeaSentenceType.TSS1) && currentPitch.IsValid && currentRoll.IsValid)
                {
                    var dataSentence = new ElleVo.IO.Tss.DataSentences.Tss1DataSentence(
                        currentPitchRollSystemTime)
                           {
                               Pitch = currentPitch,
                               Roll = currentRoll
                           };
                    WriteDataSentence(dataSentence);
                }

                if (NmeaSentenceType.HasFlag(NmeaSentenceType.DBT) && currentDepthBelowTransducer.IsValid)
                {
                    var dataSentence = new NmeaDbt(depthBelowTransducerSystemTime)
                    {
                        Depth = currentDepthBelowTransducer
                    };

                    WriteDataSentence(dataSentence);
                }
                if (NmeaSentenceType.HasFlag(NmeaSentenceType.VBW))
                {
                    // VBW is sent if either the ground pair or the water pair is complete. The
                    // other pair may still be Invalid and is passed on as it is.
                    if (currentGroundSpeedLongitudinal.IsValid && currentGroundSpeedTransverse.IsValid || currentWaterSpeedLongitudinal.IsValid && currentWaterSpeedTransverse.IsValid)
                    {
                        var dataSentence = new NmeaVbw(TimeController
                            .SystemNow)
                        {
                            LongitudinalWaterSpeed = currentWaterSpeedLongitudinal,
                            TransverseWaterSpeed = currentWaterSpeedTransverse,
                            LongitudinalGroundSpeed = currentGroundSpeedLongitudinal,
                            TransverseGroundSpeed = currentGroundSpeedTransverse
                        };

                        WriteDataSentence(dataSentence);
                    }
                }

                // VTG - Velocity made good
                if (NmeaSentenceType.HasFlag(NmeaSentenceType.VTG) && vtgVelocityData != null)
                {
                    Speed groundSpeed = vtgVelocityData?.SOG ?? Speed.Invalid;
                    Angle headingTrue = vtgVelocityData?.COG ?? Angle.Invalid;
                    if (groundSpeed.IsValid && headingTrue.IsValid)
                    {
                        var nmeaVTGDataSentence = new NmeaVtg(TimeController
                            .SystemNow)
                        {
                            TalkerId = TalkerId,
                            TrackMadeGoodTrue = headingTrue,
                            TrackMadeGoodMagnetic = Angle.Invalid,
                            GroundSpeed = groundSpeed,
                            FixQuality = FixQuality.Invalid
                        };

                        WriteDataSentence(nmeaVTGDataSentence);
                    }
                }
            }
            catch
            {
                // ignored
            }
        }

        private void WriteDataSentence(DataSentence dataSentence)
        {
            var output = dataSentence.CodeSentence();
            var buffer = System.Text.Encoding.ASCII.GetBytes(output);
            // OverrideInactiveStation is a non-nullable bool, so this cast always succeeds.
            IoStrategy.WriteData(buffer, 0, buffer.Length, OverrideInactiveStation!);
            // The sentence counter and watchdog are updated only after a write, so a device with
            // no valid data appears idle.
            DecodeStatus.Sentences++;
            DecodeStatus.PetTheDog();
        }

        private void OnGeodesyRemoving(object? sender, CancelEventArgs<TraceData> e)
        {
            // This vetoes removal of the CRS while this device still refers to it. The message
            // names the CRS and the device so the user can see why.
            e.Value.Message = $"{Geographic2DCrs!.CrsDescription} is used by the {DataSource!.FullName}.";
            // Setting Cancel to true is what stops the removal; the message above only explains
            // it.
            e.Cancel = true;
        }

        /// <summary>
        /// Called when disposing
        /// </summary>
        protected override void OnDispose()
        {
            // Setting the property to null unhooks the Removing handler, so the CRS no longer
            // keeps this device alive.
            Geographic2DCrs = null;
        }
    }
}
