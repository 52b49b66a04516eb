using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Media;
using ElleVo.Common.Time;
using ElleVo.Common.ViewModel;
using ElleVo.IO.IxBlueIns.DataSentences;
using ElleVo.IO.IxBlueIns.Models;
using FilterMode = ElleVo.IO.IxBlueIns.DataSentences.Filter;


namespace ElleVo.IO.IxBlueIns.ViewModels
{

    /// <summary>
    /// View model for the calculation results property grid.
    /// </summary>
    public class CalculationResultsViewModel : BindableObject
    {
        /// <summary>
        /// Every light uses one of these four shared brushes, so a setter's Equals check compares
        /// references and notifies only on a real colour change. Gray is never assigned here.
        /// </summary>
        private static Brush Gray = Brushes.Gray;
        private static Brush Green = Brushes.LightGreen;
        private static Brush Yellow = Brushes.Yellow;
        private static Brush Red = Brushes.Red;

        /// <summary>
        /// These two intervals are never read. The age lights use hard-coded limits of 5 and 10
        /// seconds instead, so changing these values changes nothing on screen.
        /// </summary>
        private static TimeSpan WarningInterval = TimeSpan.FromSeconds(10.0);
        private static TimeSpan ErrorInterval = TimeSpan.FromSeconds(20.0);

        private Brush positionStatusLed;
        private string positionAge;
        private string positionObservationStatus;
        private string positionSensorSource;
        private string autoModeStatus;

        private Brush depthStatusLed;
        private string depthAge;
        private string depthObservationStatus;
        private string depthSensorSource;

        private Brush dvlStatusLed;
        private string dvlAge;
        private string dvlObservationStatus;
        private string dvlSensorSource;

        /// <summary>
        /// This acts as a flag, 0 for idle and 1 while a filter query is running. It is an int so
        /// that Interlocked can test and set it in one atomic step.
        /// </summary>
        private int isGettingFilterStates = 0;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="insCalculationsVM"></param>
        public CalculationResultsViewModel(InsCalculationsViewModel insCalculationsVM)
        {
            // The defaults are set before InsCalculationsVM is assigned, so the first grid shows
            // red lights and "No Sensor Data Received" until the first Update.
            this.SetDefaultState();
            this.InsCalculationsVM = insCalculationsVM;
        }

        /// <summary>
        /// Gets or sets the LED colour used in the GUI to represent the position observation state.
        /// </summary>
        public Brush PositionStatusLed
        {
            get
            {
                return this.positionStatusLed;
            }

            set
            {
                if (!Equals(this.positionStatusLed, value))
                {
                    this.positionStatusLed = value;
                    this.NotifyOfPropertyChange("PositionStatusLed");
                }
            }
        }

        /// <summary>
        /// Gets or sets the age of the latest position reading from primary input as a string
        /// for GUI diplay.
        /// </summary>
        public String PositionAge
        {
            get
            {
                return this.positionAge;
            }

            set
            {
                if (this.positionAge != value)
                {
                    this.positionAge = value;
                    this.NotifyOfPropertyChange("PositionAge");
                }
            }
        }

        /// <summary>
        /// Gets or sets the string indicating current observation status of position readings from primary input
        /// for GUI display.
        /// </summary>
        public String PositionObservationStatus
        {
            get
            {
                return this.positionObservationStatus;
            }

            set
            {
                if (this.positionObservationStatus != value)
                {
                    this.positionObservationStatus = value;
                    this.NotifyOfPropertyChange("PositionObservationStatus");
                }
            }
        }

        /// <summary>
        /// Gets or sets a string describing the acoustic beacon currently being observed as the primary
        /// source of primary position input for GUI diplay, or empty string if GPS is currently observed
        /// as the primary source.
        /// </summary>
        public String PositionSensorSource
        {
            get
            {
                return this.positionSensorSource;
            }

            set
            {
                if (this.positionSensorSource != value)
                {
                    this.positionSensorSource = value;
                    this.NotifyOfPropertyChange("PositionSensorSource");
                }
            }
        }

