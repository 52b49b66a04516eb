/*
 * Adds the date-time kind (UTC, local or custom) and a custom offset to import settings editing.
 * The constructor fills the three choices and selects the model's kind. Save writes the kind, and
 * the offset only for the custom kind (null otherwise), before the base save. Revert restores
 * both, turning a null offset into zero. CanSave reports a change in kind, or in offset under the
 * custom kind, before deferring to the base check.
 */
using System.Collections.ObjectModel;

namespace ElleVo.Common.ViewModels
{
    public class ImportFileSettingsViewModel : ImportSettingsViewModel
    {
        public ImportFileSettingsViewModel(ImportFileSettings importFileSettings, bool showTag = true, bool showMult = true, bool showSigma = true)
            : base(importFileSettings, showTag, showMult, showSigma)
        {
            this.DateTimeKindOptions = new ObservableCollection<CustomDateTimeKindOption>()
            {
                CustomDateTimeKindOption.Utc,
                CustomDateTimeKindOption.Local,
                CustomDateTimeKindOption.Custom
            };

            this.SelectedDateTimeKindOption = importFileSettings.DateTimeKindOption;
        }

        public ObservableCollection<CustomDateTimeKindOption> DateTimeKindOptions { get; }

        private CustomDateTimeKindOption selectedDateTimeKindOption;

        public CustomDateTimeKindOption SelectedDateTimeKindOption
        {
            get
            {
                return selectedDateTimeKindOption;
            }

            set
            {
                selectedDateTimeKindOption = value;
                NotifyOfPropertyChange(nameof(this.SelectedDateTimeKindOption));
                // IsCustomTime is derived from the selection, so views bound to it need their own
                // notification.
                NotifyOfPropertyChange(nameof(this.IsCustomTime));
            }
        }

        /// <summary>
        /// Casts the settings object held by the base class back to the file-specific type passed
        /// to the constructor.
        /// </summary>
        private ImportFileSettings importFileSettings => (ImportFileSettings)importSettings;

        public bool IsCustomTime => this.SelectedDateTimeKindOption == CustomDateTimeKindOption.Custom;

        private System.TimeSpan customDateTimeOffset;

        public System.TimeSpan CustomDateTimeOffset
        {
            get
            {
                return customDateTimeOffset;
            }

            set
            {
                customDateTimeOffset = value;
                NotifyOfPropertyChange(nameof(CustomDateTimeOffset));
            }
        }

        public override void Save()
        {
            importFileSettings.DateTimeKindOption = this.SelectedDateTimeKindOption;
            // The offset is stored only for the custom kind. Other kinds store null.
            importFileSettings.CustomTimeFromUtcImportOffset = this.IsCustomTime ? this.CustomDateTimeOffset : null;
            // The file-specific values are written before the base save runs.
            base.Save();
        }

        public override void Revert()
        {
            this.SelectedDateTimeKindOption = importFileSettings.DateTimeKindOption;
            // A stored null offset is shown as zero.
            this.CustomDateTimeOffset = importFileSettings.CustomTimeFromUtcImportOffset ?? System.TimeSpan.Zero;
            base.Revert();
        }

        public override bool CanSave()
        {
            if (this.SelectedDateTimeKindOption != importFileSettings.DateTimeKindOption)
            {
                return true;
            }

            // The offset is compared only for the custom kind, since UTC and local kinds store null.
            if (this.IsCustomTime && this.CustomDateTimeOffset != importFileSettings.CustomTimeFromUtcImportOffset)
            {
                // Comparing a TimeSpan with a nullable one treats a stored null as different from
                // any offset, so custom with a null stored offset counts as a change.
                return true;
            }

            return base.CanSave();
        }
    }
}
