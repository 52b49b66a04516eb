/*
 * Shows a real-time UI the latest CalcState2 of a two-value filter calculation: the input and
 * output text and validity for both values, plus how old that state is. UpdateData copies
 * calc.State only when the reference has changed and then announces a change to every property at
 * once. Each validity flag also requires the state to be less than ten seconds old, so a
 * calculation that stops updating shows as invalid even if its last state was valid.
 */
using System;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.FilterCalc.ViewModels
{
    internal class CalculationStatus2ViewModel<TObs, TValue1, TValue2> : RealTimeUIViewModelBase
        where TObs : Observation
        where TValue1 : struct, IUnit<TValue1>
        where TValue2 : struct, IUnit<TValue2>
    {
        public FilterCalc2<TObs, TValue1, TValue2> calc;
        
        public CalculationStatus2ViewModel (FilterCalc2<TObs, TValue1, TValue2> calc)
        {
            this.calc = calc;
            // Uses Type.ToString, so the full name of the observation type is shown.
            DisplayName = "Filter calc: " + typeof (TObs);
        }

        #region Display

        public bool InputValid
        {
            // False with no state yet. Example: a state with InputValid true updated 9 s ago shows
            // valid; once 11 s have passed, the same state shows invalid.
            get { return (calculationState?.InputValid ?? false) && AgeWithinReason (); }
        }

        public string InputValue
        {
            get { return calculationState?.InputValue ?? string.Empty; }
        }

        public bool OutputValid
        {
            get { return (calculationState?.OutputValid ?? false) && AgeWithinReason (); }
        }

        public string OutputValue
        {
            get { return calculationState?.OutputValue ?? string.Empty; }
        }

        #endregion

        #region Display2

        public bool InputValid2
        {
            get { return (calculationState?.InputValid2 ?? false) && AgeWithinReason (); }
        }

        public string InputValue2
        {
            get { return calculationState?.InputValue2 ?? string.Empty; }
        }

        public bool OutputValid2
        {
            get { return (calculationState?.OutputValid2 ?? false) && AgeWithinReason (); }
        }

        public string OutputValue2
        {
            get { return calculationState?.OutputValue2 ?? string.Empty; }
        }

        #endregion

        #region Display Data Age

        private static TimeSpan MaxAge
        {
            get { return TimeSpan.FromSeconds (10.0); }
        }

        private bool AgeWithinReason ()
        {
            // With no state, the null-conditional gives a null, the lifted subtraction yields
            // null, and the comparison with MaxAge is false.
            return (TimeController.SystemNow - calculationState?.SystemTimeUpdate) < MaxAge;
        }

        /// <summary>
        /// Age of data compared to the system time.
        /// </summary>
        public string DataAge
        {
            get
            {
                if (calculationState != null) {
                    // Also stores the computed age in the age field; without a state the field
                    // keeps its last value and "--" is shown.
                    age = TimeController.SystemNow - calculationState.SystemTimeUpdate;
                    return age.ToAgeSecondsString (1);
                }
                return "--";
            }
        }

        #endregion

        #region Update

        protected override void UpdateData ()
        {
            // Compares references only, so no notification is raised while calc.State still
            // returns the same object.
            if (calculationState == calc.State) {
                return;
            }
            calculationState = calc.State;
            // An empty property name tells INotifyPropertyChanged listeners that all properties
            // have changed.
            RaisePropertyChanged (string.Empty);
         }

        private CalcState2 calculationState = null;
        private TimeSpan age = TimeSpan.MaxValue;

        #endregion
    }

}
