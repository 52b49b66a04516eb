/*
 * Detail view model behind the status panel of an interpolated rigid-body calculation. It owns one
 * status view model for each of the five observation providers and, when the calculation has USBL
 * calculations, a USBL status view model. It follows the calculation's ConfigChanged event to keep
 * the name and the USBL section current. Start must be called before the child view models begin
 * updating, and disposal cascades to every child. The Configure command opens the calculation's
 * edit dialog, and only supervisors may run it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.Calculations.Models;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;

namespace ElleVo.Calculations.ViewModels
{
    public class StatusInterpolatedRigidBodyCalcViewModel : RealTimeUIViewModelBase
    {
        private InterpolatedRigidBodyCalc calculation;
        private string name;
        private UsblCalculationStatusViewModel usblCalculationStatusViewModel;
        private RelayCommand configureCommand;

        /// <summary>
        /// The calculation is assigned through the property setter, which also subscribes to
        /// ConfigChanged and copies the name.
        /// </summary>
        public StatusInterpolatedRigidBodyCalcViewModel(InterpolatedRigidBodyCalc calculation)
        {
            ObsStatusCollection = new BindableCollection<ObservationStatusViewModel>();
            Calculation = calculation;
            StatusGeographic2DProviderViewModel = new StatusGeographic2DProviderViewModel(calculation.Geographic2DDataProvider);
            StatusVelocityHorizontalProviderViewModel = new StatusVelocityHorizontalProviderViewModel(calculation.VelocityHorizontalDataProvider);
            StatusElevationProviderViewModel = new StatusElevationProviderViewModel(calculation.ElevationDataProvider);
            StatusHeadingProviderViewModel = new StatusHeadingProviderViewModel(calculation.HeadingDataProvider);
            StatusPitchRollProviderViewModel = new StatusPitchRollProviderViewModel(calculation.PitchRollDataProvider);

            // The USBL section is created only for a non-empty list, so the property stays null
            // for a calculation without USBL calculations.
            if(calculation.UsblCalculations != null && calculation.UsblCalculations.Any())
            {
                UsblCalculationStatusViewModel = new UsblCalculationStatusViewModel(calculation.UsblCalculations);
            }
        }

        public InterpolatedRigidBodyCalc Calculation
        {
            get { return calculation; }
            // Moves the ConfigChanged subscription from the old calculation to the new one.
            // Assigning the same instance again does nothing, which avoids a double subscription.
            // Assigning null only unsubscribes.
            set
            {
                if (calculation != value)
                {
                    if (calculation != null)
                    {
                        calculation.ConfigChanged -= OnCalculationConfigChanged;
                    }
                    calculation = value;
                    if (calculation != null)
                    {
                        Name = calculation.Name;
                        calculation.ConfigChanged += OnCalculationConfigChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Raises PropertyChanged only on a real change.
        /// </summary>
        public string Name
        {
            get { return name; }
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
        /// The label properties return localized strings for the five provider sections.
        /// </summary>
        public string Geo2DLabel
        {
            get { return LocalizedResources.Strings.Geographic2D; }
        }

        public string VelocityHorizontalLabel
        {
            get { return LocalizedResources.Strings.HorizontalVelocity; }
        }

        public string ElevationLabel
        {
            get { return LocalizedResources.Strings.Elevation; }
        }

        public string HeadingLabel
        {
            get { return LocalizedResources.Strings.Heading; }
        }

        public string PitchRollLabel
        {
            get { return LocalizedResources.Strings.PitchRoll; }
        }

        public StatusGeographic2DProviderViewModel StatusGeographic2DProviderViewModel
        {
            get;
        }

        public StatusVelocityHorizontalProviderViewModel StatusVelocityHorizontalProviderViewModel
        {
            get
            ;
        }

        public StatusElevationProviderViewModel StatusElevationProviderViewModel
        {
            get;
        }

        public StatusHeadingProviderViewModel StatusHeadingProviderViewModel
        {
            get;
        }

        public StatusPitchRollProviderViewModel StatusPitchRollProviderViewModel
        {
            get;
        }

        public BindableCollection<ObservationStatusViewModel> ObsStatusCollection
        {
            get;
        }

        public UsblCalculationStatusViewModel UsblCalculationStatusViewModel
        {
            get { return usblCalculationStatusViewModel; }
            set
            {
                if(usblCalculationStatusViewModel != value)
                {
                    usblCalculationStatusViewModel = value;
                    RaisePropertyChanged(nameof(UsblCalculationStatusViewModel));
                }
            }
        }

        /// <summary>
        /// Refreshes the name after a configuration edit. It adds the USBL section when a
        /// hydrophone is now configured and none exists, and removes it when the hydrophone is
        /// gone. Example: a hydrophone enabled in the edit dialog creates the section on the next
        /// ConfigChanged.
        /// </summary>
        private void OnCalculationConfigChanged(object sender, EventArgs e)
        {
            if (calculation != null)
            {
                Name = calculation.Name;
                if (calculation.HasUsblHydrophone && usblCalculationStatusViewModel == null)
                {
                    UsblCalculationStatusViewModel = new UsblCalculationStatusViewModel(calculation.UsblCalculations);
                }
                else if (!calculation.HasUsblHydrophone && usblCalculationStatusViewModel != null)
                {
                    UsblCalculationStatusViewModel = null;
                }
            }
        }

        #region Overrides of RealTimeUIViewModelBase

        /// <summary>
        /// Starts this view model first, then each provider status view model, so each one begins
        /// its own updates.
        /// </summary>
        public override void Start()
        {
            base.Start();
            StatusGeographic2DProviderViewModel.Start();
            StatusVelocityHorizontalProviderViewModel.Start();
            StatusElevationProviderViewModel.Start();
            StatusHeadingProviderViewModel.Start();
            StatusPitchRollProviderViewModel.Start();
        }

        /// <summary>
        /// Has no data of its own to refresh.
        /// </summary>
        protected override void UpdateData()
        {
        }

        #endregion

        #region Overrides of ViewModelBase

        /// <summary>
        /// Setting Calculation to null goes through the setter and unsubscribes from ConfigChanged
        /// before the children are disposed.
        /// </summary>
        protected override void OnDispose()
        {
            Calculation = null;

            UsblCalculationStatusViewModel?.Dispose();
            StatusGeographic2DProviderViewModel?.Dispose();
            StatusVelocityHorizontalProviderViewModel?.Dispose();
            StatusElevationProviderViewModel?.Dispose();
            StatusHeadingProviderViewModel?.Dispose();
            StatusPitchRollProviderViewModel?.Dispose();

            base.OnDispose();
        }

        #endregion

        #region Commands

        /// <summary>
        /// The command is created lazily on first access and reused afterwards. CanConfigure is its
        /// can-execute check.
        /// </summary>
        public ICommand ConfigureCommand
        {
            get
            {
                if (configureCommand == null)
                {
                    configureCommand = new RelayCommand(param => Configure(),
                                                        param => CanConfigure());
                }
                return configureCommand;
            }
        }

        /// <summary>
        /// Opens the edit view model for the same calculation as a resizable dialog with OK, Cancel
        /// and Apply buttons. The dialog is sized to its content and kept out of the taskbar.
        /// </summary>
        private void Configure()
        {
            DialogHelper.ShowDialog(new EditInterpolatedBodyStateCalcViewModel(calculation,
                                                                                DialogButtons.OK | DialogButtons.Cancel | DialogButtons.Apply),
                                    null,
                                    new Dictionary<string, object>
                                    {
                                        { "ShowInTaskbar", false },
                                        { "ResizeMode", ResizeMode.CanResize },
                                        { "SizeToContent", SizeToContent.WidthAndHeight }
                                    });
        }

        /// <summary>
        /// Configuration is allowed only while the current security level is supervisor.
        /// </summary>
        public bool CanConfigure()
        {
            return Security.IsSupervisor;
        }

        #endregion
    }
}