        /// <summary>
        /// Gets or sets a string containing information on whether automatic switch of the primary position observation
        /// is currently enabled for GUI diplay, or empty string if disabled.
        /// </summary>
        public String AutoModeStatus
        {
            get
            {
                return this.autoModeStatus;
            }

            set
            {
                if (this.autoModeStatus != value)
                {
                    this.autoModeStatus = value;
                    this.NotifyOfPropertyChange("AutoModeStatus");
                }
            }
        }

        /// <summary>
        /// Gets or sets the LED colour used in the GUI to represent the depth observation state.
        /// </summary>
        public Brush DepthStatusLed
        {
            get
            {
                return this.depthStatusLed;
            }

            set
            {
                if (!Equals(this.depthStatusLed, value))
                {
                    this.depthStatusLed = value;
                    this.NotifyOfPropertyChange("DepthStatusLed");
                }
            }
        }

        /// <summary>
        /// Gets or sets the age of the latest depth reading from input as a string for GUI diplay.
        /// </summary>
        public String DepthAge
        {
            get
            {
                return this.depthAge;
            }

            set
            {
                if (this.depthAge != value)
                {
                    this.depthAge = value;
                    this.NotifyOfPropertyChange("DepthAge");
                }
            }
        }

        /// <summary>
        /// Gets or sets the string indicating current observation status of depth readings from input
        /// for GUI display.
        /// </summary>
        public String DepthObservationStatus
        {
            get
            {
                return this.depthObservationStatus;
            }

            set
            {
                if (this.depthObservationStatus != value)
                {
                    this.depthObservationStatus = value;
                    this.NotifyOfPropertyChange("DepthObservationStatus");
                }
            }
        }

        /// <summary>
        /// Gets or sets the string indicating whether the observed depth is that of a piezzo sensor
        /// or being drived from another reference sensor in the system for GUI display.
        /// </summary>
        public String DepthSensorSource
        {
            get
            {
                return this.depthSensorSource;
            }

            set
            {
                if (this.depthSensorSource != value)
                {
                    this.depthSensorSource = value;
                    // This setter raises RaisePropertyChanged, while every other setter here uses
                    // NotifyOfPropertyChange.
                    this.RaisePropertyChanged("DepthSensorSource");
                }
            }
        }

        /// <summary>
        /// Gets or sets the LED colour used in the GUI to represent the DVL observation state.
        /// </summary>
        public Brush DvlStatusLed
        {
            get
            {
                return this.dvlStatusLed;
            }

            set
            {
                if (!Equals(this.dvlStatusLed, value))
                {
                    this.dvlStatusLed = value;
                    this.NotifyOfPropertyChange("DvlStatusLed");
                }
            }
        }

        /// <summary>
        /// Gets or sets the age of the latest velocity reading from input as a string for GUI diplay.
        /// </summary>
        public String DvlAge
        {
            get
            {
                return this.dvlAge;
            }

            set
            {
                if (this.dvlAge != value)
                {
                    this.dvlAge = value;
                    this.NotifyOfPropertyChange("DvlAge");
                }
            }
        }

        /// <summary>
        /// Gets or sets the string indicating current observation status of velocity readings from input
        /// for GUI display.
        /// </summary>
        public String DvlObservationStatus
        {
            get
            {
                return this.dvlObservationStatus;
            }

            set
            {
                if (this.dvlObservationStatus != value)
                {
                    this.dvlObservationStatus = value;
                    this.NotifyOfPropertyChange("DvlObservationStatus");
                }
            }
        }

        /// <summary>
        /// Gets or sets the string indicating whether the observed velocity is from the bottom track or the water track
        /// for GUI display.
        /// </summary>
        public String DvlSensorSource
        {
            get
            {
                return this.dvlSensorSource;
            }

            set
            {
                if (this.dvlSensorSource != value)
                {
                    this.dvlSensorSource = value;
                    this.NotifyOfPropertyChange("DvlSensorSource");
                }
            }
        }

        /// <summary>
        /// Gets or sets the primary input observations property grid view model.
        /// </summary>
        public InsCalculationsViewModel InsCalculationsVM { get; set; }

