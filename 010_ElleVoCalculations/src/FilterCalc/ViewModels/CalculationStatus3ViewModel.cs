/*
 * Status view model for a three-value filter calculation. It takes the calculation's latest state
 * snapshot and shows each input and output value with a validity flag. A flag is true only if the
 * snapshot marks that value valid and the snapshot was updated less than ten seconds ago by the
 * system clock. When UpdateData finds a different snapshot, it raises one change notification for
 * all properties so the bound view rereads everything.
 */
#region

using ElleVo.Common.Time;
using ElleVo.Common.ViewModel;
using ElleVo.NavViewCore.Observations;
using ElleVo.Common.Units;
using System;

#endregion

namespace ElleVo.Calculations.FilterCalc.ViewModels
{
    internal class CalculationStatus3ViewModel<TObs, TValue1, TValue2, TValue3> : RealTimeUIViewModelBase
         where TObs : Observation
         where TValue1 : struct, IUnit<TValue1>
         where TValue2 : struct, IUnit<TValue2>
         where TValue3 : struct, IUnit<TValue3>
    {
        public FilterCalc3<TObs, TValue1, TValue2,TValue3> calc;
        private CalcState3? calculationState;

        private TimeSpan age = TimeSpan.MaxValue;

        public CalculationStatus3ViewModel(FilterCalc3<TObs, TValue1, TValue2,TValue3> calc)
        {
            this.calc = calc;
            DisplayName = "Filter calc: " + typeof(TObs).ToString();
        }

        /// <summary>
        /// Example: a snapshot marked valid but updated 12 seconds ago gives false, and so does
        /// having no snapshot yet.
        /// </summary>
        public bool InputValid => (calculationState?.InputValid ?? false) && AgeWithinReason();
        public string InputValue => calculationState?.InputValue ?? string.Empty;

        public bool OutputValid => (calculationState?.OutputValid ?? false) && AgeWithinReason();
        public string OutputValue => calculationState?.OutputValue ?? string.Empty;

        public bool InputValid2 => (calculationState?.InputValid2 ?? false) && AgeWithinReason();
        public string InputValue2 => calculationState?.InputValue2 ?? string.Empty;
        
        public bool OutputValid2 => (calculationState?.OutputValid2 ?? false) && AgeWithinReason();
        public string OutputValue2 => calculationState?.OutputValue2 ?? string.Empty;

        public bool InputValid3 => (calculationState?.InputValid3 ?? false) && AgeWithinReason();
        public string InputValue3 => calculationState?.InputValue3 ?? string.Empty;

        public bool OutputValid3 => (calculationState?.OutputValid3 ?? false) && AgeWithinReason();
        public string OutputValue3 => calculationState?.OutputValue3 ?? string.Empty;

        private static TimeSpan MaxAge => TimeSpan.FromSeconds(10);

        private bool AgeWithinReason()
        {
            TimeSpan? now = TimeController.SystemNow;
            // With no snapshot, the lifted subtraction yields null. Comparing null with MaxAge is
            // false, so every validity flag reads false until a state arrives.
            TimeSpan? observationAge = now - (calculationState?.SystemTimeUpdate);
            return observationAge < MaxAge;
        }

        public string DataAge
        {
            get
            {
                if (calculationState != null)
                {
                    TimeSpan systemNow = TimeController.SystemNow;
                    // The computed age is also kept in the field before it is formatted. Without a
                    // snapshot the text is "--".
                    age = (systemNow - calculationState.SystemTimeUpdate);
                    return age.ToAgeSecondsString();
                }
                return "--";
            }
        }

        protected override void UpdateData()
        {
            // If the calculation still reports the same state, nothing has changed and no
            // notification is raised.
            if (calculationState == calc.State) return;
            calculationState = calc.State;
            // An empty property name tells bindings that every property may have changed.
            RaisePropertyChanged(string.Empty);
        }
    }
}
