/*
 * Exposes a tide calculation's current state to a status view: which inputs are valid, the COG
 * elevation, draft and tide as elevation strings, and two equation strings showing how COG above
 * water and tide are worked out. The base class calls UpdateData. When the model's State has
 * changed, UpdateData copies it and raises a blanket change notification, so every bound property
 * is read again from the new snapshot. The subscription made in the constructor is removed in
 * OnDispose.
 */
using System;
using ElleVo.Calculations.Tide.Models;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;

namespace ElleVo.Calculations.Tide.ViewModels
{
    internal class CalculationStatusViewModel : RealTimeUIViewModelBase
    {
        private readonly TideCalculation calculation;
        /// <summary>
        /// Snapshot of the model state as last taken by UpdateData. Every display property reads
        /// from this snapshot rather than from the model, so all values shown together come from
        /// the same state.
        /// </summary>
        private CalculationState calculationState;
        private string name;

        public CalculationStatusViewModel(TideCalculation calculation)
        {
            this.calculation = calculation;
            calculationState = calculation.State;
            // Name is copied from the model only here, during construction.
            UpdateConfigFromModel();

            this.calculation.StateChanged += OnStateChanged;
        }

        public string Name
        {
            get => name;
            set
            {
                if (name == value) return;
                name = value;
                RaisePropertyChanged();
            }
        }

        public bool CogElevationValid => calculationState.CalculationStateFlags.HasFlag(CalculationStateFlags.CogElevationValid);

        public string CogElevation => calculationState.CogElevation.ToElevationString();

        public bool DraftValid => calculationState.CalculationStateFlags.HasFlag(CalculationStateFlags.DraftValid);

        public string Draft => calculationState.DraftElevation.ToElevationString();

        /// <summary>
        /// Tide counts as valid only when the AllInputsGood flag is set, not a tide-specific flag.
        /// </summary>
        public bool TideValid => calculationState.CalculationStateFlags.HasFlag(CalculationStateFlags.AllInputsGood);

        public string Tide => calculationState.CalculatedTide.ToElevationString();

        /// <summary>
        /// The two equation strings give the left-hand side of each step. COG above water is COG
        /// above keel minus draft, and tide is COG elevation minus COG above water. The result that
        /// follows "=" is bound separately from CogAboveWater or Tide.
        /// </summary>
        public string CogAboveWaterEquation => $"{calculation.Config.CogAboveKeel} - {Draft} = ";

        public string CogAboveKeel => calculation.Config.CogAboveKeel.ToElevationString();

        public string CogAboveWater => calculationState.CogAboveWater.ToElevationString();

        public string TideEquation => $"{CogElevation} - {CogAboveWater} = ";

        private void OnStateChanged(object sender, EventArgs e)
        {
        }

        private void UpdateConfigFromModel()
        {
            Name = calculation.Name;
        }

        protected override void UpdateData()
        {
            // An unchanged state skips notification. The empty property name tells WPF bindings
            // that all properties changed.
            if (calculationState == calculation.State) return;
            calculationState = calculation.State;
            RaisePropertyChanged(string.Empty);
        }

        protected override void OnDispose()
        {
            // Unsubscribing before base disposal keeps the model from holding a reference to this
            // view model through the event.
            calculation.StateChanged -= OnStateChanged;
            base.OnDispose();
        }
    }
}
