/*
 * Ties one USBL calibration to the live vessel data it is processed with. Construction stores the
 * collaborators, then UpdateConfig looks up the vessel calculation and data sources named by ids
 * in the control config, and each source setter copies ids, names and offsets into the
 * calibration's processing config. Logging state, messages and session start and stop pass through
 * to the control data provider, and a data observer is built from the database id and control
 * config. XML save writes the logging station id, calibration id, control config and calculation
 * id, while load reads back only the calculation id; OnLoaded then re-resolves the sources and
 * rebuilds the observer, and UnLoad disposes it.
 */
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.ViewModel;
using ElleVo.PositionAverage.Models;
using ElleVo.UsblCal.ViewModels;
using ElleVo.Waypoints;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Xml.Linq;

namespace ElleVo.UsblCal.Models
{
    public class UsblCalibrationControl : BindableObject, IDisposable
    {
        private AvailableDataProvider availableData;
        private UsblCalibration calibration;
        /// <summary>
        /// Owned by this object, since Dispose disposes it; every logging property and the session
        /// start and stop calls go through it.
        /// </summary>
        ICalibrationControlDataProvider controlDataProvider;

        private UsblDataSourceReference usblSystemDataSource;
        /// <summary>
        /// Set only by FromXElement. OnLoaded checks only whether it is set, not its value, to
        /// decide whether to re-resolve the data sources.
        /// </summary>
        private Guid? calculationId;
        /// <summary>
        /// Assigned only through the public Calculation setter. ResetDataSources finds a VesselCalc
        /// but does not store it here, while IsRealTime and ToXElement both read this field.
        /// </summary>
        private VesselCalc calculation;
        private VesselDataSourceReference elevationSource;
        private VesselDataSourceReference geographic2DSource;
        private VesselDataSourceReference headingSource;
        private VesselDataSourceReference pitchRollSource;

        IDataObserverFactory dataObserverFactory;

        public UsblCalibrationControl(
            UsblCalControlConfig controlConfig,
            ICalibrationControlDataProvider controlDataProvider,
            UsblCalibration cal,
            IDataObserverFactory dataObserverFactory,
            AvailableDataProvider availableData
        )
        {
            // Only cal is checked for null.
            if (cal == null)
            {
                throw new ArgumentNullException();
            }
            // These assignments must come before UpdateConfig, whose source lookup reads
            // availableData. They must also come before ResetDataObserver, which passes the
            // ControlConfig that UpdateConfig sets.
            this.availableData = availableData;
            this.calibration = cal;
            this.controlDataProvider = controlDataProvider;
            this.dataObserverFactory = dataObserverFactory;
            UpdateConfig(controlConfig);
            ResetDataObserver();
        }

        public UsblCalibrationControl(
            UsblCalControlConfig controlConfig,
            XElement element,
            ICalibrationControlDataProvider controlDataProvider,
            UsblCalibration cal,
            IDataObserverFactory dataObserverFactory,
            AvailableDataProvider availableData
        ) : this(controlConfig, controlDataProvider, cal, dataObserverFactory, availableData)
        {
            // Runs after the chained constructor has already resolved the sources and built the
            // observer, so a calculation id read here only takes effect when OnLoaded is called.
            FromXElement(element);
        }


        /// <summary>
        /// The logging station element is written only while the provider has a current station,
        /// and CalculationId only while Calculation is set. The calibration id goes in as an
        /// attribute rather than a child element.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            XElement el = new XElement(name);

            if (controlDataProvider.CurrentLoggingStation != null)
                el.Add(new XElement("CurrentLoggingStationId", controlDataProvider.CurrentLoggingStation.Id));
            el.Add(new XAttribute("UsblCalibrationId", this.calibration.Id));
            el.Add(ControlConfig.ToXElement("ControlConfig"));

