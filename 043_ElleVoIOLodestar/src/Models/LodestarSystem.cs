/*
 * Runs one Lodestar device connection. It owns the device configuration, the aiding setup and two
 * decode strategies, whose data sources become children of the given DataSource.
 * HandleAsyncMessage sorts incoming binary messages by id into status objects, time data and
 * navigation sentences, and each assigned status property raises its matching event. A periodic
 * loop, started by Initialize, moves LogicState from waiting for config, through aiding setup, to
 * operating, where it watches for stale time data. Settings live in SystemConfig, are saved and
 * loaded through ToXElement/FromXElement and take effect through ApplySystemConfig, while
 * reprojectors between the working CRS and the device CRS are built lazily and dropped when
 * settings change.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.IO.Lodestar.Config;
using ElleVo.IO.Trdi.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using ElleVo.NavViewCore.Observations.Events;

namespace ElleVo.IO.Lodestar.Models
{
    // ReSharper disable once InconsistentNaming
    internal class LodestarSystem : IReprojectObservations
    {
        public LodestarSystem(DataSource dataSource, ILodestarIO lodestarIo)
        {
            DataSource = dataSource;
            LodestarIO = lodestarIo;
            // SystemConfig must exist before the two strategies below, because their initialisers
            // read UseMessageTime from it.
            SystemConfig = new LodestarSystemConfig();
            Config = new LodestarConfig(lodestarIo);
            // LodestarAiding has to be created before ApplySystemConfig runs at the end of the
            // constructor, since that method may call its Cleanup.
            LodestarAiding = new LodestarAiding(this);
            LogicState = LogicState.WaitingForConfig;
            LongNavigationDataUtcStrategy = new LongNavigationDataUtcStrategy(DataSource, this)
            {
                UseSentenceTime = SystemConfig.UseMessageTime
            };
            // Each strategy's own DataSource is attached as a child of this system's source.
            DataSource.AddChild(LongNavigationDataUtcStrategy.DataSource);

            Pd4DecodeStrategy = new Pd4DecodeStrategy(DataSource)
            {
                UseMessageTime = SystemConfig.UseMessageTime
            };
            DataSource.AddChild(Pd4DecodeStrategy.DataSource);
            // Sets the real starting state: Operating when commands are disabled, otherwise
            // WaitingForConfig, overwriting the value assigned above.
            ApplySystemConfig();
            // The loop is only created here; it does not tick until Initialize starts it.
            periodicAsync = new AsyncProcessingLoop();
        }

        /// <summary>
        /// Converts settings to Xml for storage
        /// </summary>
        /// <param name="name">XName element name.</param>
        /// <returns>XElement containing the configuration</returns>
        public XElement ToXElement(XName name)
        {
            // Only SystemConfig and LodestarAiding are written; Config is filled from the device
            // through SyncWithDevice and ParseConfig, not from this XML.
            var xElement = new XElement(name,
                SystemConfig.ToXElement("SystemConfig"),
                LodestarAiding.ToXElement("LodestarAiding")
                );
            return xElement;
        }

        /// <summary>
        /// Gets the configuration from XML
        /// </summary>
        /// <param name="element">XML element</param>
        public void FromXElement(XElement element)
        {
            // A null element leaves all current settings as they are.
            if (element == null) return;
            SystemConfig.FromXElement(element.Element("SystemConfig"));
            LodestarAiding.FromXElement(element.Element("LodestarAiding"));
            // Re-applies the message-time flags and LogicState, so loading settings with commands
            // enabled sends the loop back through WaitingForConfig.
            ApplySystemConfig();
        }
        public DataSource DataSource { get; }
        public Guid Id => DataSource.Id;

        public string Name => DataSource.Name;

        public ILodestarIO LodestarIO { get; }

        public LodestarSystemConfig SystemConfig { get; private set; }

        public LodestarConfig Config { get; }

        public LodestarAiding LodestarAiding { get; }

        private LongNavigationDataUtcStrategy LongNavigationDataUtcStrategy { get; }

        /// <summary>
        /// Both read the latest decoded navigation sentence and fall back to Invalid until one has
        /// arrived.
        /// </summary>
        public Latitude LodestarLatitude => LongNavigationDataUtcStrategy?.DataSentence?.Lat ?? Latitude.Invalid;

        public Length LodestarElevation => LongNavigationDataUtcStrategy?.DataSentence?.Depth.Inverse() ?? Length.Invalid;

        private Pd4DecodeStrategy Pd4DecodeStrategy { get; }


        public event EventHandler<DataSentenceEventArgs<TimeSystemData>> NewTimeSystemData;

        public TimeSpan SystemTimeOffset { get; private set; }

        /// <summary>
        /// Extrapolates device time from local time using the offset from the last time data; after
        /// the watchdog clears that data, the old offset is still used.
        /// </summary>
        public TimeSpan SonSystemTime => SystemTimeOffset + TimeController.SystemNow;


        private TimeSystemData timeSystemData;

        /// <summary>
        /// Ticks of the periodic loop since time data last arrived; the setter resets it and
        /// DoPeriodic increments it, both through Interlocked so the two updates stay atomic.
        /// </summary>
        private int tmsWatchdog;

        public TimeSystemData TimeSystemData
        {
            get => timeSystemData;
            set
            {
                timeSystemData = value;
                // Assigning null only clears the stored value: the offset keeps its last value,
                // the watchdog is not reset and no event fires.
                if (timeSystemData != null)
                {
                    // Example: the device reports 100 s while SystemNow is 40 s, giving an offset
                    // of 60 s; 5 s later SonSystemTime returns 105 s.
                    SystemTimeOffset = timeSystemData.SonSystemTime - TimeController.SystemNow;
                    Interlocked.Exchange(ref tmsWatchdog, 0);
                    NewTimeSystemData?.Invoke(this, timeSystemData);
                }

            }
        }

        /// <summary>
        /// The last reported device time without extrapolation; zero when no time data is held,
        /// including after the watchdog has cleared it.
        /// </summary>
        public TimeSpan LodestarSystemTime => timeSystemData?.SonSystemTime ?? TimeSpan.Zero;

        public event EventHandler NewZmdObservationStatus;

        private ZmdObservationStatus zmdObservationStatus;


        public ZmdObservationStatus ZmdObservationStatus
        {
            get => zmdObservationStatus;
            set
            {
                zmdObservationStatus = value;
                // Unlike the other status setters, this event carries no data, so handlers must
                // read ZmdObservationStatus themselves.
                NewZmdObservationStatus?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler<DataSentenceEventArgs<GpsPositionObservationStatus>> NewGpsPositionObservationStatus;

        private GpsPositionObservationStatus gpsPositionObservationStatus;


        public GpsPositionObservationStatus GpsPositionObservationStatus
        {
            get => gpsPositionObservationStatus;
            set
            {
                // Each status setter raises its event on every assignment, even for null or an
                // unchanged value, on the thread that made the assignment.
                gpsPositionObservationStatus = value;
                NewGpsPositionObservationStatus?.Invoke(this, gpsPositionObservationStatus);
            }
        }

        public event EventHandler<DataSentenceEventArgs<SUsblObservationStatus>> NewSUsblObservationStatus;

        private SUsblObservationStatus sUsblObservationStatus;

        public SUsblObservationStatus SUsblObservationStatus
        {
            get => sUsblObservationStatus;
            set
            {
                sUsblObservationStatus = value;
                NewSUsblObservationStatus?.Invoke(this, sUsblObservationStatus);
            }

        }
        public event EventHandler<DataSentenceEventArgs<XPosObservationStatus>> NewXPosObservationStatus;

        private XPosObservationStatus xPosObservationStatus;

        public XPosObservationStatus XPosObservationStatus
        {

            get => xPosObservationStatus;
            set
            {
                xPosObservationStatus = value;
                NewXPosObservationStatus?.Invoke(this, xPosObservationStatus);
            }
        }

        public event EventHandler<DataSentenceEventArgs<DvlObservationStatus>> NewDvlObservationStatus;

        private DvlObservationStatus dvlObservationStatus;


        public DvlObservationStatus DvlObservationStatus
        {
            get => dvlObservationStatus;
            set
            {
                dvlObservationStatus = value;
                NewDvlObservationStatus?.Invoke(this, dvlObservationStatus);
            }
        }

        public event EventHandler<DataSentenceEventArgs<LblObservationStatus>> NewLblObservationStatus;
        private LblObservationStatus lblObservationStatus;


        public LblObservationStatus LblObservationStatus
        {
            get => lblObservationStatus;
            set
            {
                lblObservationStatus = value;
                NewLblObservationStatus?.Invoke(this, lblObservationStatus);
            }

        }
        public event EventHandler<DataSentenceEventArgs<PressureDepthObservationStatus>>
            NewPressureDepthObservationStatus;

        private PressureDepthObservationStatus pressureDepthObservationStatus;


        public PressureDepthObservationStatus PressureDepthObservationStatus
        {
            get => pressureDepthObservationStatus;
            set
            {
                pressureDepthObservationStatus = value;
                NewPressureDepthObservationStatus?.Invoke(this, pressureDepthObservationStatus);
            }
        }

        public event EventHandler<DataSentenceEventArgs<SvsObservationStatus>> NewSvsObservationStatus;

        private SvsObservationStatus svsObservationStatus;

        public SvsObservationStatus SvsObservationStatus
        {
            get => svsObservationStatus;
            set
            {
                svsObservationStatus = value;
                NewSvsObservationStatus?.Invoke(this, svsObservationStatus);
            }
        }

        public event EventHandler<DataSentenceEventArgs<ZuptObservationStatus>> NewZuptObservationStatus;
        private ZuptObservationStatus zuptObservationStatus;

        public ZuptObservationStatus ZuptObservationStatus
        {
            get => zuptObservationStatus;
            set
            {
                zuptObservationStatus = value;
                NewZuptObservationStatus?.Invoke(this, zuptObservationStatus);
            }
        }

        /// <summary>
        /// Subscribed in Initialize and removed in Cleanup, so decoded navigation sentences reach
        /// LNavSentence only between those two calls.
        /// </summary>
        private void OnNewLNavDataSentence(object sender, DataSentenceEventArgs<LongNavigationDataUtc> e)
        {
            LNavSentence = e.DataSentence;
        }

        public event EventHandler<DataSentenceEventArgs<LongNavigationDataUtc>> NewLNavSentence;

        private LongNavigationDataUtc lNavSentence;


        public LongNavigationDataUtc LNavSentence
        {
            get => lNavSentence;
            set
            {
                lNavSentence = value;
                NewLNavSentence?.Invoke(this, lNavSentence);
            }
        }


        public event EventHandler ConfigurationChanged;

        public void NotifyConfigurationChanged()
        {
            ConfigurationChanged?.Invoke(this, EventArgs.Empty);
        }

        public int DeviceCrs => SystemConfig.Geodetic2dCRS;


        private IReprojector reprojectorWorkingToDevice;

        public IReprojector ReprojectorWorkingToDevice
        {
            get
            {
                // Built on first use and cached; both config-update methods clear the cache so
                // that a new Geodetic2dCRS takes effect.
                if (reprojectorWorkingToDevice == null)
                {
                    // Looks for the device CRS code among horizontal CRSs first, then among
                    // projected systems whose geographic base has that code, and uses that base
                    // CRS.
                    var hCrs = Geodesy.Instance.AllAvailableHorizontalCrs.FirstOrDefault(s => s.CrsCode == SystemConfig.Geodetic2dCRS);
                    if (hCrs == null)
                    {
                        hCrs = Geodesy.Instance.ProjectedSystems
                            .FirstOrDefault(s => s.Geog2DCrsCode == SystemConfig.Geodetic2dCRS)?.SourceGeographic2DCrs;
                    }
                    // When neither lookup matches, the getter throws and caches nothing, so the
                    // next access searches again.
                    if (hCrs == null) throw new Exception($"Horizontal CRS {SystemConfig.Geodetic2dCRS} Not found");

                    // Source is the working geographic CRS and target the device CRS; the getter
                    // below builds the reverse direction with the same lookup.
                    reprojectorWorkingToDevice = ReprojectorFactory.CreateFromCrs(Geodesy.Instance.Working.SourceGeographic2DCrs, hCrs, Geodesy.Instance);
                }
                return reprojectorWorkingToDevice;
            }
        }

        private IReprojector reprojectDeviceToWorking;
        private readonly AsyncProcessingLoop periodicAsync;

        public IReprojector ReprojectorDeviceToWorking
        {
            get
            {
                if (reprojectDeviceToWorking == null)
                {
                    var hCrs = Geodesy.Instance.AllAvailableHorizontalCrs.FirstOrDefault(s => s.CrsCode == SystemConfig.Geodetic2dCRS);
                    if (hCrs == null)
                    {
                        hCrs = Geodesy.Instance.ProjectedSystems
                            .FirstOrDefault(s => s.Geog2DCrsCode == SystemConfig.Geodetic2dCRS)?.SourceGeographic2DCrs;
                    }
                    if (hCrs == null) throw new Exception($"Horizontal CRS {SystemConfig.Geodetic2dCRS} Not found");
                    reprojectDeviceToWorking = ReprojectorFactory.CreateFromCrs(hCrs, Geodesy.Instance.Working.SourceGeographic2DCrs, Geodesy.Instance);
                }

                return reprojectDeviceToWorking;
            }
        }

        public void Initialize()
        {
            // Starts with a 1 s tick for the setup states; DoPeriodic stretches it to 15 s once
            // aiding setup completes.
            periodicAsync.Interval = TimeSpan.FromSeconds(1);
            periodicAsync.Start(DoPeriodic, CancellationToken.None);
            LongNavigationDataUtcStrategy.NewDataSentence += OnNewLNavDataSentence;
        }

        public void Cleanup()
        {
            // Reverses both steps of Initialize: the loop stops and navigation sentences no longer
            // reach LNavSentence.
            periodicAsync.Stop();
            LongNavigationDataUtcStrategy.NewDataSentence -= OnNewLNavDataSentence;
        }
        public void UpdateSystemConfig(LodestarSystemConfig systemConfig)
        {
            // Equal settings return here, leaving the cached reprojectors and LogicState
            // untouched.
            if (SystemConfig.Equals(systemConfig)) return;/// No change

            // Stores a new LodestarSystemConfig built from the argument, not the caller's
            // instance.
            SystemConfig = new LodestarSystemConfig(systemConfig);
            // Dropping both cached reprojectors makes the next access rebuild them for the new
            // device CRS.
            reprojectDeviceToWorking = null;
            reprojectorWorkingToDevice = null;

            ApplySystemConfig();
        }

        /// <summary>
        /// Unlike UpdateSystemConfig, this always re-applies the config and resets LogicState, even
        /// when nothing changed. Like UpdateSystemConfig, it drops the cached reprojectors.
        /// </summary>
        public void ForceUpdateSystemConfig(LodestarSystemConfig systemConfig)
        {
            SystemConfig = new LodestarSystemConfig(systemConfig);
            reprojectDeviceToWorking = null;
            reprojectorWorkingToDevice = null;
            ApplySystemConfig();
        }

        public async Task<bool> ReAlign()
        {
            Trace.WriteLine("Sending INS Reset message to lodestar");
            // Succeeds only when the reply begins with the command text; a null reply counts as
            // failure.
            var reply = await LodestarIO.SendCommandAndGetReplyAsync("INS RST");
            if (reply == null) return false;
            return reply.StartsWith("INS RST");
        }

        /// <summary>
        /// Pushes UseMessageTime into both strategies and picks LogicState: with commands disabled,
        /// the aiding is cleaned up and the loop goes straight to Operating, skipping device sync
        /// and aiding setup; otherwise setup starts again from WaitingForConfig.
        /// </summary>
        private void ApplySystemConfig()
        {
            if (LongNavigationDataUtcStrategy != null)
                LongNavigationDataUtcStrategy.UseSentenceTime = SystemConfig.UseMessageTime;
            if (Pd4DecodeStrategy != null) Pd4DecodeStrategy.UseMessageTime = SystemConfig.UseMessageTime;

            if (SystemConfig.CommandsEnabled == false)
            {
                LodestarAiding.Cleanup();
                // Going straight to Operating leaves the loop interval as it was; right after
                // Initialize that is 1 s, so the watchdog then counts 1 s ticks.
                LogicState = LogicState.Operating;
            }
            else
            {
                LogicState = LogicState.WaitingForConfig;
            }
        }

        public async Task SaveToFlash()
        {
            Trace.WriteLine("Sending SYS SAVE FLASH Command");
            await Config.Sys.SaveToFlashAsync();
        }
        public LogicState LogicState { get; private set; }

        /// <summary>
        /// Re-runs aiding setup on the next tick without repeating the device config sync.
        /// </summary>
        public void SendConfig()
        {
            LogicState = LogicState.SetupNavSystemAiding;
        }

        /// <summary>
        /// Runs once per loop interval. Any exception, including the default case, is traced and
        /// swallowed, and LogicState stays as it was, so the failed step is retried on the next
        /// tick.
        /// </summary>
        private async Task DoPeriodic()
        {
            try
            {
                switch (LogicState)
                {
                    //The radios do not respond to any logic requests before the CFG SYNC was done
                    case LogicState.WaitingForConfig:
                        await Config.SyncWithDevice();
                        LogicState = LogicState.SetupNavSystemAiding;
                        break;
                    case LogicState.SetupNavSystemAiding:
                        LodestarAiding.Initialize();
                        // If aiding setup throws, the state stays SetupNavSystemAiding and only
                        // this step repeats, not the config sync.
                        await LodestarAiding.InitializeAiding();
                        LogicState = LogicState.Operating;
                        // The setup states poll every second; once operating, ticks are 15 s
                        // apart.
                        periodicAsync.Interval = TimeSpan.FromSeconds(15);
                        break;
                    case LogicState.Operating:
                        // Comparing for equality with 30 clears the data once per silence: at 15 s
                        // ticks, about 450 s without time data clears it; later ticks count past
                        // 30 without clearing again until new data resets the counter.
                        if (Interlocked.Increment(ref tmsWatchdog) == 30)
                        {

                            TimeSystemData = null;
                        }
                        LongNavigationDataUtcStrategy.VerifyDataPresent();
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
        }

        SettingsBuilder settingsBuilder;

        /// <summary>
        /// Handles one received message by messageId. Status ids build a status object from the
        /// message bytes and assign it to the matching property, which raises its event; ids in the
        /// final list and any id not listed have no effect.
        /// </summary>
        public void HandleAsyncMessage(TimeSpan sysTime, int sourceId, int sensorId, int messageId, byte[] buffer,
            int offset, int count, TimeSpan? instrumentTime = null)
        {
            if (messageId == 0x29)
            {
                new XDepth(sysTime, buffer, offset, count);
            }
            else if (messageId == 0x5C)
            {
                Encoding.UTF8.GetString(buffer, offset, count);
            }
            else if (messageId == 0x98)
            {
                new PsimSsb(sysTime, buffer, offset, count);
            }
            else if (messageId == 0x99) //HB - Heart beat
            {
                ///Nothing to do here.

            }
            else if (messageId == 0xAA)
            {
                ZmdObservationStatus = new ZmdObservationStatus(sysTime, buffer, offset, count);
            }
            else if (messageId == 0xAC)
            {
                GpsPositionObservationStatus = new GpsPositionObservationStatus(sysTime, buffer, offset, count);
            }
            else if (messageId == 0xAE)
            {
                SUsblObservationStatus = new SUsblObservationStatus(sysTime, buffer, offset, count);
            }
            else if (messageId == 0xAF)
            {
                XPosObservationStatus = new XPosObservationStatus(sysTime, buffer, offset, count);
            }
            else if (messageId == 0xB0)
            {
                PressureDepthObservationStatus = new PressureDepthObservationStatus(sysTime, buffer, offset, count);
            }
            else if (messageId == 0xB1)
            {
                SvsObservationStatus = new SvsObservationStatus(sysTime, buffer, offset, count);
            }
            else if (messageId == 0xB3)
            {
                LblObservationStatus = new LblObservationStatus(sysTime, buffer, offset, count);
            }
            else if (messageId == 0xB4)
            {
                ZuptObservationStatus = new ZuptObservationStatus(sysTime, buffer, offset, count);
            }

            else if (messageId == 0xD0)
            {
                // Besides storing the data, this assignment resets the watchdog, updates
                // SystemTimeOffset and raises NewTimeSystemData.
                TimeSystemData = new TimeSystemData(sysTime, buffer, offset, count);
            }
            else if (messageId == 0xD8) //Part Message - 
            {
                // Fragment layout: the first byte is a sequence number, the second the fragment
                // id, and the rest is UTF-8 text, so the text length is count - 2.
                var seqNumber = buffer[offset];
                var fragmentId = buffer[offset + 1];
                // Fragment id 0 starts a new builder and discards any unfinished one; fragments
                // that arrive while no builder exists are dropped.
                if (fragmentId == 0x00)
                {
                    settingsBuilder = new SettingsBuilder(fragmentId, Encoding.UTF8.GetString(buffer, offset + 2, count - 2));
                }

                if (settingsBuilder != null)
                {
                    settingsBuilder.AddFragment(fragmentId, Encoding.UTF8.GetString(buffer, offset + 2, count - 2));
                    // Once the builder reports completion, the joined settings text is parsed into
                    // Config and the builder is cleared for the next set.
                    if (settingsBuilder.IsComplete)
                    {
                       Config.ParseConfig(settingsBuilder.Settings);
                       settingsBuilder = null;
                    }
                }
            }
            else if (messageId == 0xE8)
            {
                // Decoded navigation data reaches LNavSentence through the strategy's
                // NewDataSentence event, not directly from here.
                LongNavigationDataUtcStrategy.Decode(sysTime, buffer, offset, count);
            }
            else if (messageId == 0xEB)
            {
                DvlObservationStatus = new DvlObservationStatus(sysTime, buffer, offset, count);
            }
            else if (messageId == 0x02 || messageId == 0x03 || messageId == 0x04 || messageId == 0x05 ||
                messageId == 0x06 ||
                messageId == 0x08 ||
                messageId == 0x0A ||
                messageId == 0x14 ||
                messageId == 0x18 ||
                messageId == 0x1F ||
                messageId == 0x20 || messageId == 0x28 ||
                messageId == 0x3D ||
                messageId == 0x40 ||
                messageId == 0x42 ||
                messageId == 0x69 ||
                messageId == 0x6E ||
                messageId == 0x78 ||
                messageId == 0x8C ||
                messageId == 0x8D ||
                messageId == 0x8F ||
                messageId == 0x90 ||
                messageId == 0x91 ||
                messageId == 0x92 ||
                messageId == 0x95 ||
                messageId == 0x9E ||
                messageId == 0x9F ||
                messageId == 0xA0 ||
                messageId == 0xA3 ||
                messageId == 0xA5 || messageId == 0xA6 ||
                messageId == 0xA8 ||
                messageId == 0xCB ||
                messageId == 0xCC ||
                messageId == 0xCD ||
                messageId == 0xCF ||
                messageId == 0xD4 ||
                messageId == 0xD5 ||
                messageId == 0xD6 ||
                messageId == 0xD9 ||
                messageId == 0xDA ||
                messageId == 0xE0 ||
                messageId == 0xE3 || messageId == 0xE5 || messageId == 0xE9 || messageId == 0xF8 || messageId == 0x200
            )
            {
                ///Ignore
            }

        }
    }
}
