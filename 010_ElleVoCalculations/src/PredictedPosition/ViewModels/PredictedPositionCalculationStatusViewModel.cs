/*
 * Status view model for one predicted-position calculation. The constructor caches the
 * calculation's name and current state and subscribes to StateChanged; OnDispose removes that
 * subscription. UpdateData compares the cached state with the live one and, when they differ,
 * raises a change for every property at once. The name is read only at construction.
 */
using ElleVo.Calculations.PredictedPosition.Events;
using ElleVo.Calculations.PredictedPosition.Models;
using ElleVo.Common.ViewModel;
using System;

namespace ElleVo.Calculations.PredictedPosition.ViewModels
{
    internal class PredictedPositionCalculationStatusViewModel : RealTimeUIViewModelBase
    {
        private readonly PredictedPositionCalculation calculation;
        private CalculationState calculationState;
        private string name;

        public PredictedPositionCalculationStatusViewModel(PredictedPositionCalculation calculation)
        {
            this.calculation = calculation;
            // Seeds the cached state so that the first UpdateData raises no change while the state
            // is still the same.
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

        private void OnStateChanged(object sender, EventArgs e)
        {}

        private void UpdateConfigFromModel()
        {
            this.Name = this.calculation.Name;
        }

        protected override void UpdateData()
        {
            // Returns early while the state is unchanged, so repeated calls only notify on an
            // actual transition.
            if (this.calculationState == this.calculation.State) { return; }
            this.calculationState = this.calculation.State;
            // An empty property name tells WPF bindings that all properties of this object may
            // have changed.
            RaisePropertyChanged(string.Empty);
        }

        protected override void OnDispose()
        {
            // Detaching the handler stops the calculation from keeping a reference to this
            // disposed view model.
            this.calculation.StateChanged -= OnStateChanged;
            base.OnDispose();
        }
    }
}