        /// <summary>
        /// Set properties to default
        /// </summary>
        private void SetDefaultState()
        {
            this.PositionStatusLed = Red;
            this.PositionAge = "No Sensor Data Received";
            this.PositionObservationStatus = String.Empty;
            this.PositionSensorSource = String.Empty;

            // Depth has no sensor-source reset here. After a reset, DepthSensorSource and
            // AutoModeStatus keep the values from the last successful Update.
            this.DepthStatusLed = Red;
            this.DepthAge = "No Sensor Data Received";
            this.DepthObservationStatus = String.Empty;

            this.DvlStatusLed = Red;
            this.DvlAge = "No Sensor Data Received";
            this.DvlObservationStatus = String.Empty;
            this.DvlSensorSource = String.Empty;
        }

        /// <summary>
        /// Call GetPositionFilterAsync and GetAltitudeModeAsync.
        /// </summary>
        private async void GetFilterStates(IxBlueIns insDevice)
        {
            // Only one query chain runs at a time. Update can fire on every refresh, and while a
            // query is still pending, any further calls return at once without queuing.
            if (Interlocked.CompareExchange(ref this.isGettingFilterStates, 1, 0) == 0)
            {
                try
                {
                    // The position filter is queried first and the altitude mode second. If the
                    // first call throws, the second is skipped for this attempt.
                    await insDevice.GetPositionFilterAsync();
                    await insDevice.GetAltitudeModeAsync();
                }
                catch (Exception x)
                {
                    // A failure is traced and otherwise ignored. The flag is still cleared, so a
                    // later Update retries while the filter sentence is still missing.
                    Trace.WriteLine(x.Message);
                }
                finally
                {
                    // Clearing the flag in finally ensures an exception can never block all later
                    // queries.
                    Interlocked.Exchange(ref this.isGettingFilterStates, 0);
                }
            }
        }

