/*
 * A remote target whose lever arm is not fixed but follows incoming lever arm observations. The
 * XML constructor attaches an observer to the configured source, and its callback copies each
 * usable lever arm into the base LeverArm. Load and Unload reach the observer before the base.
 * Update changes the source and the RMS sample period, then raises ConfigChanged.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.RemoteMotion.Models
{
    internal class DynamicTarget : RemoteTarget
    {
        /// <summary>
        /// Null for targets built from a Guid alone, so every use below is null-guarded.
        /// </summary>
        private ObservationObserver<LeverArmObservation> leverArmObserver;

        public DynamicTarget(Guid id) : base(id)
        {
            // ignored
        }

        internal DynamicTarget(XElement element) : base(element)
        {
            leverArmObserver = ObservationObserver<LeverArmObservation>.Create(element.Element("LeverArmDataSource"), OnLeverArmObservation);
        }

        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);

            // A target without an observer writes no LeverArmDataSource element at all.
            if (leverArmObserver != null)
            {
                element.Add(leverArmObserver.ToXElement("LeverArmDataSource"));
            }

            return element;
        }

        #region Methods
        public DataSource<LeverArmObservation> LeverArmDataSource => leverArmObserver?.DataSource;

        /// <summary>
        /// Observations without a lever arm are dropped, so the last lever arm received stays in
        /// effect.
        /// </summary>
        private void OnLeverArmObservation(object arg1, LeverArmObservation obs)
        {
            if (obs == null || obs.LeverArm == null)
            {
                return;
            }

            LeverArm = obs.LeverArm;
        }

        public override void Load()
        {
            // The observer is loaded before the base and unloaded before it below, so its callback
            // runs only while the target is loaded.
            leverArmObserver?.Load();
            base.Load();
        }

        public override void Unload()
        {
            leverArmObserver?.Unload();
            base.Unload();
        }

        public void Update(string name, string description, DataSource<LeverArmObservation> value, TimeSpan rmsSamplePeriod)
        {
            Name = name;
            Description = description;

            ObservationObserver.Update<LeverArmObservation>(ref leverArmObserver, value, OnLeverArmObservation);

            BodyLinearZVelocityRmsSamplePeriod = rmsSamplePeriod;
            NotifyConfigChanged();
        }
        #endregion Methods
    }
}