            if (Calculation != null)
            {
                el.Add(new XElement("CalculationId", Calculation.Id));
            }
            return el;
        }
        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }
            // A missing CalculationId element leaves calculationId unchanged. The explicit Guid
            // conversion parses the element text and throws if that text is not a GUID.
            if (element.Element("CalculationId") != null)
            {
                calculationId = (Guid)element.Element("CalculationId");
            }
        }
        public UsblCalControlConfig ControlConfig { get; set; }

        public UsblCalibration UsblCalibration
        {
            get { return calibration; }
        }
        public int DatabaseId
        {
            get { return calibration.DatabaseId; }
        }

        public string Name
        {
            get { return calibration.Name; }
        }

        public string Description
        {
            get { return calibration.Description; }
        }
        /// <summary>
        /// Returns the same value as DatabaseId.
        /// </summary>
        public int Id
        {
            get { return calibration.DatabaseId; }
        }
        public Guid BodyStateDataSourceId { get; set; }

        public IReadOnlyList<AvailableBeaconInfo> AvailableBeacons
        {
            get
            {
                return availableData.AvailableData.BeaconCodes;
            }
        }

        public AvailableUsblCalData AvailableData
        {
            get
            {
                return availableData.AvailableData;
            }
        }
        /// <summary>
        /// Private, so only ResetDataSources sets it. Unlike the elevation, heading and pitch/roll
        /// sources, its id is not written back into ControlConfig.
        /// </summary>
        private UsblDataSourceReference UsblSystemDataSource
        {
            get { return usblSystemDataSource; }
            set
            {
                usblSystemDataSource = value;
                UpdateParametersFromUsblSystem();
            }
        }
        private void UpdateParametersFromUsblSystem()
        {
            // A null source changes nothing. The USBL entry stores the source's Id in the
            // processing config, while the vessel sources further down store their RawDataId there
            // instead.
            if (usblSystemDataSource != null)
            {
                var configCopy = new UsblCalProcessingConfig(UsblCalibration.Config);
                configCopy.UsblSystemDataSourceId = usblSystemDataSource.Id;
                configCopy.UsblSystemDataSourceName = UsblSystemDataSource.Name;
                configCopy.UsblLeverArm = usblSystemDataSource.LeverArm;
                configCopy.UsblSystemOffsets = usblSystemDataSource.SystemOffsets;
                UsblCalibration.Config.UpdatePropertiesFrom(configCopy);

            }
        }

        public VesselCalc Calculation
        {
            get { return calculation; }
            set
            {
                calculation = value;
            }
        }

        public VesselDataSourceReference ElevationSource
        {
            get { return elevationSource; }
            set
            {
                elevationSource = value;
                // The id and name are written back into ControlConfig so ToXElement saves the
                // choice. A null value, as when the stored id has no match, leaves the stored id
                // and the processing config unchanged.
                if (value != null)
                {
                    ControlConfig.ElevationVesselDataSource.Id = value.Id;
                    ControlConfig.ElevationVesselDataSource.Name = value.Name;
                    UpdateParametersFromElevationSystem();
                }
            }
        }
        private void UpdateParametersFromElevationSystem()
        {
            // Reached only from the setter with a non-null elevationSource. The lever arm is
            // wrapped in a new Engineering3D rather than assigned directly.
            var configCopy = new UsblCalProcessingConfig(UsblCalibration.Config);
            configCopy.ElevationSystemDataSourceId = elevationSource.RawDataId;
            configCopy.ElevationSystemDataSourceName = elevationSource.Name;
            configCopy.ElevationSourceLeverArm = new Engineering3D(elevationSource.LeverArm);
            UsblCalibration.Config.UpdatePropertiesFrom(configCopy);
        }

        public VesselDataSourceReference Geographic2DSource
        {
            get { return geographic2DSource; }
            set
            {
                geographic2DSource = value;
                UpdateParametersFromGeographicSystem();
            }
        }
        private void UpdateParametersFromGeographicSystem()
        {
            var g2d = this.geographic2DSource;
            if (g2d != null)
            {
                var configCopy = new UsblCalProcessingConfig(UsblCalibration.Config);
                // Any existing reference systems are dropped and replaced by a single one with
                // index 0, built from this source. It is applied through UpdateReferenceSystems
                // rather than UpdatePropertiesFrom. The Geographic2D id in ControlConfig is not
                // updated here.
                configCopy.ReferenceSystems.Clear();
                configCopy.ReferenceSystems.Add(new ReferenceSystemConfig(0)
                    {
                        DataSourceId = g2d.RawDataId,
                        Name = g2d.Name,
                        Offsets = g2d.LeverArm
                    });
                UsblCalibration.Config.UpdateReferenceSystems(configCopy);
            }
        }

        public VesselDataSourceReference HeadingSource
        {
            get { return headingSource; }
            set
            {
                headingSource = value;
                // Like pitch/roll, a null value (no match for the stored id) leaves the stored id
                // unchanged, and UpdateParametesFromHeadingSystem skips it.
                if (headingSource != null)
                {
                    ControlConfig.HeadingVesselDataSource.Id = headingSource.Id;
                    ControlConfig.HeadingVesselDataSource.Name = headingSource.Name;
                }
                UpdateParametesFromHeadingSystem();
            }
        }
        private void UpdateParametesFromHeadingSystem()
        {
            var headingSource = this.headingSource;
            if (headingSource != null)
            {
                // Only the heading id, name and C-O values are changed on the copy before it is
                // applied.
                var configCopy = new UsblCalProcessingConfig(UsblCalibration.Config);
                configCopy.HeadingSystemDataSourceId = this.headingSource.RawDataId;
                configCopy.HeadingSystemDataSourceName = this.headingSource.Name;
                configCopy.HeadingCMinusO = headingSource.HeadingCMinusO;
                UsblCalibration.Config.UpdatePropertiesFrom(configCopy);
            }
        }

        public VesselDataSourceReference PitchRollSource
        {
            get { return pitchRollSource; }
            set
            {
                pitchRollSource = value;
                UpdateParametersFromPitchRollSystem();
            }
        }
        private void UpdateParametersFromPitchRollSystem()
        {
            var pitchRollSource = this.pitchRollSource;
            if (pitchRollSource != null)
            {
                // Here configCopy is the calibration's config itself, so the pitch and roll fields
                // are set on it directly, and UpdatePropertiesFrom is then given that same object.
                // The ControlConfig ids are written here rather than in the setter, so a null
                // source leaves them unchanged.
                var configCopy = UsblCalibration.Config;
                ControlConfig.PitchRollVesselDataSource.Id = this.pitchRollSource.Id;
                ControlConfig.PitchRollVesselDataSource.Name = this.pitchRollSource.Name;
                configCopy.PitchRollSystemDataSourceId = pitchRollSource.RawDataId;
                configCopy.PitchRollSystemDataSourceName = pitchRollSource.Name;
                configCopy.PitchCMinusO = pitchRollSource.PitchCMinusO;
                configCopy.RollCMinusO = pitchRollSource.RollCMinusO;
                UsblCalibration.Config.UpdatePropertiesFrom(configCopy);
            }
        }
        public BeaconReference SelectedBeacon
        {
            get { return calibration.SelectedBeacon; }
            set
            {
                calibration.SelectedBeacon = value;
            }
        }


        public bool IsLoggingActive
        {
            get
            {
                return LoggingState == LoggingStates.Running;
            }
        }


        /// <summary>
        /// StepFactory builds named positions around centerPoint from the calibration name and the
        /// control config. Each position is added as a waypoint, and the method returns how many
        /// were added, so an empty result adds nothing and returns 0.
        /// </summary>
        public int GenerateWaypoints(Geographic2D centerPoint, IWaypointService waypointService)
        {
            string calName = calibration.Name;

            int count = 0;
            var locations = StepFactory.GenerateWaypointLocations(calName, ControlConfig, centerPoint);
            foreach ((var name, var location) in locations)
            {
                var wayPoint = new Waypoint(waypointService.FileSyncService);
                wayPoint.Name = name;
                wayPoint.Geographic2D = location;
                waypointService.Add(wayPoint, true);
                ++count;
            }
            return count;
        }

        /// <summary>
        /// Replaces the whole station list in place, then raises StationsReset so listeners can
        /// reload it.
        /// </summary>
        public void ResetStations(IEnumerable<StationData> newStations)
        {
            calibration.StationDataList.Clear();
            calibration.StationDataList.AddRange(newStations);
            NotifyStationsReset();
        }

        public event EventHandler<EventArgs> StationsReset;
        private void NotifyStationsReset()
        {
            {
                if (this.StationsReset != null)
                {
                    this.StationsReset(this, EventArgs.Empty);
                }
            }
        }

        private void ResetDataSources()
        {
            // If no VesselCalc matches VesselCalcId, FirstOrDefault returns null and none of the
            // source setters runs. The sources then keep their earlier values, and the USBL source
            // is not looked up either.
            VesselCalc calculationRef = availableData.AvailableData.VesselCalcs.FirstOrDefault(s => s.Id == ControlConfig.VesselCalcId);

            if (calculationRef != null)
            {
                // Sources are assigned before the USBL source and all look up ids in
                // ControlConfig. If a stored id has no match, FirstOrDefault gives null and the
                // setter skips the update.
                Geographic2DSource = calculationRef.Geographic2D.FirstOrDefault(s => s.Id == ControlConfig.Geographic2DVesselDataSource.Id);
                ElevationSource = calculationRef.Elevation.FirstOrDefault(s => s.Id == ControlConfig.ElevationVesselDataSource.Id);
                HeadingSource = calculationRef.Heading.FirstOrDefault(s => s.Id == ControlConfig.HeadingVesselDataSource.Id);
                PitchRollSource = calculationRef.PitchRoll.FirstOrDefault(s => s.Id == ControlConfig.PitchRollVesselDataSource.Id);
                UsblSystemDataSource = availableData.AvailableData.UsblSources.FirstOrDefault(s => s.Id == ControlConfig.UsblSystemDataSource.Id);
            }
        }

        public void ResetDataObserver()
        {
            // Each call replaces DataObserver with a new one built from the current database id
            // and control config.
            this.DataObserver = this.dataObserverFactory.Create(this.DatabaseId, this.ControlConfig);
        }
        public IUsblCalDataObserver DataObserver { get; set; }
        /// <summary>
        /// Replacing the config re-resolves every data source against it but does not rebuild
        /// DataObserver; ResetDataObserver does that.
        /// </summary>
        public void UpdateConfig(UsblCalControlConfig controlConfig)
        {
            ControlConfig = controlConfig;
            ResetDataSources();
        }
        public void OnLoaded()
        {
            // Sources are resolved again only when FromXElement found a CalculationId. Any
            // exception from the lookup or the setters is written to the trace, and the observer
            // is still rebuilt afterwards.
            if (calculationId != null)
            {
                try
                {
                    ResetDataSources();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message + ex.StackTrace);
                }
            }
            ResetDataObserver();
        }
        /// <summary>
        /// Works in pairs with OnLoaded: the observer is disposed and cleared here and created
        /// again there.
        /// </summary>
        public void UnLoad()
        {
            this.DataObserver.Dispose();
            this.DataObserver = null;
        }

        /// <summary>
        /// True only when a calculation has been assigned through Calculation and ResetDataSources
        /// has resolved a USBL source.
        /// </summary>
        public bool IsRealTime()
        {
            return Calculation != null && UsblSystemDataSource != null;
        }



        public LoggingStates LoggingState => controlDataProvider.LoggingState;
        public StationData CurrentLoggingStation => controlDataProvider.CurrentLoggingStation;
        public string LoggingMessage => controlDataProvider.LoggingMessage;
        /// <summary>
        /// Gray when there is no current station. Orange when AutoStop is on and the station's
        /// epoch count is above AutoStopCount; for example, with AutoStopCount 100, 101 epochs
        /// gives orange and 100 gives red. Red in all other cases. Freezing makes the brush
        /// read-only, so it can be used from other threads.
        /// </summary>
        public SolidColorBrush LoggingBrush
        {
            get
            {
                var color = Colors.Green;
                if (CurrentLoggingStation == null)
                {
                    color = Colors.Gray;
                }
                else if (ControlConfig.AutoStop && CurrentLoggingStation.NumberOfEpochs > ControlConfig.AutoStopCount)
                {
                    color = Colors.Orange;
                }
                else
                {
                    color = Colors.Red;
                }
                var result = new SolidColorBrush(color);
                result.Freeze();
                return result;
            }
        }
        /// <summary>
        /// The calibration is saved only after the provider has started the session; if starting
        /// throws, nothing is saved.
        /// </summary>
        public async Task StartLoggingSession(StationData station)
        {
            await controlDataProvider.StartLoggingSession(station);

            await calibration.SaveAsync();
        }
        public bool CanStartLogging(StationData station)
        {
            return controlDataProvider.CanStartLogging(station);
        }

        /// <summary>
        /// Changed is raised only after the provider has finished stopping, so listeners see the
        /// new state.
        /// </summary>
        public async Task StopLoggingSession(StopLoggingMethod reason)
        {
            await controlDataProvider.StopLoggingSession(reason);
            NotifyChanged();
        }
        public bool CanStopLogging()
        {
            return controlDataProvider.CanStopLogging();
        }




        public event EventHandler<EventArgs> Changed;
        public void NotifyChanged()
        {
            {
                // A handler's exception is swallowed here, but any handlers later in the
                // invocation list are skipped for that raise.
                if (this.Changed != null)
                {
                    try
                    {
                        this.Changed(this, EventArgs.Empty);
                    }
                    catch
                    {
                        // This allows it to fail when disposing
                    }
                }
            }
        }

        public event EventHandler<EventArgs> LoggingStateChanged;
        public void NotifyLoggingStateChanged()
        {
            {
                // Same handling as NotifyChanged: a throwing handler is ignored, but it stops the
                // remaining handlers for this raise.
                if (this.LoggingStateChanged != null)
                {
                    try
                    {
                        this.LoggingStateChanged(this, EventArgs.Empty);
                    }
                    catch
                    {
                        // This allows it to fail when disposing
                    }
                }
            }
        }


        /// <summary>
        /// Disposes only the control data provider; the data observer is released by UnLoad.
        /// </summary>
        public void Dispose()
        {
            controlDataProvider.Dispose();
        }
    }
}
