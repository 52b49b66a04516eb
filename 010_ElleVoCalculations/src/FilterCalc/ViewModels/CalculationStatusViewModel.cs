/*
 * Status view model for a single-value filter calculation. It mirrors the calculation's latest
 * state and shows the input and output values with validity flags, which also require the state to
 * be less than ten seconds old. It displays the configured filter type and period and offers a
 * command that resets the filter. Notifications fire only when the calculation reports a state
 * that differs from the cached one.
 */
#region

using ElleVo.Common.Commands;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.NavViewCore.Observations;
using System;

#endregion

namespace ElleVo.Calculations.FilterCalc.ViewModels
{
    internal class CalculationStatusViewModel<TObs, TValue> : RealTimeUIViewModelBase
        where TObs : Observation
        where TValue : struct, IUnit<TValue>
    {
        public FilterCalc<TObs,TValue> calc;
        private CalcState? calculationState;

        private RelayCommand? resetFilterCommand;

        private TimeSpan age = TimeSpan.MaxValue;

        public CalculationStatusViewModel(FilterCalc<TObs,TValue> calc)
        {
            this.calc = calc;
            DisplayName = "Filter calc: " + typeof(TObs).ToString();
        }

        public bool InputValid => (calculationState?.InputValid ?? false) && AgeWithinReason();
        public string InputValue => calculationState?.InputValue ?? string.Empty;

        public bool OutputValid => (calculationState?.OutputValid ?? false) && AgeWithinReason();
        public string OutputValue => calculationState?.OutputValue ?? string.Empty;

        private static TimeSpan MaxAge => TimeSpan.FromSeconds(10);

        /// <summary>
        /// These read the calculation's live configuration rather than the cached state, so they
        /// show new settings at the next notification.
        /// </summary>
        public string FilterType => calc.Config.FilterType.ToString();
        public string FilterPeriod => calc.Config.Period.ToString();

        private bool AgeWithinReason()
        {
            TimeSpan? now = TimeController.SystemNow;
            // Example: an update 4 s ago gives 4 s < 10 s, which is true. With no state, the
            // difference is null and the comparison is false.
            TimeSpan? observationAge = now - (calculationState?.SystemTimeUpdate);

            return observationAge < MaxAge;
        }

        public string DataAge
        {
            get
            {
                if (calculationState != null) return (TimeController.SystemNow - calculationState.SystemTimeUpdate).ToAgeSecondsString();
                return "--";
            }
        }

        protected override void UpdateData()
        {
            if (calculationState == calc.State) return;
            calculationState = calc.State;
            RaisePropertyChanged(string.Empty);
        }

        public RelayCommand ResetFilterCommand
        {
            get
            {
                // The command is created on first access and then reused. Its can-execute check
                // always returns true, so reset is never disabled.
                resetFilterCommand ??= new RelayCommand(

                    p =>
                    {
                        ResetFilter();
                    },

                    p =>
                    {
                        return true;
                    });

                return resetFilterCommand;
            }
        }

        private void ResetFilter()
        {
            calc.ResetFilter();
        }

    }
}
