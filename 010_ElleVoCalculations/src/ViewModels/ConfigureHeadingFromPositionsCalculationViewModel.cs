/*
 * Edits a heading-from-positions calculation's name and its position data provider. Assigning the
 * calculation through the private property first detaches any calculation held before: it empties
 * the local position provider and disposes the previous edit view model. It then copies the name,
 * makes the screen read-only for non-administrators, and builds an
 * EditGeographic2DProviderViewModel over the calculation's PositionDataProvider. HasChanges,
 * SaveChanges and RevertChanges combine a name comparison with that edit view model's CanSave
 * state.
 */
using System.Linq;
using ElleVo.Calculations.Models;
using ElleVo.Common;
using ElleVo.Framework;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.ViewModels
{
    internal class ConfigureHeadingFromPositionsCalculationViewModel : SaveableScreen
    {
        private HeadingFromPositionsCalculation headingFromPositionsCalculation;
        private ObservationProvider<Geographic2DObservation> positionProvider;
        private string name;
        private bool isReadOnly;

        public ConfigureHeadingFromPositionsCalculationViewModel(HeadingFromPositionsCalculation headingFromPositionsCalculation, DialogButtons buttons)
            : base(buttons)
        {
            // Created before the property is assigned; the setter's detach path empties this
            // provider, and it is not recreated when another calculation is assigned.
            positionProvider = new ObservationProvider<Geographic2DObservation>(headingFromPositionsCalculation.BodyStateObservationProvider);
            HeadingFromPositionsCalculation = headingFromPositionsCalculation;
        }

        private HeadingFromPositionsCalculation HeadingFromPositionsCalculation
        {
            get => headingFromPositionsCalculation;
            set
            {
                if (headingFromPositionsCalculation != value)
                {
                    // Skipped on the first assignment, while the field is still null, so Dispose
                    // only reaches an edit view model that this setter created earlier.
                    if (headingFromPositionsCalculation != null)
                    {
                        // The HeadingFromPositionsCalculation holds references to outside parents so we detach the provider
                        // by removing all of the source objects and disposing the EditProvider
                        foreach (var s in positionProvider.SourceItems.ToList())
                        {
                            // this appears dangerous but self-strangulation avoids the addition of in-between variables
                            positionProvider.RemoveObservationSource(s);
                        }

                        EditGeographic2DProviderViewModel.Dispose();    // If and when the EditProvider needs its own dispose method, we'll make one.
                    }

                    headingFromPositionsCalculation = value;

                    if (headingFromPositionsCalculation != null)
                    {
                        Name = headingFromPositionsCalculation.Name;
                        // The edit view model below copies this flag once at creation, so later
                        // IsReadOnly changes do not reach it.
                        IsReadOnly = !Security.IsAdministrator;

                        EditGeographic2DProviderViewModel = new EditGeographic2DProviderViewModel(headingFromPositionsCalculation.PositionDataProvider) { IsReadOnly = isReadOnly };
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
                // IsEnabled is derived from isReadOnly, so both bindings are notified.
                NotifyOfPropertyChange(nameof(IsEnabled));
            }
        }

        public bool IsEnabled => !isReadOnly;


        #region EditGeographic2DProviderViewModel

        public EditGeographic2DProviderViewModel EditGeographic2DProviderViewModel { get; private set; }

        #endregion


        #region SaveableScreen methods

        public override bool HasChanges()
        {
            // Example: with the name unchanged but provider edits pending, CanSave is true and
            // HasChanges returns true.
            return 
                (name != headingFromPositionsCalculation.Name) || 
                EditGeographic2DProviderViewModel.CanSave;
        }

        public override void SaveChanges()
        {
            // The name is written straight to the calculation; the provider is saved only when its
            // edit view model reports CanSave.
            headingFromPositionsCalculation.Name = name;

            if (EditGeographic2DProviderViewModel.CanSave)
            {
                EditGeographic2DProviderViewModel.Save();
            }
        }

        public override void RevertChanges()
        {
            Name = headingFromPositionsCalculation.Name;

            if (EditGeographic2DProviderViewModel.CanSave)
            {
                EditGeographic2DProviderViewModel.Revert();
            }
        }

        #endregion
    }
}
