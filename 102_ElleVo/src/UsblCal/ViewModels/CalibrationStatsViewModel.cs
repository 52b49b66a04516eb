/*
 * Shows summary statistics of a calibration, reading each value straight from it, and refreshes
 * them whenever the calibration raises Changed while the screen is active.
 */
using Caliburn.Micro;
using System;
using ElleVo.Common.Units;
using ElleVo.UsblCal.Models;

namespace ElleVo.UsblCal.ViewModels
{
    public class CalibrationStatsViewModel : Screen
    {
        public CalibrationStatsViewModel(UsblCalibration cal)
        {
            this.cal = cal;
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            cal.Changed += OnChanged;
        }

        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
            // Unsubscribes on every deactivation, not only on close, which matches the
            // subscription made on each activation.
            cal.Changed -= OnChanged;
        }

        private void OnChanged(object sender, EventArgs e)
        {
            // An empty property name tells bindings that all properties changed, so every
            // statistic is read again.
            NotifyOfPropertyChange("");
        }

        #region Properties

        private UsblCalibration cal;
        public UsblCalibration Cal { get => cal; set => cal = value; }

        /// <summary>
        /// For example, 95 used out of 100 gives "Used 95 of 100 observations.".
        /// </summary>
        public string UsedString => $"Used {cal.UsedObservations} of {cal.NumberOfObservations} observations.";

        public Length SlantRangeRms => cal.SlantRangeRms;

        public Length UsblObsRmsX => cal.UsblObservationRms.X;

        public Length UsblObsRmsY => cal.UsblObservationRms.Y;

        public Length UsblObsRmsZ => cal.UsblObservationRms.Z;

        #endregion
    }
}
