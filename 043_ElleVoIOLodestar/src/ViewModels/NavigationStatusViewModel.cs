/*
 * Turns navigation and sensor-aiding events from a LodestarSystem into display strings, status
 * flags and chart data for a navigation status panel. The event handlers may run off the UI
 * thread, and each one only drops the newest item into a single-slot field with
 * Interlocked.Exchange, so an item not yet consumed is replaced by a later one. Update swaps each
 * slot with null, formats what it took, feeds the plot and clinometer view models and ends with
 * Refresh. Handlers are attached in OnInitialize and detached only when the view model is
 * deactivated with close.
 */
using System;
using System.Linq;
using System.Threading;
using ElleVo.Common;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.IO.Lodestar.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.Events;

namespace ElleVo.IO.Lodestar.ViewModels
{
    internal sealed class NavigationStatusViewModel : LodestarSystemStatusViewModel
    {
        private bool enableChart;
        /// <summary>
        /// These fields are single-slot mailboxes written by the event handlers and emptied by
        /// Update. Null means nothing has arrived since the previous Update, and a newer event
        /// overwrites an older one that was never read.
        /// </summary>
        private LongNavigationDataUtc navData;
        private PressureDepthObservationStatus pressureDepthStatus;
        private DvlObservationStatus dvlStatus;
        private SvsObservationStatus svsStatus;
        private LblObservationStatus lblStatus;
        private bool hasNewData;
        private SUsblObservationStatus susblStatus;
        private XPosObservationStatus xposStatus;
        private GpsPositionObservationStatus gpsStatus;
        /// <summary>
        /// Backing fields for the aiding properties below, whose setters raise change notification
        /// only when the text actually changes.
        /// </summary>
        private string positionAiding;
        private string dx;
        private string dy;
        private string elevationAiding;
        private string depthResidual;
        private string dvlAiding;
        private string dvlResidual;
        private string svsAiding;
        private string svsResidual;
        private string lblAiding;

        public NavigationStatusViewModel(LodestarSystem lodestarSystem) : base(lodestarSystem)
        {
            InsStatusPlotViewModel = new InsStatusPlotViewModel();
            // The field starts false, so this assignment goes through the setter and raises a
            // change notification for the initial true value.
            EnableChart = true;
            InsClinometerViewModel = new InsClinometerViewModel();
        }

        public bool EnableChart
        {
            get => enableChart;
            set
            {
                if(value == enableChart) return;
                
                enableChart = value;
                NotifyOfPropertyChange(nameof(EnableChart));
            }
        }

        public InsStatusPlotViewModel InsStatusPlotViewModel { get; }

        public InsClinometerViewModel InsClinometerViewModel { get; }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // Subscribed after base initialisation; each handler only stores into its slot, and
            // nothing is formatted until Update runs.
            LodestarSystem.NewLNavSentence += OnNewSentence;

            LodestarSystem.NewSUsblObservationStatus += OnSUsblObservationStatus;
            LodestarSystem.NewGpsPositionObservationStatus += OnGpsObservationStatus;
            LodestarSystem.NewXPosObservationStatus += OnXposObservationStatus;
            LodestarSystem.NewPressureDepthObservationStatus += OnNewPressureDepthStatus;
            LodestarSystem.NewDvlObservationStatus += OnNewDvlObservationStatus;
            LodestarSystem.NewSvsObservationStatus += OnNewSvsObservationStatus;
            LodestarSystem.NewLblObservationStatus += OnLblObservationStatus;
        }

        private void OnNewSentence(object sender, DataSentenceEventArgs<LongNavigationDataUtc> e)
        {
            // This might be raised from a non-Dispatcher thread
            Interlocked.Exchange(ref this.navData, e.DataSentence);
        }

