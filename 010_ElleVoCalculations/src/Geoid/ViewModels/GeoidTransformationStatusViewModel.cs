/*
 * Shows the latest result of a geoid transformation in a live status view, as formatted strings
 * and one validity flag per processing stage. It copies the calculation's State at construction
 * and again in UpdateData, and raises a change notification for all properties only when that
 * state object differs. Name is read from the calculation's config once, at construction.
 */
using System;
using ElleVo.Calculations.Geoid.Events;
using ElleVo.Calculations.Geoid.Models;
using ElleVo.Common.Helpers;
using ElleVo.Common.ViewModel;

namespace ElleVo.Calculations.Geoid.ViewModels
{
    internal class GeoidTransformationStatusViewModel : RealTimeUIViewModelBase
    {
        private readonly GeoidTransformation calculation;
        private CalculationState calculationState;
        private string name;

        public GeoidTransformationStatusViewModel(GeoidTransformation calculation)
        {
            this.calculation = calculation;
            calculationState = calculation.State;
            UpdateConfigFromModel();

            // The handler does nothing, and new results arrive through UpdateData reading
            // calculation.State; the subscription is removed in OnDispose.
            this.calculation.StateChanged += OnStateChanged;
        }

        public string Name
        {
            get => name;
            set
            {
                if (name == value)
                    return;

                name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }

        public string ReferenceGeographic2D => calculationState.ReferenceGeographic2D.ToFormattedString(" ");

        public bool ReferenceGeographic2DValid =>
            calculationState.CalculationStateFlags.HasFlag(CalculationStateFlags.ReferenceGeographic2DValid);

        public string ReferenceElevation => calculationState.ReferenceElevation.ToElevationString();

        public bool ReferenceElevationValid =>
            calculationState.CalculationStateFlags.HasFlag(CalculationStateFlags.ReferenceElevationValid);

        public bool GeoidModelValid => calculationState.CalculationStateFlags.HasFlag(CalculationStateFlags.GeoidModelValid);

        public string Undulation => calculationState.Undulation.ToElevationString();
        
        public bool UndulationValid => calculationState.CalculationStateFlags.HasFlag(CalculationStateFlags.UndulationValid);
        
        public string CalculatedHeight => calculationState.CalculatedHeight.ToElevationString();
        
        public bool CalculatedHeightValid =>
            calculationState.CalculationStateFlags.HasFlag(CalculationStateFlags.CalculatedHeightValid);

        private void OnStateChanged(object sender, EventArgs e)
        {
        }

        private void UpdateConfigFromModel()
        {
            Name = calculation.Name;
        }

        protected override void UpdateData()
        {
            // Skips the refresh when the held state is the same object as the calculation's
            // current State; the loop creates a new state for each processed elevation.
            if (ReferenceEquals(calculationState, calculation.State))
                return;

            calculationState = calculation.State;
            // An empty property name tells bindings that every property changed, so all texts and
            // flags re-read the new state.
            RaisePropertyChanged(string.Empty);
        }

        protected override void OnDispose()
        {
            calculation.StateChanged -= OnStateChanged;
            base.OnDispose();
        }
    }
}
