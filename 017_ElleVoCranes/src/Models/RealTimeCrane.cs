/*
 * Turns live sensor observations into periodic position updates for a locally connected crane.
 * Observer callbacks cache the latest slew, boom, position, elevation, heading and pitch/roll
 * observations in fields. A timer started in OnLoaded runs DoUpdate every DefaultInterval.
 * DoUpdate combines the cached values, adds SlewAngleCMinusO and BoomAngleCMinusO, appends data
 * from each RealtimeHook and passes the result to the crane's UpdateCranePosition. FromXElement
 * rebuilds the observers and hooks from XML, so it has to run before OnLoaded if those observers
 * are to be loaded. Unload stops the timer before it releases the observers and hooks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Cranes.ViewModels;
using ElleVo.Cranes.Models;
using System.Threading;
using System.Xml.Linq;
using System.Diagnostics;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.Cranes.NetworkServices;
using ElleVo.NetworkService.Models;
using ElleVo.NetworkService.DataLinks.Models;

namespace ElleVo.Cranes.Models
{
    class RealTimeCrane : CraneConnection
    {
        #region constructor
        /// <summary>
        /// Starts with one RealtimeHook per sheave of the crane boom, zero angle corrections and a
        /// fresh body observer. The slew and boom observers stay null until FromXElement or the
        /// data-source setters assign them.
        /// </summary>
        public RealTimeCrane(Crane crane)
            : base(crane)
        {
            this.isLocal = true;
            this.bodyObserver = new BodySnapshotObserver();
            realtimeHooks = new List<RealtimeHook>();
            foreach (var sheave in this.Crane.CraneBoom.CraneSheaves)
            {
                realtimeHooks.Add(new RealtimeHook(sheave.CraneHook));
            }

            this.SlewAngleCMinusO = Angle.FromDegrees(0.0);
            this.BoomAngleCMinusO = Angle.FromDegrees(0.0);
            this.connectionViewModelFactory = new RealTimeCraneViewModelFactory(this);
        }
        #endregion
        
        #region Public

        #region serialization
        /// <summary>
        /// Observers are written only when they exist, and the hooks block only when at least one
        /// hook exists. FromXElement therefore has to cope with any of these elements being absent.
        /// </summary>
        public override XElement ToXElement(XName name)
        {
            XElement element = base.ToXElement(name);
            element.Add(new XAttribute("Version", "2.0"));
            if (!string.IsNullOrEmpty(this.RowVersion))
                element.Add(new XAttribute("RowVersion", this.RowVersion));

            if (bodyObserver != null)
                element.Add(bodyObserver.ToXElement("BodyObserver"));

            if (slewAngleObserver != null)
                element.Add(slewAngleObserver.ToXElement("SlewAngleDataSource"));
            if (boomAngleObserver != null)
                element.Add(boomAngleObserver.ToXElement("BoomAngleDataSource"));


            if (realtimeHooks.Any())
            {
                XElement hooksElement = new XElement("RealtimeHooks");
                foreach (var hook in realtimeHooks)
                {
                    hooksElement.Add(hook.ToXElement("RealtimeHook"));
                }
                element.Add(hooksElement);
            }

            // The two corrections are always written, even when they are zero.
            element.Add(SlewAngleCMinusO.ToXElement("SlewAngleCMinusO"));
            element.Add(BoomAngleCMinusO.ToXElement("BoomAngleCMinusO"));
            return element;
        }

        public override void FromXElement(XElement element)
        {
            base.FromXElement(element);

            // Rebuilds the hook list from the current boom sheaves through SetRealTimeHooks before
            // the saved hook elements are applied to it.
            SetRealTimeHooks(this.Crane.CraneBoom.CraneSheaves.Select(i => new RealtimeHook(i.CraneHook)));

            // A missing RowVersion becomes an empty string, and ToXElement leaves an empty one out
            // again.
            RowVersion = (string)element.Attribute("RowVersion") ?? string.Empty;
            // The body observer is created only in the constructor, so it is read in place rather
            // than recreated.
            bodyObserver.FromXElement(element.Element("BodyObserver"));

            // Create is passed the element even when it is absent; the getters and OnLoaded check
            // these observers for null.
            slewAngleObserver = ObservationObserver<AngleObservation>.Create(element.Element("SlewAngleDataSource"), OnSlewAngleObservation);
            boomAngleObserver = ObservationObserver<AngleObservation>.Create(element.Element("BoomAngleDataSource"), OnBoomAngleObservation);

            XElement hooksElement = element.Element("RealtimeHooks");
            if (hooksElement != null)
            {
                foreach (XElement hookElement in hooksElement.Elements("RealtimeHook"))
                {
                    // A hook element that fails to apply is skipped, so the remaining hooks and
                    // the angle corrections still load.
                    try
                    {
                        RealtimeHookFactory.Create(realtimeHooks, hookElement);
                    }
                    catch
                    { }
                }
            }
            // A missing correction element keeps the current value, which is zero when it comes
            // from the constructor.
            SlewAngleCMinusO = (Angle?)element.Element("SlewAngleCMinusO") ?? SlewAngleCMinusO;
            BoomAngleCMinusO = (Angle?)element.Element("BoomAngleCMinusO") ?? BoomAngleCMinusO;

        }
        #endregion

        /// <summary>
        /// DoUpdate adds these corrections to the raw angles before normalizing them. For example,
        /// a raw slew of 350° with SlewAngleCMinusO of 20° sums to 370° before NormalizePositive is
        /// applied.
        /// </summary>
        public Angle SlewAngleCMinusO { get; set; }
        public Angle BoomAngleCMinusO { get; set; }

        public BodyStateDataSource HostDataSource
        {
            get
            {
                if (bodyObserver == null)
                    return null;
                return bodyObserver.DataSource;
            }
            internal set
            {
                // Assigning the source that is already set does nothing here.
                if (value != bodyObserver.DataSource)
                {
                    bodyObserver.DataSource = value;
                }
            }
        }

        /// <summary>
        /// Returns null when no slew observer exists. The setter passes the field by reference to
        /// ObservationObserver.Update, so that call can replace the observer and wire it to
        /// OnSlewAngleObservation.
        /// </summary>
        public ElleVo.NavViewCore.Observations.DataSource<AngleObservation> SlewAngleDataSource
        {
            get
            {
                if (slewAngleObserver == null)
                    return null;
                return slewAngleObserver.DataSource;
            }
            internal set
            {
                ObservationObserver.Update(ref slewAngleObserver, value, OnSlewAngleObservation);
            }
        }

        public ElleVo.NavViewCore.Observations.DataSource<AngleObservation> BoomAngleDataSource
        {
            get
            {
                if (boomAngleObserver == null)
                    return null;
                return boomAngleObserver.DataSource;
            }
            internal set
            {
                ObservationObserver.Update(ref boomAngleObserver, value, OnBoomAngleObservation);
            }
        }

        /// <summary>
        /// Exposes the live list itself. Changes made through it alter what DoUpdate reports and
        /// what is serialized.
        /// </summary>
        public IList<RealtimeHook> RealtimeHooks
        {
            get
            {
                return this.realtimeHooks;
            }
        }

        #endregion

        #region private/internal

        internal const string SerializationTypeName = "RealTimeCrane";
        /// <summary>
        /// The timer in OnLoaded first fires after this interval and then repeats at it.
        /// </summary>
        internal static TimeSpan DefaultInterval = TimeSpan.FromMilliseconds(1000);
        internal static TimeSpan MinInterval = TimeSpan.FromMilliseconds(100);
        internal static TimeSpan MaxInterval = TimeSpan.FromHours(1);

        #region moving pieces
        /// <summary>
        /// Runs on a timer thread. The Interlocked flag lets only one DoUpdate run at a time, so a
        /// tick that arrives while an update is still running is dropped, not queued. Exceptions
        /// are swallowed so none escapes the timer callback, and the finally clears the flag so
        /// later ticks can run.
        /// </summary>
        private void OnPeriodicTick(object state)
        {
            if (Interlocked.Exchange(ref updateInProgress, 1) == 0)
            {
                try
                {
                    DoUpdate();
                }
                catch { }
                finally
                {
                    Interlocked.Exchange(ref updateInProgress, 0);
                }
            }
        }

        /// <summary>
        /// A null observation is ignored, so the last good value stays cached.
        /// </summary>
        protected void OnSlewAngleObservation(object sender, AngleObservation observation)
        {
            if (observation != null)
            {
                this.currentSlewAngleObservation = observation;
            }
        }

        protected void OnBoomAngleObservation(object sender, AngleObservation observation)
        {
            if (observation != null)
            {
                this.currentBoomAngleObservation = observation;
            }
        }

        /// <summary>
        /// Copies each non-null latest observation from the body observer; a null one leaves the
        /// previous cached value in place. Any exception, including the one raised when the sender
        /// is not a BodySnapshotObserver, is traced and not rethrown.
        /// </summary>
        protected void OnBodyObserverUpdated(object sender, EventArgs e)
        {
            try
            {
                BodySnapshotObserver bodyObserver = (sender as BodySnapshotObserver);
                if (bodyObserver.LatestElevationObservation != null)
                    this.currentElevationObservation = bodyObserver.LatestElevationObservation;
                if (bodyObserver.LatestGeographic2DObservation != null)
                    this.currentGeographic2DObservation = bodyObserver.LatestGeographic2DObservation;
                if (bodyObserver.LatestHeadingObservation != null)
                    this.currentHeadingObservation = bodyObserver.LatestHeadingObservation;
                if (bodyObserver.LatestPitchRollObservation != null)
                    this.currentPitchRollObservation = bodyObserver.LatestPitchRollObservation;
            }
            catch (Exception exc)
            {
                Trace.WriteLine(exc.ToString());
            }
        }

        /// <summary>
        /// Publishes only when position, heading, slew angle and boom angle are all present and
        /// valid; if any is missing the tick does nothing. Elevation and pitch/roll are optional
        /// and are reported as Invalid when absent.
        /// </summary>
        private void DoUpdate()
        {
            if ((this.currentGeographic2DObservation != null && this.currentGeographic2DObservation.Geographic2D.IsValid) &&
                (this.currentHeadingObservation != null))
            {
                if ((this.currentHeadingObservation.Heading.IsValid) &&
                    (this.currentSlewAngleObservation != null))
                {
                    if ((this.currentSlewAngleObservation.Angle.IsValid) &&
                        (this.currentBoomAngleObservation != null))
                    {
                        if (this.currentBoomAngleObservation.Angle.IsValid)
                        {
                            // Slew and boom are normalized by different methods, NormalizePositive
                            // and Normalize.
                            Angle slewAngle = (this.currentSlewAngleObservation.Angle + this.SlewAngleCMinusO).NormalizePositive();
                            Angle boomAngle = (this.currentBoomAngleObservation.Angle + this.BoomAngleCMinusO).Normalize();
                            CraneData data = new CraneData()
                            {
                                Id = this.Id,
                                Geographic2D = this.currentGeographic2DObservation.Geographic2D,
                                Elevation = this.currentElevationObservation == null ? Length.Invalid : this.currentElevationObservation.Elevation,
                                Heading = this.currentHeadingObservation.Heading,
                                Pitch = this.currentPitchRollObservation == null ? Angle.Invalid : this.currentPitchRollObservation.Pitch,
                                Roll = this.currentPitchRollObservation == null ? Angle.Invalid : this.currentPitchRollObservation.Roll,
                                BoomAngle = boomAngle,
                                SlewAngle = slewAngle
                            };

                            // CrpOffset is set only when the host source implements ILeverArm;
                            // otherwise it keeps CraneData's default.
                            if (this.HostDataSource != null)
                            {
                                ILeverArm leverArm = this.HostDataSource.Source as ILeverArm;
                                if (leverArm != null)
                                    data.CrpOffset = leverArm.Offset;
                            }

                            // Hooks without a valid payout return null and are left out, so
                            // CraneHookData can hold fewer entries than there are hooks.
                            foreach (var hook in this.realtimeHooks)
                            {
                                var hookat = hook.GetCurrentCraneHookData();
                                if (hookat != null)
                                {
                                    data.CraneHookData.Add(hookat);
                                }
                            }

                            // The update is stamped with the system time at publication, not with
                            // the times of the observations.
                            this.Crane.UpdateCranePosition(TimeController.SystemNow, data);
                        }
                    }
                }
            }
        }
        #endregion

        internal override string GetSerializationTypeName() => SerializationTypeName;

        /// <summary>
        /// Returns a publisher bound to this crane instance.
        /// </summary>
        public override IDataLink CreateNetworkServiceClient(IWebServiceController webController)
        {
            return new CraneNetworkPublisher(this, webController);
        }

        /// <summary>
        /// Brings the list in line with newRealTimeHooks in place. Hooks that are not in the new
        /// set are unloaded and removed, then new hooks are appended unless the list already
        /// contains them, and existing order is kept. Removals are gathered first because the list
        /// cannot change while it is enumerated. Membership depends on RealtimeHook equality, and
        /// added hooks are not loaded here.
        /// </summary>
        public void SetRealTimeHooks(IEnumerable<RealtimeHook> newRealTimeHooks)
        {
            List<RealtimeHook> toRemove = new List<RealtimeHook>();
            foreach (var hook in this.realtimeHooks)
            {
                if (!newRealTimeHooks.Contains(hook))
                {
                    toRemove.Add(hook);
                }
            }
            foreach (var hook in toRemove)
            {
                hook.Unload();
                realtimeHooks.Remove(hook);
            }

            foreach (var hook in newRealTimeHooks)
            {
                if (!realtimeHooks.Contains(hook))
                {
                    realtimeHooks.Add(hook);
                }
            }

        }
        #endregion

        #region Load & unload
        public override void Load()
        {
        }

        /// <summary>
        /// Loads the observers and hooks and subscribes to body updates, then creates the timer
        /// last so that its first tick, after DefaultInterval (1000 ms), sees loaded sources.
        /// </summary>
        public override void OnLoaded()
        {
            if (bodyObserver != null)
            {
                bodyObserver.Load();
                bodyObserver.Updated += OnBodyObserverUpdated;
            }
            if (slewAngleObserver != null)
            {
                slewAngleObserver.Load();
            }
            if (boomAngleObserver != null)
            {
                boomAngleObserver.Load();
            }
            foreach (var hook in realtimeHooks)
            {
                hook.OnLoaded();
            }
            this.periodicTimer = new Timer(OnPeriodicTick, null, DefaultInterval, DefaultInterval);            
        }

        /// <summary>
        /// Stops the timer first so that no new DoUpdate starts while sources are released; a tick
        /// that is already running can still finish. The body handler is detached before that
        /// observer is unloaded.
        /// </summary>
        public override void Unload()
        {
            if (periodicTimer != null)
            {
                periodicTimer.Dispose();
                periodicTimer = null;
            }
            if (bodyObserver != null)
            {
                bodyObserver.Updated -= OnBodyObserverUpdated;
                bodyObserver.Unload();
            }
            if (slewAngleObserver != null)
            {
                slewAngleObserver.Unload();
            }
            if (boomAngleObserver != null)
            {
                boomAngleObserver.Unload();
            }

            foreach (var hook in realtimeHooks)
            {
                hook.Unload();
            }

        }

        public override void OnUnloaded()
        {
        }
        #endregion

        #region Private Data
        private AngleObservation currentSlewAngleObservation;
        private AngleObservation currentBoomAngleObservation;
        private Geographic2DObservation currentGeographic2DObservation;
        private ElevationObservation currentElevationObservation;
        private HeadingObservation currentHeadingObservation;
        private PitchRollObservation currentPitchRollObservation;

        private BodySnapshotObserver bodyObserver;
        private ObservationObserver<AngleObservation> slewAngleObserver;
        private ObservationObserver<AngleObservation> boomAngleObserver;

        private List<RealtimeHook> realtimeHooks;
        private System.Threading.Timer periodicTimer;
        private int updateInProgress;
        #endregion

    }
}
