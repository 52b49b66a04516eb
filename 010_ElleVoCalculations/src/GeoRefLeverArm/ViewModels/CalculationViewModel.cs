/*
 * Hosts the config editor for one calculation and handles saving, reverting and change detection.
 * Edits go to a working CalculationConfig built from the calculation's config, which the
 * CalculationConfigViewModel changes directly. HasChanges compares that working config with the
 * model's using Equals.
 */
using System;
using Caliburn.Micro;
using ElleVo.Calculations.GeoRefLeverArm.Models;
using ElleVo.Framework;

namespace ElleVo.Calculations.GeoRefLeverArm.ViewModels
{
    internal class CalculationViewModel : SaveableScreen
    {
        private readonly Calculation _calculation;
        private CalculationConfig _config;
        private Screen _configViewModel;

        public CalculationViewModel(Calculation calculation, DialogButtons dialogButtons)
            : base(dialogButtons)
        {
            _calculation = calculation;
        }

        public Screen ConfigViewModel
        {
            get => _configViewModel;
            private set
            {
                if (Equals(value, _configViewModel)) { return; }
                _configViewModel = value;
                NotifyOfPropertyChange();
            }
        }

        protected override void OnInitialize()
        {
            // Builds the working config and the editor before the base initialization runs.
            UpdateFromModel();
            base.OnInitialize();
        }

        private void UpdateFromModel()
        {
            _config = new CalculationConfig(_calculation.Config);
            ConfigViewModel = new CalculationConfigViewModel(_config, _calculation.CalculationProvider);
        }

        public override bool HasChanges()
        {
            return !_config.Equals(_calculation.Config);
        }

        public override void SaveChanges()
        {
            try
            {
                // The model is given a new config built from the working one rather than the
                // working instance itself. Any exception thrown is shown to the user in a message
                // box.
                _calculation.UpdateConfig(new CalculationConfig(_config));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        public override void RevertChanges()
        {
            // Rebuilds the working config from the model and replaces the editor, dropping unsaved
            // edits.
            UpdateFromModel();
        }
    }
}
