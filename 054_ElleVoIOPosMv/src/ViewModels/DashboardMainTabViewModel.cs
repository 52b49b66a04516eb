/*
 * Turns decoded Group 10 and Group 29 status records into bindable dashboard content. Group 10
 * drives a fixed set of flag items, each built in the constructor from a predicate over one
 * record. Each item is placed both in a private list and in one of six public display collections.
 * Group 29 fills eleven label/value rows under a MarineSTAR panel whose visibility follows the
 * data. The Update methods push new values and the Clear methods put every item back to its
 * no-data state, so a caller pairs them as data arrives or stops.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using ElleVo.Common.ViewModel;
using ElleVo.IO.PosMv.Models;
using Double = System.Double;

namespace ElleVo.IO.PosMv.ViewModels
{
    /// <summary>
    /// Display content is fixed when the object is built: no method adds or removes items from the
    /// public collections afterwards, so bindings can attach once and only see value changes.
    /// </summary>
    class DashboardMainTabViewModel : BindableObject
    {
        #region Public Proprierties
        /// <summary>
        /// Primary GNSS fault flags; the six flag collections are filled only by the constructor,
        /// and the order of the Add calls there is the order they appear in.
        /// </summary>
        public ObservableCollection<FlagItem> PrimaryGnss { get; } = new ObservableCollection<FlagItem>();
        public ObservableCollection<FlagItem> HeadingAlignment { get; } = new ObservableCollection<FlagItem>();
        public ObservableCollection<FlagItem> AlgorithmStatus { get; } = new ObservableCollection<FlagItem>();
        public ObservableCollection<FlagItem> SecondaryGnss { get; } = new ObservableCollection<FlagItem>();
        /// <summary>
        /// Holds correction-source indicators rather than faults; its predicates test
        /// GeneralStatusC bits that report which correction stream is in use.
        /// </summary>
        public ObservableCollection<FlagItem> GnssCorrectionInUse { get; } = new ObservableCollection<FlagItem>();
        public ObservableCollection<FlagItem> Imu { get; } = new ObservableCollection<FlagItem>();

        /// <summary>
        /// Rows of the MarineSTAR panel, filled from the private DisplayItem fields below so that
        /// UpdateGroup29 can write each row by field name without searching the collection.
        /// </summary>
        public ObservableCollection<DisplayItem> MarineSTARStatus { get; } = new ObservableCollection<DisplayItem>();

        /// <summary>
        /// Backing field, set to Collapsed by the constructor so the panel stays hidden until a
        /// Group 29 record has been received.
        /// </summary>
        private Visibility marineStarVisibility;
        public Visibility MarineStarVisibility
        {
            get => marineStarVisibility;
            set {
                // Returning early on an unchanged value means repeated updates with the same
                // visibility raise no PropertyChanged event.
                if (marineStarVisibility == value) return;
                marineStarVisibility = value;
                NotifyOfPropertyChange(nameof(MarineStarVisibility));
            } 
        }

        /// <summary>
        /// Created with the "--" placeholder, which ClearGroup10 writes back, so the cleared text
        /// matches what is shown before any data arrives.
        /// </summary>
        public DisplayItem BadImuFrames { get; } = new DisplayItem { Title = "Bad IMU Frames", Data = "--" };

        #endregion

        #region Private Fields
        /// <summary>
        /// Every Group 10 flag item is also added here; UpdateGroup10 and ClearGroup10 walk this
        /// one list instead of the six display collections. An item added to a collection but not
        /// to this list would never be updated.
        /// </summary>
        private readonly List<FlagItem<Group10>> group10FlagItems = new List<FlagItem<Group10>>();

        /// <summary>
        /// The eleven MarineSTAR rows all start as "--", the same text ClearGroup29 restores.
        /// </summary>
        private readonly DisplayItem status = new DisplayItem { Title = "Status", Data = "--" };
        private readonly DisplayItem frequency = new DisplayItem { Title = "Frequency", Data = "--" };
        private readonly DisplayItem bitRate = new DisplayItem { Title = "Bit Rate", Data = "--" };
        private readonly DisplayItem snr = new DisplayItem { Title = "SNR", Data = "--" };
        private readonly DisplayItem libraryActiveFlag = new DisplayItem { Title = "Library Active Flag", Data = "--" };
        private readonly DisplayItem engineModeUsedByLibrary = new DisplayItem { Title = "Engine Modes Used by Library", Data = "--" };
        private readonly DisplayItem subscriptionStart = new DisplayItem { Title = "Subscription Start (m/d/y)", Data = "--" };
        private readonly DisplayItem subscriptionExpires = new DisplayItem { Title = "Subscription Expires", Data = "--" };
        private readonly DisplayItem subscribedEngineMode = new DisplayItem { Title = "Subscribed Engine Mode", Data = "--" };
        private readonly DisplayItem receiverOperationMode = new DisplayItem { Title = "Receiver Operation Mode", Data = "--" };
        private readonly DisplayItem marineStarOperationMode = new DisplayItem { Title = "Marinestar Operation Mode", Data = "--" };
        #endregion

        #region Construction
        /// <summary>
        /// Builds every flag item with its test and title, then fills the MarineSTAR rows. The
        /// panel is hidden first so the initial state matches ClearGroup29.
        /// </summary>
        public DashboardMainTabViewModel()
        {
            this.MarineStarVisibility = Visibility.Collapsed;

            // Each FlagItem<Group10> is given a predicate over a Group10 record; most test one bit
            // in one of the FDIR level or general status enums with HasFlag.
            var notNavigationMode = new FlagItem<Group10>(g =>
                g.FDIRLevel1Status.HasFlag(FDIRLevel1Status.PrimaryGPSNotInNavigationMode))
            { Title = "Not in Navigation Mode" };
            group10FlagItems.Add(notNavigationMode);
            PrimaryGnss.Add(notNavigationMode);

            var notAvailForAlignment = new FlagItem<Group10>(g =>
                g.FDIRLevel1Status.HasFlag(FDIRLevel1Status.PrimaryGPSNotAvailableForAlignment))
            { Title = "Primary GPS Not Available for Alignment" };
            group10FlagItems.Add(notAvailForAlignment);
            PrimaryGnss.Add(notAvailForAlignment);

            var dataGap = new FlagItem<Group10>(g =>
                g.FDIRLevel1Status.HasFlag(FDIRLevel1Status.PrimaryDataGap))
            { Title = "GNSS Data Gap" };
            group10FlagItems.Add(dataGap);
            PrimaryGnss.Add(dataGap);

            var ppsTimeGap = new FlagItem<Group10>(g =>
                g.FDIRLevel1Status.HasFlag(FDIRLevel1Status.PrimaryGPSPPSTimeGap))
            { Title = "PPS Time Gap" };
            group10FlagItems.Add(ppsTimeGap);
            PrimaryGnss.Add(ppsTimeGap);

            // The Level 2 bits tested here report limits being exceeded, as opposed to the Level 1
            // data-gap bits tested by the items above.
            var positionExceedsLimits = new FlagItem<Group10>(g =>
                g.FDIRLevel2Status.HasFlag(FDIRLevel2Status.PrimaryGPSPositionErrorExceedsMax))
            { Title = "Position Exceeds Limits" };
            group10FlagItems.Add(positionExceedsLimits);
            PrimaryGnss.Add(positionExceedsLimits);

            var velocityExceedsLimits = new FlagItem<Group10>(g =>
                g.FDIRLevel2Status.HasFlag(FDIRLevel2Status.PrimaryGPSVelocityExceedsMax))
            { Title = "Velocity Exceeds Limits" };
            group10FlagItems.Add(velocityExceedsLimits);
            PrimaryGnss.Add(velocityExceedsLimits);

            var brokenGnssLeverArm = new FlagItem<Group10>(g =>
                g.FDIRLevel5Status.HasFlag(FDIRLevel5Status.ExcessivePrimaryGPSLeverArmError))
            { Title = "Bad GNSS Lever Arm" };
            group10FlagItems.Add(brokenGnssLeverArm);
            PrimaryGnss.Add(brokenGnssLeverArm);


            // The HeadingAlignment group collects GAMS and IIN items whose bits come from FDIR
            // Levels 1, 4 and 5 and from GeneralStatusB.
            var gamsAmbiguity = new FlagItem<Group10>(g =>
                g.FDIRLevel1Status.HasFlag(FDIRLevel1Status.GAMSAmbiguityResolutionFailed))
            { Title = "Ambiguity Resolution Failed" };
            group10FlagItems.Add(gamsAmbiguity);
            HeadingAlignment.Add(gamsAmbiguity);

            var navAlignedHeadingReject = new FlagItem<Group10>(g =>
                g.FDIRLevel4Status.HasFlag(FDIRLevel4Status.GAMSHeadingRejected))
            { Title = "Nav/Aligned Heading Rejected" };
            group10FlagItems.Add(navAlignedHeadingReject);
            HeadingAlignment.Add(navAlignedHeadingReject);

            var navAlignedHeadingError = new FlagItem<Group10>(g =>
                g.FDIRLevel5Status.HasFlag(FDIRLevel5Status.ExcessiveGAMSHeadingOffset))
            { Title = "Heading Offset Exceeds Limits" };
            group10FlagItems.Add(navAlignedHeadingError);
            HeadingAlignment.Add(navAlignedHeadingError);

            var primaryGnssObservableDataGap = new FlagItem<Group10>(g =>
                g.FDIRLevel1Status.HasFlag(FDIRLevel1Status.PrimaryGPSObservableDataGap))
            { Title = "Pri. GNSS Raw Observable Data Gap" };
            group10FlagItems.Add(primaryGnssObservableDataGap);
            HeadingAlignment.Add(primaryGnssObservableDataGap);

            var secondaryGnssObservableDataGap = new FlagItem<Group10>(g =>
                g.FDIRLevel1Status.HasFlag(FDIRLevel1Status.SecondaryGPSObservableDataGap))
            { Title = "Sec. GNSS Raw Ovservable Data Gap" };
            group10FlagItems.Add(secondaryGnssObservableDataGap);
            HeadingAlignment.Add(secondaryGnssObservableDataGap);

            var ephemerisGap = new FlagItem<Group10>(g =>
                g.FDIRLevel1Status.HasFlag(FDIRLevel1Status.PrimaryEphemerisDataGap))
            { Title = "Ephemeris Data Gap" };
            group10FlagItems.Add(ephemerisGap);
            HeadingAlignment.Add(ephemerisGap);


            // Unlike the other predicates, this one is negated: it is true when
            // GAMSInstallationParametersValid is not set in GeneralStatusB and false when it is
            // set.
            var gamsInstallError = new FlagItem<Group10>(g =>
                !g.GeneralStatusB.HasFlag(GeneralStatusB.GAMSInstallationParametersValid))
            { Title = "Valid Installation Parameters" };
            group10FlagItems.Add(gamsInstallError);
            HeadingAlignment.Add(gamsInstallError);


            var iinWlAmbiguityError = new FlagItem<Group10>(g =>
                g.FDIRLevel1Status.HasFlag(FDIRLevel1Status.IINWLAmbiguityError))
            { Title = "IIN Wide Lane Ambiguity Error" };
            group10FlagItems.Add(iinWlAmbiguityError);
            HeadingAlignment.Add(iinWlAmbiguityError);

            var iinNlAmbiguityError = new FlagItem<Group10>(g =>
                g.FDIRLevel1Status.HasFlag(FDIRLevel1Status.IINNLAmbiguityError))
            { Title = "IIN Narrow Lane Ambiguity Error" };
            group10FlagItems.Add(iinNlAmbiguityError);
            HeadingAlignment.Add(iinNlAmbiguityError);


            // AlgorithmStatus gathers rejection and limit bits from FDIR Levels 1, 2, 4 and 5 into
            // a single list.
            var navSpeedExceedsLimit = new FlagItem<Group10>(g =>
                g.FDIRLevel2Status.HasFlag(FDIRLevel2Status.InertialSpeedExceedsMax))
            { Title = "Nav Speeds Exceeds Limits" };
            group10FlagItems.Add(navSpeedExceedsLimit);
            AlgorithmStatus.Add(navSpeedExceedsLimit);

            var gnssPositionRejected = new FlagItem<Group10>(g =>
                g.FDIRLevel4Status.HasFlag(FDIRLevel4Status.PrimaryGPSPositionRejected))
            { Title = "Nav/GNSS Position Rejected" };
            group10FlagItems.Add(gnssPositionRejected);
            AlgorithmStatus.Add(gnssPositionRejected);

            var gnssVelocityRejected = new FlagItem<Group10>(g =>
                g.FDIRLevel4Status.HasFlag(FDIRLevel4Status.PrimaryGPSVelocityRejected))
            { Title = "Nav/GNSS Velocity Rejected" };
            group10FlagItems.Add(gnssVelocityRejected);
            AlgorithmStatus.Add(gnssVelocityRejected);

            var gnssAuxPositionRejected = new FlagItem<Group10>(g =>
                g.FDIRLevel4Status.HasFlag(FDIRLevel4Status.AuxiliaryGPSDataRejected))
            { Title = "Aux. GNSS Position Rejected" };
            group10FlagItems.Add(gnssAuxPositionRejected);
            AlgorithmStatus.Add(gnssAuxPositionRejected);


            var gnssRawObservablesRejected = new FlagItem<Group10>(g =>
                g.FDIRLevel4Status.HasFlag(FDIRLevel4Status.PrimaryGPSObservablesRejected))
            { Title = "Pri. GNSS Observable Rejected" };
            group10FlagItems.Add(gnssRawObservablesRejected);
            AlgorithmStatus.Add(gnssRawObservablesRejected);

            var integerConfigMissmatch = new FlagItem<Group10>(g =>
                g.FDIRLevel1Status.HasFlag(FDIRLevel1Status.IINConfigurationMismatchFailure))
            { Title = "IIN Configuration Mismatch" };
            group10FlagItems.Add(integerConfigMissmatch);
            AlgorithmStatus.Add(integerConfigMissmatch);

            var positionRmsFailed = new FlagItem<Group10>(g =>
                g.FDIRLevel5Status.HasFlag(FDIRLevel5Status.ExcessivePOSPositionErrorRMS))
            { Title = "Position RMS Failed" };
            group10FlagItems.Add(positionRmsFailed);
            AlgorithmStatus.Add(positionRmsFailed);


            // Shares its title with the primary data-gap item; the two are told apart only by
            // sitting in different collections, and this one tests SecondaryGPSDataGap.
            var secDataGap = new FlagItem<Group10>(g =>
                g.FDIRLevel1Status.HasFlag(FDIRLevel1Status.SecondaryGPSDataGap))
            { Title = "GNSS Data Gap" };
            group10FlagItems.Add(secDataGap);
            SecondaryGnss.Add(secDataGap);


            // Each correction predicate tests one GeneralStatusC bit, so several correction items
            // can be true at the same time if the record sets several bits.
            var rtkInUse = new FlagItem<Group10>(g => g.GeneralStatusC.HasFlag(GeneralStatusC.RTCMRTKMessagesInUse))
            { Title = "RTCM RTK" };
            group10FlagItems.Add(rtkInUse);
            GnssCorrectionInUse.Add(rtkInUse);

            var diffCorrInUse = new FlagItem<Group10>(g => g.GeneralStatusC.HasFlag(GeneralStatusC.RTCMDifferentialCorrectionsInUse))
                { Title = "RTCM Diff." };
            group10FlagItems.Add(diffCorrInUse);
            GnssCorrectionInUse.Add(diffCorrInUse);

            var rtcaRtkInUse = new FlagItem<Group10>(g =>
                    g.GeneralStatusC.HasFlag(GeneralStatusC.RTCARTKMessagesInUse))
            { Title = "RTCA RTK" };
            group10FlagItems.Add(rtcaRtkInUse);
            GnssCorrectionInUse.Add(rtcaRtkInUse);

            var cmrRtkInUse = new FlagItem<Group10>(g =>
                    g.GeneralStatusC.HasFlag(GeneralStatusC.CMRRTKMessagesInUse))
            { Title = "CMR RTK" };
            group10FlagItems.Add(cmrRtkInUse);
            GnssCorrectionInUse.Add(cmrRtkInUse);


            var badChecksum = new FlagItem<Group10>(g =>
                g.FDIRLevel1Status.HasFlag(FDIRLevel1Status.IMUPOSChecksumError))
            { Title = "IMU Checksum Error" };
            group10FlagItems.Add(badChecksum);
            Imu.Add(badChecksum);

            var excessFailures = new FlagItem<Group10>(g =>
                g.FDIRLevel1Status.HasFlag(FDIRLevel1Status.SuccessiveIMUFailures))
            { Title = "Excessive IMU Failures" };
            group10FlagItems.Add(excessFailures);
            Imu.Add(excessFailures);

            // One row covers all three axes: the predicate is true if any of the X, Y or Z
            // accelerometer failure bits is set. For example, a record with only
            // YAccelerometerFailure set makes it true, and one with none of the three makes it
            // false.
            var accelBiasError = new FlagItem<Group10>(g => g.FDIRLevel5Status.HasFlag(FDIRLevel5Status.XAccelerometerFailure)
                                                            || g.FDIRLevel5Status.HasFlag(FDIRLevel5Status.YAccelerometerFailure)
                                                            || g.FDIRLevel5Status.HasFlag(FDIRLevel5Status.ZAccelerometerFailure))
            { Title = "Accelerometer Bias Error" };
            group10FlagItems.Add(accelBiasError);
            Imu.Add(accelBiasError);

            // Same any-axis rule for the gyros: true when at least one of the X, Y and Z gyro
            // failure bits is set.
            var gyroBiasError = new FlagItem<Group10>(g => g.FDIRLevel5Status.HasFlag(FDIRLevel5Status.XGyroFailure)
                                                            || g.FDIRLevel5Status.HasFlag(FDIRLevel5Status.YGyroFailure)
                                                            || g.FDIRLevel5Status.HasFlag(FDIRLevel5Status.ZGyroFailure))
            { Title = "Gyro Bias Error" };
            group10FlagItems.Add(gyroBiasError);
            Imu.Add(gyroBiasError);


            // The order of these Add calls sets the row order in the panel; the fields themselves
            // carry no position.
            MarineSTARStatus.Add(this.status);
            MarineSTARStatus.Add(this.frequency);
            MarineSTARStatus.Add(this.bitRate);
            MarineSTARStatus.Add(this.snr);
            MarineSTARStatus.Add(this.libraryActiveFlag);
            MarineSTARStatus.Add(this.engineModeUsedByLibrary);
            MarineSTARStatus.Add(this.subscriptionStart);
            MarineSTARStatus.Add(this.subscriptionExpires);
            MarineSTARStatus.Add(this.subscribedEngineMode);
            MarineSTARStatus.Add(this.receiverOperationMode);
            MarineSTARStatus.Add(this.marineStarOperationMode);

        }
        #endregion

        #region Group10 methods
        /// <summary>
        /// Hands the same record to every flag item in group10FlagItems, then shows the bad IMU
        /// frame count. It can be called repeatedly, and each call re-evaluates all items against
        /// the newest record.
        /// </summary>
        public void UpdateGroup10(Group10 group10)
        {
            foreach (var eventStatus in this.group10FlagItems)
            {
                eventStatus.Update(group10);
            }

            // The count comes from GetNumberOfBadIMUFrames and is shown as its ToString text with
            // no unit, replacing the "--" placeholder.
            this.BadImuFrames.Data = group10.GetNumberOfBadIMUFrames().ToString();

        }

        /// <summary>
        /// Resets Group 10 output without a record: the flag items are not re-evaluated, only given
        /// the no-data image, so their predicates are not run again until the next UpdateGroup10.
        /// </summary>
        public void ClearGroup10()
        {
            foreach (var eventStatus in this.group10FlagItems)
            {
                // Sets Image directly on each item, so the no-data look stays in place until an
                // Update call replaces it.
                eventStatus.Image = Images.NoDataStatusImage;
            }

            this.BadImuFrames.Data = "--";

        }
        #endregion

        #region Group29 Methods
        /// <summary>
        /// Shows the MarineSTAR panel and rewrites all eleven rows from one record. Numeric fields
        /// get unit suffixes appended to their default string form, and enum fields are shown by
        /// passing their name text through Utils.FormatFlagNames.
        /// </summary>
        public void UpdateGroup29(Group29 group29)
        {
            // Only the first record after a clear changes visibility; on later calls the check
            // fails and no property change is raised.
            if (this.MarineStarVisibility == Visibility.Collapsed)
                this.MarineStarVisibility = Visibility.Visible;

            this.status.Data = Utils.FormatFlagNames(group29.MarineSTARRTXStatus.ToString());
            // String concatenation uses the value's default text; a frequency of 1545 gives "1545
            // MHz", a rate of 600 gives "600 bits/s".
            this.frequency.Data = group29.SatelliteFrequency + " MHz";
            this.bitRate.Data = group29.DataTransferRate + " bits/s";
            this.snr.Data = group29.SateliteSNR + " dB-Hz";
            this.libraryActiveFlag.Data = Utils.FormatFlagNames(group29.LibraryActiveFlag.ToString());
            this.engineModeUsedByLibrary.Data = Utils.FormatFlagNames(group29.LibraryEngineMode.ToString());

            // The date is assembled from three separate month, day and year fields in
            // month/day/year order, matching the "(m/d/y)" in the row title. No padding is added,
            // so single-digit months and days appear as one digit.
            this.subscriptionStart.Data = $"{group29.SubscriptionStartMonth}/{group29.SubscriptionStartDay}/{group29.SubscriptionStartYear}";
            // The expiry date uses the same month/day/year order as the start date, although its
            // row title does not state the format.
            this.subscriptionExpires.Data = $"{group29.SubscriptionEndMonth}/{group29.SubscriptionEndDay}/{group29.SubscriptionEndYear}";
            this.subscribedEngineMode.Data = Utils.FormatFlagNames(group29.SubscribedEngineMode.ToString());

            // The receiver and MarineSTAR operation modes are read from separate record fields, so
            // they fill two independent rows.
            this.receiverOperationMode.Data = Utils.FormatFlagNames(group29.RecevierOperationMode.ToString());
            this.marineStarOperationMode.Data = Utils.FormatFlagNames(group29.MarineSTAROperationMode.ToString());
        }

        /// <summary>
        /// Counterpart of UpdateGroup29: it hides the panel and sets all eleven rows back to "--".
        /// A later UpdateGroup29 therefore starts from the same state as a freshly built object.
        /// </summary>
        public void ClearGroup29()
        {
            // Mirrors the check in UpdateGroup29, so clearing an already hidden panel raises no
            // change notification.
            if (this.MarineStarVisibility == Visibility.Visible)
                this.MarineStarVisibility = Visibility.Collapsed;

            // Every row written by UpdateGroup29 is reset here; a row added to the update but not
            // to this list would keep stale text after a clear.
            this.status.Data = "--";
            this.frequency.Data = "--";
            this.bitRate.Data = "--";
            this.snr.Data = "--";
            this.libraryActiveFlag.Data = "--";
            this.engineModeUsedByLibrary.Data = "--";

            this.subscriptionStart.Data = "--";
            this.subscriptionExpires.Data = "--";
            this.subscribedEngineMode.Data = "--";

            this.receiverOperationMode.Data = "--";
            this.marineStarOperationMode.Data = "--";
        }
        #endregion
    }
}
