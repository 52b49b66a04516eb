/*
 * Base class for USBL decoders. It holds the calibration for the USBL head: offset, heading, pitch
 * and roll corrections, and a scale factor, each with its sigma. It saves and loads that
 * calibration as XML and turns decoded sentences into published observations. Subclasses override
 * the virtual Decode overloads and set the protected data-source properties. ProcessUsblData first
 * publishes the uncorrected reading. It then either corrects a Cartesian or polar fix into a
 * UsblObservation with propagated errors, or sends a geographic position and depth to the beacon's
 * sensor. Last, it publishes the sentence. ProcessAdditionalData forwards vessel heading,
 * pitch/roll and heave. While a projected CRS is assigned, this object vetoes that CRS's removal.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Events;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.Acoustics;
using ElleVo.Acoustics.Interfaces;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using ElleVo.IO.Usbl.DataSentences;
using ElleVo.IO.Usbl.LocalizedResources;
using ElleVo.Common.Rotations;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
namespace ElleVo.IO.Usbl.Models
{
    /// <summary>
    /// Shared decode strategy for USBL devices; subclasses override Decode and GetAlarmConfigs and
    /// fill in the data sources they support.
    /// </summary>
    public abstract class UsblDecodeStrategy : DataSentenceStrategy, IAsciiSplitDecodeDataSentence, IHaveAlarms
    {
        /// <summary>
        /// Backing field for ProjectedCrs; keep it behind the property so the Removing subscription
        /// is moved along with the value.
        /// </summary>
        private IProjectedCrs projectedCrs;
        private IBeaconService beaconService;
        private readonly object padLock = new object();
        /// <summary>
        /// Starts from a neutral calibration: zero head offset, empty angles, scale 1 and scalar
        /// sigma 0. ToXElement skips the scale at 1 and the sigma at 0, and FromXElement keeps the
        /// current value for a missing element, so an omitted setting reloads as these values. Data
        /// sources stay null until a subclass sets them.
        /// </summary>
        protected UsblDecodeStrategy(IUniqueName parent, string category,
                                     Type dataSentenceType,
                                     IBeaconService beaconService)
            : base(parent, category, dataSentenceType)
        {
            ProjectedCrs = null;
            UsblHeadSystemOffset = new Engineering3D(Length.FromDistance(0), Length.FromDistance(0), Length.FromDistance(0));
            UsblCalPitchCorrection = Angle.Empty;
            UsblCalRollCorrection = Angle.Empty;
            UsblCalHeadingCorrection = Angle.Empty;
            UsblCalScalarCorrection = 1;
            this.beaconService = beaconService;
            SigmaUsblHeadSystemOffset = new Engineering3D(Length.FromDistance(0), Length.FromDistance(0), Length.FromDistance(0));
            SigmaUsblCalPitchCorrection = Angle.Empty;
            SigmaUsblCalRollCorrection = Angle.Empty;
            SigmaUsblCalHeadingCorrection = Angle.Empty;
            SigmaUsblCalScalarCorrection = 0;

            HeadingDataSource = null;
            PitchRollDataSource = null;
            HeaveDataSource = null;
            UsblDataSource = null;
            RawUsblDataSource = null;
            SelectedTransceiver = 0;
            MessageTimeDataOption = MessageTimeDataOptions.MessageTimeDataNotAvailable;
        }
        /// <summary>
        /// Reads DataSource.Id, so DataSource must be set before saving. Optional settings are
        /// written only when valid or different from the constructor default; the message-time
        /// option, latency and transceiver are always written.
        /// </summary>
        public override XElement ToXElement(XName name)
        {
            XElement result = new XElement(name, new XAttribute("Version", "1.0"), new XAttribute("Id", DataSource.Id), new XAttribute("Name", name));

            // Message time data options.
            result.Add(new XElement("MessageTimeDataOptions", MessageTimeDataOption));

            // Additional configured latency, (the total time delay between the time the sound arrives and when the message is available). 
            result.Add(new XElement("ConfiguredLatency", ConfiguredLatency));

            // Projected coordinate system, working datum.
            if (ProjectedCrs != null) result.Add(new XElement("ProjectedCrs", ProjectedCrs.CrsCode));

            if (UsblHeadSystemOffset.IsValid)
                result.Add(UsblHeadSystemOffset.ToXElement("UsblHeadSystemOffset"));

            if (UsblCalHeadingCorrection.IsValid)
                result.Add(UsblCalHeadingCorrection.ToXElement("UsblCalHeadingCorrection"));

            if (UsblCalPitchCorrection.IsValid)
                result.Add(UsblCalPitchCorrection.ToXElement("UsblCalPitchCorrection"));

            if (UsblCalRollCorrection.IsValid)
                result.Add(UsblCalRollCorrection.ToXElement("UsblCalRollCorrection"));

            // A scale of 1 leaves positions unscaled, so it is left out of the XML.
            if (UsblCalScalarCorrection != 1)
                result.Add(new XElement("UsblCalScalarCorrection", UsblCalScalarCorrection));

            if (SigmaUsblHeadSystemOffset.IsValid)
                result.Add(SigmaUsblHeadSystemOffset.ToXElement("SigmaUsblHeadSystemOffset"));

            if (SigmaUsblCalHeadingCorrection.IsValid)
                result.Add(SigmaUsblCalHeadingCorrection.ToXElement("SigmaUsblCalHeadingCorrection"));

            if (SigmaUsblCalPitchCorrection.IsValid)
                result.Add(SigmaUsblCalPitchCorrection.ToXElement("SigmaUsblCalPitchCorrection"));

            if (SigmaUsblCalRollCorrection.IsValid)
                result.Add(SigmaUsblCalRollCorrection.ToXElement("SigmaUsblCalRollCorrection"));

            if (SigmaUsblCalScalarCorrection != 0)
                result.Add(new XElement("SigmaUsblCalScalarCorrection", SigmaUsblCalScalarCorrection));

            // Always written, so a saved file restores the transceiver instead of falling back to
            // 0.
            result.Add(new XElement("SelectedTransceiver", SelectedTransceiver));
            return result;
        }
        /// <summary>
        /// One outer try covers every setting. If one element fails to parse, the trace is written
        /// and the elements after it are not read, while those already assigned keep their new
        /// values.
        /// </summary>
        public override void FromXElement(XElement xElement)
        {
            try
            {
                // The TimeSpan? cast reads the XML duration format that XElement writes for a
                // TimeSpan, so the value round-trips; a missing element keeps the current latency.
                ConfiguredLatency = (TimeSpan?)xElement.Element("ConfiguredLatency") ?? ConfiguredLatency;
                // The current option is passed as the fallback, so a missing element leaves it
                // unchanged.
                MessageTimeDataOption = xElement.GetElementValue("MessageTimeDataOptions", MessageTimeDataOption);

                SelectedTransceiver = xElement.GetElementValue("SelectedTransceiver", 0);

                // A non-integer value makes this cast throw, which the outer catch handles,
                // skipping the remaining elements.
                int? crsCode = (int?)xElement.Element("ProjectedCrs");
                if (crsCode != null)
                {
                    try
                    {
                        // First throws when no projected system has this code; the inner catch
                        // traces it, keeps the previous CRS and lets loading continue.
                        ProjectedCrs = Geodesy.Instance.ProjectedSystems.First(i => i.CrsCode == crsCode.Value);
                    }
                    catch (Exception ex) 
                    {
                        Trace.WriteLine(string.Format("{0} failed to load CRS: {1}", Name, ex.GetBaseException().Message));
                    }
                }
                else
                {
                    // Unlike the calibration values, a missing CRS element clears the CRS instead
                    // of keeping the current one.
                    ProjectedCrs = null;
                }

                if (xElement.Element("UsblHeadSystemOffset") != null)
                    UsblHeadSystemOffset = new Engineering3D(xElement.Element("UsblHeadSystemOffset"));

                if (xElement.Element("UsblCalHeadingCorrection") != null)
                    UsblCalHeadingCorrection = new Angle(xElement.Element("UsblCalHeadingCorrection"));

                if (xElement.Element("UsblCalPitchCorrection") != null)
                    UsblCalPitchCorrection = new Angle(xElement.Element("UsblCalPitchCorrection"));

                if (xElement.Element("UsblCalRollCorrection") != null)
                    UsblCalRollCorrection = new Angle(xElement.Element("UsblCalRollCorrection"));

                if (xElement.Element("UsblCalScalarCorrection") != null)
                    UsblCalScalarCorrection = ((double?)xElement.Element("UsblCalScalarCorrection")).GetValueOrDefault(1);

                if (xElement.Element("SigmaUsblHeadSystemOffset") != null)
                    SigmaUsblHeadSystemOffset = new Engineering3D(xElement.Element("SigmaUsblHeadSystemOffset"));

                if (xElement.Element("SigmaUsblCalHeadingCorrection") != null)
                    SigmaUsblCalHeadingCorrection = new Angle(xElement.Element("SigmaUsblCalHeadingCorrection"));

                if (xElement.Element("SigmaUsblCalPitchCorrection") != null)
                    SigmaUsblCalPitchCorrection = new Angle(xElement.Element("SigmaUsblCalPitchCorrection"));

                if (xElement.Element("SigmaUsblCalRollCorrection") != null)
                    SigmaUsblCalRollCorrection = new Angle(xElement.Element("SigmaUsblCalRollCorrection"));

                if (xElement.Element("SigmaUsblCalScalarCorrection") != null)
                    SigmaUsblCalScalarCorrection = ((double?)xElement.Element("SigmaUsblCalScalarCorrection")).GetValueOrDefault();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("Failed to load USBL device configuration: {0}", ex.Message));
            }
        }
        /// <summary>
        /// Zero unless loaded or set; it is saved whatever the message-time option is.
        /// </summary>
        public TimeSpan ConfiguredLatency { get; set; }
        public MessageTimeDataOptions MessageTimeDataOption { get; set; }
        /// <summary>
        /// The setter unsubscribes from the old CRS before subscribing to the new one. As a result,
        /// only the CRS currently held is protected from removal, and assigning null releases it.
        /// </summary>
        public IProjectedCrs ProjectedCrs
        {
            get { return projectedCrs; }
            set
            {
                if (projectedCrs != null)
                    projectedCrs.Removing -= OnGeodesyRemoving;

                projectedCrs = value;

                if (projectedCrs != null)
                    projectedCrs.Removing += OnGeodesyRemoving;
            }
        }
        static readonly TimeSpan MaxPositionBufferTimeSpan = TimeSpan.FromSeconds(5);
        public IBeaconService BeaconService
        {
            get { return beaconService; }
        }
        /// <summary>
        /// Null means heading is not forwarded; ProcessAdditionalData checks this before
        /// publishing.
        /// </summary>
        public DataSource<HeadingObservation> HeadingDataSource { get; protected set; }
        public DataSource<PitchRollObservation> PitchRollDataSource { get; protected set; }
        public DataSource<HeaveObservation> HeaveDataSource { get; protected set; }
        /// <summary>
        /// Receives corrected Cartesian or polar fixes; when null, ProcessUsblData falls back to
        /// the beacon-sensor path.
        /// </summary>
        public UsblDataSource UsblDataSource { get; protected set; }
        /// <summary>
        /// Receives every reading before correction; Publish ignores it while null.
        /// </summary>
        public UsblDataSource RawUsblDataSource { get; protected set; }
        public Engineering3D UsblHeadSystemOffset { get; set; }
        public Engineering3D SigmaUsblHeadSystemOffset { get; set; }
        public Angle UsblCalPitchCorrection { get; set; }
        public Angle UsblCalRollCorrection { get; set; }
        public Angle UsblCalHeadingCorrection { get; set; }
        public double UsblCalScalarCorrection { get; set; }
        public Angle SigmaUsblCalPitchCorrection { get; set; }
        public Angle SigmaUsblCalRollCorrection { get; set; }
        public Angle SigmaUsblCalHeadingCorrection { get; set; }
        public double SigmaUsblCalScalarCorrection { get; set; }
        public int SelectedTransceiver { get; set; }
        /// <summary>
        /// Cancels removal of the CRS held by this strategy. It sets a message naming the CRS and
        /// this data source's full name.
        /// </summary>
        void OnGeodesyRemoving(object sender, CancelEventArgs<TraceData> e)
        {
            // Geodesy is used by this device and cannot be removed

            e.Value.Message = string.Format("{0} is used by the {1}.",
                                            projectedCrs.CrsDescription, DataSource.FullName);
            e.Cancel = true;
        }
        /// <summary>
        /// True only for UseMessageTimeData.
        /// </summary>
        public bool UseMessageTimeData { get { return MessageTimeDataOption == MessageTimeDataOptions.UseMessageTimeData; } }
        /// <summary>
        /// True for both UseMessageTimeData and UseConfiguredLatency.
        /// </summary>
        public bool IsMessageTimeDataAvailable { get { return MessageTimeDataOption != MessageTimeDataOptions.MessageTimeDataNotAvailable; } }
        public virtual string MessageTimeLatencyString { get { return Strings.UseMessageTime; } }
        /// <summary>
        /// Prefers the first projected system on the WGS84 geographic 2D CRS. Otherwise it returns
        /// the first projected system of any kind, or null when Geodesy lists none.
        /// </summary>
        public static IProjectedCrs DefaultProjectedCrs
        {
            get
            {
                var firstSystem = Geodesy.Instance.ProjectedSystems.FirstOrDefault(i => i.Geog2DCrsCode == GeodeticConstants.WGS84Geo2DCrsCode);
                if (firstSystem == null)
                {
                    firstSystem = Geodesy.Instance.ProjectedSystems.FirstOrDefault();
                }
                return firstSystem;
            }
        }
        public virtual bool UsesOffsets { get { return true; } }
        public virtual bool UsesProjectedCrs { get { return false; } }
        /// <summary>
        /// Passing true selects UseConfiguredLatency, not UseMessageTimeData, and either call
        /// overwrites whatever option was loaded.
        /// </summary>
        public void SetMessageTimeDataAvailable(bool value)
        {
            if (value)
                MessageTimeDataOption = MessageTimeDataOptions.UseConfiguredLatency;
            else
                MessageTimeDataOption = MessageTimeDataOptions.MessageTimeDataNotAvailable;
        }
        /// <summary>
        /// Returns false unless a subclass overrides it; this overload receives the message already
        /// split into fields.
        /// </summary>
        public virtual bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            return false;
        }
        /// <summary>
        /// Returns false unless a subclass overrides it; this overload receives only the raw bytes.
        /// </summary>
        public virtual bool Decode(TimeSpan systemTime, byte[] data)
        {
            return false;
        }
        /// <summary>
        /// ProjectedCrs must be set for geographic and UTM data, because both branches call it
        /// without a null check. Whatever branch runs, the raw observation is published first and
        /// the sentence last.
        /// </summary>
        public void ProcessUsblData(UsblDataSentence dataSentence)
        {
            UsblData usblData = dataSentence.UsblData;

            UsblReference reference = default(UsblReference);

            // Publish the raw data sentence. 
            PublishRawData(dataSentence);

            Length depth = Length.Invalid;
            Geographic2D geographicPosition = null;
            Engineering3D position = null;
            // The 5 m defaults apply when the sentence does not implement IHaveExpectedAccuracy;
            // otherwise all three accuracies take its single expected value.
            Length horDataSourceAccuracy = Length.FromMetres(5);
            Length verDataSourceAccuracy = Length.FromMetres(5);
            Length posAccuracy = Length.FromMetres(5);
            if (dataSentence is IHaveExpectedAccuracy)
            {
                horDataSourceAccuracy = (dataSentence as IHaveExpectedAccuracy).ExpectedAccuracy;
                verDataSourceAccuracy = (dataSentence as IHaveExpectedAccuracy).ExpectedAccuracy;
                posAccuracy = (dataSentence as IHaveExpectedAccuracy).ExpectedAccuracy;
            }

            // Extract the data depending on the UsblCoordinateSystem.
            // If lat/long data.
            if (usblData.UsblCoordinateSystem == UsblData.UsblCoordinateSystems.GeographicRadians || usblData.UsblCoordinateSystem == UsblData.UsblCoordinateSystems.GeographicDegrees)
            {
                // Converts the decoded latitude/longitude into the working datum of ProjectedCrs.
                geographicPosition = ProjectedCrs.ToWorking(usblData.Geographic2D);

                if (geographicPosition.IsValid)
                {
                    depth = usblData.Depth;

                    // The head's Z offset is added to the reported depth, and Inverse is applied
                    // to the result before it is published as an elevation. Depth validity is not
                    // checked in this branch, so an invalid depth is skipped at publish time.
                    depth = depth.Add(UsblHeadSystemOffset.Z);
                    depth = depth.Inverse();

                    // Root-sum-square with the head Z-offset sigma: an accuracy of 3 m and a sigma
                    // of 4 m give sqrt(9 + 16) = 5 m.
                    posAccuracy = posAccuracy.Squared() + SigmaUsblHeadSystemOffset.Z.Squared();
                    posAccuracy = posAccuracy.SquareRoot();
                }
            }
            // If UTM data.
            else if (usblData.UsblCoordinateSystem == UsblData.UsblCoordinateSystems.UTM)
            {
                // UTM needs both a valid grid position and a valid depth. The grid point is
                // converted to geographic through ProjectedCrs and then into the working datum.
                if (usblData.Projected2D.IsValid)
                {
                    depth = usblData.Depth;
                    if (depth.IsValid)
                    {
                        geographicPosition = ProjectedCrs.ToWorking(ProjectedCrs.GridToGeo(usblData.Projected2D));

                        depth = usblData.Depth;
                        depth = depth.Add(UsblHeadSystemOffset.Z);
                        depth = depth.Inverse();

                        posAccuracy = posAccuracy.Squared() + SigmaUsblHeadSystemOffset.Z.Squared();
                        posAccuracy = posAccuracy.SquareRoot();
                    }
                }
            }
            // If Cartesian or polar data.
            else if ((usblData.UsblCoordinateSystem == UsblData.UsblCoordinateSystems.Cartesian) ||
                     (usblData.UsblCoordinateSystem == UsblData.UsblCoordinateSystems.Polar))
            {

                // A Cartesian or polar fix is built only when X, Y and Z are all valid; otherwise
                // position stays null and nothing is published as a UsblObservation.
                if (usblData.X.IsValid)
                {
                    if (usblData.Y.IsValid)
                    {
                        if (usblData.Z.IsValid)
                        {
                            position = new Engineering3D(usblData.X, usblData.Y, usblData.Z);

                            // Calibration is applied only when the reported reference equals the
                            // default UsblReference. Any other reference is published as measured,
                            // with the accuracies set above.
                            reference = usblData.UsblReference;

                            // Undistort the target position measurements.

                            if (reference == default(UsblReference))
                            {
                                // Calculate the PropagateUSbl errors.

                                Engineering3D error = UsblCalErrorPropagation.PropagateUSblCalcErrors(position,
                                    UsblHeadSystemOffset,
                                    UsblCalScalarCorrection,
                                    UsblCalPitchCorrection,
                                    UsblCalRollCorrection,
                                    UsblCalHeadingCorrection,
                                    new Engineering3D(horDataSourceAccuracy, verDataSourceAccuracy, posAccuracy),
                                    SigmaUsblHeadSystemOffset,
                                    SigmaUsblCalScalarCorrection,
                                    SigmaUsblCalPitchCorrection,
                                    SigmaUsblCalRollCorrection,
                                    SigmaUsblCalHeadingCorrection);

                                // Transculate centering the x&y measurements.
                                // Description : Moves a point relative to the USbl head to 
                                // a reference frame centered at the USbl head position,
                                // without rotating.

                                position.X = (position.X.Subtract(UsblHeadSystemOffset.X)).Multiply(UsblCalScalarCorrection);
                                // X and Y have the head offset subtracted and are then scaled. For
                                // example, X of 10 m, an offset of 0.5 m and a scale of 1.02 give
                                // 9.5 × 1.02 = 9.69 m.
                                position.Y = (position.Y.Subtract(UsblHeadSystemOffset.Y)).Multiply(UsblCalScalarCorrection);
                                // Z is handled with the opposite sign to X and Y: the offset is
                                // added, then Inverse is applied, then the scale.
                                position.Z = (position.Z.Add(UsblHeadSystemOffset.Z)).Inverse().Multiply(UsblCalScalarCorrection);

                                // Flip the heading correction so the yaw is applied as a clockwise rotation.

                                position = new Rotation3D(UsblCalHeadingCorrection.Multiply(-1),
                                                          UsblCalPitchCorrection,
                                                          UsblCalRollCorrection).TranslateEngineering3D(position);

                                // The heading, pitch and roll rotation runs between this call and
                                // the Inverse applied to Z before it.
                                position.Z = position.Z.Inverse();

                                // Publish the CalcErrors to the variables used to write the current solution.

                                horDataSourceAccuracy = error.X;
                                // The propagated errors were computed from the position before
                                // these corrections; they replace the accuracy estimates for the
                                // published observation.
                                verDataSourceAccuracy = error.Y;
                                posAccuracy = error.Z;
                            }
                        }
                    }
                }
            }

            // With a Cartesian fix but no UsblDataSource, the else branch runs. There,
            // geographicPosition is null and depth is invalid, so nothing is published.
            if (position != null && UsblDataSource != null)
            {
                UsblObservation usblObservation = new UsblObservation(dataSentence.ActualSystemTime,
                                                                       dataSentence.Id, position,
                                                                       horDataSourceAccuracy,
                                                                       verDataSourceAccuracy,
                                                                       posAccuracy)
                {
                    UsblReference = reference
                };

                Publish<UsblObservation>(UsblDataSource, usblObservation);
            }
            else
            {
                // Geographic and depth results go to the sensor that BeaconService finds for the
                // sentence Id; no sensor means nothing is published here.
                IUsblSensor usblSensor = BeaconService.FindUsblSensor(dataSentence.Id);
                if (usblSensor != null)
                {
                    if (geographicPosition != null && geographicPosition.IsValid)
                    {
                        Geographic2DObservation geo2dObs = new Geographic2DObservation(
                            dataSentence.ActualSystemTime,
                            geographicPosition,
                            verDataSourceAccuracy,
                            horDataSourceAccuracy);

                        usblSensor.Publish(geo2dObs);
                    }
                    if (depth.IsValid)
                    {
                        // The elevation uses posAccuracy, which for geographic and UTM data
                        // already includes the head Z-offset sigma.
                        ElevationObservation elevationObs = new ElevationObservation(
                            dataSentence.ActualSystemTime, depth,
                            posAccuracy);
                        usblSensor.Publish(elevationObs);
                    }
                }
            }
            // ProcessUsblData publishes the sentence itself, so observations added to it by
            // ProcessAdditionalData ride along only if that call came first.
            DataSource.PublishDataSentence(dataSentence);
        }
        /// <summary>
        /// Publishes the reading exactly as decoded, with no calibration applied.
        /// </summary>
        public void PublishRawData(UsblDataSentence dataSentence)
        {
            UsblData usblData = dataSentence.UsblData;
            Length accuracy = usblData.ExpectedAccuracy;
            // When the device gives no expected accuracy above Length.Empty, 0.5 % of the range is
            // used: a 200 m range gives 1 m on all three axes.
            if (usblData.ExpectedAccuracy <= Length.Empty)
                accuracy = Length.FromMetres(usblData.Range.Metres * 0.005);

            UsblObservation usblObservation = new UsblObservation(dataSentence.ActualSystemTime,
                                                                   dataSentence.Id,
                                                                   new Engineering3D(usblData.X, usblData.Y, usblData.Z),
                                                                   accuracy,
                                                                   accuracy,
                                                                   accuracy) { UsblReference = usblData.UsblReference };
            Publish<UsblObservation>(RawUsblDataSource, usblObservation);
        }
        /// <summary>
        /// Each vessel value is published only when it is valid and its data source is set. Each
        /// published observation is also added to the sentence's Observations. Leave
        /// publishDataSentence false when ProcessUsblData also runs for this sentence, since that
        /// method publishes the sentence as well.
        /// </summary>
        public void ProcessAdditionalData(UsblDataSentence dataSentence, bool publishDataSentence = false)
        {
            UsblData usblData = dataSentence.UsblData;
            // Vessel Heading.
            if (usblData.VesselHeading.IsValid)
            {
                if (HeadingDataSource != null)
                {
                    HeadingObservation observation = new HeadingObservation(dataSentence.ActualSystemTime, usblData.VesselHeading);
                    Publish<HeadingObservation>(HeadingDataSource, observation);

                    dataSentence.Observations.Add(observation);
                }
            }

            // Vessel Pitch and Roll.
            if (usblData.VesselPitch.IsValid)
            {
                // Pitch and roll travel as one observation, so both must be valid.
                if (usblData.VesselRoll.IsValid)
                {
                    if (PitchRollDataSource != null)
                    {
                        PitchRollObservation observation = new PitchRollObservation(dataSentence.ActualSystemTime,
                                                                                    usblData.VesselPitch,
                                                                                    usblData.VesselRoll);
                        Publish<PitchRollObservation>(PitchRollDataSource, observation);

                        dataSentence.Observations.Add(observation);
                    }
                }
            }

            // Vessel Heave.
            if (usblData.VesselHeave.IsValid)
            {
                if (HeaveDataSource != null)
                {
                    HeaveObservation observation = new HeaveObservation(dataSentence.ActualSystemTime, usblData.VesselHeave);
                    Publish<HeaveObservation>(HeaveDataSource, observation);

                    dataSentence.Observations.Add(observation);
                }
            }
            if (publishDataSentence) DataSource.PublishDataSentence(dataSentence);
        }
        /// <summary>
        /// Publishes the observation when both the data source and the observation are set.
        /// </summary>
        public static void Publish<T>(DataSource<T> dataSource, T obs)
            where T : Observation
        {
            if (dataSource != null && obs != null)
            {
                dataSource.Publish(obs);
            }
        }
        /// <summary>
        /// Clearing ProjectedCrs drops the Removing handler, so the CRS can be removed once this
        /// strategy is gone.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            ProjectedCrs = null;
        }
        /// <summary>
        /// Does nothing without a service or DataSource; the base GetAlarmConfigs list is empty, so
        /// only subclasses add alarms.
        /// </summary>
        public virtual void AddAlarms(ICommonAlarmService service)
        {
            List<EmbeddedAlarmConfig> list = GetAlarmConfigs();
            if (service == null) return;
            if (DataSource == null) return;

            foreach (EmbeddedAlarmConfig eac in list)
            {
                service.AddEmbedded(eac);
            }
        }
        /// <summary>
        /// Removes every configured alarm by Id and then the embedded entry keyed by the data
        /// source Id.
        /// </summary>
        public virtual void RemoveAlarms(ICommonAlarmService service)
        {
            if (service == null) return;
            List<EmbeddedAlarmConfig> list = GetAlarmConfigs();
            foreach (EmbeddedAlarmConfig eac in list)
            {
                service.RemoveEmbedded(eac.Id);
            }

            service.RemoveEmbedded(DataSource.Id);
        }
        protected virtual List<EmbeddedAlarmConfig> GetAlarmConfigs()
        {
            return new List<EmbeddedAlarmConfig>();
        }
        /// <summary>
        /// XElement writes enum content by member name, so renaming a member changes what
        /// ToXElement saves.
        /// </summary>
        public enum MessageTimeDataOptions
        {
            MessageTimeDataNotAvailable = 0,
            UseMessageTimeData = 1,
            UseConfiguredLatency = 2,
        }
    }
}