        protected override void OnDeactivate(bool close)
        {
            // Handlers are removed only on close; a plain deactivation leaves them attached, so
            // the slots keep receiving the newest items while the panel is hidden.
            if (close)
            {
                LodestarSystem.NewLNavSentence -= OnNewSentence;

                LodestarSystem.NewSUsblObservationStatus -= OnSUsblObservationStatus;
                LodestarSystem.NewGpsPositionObservationStatus -= OnGpsObservationStatus;
                LodestarSystem.NewXPosObservationStatus -= OnXposObservationStatus;
                LodestarSystem.NewPressureDepthObservationStatus -= OnNewPressureDepthStatus;
                LodestarSystem.NewDvlObservationStatus -= OnNewDvlObservationStatus;
                LodestarSystem.NewSvsObservationStatus -= OnNewSvsObservationStatus;
                LodestarSystem.NewLblObservationStatus -= OnLblObservationStatus;
            }
            base.OnDeactivate(close);
        }

        private void OnNewPressureDepthStatus(object sender, DataSentenceEventArgs<PressureDepthObservationStatus> e)
        {
            Interlocked.Exchange(ref this.pressureDepthStatus, e.DataSentence);
        }

        private void ProcessPressureDepth()
        {
            // Swapping in null takes the pending observation and empties the slot in one atomic
            // step. A handler writing at the same moment lands either in this pass or in the next,
            // and the same observation is never processed twice.
            var obs = Interlocked.Exchange(ref this.pressureDepthStatus, null);
            if (obs == null)
            {
                return;
            }

            // A rejection status of None shows as OK and any other value as the enum's text, so
            // ElevationAiding reads as the observation type followed by that word.
            var rejection = obs.RejectionStatus == PressureDepthObservationStatus.RejectionFlags.None ? "OK" : obs.RejectionStatus.ToString();
            ElevationAiding = $"{obs.ObservationType} {rejection}";
            DepthResidual = obs.ResidualDepth.ToElevationString();
            hasNewData = true;
        }

        private void OnNewDvlObservationStatus(object sender, DataSentenceEventArgs<DvlObservationStatus> e)
        {
            Interlocked.Exchange(ref this.dvlStatus, e.DataSentence);
            hasNewData = true;
        }

        private void ProcessDvlStatus()
        {
            var obs = Interlocked.Exchange(ref this.dvlStatus, null);
            if (obs == null) return;

            var status = obs.RejectionStatus == DvlObservationStatus.RejectionFlags.None ? "OK" : obs.RejectionStatus.ToString();
            DvlAiding = $"{obs.ObservationType} {status}";

            // The four residuals are averaged into one figure: residuals of 0.1, 0.2, 0.3 and 0.4
            // sum to 1.0 and divide by 4.0 to give 0.25, which is then shown with the speed
            // formatter.
            var avg = (obs.Residual1 + obs.Residual2 + obs.Residual3 + obs.Residual4).Divide(4.0);
            DvlResidual = avg.ToSpeedDisplayString();
        }

        private void OnNewSvsObservationStatus(object sender, DataSentenceEventArgs<SvsObservationStatus> e)
        {
            Interlocked.Exchange(ref this.svsStatus, e.DataSentence);
            hasNewData = true;
        }

        private void ProcessSvsStatus()
        {
            var obs = Interlocked.Exchange(ref this.svsStatus, null);
            if (obs == null)
            {
                return;
            }

            var rejection = obs.RejectionStatus == SvsObservationStatus.RejectionFlags.None ? "OK" : obs.RejectionStatus.ToString();
            SvsAiding = $"{obs.ObservationType} {rejection}";
        }

        private void OnLblObservationStatus(object sender, DataSentenceEventArgs<LblObservationStatus> e)
        {
            Interlocked.Exchange(ref this.lblStatus, e.DataSentence);
            hasNewData = true;
        }

        private void ProcessLblStatus()
        {
            var obs = Interlocked.Exchange(ref this.lblStatus, null);
            if (obs == null)
            {
                return;
            }

            var rejection = obs.RejectionStatus == LblObservationStatus.RejectionFlags.None ? "OK" : obs.RejectionStatus.ToString();
            // Unlike the other aiding strings, this label is fixed to LBL instead of using the
            // observation type.
            LblAiding = $"LBL {rejection}";
        }

