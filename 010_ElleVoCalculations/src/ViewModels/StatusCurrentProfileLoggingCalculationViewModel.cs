/*
 * Shows the status of a current profile logging calculation. It mirrors the calculation's name and
 * wraps the calculation's horizontal velocity, elevation and heading providers in their own status
 * view models. The Calculation setter owns the ConfigChanged subscription and moves it from the
 * old instance to the new one. The handler copies the name again whenever the configuration
 * changes, so Name stays current without polling.
 */
using Caliburn.Micro;
using ElleVo.Calculations.LocalizedResources;
using ElleVo.Calculations.Models;
using ElleVo.Common.ViewModel;
using System;

namespace ElleVo.Calculations.ViewModels
{
    public class StatusCurrentProfileLoggingCalculationViewModel : RealTimeUIViewModelBase
    {
        private CurrentProfileLoggingCalc calculation;
        private string name;

        public StatusCurrentProfileLoggingCalculationViewModel(CurrentProfileLoggingCalc calculation)
        {
            this.ObsStatusCollection = new BindableCollection<ObservationStatusViewModel>();
            // Assigned through the property so the ConfigChanged handler is attached and Name is
            // set. The calculation must be non-null, because its providers are read on the next
            // lines.
            this.Calculation = calculation;
            this.StatusVelocityHorizontalProviderViewModel = new StatusVelocityHorizontalProviderViewModel(calculation.VelocityHorizontalDataProvider);
            this.StatusElevationProviderViewModel = new StatusElevationProviderViewModel(calculation.ElevationDataProvider);
            this.StatusHeadingProviderViewModel = new StatusHeadingProviderViewModel(calculation.HeadingDataProvider);
        }

        public CurrentProfileLoggingCalc Calculation
        {
            get { return this.calculation; }
            set
            {
                if (value != this.calculation)
                {
                    // Detaching from the previous calculation before replacing it keeps a
                    // discarded calculation from still updating this view model.
                    if (this.calculation != null)
                    {
                        this.calculation.ConfigChanged -= this.OnCalculationConfigChanged;
                    }

                    this.calculation = value;

                    if (this.calculation != null)
                    {
                        this.Name = this.calculation.Name;

                        this.calculation.ConfigChanged += this.OnCalculationConfigChanged;
                    }
                }
            }
        }

        public string Name
        {
            get { return this.name; }
            set
            {
                // Raises PropertyChanged only when the name really differs, so repeated config
                // events with an unchanged name cause no UI refresh.
                if (this.name != value)
                {
                    this.name = value;
                    this.RaisePropertyChanged(nameof(this.Name));
                }
            }
        }

        /// <summary>
        /// The labels come from the localized Strings resources, so they follow the UI language
        /// rather than being fixed text.
        /// </summary>
        public string VelocityHorizontalLabel { get { return Strings.HorizontalVelocity; } }

        public string ElevationLabel { get { return Strings.Elevation; } }

        public string HeadingLabel { get { return Strings.Heading; } }

        public BindableCollection<ObservationStatusViewModel> ObsStatusCollection { get; protected set; }

        public StatusVelocityHorizontalProviderViewModel StatusVelocityHorizontalProviderViewModel { get; }

        public StatusElevationProviderViewModel StatusElevationProviderViewModel { get; }

        public StatusHeadingProviderViewModel StatusHeadingProviderViewModel { get; }

        private void OnCalculationConfigChanged(object sender, System.EventArgs e)
        {
            if (this.calculation != null)
            {
                this.Name = this.calculation.Name;
            }
        }

        /// <summary>
        /// Empty, because Name is refreshed by the ConfigChanged handler rather than on each
        /// update.
        /// </summary>
        protected override void UpdateData()
        {
        }
    }
}
