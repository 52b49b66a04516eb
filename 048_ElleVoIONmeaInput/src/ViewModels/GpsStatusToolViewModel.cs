/*
 * Collects GNSS status for one NMEA input device and feeds it to a polar satellite sky plot. The
 * NmeaInputDevice setter subscribes OnNewDataSentence to the device's GSA, GSV, GST, GGA, GLL, RMC
 * and VTG strategies; the handler only queues sentences, and the periodic UpdateData drains that
 * queue through ProcessSentence. Properties mirror each value into SatellitePlotInfo, while GSAs
 * and satellite lists are held until a position sentence from the chosen update source triggers
 * UpdateView. SaveState and LoadState persist only the device id.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Charts.ViewModels;
using ElleVo.Common.Collections;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Framework.Services;
using ElleVo.IODevice;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.Events;
using ElleVo.IO.NmeaInput.Models;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.IO.NmeaInput.ViewModels
{
    /// <summary>
    /// NonShared creation gives each request for this view model its own instance, so each panel
    /// binds its own device.
    /// </summary>
    [Export(typeof(GpsStatusToolViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class GpsStatusToolViewModel : DispatchPeriodicTool
    {
        #region Private Member Variables

        /// <summary>
        /// Gate for OnNewDataSentence: false until the view has loaded and again after close, so
        /// sentences arriving outside that window are dropped instead of queued.
        /// </summary>
        private bool isRunning;

        /// <summary>
        /// Which position sentence type, GGA, GLL or RMC, triggers a view refresh; chosen in the
        /// NmeaInputDevice setter.
        /// </summary>
        private UpdateSource updateSource;

        private NmeaInput nmeaInputDevice;

        // Stores the received GSAs
        private Queue<NmeaGsa> gsaHistory;

        // Stores the incoming sentences (asynchronous) until the periodic Update process is called
        private ConcurrentQueue<DataSentence> dataSentenceQueue;

        /// <summary>
        /// Set by ProcessSentence when a sentence of the updateSource type is processed, and
        /// cleared in UpdateView.
        /// </summary>
        private bool triggerUpdate;

        /// <summary>
        /// Backing fields for the bindable properties below; each setter also copies its value into
        /// SatellitePlotInfo.
        /// </summary>
        DataAcceptanceStatus hdopAccepted;
        TimeSpan dgpsAge;
        DataAcceptanceStatus dgpsAgeAccepted;
        string dgpsRefStationId;
        DataAcceptanceStatus fixQualityAccepted;
        TimeSpan latency;
        Length heightOfGeoid;
        FixQuality fixQuality;
        Angle trackMadeGood;
        Speed groundSpeed;
        int numGpsSatellites;
        int numGlonassSatellites;
        int numSatellitesUsed;
        double pdop;
        double hdop;
        double vdop;
        string fixType;
        Latitude latitude;
        Longitude longitude;
        Length sigmaLatitude;
        Length sigmaLongitude;
        Length altitude;
        Length sigmaHeight;
        /// <summary>
        /// Latest satellites in view per constellation, replaced wholesale by each GSV and given
        /// Tracked flags by ProcessLatestGsa.
        /// </summary>
        private readonly List<SatelliteInfo> gpsInfo;
        private readonly List<SatelliteInfo> glonassInfo;

        #endregion

        #region Constructor

        public GpsStatusToolViewModel()
        {
            SatellitePlotInfo = new PolarSatellitePlotViewModel();
            gpsInfo = new List<SatelliteInfo>();
            glonassInfo = new List<SatelliteInfo>();
            // The 3 is only an initial capacity; the queue holds every GSA received since the last
            // UpdateView, which empties it.
            gsaHistory = new Queue<NmeaGsa>(3);
            // Typed as ConcurrentQueue because OnNewDataSentence enqueues from event callbacks
            // while UpdateData dequeues on the periodic update.
            dataSentenceQueue = new FixedSizedConcurrentQueue<DataSentence>(50);
        }

        #endregion

        #region Overrides

        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);

            // Sentences are queued only after Start has run and isRunning is set just below.
            Start();

            isRunning = true;
        }

        protected override void OnDeactivate(bool close)
        {
            // Clearing NmeaInputDevice first runs the setter's detach path, removing
            // OnNewDataSentence from every strategy before the update is stopped; deactivation
            // without close keeps subscriptions and queueing.
            if (close)
            {
                NmeaInputDevice = null;
                Stop();
                isRunning = false;
            }
            base.OnDeactivate(close);
        }

        public override PaneLocation PreferredLocation
        {
            get
            {
                return PaneLocation.Right;
            }
        }

        public override double PreferredWidth
        {
            get
            {
                return 400;
            }
        }

        public override double PreferredHeight
        {
            get
            {
                return 300;
            }
        }

        protected override void UpdateData()
        {
            // Empty the source of the asynchronous events:
            while (dataSentenceQueue.TryDequeue(out var dataSentence))
                ProcessSentence(dataSentence);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Set from the bound device and written by SaveState; it keeps the last device's id after
        /// the device is set to null.
        /// </summary>
        public Guid DeviceId
        {
            get;
            private set;
        }

        public NmeaInput NmeaInputDevice
        {
            get { return nmeaInputDevice; }
            // Assigning detaches handlers from the previous device's strategies, then attaches
            // them to the new device's, so assigning the same device again re-syncs subscriptions
            // with its current strategy list; exceptions in either loop are only written to Trace.
            set
            {
                if (nmeaInputDevice != null)
                {
                    nmeaInputDevice.ConfigurationChanged -= OnNmeaInputDeviceConfigurationChanged;
                    try
                    {
                        foreach (var streams in nmeaInputDevice.DecodeStrategies)
                        {
                            // The detach list covers all seven strategy types attached below,
                            // including the three position sources.
                            if (streams is NmeaGsaStrategy ||
                                streams is NmeaGsvStrategy ||
                                streams is NmeaGstStrategy ||
                                streams is NmeaGgaStrategy ||
                                streams is NmeaGllStrategy ||
                                streams is NmeaRmcStrategy ||
                                streams is NmeaVtgStrategy)
                            {
                                streams.DataSource.NewDataSentence -= OnNewDataSentence;
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        Trace.Write(exception.Message);
                    }
                }

                nmeaInputDevice = value;

                if (nmeaInputDevice != null)
                {
                    DeviceId = nmeaInputDevice.Id;
                    DisplayName = "Satellite Sky Plot " + nmeaInputDevice.Name;
                    nmeaInputDevice.ConfigurationChanged += OnNmeaInputDeviceConfigurationChanged;
                    try
                    {
                        // When a device has more than one of GGA, GLL and RMC, the last in
                        // DecodeStrategies wins: with GGA then RMC, updateSource ends as RMC and
                        // only RMC sentences refresh the view. With none of them present,
                        // updateSource keeps its earlier value.
                        foreach (var streams in nmeaInputDevice.DecodeStrategies)
                        {
                            if (streams is NmeaGsaStrategy ||
                                streams is NmeaGsvStrategy ||
                                streams is NmeaGstStrategy ||
                                streams is NmeaVtgStrategy)
                            {
                                streams.DataSource.NewDataSentence += OnNewDataSentence;
                            }
                            else if (streams is NmeaGgaStrategy) 
                            {
                                updateSource = UpdateSource.GGA;
                                streams.DataSource.NewDataSentence += OnNewDataSentence;
                            }
                            else if (streams is NmeaGllStrategy) 
                            {
                                updateSource = UpdateSource.GLL;
                                streams.DataSource.NewDataSentence += OnNewDataSentence;
                            }
                            else if (streams is NmeaRmcStrategy) 
                            {
                                updateSource = UpdateSource.RMC;
                                streams.DataSource.NewDataSentence += OnNewDataSentence;
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        Trace.Write(exception.Message);
                    }
                }
            }
        }

        #endregion

        #region Event Handlers

        private void OnNmeaInputDeviceConfigurationChanged(object sender, EventArgs e)
        {
            // Re-running the setter with the same device refreshes event subscriptions after the
            // device's configuration changes.
            NmeaInputDevice = nmeaInputDevice;
        }

        private void SetNumSatellites(NmeaGsv gsv)
        {
            // Counts for constellations other than GPS and GLONASS are ignored.
            if (gsv.Constellation == Constellation.GPS)
            {
                NumGPSSatellites = gsv.NumSatellitesInView;
            }
            else if (gsv.Constellation == Constellation.GLONASS)
            {
                NumGlonassSatellites = gsv.NumSatellitesInView;
            }
        }

        private void SetGps(List<SatelliteInfo> info)
        {
            // BeginInvoke queues the plot update onto the UI thread and returns at once; the
            // lambda captures the list instance itself.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            { 
                SatellitePlotInfo.UpdateGPS(info);
            }));
        }

        private void SetGlonass(List<SatelliteInfo> info)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            { 
                SatellitePlotInfo.UpdateGlonass(info);
            }));
        }

        private void OnNewDataSentence(object sender, DataSentenceEventArgs e)
        {
            // Only queues the sentence, so all state changes happen later in UpdateData.
            if (isRunning)
            {
                var sentence = e.DataSentence;
                dataSentenceQueue.Enqueue(sentence);
            }
        }

        /// <summary>
        /// Dispatches on the concrete sentence type: GSV and GSA are only buffered, GGA, GLL and
        /// RMC also decide whether UpdateView runs, and any other type changes nothing here.
        /// </summary>
        public void ProcessSentence(DataSentence dataSentence)
        {
            if (dataSentence == null)
            {
                return;
            }

            if (dataSentence is NmeaGsv gsv)
            {
                SetNumSatellites(gsv);

                // Copies each satellite's Tracked flag from the stored GPS list by Prn, so marks
                // from the last GSA processing carry over until UpdateView recomputes them.
                foreach (var satInfo in gsv.SatelliteInfo)
                {
                    var oldVersion = gpsInfo.FirstOrDefault(t => t.Prn == satInfo.Prn);
                    if (oldVersion != null)
                    {
                        satInfo.Tracked = oldVersion.Tracked;
                    }
                }

                // Each GSV replaces the whole list for its constellation; any constellation other
                // than GPS is stored in the GLONASS list.
                if (gsv.Constellation == Constellation.GPS)
                {
                    gpsInfo.Clear();
                    gpsInfo.AddRange(gsv.SatelliteInfo);
                }
                else
                {
                    glonassInfo.Clear();
                    glonassInfo.AddRange(gsv.SatelliteInfo);
                }
            }
            else if (dataSentence is NmeaGsa gsa)
            {
                // Buffered, not applied: ProcessLatestGsa combines all GSAs queued since the last
                // refresh.
                gsaHistory.Enqueue(gsa);
            }
            else if (dataSentence is NmeaGga gga)
            {
                Latitude = gga.Geographic2D.Lat;
                Longitude = gga.Geographic2D.Lon;
                Altitude = gga.Altitude;

                HdopAccepted = gga.HdopAccepted;
                DgpsAge = gga.DgpsAge;
                DgpsAgeAccepted = gga.DgpsAgeAccepted;
                DgpsRefStationId = gga.DgpsRefStationId;

                FixQuality = gga.FixQuality;
                FixQualityAccepted = gga.FixQualityAccepted;

                Latency = gga.Latency;
                HeightOfGeoid = gga.HeightOfGeoid;

                // True only when GGA is the chosen update source; UpdateView then runs at the end
                // of this call.
                triggerUpdate = updateSource == UpdateSource.GGA;
            }
            else if (dataSentence is NmeaVtg vtg)
            {
                TrackMadeGood = vtg.TrackMadeGoodTrue;
                GroundSpeed = vtg.GroundSpeed;
            }
            else if (dataSentence is NmeaGll gll)
            {
                Latitude = gll.Geographic2D.Lat;
                Longitude = gll.Geographic2D.Lon;

                // GLL carries no altitude, so Altitude keeps whatever GGA last set.
                FixQuality = gll.FixQuality;

                triggerUpdate = updateSource == UpdateSource.GLL;
            }
            else if (dataSentence is NmeaGst gst)
            {
                SigmaLatitude = gst.SigmaLatitude;
                SigmaLongitude = gst.SigmaLongitude;
                SigmaHeight = gst.SigmaHeight;
            }
            else if (dataSentence is NmeaRmc rmc)
            {
                Latitude = rmc.Geographic2D.Lat;
                Longitude = rmc.Geographic2D.Lon;
                // RMC sets the same track and speed properties as VTG; whichever is processed
                // later wins.
                TrackMadeGood = rmc.TrackMadeGood;
                GroundSpeed = rmc.SpeedOverGround;

                triggerUpdate = updateSource == UpdateSource.RMC;
            }

            if (triggerUpdate)
            {
                UpdateView();
            }
        }

        /// <summary>
        /// The status setters below pass a bool to the plot that is true only for Accepted.
        /// </summary>
        public DataAcceptanceStatus HdopAccepted
        {
            get { return hdopAccepted; }
            set
            {
                hdopAccepted = value;
                SatellitePlotInfo.HdopAccepted = (value == DataAcceptanceStatus.Accepted);
                NotifyOfPropertyChange();
            }
        }

        public TimeSpan DgpsAge
        {
            get { return dgpsAge; }
            set
            {
                dgpsAge = value;
                SatellitePlotInfo.DgpsAge = value;
                NotifyOfPropertyChange();
            }
        }

        public DataAcceptanceStatus DgpsAgeAccepted
        {
            get { return dgpsAgeAccepted; }
            set
            {
                dgpsAgeAccepted = value;
                SatellitePlotInfo.DgpsAgeAccepted = (value == DataAcceptanceStatus.Accepted);
                NotifyOfPropertyChange();
            }
        }

        public string DgpsRefStationId
        {
            get { return dgpsRefStationId; }
            set
            {
                dgpsRefStationId = value;
                SatellitePlotInfo.DgpsRefStationId = value;
                NotifyOfPropertyChange();
            }
        }

        public DataAcceptanceStatus FixQualityAccepted
        {
            get { return fixQualityAccepted; }
            set
            {
                fixQualityAccepted = value;
                SatellitePlotInfo.FixQualityAccepted = (value == DataAcceptanceStatus.Accepted);
                NotifyOfPropertyChange();
            }
        }

        public TimeSpan Latency
        {
            get { return latency; }
            set
            {
                latency = value;
                SatellitePlotInfo.Latency = value;
                NotifyOfPropertyChange();
            }
        }
        
        public Length HeightOfGeoid
        {
            get { return heightOfGeoid; }
            set
            {
                heightOfGeoid = value;
                SatellitePlotInfo.HeightOfGeoid = value;
                NotifyOfPropertyChange();
            }
        }

        public FixQuality FixQuality
        {
            get { return fixQuality; }
            set
            {
                fixQuality = value;
                // The plot receives the enum name as text.
                SatellitePlotInfo.FixQuality = value.ToString();
                NotifyOfPropertyChange();
            }
        }
        
        public Angle TrackMadeGood
        {
            get { return trackMadeGood; }
            set
            {
                trackMadeGood = value;
                SatellitePlotInfo.TrackMadeGood = value;
                NotifyOfPropertyChange();
            }
        }

        public Speed GroundSpeed
        {
            get { return groundSpeed; }
            set
            {
                groundSpeed = value;
                SatellitePlotInfo.GroundSpeed = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Derived from the two constellation counts, so their setters also raise its change
        /// notification.
        /// </summary>
        public int NumSatellitesInView
        {
            get
            {
                return NumGPSSatellites + NumGlonassSatellites;
            }
        }
        
        public int NumGPSSatellites
        {
            get { return numGpsSatellites; }
            set
            {
                numGpsSatellites = value;
                SatellitePlotInfo.NumGPSSatellites = value;
                NotifyOfPropertyChange();
                NotifyOfPropertyChange(nameof(NumSatellitesInView));
            }
        }

        public int NumGlonassSatellites
        {
            get { return numGlonassSatellites; }
            set
            {
                numGlonassSatellites = value;
                SatellitePlotInfo.NumGlonassSatellites = value;
                NotifyOfPropertyChange();
                NotifyOfPropertyChange(nameof(NumSatellitesInView));
            }
        }
        
        public int NumSatellitesUsed
        {
            get { return numSatellitesUsed; }
            set
            {
                numSatellitesUsed = value;
                SatellitePlotInfo.NumSatellitesUsed = value;
                NotifyOfPropertyChange();
            }
        }

        public double Pdop
        {
            get { return pdop; }
            set
            {
                pdop = value;
                SatellitePlotInfo.Pdop = value;
                NotifyOfPropertyChange();
            }
        }

        public double Hdop
        {
            get { return hdop; }
            set
            {
                hdop = value;
                SatellitePlotInfo.Hdop = value;
                NotifyOfPropertyChange();
            }
        }

        public double Vdop
        {
            get { return vdop; }
            set
            {
                vdop = value;
                SatellitePlotInfo.Vdop = value;
                NotifyOfPropertyChange();
            }
        }

        public string FixType
        {
            get { return fixType; }
            set
            {
                fixType = value;
                SatellitePlotInfo.FixType = value;
                NotifyOfPropertyChange();
            }
        }

        public Latitude Latitude
        {
            get { return latitude; }
            set
            {
                latitude = value;
                SatellitePlotInfo.Latitude = value;
                NotifyOfPropertyChange();
            }
        }
        
        public Longitude Longitude
        {
            get { return longitude; }
            set
            {
                longitude = value;
                SatellitePlotInfo.Longitude = value;
                NotifyOfPropertyChange();
            }
        }

        public Length SigmaLatitude
        {
            get { return sigmaLatitude; }
            set
            {
                sigmaLatitude = value;
                SatellitePlotInfo.SigmaLatitude = value;
                NotifyOfPropertyChange();
            }
        }

        public Length SigmaLongitude
        {
            get { return sigmaLongitude; }
            set
            {
                sigmaLongitude = value;
                SatellitePlotInfo.SigmaLongitude = value;
                NotifyOfPropertyChange();
            }
        }

        public Length Altitude
        {
            get { return altitude; }
            set
            {
                // Unlike the other setters, an equal value skips the plot update and the
                // notification.
                if (altitude == value) return;
                altitude = value;
                SatellitePlotInfo.Altitude = value;
                NotifyOfPropertyChange();
            }
        }

        public Length SigmaHeight
        {
            get { return sigmaHeight; }
            set
            {
                sigmaHeight = value;
                SatellitePlotInfo.SigmaHeight = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Created in the constructor; every property setter writes through it.
        /// </summary>
        public PolarSatellitePlotViewModel SatellitePlotInfo { get; set; }

        #endregion

        private void UpdateView()
        {
            // Order matters: ProcessLatestGsa sets Tracked flags before the lists are posted to
            // the plot, and clearing gsaHistory afterwards means the next refresh uses only GSAs
            // received after this one.
            ProcessLatestGsa();
            SetGps(gpsInfo);
            SetGlonass(glonassInfo);
            triggerUpdate = false;
            gsaHistory.Clear();
        }

        /// <summary>
        /// Merges every buffered GSA: satellite ids are pooled, NumSats summed, and DOPs and fix
        /// type taken from the last one. Example: GSAs reporting 8 and 4 satellites give
        /// NumSatellitesUsed 12. A satellite is Tracked only if its Prn is in some buffered GSA;
        /// with none buffered, all become untracked and NumSatellitesUsed is 0.
        /// </summary>
        private void ProcessLatestGsa()
        {
            var satsUsed = new List<string>();
            int temp = 0;
            foreach (var gsa in gsaHistory)
            {
                if (gsa == null)
                {
                    // A null entry ends the method at once, so NumSatellitesUsed and the Tracked
                    // flags keep their previous values.
                    return;
                }

                satsUsed.AddRange(gsa.SatellitesUsed);
                Vdop = gsa.Vdop;
                Hdop = gsa.Hdop;
                Pdop = gsa.Pdop;
                temp += gsa.NumSats;
                // Any fix type other than ThreeD or TwoD is shown as N/A.
                FixType = gsa.FixType == NavViewCore.Observations.DataSentences.FixType.ThreeD ? "3D" : gsa.FixType == NavViewCore.Observations.DataSentences.FixType.TwoD ? "2D" : "N/A";
            }
            NumSatellitesUsed = temp;
            foreach (var info in gpsInfo)
            {
                info.Tracked = satsUsed.Contains(info.Prn);
            }
            foreach (var info in glonassInfo)
            {
                info.Tracked = satsUsed.Contains(info.Prn);
            }
        }

        public override XElement SaveState(XName name)
        {
            // Only the device id is saved; LoadState uses it to find the device again.
            return new XElement(name, new XAttribute("DeviceId", DeviceId));
        }

        public override void LoadState(XElement state)
        {
            if (state == null)
            {
                return;
            }

            // The Guid cast throws if the DeviceId attribute is missing.
            var id = (Guid)state.Attribute("DeviceId");
            var devicesService = IoC.Get<IDeviceService>();
            // FirstOrDefault gives null if no registered device has this id, and the as-cast gives
            // null if the device is not an NmeaInput; either leaves the panel unbound.
            NmeaInputDevice = devicesService.Devices.FirstOrDefault(i => i.Id == id) as NmeaInput;
        }
    }
}