        private void OnSUsblObservationStatus(object sender, DataSentenceEventArgs<SUsblObservationStatus> e)
        {
            Interlocked.Exchange(ref this.susblStatus, e.DataSentence);
            hasNewData = true;
        }

        private void ProcessSusblStatus()
        {
            var obs = Interlocked.Exchange(ref this.susblStatus, null);
            // A disabled observation is still taken out of the slot but changes nothing on screen
            // or in the plot.
            if (obs == null || !obs.IsEnabled) return;

            // Every enabled observation is added to the plot, valid or not; validity only changes
            // the OK or Err suffix.
            InsStatusPlotViewModel.AddAidingItem(PositionObservationStatusViewModel.CreateObs(obs));

            var status = obs.IsValid ? "OK" : "Err";
            PositionAiding = $"SUSBL {status}";

            ResidualsToDistance(obs);

            hasNewData = true;
        }

        private void OnXposObservationStatus(object sender, DataSentenceEventArgs<XPosObservationStatus> e)
        {
            Interlocked.Exchange(ref this.xposStatus, e.DataSentence);
            hasNewData = true;
        }

        private void ProcessXposStatus()
        {
            var obs = Interlocked.Exchange(ref this.xposStatus, null);
            if (obs == null || !obs.IsEnabled) return;

            InsStatusPlotViewModel.AddAidingItem(PositionObservationStatusViewModel.CreateObs(obs));

            var status = obs.IsValid ? "OK" : "Err";
            PositionAiding = $"XPOS {status}";

            ResidualsToDistance(obs);

            hasNewData = true;
        }

        private void OnGpsObservationStatus(object sender, DataSentenceEventArgs<GpsPositionObservationStatus> e)
        {
            Interlocked.Exchange(ref this.gpsStatus, e.DataSentence);
            hasNewData = true;
        }

        private void ProcessGpsStatus()
        {
            var obs = Interlocked.Exchange(ref this.gpsStatus, null);
            if (obs == null || !obs.IsEnabled) return;

            InsStatusPlotViewModel.AddAidingItem(PositionObservationStatusViewModel.CreateObs(obs));
            hasNewData = true;

            var status = obs.IsValid ? "OK" : "Err";
            PositionAiding = $"GPS {status}";

            ResidualsToDistance(obs);
        }

        private void ResidualsToDistance(IPositionObservationStatus observationStatus)
        {
            if (observationStatus == null)
            {
                return;
            }

            // The latitude and longitude residuals are converted to approximate metres; Item1
            // becomes DX and Item2 becomes DY, each shown with the distance formatter.
            var approximateResiduals = PositionObservationStatusViewModel.ApproximateMetreResiduals(observationStatus.ResidualLat, observationStatus.ResidualLon);
            DX = approximateResiduals.Item1.ToDistanceString();
            DY = approximateResiduals.Item2.ToDistanceString();
        }

        /// <summary>
        /// These auto-properties raise no change notification when set; Update assigns them and
        /// then calls Refresh so bound views pick up the new values.
        /// </summary>
        public string LatLon { get; set; }

        public string Ellipse { get; set; }

        public string EastNorth { get; set; }

        public string Elevation { get; set; }

        public string Pitch { get; set; }

        public string Roll { get; set; }

        public string Heading { get; set; }

        public bool AHRSOk { get; set; }

        public bool InsOk { get; set; }

        public bool AltitudeOk { get; set; }

        public bool OrientationSourceIns { get; set; }

        public bool SUsblUsed { get; set; }

        public bool DepthUsed { get; set; }

        public bool DvlUsed { get; set; }

        public bool LblUsed { get; set; }

        public bool GpsUsed { get; set; }

        public bool XposUsed { get; set; }

