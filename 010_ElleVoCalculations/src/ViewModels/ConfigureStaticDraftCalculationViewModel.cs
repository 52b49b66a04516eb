using System.Linq;
using ElleVo.Calculations.Models;
using ElleVo.Common;
using ElleVo.Framework;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.ViewModels
{
    /// <summary>
    /// Edits a static draft calculation's name, its draft elevation sources and its pitch/roll
    /// provider; non-administrators get read-only editors.
    /// </summary>
    internal class ConfigureStaticDraftCalculationViewModel : SaveableScreen
    {
        private StaticDraftCalculation staticDraftCalculation;
        private ObservationProvider<ElevationObservation> elevationProvider;
        private string name;
        private bool isReadOnly;

        public ConfigureStaticDraftCalculationViewModel(StaticDraftCalculation staticDraftCalculation, DialogButtons buttons)
            : base(buttons)
        {
            // Created before the calculation is assigned, because the setter's detach and fill
            // steps use it.
            elevationProvider = new ObservationProvider<ElevationObservation>(staticDraftCalculation.BodyStateObservationProvider);
            StaticDraftCalculation = staticDraftCalculation;
        }

        private StaticDraftCalculation StaticDraftCalculation
        {
            get => staticDraftCalculation;
            set
            {
                if (staticDraftCalculation != value)
                {
                    if (staticDraftCalculation != null)
                    {
                        // The StaticDraftCalculation holds references to outside parents so we detach the provider
                        // by removing all of the source objects and disposing the EditProvider
                        foreach (var s in elevationProvider.SourceItems.ToList())
                        {
                            // this appears dangerous but self-strangulation avoids the addition of in-between variables
                            elevationProvider.RemoveObservationSource(s);
                        }

                        EditElevationProviderViewModel.Dispose();    // If and when the EditProvider needs its own dispose method, we'll make one.
                        EditPitchRollProviderViewModel.Dispose();    // If and when the EditProvider needs its own dispose method, we'll make one.
                    }

                    staticDraftCalculation = value;

                    if (staticDraftCalculation != null)
                    {
                        Name = staticDraftCalculation.Name;
                        // Set before the editors are created so they pick up the read-only flag.
                        IsReadOnly = !Security.IsAdministrator;

                        EditPitchRollProviderViewModel = new EditPitchRollProviderViewModel(staticDraftCalculation.PitchRollDataProvider) { IsReadOnly = isReadOnly };
                        // Set up the elevation sources
                        foreach (var s in staticDraftCalculation.DraftSources)
                        {
                            elevationProvider.AddObservationSource(s);
                        }
                        // This editor is not given the read-only flag, unlike the pitch/roll
                        // editor.
                        EditElevationProviderViewModel = new EditElevationProviderViewModel(elevationProvider, null);
                    }
                }
            }
        }

        public string Name
        {
            get => name;
            set
            {
                if (value != name)
                {
                    name = value;
                    NotifyOfPropertyChange(nameof(Name));
                }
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

        public bool IsEnabled => !isReadOnly;


        #region EditElevationProviderViewModel

        public EditElevationProviderViewModel EditElevationProviderViewModel { get; private set; }

        #endregion

        #region EditPitchRollProviderViewModel

        public EditPitchRollProviderViewModel EditPitchRollProviderViewModel { get; private set; }

        #endregion

        #region SaveableScreen methods

        public override bool HasChanges()
        {
            return
                (name != staticDraftCalculation.Name) ||
                EditElevationProviderViewModel.CanSave ||
                EditPitchRollProviderViewModel.CanSave;
        }

        public override void SaveChanges()
        {
            staticDraftCalculation.Name = name;

            // Draft sources are pushed back only after the elevation editor saves into the local
            // provider, so this order matters.
            if (EditElevationProviderViewModel.CanSave)
            {
                EditElevationProviderViewModel.Save();
                // Cast throws if the provider holds any source that is not an ElevationSource.
                staticDraftCalculation.UpdateDraftSources(elevationProvider.SourceItems.Cast<ElevationSource>());
            }

            if (EditPitchRollProviderViewModel.CanSave)
            {
                EditPitchRollProviderViewModel.Save();
            }
        }

        public override void RevertChanges()
        {
            Name = staticDraftCalculation.Name;

            if (EditElevationProviderViewModel.CanSave)
            {
                EditElevationProviderViewModel.Revert();
            }

            if (EditPitchRollProviderViewModel.CanSave)
            {
                EditPitchRollProviderViewModel.Revert();
            }
        }

        #endregion
    }
}