        /// <summary>
        /// Updates the view model property values from the input values.
        /// The property changing events will then be raised to update the GUI.
        /// </summary>
        /// <param name="primaryPortOK">True if the primary input port is open.</param>
        /// <param name="sensorPortOK">True if the sensor input port is open.</param>
        /// <param name="insState">The latest complete ins state.</param>
        /// <param name="realTimeData">The latest real time data.</param>
        /// <param name="insDevice">The ins device.</param>
        public void Update(bool primaryPortOK, bool sensorPortOK, InsState insState, RealTimeData realTimeData, IxBlueIns insDevice)
        {
            // A missing state or a closed primary port resets every field to its defaults. Nothing
            // below this point is shown as partial data.
            if (insState == null || !primaryPortOK)
            {
                this.SetDefaultState();
                return;
            }

            // This line reads insDevice before any null check, so callers must pass a device
            // whenever insState is present and the port is open.
            this.AutoModeStatus = insDevice.AutoModeEnabled ? $"Auto mode enabled: {insDevice.AutoPositionSwitchDepthThreshold.ToDisplayElevationString()}" : String.Empty;

            // The filter states are queried only while the filter sentence for the active position
            // source is still unknown. Once it arrives, the request stops being sent.
            if (insState.GetPositionSource() == PositionSource.GPS && insState.GpsFilterSentence == null ||
                insState.GetPositionSource() == PositionSource.USBL && !insState.UsblFilterSentences.Any())
            {
                if (insDevice.IsControlPortOpen())
                {
                    this.GetFilterStates(insDevice);
                }
            }

            // All three ages are measured against this one timestamp, so they stay consistent with
            // each other within a single update.
            var systemTime = TimeController.SystemNow;

            // position
            var posLedColour = Green;
            var posAge = string.Empty;
            var posObsStatus = string.Empty;
            if (insState.GetPositionSource() == PositionSource.GPS)
            {
                // Colour by age: 5 seconds or less is green, more than 5 up to 10 is yellow, and
                // more than 10 is red. For example, 7.3 seconds gives yellow and 10.1 seconds
                // gives red.
                if (realTimeData.IxSeaGps1DataSentence != null)
                {
                    var posAgeTimeSpan = systemTime - realTimeData.IxSeaGps1DataSentence.SystemTime;
                    posAge = posAgeTimeSpan.ToAgeString(1, true);
                    if (posAgeTimeSpan.TotalSeconds > 5 && posAgeTimeSpan.TotalSeconds <= 10)
                    {
                        posLedColour = Yellow;
                    }
                    else if (posAgeTimeSpan.TotalSeconds > 10)
                    {
                        posLedColour = Red;
                    }
                }
                else
                {
                    posLedColour = Red;
                }

                // A rejection forces the light to red whatever the age. Without an algorithm
                // status sentence, the observation status stays empty and the colour depends on
                // age alone.
                if (realTimeData.AlgStsDataSentence != null)
                {
                    var lsbStatus = realTimeData.AlgStsDataSentence.LsbStatus;
                    if (lsbStatus.HasFlag(AlgorithmStatusDataSentence.LsbBits.GPS_REJECTED))
                    {
                        posLedColour = Red;
                        posObsStatus = "Observation Rejected";
                    }
                    else
                    {
                        posObsStatus = "Observation Accepted";
                    }

                    // A filter mode of Off is reported as forced mode and appended to the accepted
                    // or rejected text.
                    if ((insState.GpsFilterSentence != null) && (insState.GpsFilterSentence.Filter == FilterMode.Off))
                    {
                        posObsStatus += " (Forced Mode)";
                    }
                }
            }
            else
            {
                // Any source other than GPS is treated as USBL. The USBL age is shown but never
                // turns the light yellow or red; only a missing sentence or a rejection turns it
                // red.
                if (realTimeData.IxSeaUsblDataSentence != null)
                {
                    var usblSentence = realTimeData.IxSeaUsblDataSentence;
                    var posAgeTimeSpan = systemTime - usblSentence.SystemTime;
                    posAge = posAgeTimeSpan.ToAgeString(1, true);
                    
                    if (realTimeData.AlgStsDataSentence != null)
                    {
                        var lsbStatus = realTimeData.AlgStsDataSentence.LsbStatus;
                        if (lsbStatus.HasFlag(AlgorithmStatusDataSentence.LsbBits.USBL_REJECTED))
                        {
                            posLedColour = Red;
                            posObsStatus = "Observation Rejected";
                        }
                        else
                        {
                            posObsStatus = "Observation Accepted";
                        }

                        // Only the USBL1 beacon's filter decides forced mode, even when several
                        // beacon filters are held.
                        if ((insState.UsblFilterSentences.ContainsKey(UsblBeacon.USBL1)) &&
                            (insState.UsblFilterSentences[UsblBeacon.USBL1].Filter == FilterMode.Off))
                        {
                            posObsStatus += " (Forced Mode)";
                        }
                    }
                }
                else
                {
                    posLedColour = Red;
                }
            }

            this.PositionStatusLed = posLedColour;
            // An empty age string stands for "no sentence"; any computed age is shown with a
            // prefix.
            this.PositionAge = posAge == String.Empty ? "No Sensor Data Received" : "Sensor Data Age " + posAge;
            this.PositionObservationStatus = posObsStatus;
            // This shows the observed position source, which is not necessarily the configured
            // source that chose the branch above.
            this.PositionSensorSource = insState.ObservedPositionSource().ToString();

            // Depth
            var depLedColour = Green;
            var depAge = string.Empty;
            var depObsStatus = string.Empty;

            // Depth follows the same 5 and 10 second colour bands as GPS position.
            if (realTimeData.IxSeaDepthDataDataSentence != null)
            {
                var depAgeTimeSpan = systemTime - realTimeData.IxSeaDepthDataDataSentence.SystemTime;
                depAge = depAgeTimeSpan.ToAgeString(1, true);
                if (depAgeTimeSpan.TotalSeconds > 5 && depAgeTimeSpan.TotalSeconds <= 10)
                {
                    depLedColour = Yellow;
                }
                else if (depAgeTimeSpan.TotalSeconds > 10)
                {
                    depLedColour = Red;
                }
            }
            else
            {
                depLedColour = Red;
            }

            // Depth acceptance is read from the least significant status word, like GPS and bottom
            // track, while water track uses the most significant word.
            if (realTimeData.AlgStsDataSentence != null)
            {
                var lsbStatus = realTimeData.AlgStsDataSentence.LsbStatus;
                if (lsbStatus.HasFlag(AlgorithmStatusDataSentence.LsbBits.DEPTH_REJECTED))
                {
                    depLedColour = Red;
                    depObsStatus = "Observation Rejected";
                }
                else
                {
                    depObsStatus = "Observation Accepted";
                }

                if ((insState.DepthSensorFilterSentence != null) &&
                    (insState.DepthSensorFilterSentence.Filter == FilterMode.Off))
                {
                    depObsStatus += " (Forced Mode)";
                }
            }

            this.DepthStatusLed = depLedColour;
            this.DepthAge = depAge == String.Empty ? "No Sensor Data Received" : "Sensor Data Age " + depAge;
            this.DepthObservationStatus = depObsStatus;
            this.DepthSensorSource = insState.GetDepthSource().ToString();

            // DVL
            var dvlLedColour = Green;
            var dvlAge = string.Empty;
            var dvlObsStatus = string.Empty;

            var source = insState.ObservedDvlSource();

            // If the source is neither Bottom nor WaterColumn, the light stays green with no age
            // or status. In that case the age text reads "No Sensor Data Received" next to a green
            // light.
            if (source == ObservedDvlSources.Bottom)
            {
                if (realTimeData.IxSeaLogDataDataSentence != null)
                {
                    var dvlAgeTimeSpan = systemTime - realTimeData.IxSeaLogDataDataSentence.SystemTime;
                    dvlAge = dvlAgeTimeSpan.ToAgeString(1, true);
                    if (dvlAgeTimeSpan.TotalSeconds > 5 && dvlAgeTimeSpan.TotalSeconds <= 10)
                    {
                        dvlLedColour = Yellow;
                    }
                    else if (dvlAgeTimeSpan.TotalSeconds > 10)
                    {
                        dvlLedColour = Red;
                    }
                }
                else
                {
                    dvlLedColour = Red;
                }

                if (realTimeData.AlgStsDataSentence != null)
                {
                    var lsbStatus = realTimeData.AlgStsDataSentence.LsbStatus;
                    if (lsbStatus.HasFlag(AlgorithmStatusDataSentence.LsbBits.LOG_REJECTED))
                    {
                        dvlLedColour = Red;
                        dvlObsStatus = "Observation Rejected";
                    }
                    else
                    {
                        dvlObsStatus = "Observation Accepted";
                    }

                    if ((insState.BottomTrackFilterSentence != null) &&
                        (insState.BottomTrackFilterSentence.Filter == FilterMode.Off))
                    {
                        dvlObsStatus += " (Forced Mode)";
                    }
                }
            }
            else if (source == ObservedDvlSources.WaterColumn)
            {
                if (realTimeData.IxSeaLogWaterDataDataSentence != null)
                {
                    var dvlAgeTimeSpan = systemTime - realTimeData.IxSeaLogWaterDataDataSentence.SystemTime;
                    dvlAge = dvlAgeTimeSpan.ToAgeString(1, true);
                    if (dvlAgeTimeSpan.TotalSeconds > 5 && dvlAgeTimeSpan.TotalSeconds <= 10)
                    {
                        dvlLedColour = Yellow;
                    }
                    else if (dvlAgeTimeSpan.TotalSeconds > 10)
                    {
                        dvlLedColour = Red;
                    }
                }
                else
                {
                    dvlLedColour = Red;
                }

                if (realTimeData.AlgStsDataSentence != null)
                {
                    var msbStatus = realTimeData.AlgStsDataSentence.MsbStatus;
                    if (msbStatus.HasFlag(AlgorithmStatusDataSentence.MsbBits.WATERTRACK_REJECTED))
                    {
                        dvlLedColour = Red;
                        dvlObsStatus = "Observation Rejected";
                    }
                    else
                    {
                        dvlObsStatus = "Observation Accepted";
                    }

                    if ((insState.WaterTrackFilterSentence != null) &&
                        (insState.WaterTrackFilterSentence.Filter == FilterMode.Off))
                    {
                        dvlObsStatus += " (Forced Mode)";
                    }
                }
            }

            this.DvlStatusLed = dvlLedColour;
            this.DvlAge = dvlAge == String.Empty ? "No Sensor Data Received" : "Sensor Data Age " + dvlAge;
            this.DvlObservationStatus = dvlObsStatus;
            this.DvlSensorSource = insState.ObservedDvlSource().ToString();
        }
    }

}