        public bool ZuptUsed { get; set; }

        public string PitchRoll { get; set; }

        public string TimeString { get; set; }

        public DateTime UpdateTime { get; set; }

        public TimeSpan Age => UpdateTime - TimeController.UtcNow;

        public string AgeString => "(Age: " + Age.ToAgeSecondsString(1) + ")";

        public string PositionAiding
        {
            get => positionAiding;
            set
            {
                if(value == positionAiding) return;
                positionAiding = value;
                NotifyOfPropertyChange(() => PositionAiding);
            }
        }

        public string DX
        {
            get => dx;
            set
            {
                if(value == dx) return;
                dx = value;
                NotifyOfPropertyChange(nameof(DX));
            }
        }

        public string DY
        {
            get => dy;
            set
            {
                if(value == dy) return;
                dy = value;
                NotifyOfPropertyChange(nameof(DY));
            }
        }

        public string ElevationAiding
        {
            get => elevationAiding;
            set
            {
                if(value == elevationAiding) return;
                elevationAiding = value;
                NotifyOfPropertyChange(() => ElevationAiding);
            }
        }

        public string DepthResidual
        {
            get => depthResidual;
            set
            {
                if(value.Equals(depthResidual)) return;
                depthResidual = value;
                NotifyOfPropertyChange(nameof(DepthResidual));
            }
        }

        public string DvlAiding
        {
            get => dvlAiding;
            set
            {
                if(value == dvlAiding) return;
                dvlAiding = value;
                NotifyOfPropertyChange(() => DvlAiding);
            }
        }

        public string DvlResidual
        {
            get => dvlResidual;
            set
            {
                if(value.Equals(dvlResidual)) return;
                dvlResidual = value;
                NotifyOfPropertyChange(nameof(DvlResidual));
            }
        }

        public string SvsAiding
        {
            get => svsAiding;
            set
            {
                if(value == svsAiding) return;
                svsAiding = value;
                NotifyOfPropertyChange(() => SvsAiding);
            }
        }

        public string SvsResidual
        {
            get => svsResidual;
            set
            {
                if(value.Equals(svsResidual)) return;
                svsResidual = value;
                NotifyOfPropertyChange(nameof(SvsResidual));
            }
        }

        public string LblAiding
        {
            get => lblAiding;
            set
            {
                if(value == lblAiding) return;
                lblAiding = value;
                NotifyOfPropertyChange(() => LblAiding);
            }
        }

