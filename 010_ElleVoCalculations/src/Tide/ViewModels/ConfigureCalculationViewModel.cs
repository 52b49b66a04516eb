/*
 * Edits a tide calculation's configuration in a dialog. Edits go to a working copy of the model's
 * TideCalcConfig, never to the model directly. UpdateFromModel builds that copy and the two
 * provider sub-view-models on top of it. HasChanges compares the copy with the model, SaveChanges
 * pushes a fresh copy into the calculation, and RevertChanges rebuilds everything from the model.
 * Users who are not supervisors get a read-only, disabled form.
 */
using System;
using ElleVo.Calculations.Tide.Models;
using ElleVo.Common;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.Calculations.Tide.ViewModels
{
    internal class ConfigureCalculationViewModel : SaveableScreen
    {
        private readonly TideCalculation calculation;
        private string name;
        private bool isReadOnly;

        public ConfigureCalculationViewModel(TideCalculation calculation, DialogButtons buttons) : base(buttons)
        {
            this.calculation = calculation;
            // Read-only is decided once, from the supervisor check at construction time.
            isReadOnly = !Security.IsSupervisor;
            UpdateFromModel();
        }

        public string Name
        {
            get => name;
            set
            {
                if (value == name) return;
                name = value;
                // A blank or whitespace name updates the displayed field but is not written to
                // Config. For example, clearing the box leaves Config.Name at its previous value,
                // so HasChanges still reports false.
                if (!string.IsNullOrWhiteSpace(name)) Config.Name = name;
                NotifyOfPropertyChange();
            }
        }

        public bool IsReadOnly
        {
            get => isReadOnly;
            set
            {
                if (value == isReadOnly) return;
                isReadOnly = value;
                NotifyOfPropertyChange(nameof(IsReadOnly));
                NotifyOfPropertyChange(nameof(IsEnabled));
            }
        }

        public Length CogAboveKeel
        {
            get => Config.CogAboveKeel;
            set
            {
                Config.CogAboveKeel = value;
                NotifyOfPropertyChange();
            }
        }

        public bool IsEnabled => !isReadOnly;

        public TideCalcConfig Config { get; private set; }
        public ObservationDataProviderExConfigViewModel<ElevationObservation, Length> DraftProviderConfig { get; private set; }
        public ObservationDataProviderExConfigViewModel<ElevationObservation, Length> CogElevationProviderConfig { get; private set; }

        protected override void OnInitialize()
        {
            UpdateFromModel();
            base.OnInitialize();
        }

        private void UpdateFromModel()
        {
            // This works on a copy, so editing in the dialog leaves the live calculation untouched
            // until SaveChanges. The provider view models are rebuilt over the new copy's
            // sub-configs so that they edit the same object.
            Config = new TideCalcConfig(calculation.Config);
            Name = Config.Name;
            DraftProviderConfig = new ObservationDataProviderExConfigViewModel<ElevationObservation, Length>(Config.DraftProviderConfig, new DistanceStringConverter());
            CogElevationProviderConfig = new ObservationDataProviderExConfigViewModel<ElevationObservation, Length>(Config.CogElevationProviderConfig, new ElevationStringConverter());
            Refresh();
        }

        public override bool HasChanges()
        {
            // This depends on TideCalcConfig.Equals comparing values. The copy is a separate
            // instance, so a plain reference comparison would always report changes.
            return !Config.Equals(calculation.Config);
        }

        public override void SaveChanges()
        {
            try
            {
                // A second copy is handed over so that further edits in the still-open dialog
                // cannot change the saved config. Any exception from updating or notifying is
                // shown to the user and not rethrown.
                calculation.UpdateConfig(new TideCalcConfig(Config));
                calculation.NotifyConfigChanged();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        public override void RevertChanges()
        {
            UpdateFromModel();
        }
    }
}
