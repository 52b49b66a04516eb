/*
 * Tracks one crane hook's payout and tension from live observation sources and packages them as
 * CraneHookData for the crane's periodic update. Two observers feed callbacks that cache the
 * latest distance and force observations. PayOut adds PayOutCMinusO to the cached distance, and
 * GetCurrentCraneHookData returns data only when that sum is valid. ToXElement and FromXElement
 * save and restore the observers and the correction, while OnLoaded and Unload start and stop the
 * observers.
 */
using System;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using System.Xml.Linq;
using ElleVo.Cranes.ViewModels;
using ElleVo.Common.Time;
using ElleVo.NetworkService.Models;
using ElleVo.Cranes.NetworkServices;
using ElleVo.NetworkService.DataLinks.Models;

namespace ElleVo.Cranes.Models
{
    class RealtimeHook
    {
        #region Private Data
        private ForceObservation currentTensionObservation;
        private DistanceObservation currentPayOutObservation;
        private ObservationObserver<DistanceObservation> payoutObserver;
        private ObservationObserver<ForceObservation> tensionObserver;
        #endregion

        #region Ctor
        /// <summary>
        /// Both sources are set to None through the property setters, so ObservationObserver.Update
        /// decides the initial observer fields before any XML is read.
        /// </summary>
        public RealtimeHook(CraneHook hook)
        {
            this.Hook = hook;

            currentPayOutObservation = null;
            currentTensionObservation = null;

            this.PayOutCMinusO = Length.FromDistance(0.0);
            this.PayoutDataSource = ElleVo.NavViewCore.Observations.DataSource<DistanceObservation>.None;
            this.TensionDataSource = ElleVo.NavViewCore.Observations.DataSource<ForceObservation>.None;
        }
        #endregion

        #region Public
        /// <summary>
        /// A source is written only when it is not None. The getters return None when the observer
        /// is null, so this check also keeps ToXElement from calling a null observer.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            XElement element = new XElement(name,
                new XAttribute("Version", "1.0"),
                new XAttribute("HookId", Hook.Id));

            if (PayoutDataSource != ElleVo.NavViewCore.Observations.DataSource<DistanceObservation>.None)
            {
                element.Add(payoutObserver.ToXElement("PayoutDataSource"));
            }
            if (TensionDataSource != ElleVo.NavViewCore.Observations.DataSource<ForceObservation>.None)
            {
                element.Add(tensionObserver.ToXElement("TensionDataSource"));
            }
            element.Add(PayOutCMinusO.ToXElement("PayOutCMinusO"));

            return element;
        }

        /// <summary>
        /// A null element leaves the hook unchanged. Otherwise both observers are replaced, even
        /// when their elements are absent.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
                return;

            payoutObserver = ObservationObserver<DistanceObservation>.Create(element.Element("PayoutDataSource"), OnPayoutObservation);
            tensionObserver = ObservationObserver<ForceObservation>.Create(element.Element("TensionDataSource"), OnTensionObservation);
            // A missing correction keeps the current value, which is zero when it comes from the
            // constructor.
            PayOutCMinusO = (Length?)element.Element("PayOutCMinusO") ?? PayOutCMinusO;
        }
        #endregion

        #region Public Properties
        public CraneHook Hook { get; private set; }

        public Length PayOutCMinusO { get; set; }
        /// <summary>
        /// Invalid until a payout observation arrives. For example, a raw distance of 12.0 with
        /// PayOutCMinusO of -0.5 gives 11.5.
        /// </summary>
        public Length PayOut
        {
            get
            {
                if (currentPayOutObservation == null)
                    return Length.Invalid;

                return currentPayOutObservation.Distance + PayOutCMinusO;
            }
        }

        /// <summary>
        /// Zero means no payout observation has arrived yet.
        /// </summary>
        public TimeSpan PayOutSystemTime
        {
            get
            {
                if (currentPayOutObservation == null)
                    return TimeSpan.Zero;

                return currentPayOutObservation.SystemTime;
            }
        }

        
        /// <summary>
        /// Unlike payout, tension has no correction applied.
        /// </summary>
        public Force Tension
        {
            get
            {
                if (currentTensionObservation == null)
                    return Force.Invalid;
                return currentTensionObservation.Force;
            }
        }


        public TimeSpan TensionSystemTime
        {
            get
            {
                if (currentTensionObservation == null)
                    return TimeSpan.Zero;

                return currentTensionObservation.SystemTime;
            }
        }
        

        /// <summary>
        /// Returns None rather than null when no observer exists, unlike the crane's slew and boom
        /// sources, which return null.
        /// </summary>
        public ElleVo.NavViewCore.Observations.DataSource<DistanceObservation> PayoutDataSource
        {
            get
            {
                if (payoutObserver == null)
                    return ElleVo.NavViewCore.Observations.DataSource<DistanceObservation>.None;
                return payoutObserver.DataSource;
            }
            internal set
            {
                ObservationObserver.Update(ref payoutObserver, value, OnPayoutObservation);
            }
        }

        public ElleVo.NavViewCore.Observations.DataSource<ForceObservation> TensionDataSource
        {
            get
            {
                if (tensionObserver == null)
                    return ElleVo.NavViewCore.Observations.DataSource<ForceObservation>.None;
                return tensionObserver.DataSource;
            }
            internal set
            {
                ObservationObserver.Update(ref tensionObserver, value, OnTensionObservation);
            }
        }
        #endregion

        #region observer callbacks
        /// <summary>
        /// Unlike the crane's callbacks, these store null as well, so a null payout observation
        /// makes PayOut Invalid again.
        /// </summary>
        private void OnPayoutObservation(object sender, DistanceObservation observation)
        {
            this.currentPayOutObservation = observation;
        }

        private void OnTensionObservation(object sender, ForceObservation observation)
        {
            this.currentTensionObservation = observation;
        }
        #endregion

        #region Load/Unload
        public void Load()
        {
        }

        /// <summary>
        /// Loads only the observers that exist; a hook with no sources loads nothing.
        /// </summary>
        public void OnLoaded()
        {
            if (payoutObserver != null)
            {
                payoutObserver.Load();
            }
            if (tensionObserver != null)
            {
                tensionObserver.Load();
            }
        }

        /// <summary>
        /// Unloads the observers without clearing the cached observations, so PayOut and Tension
        /// keep their last values.
        /// </summary>
        public void Unload()
        {
            if (payoutObserver != null)
            {
                payoutObserver.Unload();
            }
            if (tensionObserver != null)
            {
                tensionObserver.Unload();
            }
        }

        public void OnUnloaded()
        {
        }
        #endregion

        #region Hook Data

        /// <summary>
        /// Only payout validity decides whether data is returned, so the returned Tension may be
        /// Invalid. The crane calls this from its timer thread during DoUpdate.
        /// </summary>
        public CraneHookData GetCurrentCraneHookData()
        {
            if (PayOut.IsValid)
            {
                CraneHookData data = new CraneHookData()
                {
                    Payout = PayOut,
                    Tension = Tension,
                    HookId = Hook.Id
                };
                return data;
            }
            return null;
        }

        #endregion
    }
}