        public override void Update()
        {
            // Takes the latest navigation sentence, if one arrived since the last call; any older
            // unread sentences were already overwritten in the slot.
            var longNav = Interlocked.Exchange(ref this.navData, null);
            if (longNav != null)
            {
                // UpdateTime is the message's own UTC time, not the time it was received.
                UpdateTime = longNav.MessageTimeUtc;

                TimeString = UpdateTime.ToLongTimeString();

                LatLon = longNav.WorkingGeo2D.ToFormattedCRSString(" ");

                Ellipse = $"a: {longNav.PosMajor} b: {longNav.PosMinor} orientation:{longNav.DirPMajor}";

                // When ElevationObservation is null, the null-conditional yields null and string
                // concatenation treats it as empty, so the text becomes just "Elev: ". Pitch, Roll
                // and Heading behave the same way.
                Elevation = "Elev: " + longNav.ElevationObservation?.Elevation.ToDistanceString();

                Pitch = "P " + longNav.PitchRollObservation?.Pitch.ToDisplayAngleString();

                Roll = "R " + longNav.PitchRollObservation?.Roll.ToDisplayAngleString();

                // Built from the already prefixed Pitch and Roll strings, so it must stay after
                // those two assignments.
                PitchRoll = "P:" + Pitch + " R:" + Roll;

                Heading = "H: " + longNav.HeadingObservation?.Heading.ToDisplayAngleString();

                // In the status word these bits mark a fault or a sensor that is not used, so each
                // flag is the negation of its bit. OrientationSource is the exception and is
                // copied as set.
                AHRSOk = !longNav.Status.HasFlag(LongNavigationDataStatus.OrientationStatus);

                InsOk = !longNav.Status.HasFlag(LongNavigationDataStatus.PosStatus);

                AltitudeOk = !longNav.Status.HasFlag(LongNavigationDataStatus.AltitudeInvalid);

                OrientationSourceIns = longNav.Status.HasFlag(LongNavigationDataStatus.OrientationSource);

                SUsblUsed = !longNav.Status.HasFlag(LongNavigationDataStatus.SubseaUSBLNotUsed);

                DepthUsed = !longNav.Status.HasFlag(LongNavigationDataStatus.DepthNotUsed);

                DvlUsed = !longNav.Status.HasFlag(LongNavigationDataStatus.DVLNotUsed);

                LblUsed = !longNav.Status.HasFlag(LongNavigationDataStatus.LBLNotUsed);

                GpsUsed = !longNav.Status.HasFlag(LongNavigationDataStatus.GPSNotUsed);

                XposUsed = !longNav.Status.HasFlag(LongNavigationDataStatus.XPOSNotUsed);

                ZuptUsed = !longNav.Status.HasFlag(LongNavigationDataStatus.ZUPTNotUsed);


                // The horizontal error ellipse comes from the INS position sigmas and their
                // covariance, passed longitude first; its azimuth and axes feed the InsState
                // below.
                var hpePms = ErrorEllipse.Calculate(
                    longNav.InsGeographic2DObservation.SigmaLongitude,
                    longNav.InsGeographic2DObservation.SigmaLatitude,
                    longNav.InsGeographic2DObservation.CovarianceLatLon);

                // A missing elevation becomes Length.Invalid instead of null, so InsState receives
                // a Length here in every case.
                var insState = new InsState(
                    longNav.InsGeographic2DObservation.Geographic2D,
                    longNav.ElevationObservation?.Elevation ?? Length.Invalid,
                    longNav.LinearVelocityObservation.XVelocity,
                    longNav.LinearVelocityObservation.YVelocity,
                    longNav.Heading,
                    longNav.Pitch,
                    longNav.Roll,
                    hpePms.Azimuth,
                    hpePms.SemiMajorAxis,
                    hpePms.SemiMinorAxis,
                    longNav.SystemTime);

                // Both child view models receive the same snapshot before their own Update calls
                // further down.
                InsStatusPlotViewModel.UpdateState(insState);
                InsClinometerViewModel.UpdateState(insState);
            }
            else
            {
                // Without a new sentence, these text fields and flags are reset, while Pitch,
                // Roll, Heading, PitchRoll, Ellipse and UpdateTime keep their previous values.
                TimeString = NoData;
                LatLon = NoData;
                Elevation = NoData;
                AHRSOk = false;
                InsOk = false;
                AltitudeOk = false;
                OrientationSourceIns = false;
                SUsblUsed = false;
                DepthUsed = false;
                DvlUsed = false;
                LblUsed = false;
                GpsUsed = false;
                XposUsed = false;
                ZuptUsed = false;
            }

            // Aiding observations are drained whether or not a navigation sentence arrived, since
            // they come through separate events.
            ProcessPressureDepth();
            ProcessDvlStatus();
            // GPS, SUSBL and XPOS all write PositionAiding, DX and DY. When several enabled ones
            // arrive between two updates, the one processed last here wins: XPOS over SUSBL, and
            // SUSBL over GPS.
            ProcessGpsStatus();
            ProcessLblStatus();
            ProcessSusblStatus();
            ProcessXposStatus();
            ProcessSvsStatus();

            // Runs after the aiding items and INS state have been added, so the plot and
            // clinometer work from this update's data.
            InsStatusPlotViewModel.Update();
            InsClinometerViewModel.Update();

            // Issued last so bindings read a complete, consistent set of values.
            Refresh();
        }
    }
}
