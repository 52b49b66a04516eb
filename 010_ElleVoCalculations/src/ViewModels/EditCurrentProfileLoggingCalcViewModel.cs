/*
 * Edits a current-profile logging calculation's name and its horizontal velocity, elevation and
 * heading data providers. Each provider has its own edit view model on a tab, and a flag tracks
 * which tab is selected. Assigning the calculation copies its name, makes the screen read-only
 * unless the user is an administrator, and builds the three edit view models with that flag.
 * SaveChanges writes the name, saves all three providers and then calls the calculation's
 * NotifyConfigChanged. RevertChanges restores the name and reverts only the providers that have
 * pending edits.
 */
using ElleVo.Calculations.Models;
using ElleVo.Common;
using ElleVo.Framework;

namespace ElleVo.Calculations.ViewModels
{
    public class EditCurrentProfileLoggingCalcViewModel : SaveableScreen
    {
        private CurrentProfileLoggingCalc currentProfileLoggingCalc;
        private bool isReadOnly;

        private string name;
        private bool velocityHorizontalTabIsSelected;
        private bool elevTabIsSelected;
        private bool hdgTabIsSelected;

        public EditCurrentProfileLoggingCalcViewModel(CurrentProfileLoggingCalc currentProfileLoggingCalc)
            : base(DialogButtons.Ok | DialogButtons.Cancel)
        {
            CurrentProfileLoggingCalc = currentProfileLoggingCalc;
        }

        public CurrentProfileLoggingCalc CurrentProfileLoggingCalc
        {
            get => currentProfileLoggingCalc;
            // Requires a non-null calculation, since its Name and providers are read straight
            // away.
            protected set
            {
                currentProfileLoggingCalc = value;
                // Set before the edit view models are created so each receives the current flag;
                // they copy it once, so later IsReadOnly changes do not reach them.
                IsReadOnly = !Security.IsAdministrator;

                Name = currentProfileLoggingCalc.Name;

                EditVelocityHorizontalProviderViewModel = new EditVelocityHorizontalProviderViewModel(currentProfileLoggingCalc.VelocityHorizontalDataProvider, null)
                {
                    IsReadOnly = isReadOnly
                };
                EditElevationProviderViewModel = new EditElevationProviderViewModel(currentProfileLoggingCalc.ElevationDataProvider, null)
                {
                    IsReadOnly = isReadOnly
                };
                EditHeadingProviderViewModel = new EditHeadingProviderViewModel(currentProfileLoggingCalc.HeadingDataProvider)
                {
                    IsReadOnly = isReadOnly
                };
            }
        }

        public bool IsReadOnly
        {
            get => isReadOnly;
            set
            {
                if (value == isReadOnly) return;
                isReadOnly = value;

                NotifyOfPropertyChange();
                // IsEnabled is derived from isReadOnly, so its binding is notified as well.
                NotifyOfPropertyChange(nameof(IsEnabled));
            }
        }

        public bool IsEnabled => !isReadOnly;


        #region Name

        public string Name
        {
            get => name;
            set
            {
                if (value != name)
                {
                    name = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        #endregion

        #region VelocityHorizontalTabIsSelected
        /// <summary>
        /// The tab flags are only stored and notified; nothing in this class reads them.
        /// </summary>
        public bool VelocityHorizontalTabIsSelected
        {
            get { return velocityHorizontalTabIsSelected; }
            set
            {
                if (value != velocityHorizontalTabIsSelected)
                {
                    velocityHorizontalTabIsSelected = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        #endregion

        #region EditVelocityHorizontalProviderViewModel

        public EditVelocityHorizontalProviderViewModel EditVelocityHorizontalProviderViewModel { get; protected set; }

        #endregion

        #region ElevTabIsSelected
        public bool ElevTabIsSelected
        {
            get { return elevTabIsSelected; }
            set
            {
                if (value != elevTabIsSelected)
                {
                    elevTabIsSelected = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        #endregion

        #region EditElevationProviderViewModel

        public EditElevationProviderViewModel EditElevationProviderViewModel { get; protected set; }

        #endregion

        #region HdgTabIsSelected
        public bool HdgTabIsSelected
        {
            get { return hdgTabIsSelected; }
            set
            {
                if (value != hdgTabIsSelected)
                {
                    hdgTabIsSelected = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        #endregion

        #region EditHeadingProviderViewModel

        public EditHeadingProviderViewModel EditHeadingProviderViewModel { get; protected set; }

        #endregion

        #region SaveableScreen Methods

        public override bool HasChanges()
        {
            // Example: with the name unchanged and only the heading editor holding edits, the
            // result is true through EditHeadingProviderViewModel.CanSave.
            return

                (currentProfileLoggingCalc.Name != Name) ||
                EditVelocityHorizontalProviderViewModel.CanSave ||
                EditElevationProviderViewModel.CanSave ||
                EditHeadingProviderViewModel.CanSave;
        }

        public override void SaveChanges()
        {
            currentProfileLoggingCalc.Name = Name;

            // Unlike the revert path, Save is called on all three editors without checking
            // CanSave.
            EditVelocityHorizontalProviderViewModel.Save();
            EditElevationProviderViewModel.Save();
            EditHeadingProviderViewModel.Save();

            // Called last, so whatever it triggers sees the saved name and providers.
            currentProfileLoggingCalc.NotifyConfigChanged();
        }

        public override void RevertChanges()
        {
            if (Name != currentProfileLoggingCalc.Name)
            {
                Name = currentProfileLoggingCalc.Name;
            }

            // Each editor is reverted only when it reports pending edits.
            if (EditVelocityHorizontalProviderViewModel.CanSave)
            {
                EditVelocityHorizontalProviderViewModel.Revert();
            }

            if (EditElevationProviderViewModel.CanSave)
            {
                EditElevationProviderViewModel.Revert();
            }

            if (EditHeadingProviderViewModel.CanSave)
            {
                EditHeadingProviderViewModel.Revert();
            }
        }

        #endregion
    }

}
