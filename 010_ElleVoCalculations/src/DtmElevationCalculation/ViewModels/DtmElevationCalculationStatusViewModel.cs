/*
 * Read-only status view of a DTM elevation calculation, exposing validity flags and formatted
 * position and elevation strings from the latest CalculationState. Values refresh when UpdateData
 * runs, which compares the calculation's current State with the one last seen.
 */
using ElleVo.Calculations.DtmElevationCalculation.Events;
using ElleVo.Calculations.DtmElevationCalculation.Models;
using ElleVo.Common.ViewModel;
using ElleVo.Geodetics.Extensions;
using System;

namespace ElleVo.Calculations.DtmElevationCalculation.ViewModels
{
    internal class DtmElevationCalculationStatusViewModel : RealTimeUIViewModelBase
    {
        private readonly Models.DtmElevationCalculation calculation;
        private CalculationState calculationState;
        private string name;
        
        public DtmElevationCalculationStatusViewModel(Models.DtmElevationCalculation calculation)
        {
            this.calculation = calculation;
            // Starts from the calculation's current state, so the properties have values before
            // the first update.
            calculationState = calculation.State;
            UpdateConfigFromModel();

            this.calculation.StateChanged += OnStateChanged;
        }

        public string Name
        {
            get => name;
            set
            {
                if (name == value)
                {
                    return;
                }
                name = value;
                RaisePropertyChanged();
            }
        }
        
        public bool Geographic2DValid => calculationState.CalculationStateFlags.HasFlag(CalculationStateFlags.Geographic2DValid);
        public string MeasuredGeographic2D => calculationState.MeasuredBodyGeographic2D.ToFormattedPositionString();
        public string DtmElevation => calculationState.SeabedElevation.ToElevationString();

        public bool AltitudeValid => calculationState.CalculationStateFlags.HasFlag(CalculationStateFlags.AltitudeValid);
        public string MeasuredAltitude => calculationState.MeasuredAltitude.ToElevationString();

        /// <summary>
        /// No flag covers altimeter elevation; it is set only when seabed elevation and altitude
        /// were both valid.
        /// </summary>
        public string AltimeterElevation => calculationState.AltimeterElevation.ToElevationString();


        private void OnStateChanged(object sender, EventArgs e)
        {
        }

        private void UpdateConfigFromModel()
        {
            Name = calculation.Name;
        }

        protected override void UpdateData()
        {
            // Compared by reference: each update with a position makes a new state, while updates
            // without one reuse the shared invalid instance, so repeated empty updates raise
            // nothing.
            if (calculationState == calculation.State)
                return;
            calculationState = calculation.State;
            // An empty property name tells bindings that every property may have changed.
            RaisePropertyChanged(string.Empty);
        }

        protected override void OnDispose()
        {
            // Unsubscribes, so the calculation's event no longer refers to this view.
            calculation.StateChanged -= OnStateChanged;

            base.OnDispose();
        }
    }
}
