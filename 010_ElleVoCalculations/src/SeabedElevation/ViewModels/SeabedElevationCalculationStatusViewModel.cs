/*
 * Status view of the seabed elevation calculation. It exposes each validity flag as a bool and
 * each measured and derived value as display text, all read from the last CalculationState it has
 * taken. UpdateData picks up the calculation's current State and signals that every property
 * changed whenever that state differs. The StateChanged subscription taken in the constructor is
 * removed in OnDispose.
 */
using System;
using ElleVo.Common.Units;
using ElleVo.Geodetics.Extensions;
using ElleVo.Common.Extensions;
using ElleVo.Common.ViewModel;
using ElleVo.Calculations.SeabedElevation.Events;
using ElleVo.Calculations.SeabedElevation.Models;

namespace ElleVo.Calculations.SeabedElevation.ViewModels
{
    #region SeabedElevationCalculationStatusViewModel

    internal class SeabedElevationCalculationStatusViewModel : RealTimeUIViewModelBase
    {
        private readonly SeabedElevationCalculation calculation;
        private string name;
        private CalculationState calculationState;

        public SeabedElevationCalculationStatusViewModel(SeabedElevationCalculation calculation)
        {
            this.calculation = calculation;
            // Starts from the calculation's current state, so the flags and text have values
            // before the first update.
            this.calculationState = calculation.State;
            UpdateConfigFromModel();
            this.calculation.StateChanged += OnStateChanged;
        }

        public string Name
        {
            get => name;
            set
            {
                if (name != value)
                {
                    name = value;
                    RaisePropertyChanged(nameof(Name));
                }
            }
        }

        /// <summary>
        /// Each test masks the flags and compares the result with the one flag, so it is true
        /// whenever that bit is set, regardless of any other bits.
        /// </summary>
        public bool AltitudeDataValid => ((calculationState.CalculationStateFlags & CalculationStateFlags.AltitudeDataValid) == CalculationStateFlags.AltitudeDataValid);
        public bool Geographic2DValid => ((calculationState.CalculationStateFlags & CalculationStateFlags.Geographic2DValid) == CalculationStateFlags.Geographic2DValid);
        public bool ElevationValid => ((calculationState.CalculationStateFlags & CalculationStateFlags.ElevationValid) == CalculationStateFlags.ElevationValid);
        public bool HeadingValid => ((calculationState.CalculationStateFlags & CalculationStateFlags.HeadingValid) == CalculationStateFlags.HeadingValid);
        public bool AttitudeValid => ((calculationState.CalculationStateFlags & CalculationStateFlags.AttitudeValid) == CalculationStateFlags.AttitudeValid);
        public bool SeabedElevationValid => ((calculationState.CalculationStateFlags & CalculationStateFlags.SeabedElevationValid) == CalculationStateFlags.SeabedElevationValid);
        public bool SeabedGeographic2DValid => ((calculationState.CalculationStateFlags & CalculationStateFlags.SeabedGeographic2DValid) == CalculationStateFlags.SeabedGeographic2DValid);

        /// <summary>
        /// Altitude is formatted as an elevation string, like the other lengths.
        /// </summary>
        public string MeasuredAltitude => calculationState.MeasuredAltitude.ToElevationString();
        public string MeasuredElevation => calculationState.MeasuredBodyElevation.ToElevationString();
        public string MeasuredGeographic2D => calculationState.MeasuredBodyGeographic2D.ToFormattedPositionString();

        public string MeasuredHeading => calculationState.MeasuredBodyHeading.ToDisplayAngleString();
        /// <summary>
        /// Pitch and roll share one string, separated by a space.
        /// </summary>
        public string MeasuredPitchRoll => calculationState.MeasuredBodyPitch.ToDisplayAngleString() + " " + calculationState.MeasuredBodyRoll.ToDisplayAngleString();

        public string CorrectedSensorElevation => calculationState.CorrectedSensorElevation.ToElevationString();
        public string CorrectedAltitude => calculationState.CorrectedAltitude.ToElevationString();
        public string SeabedElevation => calculationState.SeabedElevation.ToElevationString();
        public string SeabedGeographic2D => calculationState.SeabedGeographic2D.ToFormattedPositionString();

        private void OnStateChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Copies the calculation's name; only the constructor calls this.
        /// </summary>
        private void UpdateConfigFromModel()
        {
            this.Name = this.calculation.Name;
        }

        protected override void UpdateData()
        {
            // The calculation assigns a new CalculationState each tick, so an unchanged reference
            // means there is nothing new to show.
            if (ReferenceEquals(calculationState, calculation.State))
                return;

            this.calculationState = calculation.State;

            // An empty property name tells bindings that every property may have changed, which
            // refreshes all flags and strings at once.
            RaisePropertyChanged(string.Empty);
        }

        protected override void OnDispose()
        {
            // Unsubscribing means the calculation no longer holds a reference to this view model
            // after disposal.
            calculation.StateChanged -= OnStateChanged;
            base.OnDispose();
        }
    }

    #endregion
}
